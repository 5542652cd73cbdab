/*
 * Loads the gacha top screen for one series from the gacha top API. It keeps the resulting
 * GachaEventTopDto, the gacha coupon list and three odds values in static fields. Using sets
 * isDone while the request runs and clears it afterwards, and GetMDto and GachaCouponList log an
 * error when read during that window. GachaEventItemListDao can also set the odds from outside
 * through setGachaOdds, so the values seen are those of whichever of the two loads wrote last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャTOP画面取得画面Dao
/// </summary>
public class GachaEventTopDao
{
    /// <summary>
    /// ガチャTOP画面情報Dto
    /// </summary>
    private static GachaEventTopDto mDto;
    /// <summary>
    /// 通信ステータス
    /// </summary>
    private static bool isDone;
    /// <summary>
    /// ガチャ選択画面から遷移してきたガチャIDを保存する
    /// </summary>
    private static int mGachaId = 0;
    /// <summary>
    /// ガチャ取得確率
    /// </summary>
    private static float oddsNormal;
    private static float oddsRare;
    private static float oddsSr;

    /// <summary>
    /// ガチャ取得確率:ノーマル
    /// </summary>
    public static float OddsNormal
    {
        get
        {
            return oddsNormal;
        }
    }

    /// <summary>
    /// ガチャ取得確率:レア
    /// </summary>
    public static float OddsRare
    {
        get
        {
            return oddsRare;
        }
    }

    /// <summary>
    /// ガチャ取得確率:SR
    /// </summary>
    public static float OddsSr
    {
        get
        {
            return oddsSr;
        }
    }

    /// <summary>
    /// GachaEventItemListDaoから受け取ったガチャ取得確率をセットする
    /// </summary>
    /// <param name="oddsList"></param>
    public static void setGachaOdds(IDictionary<string, float> oddsList)
    {
        // Each key is read by index, so the dictionary must hold odds_normal, odds_rare and
        // odds_sr. A missing key throws KeyNotFoundException partway through: if odds_rare is
        // absent, oddsNormal is updated while oddsRare and oddsSr keep their old values.
        oddsNormal = oddsList["odds_normal"];
        oddsRare = oddsList["odds_rare"];
        oddsSr = oddsList["odds_sr"];
    }

    /// <summary>
    /// ガチャDto取得機能
    /// </summary>
    public static GachaEventTopDto GetMDto
    {
        get
        {
            init();
            // mDto has no initial value and init does not create one, so this is null until a
            // Using call has parsed a JSON object.
            return mDto;
        }
    }

    /// <summary>
    /// ガチャチケットリスト(Dtoリスト)
    /// </summary>
    private static IList<GachaCouponDto> gachaCouponList;

    /// <summary>
    /// ガチャチケットリスト(Dtoリスト) Get
    /// </summary>
    public static IList<GachaCouponDto> GachaCouponList
    {
        get
        {
            init();
            return gachaCouponList;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        if (isDone)
        {
            Debug.LogError("DaoへのアクセスはUsing後!!");
        }
        if (gachaCouponList == null)
        {
            gachaCouponList = new List<GachaCouponDto>();
        }
    }

    /// <summary>
    /// ガチャ選択画面から遷移してきたガチャIDを取得するための導線
    /// </summary>
    public int GetMGachaId
    {
        get
        {
            // Returns the series id given to the most recent Using call.
            return mGachaId;
        }
    }

    /// <summary>
    /// 使用開始API
    /// </summary>
    /// <param name="mGachaSeriesId">ガチャシリーズID</param>
    /// <returns></returns>
    public static IEnumerator Using(int mGachaSeriesId)
    {
        //キャッシュフラグをfalse;
        isDone = false;
        isDone = true;

        var sendDic = new Dictionary<string, object>();
        sendDic.Add("m_gacha_series_id", mGachaSeriesId);

        // Stored before the request is sent, so it changes even when the request then yields no
        // data.
        mGachaId = mGachaSeriesId;

        string responseData = "";
        // APIリクエストを実行
        var process = CommonWebRequest.Api("/api/gacha_top_api.php", sendDic,
            (string response) =>
            {
                // コールバックで返却されたresponse(API実行結果)の代入
                responseData = response;
            },
            isCache: true
            );
        while (process.MoveNext())
        {
            yield return null;
        }

        // On an empty response, the previous Dto, coupons and odds all stay as they were.
        if (string.IsNullOrEmpty(responseData))
        {
            isDone = false;
            yield break;
        }

        var Json = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // APIのディクショナリ型で返却されたデータをDtoに格納
        if (Json != null)
        {
            // Odds are overwritten one by one, and only when present and non-null, so an absent
            // odds_sr keeps its last value.
            if (Json.ContainsKey("gacha_item_odds"))
            {
                var gachaItemOddsDictionary = Json["gacha_item_odds"] as Dictionary<string, object>;
                if (gachaItemOddsDictionary != null)
                {
                    if (gachaItemOddsDictionary.ContainsKey("odds_normal") && gachaItemOddsDictionary["odds_normal"] != null)
                    {
                        oddsNormal = System.Convert.ToSingle(gachaItemOddsDictionary["odds_normal"]);
                    }
                    if (gachaItemOddsDictionary.ContainsKey("odds_rare") && gachaItemOddsDictionary["odds_rare"] != null)
                    {
                        oddsRare = System.Convert.ToSingle(gachaItemOddsDictionary["odds_rare"]);
                    }
                    if (gachaItemOddsDictionary.ContainsKey("odds_sr") && gachaItemOddsDictionary["odds_sr"] != null)
                    {
                        oddsSr = System.Convert.ToSingle(gachaItemOddsDictionary["odds_sr"]);
                    }
                }
            }

            if (Json.ContainsKey("gacha_coupon_list"))
            {
                var dataList = Json["gacha_coupon_list"] as IList;
                if (dataList != null)
                {
                    // When gacha_coupon_list is present and is a list, it replaces the old
                    // coupons; otherwise the previous list is kept.
                    gachaCouponList = new List<GachaCouponDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        gachaCouponList.Add(new GachaCouponDto(data));
                    }
                }
            }
            // The whole response object goes to the Dto, whose constructor reads most keys without
            // checking for them. An exception there ends the coroutine before isDone is cleared.
            mDto = new GachaEventTopDto(Json);
        }
        //キャッシュフラグをfalse;
        isDone = false;
    }
}
