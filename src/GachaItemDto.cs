/*
 * Holds one gacha item from the item list response, and its constructor copies each field from the
 * JSON object when the key is present. Besides plain getters, GetItemImageUrl and
 * GetDownloadFileUrl choose how to build a path from itemType. An item of type 1 takes its image
 * from the story master data, and an item of type 8 returns its download file name unchanged.
 */
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャアイテムDto
/// </summary>
public class GachaItemDto
{
    /// <summary>
    /// ガチャアイテム通番
    /// </summary>
    private int mGachaItemId;
    /// <summary>
    /// ガチャアイテム名
    /// </summary>
    private string itemName;
    /// <summary>
    /// 抽選Rate
    /// </summary>
    private int rate;
    /// <summary>
    /// 取得時画像
    /// </summary>
    private string itemImage;
    /// <summary>
    /// 説明
    /// </summary>
    private string itemDetails;
    /// <summary>
    /// 取得状態
    /// </summary>
    private bool getFlag;
    /// <summary>
    /// アイテム種別（1：文章、2：ガチャコイン、3：ガチャキャンディー、4：ルーレットチケット、5：無料ガチャチケット、6:ハズレ、7：言語解放、8：マイルームきせかえ）
    /// </summary>
    private int itemType;
    /// <summary>
    /// 元文章ID
    /// </summary>
    private int mGstoryId;
    /// <summary>
    /// DL用ファイル名
    /// </summary>
    private string downloadFileName;
    /// <summary>
    /// マイルーム追加ポイント
    /// </summary>
    private int getMyroomScore;
    /// <summary>
    /// 解放キャラID
    /// </summary>
    private int releasCharaId;
    /// <summary>
    /// マイルーム解放フラグ
    /// </summary>
    private bool myroomReleasFlag;

    /// <summary>
    /// ガチャアイテム通番
    /// </summary>
    public int MGachaItemId
    {
        get
        {
            return mGachaItemId;
        }
    }
    /// <summary>
    /// ガチャアイテム名
    /// </summary>
    public string ItemName
    {
        get
        {
            return itemName;
        }
    }
    /// <summary>
    /// 抽選Rate
    /// </summary>
    public int Rate
    {
        get
        {
            return rate;
        }
    }
    /// <summary>
    /// 取得時画像
    /// </summary>
    public string ItemImage
    {
        get
        {
            return itemImage;
        }
    }
    /// <summary>
    /// 説明
    /// </summary>
    public string ItemDetails
    {
        get
        {
            return itemDetails;
        }
    }
    /// <summary>
    /// 取得状態
    /// </summary>
    public bool GetFlag
    {
        get
        {
            return getFlag;
        }
    }
    /// <summary>
    /// アイテム種別（1：文章、2：ガチャコイン、3：ガチャキャンディー、4：ルーレットチケット、5：無料ガチャチケット、6:ハズレ、7：言語解放、8：マイルームきせかえ）
    /// </summary>
    public int ItemType
    {
        get
        {
            return itemType;
        }
    }
    /// <summary>
    /// 元文章ID
    /// </summary>
    public int MGstoryId
    {
        get
        {
            return mGstoryId;
        }
    }
    /// <summary>
    /// DL用ファイル名
    /// </summary>
    public string DownloadFileName
    {
        get
        {
            return downloadFileName;
        }
    }
    /// <summary>
    /// マイルーム追加ポイント
    /// </summary>
    public int GetMyroomScore
    {
        get
        {
            return getMyroomScore;
        }
    }
    /// <summary>
    /// 解放キャラID
    /// </summary>
    public int ReleasCharaId
    {
        get
        {
            return releasCharaId;
        }
    }
    /// <summary>
     /// マイルーム解放フラグ
     /// </summary>
    public bool MyroomReleasFlag
    {
        get
        {
            return myroomReleasFlag;
        }
    }

    /// <summary>
    /// 取得時画像のパス
    /// </summary>
    public string GetItemImageUrl
    {
        get
        {
            // For type 1 the image comes from MasterDao.MGstoryDao.GetDto(mGstoryId).ImgUrl, so
            // the result depends on that lookup for mGstoryId, and itemImage is ignored.
            if (itemType == 1)
            {
                return MasterDao.MGstoryDao.GetDto(mGstoryId).ImgUrl;
            }
            // Every other type converts itemImage with no key, no sub key and zeros; with no
            // item_image key, the path passed is null.
            return MasterDao.SetPathUrl(itemImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }
    /// <summary>
    /// ダウンロードファイルのパスの取得
    /// </summary>
    public string GetDownloadFileUrl
    {
        get
        {
            // Type 8 returns download_file_name exactly as received, without SetPathUrl. A type 8
            // item and a type 2 item with the same file name therefore give different results.
            if (itemType == 8)
            {
                return downloadFileName;
            }
            return MasterDao.SetPathUrl(downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// All keys are optional, and missing ones leave the defaults 0, null or false. Booleans use
    /// Convert.ToBoolean, so get_flag may arrive as true or false, as a number where 0 means false,
    /// or as the string "true".
    /// </summary>
    public GachaItemDto(IDictionary<string, object> data)
    {
        // Ids and counts use Convert.ToInt32, so a null value yields 0 and a number too large for
        // int throws OverflowException.
        mGachaItemId = data.ContainsKey("m_gacha_item_id") ? System.Convert.ToInt32(data["m_gacha_item_id"]) : mGachaItemId;
        itemName = data.ContainsKey("name") ? (string)data["name"] : itemName;
        rate = data.ContainsKey("rate") ? System.Convert.ToInt32(data["rate"]) : rate;
        itemImage = data.ContainsKey("item_image") ? (string)data["item_image"] : itemImage;
        itemDetails = data.ContainsKey("item_details") ? (string)data["item_details"] : itemDetails;
        getFlag = data.ContainsKey("get_flag") ? System.Convert.ToBoolean(data["get_flag"]) : getFlag;
        itemType = data.ContainsKey("item_type") ? System.Convert.ToInt32(data["item_type"]) : itemType;
        mGstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : mGstoryId;
        downloadFileName = data.ContainsKey("download_file_name") ? (string)data["download_file_name"] : downloadFileName;
        getMyroomScore = data.ContainsKey("get_myroom_score") ? System.Convert.ToInt32(data["get_myroom_score"]) : getMyroomScore;
        // The keys releas_chara_id and myroom_releas_flag are matched exactly as spelled here.
        releasCharaId = data.ContainsKey("releas_chara_id") ? System.Convert.ToInt32(data["releas_chara_id"]) : releasCharaId;
        myroomReleasFlag = data.ContainsKey("myroom_releas_flag") ? System.Convert.ToBoolean(data["myroom_releas_flag"]) : myroomReleasFlag;
    }
}
