/*
 * Holds the bonus granted on the current login, read from a response dictionary in which all seven
 * keys are required.
 */
using System;
using System.Collections.Generic;

public class GetLoginBonusInfoDto
{
	public int GetLoginCount { get; private set; }

	public int BonusType { get; private set; }

	public int DisplayType { get; private set; }

	public int AddPoint { get; private set; }

	public int AddHeart { get; private set; }

	public string ItemName { get; private set; }

	public string ImageFileName { get; private set; }

	public GetLoginBonusInfoDto(IDictionary<string, object> data)
	{
		GetLoginCount = Convert.ToInt32(data["get_login_count"]);
		BonusType = Convert.ToInt32(data["bonus_type"]);
		DisplayType = Convert.ToInt32(data["display_type"]);
		AddPoint = Convert.ToInt32(data["add_point"]);
		AddHeart = Convert.ToInt32(data["add_heart"]);
		// Strings are cast directly, so a non-string value throws and a null value is stored as
		// null.
		ItemName = (string)data["item_name"];
		ImageFileName = (string)data["image_file_name"];
	}
}
