/*
 * Fills a login-bonus set popup from a LoginBonusSalesDto. Awake caches the child widgets by path,
 * and ShowPopup writes the term, a reward list grouped by item type, a countdown line and a
 * footer. Item types 1, 2 and 3, matching the LOGIN, TOTAL and COMPLETE constants, sort rewards
 * into daily-login, total-login and completion groups. Whether any heart is granted switches the
 * header icon and tint. Awake must run before ShowPopup, since ShowPopup writes to the cached
 * widgets.
 */
using UnityEngine;

public class LoginBonusSetPopup : MonoBehaviour
{
	private const int LOGIN_BONUS_SET_ITEM_TYPE_LOGIN = 1;

	private const int LOGIN_BONUS_SET_ITEM_TYPE_TOTAL = 2;

	private const int LOGIN_BONUS_SET_ITEM_TYPE_COMPLETE = 3;

	/// <summary>
	/// Footer Y position used when a completion reward replaces the countdown line.
	/// </summary>
	private const float COMPLETE_MESSAGE_POSITION_Y = -87f;

	private const string HEADER_ICON_HEART_SPRITE_NAME = "info_icon_heart";

	private const string HEADER_ICON_POINT_SPRITE_JPN = "info_icon_point";

	private const string HEADER_ICON_POINT_SPRITE_EHG = "info_icon_point_en";

	private UISprite headerSprite;

	private UISprite headerIconSprite;

	private UILabel termLabel;

	private UILabel label;

	private GameObject nextLabelObject;

	private GameObject footerLabelObject;

	/// <summary>
	/// Reset at each ShowPopup call, so text never carries over from an earlier dto.
	/// </summary>
	private string displayLabel;

	private void Awake()
	{
		headerSprite = base.transform.Find("ContentHeader").GetComponent<UISprite>();
		headerIconSprite = base.transform.Find("ContentHeader/Icon").GetComponent<UISprite>();
		base.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = Message.LoginBonusSet;
		termLabel = base.transform.Find("TermLabel").GetComponent<UILabel>();
		label = base.transform.Find("Label").GetComponent<UILabel>();
		nextLabelObject = base.transform.Find("NextLabel").gameObject;
		footerLabelObject = base.transform.Find("FooterLabel").gameObject;
		label.fontSize = 30;
		label.text = "";
	}

	public void ShowPopup(LoginBonusSalesDto dto)
	{
		// flag records a heart reward in any group; flag2 records a completion reward; num keeps
		// the LoginCount of the last completion item that grants anything.
		bool flag = false;
		bool flag2 = false;
		int num = 0;
		termLabel.text = string.Format(Message.LoginBonusSetTerm, dto.StartDate, dto.EndDate);
		displayLabel = "";
		if (dto.LoginBonusSetItemList != null && dto.LoginBonusSetItemList.Count > 0)
		{
			string empty = string.Empty;
			string empty2 = string.Empty;
			string empty3 = string.Empty;
			foreach (LoginBonusSetItemlDto loginBonusSetItemList in dto.LoginBonusSetItemList)
			{
				// Each group string grows in list order. An item granting both points and hearts
				// adds two formatted parts, and item types other than 1 to 3 are ignored.
				switch (loginBonusSetItemList.ItemType)
				{
				case 1:
					if (loginBonusSetItemList.AddPoint > 0)
					{
						empty += string.Format(Message.LoginBonusSetNormalLoginGetPoint, loginBonusSetItemList.LoginCount, loginBonusSetItemList.AddPoint);
					}
					if (loginBonusSetItemList.AddHeart > 0)
					{
						empty += string.Format(Message.LoginBonusSetNormalLoginGetHeart, loginBonusSetItemList.LoginCount, loginBonusSetItemList.AddHeart);
						flag = true;
					}
					break;
				case 2:
					if (loginBonusSetItemList.AddPoint > 0)
					{
						empty2 += string.Format(Message.LoginBonusSetTotalLoginGetPoint, loginBonusSetItemList.LoginCount, loginBonusSetItemList.AddPoint);
					}
					if (loginBonusSetItemList.AddHeart > 0)
					{
						empty2 += string.Format(Message.LoginBonusSetTotalLoginGetHeart, loginBonusSetItemList.LoginCount, loginBonusSetItemList.AddHeart);
						flag = true;
					}
					break;
				case 3:
					if (loginBonusSetItemList.AddPoint > 0)
					{
						empty3 += string.Format(Message.LoginBonusSetCompleteLoginGetPoint, loginBonusSetItemList.AddPoint);
						flag2 = true;
						num = loginBonusSetItemList.LoginCount;
					}
					if (loginBonusSetItemList.AddHeart > 0)
					{
						empty3 += string.Format(Message.LoginBonusSetCompleteLoginGetHeart, loginBonusSetItemList.AddHeart);
						flag = true;
						flag2 = true;
						num = loginBonusSetItemList.LoginCount;
					}
					break;
				}
			}
			// Groups are joined in daily, total, completion order, each ending in a newline; an
			// empty group adds no blank line.
			if (!string.IsNullOrEmpty(empty))
			{
				displayLabel = displayLabel + empty + "\n";
			}
			if (!string.IsNullOrEmpty(empty2))
			{
				displayLabel = displayLabel + empty2 + "\n";
			}
			if (!string.IsNullOrEmpty(empty3))
			{
				displayLabel = displayLabel + empty3 + "\n";
			}
		}
		// The closing line is appended even when the item list is null or empty.
		displayLabel += Message.LoginBonusSetGet;
		label.text = displayLabel;
		// The total-login countdown wins over the completion countdown; with neither above zero
		// the line is blank.
		if (dto.CountDownTotalBonus > 0)
		{
			nextLabelObject.GetComponent<UILabel>().text = string.Format(Message.LoginBonusSetCountDownTotalBonus, dto.CountDownTotalBonus);
		}
		else if (dto.CountDownCompleteBonus > 0)
		{
			nextLabelObject.GetComponent<UILabel>().text = string.Format(Message.LoginBonusSetCountDownCompleteBonus, dto.CountDownCompleteBonus);
		}
		else
		{
			nextLabelObject.GetComponent<UILabel>().text = "";
		}
		// A completion reward swaps the footer text, hides the countdown line and moves the footer
		// to y -87, keeping its x and z.
		if (flag2)
		{
			footerLabelObject.GetComponent<UILabel>().text = string.Format(Message.LoginBonusSetCompleteLogin, num);
			nextLabelObject.SetActive(false);
			footerLabelObject.transform.localPosition = new Vector3(footerLabelObject.transform.localPosition.x, -87f, footerLabelObject.transform.localPosition.z);
		}
		else
		{
			footerLabelObject.GetComponent<UILabel>().text = Message.LoginBonusSetTommorowLogin;
		}
		// A heart reward anywhere switches the header to the heart icon and a fixed tint;
		// otherwise only the icon changes and the header colour is left as it was.
		if (flag)
		{
			headerIconSprite.spriteName = "info_icon_heart";
			Color color = GetColor("#FFC332FF");
			headerSprite.color = color;
		}
		else
		{
			headerIconSprite.spriteName = "info_icon_point";
		}
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// Parses an HTML-style colour string with Unity's ColorUtility.
	/// </summary>
	private Color GetColor(string colorCode)
	{
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
