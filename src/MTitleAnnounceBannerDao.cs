/*
 * Holds the announce banner rows and returns only banners whose title is found in
 * MasterDao.MTitleDao. Both query methods check titles through that DAO, so it has to be loaded
 * before either is called. Each call builds a new result list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  お知らせ会バナー情報
/// </summary>
public class MTitleAnnounceBannerDao
{
	#region ------フィールド変数------
	// Dtoリスト
	private IList<MTitleAnnounceBannerDto> mDtoList = new List<MTitleAnnounceBannerDto>();

	#endregion

	#region ------publicメソッド------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList"></param>
	public MTitleAnnounceBannerDao(IList dataList)
	{
		 this.mDtoList = new List<MTitleAnnounceBannerDto>(dataList.Count);
         foreach (IDictionary<string, object> data in dataList)
         {
            this.mDtoList.Add(new MTitleAnnounceBannerDto(data));
	    }
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MTitleAnnounceBannerDto</returns>
	public IList<MTitleAnnounceBannerDto> GetDtoList()
	{
		// A banner whose TitleId has no title entry is dropped. With banners for titles 1, 2 and 3
		// and only titles 1 and 3 loaded, two banners are returned.
		IList<MTitleAnnounceBannerDto> retDtoList = new List<MTitleAnnounceBannerDto>();
		// DBから取得したバナーリストをループして
		foreach (MTitleAnnounceBannerDto element in this.mDtoList)
		{
			// タイトル情報も取得してあるかチェック
			if (null != MasterDao.MTitleDao.GetDto(element.TitleId))
			{
				retDtoList.Add(element);
			}
		}
		return retDtoList;
	}

	/// <summary>
	/// 作品リストを取得
	/// </summary>
	/// <returns>MTitleAnnounceBannerDto</returns>
	public IList<MTitleAnnounceBannerDto> GetDtoListTitle(int titleId)
	{
		IList<MTitleAnnounceBannerDto> retDtoList = new List<MTitleAnnounceBannerDto>();

		// タイトルを取得
		MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);
		// タイトル情報がなければ終了
		if (null == titleDto)
		{
			// 空で返す
			return retDtoList;
		}

		// DBから取得したバナーリストをループして
		foreach (MTitleAnnounceBannerDto element in this.mDtoList)
		{
			// Keeps matching banners in their original list order.
			if (element.TitleId == titleId)
			{            
				retDtoList.Add(element);
			}
		}
		return retDtoList;
	}
	#endregion
}
