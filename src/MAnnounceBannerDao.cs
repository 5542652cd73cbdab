/*
 * Holds the home screen announce banner rows as DTOs built from a list of JSON objects, and
 * answers lookups by layout id. SetDtoList merges in more rows. It skips any banner whose layout
 * id, announce id, action type and action data all match one already held.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MAnnounceBannerDao
{
	private IList<MAnnounceBannerDto> mDtoList = new List<MAnnounceBannerDto>();

	// コンストラクタ
	public MAnnounceBannerDao(IList dataList)
	{
		// A null or empty list keeps the empty list from the field initialiser, so GetDtoList
		// never returns null.
		if (dataList == null || dataList.Count == 0)
		{
			return;
		}
		mDtoList = new List<MAnnounceBannerDto>(dataList.Count);

		foreach (IDictionary<string, object> data in dataList)
		{
			mDtoList.Add(new MAnnounceBannerDto(data));
		}
	}

	/// <summary>
	/// 情報取得
	/// </summary>
	public IList<MAnnounceBannerDto> GetDtoList()
	{
		// Returns the held list itself, so changes made by the caller affect later lookups.
		return this.mDtoList;
	}

	/// <summary>
	/// 情報取得
	/// </summary>
	public IList<MAnnounceBannerDto> GetDtoListLayout(int layoutId)
	{
		IList<MAnnounceBannerDto> retList = new List<MAnnounceBannerDto>();

		foreach (MAnnounceBannerDto dto in mDtoList)
		{
			if(dto.HomeLayoutId == layoutId)
			{
				retList.Add(dto);
			}
		}

		return retList;
	}

	/// <summary>
	/// dtoリストの同期
	/// （重複したdtoを追加しない）
	/// </summary>
	public void SetDtoList(IList<MAnnounceBannerDto> setDtoList)
	{
		if (setDtoList != null)
		{
			foreach (MAnnounceBannerDto dto in setDtoList)
			{
				// Each added dto joins mDtoList before the next check, so duplicates within
				// setDtoList are skipped too.
				if (!this.isSetDto(dto))
				{
					this.mDtoList.Add(dto);
				}
			}
		}
	}
	
	/// <summary>
	/// dtoが重複しているかを判定
	/// （mDtoListに同じdtoがあるか確認）
	/// </summary>
	/// <returns>dtoのmasterIdがあるか？</returns>
	public bool isSetDto(MAnnounceBannerDto targetDto)
	{
		foreach (MAnnounceBannerDto dto in mDtoList)
		{
			if (dto.HomeLayoutId == targetDto.HomeLayoutId
				&& dto.HomeAnounceId == targetDto.HomeAnounceId
				&& dto.ActionType == targetDto.ActionType
				&& dto.ActionData == targetDto.ActionData)
			{
				return true;
			}
		}

		return false;
	}
}
