/*
 * Parses the beginner set popup settings and picks which popup URL to show. GetBeginnerSetPopupUrl
 * checks the stages in order and records in VCPermanentData what was shown. The first URL is shown
 * once. Next comes the two-day URL, once per item id. Last comes the seven-to-five-day URL, once
 * per item id, and only after the two-day key holds data. An empty string means nothing new is
 * due.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolteDor;

public class BeginnerSetDto
{
	private Dictionary<string, object> beforeTwoDaysList;

	private Dictionary<string, object> beforeSevenDaysList;

	private string firstUrl;

	private string beforeTwoDaysUrl;

	private string beforeSevenToFiveDaysUrl;

	private int beforeTwoDaysItemId;

	private int beforeSevenDaysItemId;

	public Dictionary<string, object> BeforeTwoDaysList => beforeTwoDaysList;

	public Dictionary<string, object> BeforeSevenDaysList => beforeSevenDaysList;

	public string FirstUrl => firstUrl;

	public string BeforeTwoDaysUrl => beforeTwoDaysUrl;

	public string BeforeSevenToFiveDaysUrl => beforeSevenToFiveDaysUrl;

	public int BeforeTwoDaysItemId => beforeTwoDaysItemId;

	public int BeforeSevenDaysItemId => beforeSevenDaysItemId;

	public BeginnerSetDto(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		if (data.ContainsKey("first") && data["first"] != null)
		{
			firstUrl = (string)data["first"];
		}
		if (data.ContainsKey("before_two_days") && data["before_two_days"] != null)
		{
			// The nested map must be a concrete Dictionary; otherwise the as-cast gives null and
			// reading "url" throws. Once the section is present, both "url" and "limited_item_id"
			// are required.
			beforeTwoDaysList = (data["before_two_days"] as Dictionary<string, object>);
			beforeTwoDaysUrl = beforeTwoDaysList["url"].ToString();
			beforeTwoDaysItemId = Convert.ToInt32(beforeTwoDaysList["limited_item_id"]);
		}
		if (data.ContainsKey("before_seven_to_five_days") && data["before_seven_to_five_days"] != null)
		{
			beforeSevenDaysList = (data["before_seven_to_five_days"] as Dictionary<string, object>);
			beforeSevenToFiveDaysUrl = beforeSevenDaysList["url"].ToString();
			beforeSevenDaysItemId = Convert.ToInt32(beforeSevenDaysList["limited_item_id"]);
		}
	}

	/// <summary>
	/// Each call may write to VCPermanentData, so repeated calls differ: with a fresh store the
	/// first returns FirstUrl and sets the flag, and the next moves on to the two-day stage.
	/// </summary>
	public static string GetBeginnerSetPopupUrl(BeginnerSetDto dto)
	{
		if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_SET_POPUP_FLAG"))
		{
			VCPermanentData.SetData("BEGINNER_SET_POPUP_FLAG", "1");
			return dto.FirstUrl;
		}
		if (dto.BeforeTwoDaysList != null && dto.BeforeTwoDaysUrl != null)
		{
			string text = dto.BeforeTwoDaysItemId.ToString();
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_SET_POPUP_FLAG_TWO_DAYS"))
			{
				string[] data = new List<string>
				{
					text
				}.ToArray();
				VCPermanentData.SetDataArray("BEGINNER_SET_POPUP_FLAG_TWO_DAYS", data);
				return dto.BeforeTwoDaysUrl;
			}
			string[] dataArray = VCPermanentData.GetDataArray("BEGINNER_SET_POPUP_FLAG_TWO_DAYS");
			// Shown item ids are stored as strings. A known id falls through to the seven-day
			// stage, and a new id is appended so each id shows once.
			if (!dataArray.Contains(text))
			{
				List<string> list = new List<string>();
				list.AddRange(dataArray);
				list.Add(text);
				string[] data2 = list.ToArray();
				VCPermanentData.SetDataArray("BEGINNER_SET_POPUP_FLAG_TWO_DAYS", data2);
				return dto.BeforeTwoDaysUrl;
			}
		}
		// This stage is reached only when the two-day key already holds data.
		if (dto.BeforeSevenDaysList != null && dto.BeforeSevenToFiveDaysUrl != null && VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_SET_POPUP_FLAG_TWO_DAYS"))
		{
			string text2 = dto.BeforeSevenDaysItemId.ToString();
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS"))
			{
				string[] data3 = new List<string>
				{
					text2
				}.ToArray();
				VCPermanentData.SetDataArray("BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS", data3);
				return dto.BeforeSevenToFiveDaysUrl;
			}
			string[] dataArray2 = VCPermanentData.GetDataArray("BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS");
			if (!dataArray2.Contains(text2))
			{
				List<string> list2 = new List<string>();
				list2.AddRange(dataArray2);
				list2.Add(text2);
				string[] data4 = list2.ToArray();
				VCPermanentData.SetDataArray("BEGINNER_SET_POPUP_FLAG_SEVEN_DAYS", data4);
				return dto.BeforeSevenToFiveDaysUrl;
			}
		}
		return "";
	}
}
