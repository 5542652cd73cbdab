/*
 * Loads the my-room character list and the my-room key count through a web API coroutine, once
 * until Reset is called. CharaList calls init, which logs an error if Using has not finished and
 * replaces a null list with an empty one, so readers never get null. Rows become MyRoomCharaDto
 * objects in response order.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MyRoomCharaListDao
{
	private static bool isDone = false;

	private static IList<MyRoomCharaDto> charaList = null;
	private static int myroomKeyCount = 0;


	public static IList<MyRoomCharaDto> CharaList
	{
		get
		{
			init();
			return charaList;
		}
	}

	public static int MyroomKeyCount
	{
		get
		{
			// Unlike CharaList, this getter skips the init check. It is 0 until a response sets
			// it.
			return myroomKeyCount;
		}
	}


	private static void init()
	{
		if (!isDone)
		{
			Debug.LogError("DaoへのアクセスはUsing後!!");
		}

		if (charaList == null)
		{
			charaList = new List<MyRoomCharaDto>();
		}
	}


	public static IEnumerator Using()
	{
		if (isDone)
		{
			yield break;
		}

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/myroom_chara_list_api.php", null, (string response) => {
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
				if (dataDic.ContainsKey("chara_list") && dataDic["chara_list"] != null)
				{
					IList dataList = dataDic["chara_list"] as IList;
					// A chara_list value that is not an array makes the as cast return null, and
					// the previous list is kept.
					if (dataList != null)
					{
						charaList = new List<MyRoomCharaDto>(dataList.Count);
						foreach (IDictionary<string, object> data in dataList)
						{
							charaList.Add(new MyRoomCharaDto(data));
						}
					}
				}

				if (dataDic.ContainsKey("myroom_key_count") && dataDic["myroom_key_count"] != null)
				{
					myroomKeyCount = Convert.ToInt32(dataDic["myroom_key_count"]);
				}
			}
			
			isDone = true;
		}
		catch (KeyNotFoundException e)
		{
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

		// Also reached after a caught KeyNotFoundException. A list partly filled before the
		// failure is kept and marked as done.
		isDone = true;
	}


	public static void Reset()
	{
		isDone = false;
	}
}
