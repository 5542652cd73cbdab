/*
 * Loads the user's time-sale data and story coupon list once from the server and caches them in
 * static fields. Using must run as a coroutine before the properties are read. Reading earlier
 * makes init log an error, but it still hands back empty, non-null objects. Reset only clears the
 * loaded flag, so the next Using fetches again. SendParametersRequest posts the cached story id
 * back to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;
using System.Linq;

public class TimeSaleDao
{
    /// <summary>
    /// Set only after a reply has been parsed; while false, Using requests again and the properties
    /// log an error.
    /// </summary>
    private static bool isDone = false;

    private static TimeSaleDto timeSalaData;
    public static TimeSaleDto TimeSaleData
    {
        get
        {
            // init guarantees a non-null object even before loading, so callers see default field
            // values rather than null.
            init();
            return timeSalaData;
        }
    }

    private static IList<CouponSaleCheckDto> couponInfoList;
    public static IList<CouponSaleCheckDto> CouponInfoList
    {
        get
        {
            init();
            return couponInfoList;
        }
    }

    // 初期化
    public static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (timeSalaData == null)
        {
            timeSalaData = new TimeSaleDto();
        }

        if (couponInfoList == null)
        {
            couponInfoList = new List<CouponSaleCheckDto>();
        }
    }


    public static IEnumerator Using()
    {

        if (isDone)
        {
            // Already loaded: no request is made and the cached data stays as it is.
            yield break;
        }


        string responseData = "";
        yield return CommonWebRequest.Api(
                                         "/api/user_time_sale_api.php",
                                         null,
                                         response => responseData = response,
                                         true
                                        );

        // An empty reply leaves isDone false and keeps the previous cached data, so a later Using
        // retries.
        if (string.IsNullOrEmpty(responseData)) { yield break; }
        IDictionary<string, object> DicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // ローカル変数に格納
        var wkTimeSaleData = new TimeSaleDto();

        // The body reads the fixed keys rather than the current row, so every non-null top-level
        // value repeats the same parse. The result equals a single pass, except that
        // couponInfoList is rebuilt each time.
        foreach (KeyValuePair<string, object> row in DicData)
        {
            if (row.Value != null)
            {
                if (DicData.ContainsKey("time_sale_data") && DicData["time_sale_data"] != null)
                {
                    var timeSaleData = DicData["time_sale_data"] as Dictionary<string, object>;
                    if (timeSaleData != null)
                    {
                        wkTimeSaleData.Set(timeSaleData);
                    }
                }

                //クーポン回収META
                if (DicData.ContainsKey("story_coupon_list") && DicData["story_coupon_list"] != null)
                {
                    var StoryCouponData = DicData["story_coupon_list"] as Dictionary<string, object>;
                    if (StoryCouponData != null)
                    {
                        // Assigned straight to the static field rather than to a local, so the
                        // cached coupon list changes before isDone is set.
                        couponInfoList = new List<CouponSaleCheckDto>(StoryCouponData.Count);
                        foreach (KeyValuePair<string, object> infoData in StoryCouponData)
                        {
                            var storyCouponDataInner = infoData.Value as IDictionary<string, object>;
                            // Keys of the story_coupon_list object are ignored; each value becomes
                            // one coupon entry, in enumeration order.
                            couponInfoList.Add(new CouponSaleCheckDto(storyCouponDataInner));
                        }
                    }
                }

            }
        }

        //格納
        timeSalaData = wkTimeSaleData;
        // timeSalaData is replaced by a fresh object, so fields missing from this reply reset to
        // defaults instead of keeping old values.
        isDone = true;

    }

    //ポップアップ出現時に出現回数を増やす
    public static IEnumerator SendParametersRequest()
    {
        Dictionary<string, object> wkDic = new Dictionary<string, object>();
        // Read through the property, so without a prior Using this logs an error and sends the
        // default id 0.
        wkDic.Add("m_gstory_id", TimeSaleData.GstoryId);
        // A null callback means the server's reply is not read.
        yield return CommonWebRequest.Api(
                                         "/api/user_time_sale_popup_flag_change_api.php",
                                         wkDic,
                                         null,
                                         true
                                        );
    }


    public static void Reset()
    {
        // The cached data stays readable until the next Using replaces it.
        isDone = false;
    }
}
