/*
 * Calls a favorite add or remove API at the given URL and stores the favorite_flag that the server
 * returns in a static field, which is read through FavoriteFlag.
 */
using System.Collections;
using System.Collections.Generic;

public class FavoriteUpdateDao
{
    private static bool isDone = false;

    private static int favoriteFlag;
    public static int FavoriteFlag
    {
        get { return favoriteFlag; }
    }

    /// <summary>
    /// お気に入り登録/解除の処理
    /// </summary>
    /// <returns>APIの実行結果</returns>
    public static IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = "";
        // The response arrives through the fourth argument. An empty response leaves FavoriteFlag
        // at its previous value.
        yield return CommonWebRequest.AsynchronousAPI(url, sendDic, null, (string response) =>
        {
            responseData = response;
        });

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        var responseDic = dic as IDictionary<string, object>;
        // favorite_flag must be present in the response. A missing key throws, and nothing in this
        // method catches the exception.
        favoriteFlag = System.Convert.ToInt32(responseDic["favorite_flag"]);
    }
}
