/*
 * Fetches the character comment data for the current vote once, until Reset, and keeps it in
 * static members shared across the program. Using is a coroutine. It posts the vote id taken from
 * SessionData, steps the web request one frame per yield, then decodes the JSON reply into one
 * MCharaCommentVoteDto and a list of MVoteCharaCommentDto. Reset clears the done flag, so the next
 * Using call requests again. Each character's image URL reads the vote id held by VoteHomeDao, so
 * that data must be loaded before ImgUrl is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteCharaCommentDao
{
    /// <summary>
    /// Set only after a reply has been walked with no missing key. While it is false, every Using
    /// call sends a fresh request.
    /// </summary>
    private static bool isDone = false;
    private static int voteId;

    static public IList<MVoteCharaCommentDto> mVoteCharaCommentList = new List<MVoteCharaCommentDto>();
    static public MCharaCommentVoteDto mCharaCommentVoteDto;
    public static IEnumerator Using()
    {
        if (isDone)
        {
            yield break;
        }

        Dictionary<string, object> postData = new Dictionary<string, object>();
        // Falls back to 0 when the session holds no vote id.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);


        postData.Add("vote_id", voteId);
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_chara_comment_api.php", postData, (response) => { responseData = response; });
        // Advances the request coroutine by hand and yields one frame per step, so the code below
        // runs only after the reply callback has filled responseData.
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty reply ends here without setting isDone. The previous static data stays, and the
        // next call retries.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            foreach (KeyValuePair<string, object> data in responseDic)
            {

                if ((string)data.Key == "active_status")
                {

                    mCharaCommentVoteDto = new MCharaCommentVoteDto(data.Value as Dictionary<string, object>);
                }
                else if ((string)data.Key == "vote_chara_comment_list")
                {
                    // A null list leaves the previous comment list in place. A non-null one
                    // replaces it, sized to the reply's element count.
                    if (data.Value != null)
                    {
                        IList list = (data.Value as IList);
                        mVoteCharaCommentList = new List<MVoteCharaCommentDto>(list.Count);
                        foreach (IDictionary<string, object> recieveData in list)
                        {
                            mVoteCharaCommentList.Add(new MVoteCharaCommentDto(recieveData));
                        }
                    }
                }
            }
            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            // A missing key in any entry lands here. The error and stack trace are logged, isDone
            // stays false, and members assigned before the failure keep their new values.
            Debug.LogError("総選挙ホーム画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }

    public static void Reset()
    {
        isDone = false;
    }

    public static MCharaCommentVoteDto MCharaCommentVoteEventDto
    {
        get
        {
            return mCharaCommentVoteDto;
        }
    }

    public static IList<MVoteCharaCommentDto> VoteCharaCommentDtoList
    {
        get
        {
            // The public field can be set to null from outside, so the getter restores an empty
            // list instead of returning null.
            if (mVoteCharaCommentList == null)
            {
                mVoteCharaCommentList = new List<MVoteCharaCommentDto>();
            }
            return mVoteCharaCommentList;
        }
    }
}


/// <summary>
/// Summary of the vote event for the comment screen, built from the object under the reply's
/// active_status key.
/// </summary>
public class MCharaCommentVoteDto
{
    private int activeStatusId;
    private int mVoteId;
    private string voteName;
    private string imgUrl;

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
            // Resolves the stored file name through MasterDao under the m_vote key, using this
            // object's own vote id.
            return MasterDao.SetPathUrl(this.imgUrl, MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, 0, 0, this.mVoteId);
        }
    }

    public MCharaCommentVoteDto(IDictionary<string, object> data)
    {
        this.activeStatusId = Convert.ToInt32(data["active_status"]);
        this.mVoteId = Convert.ToInt32(data["m_vote_id"]);
        this.voteName = (string)data["vote_name"];
        this.imgUrl = ((string)data["image_file_name"]);

    }
}

/// <summary>
/// One character's entry from vote_chara_comment_list.
/// </summary>
public class MVoteCharaCommentDto
{
    private int charaId;
    private string charaName;
    private string imgUrl;
    private string charaComment;
    private int currentRank;
    private int lastVoteGroupId;
    public int CharaId
    {
        get
        {
            return this.charaId;
        }

    }

    public string CharaName
    {
        get
        {
            return this.charaName;
        }

    }

    public string ImgUrl
    {
        get
        {
            // Takes the vote id from VoteHomeDao.mVoteDto, not from this object, so it throws
            // NullReferenceException until VoteHomeDao.Using has stored a vote_event.
            return MasterDao.SetPathUrl(this.imgUrl, MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, 0, 0, VoteHomeDao.mVoteDto.MVoteId);
        }
    }


    public string CharaComment
    {
        get
        {
            return this.charaComment;
        }
    }

    public int CurrentRank
    {
        get
        {
            return this.currentRank;
        }
    }

    public int LastVoteGroupId
    {
        get
        {
            return this.lastVoteGroupId;
        }
    }

    public MVoteCharaCommentDto(IDictionary<string, object> data)
    {
        // All six keys are required. A missing one raises KeyNotFoundException, which Using
        // catches and logs.
        this.charaId = Convert.ToInt32(data["chara_id"]);
        this.charaName = (string)data["chara_name"];
        this.imgUrl = (string)data["image_file_name"];
        this.charaComment = (string)data["chara_comment"];
        this.currentRank = Convert.ToInt32(data["current_rank"]);
        this.lastVoteGroupId = Convert.ToInt32(data["last_m_vote_group_id"]);
    }

}
