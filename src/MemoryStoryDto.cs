/*
 * Holds one story-memory entry for the memory collection, filled from a response dictionary in
 * which every key is optional. A missing key keeps its field at the default, so numbers become 0
 * and strings null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メモリー強化図鑑 ストーリーメモリーデータ
/// </summary>
public class MemoryStoryDto
{
    private int gstoryId;
    public int GstoryId { get { return gstoryId; } } // ストーリーメモリーID

    private int getItemId;
    public int GetItemId { get { return getItemId; } } //ストーリーメモリーのマスターID

    private string gachaSeriesTitle;
    public string GachaSeriesTitle { get { return gachaSeriesTitle; } } //ガシャのタイトル

    private string details;
    public string Details { get { return details; } } //詳細情報

    private int newFlag;
    public int NewFlag { get { return newFlag; } } // New記号の表示（0:非表示　1：表示）

    private int releaseFlag;
    public int ReleaseFlag { get { return releaseFlag; } } //解禁

    private int sortNumber;
    public int SortNumber { get { return sortNumber; } } //ソート用番号

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public MemoryStoryDto(IDictionary<string, System.Object> data)
    {
        // data must be non-null. A JSON number parsed as long, for example 12, becomes 12 through
        // Convert.ToInt32, and a null value under a present key becomes 0.
        gstoryId = data.ContainsKey("m_gstory_id") ? Convert.ToInt32(data["m_gstory_id"]) : gstoryId;
        getItemId = data.ContainsKey("m_get_item_id") ? Convert.ToInt32(data["m_get_item_id"]) : getItemId;
        // A present key with a non-string value throws InvalidCastException from the cast; a null
        // value stores null.
        gachaSeriesTitle = data.ContainsKey("gacha_series_title") ? (string)data["gacha_series_title"] : gachaSeriesTitle;
        details = data.ContainsKey("details") ? (string)data["details"] : details;
        newFlag = data.ContainsKey("new_flag") ? Convert.ToInt32(data["new_flag"]) : newFlag;
        releaseFlag = data.ContainsKey("release_flag") ? Convert.ToInt32(data["release_flag"]) : releaseFlag;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
}
