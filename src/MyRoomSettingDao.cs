using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// お部屋編集設定保存API
/// </summary>
public class MyRoomSettingDao
{
    private static bool isDone = false;

    //結果保管
    private static int settingResult = 0;
    /// <summary>
    /// Reading before any Using has finished only logs an error. It still returns the value, which
    /// is 0 until then.
    /// </summary>
    public static int SettingResult { get { init(); return settingResult; } }

    /// <summary>
    /// 初期化機能(コンストラクタ)
    /// </summary>
    private static void init()
    {
        if(!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    /// <summary>
    /// 外部service呼び出し
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public static IEnumerator Using(string url,Dictionary<string, System.Object> sendDic)
    {
        string responseData = "";

        var path = url;
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; });
        // An empty response ends here without setting isDone. The result is cleared to 0.
        if (string.IsNullOrEmpty(responseData)) { settingResult = 0; yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
        // The body must be a JSON object holding "setting_result". Nothing here catches a missing
        // key.
        settingResult = Convert.ToInt32(rootJSON["setting_result"]);

        // Nothing in this class ever clears isDone. After one success, later reads no longer log.
        isDone = true;
    }
}
