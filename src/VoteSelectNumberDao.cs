/*
 * Loads the data for the vote-count selection step in one web request and keeps it in static
 * fields. These hold the vote's active status, the tickets needed to vote, a character's name,
 * title, image and group, and the fever odds and image. Using resets most of those fields, waits
 * for the response, then sets each one whose key is present. The URL properties build full
 * addresses on each read from MasterDao helpers and the vote id in VoteActiveStatusDto. They need
 * a response that carried active_status.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteSelectNumberDao
{
    private static VoteActiveStatusDto voteActiveStatusDto = null;      // 投票活性情報
    private static int ticketNumber = 0;                                // 投票に必要なチケット枚数
    private static string charaImgUrl = null;
    private static string charaName = null;
    private static string charaTitle = null;
    private static int groupId = 0;
    private static string groupName = null;
    private static int feverOdds = 0;
    private static string feverImageFileName = null;
    private static string imageFileName = null;

    public static VoteActiveStatusDto VoteActiveStatusDto
    {
        get { return voteActiveStatusDto; }
    }

    /// <summary>
    /// The public setter lets the value change after Using without a new request. The next Using
    /// resets it to 0 first.
    /// </summary>
    public static int TicketNumber
    {
        get
        {
            return ticketNumber;
        }
        set
        {
            ticketNumber = value;
        }
    }

    public static string CharaImgUrl
    {
        get
        {
            // Built on each read from the domain, a folder for the current vote id and the
            // cache-adjusted file name. It reads VoteActiveStatusDto.MVoteId, so active_status
            // must have been parsed.
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteActiveStatusDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, charaImgUrl);
        }
    }

    public static string CharaName
    {
        get
        {
            return charaName;
        }
    }

    public static string CharaTitle
    {
        get
        {
            return charaTitle;
        }
    }

    public static int GroupId
    {
        get
        {
            return groupId;
        }
    }

    public static string GroupName
    {
        get
        {
            return groupName;
        }
    }

    public static int FeverOdds
    {
        get
        {
            return feverOdds;
        }
    }
    public static string FeverImageFileName
    {
        get
        {
            // Built the same way as CharaImgUrl, but under the fever folder key.
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, VoteActiveStatusDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, feverImageFileName);
        }
    }

    public static string ImageFileName
    {
        get
        {
            // A null or empty name gives null rather than a bare base path. Otherwise
            // MasterDao.SetPathUrl turns the name into a URL.
            if (string.IsNullOrEmpty(imageFileName))
            {
                return null;
            }

            return MasterDao.SetPathUrl(imageFileName);
        }
    }

    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Every field except imageFileName is reset before the request, so values from an earlier
        // call never mix with a new response. imageFileName keeps its old value unless this
        // response carries a non-null one.
        voteActiveStatusDto = null;
        ticketNumber = 0;
        // Strings reset to empty, not null, so after a failed request the name getters return "".
        charaImgUrl = "";
        charaName = "";
        charaTitle = "";
        groupId = 0;
        groupName = "";
        feverOdds = 0;
        feverImageFileName = "";

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_select_number_api.php",
                                                   sendDic,
                                                   (string response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        // On an empty response the run stops with the fields still at their reset values.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> datas = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Only KeyNotFoundException is caught. Every lookup below is guarded by ContainsKey, so
        // the catch covers the nested VoteActiveStatusDto constructor, which indexes its keys
        // directly; other exception types propagate.
        try
        {
            if (datas != null)
            {
                if (datas.ContainsKey("active_status") && datas["active_status"] != null)
                {
                    // active_status is itself an object that holds both active_status and
                    // m_vote_id.
                    voteActiveStatusDto = new VoteActiveStatusDto(datas["active_status"] as Dictionary<string, object>);
                }
                // Keys absent from the response leave the reset defaults in place.
                // Convert.ToString on a present null value gives an empty string.
                if (datas.ContainsKey("ticket_number"))
                {
                    ticketNumber = Convert.ToInt32(datas["ticket_number"]);
                }
                if (datas.ContainsKey("chara_img_url"))
                {
                    charaImgUrl = Convert.ToString(datas["chara_img_url"]);
                }
                if (datas.ContainsKey("chara_name"))
                {
                    charaName = Convert.ToString(datas["chara_name"]);
                }
                if (datas.ContainsKey("chara_title"))
                {
                    charaTitle = Convert.ToString(datas["chara_title"]);
                }
                if (datas.ContainsKey("group_id"))
                {
                    groupId = Convert.ToInt32(datas["group_id"]);
                }
                if (datas.ContainsKey("group_name"))
                {
                    groupName = Convert.ToString(datas["group_name"]);
                }
                if (datas.ContainsKey("fever_odds"))
                {
                    feverOdds = Convert.ToInt32(datas["fever_odds"]);
                }
                if (datas.ContainsKey("fever_image_file_name"))
                {
                    feverImageFileName = Convert.ToString(datas["fever_image_file_name"]);
                }
                // This key is also checked for null, so a null value leaves the previous name in
                // place.
                if (datas.ContainsKey("image_file_name") && datas["image_file_name"] != null)
                {
                    imageFileName = Convert.ToString(datas["image_file_name"]);
                }
            }
        }
        catch (KeyNotFoundException ex)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }
    }
}

/// <summary>
/// Has the same shape as VoteEventDto. The nested object must contain both keys, or the constructor
/// throws KeyNotFoundException, which Using catches and logs.
/// </summary>
public class VoteActiveStatusDto
{
    private int activeStatus = 0;
    private int mVoteId = 0;

    public int ActiveStatus
    {
        get
        {
            return activeStatus;
        }
    }
    public int MVoteId
    {
        get
        {
            return mVoteId;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VoteActiveStatusDto"/> class.
    /// </summary>
    /// <param name="data">Data.</param>
    public VoteActiveStatusDto(IDictionary<string, object> data)
    {
        //----------------------------------------------
        // アクティブステータス
        //----------------------------------------------
        this.activeStatus = Convert.ToInt32(data["active_status"]);

        //----------------------------------------------
        // イベントID
        //----------------------------------------------
        this.mVoteId = Convert.ToInt32(data["m_vote_id"]);
    }
}
