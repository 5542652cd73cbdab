/*
 * Reads an event's active status and vote id from a deserialized dictionary once at construction
 * and exposes them read-only.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マスターデータ(m_vote_id)
/// </summary>
public class VoteEventDto
{
    /// <summary>
    /// Both keys are required by the constructor. Convert.ToInt32 turns a null value into 0 and a
    /// numeric string such as "3" into 3, so the JSON may carry either; a number beyond int range
    /// throws OverflowException.
    /// </summary>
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
    /// Initializes a new instance of the <see cref="VoteEventDto"/> class.
    /// </summary>
    /// <param name="data">Data.</param>
    public VoteEventDto(IDictionary<string, object> data)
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
