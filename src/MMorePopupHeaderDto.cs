/*
 * Holds one popup header row (mpid, img, text) and turns the image name into a URL through
 * MasterDao.SetPathUrl when it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ポップアップヘッダーDTO
/// </summary>
public class MMorePopupHeaderDto
{
    #region ------フィールド変数------

    // 変数領域
    private int popupId;
    private string imgUrl;
    private string label;

    // --getter/setter-- //
    public int PopupId
    {
        get { return popupId; }
    }

    public string ImgUrl
    {
        get {
	        // An empty image name returns "" instead of a built URL. The Length call needs the img
	        // value to be a string.
	        if (0 < this.imgUrl.Length) {
      		    return MasterDao.SetPathUrl(this.imgUrl , MasterDao.KEY.m_more_popup_header, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);
			}
			return "";
        }
    }

    public string Label
    {
        get { return label; }
    }

    #endregion

    #region ------publicメソッド------

    /// <summary>
    /// DTO初期化
    /// </summary>
    /// <param name="data"></param>
    public MMorePopupHeaderDto(IDictionary<string, object> data)
    {
        this.popupId = Convert.ToInt32(data["mpid"]);
        this.imgUrl = (string)data["img"];
        this.label = (string)data["text"];
    }
    #endregion
}
