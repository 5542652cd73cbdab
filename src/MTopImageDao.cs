/*
 * Wraps the top image rows as MTopImageDto objects and finds one by its image type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 画像切り替えマスタ
/// </summary>
public class MTopImageDao
{
	#region ------フィールド変数------

	//Dtoリスト
	private IList<MTopImageDto> mDtoList = new List<MTopImageDto>();

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="dataList">マスターデータリスト</param>
	public MTopImageDao(IList dataList)
	{
		// dataList must be non-null. The rows keep their input order.
		this.mDtoList = new List<MTopImageDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MTopImageDto(data));
		}
	}
  
    /// <summary>
    /// 画像情報を取得
    /// </summary>
    /// <param name="typeid">画像タイプ</param>
    /// <returns>画像情報</returns>
	public MTopImageDto GetDto(int typeid)
	{
		// Returns the first row with the given ImageType, or null when none matches.
		foreach (MTopImageDto masterDto in this.mDtoList)
		{
			if(typeid == masterDto.ImageType)
			{
				return masterDto;
			}
		}
		return null;
	}
        
	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MTopImageDto</returns>
	public IList<MTopImageDto> GetDtoList()
	{
		return this.mDtoList;
	}
    #endregion
}
