/*
 * Holds one entry of the active gacha list, built from a JSON object by its constructor and read
 * through getters only. BannerImagePath turns the stored banner path into a URL through
 * MasterDao.SetPathUrl; the other properties return the raw values.
 */
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャイベント一覧取得画面Dto
/// </summary>
public class GachaEventListDto
{
    /// <summary>
    /// マスタガチャ通番
    /// </summary>
    private int mGachaId;
    /// <summary>
    /// 開放ハート数
    /// </summary>
    private int releasePoint;
    /// <summary>
    /// 交換可能フラグ
    /// </summary>
    private int exchangeFlag;
    /// <summary>
    /// タイトル
    /// </summary>
    private string title;
    /// <summary>
    /// 詳細
    /// </summary>
    private string detail;
    /// <summary>
    /// バナー画像（ガチャ選択画面）
    /// </summary>
    private string bannerImage;
    /// <summary>
    /// 終了日
    /// </summary>
    private string endDate;
    /// <summary>
    /// ハート表示フラグ
    /// </summary>
    private int releasePointDisplayFlag = 1;
    /// <summary>
    /// 無料予告
    /// </summary>
    private string freeGachaStartDate;

    /// <summary>
    /// マスタガチャ通番
    /// </summary>
    public int MGachaId
    {
        get
        {
            return mGachaId;
        }
    }

    /// <summary>
    /// 開放ハート数
    /// </summary>
    public int ReleasePoint
    {
        get
        {
            return releasePoint;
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
    /// 詳細
    /// </summary>
    public string Detail
    {
        get
        {
            return detail;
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
    /// ハート表示フラグ
    /// </summary>
    public int ReleasePointDisplayFlag
    {
        get
        {
            return releasePointDisplayFlag;
        }
    }
    /// <summary>
    /// 無料予告
    /// </summary>
    public string FreeGachaStartDate
    {
        get
        {
            return freeGachaStartDate;
        }
    }

    /// <summary>
    /// バナー画像のパス
    /// </summary>
    public string BannerImagePath
    {
        get
        {
            // bannerImage is passed with no key, no sub key and zeros; it is null when the entry
            // had no banner_image key.
            return MasterDao.SetPathUrl(bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves the field's initial value: 0 or null, except
    /// releasePointDisplayFlag, which defaults to 1. For an entry holding only m_gacha_id 5,
    /// MGachaId is 5, ReleasePointDisplayFlag is 1 and Title is null.
    /// </summary>
    public GachaEventListDto(IDictionary<string, object> data)
    {
        // A key present with a null value converts to 0 through Convert.ToInt32, and a non-numeric
        // string makes it throw FormatException. The text fields take null as is, but a non-string
        // value makes their cast throw InvalidCastException.
        mGachaId = data.ContainsKey("m_gacha_id") ? System.Convert.ToInt32(data["m_gacha_id"]) : mGachaId;
        releasePoint = data.ContainsKey("release_point") ? System.Convert.ToInt32(data["release_point"]) : releasePoint;
        exchangeFlag = data.ContainsKey("exchange_flag") ? System.Convert.ToInt32(data["exchange_flag"]) : exchangeFlag;
        title = data.ContainsKey("title") ? (string)data["title"] : title;
        detail = data.ContainsKey("detail") ? (string)data["detail"] : detail;
        bannerImage = data.ContainsKey("banner_image") ? (string)data["banner_image"] : bannerImage;
        endDate = data.ContainsKey("end_date") ? (string)data["end_date"] : endDate;
        releasePointDisplayFlag = data.ContainsKey("release_point_display_flag") ? System.Convert.ToInt32(data["release_point_display_flag"]) : releasePointDisplayFlag;
        freeGachaStartDate = data.ContainsKey("free_gacha_start_date") ? (string)data["free_gacha_start_date"] : freeGachaStartDate;
    }
}
