/*
 * Loads title master rows into a list for enumeration and an id-keyed dictionary for direct
 * lookup. GetDtoList leaves out titles whose common flag is set. GetDto reads the dictionary,
 * which holds separate instances built from the same rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 作品マスタ
/// </summary>
public class MTitleDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MTitleDto> mDtoList = new List<MTitleDto>();
	//Dtoのキーマスター情報
	private IDictionary<int, MTitleDto> mDtoDic = new Dictionary<int, MTitleDto>();


	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MTitleDao(IList dataList)
	{
		// Both stores are rebuilt from dataList, which must be non-null.
		this.mDtoList = new List<MTitleDto>(dataList.Count);
		this.mDtoDic = new Dictionary<int, MTitleDto>();
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MTitleDto(data));

			MTitleDto masterDto = new MTitleDto(data);
			// The indexer overwrites, so when a tid repeats GetDto returns the last row while the
			// list keeps all of them.
			this.mDtoDic[masterDto.TitleId] = masterDto;
		}
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MTitleDto</returns>
	public IList<MTitleDto> GetDtoList()
	{
		IList<MTitleDto> dtoList = new List<MTitleDto>();
		//共通ストーリーは省く
		foreach (MTitleDto masterDto in this.mDtoList)
		{
			// Only titles with CommonFlag 0 are returned. Any other value, not just 1, excludes
			// the title.
			if(masterDto.CommonFlag == 0)
			{
				dtoList.Add(masterDto);
			}
		}
		return dtoList;
	}

    /// <summary>
    /// 作品情報を取得
    /// </summary>
    /// <param name="titleId">作品ID</param>
    /// <returns>作品情報</returns>
	public MTitleDto GetDto(int titleId)
	{
		// Constant-time lookup that returns null for an unknown id.
		if(this.mDtoDic.ContainsKey(titleId))
		{
			return this.mDtoDic[titleId];
		}
		return null;
	}
    #endregion
}
