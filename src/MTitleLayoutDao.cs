/*
 * Wraps the title layout rows as MTitleLayoutDto objects and returns either all of them or those
 * belonging to one title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作品レイアウトDao
/// </summary>
public class MTitleLayoutDao
{
	#region ------フィールド変数------

	// Dtoリスト
	private IList<MTitleLayoutDto> mDtoList = new List<MTitleLayoutDto>();

	#endregion

	#region ------publicメソッド------
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList"></param>
	public MTitleLayoutDao(IList dataList)
	{
		// dataList must be non-null. The rows keep their input order.
		this.mDtoList = new List<MTitleLayoutDto>(dataList.Count);
           foreach (IDictionary<string, object> data in dataList)
           {
            this.mDtoList.Add(new MTitleLayoutDto(data));
        }
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MTitleLayoutDto</returns>
	public IList<MTitleLayoutDto> GetDtoList()
	{
		return this.mDtoList;
	}

    /// <summary>
    /// 作品リストを取得
    /// </summary>
    /// <returns>レイアウトリスト</returns>
	public IList<MTitleLayoutDto> GetDtoListTitle(int titleId)
	{
		// Always returns a new list, empty when the title has no layouts. Unlike the banner DAO,
		// it does not check that the title exists in MasterDao.MTitleDao.
		IList<MTitleLayoutDto> retDtoList = new List<MTitleLayoutDto>();

		// DBから取得したレイアウトリストをループして
		foreach (MTitleLayoutDto element in this.mDtoList)
		{
			if (element.TitleId == titleId)
			{            
				retDtoList.Add(element);
			}
		}
		return retDtoList;
	}
	#endregion
}
