/*
 * Reads one item of a login bonus sale. Each of the four numbers is taken only when its key exists
 * and is non-null; otherwise it stays zero.
 */
using System;
using System.Collections.Generic;

public class LoginBonusSetItemlDto
{
	private int itemType;

	private int loginCount;

	private int addPoint;

	private int addHeart;

	public int ItemType => itemType;

	public int LoginCount => loginCount;

	public int AddPoint => addPoint;

	public int AddHeart => addHeart;

	public LoginBonusSetItemlDto(IDictionary<string, object> data)
	{
		itemType = ((data.ContainsKey("item_type") && data["item_type"] != null) ? Convert.ToInt32(data["item_type"]) : itemType);
		// The false branch assigns the field to itself, so a null value and a missing key both
		// leave the default of zero.
		loginCount = ((data.ContainsKey("login_count") && data["login_count"] != null) ? Convert.ToInt32(data["login_count"]) : loginCount);
		addPoint = ((data.ContainsKey("add_point") && data["add_point"] != null) ? Convert.ToInt32(data["add_point"]) : addPoint);
		addHeart = ((data.ContainsKey("add_heart") && data["add_heart"] != null) ? Convert.ToInt32(data["add_heart"]) : addHeart);
	}
}
