/*
 * Holds the title introduction label rows and finds the label for a title by a first-match scan
 * over them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作品導入部ラベルマスタ情報Dao
/// </summary>
public class MTitleIntroductionLabelDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MTitleIntroductionLabelDto> mDtoList = new List<MTitleIntroductionLabelDto>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MTitleIntroductionLabelDao(IList dataList)
	{
		// dataList must be non-null. The rows keep their input order.
		this.mDtoList = new List<MTitleIntroductionLabelDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MTitleIntroductionLabelDto(data));
		}
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MtitleIntroductionLabelDto</returns>
	public IList<MTitleIntroductionLabelDto> GetDtoList()
	{
		return this.mDtoList;
	}

    /// <summary>
    /// 作品ラベルを取得
    /// </summary>
    /// <param name="titleId">作品ID</param>
    /// <returns>MtitleIntroductionLabelDto</returns>
	public MTitleIntroductionLabelDto GetDto(int titleId)
	{
		// Returns the first label whose TitleId matches, so a later row for the same title is
		// never reached. Returns null when no label matches.
		foreach (MTitleIntroductionLabelDto masterDto in this.mDtoList)
		{
			if(titleId == masterDto.TitleId)
			{
				return masterDto;
			}
		}
		return null;
	}
    #endregion
}
