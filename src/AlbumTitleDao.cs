/*
 * Fetches the IDs of titles that own albums and passes them to AlbumTitleDto, at most once until
 * Reset is called. Using runs the request one step per frame, strips the brackets from the reply
 * and splits it on commas into integers. It builds the DTO from the shared static list. Only a
 * reply that parses fully sets isDone, so an empty reply leaves the flag false and the next Using
 * call retries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// アルバムタイトル一覧Dao
/// </summary>
public class AlbumTitleDao : MonoBehaviour
{
    //マスタデータ随時変更に備えてstatic
    /// <summary>情報取得完了フラグ</summary>
    private static bool isDone = false;
    /// <summary>随時変更の可能性があるのカテゴリID管理用Dto変換前作品ID一覧</summary>
    private static List<int> titleList;
    /// <summary>添付DTO</summary>
    private static AlbumTitleDto albumTitleDto;
    //--------------------------------
    // 【プロパティ】
    //--------------------------------
    public static AlbumTitleDto AlbumtitleDto { get { return albumTitleDto; } }

    /// <summary>
    /// Api通信内容
    /// </summary>
    /// <returns></returns>
    public static IEnumerator Using()
    {

        if (isDone)
        {
            //1回のみアクセスで終了してほしいので条件追加
            yield break;
        }
        if (titleList == null)
        {
            titleList = new List<int>();
        }
        // AlbumTitleDto was given this same list object on an earlier run, so clearing it here
        // also empties AlbumTitleDto.TitleIdList until the new parse refills it.
        titleList.Clear();

        //データ受信用文字列初期化
        string responseData = "";
        //通信関数設定(会員ステータス:true,login:false)
        IEnumerator process = CommonWebRequest.Api("/api/get_title_id_list_owns_album_api.php", null, response => responseData = response, true);
        while (process.MoveNext())
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // とりあえず角カッコを除く
        string result = responseData;
        // Example: "[3, 12,7]" becomes "3, 12,7", which yields 3, 12 and 7, since int.Parse
        // accepts surrounding spaces. "[]" leaves one empty piece, which is skipped, so the list
        // ends up empty.
        foreach (char s in new char[] { '[', ']' })
        {
            result = result.Replace(s.ToString(), "");
        }
        // カンマで区切った配列を返す
        foreach (string s in result.Split(','))
        {
            if (string.IsNullOrEmpty(s.Trim()))
            {
                continue;
            }
            titleList.Add(int.Parse(s));
        }

        albumTitleDto = new AlbumTitleDto(titleList);
        isDone = true;
    }

    public static void Reset()
    {
        isDone = false;
    }
}
