/*
 * Maps one reward entry of the beginner login bonus onto typed fields. A field is assigned only
 * when its key exists and holds a non-null value; otherwise the conditional assigns the field to
 * itself, so missing numbers stay zero and missing strings stay null. The image name is stored as
 * received and only becomes a path when ImageFileName is read.
 */
using System;
using System.Collections.Generic;

public class BeginnerLoginBonusItemDto
{
	private int getNumber;

	private int addPoint;

	private int addHeart;

	private int bonusType;

	private int mGetItemId;

	private int addItemCount;

	private string imageFileName;

	private string name;

	private int storyFlag;

	public int GetNumber => getNumber;

	public int AddPoint => addPoint;

	public int AddHeart => addHeart;

	public int BonusType => bonusType;

	public int MGetItemId => mGetItemId;

	public int AddItemCount => addItemCount;

	/// <summary>
	/// MasterDao.SetPathUrl runs on every read, with both key arguments set to none and zero for
	/// the numeric arguments, so the path is recomputed each time rather than cached.
	/// </summary>
	public string ImageFileName => MasterDao.SetPathUrl(imageFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);

	public string Name => name;

	public int StoryFlag => storyFlag;

	public BeginnerLoginBonusItemDto(IDictionary<string, object> data)
	{
		getNumber = ((data.ContainsKey("get_number") && data["get_number"] != null) ? Convert.ToInt32(data["get_number"]) : getNumber);
		addPoint = ((data.ContainsKey("add_point") && data["add_point"] != null) ? Convert.ToInt32(data["add_point"]) : addPoint);
		addHeart = ((data.ContainsKey("add_heart") && data["add_heart"] != null) ? Convert.ToInt32(data["add_heart"]) : addHeart);
		bonusType = ((data.ContainsKey("bonus_type") && data["bonus_type"] != null) ? Convert.ToInt32(data["bonus_type"]) : bonusType);
		mGetItemId = ((data.ContainsKey("m_get_item_id") && data["m_get_item_id"] != null) ? Convert.ToInt32(data["m_get_item_id"]) : mGetItemId);
		addItemCount = ((data.ContainsKey("add_item_count") && data["add_item_count"] != null) ? Convert.ToInt32(data["add_item_count"]) : addItemCount);
		imageFileName = ((data.ContainsKey("image_file_name") && data["image_file_name"] != null) ? ((string)data["image_file_name"]) : imageFileName);
		// The display name comes from the "item_name" key, not "name".
		name = ((data.ContainsKey("item_name") && data["item_name"] != null) ? ((string)data["item_name"]) : name);
		storyFlag = ((data.ContainsKey("story_flag") && data["story_flag"] != null) ? Convert.ToInt32(data["story_flag"]) : storyFlag);
	}
}
