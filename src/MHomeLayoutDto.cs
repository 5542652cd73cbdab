/*
 * Holds one home layout master row and builds image URLs on demand through MasterDao. The
 * constructor reads fixed keys from a row dictionary. Only bnimg is optional. The three image
 * getters return an empty string when there is no file name; otherwise they prefix
 * MasterDao.SRC_DOMAIN to a name passed through MasterDao helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホーム画面レイアウトDTO
/// </summary>
public class MHomeLayoutDto
{
    #region ------フィールド変数------

    // 変数領域
    private int homeLayoutId;
    private int homeLayoutType;
    private string name;
    private int category;
    private string displayLabel;
    private int sortNumber;
    private string imagePath;
    private string iconImagePath;
    private int popupId;
    private string bannerImagePath;

    // --getter/setter-- //
    public int HomeLayoutId
    {
        get { return homeLayoutId; }
    }

  public int HomeLayoutType
  {
            get { return homeLayoutType; }
  }

    public string Name
    {
        get { return name; }
    }

  public int Category
  {
      get { return category; }
  }

  public string DisplayLabel
  {
    get { return displayLabel; }
  }

  public int SortNumber
  {
    get { return sortNumber; }
  }

    public string ImagePath
    {
        get {
            // An empty stored name yields "" with no domain prefix. Any other value is passed to
            // SetCacheType and has the source domain prepended.
            if (this.imagePath != "") {
                return MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_home_layout, MasterDao.SUB_KEY.background_image_file_name, this.imagePath);
            } else {
                return "";
            }
        }
    }

    public string IconImagePath
    {
        get {
            if (this.iconImagePath != "") {
            // Same rule as ImagePath, but with the icon sub-key.
            return MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_home_layout, MasterDao.SUB_KEY.icon_image_file_name, this.iconImagePath);
            } else {
                return "";
            }
        }
    }

    public int PopupId
    {
        get { return popupId; }
    }

    public string BannerImagePath
    {
        get {
            // Uses IsNullOrEmpty because bnimg is optional and the field stays null when the row
            // lacks it.
            if (!string.IsNullOrEmpty(this.bannerImagePath)) {
                // The URL is built in three parts: the domain, then the source path for the
                // announce-banner key with both numeric arguments set to 0, then the cache-typed
                // file name.
                return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name, 0, 0)
                    + MasterDao.SetCacheType(MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name, this.bannerImagePath);
            } else {
                return "";
            }
        }
    }

    #endregion

    #region ------publicメソッド------

    /// <summary>
    /// DTO初期化
    /// </summary>
    /// <param name="data"></param>
    public MHomeLayoutDto(IDictionary<string, object> data)
    {
        // Every key except bnimg is required. The dictionary indexer throws on a missing key, and
        // the string casts throw when a value is not a string.
        this.homeLayoutId = Convert.ToInt32(data["hlid"]);
        this.homeLayoutType = Convert.ToInt32(data["type"]);
        this.name = (string)data["name"];
        this.category = Convert.ToInt32(data["category"]);
        this.displayLabel = (string)data["label"];
        this.sortNumber = Convert.ToInt32(data["sort"]);
        this.imagePath = (string)data["img"];
        this.iconImagePath = (string)data["icon"];
        this.popupId = Convert.ToInt32(data["mpid"]);
        if (data.ContainsKey("bnimg")) {
            this.bannerImagePath = (string)data["bnimg"];
        }
    }
    #endregion
}
