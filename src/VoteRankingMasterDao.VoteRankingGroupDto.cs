/*
 * Holds one group's master data for the ranking screen: group and vote ids, name, details,
 * description and sort order. The values are read from a dictionary in which every key is
 * optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// グループ情報
/// </summary>
public class VoteRankingGroupDto
{
    private int voteGroupId = 0;
    private int voteId = 0;
    private string name = null;
    private string details = null;
    private string description = null;
    private int sortNumber = 0;

    public int VoteGroupId
    {
        get { return voteGroupId; }
    }
    public int VoteId
    {
        get { return voteId; }
    }
    public string Name
    {
        get { return name; }
    }
    public string Details
    {
        get { return details; }
    }
    public string Description
    {
        get { return description; }
    }
    public int SortNumber
    {
        get { return sortNumber; }
    }

    /// <summary>
    /// An absent key leaves its field at 0 or null. Numeric values go through Convert.ToInt32, so a
    /// JSON number and a numeric string both work, while a value past int range throws
    /// OverflowException.
    /// </summary>
    public VoteRankingGroupDto(IDictionary<string, object> data)
    {
        this.voteGroupId = data.ContainsKey("m_vote_group_id") ? Convert.ToInt32(data["m_vote_group_id"]) : this.voteGroupId;
        this.voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : this.voteId;
        this.name = data.ContainsKey("group_name") ? (string)data["group_name"] : this.name;
        this.details = data.ContainsKey("details") ? (string)data["details"] : this.details;
        this.description = data.ContainsKey("description") ? (string)data["description"] : this.description;
        this.sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : this.sortNumber;
    }
}
