using System.Collections;
using System.Collections.Generic;
using SolteDor;
using ResponseTypes;

/// <summary>
/// 作品ごとのアルバム一覧Dao
/// </summary>
public class AlbumDao
{
    /// <summary>情報取得完了フラグ</summary>
    private static bool isDone = false;
    /// <summary>メインストーリーのアルバム（キャラごと）</summary>
    private static List<AlbumListDto> mainAlbumList = new List<AlbumListDto>();
    /// <summary>特別篇のアルバム（キャラごと）</summary>
    private static List<AlbumListDto> subAlbumList = new List<AlbumListDto>();

    public static List<AlbumListDto> GetMainAlbumList()
    {
        return mainAlbumList;
    }

    public static List<AlbumListDto> GetSubAlbumList()
    {
        return subAlbumList;
    }

    /// <summary>
    /// Api通信内容 (title_id)
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // After one successful load, later calls return at once until Reset clears the flag.
        if (isDone)
        {
            yield break;
        }

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_album_list_by_title_api.php", sendDic, response => responseData = response);
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty response leaves isDone false and keeps the previous lists.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        mainAlbumList = ToAlbumList(dic, "main_album_list");
        subAlbumList = ToAlbumList(dic, "sub_album_list");

        isDone = true;
    }

    /// <summary>
    /// The key holds a JSON array of groups, each a JSON array of albums. A missing key gives an
    /// empty list.
    /// </summary>
    private static List<AlbumListDto> ToAlbumList(IDictionary<string, object> dic, string key)
    {
        List<AlbumListDto> list = new List<AlbumListDto>();
        if (dic.ContainsKey(key) && dic[key] != null)
        {
            foreach (IList group in (IList)dic[key])
            {
                list.Add(new AlbumListDto(group));
            }
        }
        return list;
    }

    public static void Reset()
    {
        isDone = false;
    }
}
