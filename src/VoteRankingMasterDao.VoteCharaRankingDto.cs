/*
 * Holds one character's placing in a vote ranking: current and previous rank, the vote, character,
 * group and title ids, and a total count. Every key is optional in the constructor. RankType
 * derives an up, down or keep marker from the two ranks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteCharaRankingDto
{
    public enum RANK_TYPE
    {
        UP = 0,
        DOWN = 1,
        KEEP = 2,
    }

    private int currentRank = 0;   // 現在順位
    private int previousRank = 0;   // 前回順位
    private int mVoteId = 0;
    private int mVoteCharaId = 0;
    private int mVoteGroupId = 0;
    private int mVoteTitleId = 0;
    private int summaryTotalCount = 0;

    public int CurrentRank
    {
        get { return currentRank; }
    }

    public int PreviousRank
    {
        get { return previousRank; }
    }

    public int MVoteId
    {
        get { return mVoteId; }
    }
    public int MVoteCharaId
    {
        get { return mVoteCharaId; }
    }
    public int MVoteGroupId
    {
        get { return mVoteGroupId; }
    }
    public int MVoteTitleId
    {
        get { return mVoteTitleId; }
    }
    public int SummaryTotalCount
    {
        get { return summaryTotalCount; }
    }
    /// <summary>
    /// A smaller rank number counts as higher, so a drop in the number is UP. A previous rank of 0,
    /// including when the key was absent, is always UP. Examples: previous 0 and current 5 gives
    /// UP; 4 then 2 gives UP; 2 then 4 gives DOWN; 3 and 3 gives KEEP.
    /// </summary>
    public RANK_TYPE RankType
    {
        get
        {
            if (previousRank == 0)
            {
                return VoteCharaRankingDto.RANK_TYPE.UP;
            }
            if (currentRank < previousRank)
            {
                return VoteCharaRankingDto.RANK_TYPE.UP;
            }
            else if (currentRank > previousRank)
            {
                return VoteCharaRankingDto.RANK_TYPE.DOWN;
            }

            return VoteCharaRankingDto.RANK_TYPE.KEEP;
        }
    }

    /// <summary>
    /// A missing key leaves its field at the initializer value of 0, so a partial row still
    /// constructs. A present key with a non-numeric string throws FormatException.
    /// </summary>
    public VoteCharaRankingDto(IDictionary<string, object> data)
    {
        this.currentRank = data.ContainsKey("current_rank") ? Convert.ToInt32(data["current_rank"]) : this.currentRank;
        this.previousRank = data.ContainsKey("previous_rank") ? Convert.ToInt32(data["previous_rank"]) : this.previousRank;
        this.mVoteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : this.mVoteId;
        this.mVoteCharaId = data.ContainsKey("m_vote_chara_id") ? Convert.ToInt32(data["m_vote_chara_id"]) : this.mVoteCharaId;
        this.mVoteGroupId = data.ContainsKey("m_vote_group_id") ? Convert.ToInt32(data["m_vote_group_id"]) : this.mVoteGroupId;
        this.mVoteTitleId = data.ContainsKey("m_vote_title_id") ? Convert.ToInt32(data["m_vote_title_id"]) : this.mVoteTitleId;
        this.summaryTotalCount = data.ContainsKey("summary_total_count") ? Convert.ToInt32(data["summary_total_count"]) : this.summaryTotalCount;
    }
}
