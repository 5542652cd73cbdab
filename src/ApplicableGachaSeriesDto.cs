/*
 * Holds one gacha series entry read from a dictionary of response data. It keeps the series ID and
 * the banner file name, and builds a full banner URL from that name each time the URL is read.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 教育ガチャの対象となるガチャのシリーズ情報
/// </summary>
public class ApplicableGachaSeriesDto
{
    /// <summary>
    /// シリーズID
    /// </summary>
    private int gachaSeriesId;
    public int GachaSeriesId
    {
        get { return gachaSeriesId; }
    }

    /// <summary>
    /// シリーズタイトル画像パス
    /// </summary>
    private string bannerImage;
    public string BannerImage
    {
        get { return bannerImage; }
    }

    /// <summary>
    /// シリーズタイトル画像ファイルへの絶対パスのURL
    /// </summary>
    public string BannerImagePath
    {
        // Built on every read by MasterDao.SetPathUrl from the stored file name, with the none
        // keys and zeroes passed in place of a master table key and IDs.
        get { return MasterDao.SetPathUrl(bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); }
    }

    /// <summary>
    /// ApplicableGachaSeriesDtoインスタンス生成処理
    /// </summary>
    public ApplicableGachaSeriesDto(IDictionary<string, object> data)
    {
        // A missing key leaves the field at its default, so gachaSeriesId stays 0 and bannerImage
        // stays null.
        this.gachaSeriesId = (data.ContainsKey("m_gacha_series_id") ? System.Convert.ToInt32(data["m_gacha_series_id"]) : this.gachaSeriesId);
        this.bannerImage = (data.ContainsKey("banner_image") ? (string)data["banner_image"] : this.bannerImage);
    }
}
