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

        List<int> storyList = new List<int>();
        if (dic.ContainsKey("gstory_id_list") && dic["gstory_id_list"] != null)
        {
            foreach (object id in (IList)dic["gstory_id_list"])
            {
                storyList.Add(Convert.ToInt32(id));
            }
        }

        // The characters are those of the listed stories in master data, each once, in list order.
        List<int> charaList = new List<int>();
        foreach (int gstoryId in storyList)
        {
            MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gstoryId);
            if (dto != null && !charaList.Contains(dto.CharaId))
            {
                charaList.Add(dto.CharaId);
            }
        }

        gstoryIdList = storyList;
        charaIdList = charaList;
    }
}
