/*
 * Sends the caller's data to the campaign URL reward API and keeps the returned result code and
 * web view file name in static fields. Using is a coroutine, and isDone turns true once a response
 * parses into an object. Nothing here clears that flag, so later calls return at once and keep the
 * first values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
/// <summary>
/// キャンペーンURL取得クラス
/// </summary>
public class CampaignUrlRewardDao : MonoBehaviour {

    private static bool isDone;
    public static int Result { get { return result; } }
    private static int result;
    public static string WebviewFileName { get { return webview_file_name; } }
    private static string webview_file_name;
    public static IEnumerator Using(Dictionary<string, object> sendDic) {
        if (isDone) { yield break; }
        // Reset before the request, so a failed or empty response leaves Result at 0 and
        // WebviewFileName empty.
        result = 0;
        webview_file_name = "";
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/campaign_url_reward_api.php", sendDic,
            response => {
                responseData = response;
            }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData)) { yield break; } // 失敗

        // 共通レスポンス取得
        IDictionary<string, object> resultData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // A response that is not a JSON object leaves isDone false, so the next call retries.
        if (resultData != null) {
            // エラー判定
            if (resultData.ContainsKey("result") && resultData["result"] != null) {
                result = System.Convert.ToInt32(resultData["result"]);
            }
            // webview取得
            if (resultData.ContainsKey("webview") && resultData["webview"] != null) {
                webview_file_name = resultData["webview"].ToString();
            }
            isDone = true;
        }
    }
}
