/*
 * Wraps one beginner-ticket record from a decoded key/value map, giving its item id and its time
 * limit as separate hour and minute counts.
 */
using System;
using System.Collections.Generic;

public class BeginnerTicketDataDto
{
    private int mGetItemId;
    private int limitHours;
    private int limitMinutes;

    public int GetItemId { get { return this.mGetItemId; } }

    public int LimitHours { get { return this.limitHours; } }

    public int LimitMinutes { get { return this.limitMinutes; } }

    public BeginnerTicketDataDto(IDictionary<string, object> data)
    {
        // Each key is optional. A missing key leaves the field at 0, because the fallback reads
        // the field itself before it has been assigned.
        this.mGetItemId = data.ContainsKey("m_get_item_id") ? Convert.ToInt32(data["m_get_item_id"]) : this.mGetItemId;
        this.limitHours = data.ContainsKey("hours") ? Convert.ToInt32(data["hours"]) : this.limitHours;
        this.limitMinutes = data.ContainsKey("minutes") ? Convert.ToInt32(data["minutes"]) : this.limitMinutes;
    }
}
