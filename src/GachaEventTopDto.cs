/*
 * Holds the data of the gacha top screen for one series, built once from the whole top API
 * response object. Most values are read-only getters over private fields.
 * BeginnerSetHeartStatusFlag also has a setter, so callers can change it after loading.
 * BannerImagePath and GachaTopImagePath turn the stored image paths into URLs through
 * MasterDao.SetPathUrl.
 */
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャTOP画面取得画面Dto
/// </summary>
public class GachaEventTopDto
{
    /// <summary>
    /// 公開ステータスID
    /// </summary>
    private int activeStatus;
    /// <summary>
    /// 交換に必要なハート数 
    /// </summary>
    private int exchangeHeartNumber;
    /// <summary>
    ///過去のバックナンバー解放開放に必要なハート数 
    /// </summary>
    private int backNumberReleasePoint;
    /// <summary>
    /// 交換可能フラグ 
    /// </summary>
    private int exchangeFlag;
    /// <summary>
    /// 無料ガチャチケットステータス 
    /// </summary>
    private int freePlayCount;
    /// <summary>
    /// 最大取得数 
    /// </summary>
    private int maxGetCount;
    /// <summary>
    /// 取得済み数
    /// </summary>
    private int getCount;
    /// <summary>
    /// 無料ガチャチケットフラグ
    /// </summary>
    private bool freePlayFlag;
    /// <summary>
    /// マルチガチャ実行ステータス
    /// </summary>
    private int multiPlayStatus;
    /// <summary>
    /// マルチガチャ実行回数
    /// </summary>
    private int multiPlayNumber;
    /// <summary>
    /// 確定レアステータス
    /// </summary>
    private int definiteRareNumber;
    /// <summary>
    /// タイトル
    /// </summary>
    private string title;
    /// <summary>
    /// 終了日
    /// </summary>
    private string endDate;
    /// <summary>
    /// バナー画像（ガチャ選択画面）
    /// </summary>
    private string bannerImage;
    /// <summary>
    /// バナー画像（TOP画面）
    /// </summary>
    private string gachaTopImage;
    /// <summary>
    /// BGM
    /// </summary>
    private string bgmFileName;
    /// <summary>
    /// 初心者ハートステータスフラグ
    /// </summary>
    public bool beginnerSetHeartStatusFlag;

    /// <summary>
    /// 月額課金ガチャ受付状態
    /// </summary>
    public bool subscriptionFlag;
    /// <summary>
    /// 無料予告日
    /// </summary>
    private string freeGachaStartDate;

    /// <summary>
    /// 公開ステータスID
    /// </summary>
    public int ActiveStatus
    {
        get
        {
            return activeStatus;
        }
    }

    /// <summary>
    /// 交換に必要なハート数 
    /// </summary>
    public int ExchangeHeartNumber
    {
        get
        {
            return exchangeHeartNumber;
        }
    }

    /// <summary>
    ///過去のバックナンバー解放開放に必要なハート数 
    /// </summary>
    public int BackNumberReleasePoint
    {
        get
        {
            return backNumberReleasePoint;
        }
    }

    /// <summary>
    /// 交換可能フラグ 
    /// </summary>
    public int ExchangeFlag
    {
        get
        {
            return exchangeFlag;
        }
    }

    /// <summary>
    /// 無料ガチャチケットステータス 
    /// </summary>
    public int FreePlayCount
    {
        get
        {
            return freePlayCount;
        }
    }

    /// <summary>
    /// 最大取得数 
    /// </summary>
    public int MaxGetCount
    {
        get
        {
            return maxGetCount;
        }
    }

    /// <summary>
    /// 取得済み数
    /// </summary>
    public int GetCount
    {
        get
        {
            return getCount;
        }
    }

    /// <summary>
    /// 無料ガチャチケットフラグ
    /// </summary>
    public bool FreePlayFlag
    {
        get
        {
            return freePlayFlag;
        }
    }

    /// <summary>
    /// マルチガチャ実行ステータス
    /// </summary>
    public int MultiPlayStatus
    {
        get
        {
            return multiPlayStatus;
        }
    }

    /// <summary>
    /// マルチガチャ実行回数
    /// </summary>
    public int MultiPlayNumber
    {
        get
        {
            return multiPlayNumber;
        }
    }

    /// <summary>
    /// 確定レアステータス
    /// </summary>
    public int DefiniteRareNumber
    {
        get
        {
            return definiteRareNumber;
        }
    }

    /// <summary>
    /// タイトル
    /// </summary>
    public string Title
    {
        get
        {
            return title;
        }
    }

    /// <summary>
    /// 終了日
    /// </summary>
    public string EndDate
    {
        get
        {
            return endDate;
        }
    }

    /// <summary>
    /// バナー画像（ガチャ選択画面）
    /// </summary>
    public string BannerImage
    {
        get
        {
            return bannerImage;
        }
    }

    /// <summary>
    /// バナー画像（TOP画面）
    /// </summary>
    public string GachaTopImage
    {
        get
        {
            return gachaTopImage;
        }
    }

    /// <summary>
    /// BGM
    /// </summary>
    public string BgmFileName
    {
        get
        {
            return bgmFileName;
        }
    }

    /// <summary>
    /// 初心者ハートステータスフラグ
    /// </summary>
    public bool BeginnerSetHeartStatusFlag
    {
        get
        {
            return beginnerSetHeartStatusFlag;
        }
        set
        {
            // This is the only property setter in the type; the field it writes is also public and
            // can be assigned directly.
            beginnerSetHeartStatusFlag = value;
        }
    }

    /// <summary>
    /// 月額課金ガチャが受付状態かどうか取得する
    /// </summary>
    public bool SubscriptionFlag
    {
        get
        {
            return subscriptionFlag;
        }
    }

    /// <summary>
    /// 無料予告日
    /// </summary>
    public string FreeGachaStartDate
    {
        get
        {
            return freeGachaStartDate;
        }
    }

    /// <summary>
    /// バナー画像のパスを取得する
    /// </summary>
    public string BannerImagePath
    {
        get
        {
            return MasterDao.SetPathUrl(bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// ガチャTOP画像のパスを取得する
    /// </summary>
    public string GachaTopImagePath
    {
        get
        {
            // gachaTopImage comes from gacha_top_image, a path separate from bannerImage; both are
            // converted with no key, no sub key and zeros.
            return MasterDao.SetPathUrl(gachaTopImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// Unlike the other Dtos, almost every key here is required: indexing a missing key throws
    /// KeyNotFoundException. Only free_gacha_start_date is optional, falling back to the field's
    /// default of null.
    /// </summary>
    public GachaEventTopDto(IDictionary<string, object> data)
    {
        // Numeric fields go through Convert.ToInt32, which accepts JSON numbers or numeric strings
        // and turns a null value into 0.
        activeStatus = System.Convert.ToInt32(data["active_status"]);
        exchangeHeartNumber = System.Convert.ToInt32(data["exchange_heart_number"]);
        backNumberReleasePoint = System.Convert.ToInt32(data["back_number_release_point"]);
        exchangeFlag = System.Convert.ToInt32(data["exchange_flag"]);
        freePlayCount = System.Convert.ToInt32(data["free_play_count"]);
        // gacha_get_status must be a JSON object; otherwise the as cast gives null and the next
        // line throws NullReferenceException. For {max_get_count: 3, get_count: 1}, the Dto
        // reports MaxGetCount 3 and GetCount 1.
        IDictionary<string, object> getStatus = data["gacha_get_status"] as Dictionary<string, object>;
        maxGetCount = System.Convert.ToInt32(getStatus["max_get_count"]);
        getCount = System.Convert.ToInt32(getStatus["get_count"]);
        // The direct bool cast needs a real JSON boolean: a value of 1 throws InvalidCastException
        // and null throws NullReferenceException, unlike the Convert.ToBoolean used in
        // GachaItemDto.
        freePlayFlag = (bool)data["free_play_flag"];
        multiPlayStatus = System.Convert.ToInt32(data["multi_play_status"]);
        multiPlayNumber = System.Convert.ToInt32(data["multi_play_number"]);
        definiteRareNumber = System.Convert.ToInt32(data["definite_rare_number"]);
        // Text fields use a direct string cast, so a null value gives null and a number throws
        // InvalidCastException.
        title = (string)data["title"];
        endDate = (string)data["end_date"];
        bannerImage = (string)data["banner_image"];
        gachaTopImage = (string)data["gacha_top_image"];
        bgmFileName = (string)data["bgm_file_name"];
        // Like free_play_flag, this key must hold a JSON boolean; the value can later be changed
        // through the property setter.
        beginnerSetHeartStatusFlag = (bool)data["beginner_set_heart_status_flag"];
        freeGachaStartDate = data.ContainsKey("free_gacha_start_date") ? (string)data["free_gacha_start_date"] : freeGachaStartDate;
    }
}
