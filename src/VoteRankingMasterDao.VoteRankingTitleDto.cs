/*
 * Holds one title's master data for the ranking screen: its id, vote id, display name and sort
 * order, with each key optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タイトル情報
/// </summary>
public class VoteRankingTitleDto
{
    private int voteTitleId = 0;
    private int voteId = 0;
    private string name = null;
    private int sortNumber = 0;

    public int VoteTitleId
    {
        get { return voteTitleId; }
    }
    public int VoteId
    {
        get { return voteId; }
    }
    public string Name
    {
        get { return name; }
    }
    public int SortNumber
    {
        get { return sortNumber; }
    }

    public VoteRankingTitleDto(IDictionary<string, object> data)
    {
        this.voteTitleId = data.ContainsKey("m_vote_title_id") ? Convert.ToInt32(data["m_vote_title_id"]) : this.voteTitleId;
        this.voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : this.voteId;
        // The name is read from "vote_title_name", not "title_name" as in MVoteTitleDto, so the
        // two types take rows of different shapes.
        this.name = data.ContainsKey("vote_title_name") ? (string)data["vote_title_name"] : this.name;
        this.sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : this.sortNumber;
    }
}
