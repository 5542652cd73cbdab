/*
 * Reads which daily free entry is new and whether it is confirmed; both keys are required, and the
 * flag must be a boxed bool.
 */
using System;
using System.Collections.Generic;

public class NewDailyFreeInfoDto
{
	private int dailyFreeId;

	private bool isConfirmFlag;

	public int DailyFreeId => dailyFreeId;

	public bool IsConfirmFlag => isConfirmFlag;

	public NewDailyFreeInfoDto(IDictionary<string, object> data)
	{
		dailyFreeId = Convert.ToInt32(data["m_daily_free_id"]);
		isConfirmFlag = (bool)data["is_confirm_flag"];
	}
}
