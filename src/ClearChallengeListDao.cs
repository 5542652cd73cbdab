/*
 * Fetches the player's cleared challenges from the clear challenge list API and keeps them in
 * static fields, along with the count of uncleared NEW challenges. Using is a coroutine that
 * empties the list, waits for the response and refills it. ClearChallengeList logs an error when
 * read while isDone is false, but still returns the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
/// <summary>
/// クリアしたチャレンジリスト取得クラス
/// </summary>
public class ClearChallengeListDao
{
    private static bool isDone;
    /// <summary>クリアしたチャレンジリスト</summary>
    private static IList<ClearChallengeListDto> clearChallengeList; 
    /// <summary>クリアしていないNEWチャレンジ数</summary>
    private static int newClearChallengeCount;
    
    /// <summary>
    /// クリアしたチャレンジリスト
    /// </summary>
    public static IList<ClearChallengeListDto> ClearChallengeList {
        get {
            init();
            return clearChallengeList;
        }
    }

    /// <summary>
    /// クリアしていないNEWチャレンジ数
    /// </summary>
    public static int NewClearChallengeCount{
        get{ return newClearChallengeCount; }
    }

    /// 初期化
    private static void init() {
        if (!isDone) {
            // Logging only. A null list is replaced by an empty one, so the getter never returns
            // null.
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (clearChallengeList == null) {
            clearChallengeList = new List<ClearChallengeListDto>();
        }

    }

    /// <summary>
    /// クリアしたチャレンジリスト取得
    /// </summary>
    /// <param name="sendDic">送信データ</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        isDone = false;
        
        // Emptied before the request so a failed call leaves no stale entries; isDone then stays
        // false.
        clearChallengeList = new List<ClearChallengeListDto>();

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_clear_challenge_list_api.php", sendDic,
            response => {
                responseData = response;
            }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData)) { yield break; } // 失敗

        // 共通レスポンス取得
        IDictionary<string, object> resultData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if (resultData != null)
        {
            if (resultData.ContainsKey("clear_challenge_list") && resultData["clear_challenge_list"] != null)
            {
                IList dataList = resultData["clear_challenge_list"] as IList;
                // Each element must be a string-keyed dictionary, or the foreach cast throws
                // InvalidCastException.
                clearChallengeList = new List<ClearChallengeListDto>(dataList.Count);
                foreach (IDictionary<string, object> data in dataList)
                {
                    clearChallengeList.Add(new ClearChallengeListDto(data));
                }
            }           
            // Keeps the previous value when the response omits the count or sends null.
            if (resultData.ContainsKey("new_clear_challenge_count") && resultData["new_clear_challenge_count"] != null)
            {
                newClearChallengeCount = System.Convert.ToInt32(resultData["new_clear_challenge_count"]);
            }
        }
        // Set after any non-empty response, including one that did not parse as a JSON object.
        isDone = true;
    }
}
