/*
 * Fetches ticket-usage history for caller-supplied parameters on every Using call. The list is
 * exposed through a static property that logs an error when read before a load has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolteDor;

public class UnlimitedTicketHistoryDao
{
    private static bool isDone = false;

    //レンズ使用履歴
    private static IList<UnlimitedTicketHistoryDto> unlimitedTicketHistoryList;
    public static IList<UnlimitedTicketHistoryDto> UnlimitedTicketHistoryList
    {
        get
        {
            init();
            return unlimitedTicketHistoryList;
        }
    }


    // 初期化
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (unlimitedTicketHistoryList == null)
        {
            unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>();
        }
    }

    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Cleared before the check below, so that check never exits and every call fetches again.
        isDone = false;

        if (isDone)
        {
            yield break;
        }

        // Emptied before the request, so readers see an empty list while the request runs or after
        // it fails.
        unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>();
        string responseData = "";
        yield return CommonWebRequest.Api(
                                         "/api/get_unlimited_ticket_history_api.php",
                                         sendDic,
                                         response => responseData = response,
                                         true
                                        );

        // On an empty reply isDone stays false, and the property keeps logging errors.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var DicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if (DicData != null && DicData.ContainsKey("u_unlimited_ticket_history") && DicData["u_unlimited_ticket_history"] != null)
        {
            var History = DicData["u_unlimited_ticket_history"] as IList;
            unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>(History.Count);
            // Every element of u_unlimited_ticket_history must be a JSON object, or the cast in
            // foreach throws.
            foreach (IDictionary<string, object> infoData in History)
            {
                unlimitedTicketHistoryList.Add(new UnlimitedTicketHistoryDto(infoData));
            }
        }

        // Set even when the history key is absent; the list is then empty.
        isDone = true;
    }
}
