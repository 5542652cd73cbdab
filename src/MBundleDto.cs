/*
 * Reads one bundle master row from a JSON object; every key read in the constructor must be
 * present, or the indexer throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

public class MBundleDto
{
	private int bundleId;
	private int getItemId;
	private int point;
	private string name;
	private string label;
	private string imgUrl;
	private string caption;
	private int sortNumber;
	
	/// <summary>
	/// フィールド
	/// </summary>
	public int BundleId
	{
		get { return bundleId; }
	}

	public int GetItemId
	{
		get { return getItemId; }
	}

	public int Point
	{
		get { return point; }
	}

	public string Name
	{
		get { return name; }
	}

	public string Label
	{
		get { return label; }
	}

	/// <summary>
	/// URl
	/// 画像取得用
	/// </summary>
	public string ImgUrl
	{
		// The stored value goes through SetPathUrl with the bundle thumbnail key. It gains the
		// cache parameter and, when it is a bare file name, the configured path prefix.
		get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_bundle, MasterDao.SUB_KEY.thumbnail_file_name); }
	}

	public string Caption
	{
		get { return caption; }
	}

	public int SortNumber
	{
		get { return sortNumber; }
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MBundleDto(IDictionary<string, object> data)
	{
		// Numeric fields use Convert.ToInt32 and accept numbers or digit strings. String fields
		// use a direct cast, so a non-string value throws InvalidCastException.
		this.bundleId = Convert.ToInt32(data["bid"]);
		this.getItemId = Convert.ToInt32(data["giid"]);
		this.point = Convert.ToInt32(data["epn"]);
		this.name = (string)data["name"];
		this.label = (string)data["label"];
		this.imgUrl = (string)data["img"];
		this.caption = (string)data["caption"];
		this.sortNumber = Convert.ToInt32(data["sort"]);
	}
}
