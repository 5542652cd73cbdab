/*
 * Holds one title master row: names, caption, image names, four background and four text colours,
 * release date, domain and download group. The constructor parses each colour string into a Unity
 * Color and keeps the raw text colour strings as well. Those raw strings are later returned with
 * brackets around them. The image getters resolve their names through MasterDao.SetPathUrl with
 * the title id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作品マスタ
/// </summary>
public class MTitleDto
{
   #region ------フィールド変数------
   private int titleId;
   private string name;
   private string kana;
   private string imgUrl;
   private string introImgUrl;
   private string caption;
   /// <summary>
   /// Parsed forms of the bg_color and text_color strings, filled by
   /// ColorUtility.TryParseHtmlString.
   /// </summary>
   private Color bgColor1;
   private Color bgColor2;
   private Color bgColor3;
   private Color bgColor4;
   private Color textColor1;
   private Color textColor2;
   private Color textColor3;
   private Color textColor4;
   /// <summary>
   /// The raw text colour strings are kept so that the TextColorNStr getters can reformat them.
   /// </summary>
   private string textColor1Str;
   private string textColor2Str;
   private string textColor3Str;
   private string textColor4Str;
   /// <summary>
   /// Kept as the raw string from the row; it is not parsed.
   /// </summary>
   private string releaseDate;
   private string domainName;
   private int dlgroupId;
   private int commonFlag;

   #endregion

   #region ------ゲッター------
	// --getter/setter-- //
	public int TitleId
	{
		get { return titleId; }
	}

	public string Name
	{
		get{ return name; }
	}

	public string Kana
	{
		get{ return kana; }
	}

	public string IntroImgUrl
	{
		// Resolved on every read, using the introduction sub-key and the title id as the first
		// numeric argument.
		get { return MasterDao.SetPathUrl(this.introImgUrl, MasterDao.KEY.m_title, MasterDao.SUB_KEY.introduction_file_name, this.titleId, 0, 0); }
	}

	public string ImgUrl
	{
		// Same as IntroImgUrl, but with the thumbnail sub-key.
		get { return MasterDao.SetPathUrl(this.imgUrl, MasterDao.KEY.m_title, MasterDao.SUB_KEY.thumbnail_file_name, this.titleId, 0, 0); }
	}

	public string Caption
	{
		get { return this.caption; }
	}

	public Color BgColor1{
		get{ return this.bgColor1; }
	}

	public Color BgColor2{
		get{ return this.bgColor2; }
	}

	public Color BgColor3{
		get{ return this.bgColor3; }
	}

	public Color BgColor4{
		get{ return this.bgColor4; }
	}

	public Color TextColor1{
		get{ return this.textColor1; }
	}

	public Color TextColor2{
		get{ return this.textColor2; }
	}

	public Color TextColor3{
		get{ return this.textColor3; }
	}

	public Color TextColor4{
		get{ return this.textColor4; }
	}

	public string TextColor1Str{
		// Removes every '#' and wraps the result in brackets, so "#FF8800" becomes "[FF8800]". The
		// stored string must not be null.
		get{ return "[" + this.textColor1Str.Replace("#", "") + "]"; }
	}

	public string TextColor2Str{
		get{ return "[" + this.textColor2Str.Replace("#", "") + "]"; }
	}

	public string TextColor3Str{
		get{ return "[" + this.textColor3Str.Replace("#", "") + "]"; }
	}

	public string TextColor4Str{
		get{ return "[" + this.textColor4Str.Replace("#", "") + "]"; }
	}

	public string ReleaseDate{
		get{ return this.releaseDate; }
	}

	public string DomainName
	{
	    get{ return this.domainName; }
	}

    public int DlGroupId
    {
        get { return this.dlgroupId; }
    }

  public int CommonFlag
  {
        get {
            return this.commonFlag;
        }
  }

   #endregion

    #region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MTitleDto(IDictionary<string, object> data){
		this.titleId       =  Convert.ToInt32(data["tid"]);
		this.name          =  (string)data["name"];
		this.kana          =  (string)data["kana"];
		this.imgUrl        =  (string)data["img"];
		this.introImgUrl        =  (string)data["intro"];
		this.caption          =  (string)data["cptn"];
		// The bool result is discarded, so the DTO is built whether or not each colour string
		// parses.
		ColorUtility.TryParseHtmlString((string)data["bg_color1"], out this.bgColor1);
		ColorUtility.TryParseHtmlString((string)data["bg_color2"], out this.bgColor2);
		ColorUtility.TryParseHtmlString((string)data["bg_color3"], out this.bgColor3);
		ColorUtility.TryParseHtmlString((string)data["bg_color4"], out this.bgColor4);
		ColorUtility.TryParseHtmlString((string)data["text_color1"], out this.textColor1);
		ColorUtility.TryParseHtmlString((string)data["text_color2"], out this.textColor2);
		ColorUtility.TryParseHtmlString((string)data["text_color3"], out this.textColor3);
		ColorUtility.TryParseHtmlString((string)data["text_color4"], out this.textColor4);
		// The raw strings are read again from the same keys, so they are required here as well.
		this.textColor1Str = (string)data["text_color1"];
		this.textColor2Str = (string)data["text_color2"];
		this.textColor3Str = (string)data["text_color3"];
		this.textColor4Str = (string)data["text_color4"];
		this.releaseDate          =  (string)data["release_date"];
		this.domainName          =  (string)data["domain"];
		// dlgrid and common_flag are required. Convert.ToInt32 accepts any convertible value, such
		// as a long or a numeric string.
		this.dlgroupId          =   Convert.ToInt32(data["dlgrid"]);
		this.commonFlag = Convert.ToInt32(data["common_flag"]);
	}
    #endregion
}
