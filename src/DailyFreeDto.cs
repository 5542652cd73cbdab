/*
 * Wraps the daily free response: an optional info object for the new entry and an optional list of
 * DailyFreeListDto entries.
 */
using System.Collections;
using System.Collections.Generic;

public class DailyFreeDto
{
	public NewDailyFreeInfoDto newDailyFreeInfo { get; private set; }

	public IList<DailyFreeListDto> dailyFreeList { get; private set; }

	public DailyFreeDto(IDictionary<string, object> data)
	{
		if (data["new_daily_free_info"] != null)
		{
			newDailyFreeInfo = new NewDailyFreeInfoDto(data["new_daily_free_info"] as Dictionary<string, object>);
		}
		// Both keys must be present; a null value leaves the matching property null instead of
		// empty.
		if (data["daily_free_list"] == null)
		{
			return;
		}
		dailyFreeList = new List<DailyFreeListDto>();
		foreach (IDictionary<string, object> item in data["daily_free_list"] as IList)
		{
			dailyFreeList.Add(new DailyFreeListDto(item));
		}
	}
}
