/*
 * Holds tag-to-world-story relations built from a list of dictionaries. It filters them against
 * MasterDao.MGstoryDao, so only relations whose story is found there are returned.
 */
using System.Collections;
using System.Collections.Generic;


public class RGstoryTagDao
{
	private IList<RGstoryTagDto> mDtoList = new List<RGstoryTagDto>();

	public RGstoryTagDao(IList dataList)
	{
		mDtoList = new List<RGstoryTagDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			mDtoList.Add(new RGstoryTagDto(data));
		}
	}

	/// <summary>
	/// 有効なリレーションDTOを取得
	/// </summary>
	/// <returns>The list.</returns>
	public IList<RGstoryTagDto> GetDtoList()
	{
		// Returns a new list on each call. A relation is dropped when MGstoryDao.GetDto returns
		// null for its GstoryId.
		IList<RGstoryTagDto> dataList = new List<RGstoryTagDto>();

		foreach (RGstoryTagDto dto in mDtoList)
		{
			if (MasterDao.MGstoryDao.GetDto(dto.GstoryId) != null)
			{
				dataList.Add(dto);
			}
		}

		return dataList;
	}



	public IList<RGstoryTagDto> GetDtoListGstory(int gstoryId)
	{
		IList<RGstoryTagDto> dataList = new List<RGstoryTagDto>();

		// An unknown story ID returns an empty list without scanning the relations.
		if (MasterDao.MGstoryDao.GetDto(gstoryId) == null)
		{
			return dataList;
		}

		foreach (RGstoryTagDto dto in mDtoList)
		{
			if (dto.GstoryId == gstoryId)
			{
				dataList.Add(dto);
			}
		}

		return dataList;
	}
}
