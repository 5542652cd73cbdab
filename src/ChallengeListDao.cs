/*
 * Fetches limited-time or normal challenge lists from the challenge list API and keeps each type
 * in its own static list, along with the server time and two clear counts. Using is a coroutine;
 * its challenge_type entry selects which list is cleared and refilled, and the other list keeps
 * its data. isDone is false while a fetch runs and after a failed one. The list properties log an
 * error when read then, though they still return the current lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
/// <summary>
/// チャレンジリスト取得クラス
/// </summary>
public class ChallengeListDao {

    private static bool isDone;
    /// <summary>期間限定リスト</summary>
    private static IList<ChallengeListDto> limitedChallengeList;
    /// <summary>現在時間</summary>
    private static string nowTime;
    /// <summary>クリアチャレンジ数</summary>
    private static int clearChallengeCount;
    /// <summary>クリアしていないNEWチャレンジ数</summary>
    private static int newClearChallengeCount;
    /// <summary>通常チャレンジリスト</summary>
    private static IList<ChallengeListDto> normalChallengeList;

    /// <summary>
    /// 期間限定リスト
    /// </summary>
    public static IList<ChallengeListDto> LimitedChallengeList {
        get {
            init();
            return limitedChallengeList;
        }
    }

    /// <summary>
    /// 通常チャレンジリスト
    /// </summary>
    public static IList<ChallengeListDto> NormalChallengeList {
        get {
            init();
            return normalChallengeList;
        }
    }

    /// <summary>
    /// 現在時間
    /// </summary>
    public static string NowTime {
        get {
            return nowTime;
        }
    }

    /// <summary>
    /// クリアチャレンジ数
    /// </summary>
    public static int ClearChallengeCount {
        get { return clearChallengeCount; }
    }
    
    /// <summary>
    /// クリアしていないNEWチャレンジ数
    /// </summary>
    public static int NewClearChallengeCount {
        get { return newClearChallengeCount; }
    }

    /// 初期化
    private static void init() {
        if (!isDone) {
            // Only logs; the caller still gets the lists, created empty if they were never filled.
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (limitedChallengeList == null) {
            limitedChallengeList = new List<ChallengeListDto>();
        }
        if (normalChallengeList == null) {
            normalChallengeList = new List<ChallengeListDto>();
        }

    }

    /// <summary>
    /// 各リスト取得
    /// </summary>
    /// <param name="sendDic">送信データ (challenge_type 1:限定 0:通常)</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic) {
        // Lowered first so that reads during the request, or after a failed one, trigger the log
        // in init.
        isDone = false;

        // Equals(1) on the boxed value matches only an int 1. A long or string value matches
        // neither branch, so no list is cleared or filled, though the time and counts are still
        // updated. A missing challenge_type key throws KeyNotFoundException.
        if (sendDic["challenge_type"].Equals(1)) {
            // 期間限定
            limitedChallengeList = new List<ChallengeListDto>();
        } else if (sendDic["challenge_type"].Equals(0)) {
            // 通常
            normalChallengeList = new List<ChallengeListDto>();
        }

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_challenge_list_api.php", sendDic,
            response => {
                responseData = response;
            }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
        // On an empty response isDone stays false and the selected list stays empty from the reset
        // above.
        if (string.IsNullOrEmpty(responseData)) { yield break; } // 失敗

        // 共通レスポンス取得
        IDictionary<string, object> resultData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if (resultData != null) {
            if (resultData.ContainsKey("challenge_list") && resultData["challenge_list"] != null) {
                IList dataList = resultData["challenge_list"] as IList;
                // Parsed entries go to the list chosen by the same challenge_type test used for
                // the reset.
                if (sendDic["challenge_type"].Equals(1)) {
                    limitedChallengeList = new List<ChallengeListDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList) {
                        limitedChallengeList.Add(new ChallengeListDto(data));
                    }
                } else if (sendDic["challenge_type"].Equals(0)) {
                    normalChallengeList = new List<ChallengeListDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList) {
                        normalChallengeList.Add(new ChallengeListDto(data));
                    }
                }
            }

            // These values keep their earlier contents when absent or null in this response.
            if (resultData.ContainsKey("now_time") && resultData["now_time"] != null) {
                nowTime = (string)resultData["now_time"];
            }
            if (resultData.ContainsKey("clear_challenge_count") && resultData["clear_challenge_count"] != null) {
                clearChallengeCount = System.Convert.ToInt32(resultData["clear_challenge_count"]);
            }
            // The NEW count is taken only on normal-type requests, so a limited fetch leaves it
            // unchanged.
            if (resultData.ContainsKey("new_clear_challenge_count") && resultData["new_clear_challenge_count"] != null &&
                sendDic["challenge_type"].Equals(0)) {
                newClearChallengeCount = System.Convert.ToInt32(resultData["new_clear_challenge_count"]);
            }
        }
        // Set once any response arrives, even one that did not parse as an object.
        isDone = true;
    }
}
