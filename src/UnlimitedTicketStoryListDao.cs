using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// 読み放題チケット対象ストーリー一覧Dao
/// </summary>
public class UnlimitedTicketStoryListDao
{
    /// <summary>対象ストーリーIDリスト</summary>
    private static IList<int> gstoryIdList = new List<int>();
    /// <summary>対象ストーリーを持つキャラIDリスト</summary>
    private static IList<int> charaIdList = new List<int>();

    public static IList<int> GstoryIdList
    {
        get { return gstoryIdList; }
    }

    public static IList<int> CharaIdList
    {
        get { return charaIdList; }
    }

    /// <summary>
    /// charaId 0 gives every story of the list; otherwise only that character's stories, in list
    /// order.
    /// </summary>
    public static IList<int> GetUnlimitedTicketStoryIdListByCharaId(int charaId)
    {
        if (charaId == 0)
        {
            return new List<int>(gstoryIdList);
        }
        List<int> list = new List<int>();
        foreach (int gstoryId in gstoryIdList)
        {
            MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gstoryId);
            if (dto != null && dto.CharaId == charaId)
            {
                list.Add(gstoryId);
            }
        }
        return list;
    }

    /// <summary>
    /// Api通信内容 (m_unlimited_ticket_id, m_title_id)
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_unlimited_ticket_story_list_api.php", sendDic, response => responseData = response);
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty response keeps the previous lists.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        gstoryIdList = ToIdList(dic, "gstory_list");
        charaIdList = ToIdList(dic, "chara_list");
    }

    /// <summary>
    /// The key holds a JSON array of ids; a missing key gives an empty list.
    /// </summary>
    private static IList<int> ToIdList(IDictionary<string, object> dic, string key)
    {
        List<int> list = new List<int>();
        if (dic.ContainsKey(key) && dic[key] != null)
        {
            foreach (object id in (IList)dic[key])
            {
                list.Add(Convert.ToInt32(id));
            }
        }
        return list;
    }
}
