/*
 * Captures a used beginner ticket from a decoded map in the constructor. Its limit and current
 * times are kept as the strings received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UsedBeginnerTicketDataDto
{
    private int mGetItemId;
    private int ticketUseStatus;
    private string limitTime;
    private string nowTime;
    private int limitTimeInterval;
    private string ticketName;

    public int GetItemId { get { return this.mGetItemId; } }
    public int TicketUseStatus { get { return this.ticketUseStatus; } }
    public string LimitTime { get { return this.limitTime; } }
    public string NowTime { get { return this.nowTime; } }
    public int LimitTimeInterval { get { return this.limitTimeInterval; } }
    public string TicketName { get { return this.ticketName; } }

    public UsedBeginnerTicketDataDto(IDictionary<string, object> data)
    {
        // Every key is required, so a missing one throws KeyNotFoundException. limit_time,
        // now_time and ticket_name must be strings or null, or the cast throws
        // InvalidCastException.
        this.mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
        this.ticketUseStatus = Convert.ToInt32(data["ticket_use_status"]);
        this.limitTime = (string)(data["limit_time"]);
        this.nowTime = (string)(data["now_time"]);
        this.limitTimeInterval = Convert.ToInt32(data["limit_time_interval"]);
        this.ticketName = (string)(data["ticket_name"]);
    }
}
