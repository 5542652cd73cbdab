/*
 * Requests the my-room bonus chance for one gacha series and caches two counts from the reply: the
 * ticket count and the number obtainable. Using sends the series ID and waits on the request
 * enumerator. It reads each count only when its key is present and non-null, so missing counts
 * keep earlier values. After one success, later calls return at once until Reset.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MyRoomBonusChanceDao : MonoBehaviour
{
	public static bool isDone = false;

	/// <summary>
	/// マイルームガチャ券の枚数
	/// </summary>
	private static int bonusFreePlayCount;

	/// <summary>
	/// ガチャで手に入る個数
	/// </summary>
	private static int bonusHeartNumber;



	/// <summary>
	/// マイルームガチャ券の枚数
	/// </summary>
	public static int BonusFreePlayCount
	{
		get
		{
			return bonusFreePlayCount;
		}
	}


	/// <summary>
	/// ガチャで手に入る個数
	/// </summary>
	public static int BonusHeartNumber
	{
		get
		{
			return bonusHeartNumber;
		}
	}



	public static IEnumerator Using(int mGachaSeriesId)
	{
		if (isDone)
		{
			yield break;
		}

		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("m_gacha_series_id", mGachaSeriesId);

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/myroom_bonus_chance_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response leaves isDone false, so the next call sends the request again.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		IDictionary<string, object> dataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			if (dataDic != null)
			{
				if (dataDic.ContainsKey("bonus_free_play_count") && dataDic["bonus_free_play_count"] != null)
				{
					bonusFreePlayCount = Convert.ToInt32(dataDic["bonus_free_play_count"]);
				}

				if (dataDic.ContainsKey("bonus_heart_number") && dataDic["bonus_heart_number"] != null)
				{
					bonusHeartNumber = Convert.ToInt32(dataDic["bonus_heart_number"]);
				}
			}

			isDone = true;
		}
		catch (KeyNotFoundException e)
		{
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

		// Set again after the catch, so a KeyNotFoundException also marks loading as finished and
		// blocks further requests until Reset.
		isDone = true;
	}
	

	public static void Reset()
	{
		isDone = false;
	}
}
