/*
 * Holds one vote group row read from a deserialized dictionary. The constructor fills four
 * read-only fields once, and the getters only return them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マスターデータ(m_vote_group_id)
/// </summary>
public class MVoteGroupDto
{
    int voteGroupId = 0;
    string groupName = null;
    string details = null;
    string description = null;

    public int VoteGroupId
    {
        get { return voteGroupId; }
    }

    public string GroupName
    {
        get { return groupName; }
    }

    public string Details
    {
        get { return details; }
    }

    public string Description
    {
        get { return description; }
    }

    /// <summary>
    /// All four keys must exist or the indexer throws KeyNotFoundException. A null id converts to
    /// 0, and a null string stays null.
    /// </summary>
    public MVoteGroupDto(IDictionary<string, object> data)
    {
        this.voteGroupId = Convert.ToInt32(data["m_vote_group_id"]);
        this.groupName = (string)data["group_name"];
        this.details = (string)data["details"];
        this.description = (string)data["description"];
    }
}
