/*
 * Holds one item won from a gacha play; GachaPlayDao builds one from each entry of its response.
 * The constructor copies each key that is present and leaves missing ones at their defaults. The
 * URL getters turn stored paths into URLs through MasterDao when they are read. Two of them branch
 * on itemType against GachaPlayDao's item type codes: story items take their image from the story
 * master data, and BGM items return their download name unchanged.
 */
using System;
using System.Collections.Generic;
using SolteDor;

public class GetItemInfoDto
{
    /// <summary>
    /// アイテム名
    /// </summary>
    private String itemName;

    /// <summary>
    /// 獲得した時の見出しテキスト
    /// </summary>
    private String itemDetails;

    /// <summary>
    /// 獲得したアイテムの画像パス
    /// </summary>
    private String itemImage;

    /// <summary>
    /// レア度
    /// </summary>
    private int rate;

    /// <summary>
    /// マイルームガチャの種類
    /// </summary>
    private int itemType;

    /// <summary>
    /// ストーリーマスターID
    /// </summary>
    private int mGstoryId;

    /// <summary>
    /// キャラクターマスターID
    /// </summary>
    private int mCharaId;

    /// <summary>
    /// キャラクターコメントテキスト
    /// </summary>
    private String charaComment;

    /// <summary>
    /// キャラクター画像パス
    /// </summary>
    private String charaImage;

    /// <summary>
    /// 立ち絵差分画像パス
    /// </summary>
    private String performanceImage;

    /// <summary>
    /// ダウンロード用ファイルパス
    /// </summary>
    private String downloadFileName;

    /// <summary>
    /// 新着解放キャラクターID
    /// </summary>
    private int releasCharaId;

    /// <summary>
    /// マイルーム解放フラグ
    /// </summary>
    private bool myroomReleasFlag;

    /// <summary>
    /// アイテム名
    /// </summary>
    public String ItemName
    {
        get
        {
            return this.itemName;
        }
    }

    /// <summary>
    /// 獲得した時の見出しテキスト
    /// </summary>
    public String ItemDetails
    {
        get
        {
            return this.itemDetails;
        }
    }

    /// <summary>
    /// 獲得したアイテムの画像パス
    /// </summary>
    public String ItemImage
    {
        get
        {
            return this.itemImage;
        }
    }

	/// <summary>
    /// レア度
    /// </summary>
    public int Rate
    {
        get
        {
            return this.rate;
        }
    }


    /// <summary>
    /// マイルームガチャの種類
    /// </summary>
    public int ItemType
    {
        get
        {
            return this.itemType;
        }
    }

	/// <summary>
    /// ストーリーマスターID
    /// </summary>
    public int MGstoryId
    {
        get
        {
            return this.mGstoryId;
        }
    }

	/// <summary>
    /// キャラクターマスターID
    /// </summary>
    public int MCharaId
    {
        get
        {
            return this.mCharaId;
        }
    }

    /// <summary>
    /// キャラクターコメントテキスト
    /// </summary>
    public String CharaComment
    {
        get
        {
            return this.charaComment;
        }
    }

    /// <summary>
    /// キャラクター画像パス
    /// </summary>
    public String CharaImage
    {
        get
        {
            return this.charaImage;
        }
    }

    /// <summary>
    /// 立ち絵差分画像パス
    /// </summary>
    public String PerformanceImage
    {
        get
        {
            return this.performanceImage;
        }
    }

    /// <summary>
    /// ダウンロード用ファイルパス
    /// </summary>
    public String DownloadFileName
    {
        get
        {
            return this.downloadFileName;
        }
    }

    /// <summary>
    /// 新着解放キャラクターID
    /// </summary>
    public int ReleasCharaId
    {
        get
        {
            return this.releasCharaId;
        }
    }

    /// <summary>
    /// マイルーム解放フラグ
    /// </summary>
    public bool MyroomReleasFlag
    {
        get
        {
            return this.myroomReleasFlag;
        }
    }

    /// <summary>
    /// キャラクター画像パスURL
    /// </summary>
    public String CharaImageUrl
    {
        get
        {
            return MasterDao.SetPathUrl(this.charaImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
        }
    }

    /// <summary>
    /// 立ち絵差分画像パスURL
    /// </summary>
    public String PerformanceImageUrl
    {
        get
        {
            // Reads through the PerformanceImage property, which returns the performanceImage
            // field as stored.
            return MasterDao.SetPathUrl(this.PerformanceImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
        }
    }

	/// <summary>
    /// 獲得したアイテムの画像パスURL
    /// </summary>
    public String GetItemImageUrl
    {
        get
        {
            // Story items (item type 1) ignore itemImage and take their image URL from the story
            // master entry with id mGstoryId.
            if (itemType == GachaPlayDao.GET_ITEM_TYPE_STORY)
            {
                // mGstoryId stays 0 when the response omitted m_gstory_id, and that 0 is what
                // GetDto then receives.
                return MasterDao.MGstoryDao.GetDto(mGstoryId).ImgUrl;
            }
            else
            {
                return MasterDao.SetPathUrl(this.itemImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
            }
        }
    }

	/// <summary>
    /// ダウンロード用ファイルパス
    /// </summary>
    public String GetDownloadFileUrl
    {
        get
        {
            // BGM items (item type 8) return downloadFileName as sent; any other type, for example
            // 16, is resolved through SetPathUrl.
            if (itemType == GachaPlayDao.GET_ITEM_TYPE_BGM)
            {
                return this.downloadFileName;
            }
            else
            {
                return MasterDao.SetPathUrl(this.downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
            }
        }
    }
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public GetItemInfoDto(IDictionary<String, Object> data)
    {
        // Fields start at their defaults, so each fallback branch keeps 0, false or null when its
        // key is missing.
        this.itemName = data.ContainsKey("item_name") ? (String)data["item_name"] : this.itemName;
        this.itemDetails = data.ContainsKey("item_details") ? (String)data["item_details"] : this.itemDetails;
        this.itemImage = data.ContainsKey("item_image") ? (String)data["item_image"] : this.itemImage;
        // Convert.ToInt32 accepts the numeric types a JSON parser yields as well as numeric
        // strings, and a null value gives 0.
        this.rate = data.ContainsKey("rate") ? Convert.ToInt32(data["rate"]) : this.rate;
        this.itemType = data.ContainsKey("item_type") ? Convert.ToInt32(data["item_type"]) : this.itemType;
        this.mGstoryId = data.ContainsKey("m_gstory_id") ? Convert.ToInt32(data["m_gstory_id"]) : this.mGstoryId;
        this.mCharaId = data.ContainsKey("m_chara_id") ? Convert.ToInt32(data["m_chara_id"]) : this.mCharaId;
        // The string casts accept only a string or null, so a number under a text key would throw
        // InvalidCastException.
        this.charaComment = data.ContainsKey("chara_comment") ? (String)data["chara_comment"] : this.charaComment;
        this.charaImage = data.ContainsKey("chara_image") ? (String)data["chara_image"] : this.charaImage;
        this.performanceImage = data.ContainsKey("performance_image") ? (String)data["performance_image"] : this.performanceImage;
        this.downloadFileName = data.ContainsKey("download_file_name") ? (String)data["download_file_name"] : this.downloadFileName;
        this.releasCharaId = data.ContainsKey("releas_chara_id") ? Convert.ToInt32(data["releas_chara_id"]) : this.releasCharaId;
        // Convert.ToBoolean treats any nonzero number as true and a null value as false.
        this.myroomReleasFlag = data.ContainsKey("myroom_releas_flag") ? Convert.ToBoolean(data["myroom_releas_flag"]) : this.myroomReleasFlag;
    }
}
