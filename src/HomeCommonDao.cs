/*
 * Fetches shared home-screen data from a web API and passes each section of the reply to its own
 * loader. Using is a coroutine: it builds request parameters from the user type fields and any
 * saved recommendation list, steps the request, parses the JSON reply, and hands the home, new,
 * free and feature sections onward, also storing the check datetime. A static flag makes later
 * calls return at once until ReConnect clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class HomeCommonDao
{
    /// <summary>
    /// Set after any non-empty reply is handled, even if parsing yields no dictionary or a key
    /// error is caught; an empty reply leaves it false, so the next call sends the request again.
    /// </summary>
    private static bool isDone = false;

    public static IEnumerator Using()
    {
        if (isDone)
        {
            yield break;
        }
        
        IDictionary<string, object> parseData = new Dictionary<string, object>();
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("user_install_type", UserDao.UserInstallType);
        param.Add("player_type", UserDao.PlayerType);
        List<int> reccomendData = new List<int>();
        reccomendData = PrefsCustomData.Get("RECCOMEND_DATA");
        if ((reccomendData != null) && (reccomendData.Count > 0))
        {
            param.Add("reccomend_list", reccomendData);
        }

        string responseData = "";

        IEnumerator iteratorProcess = CommonWebRequest.Api("/api/home_common_api.php", param, (string response) => responseData = response, true, null);

        // Advances the request one step per frame on this coroutine's schedule; responseData is
        // filled only through the callback passed to Api.
        while (iteratorProcess.MoveNext())
        {
            yield return null;
        }

        if(string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        parseData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            if (parseData != null)
            {
                if (parseData.ContainsKey("home"))
                {
                    HomeDao.homeDataDao(parseData["home"] as IDictionary<string, object>);
                }

                if (parseData.ContainsKey("new"))
                {
                    NewTabDao.homeNewDataDao(parseData["new"] as IDictionary<string, object>);
                }

                if (parseData.ContainsKey("free"))
                {
                    HomeFreeLayoutDao.homeFreeDataDao(parseData["free"] as IDictionary<string, object>);
                }

                if (parseData.ContainsKey("feature"))
                {
                    FeatureTabDao.homeFeatureDataDao(parseData["feature"] as IDictionary<string, object>);
                }

                if (parseData.ContainsKey("check_home_datetime"))
                {
                    VCPermanentData.SetData("CHECK_HOME_DATETIME", (string)parseData["check_home_datetime"]);
                }
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException Ex)
        {
            Debug.LogError("ホーム画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(Ex.StackTrace);
        }

        isDone = true;
    }

    public static void ReConnect()
    {
        isDone = false;
    }
    
}
