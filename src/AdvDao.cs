/*
 * Fetches the My Page ad banner and keeps its image URL and link URL in static fields for other
 * code to read. Each key is copied only when it is present and not null, so a missing key keeps
 * the older value.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// マイページ広告バナー情報Dao
/// </summary>
public class AdvDao
{
    /// <summary>広告画像URL</summary>
    public static string IMG_URL = "";
    /// <summary>広告遷移先URL</summary>
    public static string LEAD_URL = "";

    /// <summary>
    /// Api通信内容
    /// </summary>
    public static IEnumerator Using()
    {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_advertisement_api.php", null, response => responseData = response);
        while (process.MoveNext())
        {
            // Stepping the request by MoveNext, one frame per step, keeps this coroutine waiting
            // until the request finishes.
            yield return null;
        }
        // An empty response keeps the previous URLs.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        if (dic.ContainsKey("lead_img_path") && dic["lead_img_path"] != null)
        {
            IMG_URL = (string)dic["lead_img_path"];
        }
        if (dic.ContainsKey("lead_url") && dic["lead_url"] != null)
        {
            LEAD_URL = (string)dic["lead_url"];
        }
    }
}
