/*
 * Holds bundle master rows both as an ordered list and as a dictionary keyed by bundle id, built
 * from a list of JSON objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MBundleDao
{
	// mutable state
	private IList<MBundleDto> mDtoList = new List<MBundleDto>();
	private IDictionary<int, MBundleDto> mDtoDic = new Dictionary<int, MBundleDto>();

	public MBundleDao(IList dataList)
	{
		if (dataList == null || dataList.Count == 0)
		{
			return;
		}
		mDtoList = new List<MBundleDto>(dataList.Count);
		mDtoDic = new Dictionary<int, MBundleDto>();

		foreach (IDictionary<string, object> data in dataList)
		{
			// List
			mDtoList.Add(new MBundleDto(data));
			// Dictionary
			MBundleDto dto = new MBundleDto(data);
			// The dictionary gets its own DTO instance. When two rows share a bundle id, the later
			// row wins here while the list keeps both.
			mDtoDic[dto.BundleId] = dto;
		}
	}

	/// <summary>
	/// バンドルリスト取得
	/// </summary>
	/// <returns></returns>
	public IList<MBundleDto> GetDtoList()
	{
		return this.mDtoList;
	}

	/// <summary>
	/// バンドルID指定して取得
	/// </summary>
	/// <param name="bundleId"></param>
	/// <returns></returns>
	public MBundleDto GetDto(int bundleId)
	{
		// An unknown id gives null rather than throwing.
		if (this.mDtoDic.ContainsKey(bundleId))
		{
			return this.mDtoDic[bundleId];
		}
		return null;
	}
}
