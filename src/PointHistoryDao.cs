/*
 * Fetches the point-acquisition history from the server in a coroutine and keeps it in a static
 * list that callers read afterwards. Using must finish before the list is read. Reading earlier
 * logs an error through init but still returns a list, which is empty if nothing was loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PointHistoryDao
{
    /// <summary>
    /// Set to true only after a non-empty response has been processed; an empty response leaves it
    /// false.
    /// </summary>
    private static bool isDone = false;

    /// <summary>戻り値：ポイント獲得履歴情報リスト</summary>
    private static IList<PointHistoryDto> pointHistoryList = null;
    public static IList<PointHistoryDto> PointHistoryList { get { init(); return pointHistoryList; } }

    /// <summary>
    /// 初期化機能(コンストラクタ)
    /// </summary>
    private static void init()
    {
        // This only logs the error; the read still goes ahead.
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        // 空リストつくっとこ
        if (pointHistoryList == null)
        {
            pointHistoryList = new List<PointHistoryDto>();
        }
    }

    public static IEnumerator Using(Dictionary<string, System.Object> sendDic)
    {
        isDone = false;
        if (isDone) { yield break; }

        // The previous result is dropped before the request, so an empty or failed call leaves an
        // empty list instead of old entries.
        pointHistoryList = new List<PointHistoryDto>();

        string responseData = "";

        var path = "/api/get_point_history_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; });
        // An empty response ends the coroutine without setting isDone.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
        if (rootJSON != null)
        {
            if (rootJSON.ContainsKey("u_point_history"))
            {
                if (rootJSON["u_point_history"] != null)
                {
                    var phListJSON = rootJSON["u_point_history"] as System.Collections.IList;
                    // The capacity is the JSON array length, so an array of 3 entries gives a list
                    // of capacity 3, filled in server order.
                    pointHistoryList = new List<PointHistoryDto>(phListJSON.Count);

                    foreach (var phDataJSON in phListJSON)
                    {
                        pointHistoryList.Add(new PointHistoryDto(phDataJSON as IDictionary<string, System.Object>));
                    }
                }
            }
        }

        // This is reached for any non-empty response, even when u_point_history was missing or
        // null and the list stayed empty.
        isDone = true;
    }
}
