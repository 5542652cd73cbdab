/*
 * Immutable snapshot of one my-room character, built from one entry of the chara_list array in
 * MyRoomCharaListDao's response. A null dictionary leaves every field at its default of 0 or null.
 * Otherwise every key must be present, because indexing a missing key throws a
 * KeyNotFoundException, which MyRoomCharaListDao catches and logs.
 */
using System.Collections;
using System.Collections.Generic;
using System;



public class MyRoomCharaDto
{
	/// <summary>
	/// タイトルID
	/// </summary>
	private int titleId;
	/// <summary>
	/// キャラクターID
	/// </summary>
	private int charaId;
	private int getItemId;
	private int exchangeGetItemId;
	private int exchangeFlag;
	/// <summary>
	/// ポイント数
	/// </summary>
	private int point;
	/// <summary>
	/// マイルーム上のキャラクター画像：./image/file_path/chara
	/// </summary>
	private string imageFilePath;
	/// <summary>
	/// 解放フラグ
	/// </summary>
	private int releaseFlag;
	/// <summary>
	/// ストーリー確認フラグ
	/// </summary>
	private int activeFlag;
	private int compelMessageFlag;
	/// <summary>
	/// 取得日
	/// </summary>
	private string getDate;
	/// <summary>
	/// キャラクターの表示順
	/// </summary>
	private int sortNumber;
	/// <summary>
	/// 0:コメント、1:ストーリー
	/// </summary>
	private int isStoryFlag;
	/// <summary>
	/// キャラクターレベル
	/// </summary>
	private int level;
	private int totalScore;



	public int TitleId { get { return this.titleId; } }
	public int CharaId { get { return this.charaId; } }
	public int GetItemId { get { return this.getItemId; } }
	public int ExchangeGetItemId { get { return this.exchangeGetItemId; } }
	public int ExchangeFlag { get { return this.exchangeFlag; } }
	public int Point { get { return this.point; } }

	/// <summary>
	/// Resolves the stored img value on every read through MasterDao.SetPathUrl with KEY.none and
	/// SUB_KEY.none, rather than caching the result.
	/// </summary>
	public string ImageFilePath { get { return MasterDao.SetPathUrl(this.imageFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none); } }
	public int ReleaseFlag { get { return this.releaseFlag; } }
	public int ActiveFlag { get { return this.activeFlag; } }
	public int CompelMessageFlag { get { return this.compelMessageFlag; } }

	public string GetDate { get { return this.getDate; } }
	public int SortNumber { get { return this.sortNumber; } }
	public int IsStoryFlag { get { return this.isStoryFlag; } }
	public int Level { get { return this.level; } }
	public int TotalScore { get { return this.totalScore; } }


	public MyRoomCharaDto(IDictionary<string, object> data)
	{
		if (data != null)
		{
			// Integer fields go through Convert.ToInt32, so boxed numbers of other numeric types,
			// and numeric strings, are also accepted.
			titleId = Convert.ToInt32(data["m_title_id"]);
			charaId = Convert.ToInt32(data["m_chara_id"]);
			getItemId = Convert.ToInt32(data["m_get_item_id"]);
			exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
			exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
			point = Convert.ToInt32(data["point"]);
			// img and get_date are cast directly, so their values must be strings or null, or the
			// cast throws.
			imageFilePath = (string)data["img"];
			releaseFlag = Convert.ToInt32(data["release_flag"]);
			activeFlag = Convert.ToInt32(data["active_flag"]);
			compelMessageFlag = Convert.ToInt32(data["compel_message_flag"]);
			getDate = (string)data["get_date"];
			sortNumber = Convert.ToInt32(data["sort_number"]);
			isStoryFlag = Convert.ToInt32(data["is_story_flag"]);
			level = Convert.ToInt32(data["level"]);
			totalScore = Convert.ToInt32(data["total_score"]);
		}
	}
}
