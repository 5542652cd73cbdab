/*
 * Converts startup popup master rows into MStartupPopupDto objects in input order and hands back
 * the list as is.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 起動ポップアップマスタ情報DAO
/// </summary>
public class MStartupPopupDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MStartupPopupDto> mDtoList = new List<MStartupPopupDto>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MStartupPopupDao(IList dataList)
	{
		// dataList must be non-null and every element an IDictionary<string, object>. The list
		// keeps the input order.
		this.mDtoList = new List<MStartupPopupDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MStartupPopupDto(data));
		}
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MStartupPopupDto</returns>
	public IList<MStartupPopupDto> GetDtoList()
	{
		return this.mDtoList;
	}
	#endregion
}
