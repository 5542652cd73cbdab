/*
 * Reads a login bonus sale. The dates and two countdown values are optional, and each keeps its
 * default when its key is missing or null. The item list is required and is converted into
 * LoginBonusSetItemlDto entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusSalesDto
{
	private string startDate;

	private string endDate;

	private int countDownTotalBonus;

	private int countDownCompleteBonus;

	private IList<LoginBonusSetItemlDto> loginBonusSetItemList;

	public string StartDate => startDate;

	public string EndDate => endDate;

	public int CountDownTotalBonus => countDownTotalBonus;

	public int CountDownCompleteBonus => countDownCompleteBonus;

	public IList<LoginBonusSetItemlDto> LoginBonusSetItemList => loginBonusSetItemList;

	public LoginBonusSalesDto(IDictionary<string, object> data)
	{
		startDate = ((data.ContainsKey("start_date") && data["start_date"] != null) ? ((string)data["start_date"]) : startDate);
		endDate = ((data.ContainsKey("end_date") && data["end_date"] != null) ? ((string)data["end_date"]) : endDate);
		countDownTotalBonus = ((data.ContainsKey("count_down_total_bonus") && data["count_down_total_bonus"] != null) ? Convert.ToInt32(data["count_down_total_bonus"]) : countDownTotalBonus);
		countDownCompleteBonus = ((data.ContainsKey("count_down_complete_bonus") && data["count_down_complete_bonus"] != null) ? Convert.ToInt32(data["count_down_complete_bonus"]) : countDownCompleteBonus);
		// Unlike the optional fields, "item_list" must be present and must be an IList. A missing
		// key throws, and a null or non-list value leaves list null, so list.Count throws.
		IList list = data["item_list"] as IList;
		loginBonusSetItemList = new List<LoginBonusSetItemlDto>(list.Count);
		foreach (IDictionary<string, object> item in list)
		{
			loginBonusSetItemList.Add(new LoginBonusSetItemlDto(item));
		}
	}
}
