/*
 * Shows the stories available under one unlimited ticket, optionally limited to one title, with a
 * character filter pull-down and a countdown of the ticket's remaining time.
 * ShowUnlimitedTicketPopup caches the grid and pull-down, then starts a coroutine that hides the
 * children, loads the story data through UnlimitedTicketStoryListDao, and shows them again. It
 * then fills the pull-down and hooks OnChangePullDown, which clears the grid and rebuilds it
 * through SetStoryList. The grid starts with at most 27 buttons. Dragging with the scroll bar held
 * at its end for more than 20 frames calls readMore, which appends the next 27 half a second
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UnlimitedTicketPopup : MonoBehaviour
{
	/// <summary>
	/// Steps of the load-more cycle: a drag moves none to dragStart, readMore moves it to
	/// displaying, and a finished batch or an exhausted list leaves displayFinish, which the next
	/// drag or stop turns back to none.
	/// </summary>
	public enum SCROLL_STATUS
	{
		none,
		dragStart,
		displaying,
		displayFinish
	}

	[SerializeField]
	private Transform scrollPanel;

	private UIScrollView scrollView;

	private UIScrollBar scrollBar;

	private SCROLL_STATUS moreStart;

	/// <summary>
	/// Counts Update frames in which a drag is active and the scroll bar value is at least 1.
	/// Frames away from the end do not reset it; only setting MoreStart to none does.
	/// </summary>
	private int _dragvalueCount;

	private const int ScrollMoreReadDelay = 20;

	/// <summary>
	/// Position in storyList of the next story to build, also passed as the button index for
	/// naming. It must return to 0 whenever the grid is cleared, or rebuilt lists would skip
	/// stories.
	/// </summary>
	private int storyListIdx;

	private const int storyListFirstDisplayCount = 27;

	private const int storyListMoreDisplayCount = 27;

	/// <summary>
	/// Setting none also zeroes the frame counter, so each new drag cycle must gather its own 20+
	/// frames at the end before loading more.
	/// </summary>
	public SCROLL_STATUS MoreStart
	{
		get
		{
			return moreStart;
		}
		set
		{
			if (value == SCROLL_STATUS.none)
			{
				_dragvalueCount = 0;
			}
			moreStart = value;
		}
	}

	private bool isRoll;

	private TweenRotation mSortArrowTween;

	private Transform mStoryGrid;

	private UIGrid mStoryGridClass;

	private IList<int> storyList;

	private int currentFilter;

	private Transform sortPullDownBase;

	private UIPopupList sortCharaName;

	private List<string> charaNameFilterList;

	private List<int> charaIdFilterList;

	private IList<MCharaDto> mMcharaDtoList;

	private Transform mUnlimitedTicket;

	private DateTime limitTime;

	/// <summary>
	/// Server time parsed from the ticket info and then advanced locally by frame time, so the
	/// countdown never reads the device clock.
	/// </summary>
	private DateTime nowTime;

	private TimeSpan diffTime;

	private bool isCountDownFlag;

	private bool isSortAscending = true;

	private void Awake()
	{
		// Set to 0 while this popup is open and back to 1 in OnCloseButton.
		SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);
		scrollView = scrollPanel.GetComponent<UIScrollView>();
		scrollBar = base.transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>();
	}

	private void Start()
	{
		// Drag and stop callbacks drive the MoreStart state that Update polls.
		scrollView.onDragStarted = OnDragStarted;
		scrollView.onStoppedMoving = OnStoppedMoving;
		scrollView.ResetPosition();
	}

	private void Update()
	{
		if (isCountDownFlag)
		{
			CountDown();
		}
		// Example: once a drag has started and the bar reaches its end, the 21st counted frame
		// pushes the counter past 20 and readMore runs. readMore leaves dragStart at once, so it
		// fires only once per cycle.
		if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1f)
		{
			_dragvalueCount++;
		}
		if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > 20)
		{
			readMore();
		}
	}

	public void CountDown()
	{
		// Hours include whole days, so 1 day 2 h 5 m shows 26 hours. Once the difference turns
		// negative, the flag stops further ticks and the label keeps its last text.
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

	public void ShowUnlimitedTicketPopup(int unlimitedTicketId, int titleId = 0)
	{
		// The title lookup runs even for the default titleId of 0, but the TitleName label is
		// shown only when titleId is positive and a title was found.
		isRoll = false;
		mStoryGrid = scrollPanel.Find("StoryGrid");
		mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
		charaNameFilterList = new List<string>();
		charaIdFilterList = new List<int>();
		sortPullDownBase = base.transform.Find("SortPullDownBase/SortPullDown");
		MTitleDto dto = MasterDao.MTitleDao.GetDto(titleId);
		if (titleId > 0 && dto != null)
		{
			base.transform.Find("TitleName").GetComponent<UILabel>().text = dto.Name;
		}
		else
		{
			base.transform.Find("TitleName").gameObject.SetActive(false);
		}
		StartCoroutine(ShowStoryPopupTask(unlimitedTicketId, titleId));
	}

	private IEnumerator ShowStoryPopupTask(int unlimitedTicketId, int titleId)
	{
		// Every child stays hidden until the story data request completes.
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(value: false);
		}
		yield return StartCoroutine(UnlimitedTicketStoryListDao.Using(new Dictionary<string, object>
		{
			{
				"m_unlimited_ticket_id",
				unlimitedTicketId
			},
			{
				"m_title_id",
				titleId
			}
		}));
		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
		UnlimitedTicketFinishPopup();
		// Children tagged Tutorial stay hidden unless the first-time tutorial flag is set. In that
		// case every child, tutorial ones included, ends up active.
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
		// The pull-down is filled before the change handler is attached.
		SetPopupList(titleId);
		EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
		SetCountDownLabel();
	}

	private void UnlimitedTicketFinishPopup()
	{
		// Runs only when the ticket status is 2. It closes the top popup twice, then offers the
		// shop on its unlimited ticket tab or a closing message. The interval is padded to two
		// digits: 3 becomes "03:00:00".
		if (UserDao.UnlimitedTicketInfo == null || UserDao.UnlimitedTicketInfo.TicketUseStatus != 2)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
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

	public void SetStoryList()
	{
		mSortArrowTween = base.transform.Find("SortPullDownBase/SortPullDown/Arrow").GetComponent<TweenRotation>();
		base.transform.Find("TitleLabel").GetComponent<UILabel>().text = UserDao.UnlimitedTicketInfo.TicketName;
		// The saved filter is a pull-down index whose entry 0 is "all", so index n maps to
		// charaIdFilterList[n-1]. For example, index 2 uses charaIdFilterList[1]. Index 0, or any
		// index past the list, queries with charaId 0.
		int num = SessionData.Get<int>(SessionDataKey.UNLIMITED_TICKET_FILTER_ID);
		int charaId = 0;
		if (num > 0 && charaIdFilterList.Count >= num)
		{
			charaId = charaIdFilterList[num - 1];
		}
		storyList = UnlimitedTicketStoryListDao.GetUnlimitedTicketStoryIdListByCharaId(charaId);
		if (storyList.Count > 0)
		{
			// Only the first batch is built here. With 40 stories, 27 appear now and readMore adds
			// the other 13.
			int num2 = 27;
			if (num2 > storyList.Count)
			{
				num2 = storyList.Count;
			}
			for (int i = 0; i < num2; i++)
			{
				int storyId = storyList[i];
				// Missing stories are skipped inside CreateStoryButton, but the index still
				// advances, so later buttons keep their list positions.
				CreateStoryButton(MasterDao.MGstoryDao.GetDto(storyId), storyListIdx);
				storyListIdx++;
			}
		}
		// Non-animated reposition so the new buttons snap into place.
		mStoryGridClass.animateSmoothly = false;
		mStoryGridClass.Reposition();
	}

	public void SetCountDownLabel()
	{
		mUnlimitedTicket = base.transform.Find("UnlimitedTicketLabel");
		mUnlimitedTicket.GetComponent<UILabel>().text = "00:00:00";
		// Only status 1 starts the countdown. Any other status leaves "00:00:00". Both times are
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
	/// Clones the StoryButtonBase template into the grid and does nothing if the story or its title
	/// is missing. The name is the index padded to three digits, or 999 minus it: index 5 gives
	/// "005", or "994" when descending. Label and gradient take the title's colours, a click passes
	/// GstoryId to OnTapStory, and the image loads lazily, hiding the spinner and starting a fade
	/// when it arrives.
	/// </summary>
	private void CreateStoryButton(MGstoryDto storyDto, int index)
	{
		if (storyDto == null)
		{
			return;
		}
		MTitleDto dto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
		if (dto == null)
		{
			return;
		}
		GameObject gameObject = scrollPanel.Find("StoryButtonBase").gameObject;
		GameObject storyObject = UnityEngine.Object.Instantiate(gameObject, mStoryGrid);
		bool newStoryFlag = storyDto.NewStoryFlag;
		if (isSortAscending)
		{
			storyObject.name = index.ToString("000");
		}
		else
		{
			storyObject.name = (999 - index).ToString("000");
		}
		storyObject.transform.localScale = new Vector3(1f, 1f, 1f);
		storyObject.SetActive(value: true);
		UILabel component = storyObject.transform.Find("Label").GetComponent<UILabel>();
		component.text = storyDto.Name;
		component.color = dto.TextColor1;
		storyObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = dto.BgColor1;
		storyObject.transform.Find("NewBand").gameObject.SetActive(newStoryFlag);
		EventDelegate eventDelegate = new EventDelegate(this, "OnTapStory");
		eventDelegate.parameters[0].value = storyDto.GstoryId;
		storyObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		storyObject.AddComponent<LazyLoadTexture>().SetUrl(storyDto.ImgUrl, delegate(Texture2D texture)
		{
			storyObject.transform.Find("Texture/Loading").gameObject.SetActive(value: false);
			storyObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			storyObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		});
	}

	/// <summary>
	/// An empty selection is ignored, and a name not in the list falls back to index 0. The index
	/// is saved to session, where SetStoryList reads it back.
	/// </summary>
	public void OnChangePullDown()
	{
		if (UIPopupList.current.value != "")
		{
			currentFilter = charaNameFilterList.IndexOf(UIPopupList.current.value);
			currentFilter = ((currentFilter != -1) ? currentFilter : 0);
			SessionData.Set(SessionDataKey.UNLIMITED_TICKET_FILTER_ID, currentFilter);
			// The grid and the batch position are cleared before the rebuild, so the filtered list
			// starts again from its first story.
			NGUITools.DestroyChildren(mStoryGrid);
			storyListIdx = 0;
			SetStoryList();
			scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Builds two parallel lists: names with "all" at index 0, and character ids offset by one. A
	/// character is added once, in master-list order, and only if
	/// UnlimitedTicketStoryListDao.CharaIdList contains it. An empty master list starts the error
	/// scene coroutine, but this method keeps running.
	/// </summary>
	private void SetPopupList(int titleId)
	{
		sortCharaName = sortPullDownBase.GetComponent<UIPopupList>();
		sortCharaName.Clear();
		charaNameFilterList.Clear();
		charaIdFilterList.Clear();
		mMcharaDtoList = MasterDao.MCharaDao.GetDtoListTitle(titleId);
		if (mMcharaDtoList == null || mMcharaDtoList.Count <= 0)
		{
			StartCoroutine(CommonSceneManager.ErrorScene());
		}
		string value = "";
		sortCharaName.AddItem(Message.AllPullDown);
		charaNameFilterList.Add(Message.AllPullDown);
		IList<int> charaIdList = UnlimitedTicketStoryListDao.CharaIdList;
		foreach (MCharaDto item in mMcharaDtoList)
		{
			if (charaIdList == null || charaIdList.Count <= 0)
			{
				continue;
			}
			foreach (int item2 in charaIdList)
			{
				if (item2 == item.CharaId)
				{
					sortCharaName.AddItem(item.Name);
					charaNameFilterList.Add(item.Name);
					charaIdFilterList.Add(item.CharaId);
					break;
				}
			}
		}
		// The current filter index picks the entry to show as selected.
		value = charaNameFilterList[currentFilter];
		sortCharaName.Set(value);
	}

	public void OnTapStory(int storyId)
	{
		// Records the route before the detail popup opens.
		EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_UNLIMITED_TICKET_POPUP);
		StoryDetailPopup component = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>();
		component.ShowStoryDetailPopup(storyId);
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

	/// <summary>
	/// A drag right after a finished batch passes through none into dragStart in one call. A drag
	/// while a batch is displaying changes nothing.
	/// </summary>
	private void OnDragStarted()
	{
		if (MoreStart == SCROLL_STATUS.displayFinish)
		{
			MoreStart = SCROLL_STATUS.none;
		}
		if (MoreStart == SCROLL_STATUS.none)
		{
			MoreStart = SCROLL_STATUS.dragStart;
		}
	}

	/// <summary>
	/// Stopping after a finished batch re-arms the cycle, so the next drag can load again.
	/// </summary>
	private void OnStoppedMoving()
	{
		if (MoreStart == SCROLL_STATUS.displayFinish)
		{
			MoreStart = SCROLL_STATUS.none;
		}
	}

	/// <summary>
	/// If every story is shown, the cycle ends at once. Otherwise the loading panel appears and the
	/// batch is built 0.5 s later through Invoke.
	/// </summary>
	private void readMore()
	{
		MoreStart = SCROLL_STATUS.displaying;
		if (storyListIdx >= storyList.Count)
		{
			MoreStart = SCROLL_STATUS.displayFinish;
			return;
		}
		CommonWebRequest.GetLoadingPanel().Visible(700);
		Invoke("readMoreStoryList", 0.5f);
	}

	private void readMoreStoryList()
	{
		// Example: position 27 with 40 stories gives an end of 54, capped to 40, so 13 buttons are
		// built.
		int num = storyListIdx + 27;
		if (num > storyList.Count)
		{
			num = storyList.Count;
		}
		for (int i = storyListIdx; i < num; i++)
		{
			int num2 = storyList[i];
			if (MasterDao.MGstoryDao.GetDto(num2) == null)
			{
				Debug.LogError(num2);
			}
			CreateStoryButton(MasterDao.MGstoryDao.GetDto(num2), storyListIdx);
			storyListIdx++;
		}
		mStoryGridClass.animateSmoothly = false;
		mStoryGridClass.Reposition();
		// displayFinish is cleared back to none by the next stop or drag.
		MoreStart = SCROLL_STATUS.displayFinish;
		CommonWebRequest.GetLoadingPanel().Invisibul();
	}

	private void resetMoreDisplayCount()
	{
		storyListIdx = 0;
	}
}
