/*
 * Holds tag-to-title relations built from a list of dictionaries. GetDtoList returns a copy of
 * every relation without checking titles. GetDtoListTitle returns an empty list unless
 * MasterDao.MTitleDao finds the title, and otherwise filters by TitleId.
 */
using System.Collections;
using System.Collections.Generic;

public class RTitleTagDao
{
	private IList<RTitleTagDto> mDtoList = new List<RTitleTagDto>();

	public RTitleTagDao(IList dataList)
	{
		mDtoList = new List<RTitleTagDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			mDtoList.Add(new RTitleTagDto(data));
		}
	}

	/// <summary>
	/// 有効なリレーションDTOを取得
	/// </summary>
	/// <returns>The list.</returns>
	public IList<RTitleTagDto> GetDtoList()
	{
		// Callers can change the returned copy without affecting mDtoList.
		IList<RTitleTagDto> dataList = new List<RTitleTagDto>();

		foreach (RTitleTagDto dto in mDtoList)
		{
			dataList.Add(dto);
		}

		return dataList;
	}



	public IList<RTitleTagDto> GetDtoListTitle(int titleId)
	{
		IList<RTitleTagDto> dataList = new List<RTitleTagDto>();

		// An unknown title ID returns an empty list before any scan.
		if (MasterDao.MTitleDao.GetDto(titleId) == null)
		{
			return dataList;
		}

		foreach (RTitleTagDto dto in mDtoList)
		{
			if (dto.TitleId == titleId)
			{
				dataList.Add(dto);
			}
		}

		return dataList;
	}
}
