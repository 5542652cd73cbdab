/*
 * Posts Facebook info to the server and caches the returned registration status and the new last
 * and first names in static fields. Using skips the request once a run has completed, and Reset
 * clears that flag so the next call asks again. The getters log an error when read before a
 * completed run but still return the stored values.
 */
using System.Collections;
using System.Collections.Generic;

// FacebookサーバーからFacebookIdに紐づくIDなどをもらうDao
public class FacebookInfoDao
{
    /// <summary>
    /// Set only after a non-empty response has been parsed, and cleared by Reset.
    /// </summary>
    private static bool isDone = false;

    // FaceBookLoginで返されるステータス
    private static int fbRegistStatus;
    public static int FbRegistStatus
    {
        get
        {
            init();
            return fbRegistStatus;
        }
    }

    // 姓
    private static string newLastName;
    public static string NewLastName
    {
        get
        {
            init();
            return newLastName;
        }
    }
    // 名
    private static string newFirstName;
    public static string NewFirstName
    {
        get
        {
            init();
            return newFirstName;
        }
    }

    /// <summary>
    /// 初期化チェック
    /// </summary>
    private static void init()
    {
        if (isDone == false)
        {
            UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    /// <summary>
    /// Facebook連携情報を取得する
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        if (isDone == true)
        {
            yield break;
        }

        string responseData = "";

        // The callback stores the response, and the response is checked after the request
        // coroutine finishes.
        yield return CommonWebRequest.Api("/api/post_fb_info_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });

        // An empty response leaves isDone false, so a later Using call tries again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Only the three known keys are read and the rest are ignored. A key absent from the
        // response leaves that field at its previous value.
        foreach (var jsonDic in dic)
        {
            if (jsonDic.Key == "fb_regist_status")
            {
                fbRegistStatus = System.Convert.ToInt32(jsonDic.Value);
            }
            else if (jsonDic.Key == "new_last_name")
            {
                newLastName = (string)jsonDic.Value;
            }
            else if (jsonDic.Key == "new_first_name")
            {
                newFirstName = (string)jsonDic.Value;
            }
        }
        // Marks the run as complete, so each later Using call returns at once until Reset is
        // called.
        isDone = true;
    }

    /// <summary>
    /// 完了にしていたフラグをfalseに戻す
    /// （Facebook連携アカウントの切り替えでサーバーの更新が始まった時に再度通信を行う）
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
