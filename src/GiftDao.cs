/*
 * Fetches the gift box as a coroutine and stores the gift list and acquisition counts in static
 * fields that are read through getters. Using walks every top-level pair of the JSON response and
 * picks out the four keys it knows. It builds one GiftDto per entry of gift_box_list. isDone is
 * cleared at the start, so every call sends a new request without a separate reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class GiftDao
{
    /// <summary>
    /// ギフトボックス遷移済みかどうかのフラグ
    /// </summary>
    private static bool isDone;

    /// <summary>
    /// GiftBoxPopUpで表示するリスト
    /// </summary>
    private static IList<GiftDto> giftBoxPopupList;

    /// <summary>
    /// ギフト獲得状況
    /// </summary>
    private static int giftsAcquiredStatus;

    /// <summary>
    /// ポイント獲得数
    /// </summary>
    private static int acquiredPointsCount;

    /// <summary>
    /// ハート獲得数
    /// </summary>
    private static int acquiredHeartsCount;

    /// <summary>
    /// GiftBoxPopUpで表示するリスト
    /// </summary>
    public static IList<GiftDto> GiftBoxPopupList
    {
        get
        {
            init();
            return GiftDao.giftBoxPopupList;
        }
    }

    /// <summary>
    /// ギフト獲得状況
    /// </summary>
    public static int GiftsAcquiredStatus
    {
        get
        {
            return GiftDao.giftsAcquiredStatus;
        }
    }

    /// <summary>
    /// ポイント獲得数
    /// </summary>
    public static int AcquiredPointsCount
    {
        get
        {
            return GiftDao.acquiredPointsCount;
        }
    }

    /// <summary>
    /// ハート獲得数
    /// </summary>
    public static int AcquiredHeartsCount
    {
        get
        {
            return GiftDao.acquiredHeartsCount;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // Logs when read before Using has finished, but still returns a list.
        if (!isDone) { UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!"); }

        if (GiftDao.giftBoxPopupList == null)
        {
            GiftDao.giftBoxPopupList = new List<GiftDto>();
        }
    }

    /// <summary>
    /// 同期通信コルーチン
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<String, Object> sendDic)
    {
        // Cleared on entry, so each call sends a new request and readers see the early-access log
        // until this one completes.
        isDone = false;

        if (isDone) { yield break; }
        String responseData = "";

        IEnumerator process = CommonWebRequest.Api("/api/stock_receive_api.php", sendDic, (String response) => {
            responseData = response;
        });

        while (process.MoveNext()) { yield return null; }

        // An empty response returns before isDone is set, leaving it false and the earlier list
        // and counts in place.
        if (String.IsNullOrEmpty(responseData)) { yield break; }

        IDictionary<String, Object> dic = MiniJson.Deserialize(responseData) as Dictionary<String, Object>;

        try
        {
            // Walks the pairs instead of looking keys up, so absent keys leave earlier values and
            // unknown keys are ignored.
            foreach (KeyValuePair<String, Object> pair in dic)
            {
                if (pair.Key == "gift_box_list")
                {
                    if (pair.Value != null)
                    {
                        IList list = pair.Value as IList;
                        // Replaced rather than appended to, so the list holds only this response's
                        // gifts.
                        GiftDao.giftBoxPopupList = new List<GiftDto>(list.Count);

                        // GiftDto indexes its six keys directly, so an entry missing one throws
                        // KeyNotFoundException, which the catch below logs.
                        foreach (IDictionary<String, Object> gift in list)
                        {
                            GiftDao.giftBoxPopupList.Add(new GiftDto(gift));
                        }
                    }
                    else
                    {
                        GiftDao.giftBoxPopupList = new List<GiftDto>();    // イレギュラー時はnewしとく
                    }
                }

                if (pair.Key == "gifts_acquired_status")
                {
                    if (pair.Value != null)
                    {
                        GiftDao.giftsAcquiredStatus = Convert.ToInt32(pair.Value);
                    }
                }

                if (pair.Key == "acquired_points_count")
                {
                    if (pair.Value != null)
                    {
                        GiftDao.acquiredPointsCount = Convert.ToInt32(pair.Value);
                    }
                }

                if (pair.Key == "acquired_hearts_count")
                {
                    if (pair.Value != null)
                    {
                        GiftDao.acquiredHeartsCount = Convert.ToInt32(pair.Value);
                    }
                }
            }
            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            UnityEngine.Debug.LogError("ギフトボックスデータ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(e.StackTrace);
        }
        // Also reached after a logged KeyNotFoundException, so readers stop seeing the
        // early-access log even when the list is partial.
        isDone = true;
    }
}
