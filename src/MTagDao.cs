/*
 * Wraps the tag master rows as MTagDto objects and gives access to the whole list or to a single
 * tag found by its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// TagDAO
/// </summary>
public class MTagDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MTagDto> mDtoList = new List<MTagDto>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MTagDao(IList dataList)
	{
		this.mDtoList = new List<MTagDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MTagDto(data));
		}
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MTagDto</returns>
	public IList<MTagDto> GetDtoList()
	{
		return this.mDtoList;
	}

	/// <summary>
	/// Dtoを取得
	/// </summary>
	/// <returns>MTagDto</returns>
	public MTagDto GetDto(int tagId)
	{
		// Linear search. The first tag with the given id wins, and null is returned when none
		// matches.
		foreach (MTagDto ret in this.mDtoList)
		{
			if(ret.TagId == tagId)
			{
				return ret;
			}
		}
		return null;
	}
	#endregion
}
