/*
 * Captures one unlimited ticket's state from a decoded map in the constructor. The limit and
 * current times are kept as the strings received, not parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnlimitedTicketInfoDto
{
    /// <summary>
    /// Mirrors the integer ticket_use_status: 1 while the ticket is in use, 2 once its time is
    /// over. TicketUseStatus stays an int, so compare it with a cast such as
    /// (int)TicketUsingStatus.USING.
    /// </summary>
    public enum TicketUsingStatus { USING = 1, TIME_OVER = 2 }

    private int unlimitedTicketId;
    private int ticketUseStatus;
    private string limitTime;
    private string nowTime;
    private int limitTimeInterval;
    private string ticketName;

    public int UnlimitedTicketId { get { return this.unlimitedTicketId; } }
    public int TicketUseStatus { get { return this.ticketUseStatus; } }
    public string LimitTime { get { return this.limitTime; } }
    public string NowTime { get { return this.nowTime; } }
    public int LimitTimeInterval { get { return this.limitTimeInterval; } }
    public string TicketName { get { return this.ticketName; } }

    public UnlimitedTicketInfoDto(IDictionary<string, object> data)
    {
        // All six keys are required. A missing key throws KeyNotFoundException, and a non-string
        // time or name throws InvalidCastException.
        this.unlimitedTicketId = Convert.ToInt32(data["m_unlimited_ticket_id"]);
        this.ticketUseStatus = Convert.ToInt32(data["ticket_use_status"]);
        this.limitTime = (string)(data["limit_time"]);
        this.nowTime = (string)(data["now_time"]);
        this.limitTimeInterval = Convert.ToInt32(data["limit_time_interval"]);
        this.ticketName = (string)(data["ticket_name"]);
    }
}
