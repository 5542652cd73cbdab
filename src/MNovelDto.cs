/*
 * Holds one novel master row with three integer ids. Each id is read only when its key is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// しおりマスタ情報DTO
/// </summary>
public class MNovelDto
{
	#region ------フィールド変数------

	// 変数領域
	private int novelId;
	private int novelGstoryId;	//しおり再生ガチャID
	private int scriptGstoryId;	//台本ガチャID

	// --getter/setter-- //
	public int NovelId
	{
		get { return this.novelId; }
	}

	public int NovelGstoryId
	{
		get { return this.novelGstoryId; }
	}

	public int ScriptGstoryId
	{
		get { return this.scriptGstoryId; }
	}

	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MNovelDto(IDictionary<string, object> data)
	{
		// An absent key keeps the field's default of 0, so a row missing ngsid gets NovelGstoryId
		// 0 instead of causing an exception.
		this.novelId = data.ContainsKey("nid")   ? Convert.ToInt32(data["nid"])   : this.novelId;
		this.novelGstoryId = data.ContainsKey("ngsid") ? Convert.ToInt32(data["ngsid"]) : this.novelGstoryId;
		this.scriptGstoryId = data.ContainsKey("sgsid") ? Convert.ToInt32(data["sgsid"]) : this.scriptGstoryId;
	}
	#endregion
}
