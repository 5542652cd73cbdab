/*
 * Requests a roulette result in a coroutine and keeps the results in static fields read through
 * getters. These are the prize, the stop position, the points and hearts granted, the holdings
 * before play split into free and charged, and the last play date. Nothing is reset between calls,
 * so a section missing from a response leaves the values from the previous call. There is no done
 * flag, so callers read the getters after the coroutine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ルーレット スイカ獲得
/// </summary>
public class RouletterResultDao
{
    //名前
    private static string name = "";
    public static string Name { get { return name; } }

    //ボーナスランク
    private static int rank = 0;
    public static int Rank { get { return rank; } }

    //停止位置
    private static int stopPosition = 0;
    public static int StopPosition { get { return stopPosition; } }

    //付与ポイント数
    private static int point = 0;
    public static int Point { get { return point; } }

    //付与ハート数
    private static int heart = 0;
    public static int Heart { get { return heart; } }

    //使用する前段階で保有するポイント数
    private static int beforePoint = 0;
    public static int BeforePoint { get { return beforePoint; } }

    //使用する前段階で保有するポイント数(無料ポイントのみをカウント)
    private static int beforeFreePoint = 0;
    public static int BeforeFreePoint { get { return beforeFreePoint; } }

    //使用する前段階で保有するポイント数(通常ポイントのみをカウント)
    private static int beforechargePoint = 0;
    public static int BeforechargePoint { get { return beforechargePoint; } }

    //使用する前段階で保有するハート数
    private static int beforeHeart = 0;
    public static int BeforeHeart { get { return beforeHeart; } }

    //使用する前段階で保有するハート数(無料ハートのみをカウント)
    private static int beforeFreeHeart = 0;
    public static int BeforeFreeHeart { get { return beforeFreeHeart; } }

    //使用する前段階で保有するハート数(通常ハートのみをカウント)
    private static int beforeChargeHeart = 0;
    public static int BeforeChargeHeart { get { return beforeChargeHeart; } }

    //最終プレイ日
    private static string playDate = "";
    public static string PlayDate { get { return playDate; } }


    public static IEnumerator Using(Dictionary<string, System.Object> sendDic)
    {
        string responseData = "";

        var path = "/api/get_roulette_result_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; });
        // An empty response ends the coroutine with every field unchanged.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;



        try
        {   //!!JSONの構造が変わる場合忘れずに!!
            // A null rootJSON, as when the body is not a JSON object, skips all parsing.
            if (rootJSON != null)
            {
                if (rootJSON.ContainsKey("get_item_info"))
                {
                    if (rootJSON["get_item_info"] != null)
                    {
                        // get_item_info is read as a single object, not as a list.
                        var phListJSON = rootJSON["get_item_info"] as Dictionary<string, System.Object>;

                        // The loop runs once per key of that object, and every pass reads the same
                        // five keys, so the stored values match a single read; an empty object
                        // assigns nothing.
                        foreach (var phDataJSON in phListJSON)
                        {
                            // Each named key must exist. A missing one throws
                            // KeyNotFoundException, which is caught below; fields assigned before
                            // it keep their new values, and the rest keep the values from the
                            // previous call.
                            name = (string)phListJSON["name"];
                            rank = Convert.ToInt32(phListJSON["bonus_rank"]);
                            stopPosition = Convert.ToInt32(phListJSON["stop_position"]);
                            point = Convert.ToInt32(phListJSON["add_point"]);
                            heart = Convert.ToInt32(phListJSON["add_heart"]);
                        }
                    }
                }
                // This is reached only if get_item_info raised nothing, because one try block
                // covers all three sections.
                if (rootJSON.ContainsKey("before_status"))
                {
                    if (rootJSON["before_status"] != null)
                    {
                        var phListJSON = rootJSON["before_status"] as Dictionary<string, System.Object>;
                        // before_status must hold all six keys; if one is missing, parsing stops
                        // there and the later before-play fields keep their older values.
                        beforePoint = Convert.ToInt32(phListJSON["before_point"]);
                        beforeFreePoint = Convert.ToInt32(phListJSON["before_free_point"]);
                        beforechargePoint = Convert.ToInt32(phListJSON["before_charge_point"]);
                        beforeHeart = Convert.ToInt32(phListJSON["before_heart"]);
                        beforeFreeHeart = Convert.ToInt32(phListJSON["before_free_heart"]);
                        beforeChargeHeart = Convert.ToInt32(phListJSON["before_charge_heart"]);
                    }
                }
                if (rootJSON.ContainsKey("last_play_date"))
                {
                    if (rootJSON["last_play_date"] != null)
                    {
                        // The date is kept as text without being parsed.
                        playDate = Convert.ToString(rootJSON["last_play_date"]);
                    }

                }
            }
        }
        catch (Exception e)
        {
            // Every exception type is caught here, so a malformed response is only logged and the
            // coroutine ends normally without a scene change.
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }

    }
}
