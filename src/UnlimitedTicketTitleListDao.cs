/*
 * Fetches the ids of the titles an unlimited ticket covers and keeps them in one static list
 * shared by all callers. Using steps through the API call one frame at a time, then swaps in a new
 * list. Before any call succeeds, TitleIdList is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// 読み放題チケット対象作品一覧Dao
/// </summary>
public class UnlimitedTicketTitleListDao
{
    /// <summary>対象作品IDリスト</summary>
    private static IList<int> titleIdList = new List<int>();

    public static IList<int> TitleIdList
    {
        get { return titleIdList; }
    }

    /// <summary>
    /// Api通信内容 (m_unlimited_ticket_id)
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_unlimited_ticket_title_list_api.php", sendDic, response => responseData = response);
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty response keeps the previous list.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        List<int> list = new List<int>();
        // A title_list that is absent or null leaves the new list empty, and that empty list still
        // replaces the old one.
        if (dic.ContainsKey("title_list") && dic["title_list"] != null)
        {
            foreach (object id in (IList)dic["title_list"])
            {
                list.Add(Convert.ToInt32(id));
            }
        }
        titleIdList = list;
    }
}
