/*
 * Sends error messages to the error call API. One static timestamp throttles the requests, so a
 * burst of errors produces at most one request within each interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// エラーを汎用API「error_call」を用いてログを出力するDao
public class ErrorCallDao
{
    // エラー通信を送る間隔
    private const float ERROR_CALL_INTERVAL = 5.0f;

    /// <summary>
    /// Real time of the last request that was sent. The value 0 means nothing has been sent yet, so
    /// the first call always sends.
    /// </summary>
    private static float lastErrorCallTime = 0.0f;

    // ログに出力するエラーメッセージ
    public static string errorMessage = "";

    /// <summary>
    /// エラー出力のためのリクエストを投げる
    /// </summary>
    /// <param name="message">error_call APIに送るエラーメッセージ</param>
    /// <param name="type">E_Lv RailsのError_log.enum[:error_type]でdefineされている値を入れる</param>
    /// <param name="interval">前回の送信からどれだけ時間が経っていればError_callを送信するか</param>
    /// <returns>HTTPリクエストが終わるまで待つためのEnumerator</returns>
    public static IEnumerator DoErrorCallPostAPI(string message, ERROR_TYPE type, float interval = ERROR_CALL_INTERVAL)
    {
        var time = Time.realtimeSinceStartup;
        // With the default of 5 seconds, a call at 12.0 after a send at 8.0 is skipped, and a call
        // at 13.5 is sent. The timestamp is taken before the request finishes, so a failed send
        // still starts the wait.
        if (lastErrorCallTime == 0.0f || time - lastErrorCallTime > interval)
        {
            lastErrorCallTime = time;
            
            var sendDic = new Dictionary<string, object>();
            sendDic.Add("content", message);
            sendDic.Add("error_type", (int)type);
            
            yield return CommonWebRequest.AsynchronousAPI("/api/error_call_api.php", sendDic, null, null);
        }
    }
    
    /// <summary>
    /// These values are sent as integers in error_type, so the numbers must match what the server
    /// expects.
    /// </summary>
    public enum ERROR_TYPE : int
    {
        ERROR = 1,
        INFO  = 2,
        WARN  = 3,
        SHOW_ERROR = 4
    }
}
