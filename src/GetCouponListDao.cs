/*
 * Fetches the coupon list as a coroutine and keeps the result in static fields that are read
 * through getters. Using empties the list and runs the request. It builds one GetCouponListDto
 * from the value of each entry in the coupon_list object, passing the entry key along, and copies
 * m_exchange_get_item_id when present. isDone blocks repeat requests until Reset. Reading
 * GetCouponList before a completed Using logs an error but still returns a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using SolteDor;

/// <summary>
/// 所有リストと購入リストを取得する
/// </summary>
public class GetCouponListDao : MonoBehaviour
{
    /// <summary>
    /// 通信済みかどうかのフラグ
    /// </summary>
    private static bool isDone;

    /// <summary>
    /// クーポン情報
    /// </summary>
    private static IList<GetCouponListDto> getCouponList;

    private static int mExchangeGetItemId;

    /// <summary>
    /// クーポン情報
    /// </summary>
    public static IList<GetCouponListDto> GetCouponList
    {
        get
        {
            init();
            return GetCouponListDao.getCouponList;
        }
    }

    /// <summary>
    /// 交換するGET_ITEM_ID
    /// </summary>
    public static int MExchangeGetItemId
    {
        get
        {
            return GetCouponListDao.mExchangeGetItemId;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // Only logs; the getter still goes on to return the current, possibly empty, list.
        if (!isDone) { Debug.LogError("DaoへのアクセスはUsing後!!"); }


        if (GetCouponListDao.getCouponList == null)
        {
            GetCouponListDao.getCouponList = new List<GetCouponListDto>();
        }
    }

    /// <summary>
    /// 同期通信コルーチン
    /// </summary>
    public static IEnumerator Using(Dictionary<String, Object> sendDic)
    {
        if (isDone) { yield break; }

        // Emptied before the request, so an empty response leaves an empty list while
        // mExchangeGetItemId keeps its old value.
        getCouponList = new List<GetCouponListDto>();

        String responseData = "";

        IEnumerator process = CommonWebRequest.Api("/api/get_coupon_list_api.php", sendDic, (String response) =>
        {
            responseData = response;
        });

        while (process.MoveNext()) { yield return null; }

        if (String.IsNullOrEmpty(responseData)) { yield break; }


        IDictionary<String, Object> dic = MiniJson.Deserialize(responseData) as Dictionary<String, Object>;

        try
        {
            if (dic != null)
            {
                // クーポンリスト
                if (dic.ContainsKey("coupon_list") && dic["coupon_list"] != null)
                {
                    // coupon_list is an object keyed per entry rather than an array, so the list
                    // follows the dictionary's enumeration order.
                    IDictionary<String, Object> data = dic["coupon_list"] as Dictionary<String, Object>;

                    if (data != null)
                    {
                        getCouponList = new List<GetCouponListDto>(data.Count);

                        foreach (KeyValuePair<String, System.Object> pair in data)
                        {
                            // A value that is not an object becomes null here; the constructor
                            // indexes into it directly, so the resulting exception ends the loop
                            // and is logged below.
                            IDictionary<String, Object> data2 = pair.Value as IDictionary<String, Object>;
                            getCouponList.Add(new GetCouponListDto(data2, pair.Key));
                        }
                    }

                }
                // 交換するGET_ITEM_ID
                if (dic.ContainsKey("m_exchange_get_item_id") && dic["m_exchange_get_item_id"] != null)
                {
                    mExchangeGetItemId = Convert.ToInt32(dic["m_exchange_get_item_id"]);
                }

            }
            isDone = true;
        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }
        // Set even after an exception, so a failed parse still blocks further requests until
        // Reset, with the list holding only the entries added before the failure.
        isDone = true;
    }


    /// <summary>
    /// リセット機構
    /// </summary>
    public static void Reset()
    {
        GetCouponListDao.isDone = false;
    }
}
