/*
 * Fetches a coffee check record from a caller-given API URL and caches it in a static field. Using
 * must run as a coroutine: it steps the CommonWebRequest.Api enumerator, parses the response text
 * with MiniJson into a CoffeeCheckDto and only then sets isDone. Reading CoffeeCheckData earlier
 * logs an error but still returns the field, which is null before the first successful Using.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class MyRoomCoffeeCheckDao
{
	/// <summary>
	/// Set after a response is parsed and never cleared in this class, so later Using calls only
	/// replace the cached record.
	/// </summary>
	private static bool isDone = false;

	// コーヒーの貰い予約状態情報
	private static CoffeeCheckDto coffeeCheckData;
	public static CoffeeCheckDto CoffeeCheckData { get { init(); return coffeeCheckData; } }

	public class CoffeeCheckDto
	{
		int getItemId;
		int exchangeGetItemId;
		int exchangeFlag;
		int point;
		int coffeeCount;
		string limitTime;
		int usableFlag;

		public int GetItemId { get { return getItemId; } }
		public int ExchangeGetItemId { get { return exchangeGetItemId; } }
		public int ExchangeFlag { get { return exchangeFlag; } }
		public int Point { get { return point; } }
		public int CoffeeCount { get { return coffeeCount; } }
		public string LimitTime { get { return limitTime; } }
		// 使用可能フラグ 0:使用不可、1:使用可能
		public int UsableFlag { get { return usableFlag; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data">データ</param>
		public CoffeeCheckDto(IDictionary<string, object> data)
		{
			getItemId = Convert.ToInt32(data["m_get_item_id"]);
			exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
			exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
			point = Convert.ToInt32(data["point"]);
			coffeeCount = Convert.ToInt32(data["coffee_count"]);
			limitTime = (string)data["limit_time"];
			usableFlag = Convert.ToInt32(data["usable_flag"]);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private static void init()
	{
		// Only logs; it neither loads data nor stops the read that follows.
		if (isDone == false)
		{
			UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		}
		return;
	}

	public static IEnumerator Using(string url, Dictionary<string, object> sendDic)
	{
		string responseData = "";

		IEnumerator process = CommonWebRequest.Api(
			url,
			sendDic,
			(response) =>
			{
				responseData = response;
			},
			true
		);
		// Yields one frame per step so the caller's coroutine waits without blocking; responseData
		// is filled only once the callback has run.
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response leaves the previous record and isDone untouched.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		// コーヒー情報将来分
		coffeeCheckData = new CoffeeCheckDto(MiniJson.Deserialize(responseData) as Dictionary<string, object>);

		isDone = true;
	}
}
