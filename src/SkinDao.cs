/*
 * Loads the skin list from /api/get_skin_api.php into a static list of SkinDto, built from each
 * entry of the object under the skin key. Using must run to its end before SkinList is read; init
 * logs an error when it has not, yet still returns a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SolteDor;
/// <summary>
/// スキン情報取得用
/// </summary>
public class SkinDao
{

    // 取得準備完了＝true
    private static bool isDone;

    // 各サブカテゴリーの一覧
    private static IList<SkinDto> skinList;

    public static IList<SkinDto> SkinList
    {
        get
        {
            init();
            return skinList;
        }
    }

    private static void init()
    {
        // Only logs; the caller still gets the current list, which is empty before the first
        // successful load.
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (skinList == null)
        {
            skinList = new List<SkinDto>();
        }
    }

    public static IEnumerator Using()
    {
        isDone = false;
        if (isDone)
        {
            yield break;
        }

        // 各変数を初期化
        skinList = new List<SkinDto>();

        string responseData = "";

        // API叩いて情報取得
        IEnumerator process = CommonWebRequest.Api("/api/get_skin_api.php", null,
            (response) =>
            {
                responseData = response;
            }
        );

        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response exits with isDone false and skinList empty, and no error scene is
        // shown.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> json = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            // If the response is not a JSON object, json is null and enumerating it throws
            // NullReferenceException, which the catch turns into the error scene.
            foreach (KeyValuePair<string, object> obj in json)
            {
                //キーが skin なら スキン一覧
                if (obj.Key == "skin")
                {
                    if (obj.Value != null)
                    {
                        //値の構造が dictionary型の Dictionary<string, object> なら　skin詳細情報
                        IDictionary<string, object> list = obj.Value as Dictionary<string, object>;
                        // A skin value that is not an object skips this block and leaves the empty
                        // list created at the start of Using.
                        if (list != null)
                        {
                            //dictionaryの要素数でlist型を初期化

                            skinList = new List<SkinDto>(list.Count);

                            //ひとつずつdictionary dataが中に入っているｷｰの値のところを取り出す。
                            foreach (KeyValuePair<string, object> kvp in list)
                            {
                                // A non-object entry gives null data, and the SkinDto constructor
                                // then throws when indexing it, which aborts the whole load.
                                var data = kvp.Value as IDictionary<string, object>;
                                //データをskinDto のリストに格納する。
                                skinList.Add(new SkinDto(data, kvp.Key));

                            }
                        }
                    }
                }
            }

            isDone = true;
        }
        catch (Exception ex)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(ex.StackTrace);
        }

        if (!isDone)
        {
            // エラー遷移
            IEnumerator process2 = CommonSceneManager.ErrorScene();
            while (process2.MoveNext())
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
