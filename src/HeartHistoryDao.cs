/*
 * Fetches the heart history as a coroutine and keeps it in a static list that is read through
 * HeartHistoryList. Every Using call clears isDone and the list before the request. It then walks
 * the top-level response pairs and builds one HeartHistoryDto per entry of u_heart_history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class HeartHistoryDao
{
    /// <summary>
    /// 通信済みかどうかのフラグ
    /// </summary>
    private static bool isDone;

    /// <summary>
    /// ハート履歴情報
    /// </summary>
    private static IList<HeartHistoryDto> heartHistoryList;

    /// <summary>
    /// ハート履歴情報
    /// </summary>
    public static IList<HeartHistoryDto> HeartHistoryList
    {
        get
        {
            init();
            return HeartHistoryDao.heartHistoryList;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        if (!isDone) { UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!"); }

        if (HeartHistoryDao.heartHistoryList == null)
        {
            HeartHistoryDao.heartHistoryList = new List<HeartHistoryDto>();
        }
    }

    /// <summary>
    /// 同期通信コルーチン
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<String, Object> sendDic)
    {
        isDone = false;

        if (isDone) { yield break; }
        heartHistoryList = new List<HeartHistoryDto>();
        String responseData = "";

        IEnumerator process = CommonWebRequest.Api("/api/get_heart_history_api.php", sendDic, (String response) => {
            responseData = response;
        });

        while (process.MoveNext()) { yield return null; }

        // On an empty response the list stays the empty one created above and isDone stays false,
        // so reading the getter logs its error.
        if (String.IsNullOrEmpty(responseData)) { yield break; }

        IDictionary<String, Object> GetDtoHeartHistory = MiniJson.Deserialize(responseData) as Dictionary<String, Object>;

        // Exceptions raised while parsing are not caught in this method, so they end the coroutine
        // before isDone is set.
        foreach (KeyValuePair<String, Object> item in GetDtoHeartHistory)
        {
            if (item.Key == "u_heart_history")
            {
				// A null u_heart_history keeps the empty list created at the start of the call.
				if (item.Value != null) {
					IList list = item.Value as IList;
					heartHistoryList = new List<HeartHistoryDto>(list.Count);
					foreach (IDictionary<String, Object> heartHistoryData in list)
					{
						heartHistoryList.Add(new HeartHistoryDto(heartHistoryData));
					}
				}
            }
        }
        isDone = true;
    }
}
