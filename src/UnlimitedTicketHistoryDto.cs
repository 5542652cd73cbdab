/*
 * Holds one ticket-usage row. All four keys are required, and string fields are cast directly, so
 * a missing key or non-string value throws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class UnlimitedTicketHistoryDto
{
    private int type;
    public int Type { get { return type; } }
    private string useDate;
    public string UseDate { get { return useDate; } }
    private string name;
    public string Name { get { return name; } }
    private int limitTime;
    public int LimitTime { get { return limitTime; } }
    public UnlimitedTicketHistoryDto(IDictionary<string, object> data)
    {
        type = System.Convert.ToInt32(data["type"]);
        useDate = (string)data["use_date"];
        name = (string)data["name"];
        // The server field limit_time_interval is exposed as LimitTime.
        limitTime = System.Convert.ToInt32(data["limit_time_interval"]);
    }
}
