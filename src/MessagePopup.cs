/*
 * A generic message popup with one or two buttons. Callers build a Format holding button labels
 * and callbacks, and SetData writes the message and picks the centre or left/right layout from it.
 * Button handlers run the matching callback, and the isActionDone and isClose flags make later
 * taps do nothing.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class MessagePopup : MonoBehaviour
{
	/// <summary>
	/// Chainable button set-up; each SetButton call overwrites both slots.
	/// </summary>
	public class Format
	{
		private string buttonLabel1;

		private Action buttonClick1;

		private string buttonLabel2;

		private Action buttonClick2;

		public string ButtonLabel1
		{
			get
			{
				return buttonLabel1;
			}
		}

		public Action ButtonClick1
		{
			get
			{
				return buttonClick1;
			}
		}

		public string ButtonLabel2
		{
			get
			{
				return buttonLabel2;
			}
		}

		public Action ButtonClick2
		{
			get
			{
				return buttonClick2;
			}
		}

		public Format SetButton(string label, Action click)
		{
			// A null callback is logged but still stored; SetData then falls back to the default
			// centre button.
			if (click == null)
			{
				Debug.LogError("ERROR");
			}
			buttonLabel1 = label;
			buttonClick1 = click;
			// Clearing the second slot makes SetData choose the single centre-button layout.
			buttonLabel2 = "";
			buttonClick2 = null;
			return this;
		}

		public Format SetButton(string labelLeft, Action clickLeft, string labelRight, Action clickRight)
		{
			if (clickLeft == null || clickRight == null)
			{
				Debug.LogError("ERROR");
			}
			buttonLabel1 = labelLeft;
			buttonClick1 = clickLeft;
			buttonLabel2 = labelRight;
			buttonClick2 = clickRight;
			return this;
		}
	}

	private bool isClose;

	public const int DEFAULT_FONT_SIZE = 20;

	private bool isActionDone;

	private Format format;

	public void SetData(string message, int fontsize = 20, Format format = null, bool closeButton = false, bool balloonFlag = false)
	{
		// A message containing a bracketed six-character tag such as [0e1438] gets its label tint
		// reset to white.
		if (new Regex("\\[[a-zA-Z0-9]{6}\\]").IsMatch(message))
		{
			base.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
		}
		base.transform.Find("Label").GetComponent<UILabel>().text = message;
		base.transform.Find("Label").GetComponent<UILabel>().fontSize = fontsize;
		this.format = format;
		// With no format or no first callback, the centre button is labelled Message.Yes and a tap
		// on it just closes the popup.
		if (format == null || format.ButtonClick1 == null)
		{
			base.transform.Find("Buttons/CenterButton").gameObject.SetActive(true);
			base.transform.Find("Buttons/CenterButton/Label").GetComponent<UILabel>().text = Message.Yes;
		}
		else if (format.ButtonClick2 != null)
		{
			base.transform.Find("Buttons/LeftButton").gameObject.SetActive(true);
			base.transform.Find("Buttons/LeftButton/Label").GetComponent<UILabel>().text = format.ButtonLabel1;
			base.transform.Find("Buttons/RightButton").gameObject.SetActive(true);
			base.transform.Find("Buttons/RightButton/Label").GetComponent<UILabel>().text = format.ButtonLabel2;
			// The balloon can appear only in the two-button layout.
			if (balloonFlag)
			{
				base.transform.Find("Balloon").gameObject.SetActive(true);
				base.transform.Find("Balloon/Label").GetComponent<UILabel>().text = Message.MessageSmallPopupBalloonLabel;
			}
		}
		else
		{
			base.transform.Find("Buttons/CenterButton").gameObject.SetActive(true);
			base.transform.Find("Buttons/CenterButton/Label").GetComponent<UILabel>().text = format.ButtonLabel1;
		}
		if (closeButton)
		{
			base.transform.Find("CloseButton").gameObject.SetActive(true);
			base.transform.Find("CloseZoneButton").gameObject.SetActive(true);
		}
	}

	public void OnCloseButton()
	{
		// Repeated taps close the popup only once.
		if (!isClose)
		{
			CommonPopupManager.ClosePopup();
			isClose = true;
		}
	}

	public void OnCenterButton()
	{
		// isActionDone is shared by all three buttons, so only the first tap that runs an action
		// on any of them counts.
		if (!isActionDone)
		{
			if (format != null && format.ButtonClick1 != null)
			{
				format.ButtonClick1();
				isActionDone = true;
			}
			else
			{
				CommonPopupManager.ClosePopup();
				isActionDone = true;
			}
		}
	}

	public void OnLeftButton()
	{
		if (!isActionDone)
		{
			if (format != null && format.ButtonClick1 != null)
			{
				format.ButtonClick1();
				isActionDone = true;
			}
			else
			{
				Debug.LogError("アクションが設定されていない");
			}
		}
	}

	public void OnRightButton()
	{
		if (!isActionDone)
		{
			if (format != null && format.ButtonClick2 != null)
			{
				format.ButtonClick2();
				isActionDone = true;
			}
			else
			{
				Debug.LogError("アクションが設定されていない");
			}
		}
	}
}
