/*
 * Fetches the vote ranking through a coroutine and keeps it in static fields. These hold
 * character, group and title master data keyed by id, the total ranking list, per-group ranking
 * lists, and the vote's status, id and last update date. Using runs the web request, deserializes
 * the JSON and replaces each collection whose key appears. It then sets isDone, so later calls
 * return at once until Reset clears the flag. The collection properties create empty containers on
 * demand and never return null. The three GetVote...Dto lookups return null for an id with no
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///　出来るだけ初回にリクエストする用
/// </summary>
public class VoteRankingMasterDao
{
    /// <summary>
    /// This flag is set only after a whole non-empty response has been parsed. An empty response or
    /// an exception mid-parse leaves it false, so the next Using tries again.
    /// </summary>
    public static bool isDone = false;
    private static int activeStatus = 0;
    private static int voteId = 0;
    private static string latestUpdateDate = null;
    private static IDictionary<int, VoteRankingCharaDto> mVoteCharaDtoDic = null;    // キャラ情報
    private static IDictionary<int, VoteRankingGroupDto> mVoteGroupDtoDic = null;    // グループ情報
    private static IDictionary<int, VoteRankingTitleDto> mVoteTitleDtoDic = null;    // タイトル情報
    private static IList<VoteCharaRankingDto> totalRankingList = null;                 // 総合ランキング
    private static IDictionary<int, IList<VoteCharaRankingDto>> groupRankingDic = null;          // グループ別ランキング

    public static int ActiveStatus
    {
        get { return activeStatus; }
    }

    public static int VoteId
    {
        get { return voteId; }
    }

    public static string LatestUpdateDate
    {
        get { return latestUpdateDate; }
    }

    /// <summary>
    /// Each collection getter calls init first, which creates an empty container for any field
    /// still null. Reading before Using therefore returns an empty collection instead of null.
    /// </summary>
    public static IDictionary<int, VoteRankingCharaDto> MVoteCharaDtoDic
    {
        get
        {
            init();
            return mVoteCharaDtoDic;
        }
    }

    public static IDictionary<int, VoteRankingGroupDto> MVoteGroupDtoDic
    {
        get
        {
            init();
            return mVoteGroupDtoDic;
        }
    }

    public static IDictionary<int, VoteRankingTitleDto> MVoteTitleDtoDic
    {
        get
        {
            init();
            return mVoteTitleDtoDic;
        }
    }

    public static IList<VoteCharaRankingDto> TotalRankingList
    {
        get
        {
            init();
            return totalRankingList;
        }
    }

    public static IDictionary<int, IList<VoteCharaRankingDto>> GroupRankingDic
    {
        get
        {
            init();
            return groupRankingDic;
        }
    }

    /// <summary>
    /// Returns null rather than throwing when the id has no entry. It reads the field without
    /// calling init, so the dictionary must already exist from Using or from an earlier property
    /// read.
    /// </summary>
    public static VoteRankingCharaDto GetVoteCharaDto(int voteCharaId)
    {
        if (mVoteCharaDtoDic.ContainsKey(voteCharaId))
        {
            return mVoteCharaDtoDic[voteCharaId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This is the group counterpart of GetVoteCharaDto. It returns null for an unknown id and
    /// relies on the field already existing.
    /// </summary>
    public static VoteRankingGroupDto GetVoteGroupDto(int voteGroupId)
    {
        if (mVoteGroupDtoDic.ContainsKey(voteGroupId))
        {
            return mVoteGroupDtoDic[voteGroupId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This is the title counterpart of the same lookup, with the same null result and the same
    /// precondition.
    /// </summary>
    public static VoteRankingTitleDto GetVoteTitleDto(int voteTitleId)
    {
        if (mVoteTitleDtoDic.ContainsKey(voteTitleId))
        {
            return mVoteTitleDtoDic[voteTitleId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Only fills in null fields and never clears one, so data already loaded by Using survives
    /// later calls.
    /// </summary>
    private static void init()
    {
        if (mVoteCharaDtoDic == null)
        {
            mVoteCharaDtoDic = new Dictionary<int, VoteRankingCharaDto>();
        }

        if (mVoteGroupDtoDic == null)
        {
            mVoteGroupDtoDic = new Dictionary<int, VoteRankingGroupDto>();
        }

        if (mVoteTitleDtoDic == null)
        {
            mVoteTitleDtoDic = new Dictionary<int, VoteRankingTitleDto>();
        }

        if (totalRankingList == null)
        {
            totalRankingList = new List<VoteCharaRankingDto>();
        }

        if (groupRankingDic == null)
        {
            groupRankingDic = new Dictionary<int, IList<VoteCharaRankingDto>>();
        }
    }

    /// <summary>
    /// Returns at once when an earlier run finished; call Reset first to force a reload. The
    /// response string is captured by the callback while the request enumerator is stepped below.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        if (isDone)
        {
            yield break;
        }

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_ranking_api.php",
                                                   sendDic,
                                                   (string response) =>
        {
            responseData = response;
        });
        // Each inner step is followed by a one-frame wait. Whatever the inner enumerator yields is
        // not passed on, so the request is polled once per frame until it ends.
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty or missing response ends the run without touching any stored data or isDone.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> datas = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Keys are handled in whatever order the JSON gives, and unknown keys are ignored. A
        // collection is replaced only when its key is present and non-null, so a response without
        // group_ranking keeps the previous group data.
        foreach (KeyValuePair<string, object> pair in datas)
        {
            if (pair.Key == "active_status" && pair.Value != null)
            {
                activeStatus = Convert.ToInt32(pair.Value);
            }
            else if (pair.Key == "m_vote_id")
            {
                // Unlike active_status, a null m_vote_id is not skipped. Convert.ToInt32 turns
                // null into 0.
                voteId = Convert.ToInt32(pair.Value);
            }
            else if (pair.Key == "latest_update_date")
            {
                latestUpdateDate = (string)pair.Value;
            }
            else if (pair.Key == "m_vote_chara" && pair.Value != null)
            {
                mVoteCharaDtoDic = new Dictionary<int, VoteRankingCharaDto>();
                IDictionary<string, object> items = pair.Value as Dictionary<string, object>;
                if (items != null)
                {
                    foreach (KeyValuePair<string, object> item in items)
                    {
                        // JSON object keys arrive as text, so key "12" becomes 12. A non-numeric
                        // key throws FormatException. Keys such as "012" and "12" both map to 12,
                        // and the second Add then throws ArgumentException.
                        int key = Convert.ToInt32(item.Key);
                        IDictionary<string, object> value = item.Value as IDictionary<string, object>;
                        mVoteCharaDtoDic.Add(key, new VoteRankingCharaDto(value));
                    }
                }
            }
            else if (pair.Key == "m_vote_group" && pair.Value != null)
            {
                mVoteGroupDtoDic = new Dictionary<int, VoteRankingGroupDto>();
                IDictionary<string, object> items = pair.Value as Dictionary<string, object>;
                if (items != null)
                {
                    foreach (KeyValuePair<string, object> item in items)
                    {
                        int key = Convert.ToInt32(item.Key);
                        IDictionary<string, object> value = item.Value as IDictionary<string, object>;
                        mVoteGroupDtoDic.Add(key, new VoteRankingGroupDto(value));
                    }
                }
            }
            else if (pair.Key == "m_vote_title" && pair.Value != null)
            {
                mVoteTitleDtoDic = new Dictionary<int, VoteRankingTitleDto>();
                IDictionary<string, object> items = pair.Value as Dictionary<string, object>;
                if (items != null)
                {
                    foreach (KeyValuePair<string, object> item in items)
                    {
                        int key = Convert.ToInt32(item.Key);
                        IDictionary<string, object> value = item.Value as IDictionary<string, object>;
                        mVoteTitleDtoDic.Add(key, new VoteRankingTitleDto(value));
                    }
                }
            }
            // 総合ランキング
            else if (pair.Key == "total_ranking" && pair.Value != null)
            {
                // The list keeps the array's order. Each element must be an object, or the typed
                // foreach cast throws InvalidCastException.
                totalRankingList = new List<VoteCharaRankingDto>();
                IList items = pair.Value as IList;
                totalRankingList = new List<VoteCharaRankingDto>(items.Count);

                foreach (IDictionary<string, object> item in items)
                {
                    totalRankingList.Add(new VoteCharaRankingDto(item));
                }
            }
            // グループランキング
            else if (pair.Key == "group_ranking" && pair.Value != null)
            {
                // group_ranking maps a group id to an array of ranking rows, and each array
                // becomes its own list. For example, {"3": [rowA, rowB]} yields key 3 mapped to a
                // two-item list in array order.
                groupRankingDic = new Dictionary<int, IList<VoteCharaRankingDto>>();
                IDictionary<string, object> items = pair.Value as Dictionary<string, object>;
                if (items != null)
                {
                    foreach (KeyValuePair<string, object> item in items)
                    {
                        int key = Convert.ToInt32(item.Key);
                        IList value = item.Value as IList;
                        List<VoteCharaRankingDto> list = new List<VoteCharaRankingDto>(value.Count);
                        foreach (IDictionary<string, object> elm in value)
                        {
                            list.Add(new VoteCharaRankingDto(elm));
                        }

                        groupRankingDic.Add(key, list);
                    }
                }
            }
        }

        // Reached only when every key was handled without an exception.
        isDone = true;
    }

    /// <summary>
    /// Clears only the done flag. The stored data stays readable until the next Using replaces it.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
