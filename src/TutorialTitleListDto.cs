/*
 * Read-only view of one tutorial title row. The constructor needs all six keys and casts string
 * fields directly, so a missing key or non-string value throws, which TutorialTitleListDao.Using
 * catches and routes to its error path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

public class TutorialTitleListDto
{

    //タイトルID
    private int titleId;
    public int TitleId
    {
        get
        {
            return titleId;
        }
    }

    //タイトルキャプション
    private string caption;
    public string Caption
    {
        get
        {
            return caption;
        }
    }

    //優先順位
    private int sortNumber;
    public int SortNumber
    {
        get
        {
            return sortNumber;
        }
    }

    //タイトルの表示フラグ
    private int displayFlag;
    /// <summary>
    /// Only the value 1 counts as shown in TutorialTitleListDao.GetDisplayTitleCount.
    /// </summary>
    public int DisplayFlag
    {
        get
        {
            return displayFlag;
        }
    }

    //タイトル紹介サムネイル
    private string thumnailFileName;
    public string ThumbnailFileName
    {
        get
        {
            // Resolved through MasterDao.SetPathUrl with the title id on each read; the raw file
            // name is not exposed.
            return MasterDao.SetPathUrl(thumnailFileName, MasterDao.KEY.m_title, MasterDao.SUB_KEY.introduction_file_name, titleId);
        }
    }

    //タイトル紹介WEBViewファイル名
    private string webviewFileName;
    public string WebviewFileName
    {
        get
        {
            return webviewFileName;
        }
    }


    public TutorialTitleListDto(IDictionary<string, object> data)
    {
        titleId = Convert.ToInt32(data["m_title_id"]);
        caption = (string)data["caption"];
        sortNumber = Convert.ToInt32(data["sort_number"]);
        displayFlag = Convert.ToInt32(data["display_flag"]);
        thumnailFileName = (string)data["thumbnail_file_name"];
        webviewFileName = (string)data["webview_file_name"];
    }

}
