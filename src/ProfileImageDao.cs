/*
 * Fetches the acquired and unacquired profile-image lists in one coroutine request and keeps them
 * in two static lists shared by all callers. After one completed fetch, Using returns at once
 * until Reset clears isDone. The getters create an empty list when none exists yet, so they never
 * return null. The two constants number the acquired and unacquired tabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
///  プロフィール画像変更-リスト
/// </summary>

public class ProfileImageDao : MonoBehaviour
{
    //タブタイプ
    public const int TAB_ACQUIRED = 1; //使用アイコン
    public const int TAB_UNACQUIRED = 2; //未取得アイコン

    /// <summary>
    /// The flag is static, so one guard covers all callers and all instances of this MonoBehaviour.
    /// </summary>
    private static bool isDone = false; // 外部であつからな

    private static IList<AcquiedListDto> acquiredList = null;
    /// <summary>
    /// initAcquired runs first, so the list returned is never null.
    /// </summary>
    public static IList<AcquiedListDto> AcquiredList { get { initAcquired(); if(acquiredList != null) { var d = acquiredList.Count; }  return acquiredList; } }

    private static IList<UnAcquiedListDto> unacquiredList = null;
    public static IList<UnAcquiedListDto> UnacquiredList { get { initUnacquired(); if (unacquiredList != null) { var d = unacquiredList.Count; }   return unacquiredList; } }


    /// <summary>
    /// 初期化機能(コンストラクタ)
    /// </summary>
    private static void initAcquired()
    {
        if (acquiredList == null)
        {
            acquiredList = new List<AcquiedListDto>();
        }
    }
    private static void initUnacquired()
    {
        if (unacquiredList == null)
        {
            unacquiredList = new List<UnAcquiedListDto>();
        }
    }

    /// <summary>
    /// sendDic and callback default to null and are passed straight to CommonWebRequest.Api
    /// together with true.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, System.Object> sendDic = null, System.Action callback = null)
    {
        if (isDone) { yield break; }

        // Both lists are replaced before the request, so an empty response or a missing key leaves
        // an empty list rather than the previous entries.
        acquiredList = new List<AcquiedListDto>();
        unacquiredList = new List<UnAcquiedListDto>();

        string responseData = "";

        var path = "/api/get_profile_image_list_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; }, true, callback);
        // An empty response exits without setting isDone, so a later call sends the request again.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
        if (rootJSON != null)
        {
            try {
                if (rootJSON.ContainsKey("acquired_list"))
                {
                    if (rootJSON["acquired_list"] != null)
                    {
                        var aListJSON = rootJSON["acquired_list"] as System.Collections.IList;
                        // The as-cast gives null when the value is not a JSON array, and the list
                        // then stays empty.
                        if(aListJSON != null)
                        {
                            acquiredList = new List<AcquiedListDto>(aListJSON.Count);

                            foreach (var aDataJSON in aListJSON)
                            {
                                // An element that is not a dictionary reaches the constructor as
                                // null, which leaves that entry's fields at their defaults.
                                acquiredList.Add(new AcquiedListDto(aDataJSON as IDictionary<string, System.Object>));
                            }
                        }
                    }
                }

                // This is handled independently of acquired_list, so either key may be absent.
                if (rootJSON.ContainsKey("unacquired_list"))
                {
                    if (rootJSON["unacquired_list"] != null)
                    {
                        var uListJSON = rootJSON["unacquired_list"] as System.Collections.IList;
                        if(uListJSON != null)
                        {
                            unacquiredList = new List<UnAcquiedListDto>(uListJSON.Count);

                            foreach (var uDataJSON in uListJSON)
                            {
                                unacquiredList.Add(new UnAcquiedListDto(uDataJSON as IDictionary<string, System.Object>));
                            }
                        }
                        
                    }
                }
            }
            catch (KeyNotFoundException e)
            {
                // A missing field inside an entry stops parsing at that point. The list being
                // built keeps the entries added so far, any list not yet reached stays empty, and
                // isDone is still set below.
                Debug.LogError("データ取得失敗（インターフェースが異なる）");
                Debug.LogError(e.StackTrace);
            }
        }

        // Set for any non-empty response, including one that did not parse to a dictionary.
        isDone = true;
    }

    /// <summary>
    /// Clears the guard so that the next Using fetches fresh lists.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
