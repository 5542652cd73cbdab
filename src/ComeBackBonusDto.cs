/*
 * Builds a comeback bonus record from a response dictionary. Scalar fields, including two push
 * times, come from the nested "bonus_info" map. The reward list comes from "item_info", each
 * element becoming a ComeBackBonusItemDto. Fields whose keys are absent or null keep their
 * defaults of zero or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ComeBackBonusDto
{
	private int comebackBonusSeriesId;

	private string startDate;

	private string endDate;

	private int getLoginCount;

	private int comebackPushTime;

	private int remindPushTime;

	private IList<ComeBackBonusItemDto> comebackBonusItemList;

	public int ComebackBonusSeriesId => comebackBonusSeriesId;

	public string Startdate => startDate;

	public string EndDate => endDate;

	public int GetLoginCount => getLoginCount;

	public int ComebackPushTime => comebackPushTime;

	public int RemindPushTime => remindPushTime;

	public IList<ComeBackBonusItemDto> ComebackBonusItemList => comebackBonusItemList;

	public ComeBackBonusDto(IDictionary<string, object> data)
	{
		// Both top-level keys are read with the indexer, so a missing "bonus_info" or "item_info"
		// key throws, while a null value is just skipped.
		if (data["bonus_info"] != null)
		{
			// The as-cast needs the concrete Dictionary type; any other map gives null and leaves
			// every bonus field at its default.
			IDictionary<string, object> dictionary = data["bonus_info"] as Dictionary<string, object>;
			if (dictionary != null)
			{
				if (dictionary.ContainsKey("comeback_bonus_series_id") && dictionary["comeback_bonus_series_id"] != null)
				{
					comebackBonusSeriesId = Convert.ToInt32(dictionary["comeback_bonus_series_id"]);
				}
				if (dictionary.ContainsKey("start_date") && dictionary["start_date"] != null)
				{
					startDate = (string)dictionary["start_date"];
				}
				if (dictionary.ContainsKey("end_date") && dictionary["end_date"] != null)
				{
					endDate = (string)dictionary["end_date"];
				}
				if (dictionary.ContainsKey("get_login_count") && dictionary["get_login_count"] != null)
				{
					getLoginCount = Convert.ToInt32(dictionary["get_login_count"]);
				}
				if (dictionary.ContainsKey("comeback_push_time") && dictionary["comeback_push_time"] != null)
				{
					comebackPushTime = Convert.ToInt32(dictionary["comeback_push_time"]);
				}
				if (dictionary.ContainsKey("remind_push_time") && dictionary["remind_push_time"] != null)
				{
					remindPushTime = Convert.ToInt32(dictionary["remind_push_time"]);
				}
			}
		}
		// A null "item_info" returns early and leaves ComebackBonusItemList null rather than
		// empty.
		if (data["item_info"] == null)
		{
			return;
		}
		IList list = data["item_info"] as IList;
		comebackBonusItemList = new List<ComeBackBonusItemDto>(list.Count);
		// The foreach casts each element to IDictionary, so an element of another type throws.
		foreach (IDictionary<string, object> item in list)
		{
			comebackBonusItemList.Add(new ComeBackBonusItemDto(item));
		}
	}
}
