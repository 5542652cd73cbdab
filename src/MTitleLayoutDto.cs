/*
 * Holds one title layout row, with a layout type taken from the TYPE enum. File returns a
 * different path form depending on that type. ImgUrl and File build their paths through MasterDao
 * helpers, keyed by the title id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作品レイアウトDTO
/// </summary>
public class MTitleLayoutDto
{
	#region ------定数------

	/// <summary>
	/// 作品レイアウトタイプ
	/// </summary>
	public enum TYPE :int
	{
		// WebViewタイトル
		TITLE_WEBVIEW = 1,
		// 動画のタイトル
		TITLE_MOVIE = 2,
    
		// プロローグ
		PROLOGUE = 3,
		// 作品詳細
		TITLE_DETAIL = 4,
		//クレジット情報WebView
		TITLE_CREDIT = 5,
    }
	#endregion

	#region ------フィールド変数------

	// 変数領域
	private int titleId; 								//作品ID
	private MTitleLayoutDto.TYPE type; 		//レイアウトタイプ
	private string name; 				//名称
	private string imgUrl; 								//作品画像URL
	private string file;								//ファイル

	// --getter/setter-- //
	public int TitleId
	{
		get { return this.titleId; }
	}

	public MTitleLayoutDto.TYPE Type
	{
		get { return this.type; }
	}

	public string Name
	{
		get { return this.name; }
	}

	public string ImgUrl
	{
		// Resolves the button image name with the title id as the first numeric argument.
		get { return MasterDao.SetPathUrl(this.imgUrl, MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.button_image_file_name, this.titleId, 0, 0); }
	}

	public string File
	{
		// Three cases by type. PROLOGUE, TITLE_WEBVIEW and TITLE_CREDIT return the raw file value.
		// TITLE_MOVIE adds the layout source path in front of it. Every other value, including
		// TITLE_DETAIL and numbers outside the enum, gets the source path plus the cache-typed
		// name.
		get {
			// プロローグかWebViewの場合
			if (MTitleLayoutDto.TYPE.PROLOGUE == type || MTitleLayoutDto.TYPE.TITLE_WEBVIEW == type || MTitleLayoutDto.TYPE.TITLE_CREDIT == type)
			{
				return this.file;
			}
			else if (MTitleLayoutDto.TYPE.TITLE_MOVIE == type)
			{
				return MasterDao.GetSrcFilePath(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.titleId, 0) + this.file;
			}
			return MasterDao.GetSrcFilePath(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.titleId, 0) + MasterDao.SetCacheType(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.file);
		}
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MTitleLayoutDto(IDictionary<string, object> data)
	{
		this.titleId       = Convert.ToInt32(data["tid"]);
		// Enum.ToObject accepts numbers outside the enum without complaint. A type of 9 is stored
		// as is, and File then takes its last branch.
		this.type 		 = (MTitleLayoutDto.TYPE)Enum.ToObject(typeof(MTitleLayoutDto.TYPE), data["type"]);
		this.name          =  (string)data["name"];
		this.imgUrl        =  (string)data["img"];
		this.file          =  (string)data["file"];
	}
	#endregion
}
