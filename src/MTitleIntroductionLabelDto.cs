/*
 * Holds one introduction label row: a title id, the label text, and background and text colours
 * parsed from strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作品導入部ラベルマスタ情報Dto
/// </summary>
public class MTitleIntroductionLabelDto
{
	#region ------フィールド変数------

	// 変数領域
	private int titleId;
	private string label;
	private Color bgColor;
	private Color textColor;

	// --getter/setter-- //
	public int TitleId
	{
		get { return titleId; }
	}

	public string Label
	{
		get { return label; }
	}

	public Color BgColor
	{
		get { return bgColor; }
	}

	public Color TextColor
	{
		get { return textColor; }
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MTitleIntroductionLabelDto(IDictionary<string, object> data){
		this.titleId       =  Convert.ToInt32(data["tid"]);
		this.label          =  (string)data["label"];
		// The parse result is ignored, so the row is accepted whether or not a colour string
		// parses.
		ColorUtility.TryParseHtmlString((string)data["bg_color"], out this.bgColor);
		ColorUtility.TryParseHtmlString((string)data["text_color"], out this.textColor);
	}
}
#endregion
