/*
 * Sends tutorial progress (tutorial id, a shown flag as 1 or 0, and a title id) and stores the
 * display_flag from the server's reply in a static property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TutorialUpdateDao
{

    private static bool isDone = false;

    // チュートリアルのタイトル一覧リスト表示フラグ
    private static int displayFlag;
    public static int DisplayFlag { get { return displayFlag; } }

    public static IEnumerator Using(TutorialType tutorialId, bool isShow, int titleId = 0)
    {
        var DicData = new Dictionary<string, object>();
        // true is sent as 1 and false as 0.
        DicData.Add("display_flag", isShow ? 1 : 0);
        // When no title id is given, the default 0 is sent.
        DicData.Add("title_id", titleId);
        DicData.Add("tutorial_id", (int)tutorialId);

        string responseData = "";
        yield return CommonWebRequest.AsynchronousAPI(
                               "/api/tutorial_regist_api.php",
                               DicData,
                               null,
                               response => responseData = response
                              );
        // The reply must hold display_flag; a missing key throws KeyNotFoundException and
        // DisplayFlag keeps its earlier value.
        var respDicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        displayFlag = System.Convert.ToInt32(respDicData["display_flag"]);
    }

}
