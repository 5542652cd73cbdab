/*
 * Reads a login bonus table keyed by the numeric strings of "login_bonus_list", plus the bonus
 * info for this login.
 */
using System;
using System.Collections.Generic;

public class LoginBonusDto
{
	public IDictionary<int, LoginBonusTypeDto> LoginBonusList { get; private set; }

	public GetLoginBonusInfoDto GetLoginBonusInfo { get; private set; }

	public LoginBonusDto(IDictionary<string, object> data)
	{
		LoginBonusList = new Dictionary<int, LoginBonusTypeDto>();
		foreach (KeyValuePair<string, object> item in data["login_bonus_list"] as Dictionary<string, object>)
		{
			// int.Parse throws on a non-numeric key, and Add throws when two keys parse to the
			// same number, such as "1" and "01".
			LoginBonusList.Add(int.Parse(item.Key), new LoginBonusTypeDto(Convert.ToInt32(item.Value)));
		}
		GetLoginBonusInfo = new GetLoginBonusInfoDto(data["get_login_bonus_info"] as Dictionary<string, object>);
	}
}
