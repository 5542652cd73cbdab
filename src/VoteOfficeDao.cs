/*
 * Loads the vote office data, with a request body supplied by the caller, and keeps it in static
 * members. These are a title table and a group table keyed by integer id, a VoteInfoListDao
 * holding per-character entries, and the vote event. Using clears all four before sending, waits
 * for the reply frame by frame, fills them from the keys it recognises, then sets isDone. Reset
 * clears that flag. VoteInfoListDao returns its characters either whole or filtered by a group id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteOfficeDao
{
    /// <summary>
    /// Public, so code elsewhere can also set or clear it. While it is true, Using returns at once
    /// without touching the stored data.
    /// </summary>
    public static bool isDone = false;
    static public VoteInfoListDao VoteInfoListDao { get { return voteInfoListDao; } }
    static VoteInfoListDao voteInfoListDao = null;
    static public VoteEventDto VoteEventDto { get { return voteEvent; } }
	static IDictionary<int, MVoteGroupDto> mGroupDtoDic;
	static VoteEventDto voteEvent;
	static IDictionary<int, MVoteTitleDto> mVoteTitleDic;
	static public IDictionary<int, MVoteGroupDto> MGroupDtoDic
	{
		get
		{
			// The dictionary getters create empty tables when none exist yet, so they never return
			// null.
			init();
			return VoteOfficeDao.mGroupDtoDic;
		}
	}
	static public IDictionary<int, MVoteTitleDto> MVoteTitleDic
	{
		get
		{
			init();
			return VoteOfficeDao.mVoteTitleDic;
		}
	}
	/// <summary>
	/// Walks every title entry and returns the one stored under titleId, or null when no key
	/// matches.
	/// </summary>
	static public MVoteTitleDto GetTitle(int titleId)
	{
		foreach (KeyValuePair<int, MVoteTitleDto> dto in VoteOfficeDao.mVoteTitleDic)
		{
			if (dto.Key == titleId)
			{
				return dto.Value;
			}
		}
		return null;
	}

	static private void init()
    {
        if (mVoteTitleDic == null)
        {
            mVoteTitleDic = new Dictionary<int, MVoteTitleDto>();
        }
        if (mGroupDtoDic == null)
        {
            mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();
        }
    }

    /// <summary>
    /// Looks the group up in the table that Using fills, and returns null for an unknown id.
    /// </summary>
    public MVoteGroupDto GetGroupDto(int groupId)
    {
        if(mGroupDtoDic.ContainsKey(groupId))
        {
            return mGroupDtoDic[groupId];
        }
        return null;
    }

    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {

        if(isDone)
        {
            yield break;
        }
        // Everything is cleared before the request. An empty reply therefore leaves empty tables
        // and null objects rather than the previous data, and isDone stays false.
        voteInfoListDao = null;
        voteEvent = null;
        mVoteTitleDic = new Dictionary<int, MVoteTitleDto>();
        mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_office_api.php", sendDic, (response) => { responseData = response; });
        while (process.MoveNext())
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> data in responseDic)
        {

            if ((string)data.Key == "m_vote_title_list")
            {
                if (data.Value != null)
                {
                    IDictionary<string, object> dictData = data.Value as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> title in dictData)
                    {
                        MVoteTitleDto dto = new MVoteTitleDto((title.Value) as IDictionary<string, object>);
                        // Title keys arrive as strings and are parsed to ints, so "7" becomes 7. A
                        // key that is not a number throws FormatException, and nothing here
                        // catches it.
                        mVoteTitleDic.Add(int.Parse(title.Key), dto);
                    }
                }
            }

            else if ((string)data.Key == "vote_info_list")
            {
                if (data.Value != null)
                {
                    voteInfoListDao = new VoteInfoListDao(data.Value as IList);
                }
            }
            else if ((string)data.Key == "m_vote_group_info")
            {
                if (data.Value != null)
                {
                    // The group table is replaced again here, so only the groups from this reply
                    // remain.
                    mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();
                    IDictionary<string, object> groupDto = data.Value as Dictionary<string, object>;
                    if (groupDto != null)
                    {
                        foreach (KeyValuePair<string, object> group in groupDto)
                        {
                            // Convert.ToInt32 turns the string key into the group id, so "2"
                            // becomes 2.
                            int intGroupId = Convert.ToInt32(group.Key);
                            IDictionary<string, object> dto = (group.Value) as IDictionary<string, object>;
                            mGroupDtoDic.Add(intGroupId, new MVoteGroupDto(dto));
                        }
                    }

                }
            }
            else if ((string)data.Key == "vote_event")
            {
                if (data.Value != null)
                {
                    voteEvent = new VoteEventDto(data.Value as Dictionary<string, object>);
                }
            }
        }


        VoteOfficeDao.isDone = true;
    }

    public static void Reset()
    {
        isDone = false;
    }
}


public class VoteInfoListDao
{
    IList<VoteInfoListDto> mVoteCharaList = new List<VoteInfoListDto>();

	/// <summary>
	/// Builds one VoteInfoListDto per element of dataList. Each element must be a string-keyed
	/// dictionary.
	/// </summary>
	public VoteInfoListDao(IList dataList)
	{
		mVoteCharaList = new List<VoteInfoListDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			mVoteCharaList.Add(new VoteInfoListDto(data));
		}
	}

	public IList<VoteInfoListDto> GetCharaDtoList()
	{
		// Returns the stored list itself, not a copy.
		return mVoteCharaList;
	}
	/// <summary>
	/// With groupid 0, every character is returned in order. Otherwise each character's
	/// VoteGroupIdList is scanned, and the character is added once per matching id, with the entry
	/// right after a match passed over. With ids [3, 3, 5, 3] and groupid 3: index 0 adds it, index
	/// 1 is skipped, 5 does not match, and index 3 adds it again, so it appears twice.
	/// </summary>
	public IList<VoteInfoListDto> GetCharaGroupDtoList(int groupid = 0)
	{
		// A new list is built on each call, so callers can change it without affecting
		// mVoteCharaList.
		IList<VoteInfoListDto> newdatalist = new List<VoteInfoListDto>();
		foreach (VoteInfoListDto dto in this.mVoteCharaList)
		{
			if (groupid != 0)
			{
				bool skipNext = false;
				foreach (var item in dto.VoteGroupIdList)
				{
					int id = Convert.ToInt32(item);
					if (skipNext)
					{
						skipNext = false;
						continue;
					}
					else if (id == groupid)
					{
						skipNext = true;
						newdatalist.Add(dto);
					}
				}
			}
			else { newdatalist.Add(dto); }
		}
		return newdatalist;
	}
}
