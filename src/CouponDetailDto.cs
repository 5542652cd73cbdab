/*
 * Holds one story from a coupon's list of target stories, parsed from a response dictionary. It
 * keeps the story's IDs, name, genre and release date text, and builds a thumbnail URL on each
 * read from the title and story IDs and the stored image name.
 */
using System.Collections;
using System.Collections.Generic;

// クーポン対象ストーリー一覧を保持するDto
public class CouponDetailDto
{
    // ゲームにおいてのストーリーの識別用のID
    private int gstoryId;
    public int GstoryId
    {
        get { return gstoryId; }
    }

    private int titleId;
    public int TitleId
    {
        get { return titleId; }
    }

    // 公開日
    private string releaseDate = "";
    public string ReleaseDate
    {
        get { return releaseDate; }
    }

    // ストーリーのタイトル
    private string name = "";
    public string Name
    {
        get { return name; }
    }

    private int genreType;
    public int GenreType
    {
        get { return genreType; }
    }

    // 画像URL
    private string imgUrl = "";
    public string ImgUrl
    {
        // Uses the same URL assembly as BeginnerTicketDto: the domain, a path from titleId and
        // gstoryId, then a cache suffix computed from imgUrl.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, titleId, gstoryId) + MasterDao.SetCacheType(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, imgUrl); }
    }

    /// <summary>
    /// CouponDetailDtoインスタンスを生成する
    /// </summary>
    public CouponDetailDto (IDictionary<string, object> data)
    {
        this.name = data.ContainsKey("name") ? (string)data["name"] : this.name;
        this.gstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : this.gstoryId;
        // The title ID is read from m_title_id here, unlike title_id in BeginnerTicketDto. Missing
        // keys leave strings empty and numbers at 0.
        this.titleId = data.ContainsKey("m_title_id") ? System.Convert.ToInt32(data["m_title_id"]) : this.titleId;
        this.genreType = data.ContainsKey("genre_type") ? System.Convert.ToInt32(data["genre_type"]) : this.genreType;
        this.releaseDate = data.ContainsKey("release_date") ? (string)data["release_date"] : this.releaseDate;
        this.imgUrl = data.ContainsKey ("image_url") ? (string)data ["image_url"] : this.imgUrl;
    }
}
