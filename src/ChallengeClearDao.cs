/*
 * Keeps cleared-challenge entries in one static list; each new instance replaces the list from a
 * parsed array, and Reset empties it in place.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using SolteDor;
/// <summary>
/// チャレンジクリア取得クラス
/// </summary>
public class ChallengeClearDao {

    private static IList<ChallengeClearDto> dtoList = new List<ChallengeClearDto>();

    /// <summary>
    /// 取得した一覧リスト
    /// </summary>
    public static IList<ChallengeClearDto> DtoList {
        get { return dtoList; }
    }

    /// <summary>
    /// データ取得
    /// </summary>
    /// <param name="dataList">取得データのリスト</param>
    public ChallengeClearDao(IList dataList) {
        // Replaces the reference, so lists obtained earlier from DtoList keep their old contents.
        // Each element must be a string-keyed dictionary or the loop cast throws.
        dtoList = new List<ChallengeClearDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList) {
            dtoList.Add(new ChallengeClearDto(data));
        }
    }

    /// <summary>
    /// チャレンジクリアリストをリセットする
    /// </summary>
    public static void Reset() {
        // Clears the list object itself, so any reference taken from DtoList is emptied too.
        dtoList.Clear();
    }
}
