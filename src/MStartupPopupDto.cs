/*
 * Holds one startup popup row: an id, a URL and a display interval. All are read once in the
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 起動ポップアップマスタ情報DTO
/// </summary>
public class MStartupPopupDto
{
	#region ------フィールド変数------

	// 変数領域
	private int startupPopupId;
	private int displayInterval;
	private string url;

	// --getter/setter-- //
	public int StartupPopupId
	{
		get { return this.startupPopupId; }
	}

	public string Url
	{
		get { return this.url; }
	}

	public int DisplayInterval
	{
		get { return this.displayInterval; }
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MStartupPopupDto(IDictionary<string, object> data)
	{
		// All three keys are required. The url value is cast directly, so it must be a string or
		// null.
		this.startupPopupId = Convert.ToInt32(data["stpid"]);
		this.url = (string)data["url"];
		this.displayInterval = Convert.ToInt32(data["di"]);
	}
	#endregion
}
