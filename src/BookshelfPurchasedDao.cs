/*
 * Fetches pages of purchased stories and caches each page in StockDic under a key built from its
 * title ID, sort type and offset. Using first looks the request up in the cache; on a hit it
 * reuses the cached list without a network call. On a miss it sends the request, builds
 * BookshelfDto objects from the bookshelf_purchase array and stores the result.
 * GetPreviousStockData joins the cached pages from offset 0 up to a given offset. CleartStockData
 * empties the cache so later calls fetch again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// Dao 本棚購入
/// </summary>
public class BookshelfPurchasedDao
{

    #region ReadConst
    /// <summary>
    /// 本棚での懐かしいや、お得には設定されていない。
    /// </summary>
    public const int LIMIT_ROW_COUNT = 36;

    #endregion

    #region ReadField

    /// <summary>結果をメタる用の一時的なキャッシュ領域</summary>
    public static Dictionary<string, IList<BookshelfDto>> StockDic;

    #endregion

    #region PageField

    /// <summary>本棚購入データ一覧</summary>
    private static IList<BookshelfDto> purchaseStoryList;

    #endregion

    #region Property

    /// <summary>
    /// 本棚購入データ一覧
    /// </summary>
    public static IList<BookshelfDto> PurchaseStoryList
    {
        get
        {
            init();
            return purchaseStoryList;
        }
    }

    #endregion

    #region PublicMethod

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        if (purchaseStoryList == null)
        {
            purchaseStoryList = new List<BookshelfDto>();
        }

        if (StockDic == null)
        {
            StockDic = new Dictionary<string, IList<BookshelfDto>>();
        }
    }

    /// <summary>
    /// Api通信内容
    /// </summary>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Reset first, so a cache miss followed by an empty reply, or by a reply without
        // bookshelf_purchase, leaves an empty list and caches nothing.
        purchaseStoryList = new List<BookshelfDto>();

        // 複数呼び出しがあるが、dbを無駄に参照しないように、
        //毎回更新はしない。

        IList<BookshelfDto> response = new List<BookshelfDto>();
        response = GetStockData(sendDic);
        if (response != null)
        {
            // The cached list object itself is exposed, not a copy, so changes made through
            // PurchaseStoryList also change the cached page.
            purchaseStoryList = response;
            yield break;
        }


        //データ受信用文字列初期化
        var responseData = "";
        //通信関数設定(会員ステータス:true,login:false)
        IEnumerator process = CommonWebRequest.Api("/api/bookshelf_purchased_api.php", sendDic, result => responseData = result, true);
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var json = responseData;
        var row = MiniJson.Deserialize(json) as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> dd in row)
        {
            if (dd.Key == "bookshelf_purchase")
            {
                if (dd.Value != null)
                {
                    var json2 = dd.Value as IList;
                    purchaseStoryList = new List<BookshelfDto>(json2.Count);
                    foreach (IDictionary<string, object> data in json2)
                    {
                        purchaseStoryList.Add(new BookshelfDto(data));
                    }
                }
                else
                {
                    purchaseStoryList = new List<BookshelfDto>();
                }
                // A null bookshelf_purchase is cached as an empty page. Repeating the same request
                // then returns that empty page from the cache until CleartStockData runs.
                SetStockData(sendDic,purchaseStoryList);
            }
        }

    }
    /// <summary>
    /// 結果をリストへ格納
    /// </summary>
    /// <returns>リスト</returns>
    /// <param name="response">読み込んだデータがリストになっているオブジェクト</param>
    public static void SetStockData(Dictionary<string, object> dic,IList<BookshelfDto> response)
    {
        string key = ConvertKey(dic);

        if (StockDic == null)
        {
            StockDic = new Dictionary<string, IList<BookshelfDto>>();
        }
        // The first result stored for a key is kept, and a later result for the same key is
        // dropped. Storing fresh data for a key needs CleartStockData first.
        if (!StockDic.ContainsKey(key))
        {
            StockDic[key] = response;
        }
    }

    /// <summary>
    /// リストへ格納した情報から呼び出し
    /// </summary>
    /// <returns>リスト</returns>
    public static IList<BookshelfDto> GetStockData(Dictionary<string, object> dic)
    {
        string key = ConvertKey(dic);

        if (string.IsNullOrEmpty(key))
        {
            //キーがなければ空で帰る。
            return null;
        }

        if (StockDic != null && StockDic.ContainsKey(key))
        {

            // Returns null, which Using treats as a cache miss, when the stored value is not a
            // List<BookshelfDto>.
            if (StockDic[key] as List<BookshelfDto> != null)
            {
                return StockDic[key];
            }

        }

        return null;
    }

    //指定されたキーのデータを全て取得する。
    public static IList<BookshelfDto> GetPreviousStockData(int titleId, int currentSort,int offset)
    {
        //結果をいれるnewバッファー
        var retList = new List<BookshelfDto>();

        //ページ分けのためのoffsetに合わせて1ソートで結果取得
        var dic = new Dictionary<string, object>();

        // Example: offset 72 gives 72 / 36 + 1 = 3 pages, at offsets 0, 36 and 72. The loop stops
        // at the first page that is not cached or is empty, so a gap hides every later page.
        int loopCount = (offset / LIMIT_ROW_COUNT)+1;

        for(int i = 0; i < loopCount; i++)
        {
            IList<BookshelfDto> stockList = new List<BookshelfDto>();

            //取得
            int tempOffset = LIMIT_ROW_COUNT * i;

            // These keys must match the ones Using stored. ConvertKey uses ToString, so an int 36
            // here matches either an int 36 or a string "36" sent earlier.
            dic.Add("m_title_id", titleId);
            dic.Add("offset", tempOffset);
            dic.Add("sort_type", currentSort);

            stockList = GetStockData(dic);

            //もしnullでカウントが0以下だったらそこで終了。
            if (stockList == null || stockList.Count <= 0)
            {
                break;
            }

            //格納
            retList.AddRange(stockList);

            // Clearing is required because Add throws when the next iteration adds a key that
            // already exists.
            dic.Clear();
        }
        return retList;
    }

    /// <summary>
    /// 本棚の情報をフラッシュ
    /// </summary>
    public static void CleartStockData()
    {
        init();

        StockDic.Clear();
    }

    /// <summary>
    /// Dicから、コンテインされている指定項目を抽出して一つの文字列にする
    /// </summary>
    /// <returns>The key.</returns>
    /// <param name="dic">From dictionary.</param>
    private static string ConvertKey(Dictionary<string, object> dic)
    {
        // The parameters dictionary must not be null. Without all three fields the key is "",
        // which GetStockData treats as not cacheable. Example: m_title_id 12, sort_type 1 and
        // offset 36 give "12_1_36".
        if (!dic.ContainsKey("m_title_id") || !dic.ContainsKey("sort_type") || !dic.ContainsKey("offset"))
        {
            return "";
        }
        //無条件の全参照ならそういうキーでくる。
        var titleId = dic["m_title_id"].ToString();
        var sortType = dic["sort_type"].ToString();
        var offset = dic["offset"].ToString();

        var ret = string.Format("{0}_{1}_{2}", titleId, sortType, offset);

        return ret;
    }
    #endregion

}
