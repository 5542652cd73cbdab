/*
 * Lists the titles included in one unlimited ticket, one button per title, and opens
 * UnlimitedTicketPopup for the tapped title. ShowUnlimitedTicketTitlePopup starts a coroutine that
 * hides the children, loads title ids through UnlimitedTicketTitleListDao, shows the children
 * again, builds the grid and starts the countdown label. OnSortButton reverses the order by
 * renaming every grid child. While the ticket is active, Update advances the countdown each frame
 * from server-supplied times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UnlimitedTicketTitlePopup : MonoBehaviour
{
	[SerializeField]
	private Transform scrollPanel;

	private bool isRoll;

	private TweenRotation mSortArrowTween;

	private Transform mTitleGrid;

	private UIGrid mTitleGridClass;

	private IList<int> titleList;

	private Transform mUnlimitedTicket;

	private DateTime limitTime;

	/// <summary>
	/// Server time advanced locally by frame time, so the countdown never reads the device clock.
	/// </summary>
	private DateTime nowTime;

	private TimeSpan diffTime;

	private bool isCountDownFlag;

	private bool isSortAscending = true;

	private void Awake()
	{
		SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);
	}

	private void Update()
	{
		if (isCountDownFlag)
		{
			CountDown();
		}
	}

	public void CountDown()
	{
		// Hours include whole days, so 2 days 1 h shows 49 hours. Once the time has run out,
		// ticking stops and the label keeps its last text.
		nowTime = nowTime.AddSeconds(Time.deltaTime);
		diffTime = limitTime - nowTime;
		if (diffTime.TotalSeconds >= 0.0)
		{
			mUnlimitedTicket.GetComponent<UILabel>().text = string.Format(Message.UnlimitedTicketCountDown, Mathf.Abs(diffTime.Hours + diffTime.Days * 24), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
		}
		else
		{
			isCountDownFlag = false;
		}
	}

	public void ShowUnlimitedTicketTitlePopup(int unlimitedTicketId)
	{
		isRoll = false;
		StartCoroutine(ShowStoryPopupTask(unlimitedTicketId));
	}

	private IEnumerator ShowStoryPopupTask(int unlimitedTicketId)
	{
		// Every child stays hidden until the title list request completes.
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(value: false);
		}
		yield return StartCoroutine(UnlimitedTicketTitleListDao.Using(new Dictionary<string, object>
		{
			{
				"m_unlimited_ticket_id",
				unlimitedTicketId
			}
		}));
		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
		UnlimitedTicketFinishPopup();
		// Children tagged Tutorial stay hidden unless the first-time tutorial flag is set, which
		// activates every child.
		foreach (Transform item2 in base.transform)
		{
			if (item2.gameObject.tag != "Tutorial")
			{
				item2.gameObject.SetActive(value: true);
			}
			else
			{
				item2.gameObject.SetActive(value: false);
			}
			if (UserDao.GetDtoTutorialDisplay(TutorialType.UnlimitedTicketListFirstTime, 0))
			{
				item2.gameObject.SetActive(value: true);
			}
		}
		SetTitleList();
		SetCountDownLabel();
	}

	private void UnlimitedTicketFinishPopup()
	{
		// Runs only for status 2. It closes one popup, then offers the shop's unlimited ticket tab
		// or a closing message. The interval is padded: 5 becomes "05:00:00".
		if (UserDao.UnlimitedTicketInfo == null || UserDao.UnlimitedTicketInfo.TicketUseStatus != 2)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		string create = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
		string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, create, UserDao.UnlimitedTicketInfo.TicketName);
		MessagePopup.Format buttons = new MessagePopup.Format().SetButton(Message.MoreRead, delegate
		{
			CommonPopupManager.ClosePopup();
			SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
		}, Message.Finish, delegate
		{
			CommonPopupManager.ClosePopup();
			UnlimitedTicketFinishMessagePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage(message, null, 20, buttons, false, false, "[0e1438]");
	}

	private void UnlimitedTicketFinishMessagePopup()
	{
		MessagePopup.Format buttons = new MessagePopup.Format().SetButton(Message.OK, delegate
		{
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, buttons, false, false, "[0e1438]");
	}

	/// <summary>
	/// The sort label follows the current direction. The counter advances for every title id,
	/// including ids CreateTitleButton skips, so names keep list positions.
	/// </summary>
	public void SetTitleList()
	{
		mTitleGrid = scrollPanel.Find("TitleGrid");
		mTitleGridClass = mTitleGrid.GetComponent<UIGrid>();
		mSortArrowTween = base.transform.Find("SortPullDownBase/SortPullDown/Arrow").GetComponent<TweenRotation>();
		UILabel component = base.transform.Find("SortPullDownBase/SortPullDown/Label").GetComponent<UILabel>();
		if (isSortAscending)
		{
			component.text = Message.ReleaseSortLabel;
		}
		else
		{
			component.text = Message.NewStorySortLabel;
		}
		base.transform.Find("TitleLabel").GetComponent<UILabel>().text = UserDao.UnlimitedTicketInfo.TicketName;
		titleList = UnlimitedTicketTitleListDao.TitleIdList;
		int num = 0;
		foreach (int item in titleList)
		{
			CreateTitleButton(MasterDao.MTitleDao.GetDto(item), num);
			num++;
		}
		mTitleGridClass.animateSmoothly = false;
		mTitleGridClass.Reposition();
		scrollPanel.GetComponent<UIScrollView>().ResetPosition();
	}

	public void SetCountDownLabel()
	{
		mUnlimitedTicket = base.transform.Find("UnlimitedTicketLabel");
		mUnlimitedTicket.GetComponent<UILabel>().text = "00:00:00";
		// Only status 1 starts the countdown. Otherwise the label stays "00:00:00". Times are
		// parsed with the invariant culture.
		if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
		{
			string limitTime = UserDao.UnlimitedTicketInfo.LimitTime;
			string nowTime = UserDao.UnlimitedTicketInfo.NowTime;
			this.limitTime = DateTime.Parse(limitTime, CultureInfo.InvariantCulture);
			this.nowTime = DateTime.Parse(nowTime, CultureInfo.InvariantCulture);
			isCountDownFlag = true;
		}
	}

	/// <summary>
	/// Clones TitleButtonBase into the grid. It is named by three-digit index, or 999 minus it when
	/// descending, so index 3 gives "003" or "996". A click passes TitleId to OnTapTitle, and the
	/// intro image loads lazily.
	/// </summary>
	private void CreateTitleButton(MTitleDto titleDto, int index)
	{
		if (titleDto == null)
		{
			return;
		}
		GameObject gameObject = scrollPanel.Find("TitleButtonBase").gameObject;
		GameObject titleObject = UnityEngine.Object.Instantiate(gameObject, mTitleGrid);
		if (isSortAscending)
		{
			titleObject.name = index.ToString("000");
		}
		else
		{
			titleObject.name = (999 - index).ToString("000");
		}
		titleObject.transform.localScale = new Vector3(1f, 1f, 1f);
		titleObject.SetActive(value: true);
		titleObject.transform.Find("Label").GetComponent<UILabel>().text = titleDto.Name;
		EventDelegate eventDelegate = new EventDelegate(this, "OnTapTitle");
		eventDelegate.parameters[0].value = titleDto.TitleId;
		titleObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, delegate(Texture2D texture)
		{
			titleObject.transform.Find("Texture/Loading").gameObject.SetActive(value: false);
			titleObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			titleObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		});
	}

	/// <summary>
	/// Each name n becomes 999-n, so "003" turns into "996". Applying it twice restores the
	/// original, which flips the order. Names must parse as integers. With an empty grid, only the
	/// scroll position resets and the direction stays the same.
	/// </summary>
	public void OnSortButton()
	{
		UILabel component = base.transform.Find("SortPullDownBase/SortPullDown/Label").GetComponent<UILabel>();
		if (0 < mTitleGrid.childCount)
		{
			foreach (Transform item in mTitleGrid)
			{
				item.name = (999 - int.Parse(item.name)).ToString("000");
			}
			if (isSortAscending)
			{
				component.text = Message.NewStorySortLabel;
				mSortArrowTween.PlayReverse();
				isSortAscending = false;
			}
			else
			{
				component.text = Message.ReleaseSortLabel;
				mSortArrowTween.PlayForward();
				isSortAscending = true;
			}
			mTitleGridClass.animateSmoothly = true;
			mTitleGridClass.Reposition();
		}
		scrollPanel.GetComponent<UIScrollView>().ResetPosition();
	}

	public void OnTapTitle(int titleId)
	{
		GameObject original = Resources.Load<GameObject>("Prefabs/Popup/UnlimitedTicketPopup");
		// Uses the ticket id from UserDao together with the tapped title.
		CommonPopupManager.ShowPopup(original, null).GetComponent<UnlimitedTicketPopup>().ShowUnlimitedTicketPopup(UserDao.UnlimitedTicketInfo.UnlimitedTicketId, titleId);
	}

	public void OnCloseButton()
	{
		SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
		CommonPopupManager.ClosePopup();
	}

	private void rollControl()
	{
		if (isRoll)
		{
		}
	}
}
