/*
 * Holds one home-layout feature group row. Numbers are converted with Convert.ToInt32, and the two
 * colours are parsed from HTML colour strings with Unity's ColorUtility. ImageFileName builds a
 * full address on each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MFeatureGroupDto
{

    private int homeLayoutId;
    private int groupId;
    private int lineNumber;
    private int featureType;
    private string displayLabel;
    private string imageFileName;
    private Color backgroundColor;
    private Color characterColor;
    private int sortNumber;
    private int popupId;

    public int HomeLayoutId
    {
        get { return homeLayoutId; }
    }

    public int GroupId
    {
        get { return groupId; }
    }

    public int LineNumber
    {
        get { return lineNumber; }
    }

    public int FeatureType
    {
        get { return featureType; }
    }

    public string DisplayLabel
    {
        get { return displayLabel; }
    }

    public string ImageFileName
    {
        get
        {
            string imageName = "";
            // An empty stored name gives an empty result instead of a bare domain. Any other
            // value, null included, is passed to MasterDao.SetCacheType and prefixed with
            // MasterDao.SRC_DOMAIN.
            if (imageFileName != "")
            {
                imageName = MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_home_feature_layout_group, MasterDao.SUB_KEY.image_file_name, imageFileName);
            }
            return imageName;
        }
    }

    public Color BackgroundColor
    {
        get { return backgroundColor; }
    }

    public Color CharacterColor
    {
        get { return characterColor; }
    }

    public int SortNumber
    {
        get { return sortNumber; }
    }

    public int PopupId
    {
        get { return popupId; }
    }

    public MFeatureGroupDto(IDictionary<string, object> data)
    {
        homeLayoutId = Convert.ToInt32(data["hlid"]);
        groupId = Convert.ToInt32(data["grid"]);
        lineNumber = Convert.ToInt32(data["line"]);
        featureType = Convert.ToInt32(data["type"]);
        displayLabel = (string)data["label"];
        imageFileName = (string)data["img"];
        // TryParseHtmlString accepts forms such as "#RRGGBB" or "#RRGGBBAA". Its boolean result is
        // discarded, so a malformed string does not stop construction, and the field keeps
        // whatever colour the call writes on failure.
        ColorUtility.TryParseHtmlString((string)data["bg_col"], out backgroundColor);
        ColorUtility.TryParseHtmlString((string)data["ch_col"], out characterColor);
        sortNumber = Convert.ToInt32(data["sort"]);
        popupId = Convert.ToInt32(data["mpid"]);
    }
}
