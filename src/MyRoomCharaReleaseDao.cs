/*
 * Sends a character release request with the caller's parameters, then stores the result code and
 * the updated my-room key count from the reply. Each value is read only when its key is present
 * and non-null.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MyRoomCharaReleaseDao
{
	public static bool isDone = false;

	private static int useResult;
	private static int myroomKeyCount = 0;


	public static int UseResult
	{
		get
		{
			return useResult;
		}
	}

	public static int MyroomKeyCount
	{
		get
		{
			return myroomKeyCount;
		}
	}

	public static IEnumerator Using(Dictionary<string, object> sendDic = null)
	{
		// While isDone is true, further calls send nothing, so a second release request needs
		// Reset first.
		if (isDone)
		{
			yield break;
		}

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/myroom_chara_release_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response sets useResult to 0 and leaves isDone false. myroomKeyCount keeps its
		// prior value.
		if (string.IsNullOrEmpty(responseData))
		{
			useResult = 0;
			yield break;
		}

		IDictionary<string, object> dataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			if (dataDic != null)
			{
				if (dataDic.ContainsKey("use_result") && dataDic["use_result"] != null)
				{
					// When use_result is absent, useResult keeps the value from an earlier call.
					useResult = Convert.ToInt32(dataDic["use_result"]);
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

		// Set again outside the try, so a KeyNotFoundException still marks the request as done.
		isDone = true;
	}

	
	public static void Reset()
	{
		isDone = false;
	}
}
