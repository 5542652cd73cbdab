/*
 * Holds one tag row: an id, a name and a sort value. The name is returned with a leading hash
 * mark.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// TagDTO
/// </summary>
public class MTagDto
{
	#region ------フィールド変数------

	// 変数領域
	private int tagId;
	private string name;
	private int sort;

	// --getter/setter-- //
	public int TagId
	{
		get { return tagId; }
	}

	public string Name
	{
		// Adds the prefix on every read, so the raw name "abc" is returned as "#abc". A null name
		// gives just "#".
		get { return "#" + name; }
	}

	public int Sort
	{
		get { return sort; }
	}
	#endregion

	#region ------publicメソッド------

	/// <summary>
	/// DTO初期化
	/// </summary>
	/// <param name="data"></param>
	public MTagDto(IDictionary<string, object> data)
	{
		this.tagId = System.Convert.ToInt32(data["tag"]);
		this.name = (string)data["name"];
		this.sort = System.Convert.ToInt32(data["sort"]);
	}
}
#endregion
