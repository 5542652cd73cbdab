/*
 * Holds one story row, and every key is optional. A field is read only when its key is present,
 * otherwise it keeps its initializer value (0, false or an empty string). ImgUrl builds a full
 * thumbnail address on each read. It joins the source domain, a path derived from TitleId and
 * GstoryId, and the cache-typed file name.
 */
using System;
using System.Collections.Generic;

public class MGstoryDto
{
    private int gstoryId;
    private int genreId;
    private int storyType;
    private int titleId;
    private int charaId;
    /// <summary>
    /// Because these start empty, a row without img, name or detail yields an empty string, not
    /// null.
    /// </summary>
    private string imgUrl = "";
    private string name = "";
    private string detail = "";
    private int dlgroupId;
    private int exchangePoint;
    private int saleBeforeExchangePoint;
    private int freeChapterId;
    private int ratingCount;
    private double ratingAverage;
    private bool newStoryFlag;
    private int allStoryFreeFlag;
    private int playLimitStoryFlag;
    private int noSubscriptionExchangeFlag;
    private int sortNumber;
    private int baseExchangePoint;
    private int number;

    public int GstoryId
    {
        get { return gstoryId; }
    }

    public int GenreId
    {
        get { return genreId; }
    }

    public int StoryType
    {
        get { return storyType; }
    }

    public int TitleId
    {
        get { return titleId; }
    }

    public int CharaId
    {
        get { return charaId; }
    }

    public string ImgUrl
    {
        get
        {
            // This is plain concatenation: the domain, then MasterDao.GetSrcFilePath for this
            // title and story, then MasterDao.SetCacheType applied to the stored file name.
            return MasterDao.SRC_DOMAIN +
                MasterDao.GetSrcFilePath(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, titleId, gstoryId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, imgUrl);
        }
    }

    public string Name
    {
        get { return name; }
    }

    public string Detail
    {
        get { return detail; }
    }

    public int DlGroupId
    {
        get { return dlgroupId; }
    }

    public int ExchangePoint
    {
        get { return exchangePoint; }
    }

    public int SaleBeforeExchangePoint
    {
        get { return saleBeforeExchangePoint; }
    }

    public int FreeChapterId
    {
        get { return freeChapterId; }
    }

    public int RatingCount
    {
        get { return ratingCount; }
    }

    public double RatingAverage
    {
        get { return ratingAverage; }
    }

    public bool NewStoryFlag
    {
        get { return newStoryFlag; }
    }

    public int AllStoryFreeFlag
    {
        get { return allStoryFreeFlag; }
    }

    public int PlayLimitStoryFlag
    {
        get { return playLimitStoryFlag; }
    }

    public int NoSubscriptionExchangeFlag
    {
        get { return noSubscriptionExchangeFlag; }
    }

    public int SortNumber
    {
        get { return sortNumber; }
    }

    public int BaseExchangePoint
    {
        get { return baseExchangePoint; }
    }

    public int Number
    {
        get { return number; }
    }

    public MGstoryDto(IDictionary<string, object> data)
    {

        // Each ternary falls back to the field itself, which at this point still holds its
        // initializer value.
        gstoryId = data.ContainsKey("gsid") ? Convert.ToInt32(data["gsid"]) : gstoryId;
        genreId = data.ContainsKey("geid") ? Convert.ToInt32(data["geid"]) : genreId;
        storyType = data.ContainsKey("st") ? Convert.ToInt32(data["st"]) : storyType;
        titleId = data.ContainsKey("tid") ? Convert.ToInt32(data["tid"]) : titleId;
        charaId = data.ContainsKey("cid") ? Convert.ToInt32(data["cid"]) : charaId;
        // A present key with a non-string value makes the cast throw InvalidCastException. A null
        // value replaces the empty default with null.
        imgUrl = data.ContainsKey("img") ? (string)data["img"] : imgUrl;
        name = data.ContainsKey("name") ? (string)data["name"] : name;
        detail = data.ContainsKey("detail") ? (string)data["detail"] : detail;
        // Convert.ToInt32 rounds fractional numbers to even, so 2.5 becomes 2 and 3.5 becomes 4. A
        // null value gives 0, and a non-numeric string throws FormatException.
        dlgroupId = data.ContainsKey("dlgrid") ? Convert.ToInt32(data["dlgrid"]) : dlgroupId;
        exchangePoint = data.ContainsKey("epn") ? Convert.ToInt32(data["epn"]) : exchangePoint;
        saleBeforeExchangePoint = data.ContainsKey("sbepn") ? Convert.ToInt32(data["sbepn"]) : saleBeforeExchangePoint;
        freeChapterId = data.ContainsKey("fcid") ? Convert.ToInt32(data["fcid"]) : freeChapterId;
        ratingCount = data.ContainsKey("rc") ? Convert.ToInt32(data["rc"]) : ratingCount;
        ratingAverage = data.ContainsKey("ra") ? Convert.ToDouble(data["ra"]) : ratingAverage;
        // Convert.ToBoolean accepts a bool, any number (non-zero is true), or the strings "True"
        // and "False". A string such as "1" throws FormatException.
        newStoryFlag = data.ContainsKey("nflag") ? Convert.ToBoolean(data["nflag"]) : newStoryFlag;
        allStoryFreeFlag = data.ContainsKey("asfflg") ? Convert.ToInt32(data["asfflg"]) : allStoryFreeFlag;
        playLimitStoryFlag = data.ContainsKey("plsflg") ? Convert.ToInt32(data["plsflg"]) : playLimitStoryFlag;
        noSubscriptionExchangeFlag = data.ContainsKey("nseflg") ? Convert.ToInt32(data["nseflg"]) : noSubscriptionExchangeFlag;
        sortNumber = data.ContainsKey("sort") ? Convert.ToInt32(data["sort"]) : sortNumber;
        baseExchangePoint = data.ContainsKey("bepn") ? Convert.ToInt32(data["bepn"]) : baseExchangePoint;
        number = data.ContainsKey("num") ? Convert.ToInt32(data["num"]) : number;
    }
}
