/*
 * Runs the search API request and keeps the outcome in one shared static SearchResultDto, so views
 * can read the latest send and response data. init must run before Using, because Using writes
 * into the DTO and queries the stocker before it calls init itself. Using stores the send data and
 * skips the request when there are no words or the stocker returns an entry for that send data.
 * Otherwise it logs a tap on first-page requests, clears the old lists, posts the query, parses
 * the reply into the DTO and then records it in the stocker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
using SearchTop;


public class SearchResultDao
{


    /// 検索データ（一致）ストッカー
    internal static SearchDataStocker _Stocker;

    // 1つのカテゴリあたりの表示上限数（デフォルト値）
    public const int _LIMIT_MAX_DEFAULT = 10;


    //------------------------------------------------------------------

    // Daoで保持するDto ※値の変更有無をViewがアクセスして判定できるように一旦外部クラスで保持
    private static SearchResultDto m_Dto;
    /// <summary>
    /// This is the DTO that ListBase.ToObj reads when it falls back to the sort and order values
    /// that were sent.
    /// </summary>
    public static SearchResultDto _Dto { get { return m_Dto; } }


    /// <summary>
    /// Sort menu entries in display order. Each one pairs a label with the sort and order values
    /// sent to the server.
    /// </summary>
    public static readonly List<SortOrderPair> _SortOrderPair = new List<SortOrderPair>
    {
        new SortOrderPair("★をつけた人が多い順 ▼", SearchResultDto.SortType.view_count, SearchResultDto.OrderType.desc),
        new SortOrderPair("最新順 ▼", SearchResultDto.SortType.release_date, SearchResultDto.OrderType.desc),
        new SortOrderPair("配信順 ▼", SearchResultDto.SortType.release_date, SearchResultDto.OrderType.asc),
    };

    public class SortOrderPair
    {
        public string title;
        public SearchResultDto.SortType sortType;
        public SearchResultDto.OrderType orderType;

        public SortOrderPair(string k_title, SearchResultDto.SortType k_sortType, SearchResultDto.OrderType k_orderType)
        {
            title = k_title;
            sortType = k_sortType;
            orderType = k_orderType;
        }
    }


    //--------------------------------------------------------------------

    /// <summary>
    /// 初期化
    /// </summary>
    public static void init(MonoBehaviour controller)
    {
        if (m_Dto == null)
            m_Dto = new SearchResultDto();
        if (_Stocker == null)
            _Stocker = new SearchDataStocker();

    }

    /// <summary>
    /// Empties the three result lists in place and keeps the same list objects. Does nothing before
    /// init.
    /// </summary>
    public static void Clear()
    {
        if (m_Dto == null) return;

        m_Dto.m_Response.title_list.list.Clear();
        m_Dto.m_Response.gstory_list.list.Clear();
        m_Dto.m_Response.chara_list.list.Clear();
    }

    //--------------------------------------------------------------------

    private static bool isDone = false;

    /// <summary>
    /// Webリクエストの実行
    /// </summary>
    public static IEnumerator Using(SearchResultDto.Send sendData, MonoBehaviour controller)
    {
        m_Dto.m_Send = sendData;
        if (m_Dto.m_Send.tags.Count == 0 && m_Dto.m_Send.free_words.Count == 0) yield break;

        if (_Stocker.Get(sendData) != null)
        {
            yield break;
        }

        Clear();
        isDone = true;
        if (!isDone) yield break;
        isDone = false;
        SearchResultDao.init(controller);

        Dictionary<string, object> sendDic = m_Dto.m_Send.ToDic();

        // A limit_min of 0 marks the first page, so only the first fetch of a query is logged and
        // follow-up pages are not.
        if (m_Dto.m_Send.limit_min == 0)
        {
            IEnumerator logProcess = LogCallDao.DoLogCallPostAPI(string.Format(Message.TapSearchWord, (int)m_Dto.m_Send.category, m_Dto.m_Send.org_search_words), LogCallDao.LOG_TYPE.TAPLOG, 1f);
            while (logProcess.MoveNext())
                yield return null;
        }

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_search_result_api.php",
            sendDic,
            response =>
            {
                responseData = response;
            },
            true,
            null);
        while (process.MoveNext())
            yield return null;
        // An empty response leaves the lists cleared and adds nothing to the stocker.
        if (string.IsNullOrEmpty(responseData)) yield break;
        Dictionary<string, object> Dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        m_Dto.m_Response.ToObj(Dic);
        _Stocker.AddCurrent();

        isDone = true;
    }

}
