/*
 * Holds one feature list row: the group ID from grid and the raw action string from data. Both
 * keys are required.
 */
using System;
using System.Collections.Generic;

public class MFeatureListDto
{

    private int groupId;
    private string actionData;

    public int GroupId
    {
        get { return groupId; }
    }

    public string ActionData
    {
        get { return actionData; }
    }

    public MFeatureListDto(IDictionary<string, object> data)
    {
        groupId = Convert.ToInt32(data["grid"]);
        actionData = (string)data["data"];
    }
}
