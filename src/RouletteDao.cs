/*
 * Loads the roulette setup in one coroutine request: the roulette id, reward flag, wheel type,
 * fever flag, help link and item list, all kept in static fields read through getters. Each call
 * to Using sends the request again, because it clears isDone first. Reading ItemList before a load
 * has completed logs an error but still returns a list. If reading the response throws, the
 * coroutine moves to the error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ガチャスイカルーレット 一括取得
/// </summary>
public class RouletteDao
{


  /// <summary>
  /// Cleared at the start of each Using, and set only after the whole response has been read
  /// without an exception.
  /// </summary>
  private static bool isDone = false; // 外部であつからな

  /// <summary>
  /// The list starts out empty, so ItemList returns an empty list before any load.
  /// </summary>
  private static IList<RouletteDto> itemList = new List<RouletteDto>();
  public static IList<RouletteDto> ItemList { get { init(); return itemList; } }

    //ルーレットid.
    private static int rouletteId = 0;
    public static int RouletteId { get { return rouletteId; } }

    //リワード獲得可能かどうか
    private static int rewardEnableFlag = 0;
    public static int RewardEnableFlag { get { return rewardEnableFlag; } }

    //ホイール形状のタイプ
    private static int rouletteWheelType = 0;
    public static int RouletteWheelType { get { return rouletteWheelType; } }

    //ルーレット演出の切替フラグ
    private static int feverFlag = 0;
    public static int FeverFlag { get { return feverFlag; } }

    //ヘルプURL
    private static string helpUrl = "";
    public static string HelpUrl { get { return helpUrl; } }


    /// <summary>
    /// 初期化機能(コンストラクタ)
    /// </summary>
    private static void init()
  {
    // This only logs; the list is still returned.
    if (!isDone)
    {
      Debug.LogError("MasterDaoへのアクセスはUsing後!!");
    }

    // 空リストつくっとこ
    if (itemList == null)
    {
      itemList = new List<RouletteDto>();
    }
  }

  public static IEnumerator Using()
  {
    isDone = false;
    if (isDone) { yield break; }

    string responseData = "";

    var path = "/api/get_roulette_api.php";
    // The request is sent with no parameters.
    yield return CommonWebRequest.Api(path, null, (string response) => { responseData = response; });
    // An empty response exits before isDone is set and without the error scene. The scalar fields
    // and the list keep their values from the previous load.
    if (string.IsNullOrEmpty(responseData)) { yield break; }

    var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;

    try
    {   //!!JSONの構造が変わる場合忘れずに!!
        // Keys are matched one by one while walking the dictionary, so unknown keys are ignored
        // and an absent key keeps the value from the previous load. A null rootJSON makes the
        // foreach throw, and the catch below then leads to the error scene.
        foreach(var pair in rootJSON)
        {
            if (pair.Key == "m_roulette_id" && pair.Value != null)
            {
                rouletteId = Convert.ToInt32(pair.Value);
            }
            if (pair.Key == "reward_enable_flag" && pair.Value != null)
            {
                rewardEnableFlag = Convert.ToInt32(pair.Value);
            }
            if (pair.Key == "roulette_wheel_type" && pair.Value != null)
            {
                rouletteWheelType = Convert.ToInt32(pair.Value);
            }
            if (pair.Key == "fever_flag" && pair.Value != null)
            {
                feverFlag = Convert.ToInt32(pair.Value);
            }
            if (pair.Key == "help_url" && pair.Value != null)
            {
                helpUrl = Convert.ToString(pair.Value);
            }
            // Unlike the scalar keys, a null item_list is handled here by resetting the list to
            // empty.
            if (pair.Key == "item_list")
            {
                if (pair.Value != null)
                {
                    var itemListJSON = pair.Value as System.Collections.IList;
                    itemList = new List<RouletteDto>(itemListJSON.Count);

                    foreach (var itemDataJSON in itemListJSON)
                    {
                        // An element that is not a dictionary becomes null, which RouletteDto
                        // accepts by leaving its fields at their defaults.
                        itemList.Add(new RouletteDto(itemDataJSON as IDictionary<string, System.Object>));
                    }
                }
                else
                {
                    itemList = new List<RouletteDto>();
                }
            }
        }

        isDone = true;
    }

    catch(Exception e)
    {
        Debug.LogError("何かしらエラーしてます。");
        Debug.LogError(e.StackTrace);
    }


    // This is reached only after an exception: the error scene is loaded and the coroutine waits
    // one second before ending.
    if (!isDone)
    {
      yield return CommonSceneManager.ErrorScene();
      yield return new WaitForSeconds(1.0f);
    }

  }

  /// <summary>
  /// After Reset, reading ItemList logs an error until the next load completes.
  /// </summary>
  public static void Reset()
  {
    isDone = false;
  }
}
