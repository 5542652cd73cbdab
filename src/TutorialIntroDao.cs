/*
 * Fetches the tutorial image list with caller-supplied parameters on every Using call. The list is
 * exposed through a static property that logs an error when read before a load has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolteDor;

public class TutorialIntroDao
{
    private static bool isDone = false;

    // チュートリアルのイメージ一覧リスト
    private static IList<TutorialInfoListDto> tutorialInfoList;
    public static IList<TutorialInfoListDto> TutorialInfoList
    {
        get
        {
            init();
            return tutorialInfoList;
        }
    }


    // 初期化
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
        if (tutorialInfoList == null)
        {
            tutorialInfoList = new List<TutorialInfoListDto>();
        }
    }

    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Cleared before the check below, so that check never exits and each call fetches again.
        isDone = false;

        if (isDone)
        {
            yield break;
        }

        // Emptied before the request, so readers get an empty list while the request runs or after
        // it fails.
        tutorialInfoList = new List<TutorialInfoListDto>();
        string responseData = "";
        yield return CommonWebRequest.Api(
                                         "/api/get_tutorial_introduction_api.php",
                                         sendDic,
                                         response => responseData = response,
                                         true
                                        );

        // On an empty reply isDone stays false, and the list stays empty.
        if (string.IsNullOrEmpty(responseData)) { yield break; }
        IDictionary<string, object> DicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if (DicData != null && DicData.ContainsKey("tutorial_info_list") && DicData["tutorial_info_list"] != null)
        {
            IList tutorial_info_list = DicData["tutorial_info_list"] as IList;
            tutorialInfoList = new List<TutorialInfoListDto>(tutorial_info_list.Count);
            // Every element must be a JSON object, or the cast in foreach throws.
            foreach (IDictionary<string, object> infoData in tutorial_info_list)
            {
                tutorialInfoList.Add(new TutorialInfoListDto(infoData));
            }
        }

        // Set even when tutorial_info_list is absent; the list is then empty.
        isDone = true;


    }
}
