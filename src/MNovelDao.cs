/*
 * Loads novel master rows and answers whether a given story id is among their NovelGstoryId
 * values. GetDtoList returns the internal list itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// しおりマスタ情報DAO
/// </summary>
public class MNovelDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MNovelDto> mDtoList = new List<MNovelDto>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MNovelDao(IList dataList)
	{
		// Unlike some other DAOs, this one does not check dataList for null before reading Count.
		this.mDtoList = new List<MNovelDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MNovelDto(data));
		}
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MNovelDto</returns>
	public IList<MNovelDto> GetDtoList()
	{
		return this.mDtoList;
	}

    /// <summary>
    /// しおり対象かのチェック
    /// </summary>
    /// <returns>しおり対象ストーリーならTrue</returns>
	public bool isNovel(int gstoryId) {
		// Linear scan that stops at the first matching NovelGstoryId. An empty list gives false.
		foreach (MNovelDto novel in this.mDtoList) {
			if (novel.NovelGstoryId == gstoryId) {
				return true;
			}
		}
		return false;
	}
	#endregion
}
