/*
 * Reads one home announce banner row from a JSON object. The keys habid, hlid, img, type and data
 * are required; abid is optional and defaults to 0.
 */
using System;
using System.Collections.Generic;

public class MAnnounceBannerDto
{
	private int homeAnounceId;
	private int homeLayoutId;
	private string imgUrl;
	private int actionType;
	private string actionData;
	private int abtestId;

	/// <summary>
	/// フィールド
	/// 画像取得用
	/// </summary>
	public string ImgUrl
	{
		// Passes the stored value through SetPathUrl with the banner key. This adds the cache
		// parameter and, for a bare file name, the path template.
		get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name); }
	}

	public int HomeAnounceId
	{
		get { return homeAnounceId; }
	}

	public int HomeLayoutId
	{
		get { return homeLayoutId; }
	}

	public int ActionType
	{
		get { return actionType; }
	}

	public string ActionData
	{
		get { return actionData; }
	}

	public int AbtestId
	{
		get { return abtestId; }
	}

	/// <summary>
	/// 画像ファイル名（拡張子なし）
	/// </summary>
	public string ImgFileNameForCount
	{
		// Works on the raw stored value, so img/banner01.png yields banner01.
		get { return System.IO.Path.GetFileNameWithoutExtension(imgUrl); }
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MAnnounceBannerDto(IDictionary<string, object> data)
	{
		this.homeAnounceId = Convert.ToInt32(data["habid"]);
		this.homeLayoutId = Convert.ToInt32(data["hlid"]);
		this.imgUrl = (string)data["img"];
		this.actionType = Convert.ToInt32(data["type"]);
		this.actionData = (string)data["data"];
		this.abtestId = data.ContainsKey("abid") ? Convert.ToInt32(data["abid"]) : 0;
	}
}
