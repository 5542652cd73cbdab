/*
 * Holds one message entry for the memory collection, filled from a dictionary whose keys are all
 * optional; an absent key leaves its field at 0 or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メモリー強化図鑑で使用するメッセージデータ
/// </summary>
public class MemoryMessageDto 
{
    private int gstoryId;
    public int GstoryId { get { return gstoryId; } } //ストーリーメモリーID

    private string caption;
    public string Caption { get { return caption; } } //メモリータイトル

    private string startDate;
    public string StartDate { get { return startDate; } } //入手日

    private int unpalyedFlag;
    public int UnplayedFlag { get { return unpalyedFlag; } } //未再生表示

    private int sortNumber;
    public int SortNumber { get { return sortNumber; } } //ソート用番号

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public MemoryMessageDto(IDictionary<string, System.Object> data) 
    {
        // data must be non-null, because ContainsKey is called on it directly.
        gstoryId = (data.ContainsKey("m_gstory_id")) ? Convert.ToInt32(data["m_gstory_id"]) : gstoryId;
        // The caption field is filled from the memory_title key; there is no caption key.
        caption = (data.ContainsKey("memory_title")) ? (string)data["memory_title"] : caption;
        // start_date is kept as the text sent, without parsing it as a date.
        startDate = (data.ContainsKey("start_date")) ? (string)data["start_date"] : startDate;
        unpalyedFlag = (data.ContainsKey("unplayed_flag")) ? Convert.ToInt32(data["unplayed_flag"]) : unpalyedFlag;
        sortNumber = (data.ContainsKey("sort_number")) ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
}
