/*
 * Reads a notification popup entry, mapping "npid", "type" and "now_time" to PopupId, ActionType
 * and GetTime; all three are required.
 */
using System;
using System.Collections.Generic;

public class NotificationDto
{
	private int popupId;

	private int actionType;

	private string getTime;

	public int PopupId => popupId;

	public int ActionType => actionType;

	public string GetTime => getTime;

	public NotificationDto(IDictionary<string, object> data)
	{
		popupId = Convert.ToInt32(data["npid"]);
		actionType = Convert.ToInt32(data["type"]);
		getTime = (string)data["now_time"];
	}
}
