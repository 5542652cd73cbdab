/*
 * Reads one daily free entry; all five keys are required.
 */
using System;
using System.Collections.Generic;

public class DailyFreeListDto
{
	private int dailyFreeId;

	private string imgUrl;

	private string name;

	private bool isFirstFlag;

	private bool isCharaUpdateFlag;

	public int DailyFreeId => dailyFreeId;

	/// <summary>
	/// Each read turns the stored file name into a path through MasterDao.SetPathUrl, using the
	/// m_daily_free image key.
	/// </summary>
	public string ImgUrl => MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_daily_free, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);

	public string Name => name;

	public bool IsFirstFlag => isFirstFlag;

	public bool IsCharaUpdateFlag => isCharaUpdateFlag;

	public DailyFreeListDto(IDictionary<string, object> data)
	{
		dailyFreeId = Convert.ToInt32(data["m_daily_free_id"]);
		name = (string)data["name"];
		imgUrl = (string)data["image_file_name"];
		// These direct casts throw unless each value is a boxed bool.
		isFirstFlag = (bool)data["is_first_flag"];
		isCharaUpdateFlag = (bool)data["is_chara_update_flag"];
	}
}
