using System;
using System.Collections.Generic;

/// <summary>
/// スキンのdto
/// </summary>
public class SkinDto
{
    /// <summary>
    /// スキンID
    /// </summary>
    private int skinId;

    /// <summary>
    /// スキン名
    /// </summary>
    private string name;

    /// <summary>
    /// スキン画像
    /// </summary>
    private string imgFileName;

    /// <summary>
    /// イメージカラー
    /// </summary>
    private string menuColor;

    /// <summary>
    /// ソートNO
    /// </summary>
    private int sortNo;

    /// <summary>
    /// スキンID
    /// </summary>
    public int SkinId
    {
        get
        {
            return skinId;
        }
    }


    /// <summary>
    /// スキン名
    /// </summary>
    public string Name
    {
        get
        {
            return name;
        }
    }

    /// <summary>
    /// スキン画像
    /// </summary>
    public string ImgFileName
    {
        get
        {
            // The domain is prepended on every read; the field holds only the file name from the
            // server.
            return MasterDao.SRC_DOMAIN + imgFileName;
        }
    }

    /// <summary>
    /// イメージカラー
    /// </summary>
    public string MenuColor
    {
        get
        {
            return menuColor;
        }
    }

    /// <summary>
    /// ソートNO
    /// </summary>
    public int SortNo
    {
        get
        {
            return sortNo;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    /// <param name="index"></param>
    public SkinDto(IDictionary<string, object> data, string index)
    {
        // Every key is required. A missing key throws KeyNotFoundException and null data throws
        // NullReferenceException; both are left to the caller. A null numeric value becomes 0
        // through Convert.ToInt32.
        skinId = Convert.ToInt32(data["m_skin_id"]);
        name = (string)data["name"];
        imgFileName = (string)data["image_file_name"];
        menuColor = (string)data["menu_color"];
        sortNo = Convert.ToInt32(data["sort_number"]);
    }
}
