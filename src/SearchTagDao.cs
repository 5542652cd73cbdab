/*
 * Fetches search tag data once and caches it in static fields: the recommended tags in a
 * SearchTagDto, a deduplicated list of recommended gstory ids, and a map from title id to that
 * title's tag list. Using sends the request only while isDone is false, and Reset clears that flag
 * so the next Using fetches again. GetTitleTagList looks up tags in whatever map is passed to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;
using System.Linq;

/// <summary>
/// 検索のおすすめタグ、タイトルとタグのデータアクセス
/// </summary>
public class SearchTagDao
{
    private static bool isDone; // 初めてのアクセスはWWWで取得するけど、２回目以降はWWWしないようにする

    private static SearchTagDto m_Dto;      // おすすめタグリスト
    private static IList<int> recommendGstoryIdList;    // おすすめ物語Idリスト
    private static IDictionary<string, object> titleAndTagList; // title_id:[tag, tag, tag...]

    /// 
    /// getter setter
    /// 

    public static SearchTagDto _Dto
    {
        get { return m_Dto; }
    }

    public static IList<int> RecommendGstoryIdList
    {
        get { return recommendGstoryIdList; }
    }

    public static IDictionary<string, object> TitleAndTagList
    {
        get
        {
            // Creates empty containers on demand, so callers get a non-null dictionary even before
            // a fetch.
            init();
            return titleAndTagList;
        }
    }

    private static void init()
    {
        if (!isDone) Debug.LogError("SearchResultDaoへのアクセスはUsing後!!");
        if (m_Dto == null)
            m_Dto = new SearchTagDto();
        if (titleAndTagList == null)
            titleAndTagList = new Dictionary<string, object>();
    }

    /// WWW系
    /// 

    public static IEnumerator Using()
    {
        if (isDone) yield break;
        init();

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_search_tags_api.php",
            null,
            response =>
            {
                responseData = response;
            },
            true,
            null);
        while (process.MoveNext())
            yield return null;
        // An empty response returns without setting isDone, so the next Using call retries the
        // request.
        if (string.IsNullOrEmpty(responseData)) yield break;
        Dictionary<string, object> Dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        m_Dto.m_Response.ToObj(Dic);

        // 固有データ
        recommendGstoryIdList = new List<int>();
        // Ids are converted with Convert.ToInt32 and each is kept once, in arrival order; for
        // example, [3, 5, 3] gives [3, 5]. Any exception in this block is logged and swallowed,
        // and isDone is still set afterwards, so partial data stays cached.
        try
        {
            foreach (var row in Dic)
            {
                if (row.Key == "recommend_gstory_list")
                {
                    if (row.Value != null)
                    {
                        var recommendGstoryList = row.Value as IList;
                        recommendGstoryIdList = new List<int>(recommendGstoryList.Count);
                        if (recommendGstoryList != null)
                        {
                            foreach (var recommendGstoryId in recommendGstoryList)
                            {
                                var recomendGstoryId = Convert.ToInt32(recommendGstoryId);
                                if (!recommendGstoryIdList.Contains(recomendGstoryId))
                                    recommendGstoryIdList.Add(recomendGstoryId);
                            }
                        }
                    }
                }
            }
            if (Dic.ContainsKey("title_and_tag_list"))
            {
                if (Dic["title_and_tag_list"] != null)
                {
                    var list = Dic["title_and_tag_list"] as IDictionary<string, object>;
                    // Copied into a new dictionary so the cache does not share the deserialized
                    // object. Each value stays as the parser produced it.
                    titleAndTagList = new Dictionary<string, object>(list);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }

        isDone = true;
    }

    public static void Reset()
    {
        isDone = false;
    }

    /// <summary>
    /// Idに合わせたタグを返す
    /// </summary>
    public static IList GetTitleTagList(int titleId, IDictionary<string, object> titleTagList)
    {
        // Scans every entry and converts each string key to an int, so a non-numeric key throws
        // FormatException. Returns the first match's value as IList, or null when the map is null,
        // no key matches, or the value is not a list.
        if (titleTagList != null)
        {
            foreach (var tagList in titleTagList)
            {
                if (Convert.ToInt32(tagList.Key) == titleId)
                {
                    return tagList.Value as IList;
                }
            }
        }

        return null;
    }
}
