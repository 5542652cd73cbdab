/*
 * Loads the list of active gachas from the gacha list API into a static list shared by all
 * callers. Using is a coroutine that sets isDone for the length of the request and clears it at
 * the end. A second Using started in the meantime returns at once, and getMDtoList logs an error
 * if it is read during that window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャイベント画面一覧取得画面Dao
/// </summary>
public class GachaEventListDao
{

    /// <summary>
    /// ガチャ情報のDtoリスト
    /// </summary>
    private static IList<GachaEventListDto> mDtoList = new List<GachaEventListDto>();
    /// <summary>
    /// メソッドの実行状態
    /// 実行中ならtrue
    /// </summary>
    private static bool isDone = false;

    /// <summary>
    /// ガチャ情報のDtoリストを取得
    /// </summary>
    public static IList<GachaEventListDto> getMDtoList
    {
        get
        {
            init();
            return mDtoList;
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
        // mDtoList is only ever replaced by Using and never cleared, so a read returns the result
        // of the last successful load, or an empty list before any.
        if (mDtoList == null)
        {
            mDtoList = new List<GachaEventListDto>();
        }
    }

    /// <summary>
    /// 使用開始API
    /// </summary>
    /// <param name="sendDic">API引数情報</param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        if (isDone)
        {
            yield break;
        }
        isDone = true;

        string responseData = "";
        // APIリクエストを実行
        var process = CommonWebRequest.Api("/api/gacha_list_api.php", sendDic,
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

        if (string.IsNullOrEmpty(responseData))
        {
            // Clears the in-progress flag on an empty response so that the next Using call is not
            // skipped.
            isDone = false;
            yield break;
        }

        var Json = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // APIのディクショナリ型で返却されたデータをDtoに格納
        if (Json != null && Json.ContainsKey("active_gacha_list") && Json["active_gacha_list"] != null)
        {
            var dataList = Json["active_gacha_list"] as IList;
            if (dataList != null)
            {
                // The old list is replaced, not appended to; if active_gacha_list is absent or is
                // not a list, the earlier result is kept.
                mDtoList = new List<GachaEventListDto>(dataList.Count);
                foreach (IDictionary<string, object> data in dataList)
                {
                    mDtoList.Add(new GachaEventListDto(data));
                }
            }
        }
        //実行フラグをfalseにもどす
        isDone = false;
    }
}
