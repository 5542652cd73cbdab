/*
 * Sends sign-in data to the Apple sign-in endpoint once and keeps the reply's registration status
 * and name fields in static fields. Using runs the request one frame at a time, deserializes the
 * JSON object and copies the four known keys; only a completed parse sets isDone. The getters call
 * init, which only logs an error if Using has not completed, and then return the stored value.
 * Reset clears the flag so the next Using sends again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// AppleId認証結果クラス
/// </summary>
public class AppleSignInDao
{
    /// <summary>apple_id登録失敗</summary>
    public const int AppleStatusRegistError = 0;
    /// <summary>apple_id登録成功</summary>
    public const int AppleStatusRegistComplete = 1;
    /// <summary>apple_id登録済み</summary>
    public const int AppleStatusRegistAlready = 2;
    /// <summary>apple_id登録その他エラー</summary>
    public const int AppleStatusRegistOtherError = 3;

    /// <summary>情報取得完了フラグ</summary>
    private static bool isDone = false;
    /// <summary>AppleId登録結果</summary>
    private static int appleRegistStatus;
    /// <summary>new_last_name</summary>
    private static string newLastName;
    /// <summary>new_first_name</summary>
    private static string newFirstName;
    /// <summary>full_name</summary>
    private static string fullName;

    //--------------------------------
    // 【プロパティ】
    //--------------------------------
    public static int AppleRegistStatus
    {
        get
        {
            // Before Using completes, this still returns the stored value, which is 0 by default
            // and so equals AppleStatusRegistError. Callers must wait for Using to finish.
            init();
            return appleRegistStatus;
        }
    }

    public static string NewLastName
    {
        get
        {
            init();
            return newLastName;
        }
    }

    public static string NewFirstName
    {
        get
        {
            init();
            return newFirstName;
        }
    }

    public static string FullName
    {
        get
        {
            init();
            return fullName;
        }
    }

    //--------------------------------
    // 【メソッド】
    //--------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // 初期化前にアクセスされた場合、エラーログ出力。
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    /// <summary>
    /// 通信部分
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        if (isDone)
        {
            // 1回のみアクセスで終了してほしいので条件追加
            yield break;
        }

        //データ受信用文字列初期化
        string responseData = "";
        //通信関数設定(会員ステータス:true,login:false)
        IEnumerator process = CommonWebRequest.Api("/api/post_apple_sign_in_api.php", sendDic, result => responseData = result, true);

        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty reply leaves isDone false and the fields unchanged, so a later Using call sends
        // the request again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var json = responseData;
        var row = MiniJson.Deserialize(json) as Dictionary<string, object>;

        // Unknown keys are ignored. Keys missing from this reply keep whatever an earlier run
        // stored, because the fields are not cleared before parsing.
        foreach (KeyValuePair<string, object> dd in row)
        {
            if (dd.Key == "apple_regist_status")
            {
                // Convert.ToInt32 accepts whatever numeric type the JSON parser produced; for
                // example, a parsed 2 becomes 2, which is AppleStatusRegistAlready.
                appleRegistStatus = System.Convert.ToInt32(dd.Value);
            }
            else if (dd.Key == "new_last_name")
            {
                newLastName = (string)dd.Value;
            }
            else if (dd.Key == "new_first_name")
            {
                newFirstName = (string)dd.Value;
            }
            else if (dd.Key == "full_name")
            {
                fullName = (string)dd.Value;
            }
        }
        isDone = true;
    }
    public static void Reset()
    {
        isDone = false;
    }
}
