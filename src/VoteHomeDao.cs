/*
 * Loads the vote home screen data once per session and exposes it through static members that the
 * rest of the program reads directly. Using is a coroutine: it posts the session's vote id, waits
 * for the reply frame by frame, then walks the decoded JSON and builds one object per known key.
 * These cover the vote event, the fever info, and lists of banners, news topics, help topics and
 * recent vote results. Several of these objects build their image URLs from the vote id in
 * mVoteDto, so vote_event must be loaded before their ImgUrl is read. Reset clears the done flag
 * so the next Using call fetches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static MasterDao;

public class VoteHomeDao
{
    /// <summary>
    /// Becomes true only after a whole reply has been walked with no missing key. While it is
    /// false, Using always sends a request.
    /// </summary>
    private static bool isDone = false;

    /// <summary>
    /// Each load replaces these public static lists rather than clearing them, so a reference taken
    /// earlier keeps the old entries.
    /// </summary>
    public static IList<MVoteAnnounceBannerDto> mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>();

    public static IList<MVoteNewsTopicDto> mVoteNewsTopicList = new List<MVoteNewsTopicDto>();

    public static IList<MVoteHelpTopicDto> mVoteHelpTopicList = new List<MVoteHelpTopicDto>();

    public static IList<MVoteInfoDto> mVoteInfoList = new List<MVoteInfoDto>();

    public static bool UpdateTicketFlag = false;

    private static int voteId;
    public static MVoteDto mVoteDto;
    public static MFeverDto mFeverDto;
    /// <summary>
    /// Holds the total_ticket value from the last reply. It can also be written through
    /// TotalTicketCount.
    /// </summary>
    private static int totalTicketCount;

    /// <summary>
    /// getter/setter
    /// </summary>
    public static int TotalTicketCount
    {
        get
        {
            return totalTicketCount;
        }

        set
        {
            totalTicketCount = value;
        }
    }


    public static IEnumerator Using()
    {
        if (isDone)
        {
            yield break;
        }

        Dictionary<string, object> postData = new Dictionary<string, object>();
        // Defaults to 0 when the session holds no vote id. The value is sent as m_vote_id.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);


        postData.Add("m_vote_id", voteId);
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_home_api.php", postData, (response) => { responseData = response; });
        // Drives the request coroutine by hand, one frame per step, so the callback has set
        // responseData before the code below runs.
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty reply leaves isDone false and all static data as it was, so the next call tries
        // again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // The branches below pick known keys out of the decoded dictionary in whatever order they
        // arrive and pass over keys they do not know.
        IDictionary<string, object> responseDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            foreach (KeyValuePair<string, object> data in responseDic)
            {
                if ((string)data.Key == "vote_event")
                {
                    // A null vote_event keeps the previous MVoteDto. The image URLs of the banner,
                    // fever, help and vote info objects depend on that object.
                    if (data.Value != null)
                    {
                        mVoteDto = new MVoteDto(data.Value as Dictionary<string, object>);
                    }
                }

                else if ((string)data.Key == "banner_list")
                {

                    // A missing or non-list value keeps the old list. Otherwise the list is
                    // rebuilt from scratch, with the reply's count as its capacity.
                    IList list = data.Value as IList;

                    if (list != null)
                    {
                        mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>(list.Count);
                        // Each element must be a string-keyed dictionary, or the foreach cast
                        // throws InvalidCastException, which the catch below does not handle.
                        foreach (IDictionary<string, object> recieveData in list)
                        {
                            mVoteAnnounceBannerList.Add(new MVoteAnnounceBannerDto(recieveData));
                        }
                    }
                }
                else if ((string)data.Key == "news_topics_list")
                {

                    IList list = data.Value as IList;

                    if (list != null)
                    {
                        mVoteNewsTopicList = new List<MVoteNewsTopicDto>(list.Count);
                        foreach (IDictionary<string, object> recieveData in list)
                        {
                            mVoteNewsTopicList.Add(new MVoteNewsTopicDto(recieveData));
                        }
                    }
                }
                else if ((string)data.Key == "fever_info")
                {

                    // A null fever_info keeps the previous MFeverDto instead of clearing it.
                    if (data.Value != null)
                    {
                        mFeverDto = new MFeverDto(data.Value as Dictionary<string, object>);
                    }
                }
                else if ((string)data.Key == "help_list")
                {

                    IList list = data.Value as IList;

                    if (list != null)
                    {
                        mVoteHelpTopicList = new List<MVoteHelpTopicDto>(list.Count);
                        foreach (IDictionary<string, object> recieveData in list)
                        {
                            mVoteHelpTopicList.Add(new MVoteHelpTopicDto(recieveData));
                        }
                    }
                }
                else if ((string)data.Key == "recently_vote_info_list")
                {
                    // Same rule as the other lists: only a non-null list replaces mVoteInfoList.
                    IList list = data.Value as IList;
                    if (list != null)
                    {
                        mVoteInfoList = new List<MVoteInfoDto>(list.Count);
                        foreach (IDictionary<string, object> recieveData in list)
                        {
                            mVoteInfoList.Add(new MVoteInfoDto(recieveData));
                        }
                    }

                }
                else if (responseDic.ContainsKey("total_ticket") && responseDic["total_ticket"] != null)
                {
                    // The test above checks the whole reply, not the current key. So for every key
                    // not matched earlier, total_ticket itself included, a non-null total_ticket
                    // is read again. It yields the same count each time: 5 stays 5.
                    TotalTicketCount = Convert.ToInt32(responseDic["total_ticket"]);
                }


            }
            // Reached only when every entry was handled. A KeyNotFoundException from any DTO
            // constructor skips it.
            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            // Logs the error and its stack trace. Objects replaced before the failure keep their
            // new values, and isDone stays false.
            UnityEngine.Debug.LogError("総選挙ホーム画面データ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(e.StackTrace);
        }
    }

    public static void Reset()
    {
        // Only clears the flag. The static data stays readable until the next Using replaces it.
        isDone = false;
    }


    public static MVoteDto MVoteEventDto
    {
        get
        {
            // Returns null until a vote_event has been loaded.
            return mVoteDto;
        }
    }

    public static IList<MVoteAnnounceBannerDto> VoteAnnounceBannerDtoList
    {
        get
        {
            // The list fields are public and may be set to null elsewhere, so each list getter
            // puts in a fresh empty list instead of returning null.
            if (mVoteAnnounceBannerList == null)
            {
                mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>();
            }
            return mVoteAnnounceBannerList;
        }
    }

    //****************************************************************
    public static IList<MVoteNewsTopicDto> VoteNewsTopicList
    {
        get
        {
            if (mVoteNewsTopicList == null)
            {
                mVoteNewsTopicList = new List<MVoteNewsTopicDto>();
            }
            return mVoteNewsTopicList;
        }
    }

    //****************************************************************
    public static MFeverDto MFeverDto
    {
        get
        {
            // Unlike the list getters, this returns null until a fever_info entry has been loaded.
            return mFeverDto;
        }
    }

    //****************************************************************

    public static IList<MVoteHelpTopicDto> VoteHelpTopicList
    {
        get
        {
            if (mVoteHelpTopicList == null)
            {
                mVoteHelpTopicList = new List<MVoteHelpTopicDto>();
            }
            return mVoteHelpTopicList;
        }
    }

    //****************************************************************
    public static IList<MVoteInfoDto> VoteInfoList
    {
        get
        {
            if (mVoteInfoList == null)
            {
                mVoteInfoList = new List<MVoteInfoDto>();
            }
            return mVoteInfoList;
        }
    }

}


/// <summary>
/// Header of the vote event, read from the vote_event object. Its MVoteId is the vote id that the
/// other home-screen objects use for their image paths.
/// </summary>
public class MVoteDto
{
    private int activeStatusId;
    private int mVoteId;
    private int ticketNumber;
    private string voteName;
    private string imgUrl;
    private string ticketName;
    private UnityEngine.Color bgColor;
    private string ticketIconUrl;

    public int ActiveStatusId
    {
        get
        {
            return this.activeStatusId;
        }
    }
    public int MVoteId
    {
        get
        {
            return this.mVoteId;
        }
    }
    public int TicketNumber
    {
        get
        {
            return this.ticketNumber;
        }
    }
    public string VoteName
    {
        get
        {
            return this.voteName;
        }
    }
    public string ImgUrl
    {
        get
        {
            // Joins three parts: the source domain, the file path under m_vote for this vote id,
            // and the file name passed through SetCacheType for the m_vote key.
            return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, this.mVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, this.imgUrl);
        }
    }
    public string TicketName
    {
        get
        {
            return this.ticketName;
        }
    }
    public UnityEngine.Color BgColor
    {
        get
        {
            return this.bgColor;
        }
    }

    public string TicketIconUrl
    {
        get
        {
            // An empty or null icon name yields null rather than a resolved URL, so callers can
            // test for a missing icon.
            if (string.IsNullOrEmpty(ticketIconUrl))
            {
                return null;
            }
            return MasterDao.SetPathUrl(ticketIconUrl, KEY.none, SUB_KEY.none, 0, 0, 0);
        }
    }
    public MVoteDto(IDictionary<string, object> data)
    {
        // A null map leaves every field at its default, including an MVoteId of 0 and an all-zero
        // colour.
        if (data != null)
        {
            this.activeStatusId = Convert.ToInt32(data["active_status"]);
            this.mVoteId = Convert.ToInt32(data["m_vote_id"]);
            this.ticketNumber = Convert.ToInt32(data["get_ticket_number"]);
            this.voteName = (string)data["vote_name"];
            this.imgUrl = (string)data["image_file_name"];
            this.ticketName = (string)data["ticket_name"];
            // ColorUtility reads an HTML colour string such as "#FF0000" into bgColor. Its success
            // result is not checked, so the colour is whatever the call writes.
            UnityEngine.ColorUtility.TryParseHtmlString((string)data["background_color"], out this.bgColor);
            this.ticketIconUrl = (string)data["ticket_icon_file_name"];
        }
    }
}

/// <summary>
/// One banner from banner_list. It stores an image, an action type and that action's data string.
/// </summary>
public class MVoteAnnounceBannerDto
{
    private int actionType;
    private string imgUrl;
    private string actionData;

    public string ImgUrl
    {
        get
        {
            // Needs VoteHomeDao.mVoteDto to be set. The path is built from that vote id under
            // m_vote_announce_banner, followed by the cache-typed file name.
            return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_announce_banner, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_announce_banner, MasterDao.SUB_KEY.image_file_name, this.imgUrl);
        }
    }
    public int ActionType
    {
        get
        {
            return this.actionType;
        }
    }
    public string ActionData
    {
        get
        {
            return this.actionData;
        }
    }

    public MVoteAnnounceBannerDto(IDictionary<string, object> data)
    {
        this.imgUrl = (string)data["image_file_name"];
        this.actionType = Convert.ToInt32(data["type"]);
        this.actionData = ((string)data["data"]);
    }
}


/// <summary>
/// One news headline from news_topics_list, kept as the strings received, the date included.
/// </summary>
public class MVoteNewsTopicDto
{
    private string displayDate;
    private string voteTopicsTitle;
    private string linkUrl;

    public string DisplayDate
    {
        get { return this.displayDate; }
    }
    public string VoteTopicsTitle
    {
        get { return this.voteTopicsTitle; }
    }
    public string LinkUrl
    {
        get { return this.linkUrl; }
    }

    public MVoteNewsTopicDto(IDictionary<string, object> data)
    {
        this.displayDate = (string)data["display_date"];
        this.voteTopicsTitle = (string)data["topics_title"];
        this.linkUrl = (string)data["link_url"];
    }
}


/// <summary>
/// Fever info from fever_info. A null map leaves the odds at 0 and the image name null.
/// </summary>
public class MFeverDto
{
    private int feverOdds;
    private string imgUrl;

    public int FeverOdds
    {
        get
        {
            return this.feverOdds;
        }
    }
    public string ImgUrl
    {
        get
        {
            // Same URL pattern as the banner, but under m_vote_fever. VoteHomeDao.mVoteDto must
            // already be set.
            return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, this.imgUrl);
        }
    }
    public MFeverDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            this.feverOdds = Convert.ToInt32(data["fever_odds"]);
            this.imgUrl = (string)data["fever_image_file_name"];
        }
    }
}

/// <summary>
/// One help entry from help_list, pairing an image with a link.
/// </summary>
public class MVoteHelpTopicDto
{
    private string imgUrl;
    private string linkUrl;

    public string ImgUrl
    {
        // Built under m_vote_help with the current vote's id, so it also depends on mVoteDto being
        // loaded.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_help, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_help, MasterDao.SUB_KEY.image_file_name, this.imgUrl); }
    }
    public string LinkUrl
    {
        get { return this.linkUrl; }
    }

    public MVoteHelpTopicDto(IDictionary<string, object> data)
    {
        this.imgUrl = (string)data["image_file_name"];
        this.linkUrl = (string)data["link_url"];
    }
}

/// <summary>
/// One character's recent result from recently_vote_info_list.
/// </summary>
public class MVoteInfoDto
{
    private string name;
    private string imgUrl;
    private string comment;
    private int charaId;
    private int currentRank;
    private int lastVoteGroupId;
    private int voteTicketNumber;

    public string ImgUrl
    {
        get
        {
            // Uses the m_vote_chara key with VoteHomeDao's vote id, so mVoteDto must be loaded
            // first.
            return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, this.imgUrl);
        }
    }

    public string Name
    {
        get
        {
            return this.name;
        }
    }
    public string Comment
    {
        get
        {
            return this.comment;
        }
    }
    public int CurrentRank
    {
        get
        {
            return this.currentRank;
        }
    }
    public int CharaId
    {
        get { return charaId; }
    }
    public int LastVoteGroupId
    {
        get
        {
            return lastVoteGroupId;
        }
    }

    /// <summary>
    /// All six keys are required. A missing one throws KeyNotFoundException, which stops Using
    /// before isDone is set.
    /// </summary>
    public MVoteInfoDto(IDictionary<string, object> data)
    {
        this.imgUrl = (string)data["image_file_name"];
        this.name = (string)data["chara_name"];
        this.comment = (string)data["chara_comment"];
        this.currentRank = Convert.ToInt32(data["current_rank"]);
        this.charaId = Convert.ToInt32(data["chara_id"]);
        this.lastVoteGroupId = Convert.ToInt32(data["last_m_vote_group_id"]);
    }
}
