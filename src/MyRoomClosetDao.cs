/*
 * Loads my-room closet contents in one web API coroutine: obtained and total counts, plus item
 * lists for dresses, comment packs, backgrounds and BGM. Counts are read only when their key is
 * present and non-null, so absent ones keep earlier values. The list getters call init, which
 * replaces any null list with an empty one, so callers get an empty list rather than null before
 * loading. Using runs once until Reset and marks itself done even when building a row throws a
 * KeyNotFoundException.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MyRoomClosetDao
{
	public static bool isDone = false;

	/// <summary>
	/// 衣装取得済数
	/// </summary>
	private static int dressReleaseCount;
	/// <summary>
	/// 衣装全数（※憑依アイテムは除く）
	/// </summary>
	private static int dressAllCount;
	/// <summary>
	/// コメントの取得済数
	/// </summary>
	private static int commentPackReleaseCount;
	/// <summary>
	/// コメント全数
	/// </summary>
	private static int commentPackAllCount;
	/// <summary>
	/// 背景の取得済数
	/// </summary>
	private static int bgImageReleaseCount;
	/// <summary>
	/// 背景全数
	/// </summary>
	private static int bgImageAllCount;
	/// <summary>
	/// BGMの取得済数
	/// </summary>
	private static int bgmReleaseCount;
	/// <summary>
	/// BGM全数
	/// </summary>
	private static int bgmAllCount;


	/// <summary>
	/// Each list holds ClosetItemDto rows in response order. A list is replaced only when its key
	/// arrives; otherwise it keeps its earlier contents.
	/// </summary>
	private static IList<ClosetItemDto> dressList;
	private static IList<ClosetItemDto> commentPackList;
	private static IList<ClosetItemDto> bgImageList;
	private static IList<ClosetItemDto> bgmList;

	/// <summary>
	/// The count getters skip init and return 0 before any response.
	/// </summary>
	public static int DressReleaseCount { get { return dressReleaseCount; } }
	public static int DressAllCount { get { return dressAllCount; } }
	public static int CommentPackReleaseCount { get { return commentPackReleaseCount; } }
	public static int CommentPackAllCount { get { return commentPackAllCount; } }
	public static int BgImageReleaseCount { get { return bgImageReleaseCount; } }
	public static int BgImageAllCount { get { return bgImageAllCount; } }
	public static int BgmReleaseCount { get { return bgmReleaseCount; } }
	public static int BgmAllCount { get { return bgmAllCount; } }

	public static IList<ClosetItemDto> DressList
	{
		get
		{
			init();
			return dressList;
		}
	}

	public static IList<ClosetItemDto> CommentPackList
	{
		get
		{
			init();
			return commentPackList;
		}
	}

	public static IList<ClosetItemDto> BgImageList
	{
		get
		{
			init();
			return bgImageList;
		}
	}

	public static IList<ClosetItemDto> BgmList
	{
		get
		{
			init();
			return bgmList;
		}
	}



	/// <summary>
	/// Unlike init in the other my-room classes, this one logs nothing when called before Using. It
	/// only ensures that no list is null.
	/// </summary>
	private static void init()
	{
		if (dressList == null)
		{
			dressList = new List<ClosetItemDto>();
		}

		if (commentPackList == null)
		{
			commentPackList = new List<ClosetItemDto>();
		}

		if (bgImageList == null)
		{
			bgImageList = new List<ClosetItemDto>();
		}

		if (bgmList == null)
		{
			bgmList = new List<ClosetItemDto>();
		}
	}


	/// <summary>
	/// sendDic defaults to null and is passed unchanged to CommonWebRequest.Api.
	/// </summary>
	public static IEnumerator Using(Dictionary<string, object> sendDic = null)
	{
		// Once done, later calls send nothing until Reset is called.
		if (isDone)
		{
			yield break;
		}

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/myroom_closet_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response leaves isDone false, so the next call retries.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		IDictionary<string, object> dataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			if (dataDic != null)
			{
				// 衣装取得済数
				if(dataDic.ContainsKey("dress_release_count") && dataDic["dress_release_count"] != null)
				{
					dressReleaseCount = Convert.ToInt32(dataDic["dress_release_count"]);
				}
				// 衣装全数
				if(dataDic.ContainsKey("dress_all_count") && dataDic["dress_all_count"] != null)
				{
					dressAllCount = Convert.ToInt32(dataDic["dress_all_count"]);
				}
				// コメントの取得済数
				if(dataDic.ContainsKey("comment_pack_release_count") && dataDic["comment_pack_release_count"] != null)
				{
					commentPackReleaseCount = Convert.ToInt32(dataDic["comment_pack_release_count"]);
				}
				// コメント全数
				if(dataDic.ContainsKey("comment_pack_all_count") && dataDic["comment_pack_all_count"] != null)
				{
					commentPackAllCount = Convert.ToInt32(dataDic["comment_pack_all_count"]);
				}
				// 背景の取得済数
				if(dataDic.ContainsKey("bg_image_release_count") && dataDic["bg_image_release_count"] != null)
				{
					bgImageReleaseCount = Convert.ToInt32(dataDic["bg_image_release_count"]);
				}
				// 背景全数
				if(dataDic.ContainsKey("bg_image_all_count") && dataDic["bg_image_all_count"] != null)
				{
					bgImageAllCount = Convert.ToInt32(dataDic["bg_image_all_count"]);
				}
				// BGMの取得済数
				if(dataDic.ContainsKey("bgm_release_count") && dataDic["bgm_release_count"] != null)
				{
					bgmReleaseCount = Convert.ToInt32(dataDic["bgm_release_count"]);
				}
				// BGM全数
				if(dataDic.ContainsKey("bgm_all_count") && dataDic["bgm_all_count"] != null)
				{
					bgmAllCount = Convert.ToInt32(dataDic["bgm_all_count"]);
				}
				// 衣装リスト
				if (dataDic.ContainsKey("dress_list") && dataDic["dress_list"] != null)
				{
					IList dataList = dataDic["dress_list"] as IList;
					dressList = new List<ClosetItemDto>(dataList.Count);
					foreach (IDictionary<string, object> data in dataList)
					{
						dressList.Add(new ClosetItemDto(data));
					}
				}
				// コメントリスト
				if (dataDic.ContainsKey("comment_pack_list") && dataDic["comment_pack_list"] != null)
				{
					IList dataList = dataDic["comment_pack_list"] as IList;
					// A value that is not an array makes the as cast return null, and the old list
					// is kept.
					if (dataList != null)
					{
						commentPackList = new List<ClosetItemDto>(dataList.Count);
						foreach (IDictionary<string, object> data in dataList)
						{
							commentPackList.Add(new ClosetItemDto(data));
						}
					}
				}
				// 背景リスト
				if (dataDic.ContainsKey("bg_image_list") && dataDic["bg_image_list"] != null)
				{
					IList dataList = dataDic["bg_image_list"] as IList;
					if (dataList != null)
					{
						bgImageList = new List<ClosetItemDto>(dataList.Count);
						foreach (IDictionary<string, object> data in dataList)
						{
							bgImageList.Add(new ClosetItemDto(data));
						}
					}
				}
				// BGMリスト
				if (dataDic.ContainsKey("bgm_list") && dataDic["bgm_list"] != null)
				{
					IList dataList = dataDic["bgm_list"] as IList;
					if (dataList != null)
					{
						bgmList = new List<ClosetItemDto>(dataList.Count);
						foreach (IDictionary<string, object> data in dataList)
						{
							bgmList.Add(new ClosetItemDto(data));
						}
					}
				}
			}
			
			isDone = true;
		}
		catch (KeyNotFoundException e)
		{
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

		// Set again outside the try. After a KeyNotFoundException, lists built before the failure
		// are kept, the failing list stays partly filled, and later lists keep their old contents.
		isDone = true;
	}


	public static void Reset()
	{
		isDone = false;
	}
}
