/*
 * Runs the home screen. Awake finds the scene's objects by hierarchy path and resets the data
 * access objects. Start then launches StartTask, which loads master and home data, places the
 * announce banner, shows queued popups (returns from other screens, bonuses, login bonuses,
 * startup web pages) and finally selects a tab. The tab pages sit side by side in one slide
 * container, and ChangeTab tweens between them, creating each tab prefab the first time it is
 * shown. Every frame, Update compares the contents panel's y with scrollPositionBefore, moves the
 * announce panel with the scroll, and fades between the icon button group and the top link button.
 * Many popup sequences move on through close callbacks, so the next popup opens when the current
 * one closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SolteDor;

public class HomeSceneController : MonoBehaviour {
	# region TAB
	// HomeSceneController.TAB nowSelectTabにたどりつけない処理を作らないこと
	public enum TAB {
		/// <summary>
		/// DEFAULT (0) means no tab is chosen yet. OnSelectTab ignores it, and StartTask treats a
		/// stored 0 as "use the server or player-type default".
		/// </summary>
		DEFAULT = 0,
		SEARCH  = 1,
		FREE    = 2,
		NEW     = 3,
		FEATURE = 4,
		RANKING = 5
	}
	// HomeSceneController.TAB HomeSceneController.nowSelectTabにたどりつけない処理を作らないこと
	public static HomeSceneController.TAB nowSelectTab = HomeSceneController.TAB.DEFAULT;
	# endregion

	# region 処理全体
	/// <summary>
	/// The values match a layout row's Category field. CreateTabLayout tests the literal 1 (COMMON)
	/// instead of this enum.
	/// </summary>
	public enum E_HomeLayoutCategoryType {
		COMMON  = 1,
		FREE    = 2,
		NEW     = 3,
		FEATURE = 4,
	}
	/// <summary>
	/// The numbers are the HomeLayoutType ids read from layout rows, so members must keep their
	/// values; the order shown is not numeric (10 comes after 12). HasLayoutType accepts any int
	/// defined here, so a new member lets rows of that type through the filter even before
	/// CreateTabLayout has a branch for it.
	/// </summary>
	public enum E_HomeLayoutType {
		titleLayoutType                = 1,
		storyLayoutType                = 2,
		bannerLayoutType               = 3,
		storyWithBackgroundLayoutType  = 4,
		titleWithCaptionLayoutType     = 5,
		featureStoryLayoutType         = 6,
		smallBannerLayoutType          = 7,
		bundleLayoutType               = 8,
		rankingLayoutType              = 9,
		imageAppealLayoutType          = 11,
		miniScrollBannerLayoutType     = 12,
		dailyFreeLayoutType            = 10,
		story2baseLayoutType           = 13,
		story2baseWithCaptionLayoutType = 14,
		storyListLayoutType            = 15,
		newLayoutType                  = 16,
		allFreeStory                   = 17,
		scenarioChoiceStory            = 18,
		pastReleaseLayoutType          = 19,
		homeRecommend                  = 20
	}
	private static HomeSceneController _Instance;
	/// <summary>
	/// Finds the first HomeSceneController in the scene and caches it, or returns null if there is
	/// none. After the cached object is destroyed, Unity's overloaded null check makes it compare
	/// equal to null, so the next call searches again.
	/// </summary>
	public static HomeSceneController Singleton () {
		if (_Instance == null) {
			_Instance = FindObjectOfType<HomeSceneController>();
		}
		return _Instance;
	}

	private Transform contentsTable;
	private GameObject flickLayoutTable;
	private Transform mainCamera;
	/// <summary>
	/// The index of the next startup popup OpenPopup looks at. It only increases: a close callback
	/// or a skipped entry moves it forward.
	/// </summary>
	private int num = 0; // ポップアップ表示回数
	private Transform scrollPanel;
	private UIScrollBar scrollBar;
	private UIButton topLinkButton;
	private GameObject topLinkObject;
	private bool isShowTopLink;
	private UISprite handle;

	// バナー再配置用
	private float scrollBarValue;
	private float scrollBarValueBase;
	/// <summary>
	/// BannerReposition sets this when the contents move while the spring is not running, and
	/// Update clears it once the y position stops changing. While true, Update calls ShowScrollBar
	/// every frame, and CheckIsScroll stops before hiding anything.
	/// </summary>
	private bool isScroll;
	/// <summary>
	/// Set from outside. While true, CheckIsScroll exits early, so the button group and top link
	/// are not faded out.
	/// </summary>
	private bool isScrollKeywordSearch = false;
	/// <summary>
	/// Set by BannerReposition when the spring's target y is above ScrollSpringVerticalLimit. It
	/// makes ShowScrollBar and HideScrollBar favour the top link button, and HideScrollBar clears
	/// it after applying the final alphas.
	/// </summary>
	[SerializeField]
	private bool isBottomSpring = false;
	public bool IsScrollKeywordSearch
	{
		get { return isScrollKeywordSearch; }
		set { isScrollKeywordSearch = value; }
	}
	public bool IsBottomSpring
	{
		get { return isBottomSpring; }
		set { isBottomSpring = value; }
	}
	/// <summary>
	/// Set when the contents panel's y rises above contentsPositionBase. While no bottom spring is
	/// active, scrolling the other way clears it again.
	/// </summary>
	[SerializeField]
	private bool isScrollDown;
	public bool IsScrollDown
	{
		get { return isScrollDown; }
		set { isScrollDown = value; }
	}

	// TOPボタン表示用
	private GameObject buttonGroupObject;
	private GameObject challengeButtonObject;
	private Transform buttonGroupGrid;
	private GameObject tutorialPanel;
	# endregion

	# region TABの処理
	private Transform tabBar;
	private bool isTabChanging;
	private TweenPosition slideTween;
	private GameObject searchContainer;
	private GameObject freeContainer;
	private GameObject newContainer;
	private GameObject featureContainer;
	private GameObject rankingContainer;
	private GameObject searchTab;
	private GameObject freeTab;
	private GameObject newTab;
	private GameObject featureTab;
	private GameObject rankingTab;
	/// <summary>
	/// Record whether each tab's prefab has already been created inside its container. ChangeTab
	/// creates a prefab only while its flag is false, and ResetHomeTab clears the free, new and
	/// feature flags so those tabs are rebuilt.
	/// </summary>
	private bool isSearchTabDisplay;
	private bool isFreeTabDisplay;
	private bool isNewTabDisplay;
	private bool isFeatureTabDisplay;
	private bool isRankingTabDisplay;
	/// <summary>
	/// Names of optional children under ScrollPanel. ChangeTab shows or hides them only if Find
	/// returns them.
	/// </summary>
	private const string SearchHeaderTabName = "Panel(HeaderTab)";
	private const string NewTitleFilterTabName = "TitleFilter";

	/// <summary>
	/// The tab bar's target positions sit 96 apart, one per tab from search (-192) to ranking
	/// (192). ChangeTab tweens the bar from wherever it is to one of these.
	/// </summary>
	private readonly Vector3 tabTweenPositionSearch = new Vector3(-192, -15f, 0);
	private readonly Vector3 tabTweenPositionFree = new Vector3(-96, -15f, 0);
	private readonly Vector3 tabTweenPositionNew = new Vector3(0, -15f, 0);
	private readonly Vector3 tabTweenPositionFeature = new Vector3(96, -15f, 0);
	private readonly Vector3 tabTweenPositionRanking = new Vector3(192, -15f, 0);
	/// <summary>
	/// The tab pages are 480 apart along x inside SlideContainer, and slideTween moves the
	/// container to the negated x. Example: the new page sits at 960, so sliding to -960 brings it
	/// to 0, the visible spot.
	/// </summary>
	private readonly Vector3 searchContainerPosition = new Vector3(0, -135, 0);
	private readonly Vector3 freeContainerPosition = new Vector3(480, -135, 0);
	private readonly Vector3 newContainerPosition = new Vector3(960, -135, 0);
	private readonly Vector3 featureContainerPosition = new Vector3(1440, -135, 0);
	private readonly Vector3 rankingContainerPosition = new Vector3(1920, -135, 0);

	/// <summary>
	/// The local position given to each tab prefab inside its container when ChangeTab first
	/// creates it.
	/// </summary>
	private readonly Vector3 searchPrefabLoadPosition = new Vector3(0, -135, 0);
	private readonly Vector3 freePrefabLoadPosition = new Vector3(0, 240, 0);
	private readonly Vector3 newPrefabLoadPosition = new Vector3(0, 190, 0);
	private readonly Vector3 featurePrefabLoadPosition = new Vector3(0, 240, 0);
	private readonly Vector3 rankingPrefabLoadPosition = new Vector3(0, 240, 0);
	# endregion

	# region アナウンスバナー関連
	private Transform announcePanel;
	private Transform contentsPanel;
	private SpringPanel scrollSpringPanel;
	/// <summary>
	/// The contents panel's y as last recorded. BannerReposition works out each frame's scroll from
	/// it, and Update treats an equal value as "not scrolling". ChangeTab and MoveScrollTop
	/// overwrite it after moving the panel themselves, so those moves are not read as user scrolls.
	/// </summary>
	private float scrollPositionBefore;
	public float ScrollPositionBefore
	{
		set { scrollPositionBefore = value; }
	}
	/// <summary>
	/// The announce panel's y as captured in Awake, before any scroll moves it. BannerReposition
	/// never pushes the panel below this value.
	/// </summary>
	private float announcePosittionBase;
	public float AnnouncePosittionMoveLimit
	{
		get { return announcePosittionMoveLimit; }
	}
	/// <summary>
	/// Base plus the announce widget's height, computed in Awake. Example: base 300 and height 100
	/// give 400, so the panel can rise by at most its own height.
	/// </summary>
	private float announcePosittionMoveLimit;
	/// <summary>
	/// Kept true between the scroll view's drag start and drag finish (hooked up in Awake).
	/// BannerReposition reads it when the scroll direction reverses.
	/// </summary>
	[SerializeField]
	private bool isOnTap = false;
	public bool IsOnTap
	{
		get { return isOnTap; }
		set { isOnTap = value; }
	}
	/// <summary>
	/// The contents panel's y at Awake. BannerReposition uses it as the rest position for the
	/// spring check and for the downward scroll test.
	/// </summary>
	private float contentsPositionBase;
	/// <summary>
	/// Contents y used as the cut-off in BannerReposition: above it the spring is left running, the
	/// bottom-spring mode can start, and a downward scroll no longer moves the announce panel.
	/// </summary>
	private const float ScrollSpringVerticalLimit = 212f;
	private const int ButtonGroupBgDefaultHeight = 90;
	private const int ButtonGroupBgAddHeight = 75;
	private const int ButtonDefaultWidth = 60;
	private const int ButtonDefaultHeight = 46;
	/// <summary>
	/// Filled by SetFooterBadge from server data and from permanent storage. DateTime.MinValue
	/// means "not known", which both SetFooterBadge and SetButtonIconImage test for.
	/// </summary>
	private DateTime challengeStartDate;
	private DateTime checkedChallengeStartDate;
	private DateTime freeGachaStartDate;
	private DateTime checkedFreeGachaStartDate;
	#endregion

	#region お得な遊び方特集を表示するためのフラグ
	/// <summary>
	/// True until the first ShowScrollBar call, so the first scroll after entering the screen
	/// cannot fade the button group out by way of isScrollDown.
	/// </summary>
	private bool isFirstHomeAccess = true;
	#endregion

	// 小スクロールバー
	private UIScrollBar scrollBarSmall;

	// アニメーションカーブ
	AnimationCurve animCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	# region Awake
	/// <summary>
	/// Awake finds every object it needs by an absolute or relative hierarchy path; if a path is
	/// renamed, the Find returns null and the following dereference throws. It runs before Start,
	/// so all these fields are ready for StartTask.
	/// </summary>
	private void Awake () {
		CommonSceneManager.AwakeScene (Message.HomeSceneName, SelectedFooterButtonType.HOME, true);
		// 画面遷移ログ送信
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "HomeScene", "", "", ""));

		// The common data is reconnected and the home, search tag and master caches are reset
		// before StartTask awaits HomeCommonDao.Using and reads HomeDao.
		HomeCommonDao.ReConnect ();
		HomeDao.Reset ();
		SearchTagDao.Reset ();
		StartCoroutine (SearchTagDao.Using ());

		contentsTable = GameObject.Find ("UIRoot/MainCamera/ScrollPanel/ContentsTable").transform;
		// Each existing child of ContentsTable starts inactive.
		foreach (Transform transform in contentsTable) {
			transform.gameObject.SetActive (false);
		}

		isSearchTabDisplay = false;
		isFreeTabDisplay = false;
		isNewTabDisplay = false;
		isFeatureTabDisplay = false;
		isRankingTabDisplay = false;

		mainCamera = GameObject.Find ("UIRoot/MainCamera").transform;
		scrollPanel = mainCamera.Find ("ScrollPanel");

		// Soft clipping is set here and set again at the end of MoveScrollTop.
		scrollPanel.GetComponent <UIPanel> ().clipping = UIDrawCall.Clipping.SoftClip;

		scrollBar = mainCamera.Find ("ScrollBar").GetComponent <UIScrollBar> ();
		scrollBarValueBase = scrollBar.value;
		scrollBarValue = scrollBar.value;
		// The scroll bar's foreground handle starts hidden, and HideScrollBar hides it again after
		// each fade.
		handle = scrollBar.transform.Find ("ForeGround").GetComponent<UISprite>();
		handle.gameObject.SetActive(false);

		topLinkObject = mainCamera.Find ("TopLinkButton").gameObject;
		topLinkButton = mainCamera.Find ("TopLinkButton/TopLinkButtonBase").GetComponent <UIButton> ();
		// The top link starts inactive. ShowScrollBar and ShowButtonGroupAndHideTopLink activate
		// it again, with its alpha at 0.
		topLinkObject.SetActive(false);

		buttonGroupObject = mainCamera.Find ("IconButtonGroup").gameObject;
		buttonGroupGrid = buttonGroupObject.transform.Find ("Grid");
		tutorialPanel = mainCamera.Find ("HeaderFooterPanel/TutorialPanel").gameObject;

		slideTween = scrollPanel.Find ("ContentsPanel/SlideContainer").GetComponent <TweenPosition> ();
		searchTab = scrollPanel.Find ("Tabs/SearchTab").gameObject;
		freeTab = scrollPanel.Find ("Tabs/FreeTab").gameObject;
		newTab = scrollPanel.Find ("Tabs/NewTab").gameObject;
		featureTab = scrollPanel.Find ("Tabs/FeatureTab").gameObject;
		rankingTab = scrollPanel.Find ("Tabs/RankingTab").gameObject;
		tabBar = scrollPanel.Find ("Tabs/Bar");
		featureTab.transform.Find ("Icon").transform.localPosition = new Vector3(-45f, 2f, 0);

		searchContainer = scrollPanel.Find ("ContentsPanel/SlideContainer/SearchContainer").gameObject;
		freeContainer = scrollPanel.Find ("ContentsPanel/SlideContainer/FreeContainer").gameObject;
		newContainer = scrollPanel.Find ("ContentsPanel/SlideContainer/NewContainer").gameObject;
		featureContainer = scrollPanel.Find ("ContentsPanel/SlideContainer/FeatureContainer").gameObject;
		rankingContainer = scrollPanel.Find ("ContentsPanel/SlideContainer/RankingContainer").gameObject;

		// The announce panel starts hidden. Only CreateBannerLayout, for a bannerLayoutType row,
		// shows it. Its base y is read right away, before any scroll can move it.
		announcePanel = scrollPanel.transform.Find ("Announce");
		announcePanel.gameObject.SetActive(false);
		announcePosittionBase = announcePanel.localPosition.y;
		announcePosittionMoveLimit = announcePosittionBase + (announcePanel.GetComponent <UIWidget> ().height);
		contentsPanel = scrollPanel.Find ("ContentsPanel");
		scrollSpringPanel = contentsPanel.GetComponent <SpringPanel> ();
		contentsPositionBase = contentsPanel.localPosition.y;
		// The drag callbacks keep isOnTap true while a finger drags the contents.
		contentsPanel.GetComponent <UIScrollView> ().onDragStarted += onDragStarted;
		contentsPanel.GetComponent <UIScrollView> ().onDragFinished += onDragFinished;
		scrollBarSmall = mainCamera.Find("ScrollBarSmall").GetComponent <UIScrollBar>();


		// nowSelectTab is static, so it would keep its value across scene loads. Setting it back
		// to DEFAULT keeps ChangeTab's same-tab check from dropping the first selection.
		nowSelectTab = TAB.DEFAULT;
	}
	#endregion

	#region Start
	/// <summary>
	/// Start runs after every Awake in the scene, so the object fields are already set when
	/// StartTask begins.
	/// </summary>
	private void Start () {
		SetTabPosition();
		// SetIconButton adds the daily free button only while this session flag is true.
		SessionData.Set(SessionDataKey.DAILY_FREE_ICON_FLAG, true);

		// Both "popup open" flags start at 0 on each visit. ShowPopupSeeMore and the recommend
		// branch of StartTask set them to 1.
		SessionData.Set(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0);
		SessionData.Set(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 0);

		StartCoroutine (StartTask ());
	}
	#endregion

	/// <summary>
	/// Registered on the scroll view's drag events in Awake.
	/// </summary>
	public void onDragStarted () {
		isOnTap = true;
	}

	public void onDragFinished () {
		isOnTap = false;
	}

	/// <summary>
	/// Runs in order: data loads, banner placement, scene start, then popups for returns from other
	/// screens, subscription and icon buttons, local push scheduling, awaited bonus popups, the
	/// login bonus chain, ticket and bonus-chance popups, and finally tab selection. The steps
	/// after the loads read HomeDao, UserDao and MasterDao, so the loads must stay first.
	/// </summary>
	private IEnumerator StartTask () {

		// Master data is reset only when it has timed out, so that Using fetches it again instead
		// of reusing the cache.
		if(MasterDao.isTimeout())
		{
			MasterDao.Reset();
		}
		// These loads are awaited one after another. The recommend data is loaded only if it is
		// not already done.
		yield return StartCoroutine (MasterDao.Using(true));
		yield return StartCoroutine (HomeCommonDao.Using ()); 
		if (!HomeRecommendDao.IsDone) {
			yield return StartCoroutine (HomeRecommendDao.Using ()); 
		}
		// This one is not awaited. SetFooterBadge runs from the callback whenever the back-user
		// data arrives, which may be after later steps of this coroutine.
		StartCoroutine (HomeDao.UsingBackUser(() => {
			SetFooterBadge();
		}));
		SetBannerLayout ();
		StartCoroutine (CommonSceneManager.StartScene ());
		GameObject.Find ("UIRoot/MainCamera/HeaderFooterPanel").GetComponent <CampaignPanel> ().CheckCampaignBatch ();
		StartCoroutine (GameObject.Find ("UIRoot/MainCamera/HeaderFooterPanel").GetComponent <HeaderFooterPanel> ().ShowTutorialInfo ());

		// A one-time flag: it is cleared before the shop popup opens, so the popup appears on this
		// visit only.
		if (SessionData.Get<int> (SessionDataKey.FINISH_UNLIMITED_TICKET, 0) == 1) {
			SessionData.Set (SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/Shop/ShopPopup"), null);
		}

		ShopPopup shopPopup = FindObjectOfType<ShopPopup>();
		while(shopPopup != null){
			yield return null;
		}

		// Returning from a story opened out of a see-more popup: the start flag and the stored
		// layout id are each cleared once read, and the popup is reopened and awaited. If no such
		// return happened, the saved see-more scroll values are reset to 0.
		if (SessionData.Get<int> (SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_STORY_START_FLAG, 0) == 1) {
			SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_STORY_START_FLAG, 0); // 次回は起動させない
			if (SessionData.Get<int> (SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, 0) > 0) {
				int lay_id = SessionData.Get<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, 0);
				SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, 0);

				// Both feature DAOs must be loaded and the layout row must exist; otherwise
				// nothing opens and the id has still been cleared.
				if (FeatureTabDao.MHomeLayoutBannerDao != null && FeatureTabDao.MHomeLayoutDao != null) {
					MHomeLayoutDto homeLayoutDto = FeatureTabDao.MHomeLayoutDao.GetDtoListLayout (lay_id);
					IList<MHomeLayoutBannerDto> homeLayoutBannerList = FeatureTabDao.MHomeLayoutBannerDao.GetDtoListLayout (lay_id);
					if (homeLayoutDto != null) {
						yield return ShowPopupSeeMore (homeLayoutDto.HomeLayoutType, lay_id, homeLayoutBannerList, popupId : homeLayoutDto.PopupId);
					}

				}
			}
		} else {
			SessionData.Set<float> (SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, 0f);
			SessionData.Set<float> (SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, 0f);
		}

		// Returning from a story opened out of the recommend popup: the flag and layout id are
		// cleared once read, and the open flag is set to 1. The title falls back to an empty
		// string when the id or the layout row is missing, and the popup opens either way.
		if (SessionData.Get<int> (SessionDataKey.HOME_RECOMMEND_POPUP_STORY_START_FLAG, 0) == 1) {
			SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_STORY_START_FLAG, 0); // 次回は起動させない
			SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 1);

			string seemoreTitle = "";
			if (SessionData.Get<int> (SessionDataKey.HOME_RECOMMEND_POPUP_LAYOUT_ID, 0) > 0) {
				int lay_id = SessionData.Get<int>(SessionDataKey.HOME_RECOMMEND_POPUP_LAYOUT_ID, 0);
				SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_LAYOUT_ID, 0);

				if (FeatureTabDao.MHomeLayoutBannerDao != null && FeatureTabDao.MHomeLayoutDao != null) {
					MHomeLayoutDto recommendLayoutDto = FeatureTabDao.MHomeLayoutDao.GetDtoListLayout (lay_id);
					if (recommendLayoutDto != null) {
						seemoreTitle = recommendLayoutDto.DisplayLabel;
					}
				}

			}
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/Home/HomeRecommendPopup"), null).GetComponent <HomeRecommendPopup> ().ShowPopup (seemoreTitle);

		} else {
			// With no return pending, the stored tapped-story id is cleared.
			SessionData.Set(SessionDataKey.HOME_RECOMMEND_POPUP_SCROLL_TAP_GSTORY_ID, 0);
		}
		// ストーリー詳細から帰ってきた場合の処理
		if (SessionData.Get<int> (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1) {
			EventLogDao.SetStoryDetailRoute( EventLogDao.ROUTE_STORY_END );
			SessionData.Set (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
			ShowPopupStoryDetail (SessionData.Get<int> (SessionDataKey.GSTORY_ID));
		}

		// Same as the story-detail return above, but takes its id from MOVIE_GSTORY_ID. Both flags
		// can be set, which opens two detail popups.
		if (SessionData.Get<int> (SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1) {
			EventLogDao.SetStoryDetailRoute( EventLogDao.ROUTE_STORY_END );
			SessionData.Set (SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);
			ShowPopupStoryDetail (SessionData.Get<int> (SessionDataKey.MOVIE_GSTORY_ID));
		}

		// WebViewPopupから帰ってきた場合の処理
		if (SessionData.Get<int> (SessionDataKey.WEBVIEW_POPUP_FLAG, 0) == 1) {
			SessionData.Set (SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
			// The URL is deleted right after it is read, so the web view opens only once.
			string url = SessionData.Get<string> (SessionDataKey.WEBVIEW_URL);
			SessionData.Delete (SessionDataKey.WEBVIEW_URL);
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/WebViewPopup"), null).GetComponent <WebViewPopup> ().SetUrl (url);
		}

		// DialyFreePopupから帰ってきた場合の処理
		if (SessionData.Get<int> (SessionDataKey.DAILY_FREE_POPUP_FLAG, 0) == 1) {
			SessionData.Set (SessionDataKey.DAILY_FREE_POPUP_FLAG, 0);
			ShowPopupDailyFree (SessionData.Get<int> (SessionDataKey.DAILY_FREE_ID));
		}

		// Compares subscription month counts with the last stored values and may show a small
		// message.
		CheckSubscriptionUpdate();

		// SetIconButton builds the icon row. SetTimeLimit then starts the sale countdown that
		// Update runs each frame.
		SetIconButton ();
		SetTimeLimit ();

		// A separate one-time layout id, cleared once read; it reopens a see-more popup and awaits
		// it.
		if (SessionData.Get<int> (SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0) > 0) {
			int lay_id = SessionData.Get<int>(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0);
			SessionData.Set<int>(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0);

			if (FeatureTabDao.MHomeLayoutBannerDao != null && FeatureTabDao.MHomeLayoutDao != null) {
				MHomeLayoutDto homeLayoutDto = FeatureTabDao.MHomeLayoutDao.GetDtoListLayout (lay_id);
				IList<MHomeLayoutBannerDto> homeLayoutBannerList = FeatureTabDao.MHomeLayoutBannerDao.GetDtoListLayout (lay_id);
				if (homeLayoutDto != null) {
					yield return ShowPopupSeeMore (homeLayoutDto.HomeLayoutType, lay_id, homeLayoutBannerList, popupId : homeLayoutDto.PopupId);
				}

			}
		}
		// For each beginner bonus series, any earlier reminder with the same id is cancelled
		// first, so a zero RemindPushTime leaves no reminder and a later visit replaces an older
		// time. The id is 20000000 plus the series id.
		if (HomeDao.BeginnerLoginBonusList != null) {
			foreach (BeginnerLoginBonusDto beginnerLoginBonusDto in HomeDao.BeginnerLoginBonusList) {
				int seriesID = beginnerLoginBonusDto.BeginnerBonusSeriesId;
				LocalPushHelper.CancelLocalPush (20000000 + seriesID);
				int pushTime = beginnerLoginBonusDto.RemindPushTime;
				if (beginnerLoginBonusDto.RemindPushTime != 0) {
					LocalPushHelper.ReserveLocalPush (Message.LocalPushRemindBeginnerBonus, beginnerLoginBonusDto.RemindPushTime, 20000000 + seriesID);
				}
			}
		}

		// Each comeback series uses two ids: 1000000 plus the series id for the comeback push and
		// 10000000 plus the series id for the reminder. Example: series 5 uses 1000005 and
		// 10000005. Each id is cancelled, then reserved again only when its time is non-zero.
		if (HomeDao.ComeBackBonusList != null) {
			foreach (ComeBackBonusDto comeBackBonusDto in HomeDao.ComeBackBonusList) {
				int seriesID = comeBackBonusDto.ComebackBonusSeriesId;
				LocalPushHelper.CancelLocalPush (1000000 + seriesID);
				LocalPushHelper.CancelLocalPush (10000000 + seriesID);
				int pushTime = comeBackBonusDto.ComebackPushTime;
				if (comeBackBonusDto.ComebackPushTime != 0) {
					LocalPushHelper.ReserveLocalPush (Message.LocalPushComeBack, comeBackBonusDto.ComebackPushTime, 1000000 + seriesID);
				}
				pushTime = comeBackBonusDto.RemindPushTime;
				if (comeBackBonusDto.RemindPushTime != 0) {
					LocalPushHelper.ReserveLocalPush (Message.LocalPushRemindComeBack, comeBackBonusDto.RemindPushTime, 10000000 + seriesID);
				}
			}
		}
		// These three are awaited in turn, so each group's popups close before the next group
		// opens.
		yield return ShowPlayPointPopup ();
		yield return StartBeginnerLoginBonus ();
		yield return StartComeBackBonus ();

		// The login bonus chain, which continues into StartPopup and the startup popups, runs only
		// when GetDtoTutorialDisplay returns false for FirstLaunchApp.
		if(!UserDao.GetDtoTutorialDisplay(TutorialType.FirstLaunchApp)){
			CheckLoginBonus();
		}

		// If any notification of action type 1 exists, a permanent flag is stored as "1".
		IList<NotificationDto> notification_n = HomeDao.NotificationListActionType (1);
		if (notification_n != null && notification_n.Count != 0) {
			VCPermanentData.SetData ("FOOTER_INFO_NEWS_POPUP_FLAG", "1");
		}
		GameObject.Find ("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
		UnlimitedTicketFinishPopup();
		BonusChancePopup ();

		if (UserDao.TimeSaleGstoryList.Count > 0) {
			StartCoroutine(SetSalePopup());
		}

		// Restores the last tab from the session, or picks a default. The stored int is cast
		// without a range check, and OnSelectTab ignores anything outside 1 to 5. Example: stored
		// 0, player type 1 and DefaultTabType 0 lead to OnSelectTab(2), the free tab. Player type
		// 2 uses VoluserTabType, falling back to 3, the new tab.
		int prevSelectTab = SessionData.Get<int>(SessionDataKey.HOME_SELECT_TAB, 0);
		TAB prevTab = (TAB)(Enum.ToObject(typeof(TAB), prevSelectTab));
		if(prevTab == TAB.DEFAULT){
			if (UserDao.PlayerType==2){
				if(HomeDao.VoluserTabType != 0){
					OnSelectTab(HomeDao.VoluserTabType); 
				}else{
					OnSelectTab(3); // 新作タブ
				}
			}else{
				if(HomeDao.DefaultTabType != 0){
					OnSelectTab(HomeDao.DefaultTabType); 
				}else{
					OnSelectTab(2); // 無料タブ
				}
			}
		}else{
			OnSelectTab((int)prevTab);
		}
	}

	#region 新着情報表示用
	/// <summary>
	/// バナーレイアウトを配置する
	/// </summary>
	public void SetBannerLayout () {
		// Both null checks log an error and place nothing.
		if (HomeDao.MHomeLayoutDao == null) {
			Debug.LogError ("MHomeLayoutList is null");
			return;
		}

		IList<MHomeLayoutDto> layoutDtoList = HomeDao.MHomeLayoutDao.GetDtoList ();
		if (layoutDtoList == null) {
			Debug.LogError ("MHomeLayoutList is null");
			return;
		}

		// loop_cnt counts only rows whose type HasLayoutType accepts, and is passed on as the
		// index.
		int loop_cnt = 0;
		foreach (MHomeLayoutDto layoutDto in layoutDtoList) {
			if (HasLayoutType(layoutDto.HomeLayoutType)) {
				CreateBannerLayout (loop_cnt, layoutDto);
				loop_cnt++;
			}
		}
	}

	/// <summary>
	/// Only bannerLayoutType rows do anything here. The index and most of the fields read below are
	/// not used. Each banner row shows the announce panel and passes it HomeDao's full announce
	/// banner list and the row.
	/// </summary>
	public void CreateBannerLayout (int index, MHomeLayoutDto homeLayoutDto) {
		int homeLayoutId = homeLayoutDto.HomeLayoutId;
		int layoutType = homeLayoutDto.HomeLayoutType;
		string name = homeLayoutDto.Name;
		string displayLabel = homeLayoutDto.DisplayLabel;
		int sortNumber = homeLayoutDto.SortNumber;
		int popupId = homeLayoutDto.PopupId;
		string iconImagePath = homeLayoutDto.IconImagePath;

		if (layoutType == (int)E_HomeLayoutType.bannerLayoutType) {
			//アナウンスパネルを表示
			announcePanel.gameObject.SetActive(true);
			IList<MAnnounceBannerDto> bannerItem = HomeDao.MAnnounceBannerDao.GetDtoList();
			announcePanel.GetComponent<AnnounceContainer>().setBanner(homeLayoutId, bannerItem);
			announcePanel.GetComponent<AnnounceContainer>().SetLayoutData(homeLayoutDto);
		}
	}

	/// <summary>
	/// タブ内レイアウトを配置する
	/// </summary>
	/// <returns>The title layout.</returns>
	public IEnumerator CreateTabLayout (
		MHomeLayoutDto homeLayoutDto,
		UITable attachTable,
		MHomeLayoutBannerDao homeLayoutBannerDao,
		MAnnounceBannerDao announceBannerDao,
		MFeatureGroupDao featureGroupDao,
		MFeatureListDao featureListDao,
		MHomeLayoutBannerDao homeScenarioChoiceBannerDao
	) {
		// Builds one layout block for a layout row under attachTable. Each branch loads a prefab
		// from Resources, adds it as an NGUI child, names it by sort number and fills it. If a
		// branch's required DAO is null, it exits at once, with no child added and no Reposition.
		// A defined type without a branch (rankingLayoutType) adds nothing but still reaches the
		// Reposition at the end.
		int homeLayoutId = homeLayoutDto.HomeLayoutId;
		int layoutType = homeLayoutDto.HomeLayoutType;
		int category = homeLayoutDto.Category; // 1:共通 2:無料タブ 3:新着タブ 4:特集タブ
		string name = homeLayoutDto.Name;
		string displayLabel = homeLayoutDto.DisplayLabel;
		int sortNumber = homeLayoutDto.SortNumber;
		int popupId = homeLayoutDto.PopupId;
		string iconImagePath = homeLayoutDto.IconImagePath;
		string bannerImagePath = homeLayoutDto.BannerImagePath;

		IList<MHomeLayoutBannerDto> bannerItem = new List<MHomeLayoutBannerDto>();
		IList<MAnnounceBannerDto> announceItem = new List<MAnnounceBannerDto>();

		// Types not defined in E_HomeLayoutType stop here, before any object is created.
		if (!HasLayoutType(layoutType)) {
			yield break;
		}

		GameObject prefab;
		GameObject titleContainer;
		// The child's name holds its sort order as text. Zero padding makes string order match
		// number order ("0010" after "0007"), and common rows become "0000_" plus the number, so
		// "0000_0007" orders before "0005" wherever children are ordered by name.
		string zeroPaddingSortNumber = sortNumber.ToString ("0000");
		// タブ共通の場合ソート番号に"0000_"を付与する。
		if ( category == 1){
			zeroPaddingSortNumber = "0000_" + sortNumber.ToString ("0000");
		}
		GameObject targetObject = attachTable.gameObject;

		// 作品カテゴリバナー
		if(layoutType == (int)E_HomeLayoutType.titleLayoutType){

			// Title rows need the layout banner DAO. Their banner items are filtered by this row's
			// layout id.
			if (homeLayoutBannerDao == null) {
				yield break;
			}
			prefab = Resources.Load ("Prefabs/Scene/Home/Layout/Title") as GameObject;
			titleContainer = NGUITools.AddChild (targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<TitleContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, bannerItem);
			titleContainer.GetComponent<TitleContainer>().SetLayoutData(homeLayoutDto);

			//オススメランキング
		}else if(layoutType == (int)E_HomeLayoutType.storyLayoutType){
			if(homeLayoutBannerDao == null){
				yield break;
			}
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Story") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);

			titleContainer.name = zeroPaddingSortNumber;
			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<StoryContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, bannerItem);
			titleContainer.GetComponent<StoryContainer>().SetLayoutData(homeLayoutDto);

		//アナウンスバナー
		}else if(layoutType == (int)E_HomeLayoutType.bannerLayoutType){

			if (announceBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Announce") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			announceItem = announceBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<AnnounceContainer>().setBanner(homeLayoutId, announceItem);
			titleContainer.GetComponent<AnnounceContainer>().SetLayoutData(homeLayoutDto);

		//背景付きのストーリー表示カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.storyWithBackgroundLayoutType){

			if (homeLayoutBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/BgImageStory") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			// Unlike the plain story block, the background variant also receives the row's
			// ImagePath.
			titleContainer.GetComponent<BgImageStoryContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, homeLayoutDto.ImagePath, popupId, iconImagePath, bannerItem);
			titleContainer.GetComponent<BgImageStoryContainer>().SetLayoutData(homeLayoutDto);

		//縦型のタイトル表示カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.titleWithCaptionLayoutType){

			if (homeLayoutBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/CaptionTitle") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<CaptionTitleContainer>().SetLayout(homeLayoutId, displayLabel, homeLayoutDto.ImagePath, iconImagePath, bannerItem);
			titleContainer.GetComponent<CaptionTitleContainer>().SetLayoutData(homeLayoutDto);

			//お得な遊び方カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.featureStoryLayoutType){

			// Needs both feature DAOs. The groups are taken for this layout id, while the feature
			// lists are the DAO's full dictionary.
			if (featureGroupDao == null || featureListDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Feature") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			IDictionary <int, IList<MFeatureGroupDto>> fDic = new Dictionary<int, IList<MFeatureGroupDto>>();
			IDictionary <int, IList<MFeatureListDto>> flDic = new Dictionary<int, IList<MFeatureListDto>>();

			fDic = featureGroupDao.GetHomeLayoutDtoList(homeLayoutId);
			flDic = featureListDao.GetDtoList();

			titleContainer.GetComponent<FeatureContainer>().SetFeatureLayout(homeLayoutId, displayLabel, iconImagePath, fDic, flDic);
			titleContainer.GetComponent<FeatureContainer>().SetLayoutData(homeLayoutDto);

			//小さなサイズのアナウンスバナーカテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.smallBannerLayoutType){

			if (announceBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/SmallAnnounce") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			announceItem = announceBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<SmallAnnounceContainer>().setBanner(homeLayoutId, announceItem);
			titleContainer.GetComponent<SmallAnnounceContainer>().SetLayoutData(homeLayoutDto);

		//バンドルカテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.bundleLayoutType){
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Bundle") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			titleContainer.GetComponent<BundleContainer>().SetHomeBanner(homeLayoutId, popupId, displayLabel, iconImagePath);
			titleContainer.GetComponent<BundleContainer>().SetLayoutData(homeLayoutDto);

			//本日無料カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.dailyFreeLayoutType){

			// The free layout DAO is given this row first, and its DailyFree data is read right
			// after.
			HomeFreeLayoutDao.SetLayoutData(homeLayoutDto);
			NewDailyFreeInfoDto newInfo = HomeFreeLayoutDao.DailyFree.newDailyFreeInfo;
			IList<DailyFreeListDto> listDto = HomeFreeLayoutDao.DailyFree.dailyFreeList;

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/DailyFree") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			titleContainer.GetComponent<DailyFreeContainer>().SetBanner(displayLabel, iconImagePath, newInfo, listDto);
			titleContainer.GetComponent<DailyFreeContainer>().SetLayoutData(homeLayoutDto);

			//画像訴求
		}else if(layoutType == (int)E_HomeLayoutType.imageAppealLayoutType){

			// Image appeal rows need both DAOs, but only the announce items are passed on.
			if (announceBannerDao == null || homeLayoutBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/ImageAppeal") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			announceItem = announceBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<ImageAppealContainer>().SetBanner(displayLabel, iconImagePath, announceItem);
			titleContainer.GetComponent<ImageAppealContainer>().SetLayoutData(homeLayoutDto);

			//ミニスクロールバナー
		}else if(layoutType == (int)E_HomeLayoutType.miniScrollBannerLayoutType){

			if (announceBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/MiniScrollBanner") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			announceItem = announceBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<MiniScrollBannerContainer>().setBanner(homeLayoutId, displayLabel, iconImagePath, announceItem);
			titleContainer.GetComponent<MiniScrollBannerContainer>().SetLayoutData(homeLayoutDto);

		//話選択(初心者向け)カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.story2baseLayoutType){

			if (homeLayoutBannerDao == null) {
				yield break;
			}
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Story2Base") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			// SetLayoutData runs before SetHomeBanner, and the SetHomeBanner coroutine is awaited,
			// so the final Reposition comes after the container has finished filling.
			titleContainer.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);
			yield return StartCoroutine(titleContainer.GetComponent<Story2BaseContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, bannerItem));

		//話形選択カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.story2baseWithCaptionLayoutType){

			if (homeLayoutBannerDao == null) {
				yield break;
			}

			// Uses the same Story2Base prefab as the type above. The two differ only in the
			// layoutType passed to SetHomeBanner.
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/Story2Base") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			titleContainer.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);
			yield return StartCoroutine(titleContainer.GetComponent<Story2BaseContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, bannerItem));

		//ストーリーリストカテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.storyListLayoutType){

			if (homeLayoutBannerDao == null) {
				yield break;
			}

			prefab = Resources.Load("Prefabs/Scene/Home/Layout/StoryList") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			// Scenario-choice banners are collected by matching HomeLayoutId from the extra DAO.
			// If that DAO is null, the container gets an empty list.
			IList<MHomeLayoutBannerDto> homeScenarioChoiceLayoutBannerList = new List<MHomeLayoutBannerDto> ();
			bannerItem = homeLayoutBannerDao.GetDtoListLayout(homeLayoutId);
			if (homeScenarioChoiceBannerDao != null) {
				foreach (MHomeLayoutBannerDto dto in homeScenarioChoiceBannerDao.GetDtoList()) {
					if (dto.HomeLayoutId == homeLayoutId) {
						homeScenarioChoiceLayoutBannerList.Add (dto);
					}
				}
			}
			titleContainer.GetComponent<StoryListContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, bannerItem, homeScenarioChoiceLayoutBannerList);
			titleContainer.GetComponent<StoryListContainer>().SetLayoutData(homeLayoutDto);

		//新作予定カテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.newLayoutType){
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/HighlyRecommend") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			titleContainer.GetComponent<HighlyRecommendContainer>().SetHomeBanner(homeLayoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutDto);
			titleContainer.GetComponent<HighlyRecommendContainer>().SetLayoutData(homeLayoutDto);

		//無料で体験できるカテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.allFreeStory){
			// Built only when the free story banner DAO on HomeFreeLayoutDao exists; otherwise
			// this type adds nothing.
			if (HomeFreeLayoutDao.MHomeFreeStoryBannerDao != null) {
				prefab = Resources.Load("Prefabs/Scene/Home/Layout/FreeStory") as GameObject;
				titleContainer = NGUITools.AddChild(targetObject, prefab);
				titleContainer.name = zeroPaddingSortNumber;

				titleContainer.GetComponent<FreeStoryContainer>().SetLayoutData(homeLayoutDto);
				yield return StartCoroutine(titleContainer.GetComponent<FreeStoryContainer>().SetFreeStoryLayout(homeLayoutDto, homeLayoutId, layoutType, displayLabel, name, popupId, bannerImagePath));
			}
			//シナリオ選択無料限定版
		}else if(layoutType == (int)E_HomeLayoutType.scenarioChoiceStory){
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/ScenarioChoiceStory") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			titleContainer.GetComponent<ScenarioChoiceStoryContainer>().SetLayoutData(homeLayoutDto);
			yield return StartCoroutine(titleContainer.GetComponent<ScenarioChoiceStoryContainer>().SetScenarioChoiceStoryLayout(homeLayoutDto, homeLayoutId, layoutType, displayLabel, name, popupId, bannerImagePath));

			//過去の期間限定フリーカテゴリ
		}else if(layoutType == (int)E_HomeLayoutType.pastReleaseLayoutType){
			prefab = Resources.Load("Prefabs/Scene/Home/Layout/PastReleaseStory") as GameObject;
			titleContainer = NGUITools.AddChild(targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			titleContainer.GetComponent<PastReleaseStoryContainer>().SetLayoutData(homeLayoutDto);
			yield return StartCoroutine(titleContainer.GetComponent<PastReleaseStoryContainer>().SetHomeBanner(homeLayoutDto, homeLayoutId, layoutType, displayLabel, name, popupId, bannerImagePath));

			//「あなたにおすすめ！」のレイアウト
		} else if (layoutType == (int)E_HomeLayoutType.homeRecommend) {
			prefab = Resources.Load ("Prefabs/Scene/Home/Layout/HomeRecommend") as GameObject;
			titleContainer = NGUITools.AddChild (targetObject, prefab);
			titleContainer.name = zeroPaddingSortNumber;

			// The recommend container is handed the table itself as well as its label and images.
			titleContainer.GetComponent<HomeRecommendContainer> ().SetHomeBanner (displayLabel, homeLayoutDto.ImagePath, iconImagePath, attachTable);
			titleContainer.GetComponent<HomeRecommendContainer> ().SetLayoutData (homeLayoutDto);
		}
		// Waits one frame, then repositions the table so the child just added is laid out.
		yield return null;
		attachTable.Reposition();
	}
	#endregion

	#region VIP更新チェック
	/// <summary>
	/// Two counters follow the same rule, each stored as a string in permanent data. With no stored
	/// value, the current count is saved silently. When the count changes, it is saved, and a
	/// message appears only if it went up. Example: stored "3" and now 4 shows the message and
	/// stores "4"; now 2 stores "2" silently. A count of 0 is skipped entirely.
	/// </summary>
	private void CheckSubscriptionUpdate () {
		if(0 < UserDao.SubscriptionContinuedMonths){
			string prevMonth = VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK");
			// An empty stored string means this counter has not been recorded yet. int.Parse below
			// expects a number in any non-empty value.
			if(prevMonth.Length <= 0){
				VCPermanentData.SetData("SUBSCRIPTION_MONTH_CHECK", UserDao.SubscriptionContinuedMonths.ToString());
			} else {
				int iPrevMonth = int.Parse(prevMonth);
				if(iPrevMonth != UserDao.SubscriptionContinuedMonths){
					if(iPrevMonth < UserDao.SubscriptionContinuedMonths){
						CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.VipUpdate, UserDao.SubscriptionContinuedMonths));
					}
					VCPermanentData.SetData("SUBSCRIPTION_MONTH_CHECK", UserDao.SubscriptionContinuedMonths.ToString());
				}
			}
		}

		if(0 < UserDao.NewSubscriptionContinuedMonths){
			string prevMonth = VCPermanentData.GetData("NEW_SUBSCRIPTION_MONTH_CHECK");
			if(prevMonth.Length <= 0){
				VCPermanentData.SetData("NEW_SUBSCRIPTION_MONTH_CHECK", UserDao.NewSubscriptionContinuedMonths.ToString());
			} else {
				int iPrevMonth = int.Parse(prevMonth);
				if(iPrevMonth != UserDao.NewSubscriptionContinuedMonths){
					if(iPrevMonth < UserDao.NewSubscriptionContinuedMonths){
						CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.VipUpdate, UserDao.NewSubscriptionContinuedMonths));
					}
					VCPermanentData.SetData("NEW_SUBSCRIPTION_MONTH_CHECK", UserDao.NewSubscriptionContinuedMonths.ToString());
				}
			}
		}
	}

	#endregion
	#region アイコンボタン配置
	/// <summary>
	/// アイコンボタンを配置する
	/// </summary>
	public void SetIconButton () {
		// Clears the icon row, then adds the daily free, vote and sale buttons only when their
		// conditions hold. Every button comes from the same IconButton prefab and is told apart by
		// its name.
		if (buttonGroupGrid.GetComponent <UIGrid> ().GetChildList () != null && buttonGroupGrid.GetComponent <UIGrid> ().GetChildList ().Count != 0) {
			foreach (Transform childTransform in buttonGroupGrid.GetComponent <UIGrid> ().GetChildList ()) {
				Component child = (Component)childTransform;
				// Destroy takes effect at the end of the frame, so each child is first detached,
				// which keeps the Reposition below from still counting it.
				child.gameObject.transform.parent = null;
				Destroy (child.gameObject);
			}
		}
		buttonGroupGrid.GetComponent <UIGrid> ().Reposition();

		if (HomeDao.MHomeLayoutDao == null) {
			return;
		}

		IList<MHomeLayoutDto> dtoList = HomeDao.MHomeLayoutDao.GetDtoList ();
		// hasFreeLayout becomes true at the first daily free row whose free list is non-empty, and
		// the check at the top of the loop then stops the loop.
		if (dtoList != null && dtoList.Count != 0) {
			bool hasFreeLayout = false;
			foreach (MHomeLayoutDto dto in dtoList) {
				if (hasFreeLayout) {
					break;
				}
				if (dto.HomeLayoutType == (int)E_HomeLayoutType.dailyFreeLayoutType) {
					if(HomeDao.DailyFree.dailyFreeList.Count > 0){
						hasFreeLayout = true; // 本日無料のレイアウトあり(無料枠が0枚ずつになる場合の対応)
					}
				}
			}
			// The daily free button also needs the session flag set in Start and a non-null
			// newDailyFreeInfo.
			if (hasFreeLayout && SessionData.Get <bool> (SessionDataKey.DAILY_FREE_ICON_FLAG, false)) {
				if(HomeDao.DailyFree.newDailyFreeInfo != null){
					GameObject prefab = Resources.Load ("Prefabs/Scene/Home/IconButton") as GameObject;
					GameObject IconButton = NGUITools.AddChild (buttonGroupGrid.gameObject, prefab);
					IconButton.name = "DailyFreeButton";
					SetButtonIconImage (IconButton , HomeDao.DailyfreeButtonImage, false, false);
					// EventDelegate finds its target by method name, so renaming
					// TapNewDailyFreeButton would silently break the click.
					EventDelegate eventDelegateOC = new EventDelegate (this , "TapNewDailyFreeButton");
					IconButton.GetComponent <UIEventTrigger> ().onClick.Add (eventDelegateOC);
					IconButton.SetActive (true);
				}
			}
		}

		// イベントボタンを追加
		int isWorkEvent = 0;
		// The vote button appears only when ActiveStatusId is non-zero and HomeButtonFlag is 1.
		if(HomeDao.MVoteEventDto != null){
			int activeStatusId = HomeDao.MVoteEventDto.ActiveStatusId;
			isWorkEvent = HomeDao.MVoteEventDto.HomeButtonFlag;
			if(activeStatusId != 0 && isWorkEvent == 1){
				GameObject prefab = Resources.Load ("Prefabs/Scene/Home/IconButton") as GameObject;
				GameObject IconButton = NGUITools.AddChild (buttonGroupGrid.gameObject, prefab);

				IconButton.name = "VoteButton";
				SetButtonIconImage (IconButton, HomeDao.MVoteEventDto.ImgUrl, true, false);

				EventDelegate eventDelegateOC = new EventDelegate (this , "TapVoteHomeButton");
				IconButton.GetComponent <UIEventTrigger> ().onClick.Add (eventDelegateOC);

				// The Fever mark is shown when FeverOdds differs from VOTE_RATE.One and is not 1.
				// If it equals One, feverOdds is forced to 1 and the mark is hidden.
				int feverOdds = 0;
				if (HomeDao.MVoteEventDto.FeverOdds != (int)VOTE_RATE.One) {
					feverOdds = HomeDao.MVoteEventDto.FeverOdds;
				} else {
					feverOdds = 1;
				}

				if(feverOdds != 1){
					IconButton.transform.Find("Fever").gameObject.SetActive(true);;
				}else{
					IconButton.transform.Find("Fever").gameObject.SetActive(false);;
				}

				IconButton.SetActive (true);
			}
		}

		// The sale button is named "SaleButton"; ReloadHomeDao finds it by that name to hide it
		// when the sale list empties.
		if (UserDao.TimeSaleGstoryList.Count > 0) {
			GameObject prefab = Resources.Load ("Prefabs/Scene/Home/IconButton") as GameObject;
			GameObject IconButton = NGUITools.AddChild (buttonGroupGrid.gameObject, prefab);

			IconButton.name = "SaleButton";
			SetButtonIconImage (IconButton , HomeDao.TimeSaleButtonImage, false, false);
			EventDelegate eventDelegateOC = new EventDelegate (this, "TapTimeSaleButton");
			IconButton.GetComponent <UIEventTrigger> ().onClick.Add (eventDelegateOC);
			IconButton.SetActive (true);
		}

		RepositionIconGroup ();
	}

	/// <summary>
	/// Bound by name from SetIconButton.
	/// </summary>
	public void TapTimeSaleButton(){
		CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/StoryTimeSalePopup"), null).GetComponent <StoryTimeSalePopup> ().ShowStoryTimeSale (0);
	}

	/// <summary>
	/// Both times are server strings parsed with the invariant culture, and Parse throws on a bad
	/// format. Clearing isStartSaleFlag lets Update start the countdown.
	/// </summary>
	private void SetTimeLimit(){
		if (UserDao.TimeSaleGstoryList.Count > 0) {
			nowTime = DateTime.Parse (HomeDao.TimeSaleLimitNow, System.Globalization.CultureInfo.InvariantCulture);
			timeLimit = DateTime.Parse (HomeDao.TimeSaleLimit, System.Globalization.CultureInfo.InvariantCulture );
			isStartSaleFlag = false;
		}
	}

	/// <summary>
	/// nowTime begins at the server's "now" and is moved forward locally by Update. Update compares
	/// it with timeLimit.
	/// </summary>
	private DateTime timeLimit;
	private DateTime nowTime;
	private bool isStartSaleFlag;

	/// <summary>
	/// Called once when the countdown expires. ReloadHomeDao calls ReConnect again before loading.
	/// </summary>
	private void ReloadTimeLimit(){
		HomeCommonDao.ReConnect();
		StartCoroutine(ReloadHomeDao());
	}

	/// <summary>
	/// After the reload, a sale list that is still non-empty restarts the countdown with fresh
	/// times. An empty one hides the sale button and tightens the icon row.
	/// </summary>
	private IEnumerator ReloadHomeDao(){
		HomeCommonDao.ReConnect();
		yield return StartCoroutine(HomeCommonDao.Using());
		if (UserDao.TimeSaleGstoryList.Count > 0) {
			nowTime = DateTime.Parse (HomeDao.TimeSaleLimitNow, System.Globalization.CultureInfo.InvariantCulture);
			timeLimit = DateTime.Parse (HomeDao.TimeSaleLimit, System.Globalization.CultureInfo.InvariantCulture);
			isStartSaleFlag = false;
		} else {
			buttonGroupGrid.transform.Find ("SaleButton").gameObject.SetActive (false);
			RepositionIconGroup ();
		}
	}

	/// <summary>
	/// Runs in order: idle check, announce repositioning (which may set isScroll), scroll UI fade,
	/// sale countdown.
	/// </summary>
	void Update(){
		// An unchanged y since BannerReposition last recorded it means the user is not scrolling,
		// so both scroll flags drop.
		if (contentsPanel.localPosition.y == scrollPositionBefore) {
			isScroll = false;
			isScrollDown = false;
		}
		BannerReposition();
		if (isScroll) {
			ShowScrollBar ();
		}
		// Moves the local clock by each frame's deltaTime. When the remaining time turns negative,
		// the flag is set before the reload, so the reload happens once per expiry. Example: limit
		// 12:00:00 and now 11:59:59.5; after half a second the remaining time is exactly 0, not
		// below it, and the reload fires on the next frame.
		if (UserDao.TimeSaleGstoryList.Count > 0 && !isStartSaleFlag) {
			nowTime = nowTime.AddSeconds (1 * UnityEngine.Time.deltaTime);
			TimeSpan ts = timeLimit - nowTime;
			if (ts.TotalHours < 0) { // 時間切れ
				isStartSaleFlag = true;
				ReloadTimeLimit ();
			}
		}
	}

	/// <summary>
	/// アイコンボタンを再配置させる
	/// </summary>
	public void RepositionIconGroup () {
		// Re-lays out the icon grid after buttons are added or hidden.
		buttonGroupGrid.GetComponent <UIGrid> ().Reposition();
	}

	/// <summary>
	/// アイコンボタンの画像を設定する
	/// </summary>
	/// <param name="imageUrl">Image URL.</param>
	private void SetButtonIconImage (GameObject targetObject, string imageUrl, bool isEvent, bool isChallenge) {
		// LazyLoadTexture fetches the image and calls back with the texture. The Icon child then
		// takes the texture's pixel size, moves down by 8 in the event-with-fever case or in the
		// same unchecked-challenge case SetFooterBadge uses, and the whole button fades in through
		// its TweenAlpha.
		targetObject.AddComponent <LazyLoadTexture> ().SetUrl (
			imageUrl,
			(Texture2D texture) => {
				UITexture iconTexture = targetObject.transform.Find ("Icon").GetComponent <UITexture> ();
				iconTexture.width = texture.width;
				iconTexture.height = texture.height;
				// Both cases read live state when the texture arrives: HomeDao.MVoteEventDto for
				// the event case, and the challenge dates filled by SetFooterBadge for the other.
				if((isEvent == true && HomeDao.MVoteEventDto.FeverOdds != (int)VOTE_RATE.One) || (isChallenge && challengeStartDate != DateTime.MinValue && ((checkedChallengeStartDate == DateTime.MinValue) || (checkedChallengeStartDate < challengeStartDate)))){
					iconTexture.transform.localPosition = new Vector3(0f, -8f, 0f);
				}else{
					iconTexture.transform.localPosition = new Vector3(0f, 0f, 0f);
				}
				iconTexture.mainTexture = texture;
				targetObject.GetComponent <TweenAlpha> ().enabled = true;
			}
		);
	}
	#endregion

	#region 再配置
	/// <summary>
	/// バナーを再配置
	/// </summary>
	private void BannerReposition() {
		// スクロールのスプリングが戻す向きに動いている場合に途中で止める
		if (scrollSpringPanel.enabled) {
			// A running spring is stopped partway when the contents sit between their rest y and
			// ScrollSpringVerticalLimit.
			if (contentsPanel.localPosition.y > contentsPositionBase
				&& contentsPanel.localPosition.y < ScrollSpringVerticalLimit) {
				scrollSpringPanel.enabled = false;
			}
		}

		// Y座標変動がないときは何もしない
		if (scrollPositionBefore != contentsPanel.localPosition.y) {
			// A positive vScroll means the contents moved up. Example: from y 100 to 130, vScroll
			// is 30 and the announce panel's candidate y becomes its current y plus 30.
			float vScroll = contentsPanel.localPosition.y - scrollPositionBefore;
			if (vScroll == 0f) {
				return;
			} else {
				// The new y is recorded before any early return below, so each movement is counted
				// only once.
				scrollPositionBefore = contentsPanel.localPosition.y;

				float announceArea = announcePanel.localPosition.y + vScroll;

				// スプリングフラグが立っているときはアナウンス位置の変更はしない
				if (scrollSpringPanel.isActiveAndEnabled) { // Awake時はisFalseがとれないため
					// 下部リストの範囲に入って最初のスクロール時は扱いを切り替える。
					if (scrollSpringPanel.target.y > ScrollSpringVerticalLimit ) {
						// A spring heading past the limit switches on bottom-spring mode, and the
						// announce panel stays where it is.
						isBottomSpring = true;
					}
					return;
				}

				// Marks the frame as a user scroll, so Update shows the scroll UI.
				isScroll = true;

				if (vScroll > 0f) {
					// スクロールする向きは上。
					// スクロールによる位置調整。
					if (scrollPositionBefore > contentsPositionBase) {
						isScrollDown = true;
					}

					// アニメーションでは逆に戻さないため一定位置で止める。
					if (announcePosittionMoveLimit <= announcePanel.localPosition.y) {
						// The panel stops once it has reached its upper limit.
						return;
					}
					// 画面値を超える値なら画面値で止める
					if (announcePosittionMoveLimit < announceArea) {
						// Clamped to the limit. Example: base 300, limit 400, panel at 390 and
						// vScroll 30 give 420, which becomes 400.
						announceArea = announcePosittionMoveLimit;
					}
				} else {
					// スクロールする向きは下。
					// スクロールによる位置調整。
					if (isScrollDown == false && isOnTap) {
						// A downward scroll during a drag, without a prior upward scroll, cancels
						// bottom-spring mode.
						isBottomSpring = false;
					}
					// Outside bottom-spring mode, scrolling down always clears isScrollDown.
					if (isBottomSpring == false) {
						isScrollDown = false;
					}

					// アニメーションでは逆に戻さないため一定位置で止める。
					if (announcePanel.localPosition.y <= announcePosittionBase) {
						// The panel never moves below its base while scrolling down.
						return;
					}
					// While the contents are still above the spring limit, a downward scroll
					// leaves the announce panel alone.
					if (contentsPanel.localPosition.y >= ScrollSpringVerticalLimit) {
						return;
					}
					// もしスクロールによってポジションが元より進んでいたら戻し値で止める
					if (announceArea < announcePosittionBase) {
						// Clamped to the base, the mirror of the upper clamp.
						announceArea = announcePosittionBase;
					}
				}
				// Only y changes; x and z are kept.
				announcePanel.localPosition = new Vector3 (announcePanel.localPosition.x, announceArea, announcePanel.localPosition.z); 
			}
		}
	}
	#endregion

	#region TAB変更
	/// <summary>
	/// Maps an int tab id to the matching tab handler. 0 and unknown ids do nothing. StartTask and
	/// outside callers use this entry point.
	/// </summary>
	public void OnSelectTab (int tabId) {
		switch (tabId) {
			case (int)HomeSceneController.TAB.SEARCH:
				OnSearchTab ();
				break;
			case (int)HomeSceneController.TAB.FREE:
				OnFreeTab ();
				break;
			case (int)HomeSceneController.TAB.NEW:
				OnNewTab ();
				break;
			case (int)HomeSceneController.TAB.FEATURE:
				OnFeatureTab ();
				break;
			case (int)HomeSceneController.TAB.RANKING:
				OnRankingTab ();
				break;
			default:
				break;
		}
	}
	public void OnSearchTab () {
		StartCoroutine(ChangeTab (TAB.SEARCH));
	}
	public void OnFreeTab () {
		StartCoroutine(ChangeTab (TAB.FREE));
	}
	public void OnNewTab () {
		StartCoroutine(ChangeTab (TAB.NEW));
	}
	public void OnFeatureTab () {
		StartCoroutine(ChangeTab (TAB.FEATURE));
	}
	public void OnRankingTab () {
		StartCoroutine(ChangeTab (TAB.RANKING));
	}

	/// <summary>
	/// A change is ignored while another is sliding or when the target is already current.
	/// isTabChanging stays true until the slide finishes, so taps during the animation are dropped.
	/// </summary>
	private IEnumerator ChangeTab (TAB nextTab) {
		if (isTabChanging) {
			yield break;
		}
		// nowSelectTab is updated only after the slide, so during a slide this still compares with
		// the previous tab.
		if (nowSelectTab == nextTab) {
			yield break;
		}
		// Set here and cleared after the wait at the end of the coroutine.
		isTabChanging = true;

		//タブ切り替え時のfooter検索useのスクロールバー復帰の
		if (nowSelectTab == TAB.SEARCH) {
			// Leaving the search tab turns the scroll view back on.
			contentsPanel.GetComponent <UIScrollView> ().enabled = true;
		}

		// The search header is shown only on the search tab.
		Transform searchHeaderTab = scrollPanel.Find (SearchHeaderTabName);
		if (searchHeaderTab != null) {
			if (nextTab == TAB.SEARCH) {
				searchHeaderTab.gameObject.SetActive (true);
			} else {
				searchHeaderTab.gameObject.SetActive (false);
			}
		}

		Transform newTitleFilterTab = scrollPanel.Find (NewTitleFilterTabName);
		if (newTitleFilterTab != null) {
			if (nextTab == TAB.NEW) {
				newTitleFilterTab.gameObject.SetActive (true);
			} else {
				// Leaving the new tab closes its filter panel as well as hiding the filter bar.
				newTitleFilterTab.Find ("FilterPanel").gameObject.SetActive (false);
				newTitleFilterTab.gameObject.SetActive (false);
			}
		}

		// The small scroll bar is attached only on the ranking tab, and only when the announce
		// panel has been pushed to its limit. Other tabs run without a vertical scroll bar.
		if (nextTab == TAB.RANKING) {
			if (this.announcePanel.localPosition.y >= announcePosittionMoveLimit) {
				contentsPanel.GetComponent<UIScrollView> ().verticalScrollBar = scrollBarSmall.GetComponent <UIScrollBar>();;
			} else {
				contentsPanel.GetComponent<UIScrollView> ().verticalScrollBar = null;
			}
		}else {
			contentsPanel.GetComponent<UIScrollView> ().verticalScrollBar = null;
		}

		// Returning to an already created search tab whose stored sub-tab is search switches it
		// back to the title sub-tab first.
		if (nextTab == TAB.SEARCH &&
			isSearchTabDisplay &&
			SessionData.Get <SearchTop.DefaultTab> (SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title) == SearchTop.DefaultTab.search
		) {
			SearchTop.UIController.Singleton().Tab_SwithToTitle();
		}

		#region 前の位置を保存して小さくする
		// Handles the outgoing tab: the slide starts from its page, its colour tweens play in
		// reverse, and its page is hidden. Coming from DEFAULT matches no branch, so
		// slideTween.from keeps its previous value.
		if (nowSelectTab == TAB.SEARCH) {
			slideTween.from = new Vector3 (-searchContainerPosition.x, 0, 0);
			searchTab.GetComponent <TweenColor> ().PlayReverse ();
			searchTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayReverse ();
			searchContainer.SetActive (false);
		} else if (nowSelectTab == TAB.FREE) {
			slideTween.from = new Vector3 (-freeContainerPosition.x, 0, 0);
			freeTab.GetComponent <TweenColor> ().PlayReverse ();
			freeTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayReverse ();
			freeContainer.SetActive (false);
		} else if (nowSelectTab == TAB.NEW) {
			slideTween.from = new Vector3 (-newContainerPosition.x, 0, 0);
			newTab.GetComponent <TweenColor> ().PlayReverse ();
			newTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayReverse ();
			newContainer.SetActive (false);
		} else if (nowSelectTab == TAB.FEATURE) {
			slideTween.from = new Vector3 (-featureContainerPosition.x, 0, 0);
			featureTab.GetComponent <TweenColor> ().PlayReverse ();
			featureTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayReverse ();
			featureContainer.SetActive (false);
		} else if (nowSelectTab == TAB.RANKING) {
			slideTween.from = new Vector3 (-rankingContainerPosition.x, 0, 0);
			rankingTab.GetComponent <TweenColor> ().PlayReverse ();
			rankingTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayReverse ();
			rankingContainer.SetActive (false);
		}
		#endregion

		// Each branch below sets this to the bar position for the incoming tab.
		Vector3 tabTweenPosition = Vector3.zero;

		#region 変更後の処理
		if (nextTab == TAB.SEARCH) {
			tabTweenPosition = tabTweenPositionSearch;
			// Each tab prefab is created once, under its own container, and kept afterwards. Later
			// visits only show the container again.
			if (!this.isSearchTabDisplay) {
				// タブの生成と配置
				GameObject SearchTab = (GameObject)Instantiate (Resources.Load ("Prefabs/Scene/Home/Tab/SearchTab"));
				SearchTab.name = "Search";
				SearchTab.transform.parent = searchContainer.transform;
				SearchTab.transform.localPosition = searchPrefabLoadPosition;
				SearchTab.transform.localScale = new Vector3 (1f, 1f, 1f);
				isSearchTabDisplay = true;
			}


			this.scrollPositionBefore = scrollPanel.Find ("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3 (-searchContainerPosition.x, 0f, 0f);
			searchTab.GetComponent <TweenColor> ().PlayForward ();
			searchTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayForward ();
			searchContainer.SetActive (true);
		} else if (nextTab == TAB.FREE) {
			tabTweenPosition = tabTweenPositionFree;
			if (!isFreeTabDisplay) {
				// タブの生成と配置
				GameObject freeTab = (GameObject)Instantiate (Resources.Load ("Prefabs/Scene/Home/Tab/FreeTab"));
				freeTab.name = "Free";
				freeTab.transform.parent = freeContainer.transform;
				freeTab.transform.localPosition = freePrefabLoadPosition;
				freeTab.transform.localScale = new Vector3 (1f, 1f, 1f);
				isFreeTabDisplay = true;
			} else {
				// The container is activated before FindObjectOfType, which skips inactive
				// objects, so the existing FreeTabContainer can be found and its layout rebuilt.
				freeContainer.SetActive(true);
				FindObjectOfType<FreeTabContainer>().RemakeHomeFreeLayout();
			}

			this.scrollPositionBefore = scrollPanel.Find ("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3 (-freeContainerPosition.x, 0f, 0f);
			freeTab.GetComponent <TweenColor> ().PlayForward ();
			freeTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayForward ();
			freeContainer.SetActive (true);
		} else if (nextTab == TAB.NEW) {
			tabTweenPosition = tabTweenPositionNew;
			if (!this.isNewTabDisplay) {
				// タブの生成と配置
				GameObject newTitle = (GameObject)Instantiate (Resources.Load ("Prefabs/Scene/Home/Tab/NewTab"));
				newTitle.name = "New";
				newTitle.transform.parent = newContainer.transform;
				newTitle.transform.localPosition = newPrefabLoadPosition;
				newTitle.transform.localScale = new Vector3 (1f, 1f, 1f);
				isNewTabDisplay = true;
			}


			this.scrollPositionBefore = scrollPanel.Find ("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3 (-newContainerPosition.x, 0f, 0f);
			newTab.GetComponent <TweenColor> ().PlayForward ();
			newTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayForward ();
			newContainer.SetActive (true);
		} else if (nextTab == TAB.FEATURE) {
			tabTweenPosition = tabTweenPositionFeature;
			if (!this.isFeatureTabDisplay) {
				// タブの生成と配置
				GameObject featureTitle = (GameObject)Instantiate (Resources.Load ("Prefabs/Scene/Home/Tab/FeatureTab"));
				featureTitle.name = "Feature";
				featureTitle.transform.parent = featureContainer.transform;
				featureTitle.transform.localPosition = featurePrefabLoadPosition;
				featureTitle.transform.localScale = new Vector3 (1f, 1f, 1f);
				isFeatureTabDisplay = true;
			}

			this.scrollPositionBefore = scrollPanel.Find ("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3 (-featureContainerPosition.x, 0f, 0f);
			featureTab.GetComponent <TweenColor> ().PlayForward ();
			featureTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayForward ();
			featureContainer.SetActive (true);
		} else if (nextTab == TAB.RANKING) {
			tabTweenPosition = tabTweenPositionRanking;
			if (!isRankingTabDisplay) {
				// タブの生成と配置
				GameObject rankingTitle = (GameObject)Instantiate (Resources.Load ("Prefabs/Scene/Home/Tab/RankingTab"));
				rankingTitle.name = "Ranking";
				rankingTitle.transform.parent = rankingContainer.transform;
				rankingTitle.transform.localPosition = rankingPrefabLoadPosition;
				rankingTitle.transform.localScale = new Vector3 (1f, 1f, 1f);
				isRankingTabDisplay = true;
			}

			this.scrollPositionBefore = scrollPanel.Find ("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3 (-rankingContainerPosition.x, 0f, 0f);
			rankingTab.GetComponent <TweenColor> ().PlayForward ();
			rankingTab.transform.Find ("Icon").GetComponent <TweenColor> ().PlayForward ();
			rankingContainer.SetActive (true);
		}
		#endregion

		// The bar tweens from its current position, so a bar interrupted mid-tween continues from
		// wherever it is.
		tabBar.GetComponent<TweenPosition>().from = tabBar.localPosition;
		tabBar.GetComponent<TweenPosition>().to = tabTweenPosition;
		tabBar.GetComponent<TweenPosition>().ResetToBeginning ();
		tabBar.GetComponent<TweenPosition>().PlayForward ();

		// The drag effect is switched off while the scroll view resets and switched back on
		// afterwards.
		contentsPanel.GetComponent <UIScrollView> ().dragEffect = UIScrollView.DragEffect.None;
		contentsPanel.GetComponent <UIScrollView> ().ResetPosition(); // 位置を戻しておかないとタブしたときおかしな挙動になる
		// Recorded right after the reset, so BannerReposition does not read the jump as a user
		// scroll.
		scrollPositionBefore = contentsPanel.localPosition.y;
		contentsPanel.GetComponent <UIScrollView> ().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
		slideTween.ResetToBeginning ();
		slideTween.PlayForward ();

		// The new tab is committed only after the slide. The value is stored under
		// HOME_SELECT_TAB, which StartTask restores on the next visit.
		yield return new WaitForSeconds(slideTween.duration);
		nowSelectTab = nextTab;
		SessionData.Set(SessionDataKey.HOME_SELECT_TAB, (int)nextTab);

		isTabChanging = false;
		ShowButtonGroupAndHideTopLink();


		// TAPLOG_HOME_TAB_ID is what CallTapJoy later reads to tag banner taps with the tab.
		SessionData.Set(SessionDataKey.TAPLOG_HOME_TAB_ID, (int)nextTab);
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP,SessionData.Get <SceneName> (SessionDataKey.SCENE_NAME).ToString(), "", nextTab.ToString(), ""));
	}
	#endregion

	#region ボタンタップ
	/// <summary>
	/// If today's free item is not yet confirmed, the daily free popup opens with its effect flag
	/// set. Otherwise a yes/no message offers the exchange, and yes runs UseExchangeHeartInfo.
	/// </summary>
	public void TapNewDailyFreeButton () {
		if (!HomeDao.DailyFree.newDailyFreeInfo.IsConfirmFlag) {
			SessionData.Set (SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/DailyFreePopup"), null).GetComponent <DailyFreePopup> ().ShowDailyFreePopup (HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId);
		} else {
			MessagePopup.Format format = new MessagePopup.Format ();
			format.SetButton (
				Message.Yes,
				() => StartCoroutine(UseExchangeHeartInfo(HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId)),
				Message.No,
				() => {
					CommonPopupManager.ClosePopup ();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage (Message.NextCharaMessage, () => {}, 20, format);
		}
	}
	/// <summary>
	/// Both vote keys are deleted and then set again before loading the vote scene, which reads
	/// them from the session.
	/// </summary>
	public void TapVoteHomeButton () {
		SessionData.Delete (SessionDataKey.VOTE_ID);
		SessionData.Delete (SessionDataKey.VOTE_TOP_NAME);
		SessionData.Set (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
		SessionData.Set (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
		StartCoroutine (CommonSceneManager.LoadScene (SceneName.VoteHomeScene));
	}
	#endregion


	#region TAP LOG
	/// <summary>
	/// Sends two logs for a banner tap. mpl holds the id pair from GetParam1 and stays empty when
	/// itemData is null. Ranking items are not logged. homeLayoutDto must be non-null.
	/// </summary>
	public void CallTapJoy(MHomeLayoutDto homeLayoutDto, HomeLayoutBannerItem itemData){
		Dictionary<string, string> mpl = new Dictionary<string, string>();
		if(itemData != null){
			// 各バナー情報を取得する
			mpl = GetParam1(itemData);
		}

		// GetParam1 always returns a new dictionary, so the mpl check passes whenever itemData was
		// given.
		if( homeLayoutDto != null &&
			(itemData == null || itemData._layoutType != HomeSceneController.E_HomeLayoutType.rankingLayoutType) &&
			mpl != null
		){
			int selectTabId = SessionData.Get <int> (SessionDataKey.TAPLOG_HOME_TAB_ID, 0);
			HomeSceneController.TAB prevTab = (HomeSceneController.TAB)(System.Enum.ToObject(typeof(HomeSceneController.TAB), selectTabId));

			// For bannerLayoutType rows (type 3), the API log reports tab 0. prevTab was taken
			// before this change, so the event log still names the real tab.
			if(homeLayoutDto.HomeLayoutType == 3){
				selectTabId = 0;
			}
			// APIログ
			StartCoroutine(LogCallDao.DoLogCallPostAPI(
				string.Format(Message.TapHomeBanner, 
					selectTabId.ToString(), 
					homeLayoutDto.HomeLayoutType,
					homeLayoutDto.HomeLayoutId,
					homeLayoutDto.Name,
					mpl.ContainsKey("idKey") ? mpl["idKey"] : "",
					mpl.ContainsKey("idValue") ? mpl["idValue"] : "",
					SolteDor.VCPlugin.GetPlatformID().ToString()
				),LogCallDao.LOG_TYPE.TAPLOG
			));

			// イベントログ
			string tempBanner = "|tab=" + prevTab + "|layout=" + homeLayoutDto.HomeLayoutId + "|url=" + homeLayoutDto.BannerImagePath + "|";
			// The event log detail is a pipe-separated string such as
			// "|tab=FREE|layout=12|url=...|". The tab appears by its enum name.
			StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BANNER_TAP,SessionData.Get <SceneName> (SessionDataKey.SCENE_NAME).ToString(), "", "banner", tempBanner));
		}
	}

	/// <summary>
	/// Turns a tapped banner item into an "idKey"/"idValue" pair for the log, chosen by layout
	/// type. A missing DTO, a missing master row or an unhandled type leaves the dictionary empty.
	/// </summary>
	private Dictionary <string, string> GetParam1 (HomeLayoutBannerItem itemData) {

		Dictionary <string, string> param = new Dictionary <string, string> ();
		HomeSceneController.E_HomeLayoutType layoutType = itemData._layoutType;
		switch (layoutType) {

		// 作品カテゴリ
		case HomeSceneController.E_HomeLayoutType.titleLayoutType:
		case HomeSceneController.E_HomeLayoutType.titleWithCaptionLayoutType:
			MHomeLayoutBannerDto homeLayoutBannerDto_1 = itemData._homeLayoutBannerDto;
			if (homeLayoutBannerDto_1 != null) {
				int titleId = homeLayoutBannerDto_1.TitleId;
				MTitleDto titleDto = MasterDao.MTitleDao.GetDto (titleId);
				if (titleDto != null) {
					string introImage = titleDto.IntroImgUrl;
					string titleImage = titleDto.ImgUrl;
					string titleName = titleDto.Name;
					param.Add ("idKey", titleId.ToString());
					param.Add ("idValue", titleName);
				}
			}
			break;

		// ストーリーカテゴリ
		case HomeSceneController.E_HomeLayoutType.storyLayoutType:
		case HomeSceneController.E_HomeLayoutType.storyWithBackgroundLayoutType:
			MHomeLayoutBannerDto homeLayoutBannerDto_2 = itemData._homeLayoutBannerDto;
			if (homeLayoutBannerDto_2 != null) {
				int gstoryId = homeLayoutBannerDto_2.GstoryId;
				MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto (gstoryId);
				if (gstoryDto != null) {
					string gstoryName = gstoryDto.Name;
					param.Add ("idKey", gstoryId.ToString());
					param.Add ("idValue", gstoryName);
				}
			}
			break;

		// アナウンスバナー
		case HomeSceneController.E_HomeLayoutType.bannerLayoutType:
		case HomeSceneController.E_HomeLayoutType.smallBannerLayoutType:
		case HomeSceneController.E_HomeLayoutType.imageAppealLayoutType:
		case HomeSceneController.E_HomeLayoutType.miniScrollBannerLayoutType:
			MAnnounceBannerDto announceBannerDto = itemData._announceBannerDto;
			if (announceBannerDto != null) {
				int bannerId = announceBannerDto.HomeAnounceId;
				string bannerImage = announceBannerDto.ImgUrl;
				// Only the file name without folder or extension is logged. Example:
				// "banner/top_01.png" becomes "top_01".
				bannerImage = System.IO.Path.GetFileNameWithoutExtension (bannerImage);
				param.Add ("idKey", bannerId.ToString());
				param.Add ("idValue", bannerImage);
			}
			break;

		//お得な遊び方カテゴリ
		case HomeSceneController.E_HomeLayoutType.featureStoryLayoutType:
			MFeatureGroupDto featureGroupDto = itemData._featureDto;
			if (featureGroupDto != null) {
				int groupId = featureGroupDto.GroupId;
				string image = featureGroupDto.ImageFileName;
				image = System.IO.Path.GetFileNameWithoutExtension (image);
				param.Add ("idKey", groupId.ToString());
				param.Add ("idValue", image);
			}
			break;

		// バンドルカテゴリ
		case HomeSceneController.E_HomeLayoutType.bundleLayoutType:
			MBundleDto bundleDto = itemData._bundleDto;
			if (bundleDto != null) {
				int bundleId = bundleDto.BundleId;
				string bundleName = bundleDto.Name;
				param.Add ("idKey", bundleId.ToString());
				param.Add ("idValue", bundleName);
			}
			break;

		//本日無料カテゴリ
		case HomeSceneController.E_HomeLayoutType.dailyFreeLayoutType:
			DailyFreeListDto dailyFreeDto = itemData._dailyFreeDto;
			if (dailyFreeDto != null) {
				int dailyFreeId = dailyFreeDto.DailyFreeId;
				// For daily free items, the value logged is the item's Name.
				string image = dailyFreeDto.Name;
				param.Add ("idKey", dailyFreeId.ToString());
				param.Add ("idValue", image);
			}
			break;

		default:
			break;
		}
		return param;
	}
	#endregion





	#region ダイアログ
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	private void OpenPopup () {
		// Walks the startup popup list one entry per call, using num, and calls itself again from
		// each close callback. With no DAO or no list, it goes straight to the continue, next free
		// story and score clear chain.
		if (HomeDao.MStartupPopupDao == null) {
			OpenContinuePanel(result => {
				if(!result) {
					OpenNextFreeStoryRecommendPanel(res => { if(!res) {OpenScoreClearPanel();}});
				}
			});
			return;
		}
		// Each entry opens a web view if it has never been shown, or if at least DisplayInterval
		// hours have passed since the stored time. The stored time is refreshed every time the
		// entry is shown.
		IList<MStartupPopupDto> startupPopupList = HomeDao.MStartupPopupDao.GetDtoList ();
		if (startupPopupList == null) {
			OpenContinuePanel(result => {
				if(!result)
				{
					OpenNextFreeStoryRecommendPanel(res => { if(!res) {
						OpenScoreClearPanel();
					}});
				}
			});
			return;
		} else {
			// The session flag is set when the last entry comes up, so later StartPopup calls skip
			// this sequence. With an empty list, Count minus 1 is -1, num 0 equals Count, and the
			// final branch runs without setting the flag.
			if (num == startupPopupList.Count - 1) {
				// 最後の場合開始チェックフラグを立てる
				SessionData.Set (SessionDataKey.STARTUPOPUP_FLAG, true);
			}
			if (num != startupPopupList.Count) {
				if (VCPermanentData.HasKeyAndNullOrEmptyCheck (String.Format ("STARTUP_POPUP_DATA_{0}", startupPopupList [num].StartupPopupId))) {
					string savedDate = VCPermanentData.GetData (String.Format ("STARTUP_POPUP_DATA_{0}", startupPopupList [num].StartupPopupId));
					// Both times are Unix seconds turned into local DateTimes. Convert.ToInt32
					// rounds the hour count to the nearest integer, with halves going to the even
					// number. Example: 5400 seconds apart is 1.5 hours, which rounds to 2 and
					// meets an interval of 2.
					DateTime saveTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
					saveTime = saveTime.AddSeconds (Convert.ToInt32 (savedDate));
					saveTime = saveTime.ToLocalTime();

					DateTime nowTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
					nowTime = nowTime.AddSeconds (HomeDao.NowTimeStamp);
					nowTime = nowTime.ToLocalTime();

					TimeSpan template = new TimeSpan ();
					template = nowTime - saveTime;
					// An entry still within its interval is skipped with no popup, and the next
					// one is tried at once.
					if (Convert.ToInt32 (template.TotalHours) >= startupPopupList [num].DisplayInterval) {
						CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/WebViewPopup"),
							() => {
								num++;
								OpenPopup ();
							}
						).GetComponent <WebViewPopup> ().SetUrl (startupPopupList[num].Url);
						VCPermanentData.SetData (String.Format ("STARTUP_POPUP_DATA_{0}", startupPopupList [num].StartupPopupId), HomeDao.NowTimeStamp.ToString ());
					} else {
						num++;
						OpenPopup ();
					}
				} else {
					CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/WebViewPopup"),
						() => {
							num++;
							OpenPopup ();
						}
					).GetComponent <WebViewPopup> ().SetUrl (startupPopupList[num].Url);
					VCPermanentData.SetData (String.Format ("STARTUP_POPUP_DATA_{0}", startupPopupList [num].StartupPopupId), HomeDao.NowTimeStamp.ToString ());
				}
			} else {
				// Once every entry has been handled, the favorite title, trial end, reward and
				// birthday popups run.
				OpenFavoriteTitlePopup();
				OpenMyroomTrialEndPopup ();
				if ((UserDao.GetRewardInfoList != null) && (UserDao.GetRewardInfoList.Count > 0)) {
					OpenRewardGetPopup(0);
				}
				OpenBirthdayCouponPopup (0);
			}
		}
	}

	/// <summary>
	/// Opens only with a beginner set DTO and both beginner-improvement function flags on. An empty
	/// URL opens nothing. Otherwise it waits until the web view closes.
	/// </summary>
	private IEnumerator OpenBeginnerSetPopup () {
		if (HomeDao.BeginnerSetDto == null) {
			yield break;
		}
		if (!MasterDao.FunctionDao.isEnableBeginnerImprovement () || !MasterDao.FunctionDao.isEnableBeginnerImprovementBeginnerSetPop ()) {
			yield break;
		}

		// The URL comes from the DTO's helper. The empty string is the "no popup" signal.
		string url = BeginnerSetDto.GetBeginnerSetPopupUrl (HomeDao.BeginnerSetDto);
		if (url != "") {
			bool closeFlag = false;
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/WebViewPopup"), () => closeFlag = true).GetComponent <WebViewPopup> ().SetUrl (url);
			while (!closeFlag) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Shows the favorite title list at most once per session, and only when the server flag is on
	/// and some entry in the favorites map has value 1. Whether it shows or not, the continue, next
	/// free story and score clear chain runs afterward: from the popup's close callback, or right
	/// away.
	/// </summary>
	private void OpenFavoriteTitlePopup() {
		bool hasFlag = false;
		// UserDao.TitleFavoriteList is cast to a string-to-object dictionary. Each value goes
		// through Convert.ToInt32.
		if (HomeDao.IsFavoriteTitlePopUpFlag && SessionData.Get<bool>(SessionDataKey.FAVORITE_TITLE_POPUP_FLAG) == false && UserDao.TitleFavoriteList != null) {
			foreach (KeyValuePair<string, object> json in ((Dictionary<string, object>)UserDao.TitleFavoriteList)) {
				int isFavorite = Convert.ToInt32(json.Value);
				if (isFavorite == 1) {
					SessionData.Set<bool>(SessionDataKey.FAVORITE_TITLE_POPUP_FLAG, true);
					CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/FavoriteTitleListPopup"), () => {
						OpenContinuePanel(result => {
							if(!result) {
								OpenNextFreeStoryRecommendPanel(res => { if(!res) {
									OpenScoreClearPanel();
								}});
							}
						});}
					);
					hasFlag = true;
					break;
				}
			}
		}
		if (!hasFlag) {
			OpenContinuePanel(result => {
				if(!result) {
					OpenNextFreeStoryRecommendPanel(res => { if(!res) {
						OpenScoreClearPanel();
					}});
				}
			});
		}
	}

	/// <summary>
	/// Opens when the server flag is on and the stored trial id is missing or differs from
	/// HomeDao.TrialId. Nothing here stores the id.
	/// </summary>
	private void OpenMyroomTrialEndPopup() {
		if (HomeDao.TrialEndHomePopupFlag) {
			if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_TRIAL_END_HOME_POPUP_FLAG") || VCPermanentData.GetData("MYROOM_TRIAL_END_HOME_POPUP_FLAG") != HomeDao.TrialId.ToString()) { // トライアルIDが異なる場合はForced
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup"), null);
			}
		}
	}

	/// <summary>
	/// Reports through the callback whether the continue panel opened: true only when it did. False
	/// is returned when it was already shown this session, an id is 0, the story is missing from
	/// master data, or there is no chapter name. The panel's own callback opens the score clear
	/// panel.
	/// </summary>
	private void OpenContinuePanel(Action<bool> callback) {
		if (!SessionData.Get<bool>(SessionDataKey.CONTINUE_PANLE_OPEN_FLAG)) {
			int gstoryId = HomeDao.LatestContinueGstoryId;
			int titleId = HomeDao.LatestContinueTitleId;
			if(gstoryId == 0 || titleId == 0) {
				callback(false);
				return;
			}

			MGstoryDto gDto = MasterDao.MGstoryDao.GetDto(gstoryId); // 何もかもリリースされてない状態や、ドーナツ状態対策
			if (gDto == null) {
				callback(false);
				return;
			}
			
			string chapter = UserDao.GetContinueScenarioName(titleId);
			if(chapter == "") {
				callback(false);
				return;
			}

			// The session flag is set before the panel is created, so the panel shows once per
			// session.
			SessionData.Set<bool>(SessionDataKey.CONTINUE_PANLE_OPEN_FLAG, true);
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Panel/ContinueStoryPanel"));
			obj.name = "ContinueStoryPanel";
			obj.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
			obj.transform.localScale = new Vector3(1, 1, 1);
			
			obj.GetComponent <ContinueStoryPanel> ().SetData (
				gstoryId, 
				chapter, 
				() => {
					OpenScoreClearPanel();
				}
			);

			callback(true);
		} else {
			callback(false);
		}
	}

	/// <summary>
	/// The same true/false contract as OpenContinuePanel. The data comes from a stored string array
	/// read as story id, title id, title and contents, and both ids are converted with
	/// Convert.ToInt32.
	/// </summary>
	private void OpenNextFreeStoryRecommendPanel(Action<bool> callback) {
		if (!SessionData.Get<bool>(SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG)) {
			string[] nextFreeStoryInfoArray = new string[4];
			if(VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA")) {
				nextFreeStoryInfoArray = VCPermanentData.GetDataArray("NEXT_FREE_STORY_DATA");
			} else {
				callback(false);
				return;
			}

			int gstoryId = System.Convert.ToInt32(nextFreeStoryInfoArray[0]);
			int titleId = System.Convert.ToInt32(nextFreeStoryInfoArray[1]);
			string title = nextFreeStoryInfoArray[2];
			string contents = nextFreeStoryInfoArray[3];

			SessionData.Set<bool>(SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG, true);
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Panel/NextFreeStoryPanel"));
			obj.name = "NextFreeStoryPanel";
			obj.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
			obj.transform.localScale = new Vector3(1, 1, 1);

			obj.GetComponent <NextFreeStoryPanel> ().SetData (
				gstoryId, 
				titleId, 
				title,
				contents,
				() => {
					OpenScoreClearPanel();
				}
			);

			callback(true);
		} else {
			callback(false);
		}
	}

	/// <summary>
	/// Runs an action after a delay in seconds, using scaled time.
	/// </summary>
	private IEnumerator DelayMethod(float waitTime, Action action) {
		yield return new WaitForSeconds(waitTime);
		action();
	}

	/// <summary>
	/// A non-empty login bonus list starts StartLoginBonus half a second later. Otherwise
	/// StartPopup runs at once.
	/// </summary>
	public void CheckLoginBonus () {
		if (0 < HomeDao.LoginBonusList.Count) {
			StartCoroutine(DelayMethod(0.5f, () => StartLoginBonus (0))); // 同時にポップアップが出ないように
		}
		else
		{
			StartCoroutine(StartPopup());
		}
	}
	/// <summary>
	/// playpointでアイテムを受けとった際のメッセージ
	/// </summary>
	/// <returns></returns>
	public IEnumerator ShowPlayPointPopup() {
		// Shows the item-received message while the session flag is set, clears the flag on close
		// and waits for that close.
		if (SessionData.Get<bool>(SessionDataKey.GOOGLE_PLAY_POINTS_POPUP)) {
			bool close = false;
			CommonPopupManager.ShowSmallPopupMessage(Message.PlayPointsItemGetPopup, () => {
				close = true;
				SessionData.Set<bool> (SessionDataKey.GOOGLE_PLAY_POINTS_POPUP, false);
			});
			while (!close) {
				yield return null;
			}
		}
	}
	/// <summary>
	/// ログインボーナスを再帰的に呼ぶ。
	/// </summary>
	/// <param name="LoopCount">Loop count.</param>
	public void StartLoginBonus (int LoopCount = 0) {
		// Shows the login bonuses one by one, calling itself from each close callback. Each popup
		// gets the free-plus-charge totals, and the stored "previous" free values then grow by
		// this bonus, so the next popup starts from the new totals. Example: free points 100,
		// charge 50 and a bonus of 10 show 150, and the previous free value becomes 110. When the
		// list runs out, StartPopup runs.
		if (LoopCount < HomeDao.LoginBonusList.Count) {
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/LoginBonusPopup"),
					() => {
						UserDao.freePoint = HomeDao.BeforeStatusDto.PrevFreePoint;
						UserDao.freeHeart = HomeDao.BeforeStatusDto.PrevFreeHeart;
						LoopCount++;
						StartLoginBonus (LoopCount);
						StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL,SessionData.Get <SceneName> (SessionDataKey.SCENE_NAME).ToString(), "LoginBonusPopup", "", "|status=通常ログボ閉じた|"));
					}
				).GetComponent <LoginBonusPopup> ().SetData (HomeDao.LoginBonusList [LoopCount], HomeDao.BeforeStatusDto.PrevFreePoint + HomeDao.BeforeStatusDto.PrevChargePoint, HomeDao.BeforeStatusDto.PrevFreeHeart + HomeDao.BeforeStatusDto.PrevChargeHeart);
			HomeDao.BeforeStatusDto.PrevFreePoint = HomeDao.BeforeStatusDto.PrevFreePoint + HomeDao.LoginBonusList [LoopCount].GetLoginBonusInfo.AddPoint;
			HomeDao.BeforeStatusDto.PrevFreeHeart = HomeDao.BeforeStatusDto.PrevFreeHeart + HomeDao.LoginBonusList [LoopCount].GetLoginBonusInfo.AddHeart;
		} else {
			StartCoroutine(StartPopup());
		}
	}

	/// <summary>
	/// 初回起動ポップアップ表示完了後の処理
	/// </summary>
	/// <returns></returns>
	public IEnumerator StartPopup() {
		// StartLoginBonusSet returns after opening its first popup; the rest of the set follow
		// through close callbacks while the steps below go on.
		if (HomeDao.LoginBonusSalesList != null && HomeDao.LoginBonusSalesList.Count > 0) {
			yield return StartCoroutine(StartLoginBonusSet());
		}
		yield return StartCoroutine(OpenBeginnerSetPopup());
		// Before the startup list has been worked through, OpenPopup runs it. Afterwards, the
		// favorite, trial end (half a second later) and birthday popups run directly.
		if (SessionData.Get<bool> (SessionDataKey.STARTUPOPUP_FLAG) == false) {
			    OpenPopup();
    	} else {
			OpenFavoriteTitlePopup ();
			StartCoroutine(this.DelayMethod(0.5f, () => OpenMyroomTrialEndPopup()));
			OpenBirthdayCouponPopup (0);
    	}
	}

	/// <summary>
	/// ログインボーナスセット組を表示
	/// </summary>
	/// <param name="loopCount"></param>
	/// <returns></returns>
	public IEnumerator StartLoginBonusSet(int loopCount = 0) {
		// Shows one set popup; its close callback starts the next index.
		if (loopCount < HomeDao.LoginBonusSalesList.Count) {
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/LoginBonusSetPopup"),
				() => {
					loopCount++;
					StartCoroutine(StartLoginBonusSet(loopCount));
				}
			).GetComponent <LoginBonusSetPopup> ().ShowPopup (HomeDao.LoginBonusSalesList [loopCount]);
				}
		yield return null;
	}

	/// <summary>
	/// 初心者ログインボーナスを表示
	/// </summary>
	/// <returns></returns>
	public IEnumerator StartBeginnerLoginBonus () {
		// Shows one popup per beginner bonus and waits for each to close before the next. isClosed
		// is declared inside the loop, so each callback sets only its own flag.
		GameObject prefab = Resources.Load <GameObject> ("Prefabs/Popup/BeginnerLoginBonusPopup");
		foreach (BeginnerLoginBonusDto dto in HomeDao.BeginnerLoginBonusList) {
			bool isClosed = false;
			// On a bonus's first login day, an effect popup plays first; when its animation ends,
			// it is closed and the bonus popup replaces it.
			if (dto.GetLoginCount == 1) {
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/BeginnerLoginBonusEffectPopup"),null).GetComponent <BeginnerLoginBonusEffectPopup> ().onAnimationEnd = () => {
					CommonPopupManager.ClosePopup ();
					CommonPopupManager.ShowPopup (prefab,
						() => {
							isClosed = true;
							StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL,SessionData.Get <SceneName> (SessionDataKey.SCENE_NAME).ToString(), "BeginnerLoginBonusPopup", "", "|status=初心者ログボ閉じた|"));
						}
					).GetComponent <BeginnerLoginBonusPopup> ().SetData (dto);
				};
			}else{
				CommonPopupManager.ShowPopup (prefab,
					() => {
						isClosed = true;
						StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL,SessionData.Get <SceneName> (SessionDataKey.SCENE_NAME).ToString(), "BeginnerLoginBonusPopup", "", "|status=初心者ログボ閉じた|"));
					}
				).GetComponent <BeginnerLoginBonusPopup> ().SetData (dto);
			}
			yield return new WaitWhile(() => !isClosed);
		}
	}

	/// <summary>
	/// カムバックボーナスを表示
	/// </summary>
	/// <returns></returns>
	public IEnumerator StartComeBackBonus () {
		// The same flow as the beginner bonuses, with the comeback effect and popup prefabs.
		GameObject prefab = Resources.Load <GameObject> ("Prefabs/Popup/ComeBackBonusPopup");
		foreach (ComeBackBonusDto dto in HomeDao.ComeBackBonusList) {
			bool isClosed = false;
			if (dto.GetLoginCount == 1) {
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/ComeBackEffectPopup"),null).GetComponent <ComeBackEffectPopup> ().onAnimationEnd = () => {
					CommonPopupManager.ClosePopup ();
					CommonPopupManager.ShowPopup (prefab, () => {
							isClosed = true;
						}
					).GetComponent <ComeBackBonusPopup> ().SetData (dto);
				};
			}else{
				CommonPopupManager.ShowPopup (prefab, () => {
						isClosed = true;
					}
				).GetComponent <ComeBackBonusPopup> ().SetData (dto);
			}
			yield return new WaitWhile(() => !isClosed);
		}
	}

	/// <summary>
	/// 会員ログインボーナスを再帰的に呼ぶ。
	/// </summary>
	/// <param name="loopCount">Loop count.</param>
	public void OpenRewardGetPopup(int loopCount = 0){
		// Goes through the reward list one entry per close callback. Coupon type 4 is skipped,
		// with no popup, when CheckUseBeginnerTicket returns true. When the index reaches the end,
		// the list is reset.
		if (loopCount < UserDao.GetRewardInfoList.Count) {
			GameObject prefab;
			if (UserDao.GetRewardInfoList [loopCount].CouponType == 4 && BeginnerTicketUsePopup.CheckUseBeginnerTicket ()) {
				loopCount++;
				OpenRewardGetPopup (loopCount);
			} else {
				prefab = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/RewardGetPopup"), () => {
						loopCount++;
						OpenRewardGetPopup (loopCount);
					}
				);
				StartCoroutine (prefab.GetComponent <RewardGetPopup> ().showPopup (UserDao.GetRewardInfoList [loopCount]));
			}
		} else {
			UserDao.ResetGetRewardInfoList ();
		}
	}

	/// <summary>
	/// 誕生日クーポンボーナスを再帰的に呼ぶ。
	/// </summary>
	/// <param name="loopCount">Loop count.</param>
	public void OpenBirthdayCouponPopup(int loopCount = 0){
		// The same recursion over the birthday coupon list, resetting it after the last entry. A
		// null or empty list does nothing.
		if(HomeDao.BirthdayCouponList != null && HomeDao.BirthdayCouponList.Count > 0) {
			if (loopCount < HomeDao.BirthdayCouponList.Count) {
				CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/RewardGetPopup"), () => {
						loopCount++;
						OpenBirthdayCouponPopup(loopCount);
					}
				).GetComponent <RewardGetPopup> ().showBirthdayPopup (HomeDao.BirthdayCouponList [loopCount]);
			} else {
				HomeDao.ResetBirthdayCouponList ();
			}
		}
	}

	/// <summary>
	/// ストーリー詳細を開く
	/// </summary>
	/// <param name="gstoryId">Gstory identifier.</param>
	public void ShowPopupStoryDetail (int gstoryId) {
		// Opens the story detail popup for the given id.
		Debug.Log ("CLICK.STORYID:" + gstoryId);
		CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/StoryDetailPopup"), null).GetComponent <StoryDetailPopup> ().ShowStoryDetailPopup (gstoryId);
	}

	/// <summary>
	/// 作品情報を開く
	/// </summary>
	/// <param name="titleId">Title identifier.</param>
	public void ShowPopupTitleDetail (int titleId) {
		// Opens the title screen; the target id travels in the session.
		Debug.Log ("CLICK.TITLEID:" + titleId);
		SessionData.Set <int> (SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine (CommonSceneManager.LoadScene (SceneName.TitleScene));
	}
	/// <summary>
	/// {VIEW ALL}ボタンタップ→おすすめポップアップを表示
	/// </summary>
	public IEnumerator ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId) {
		// Stores the open flag and the layout id, opens the see-more popup and waits until it
		// closes. StartTask reopens the popup from the stored id when the start flag is set.
		bool isClosed = false;
		Debug.Log ("CLICK.SEEMORE.layoutType:" + layoutType);
		SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 1);
		SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, layoutId);
		CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/SeeMorePopup"),()=>{isClosed = true;}).GetComponent <SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, "");
		yield return new WaitWhile(() => !isClosed);
	}

	/// <summary>
	/// 本日無料ポップアップを開く
	/// </summary>
	/// <param name="dailyFreeId">daily free id.</param>
	public void ShowPopupDailyFree (int dailyFreeId)
	{
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/DailyFreePopup"), null).GetComponent <DailyFreePopup> ().ShowDailyFreePopup (dailyFreeId);
	}
	#endregion
	/// <summary>
	/// Example: 10 (dailyFreeLayoutType) is true, while 0 and 21 are false.
	/// </summary>
	private bool HasLayoutType (int type) {
		bool has = false;
		if (Enum.IsDefined (typeof(E_HomeLayoutType), type)) {
			has = true;
		}
		return has;
	}

	/// <summary>
	/// Calls the heart-exchange API for one daily free id. The request enumerator is stepped by
	/// hand, one frame per MoveNext. A result of 3 closes the message, sets the effect flag and
	/// reopens the daily free popup; any other result shows a data error, and closing it loads
	/// TopScene.
	/// </summary>
	private IEnumerator UseExchangeHeartInfo (int mdailyFreeId) { // 交換でハートもらう
		string responseData = "";
		Dictionary<string, object> parameter = new Dictionary<string, object>();
		parameter.Add("daily_free_id", mdailyFreeId);
		IEnumerator process = CommonWebRequest.Api ("/api/use_daily_free_heart_exchange_api.php", parameter, (response) => { responseData = response; });
		while (process.MoveNext ()) {
			yield return null;
		}
		var jsonReader = MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		// The response must be a JSON object with an "exchange_result" key, converted with
		// Convert.ToInt32.
		int exchange_result = Convert.ToInt32 (jsonReader ["exchange_result"]);
		if (exchange_result == 3) { // 完了
			CommonPopupManager.ClosePopup ();
			SessionData.Set (SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/DailyFreePopup"), null).GetComponent <DailyFreePopup> ().ShowDailyFreePopup (HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId);
		} else {
			CommonPopupManager.ShowSmallPopupMessage (Message.DataError, () => {
				StartCoroutine (CommonSceneManager.LoadScene (SceneName.TopScene));
			});
		}
	}
	/// <summary>
	/// Status 2 on the unlimited ticket shows a message with two buttons: one opens the shop on the
	/// unlimited ticket tab, the other shows the finish message.
	/// </summary>
	private void UnlimitedTicketFinishPopup () {
		if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2) {
			// The interval is formatted as whole hours. Example: 5 becomes "05:00:00".
			string baseHourTime = String.Format ("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
			string message = String.Format (Message.UnlimitedTicketTimeOverNotScriptMessage, baseHourTime, UserDao.UnlimitedTicketInfo.TicketName);
			MessagePopup.Format format = new MessagePopup.Format ();
			format.SetButton (
				Message.MoreRead,
				() => {
					CommonPopupManager.ClosePopup ();
					SessionData.Set (SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
					CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/Shop/ShopPopup") ,null);
				},
				Message.Finish,
				() => {
					CommonPopupManager.ClosePopup ();
					UnlimitedTicketFinishMessagePopup ();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage (message, null, fontsize : 20, format : format);
		}
		// The beginner ticket version has only an OK button, which leads to the same finish
		// message.
		if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 2) {
			string baseHourTime = String.Format ("{0:D2}:00:00", UserDao.UsedBeginnerTicketData.LimitTimeInterval);
			string message = String.Format (Message.UnlimitedTicketTimeOverNotScriptMessage, baseHourTime, UserDao.UsedBeginnerTicketData.TicketName);
			MessagePopup.Format format = new MessagePopup.Format ();
			format.SetButton (
				Message.OK,
				click: () => {
					CommonPopupManager.ClosePopup ();
					UnlimitedTicketFinishMessagePopup ();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage (message, null, fontsize : 20, format : format);
		}
	}

	/// <summary>
	/// A plain OK message with font size 20.
	/// </summary>
	private void UnlimitedTicketFinishMessagePopup() {
		MessagePopup.Format format = new MessagePopup.Format ();
		format.SetButton (
			Message.OK,
			click: () => {
				CommonPopupManager.ClosePopup ();
			}
		);
		CommonPopupManager.ShowSmallPopupMessage (Message.UnlimitedTicketFinishMessage, null, fontsize : 20, format : format);
	}

	/// <summary>
	/// The gacha id is set to 0 before the popup opens, so the bonus chance popup shows only once
	/// per id received.
	/// </summary>
	private void BonusChancePopup() {
		if (HomeDao.BonusPopupDisplayGachaId > 0) {
			int gachaId = HomeDao.BonusPopupDisplayGachaId;
			HomeDao.BonusPopupDisplayGachaId = 0;
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup"), null).GetComponent <MyRoomBonusChancePopup> ().ShowPopup (gachaId);
		}
	}

	/// <summary>
	/// Shown only when score notice data exists and the stored flag is missing or "1". The flag is
	/// then written as "1", and any other stored value suppresses the panel.
	/// </summary>
	private void OpenScoreClearPanel() {
		if(HomeDao.ScoreNoticeListDto == null) {
			return;
		}
		if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("SCORE_CLEAR_NOTICE_FLAG") ||
			VCPermanentData.GetData("SCORE_CLEAR_NOTICE_FLAG") == "1"
		){
			VCPermanentData.SetData("SCORE_CLEAR_NOTICE_FLAG", "1");
		}else{
			return;
		}

		// The panel is placed under MainCamera at unit scale, like the continue and next free
		// story panels.
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Panel/ScoreClearStoryPanel")) as GameObject;
		obj.name = "ScoreClearStoryPanel";
		obj.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
		obj.transform.localScale = new Vector3(1, 1, 1);

		obj.GetComponent <ScoreClearStoryPanel> ().SetData ();
	}

	/// <summary>
	/// Reloads the time sale data. If its auto-view flag is off, the sale popup opens once and the
	/// parameter request is awaited.
	/// </summary>
	private IEnumerator SetSalePopup () {
		TimeSaleDao.Reset ();
		yield return StartCoroutine (TimeSaleDao.Using ());

		if (!TimeSaleDao.TimeSaleData.IsAutoViewFlag) {
			CommonPopupManager.ShowPopup (Resources.Load <GameObject> ("Prefabs/Popup/StoryTimeSalePopup"), null).GetComponent <StoryTimeSalePopup> ().OneShowTimeSale ();
			yield return StartCoroutine (TimeSaleDao.SendParametersRequest ());
		}
	}

	#region トップボタン表示パーツ
	/// <summary>
	/// Hooked to the top link button; it starts the scroll-to-top animation.
	/// </summary>
	public void OnTopLinkButton () {
		StartCoroutine (MoveScrollTop ());
	}

	/// <summary>
	/// Scrolls the current tab to its top. The spring and dragging are paused and the clip offset
	/// is cleared. The announce panel tweens back to its base unless the search sub-tab is showing.
	/// Ranking animates its small scroll bar, the search and comment sub-tabs switch views, and the
	/// other tabs slide to y 0. Dragging and the top UI are restored at the end.
	/// </summary>
	private IEnumerator MoveScrollTop () {
		contentsPanel.GetComponent <UIScrollView> ().DisableSpring ();
		contentsPanel.GetComponent <UIScrollView> ().dragEffect = UIScrollView.DragEffect.None;
		Vector3 panelPosition = new Vector3 (contentsPanel.localPosition.x, 0, contentsPanel.localPosition.z);
		UIPanel scrollPanelClass = contentsPanel.GetComponent <UIPanel> ();
		scrollPanelClass.clipOffset = Vector2.zero;

		float wait = 0f;
		SearchTop.DefaultTab defaultSearchTab = SessionData.Get <SearchTop.DefaultTab> (SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);

		// The tween's duration becomes wait, which the hold loop below uses. If the panel is
		// already at its base, wait stays 0.
		if (announcePanel.localPosition.y != announcePosittionBase) {
			if (nowSelectTab != TAB.SEARCH || defaultSearchTab != SearchTop.DefaultTab.search) {
				TweenPosition announceTween = announcePanel.GetComponent <TweenPosition> ();
				announceTween.from = announcePanel.localPosition;
				announceTween.to = new Vector3 (announcePanel.localPosition.x, announcePosittionBase, announcePanel.localPosition.z);
				announceTween.ResetToBeginning ();
				announceTween.PlayForward ();
				wait = announceTween.duration;
			}
		}

		// Each tab's slide runs from the current y to 0 at that tab's x offset. Ranking is handled
		// separately below.
		if (nowSelectTab == TAB.SEARCH) {
			if (defaultSearchTab != SearchTop.DefaultTab.search) {
				slideTween.from = new Vector3 (-searchContainerPosition.x, contentsPanel.localPosition.y, 0);
				slideTween.to = new Vector3 (-searchContainerPosition.x, 0f, 0f);
			}
		} else if (nowSelectTab == TAB.FREE) {
			slideTween.from = new Vector3 (-freeContainerPosition.x, contentsPanel.localPosition.y, 0f);
			slideTween.to = new Vector3 (-freeContainerPosition.x, 0f, 0f);
		} else if (nowSelectTab == TAB.NEW) {
			slideTween.from = new Vector3 (-newContainerPosition.x, contentsPanel.localPosition.y, 0f);
			slideTween.to = new Vector3 (-newContainerPosition.x, 0f, 0f);
		} else if (nowSelectTab == TAB.FEATURE) {
			slideTween.from = new Vector3 (-featureContainerPosition.x, contentsPanel.localPosition.y, 0f);
			slideTween.to = new Vector3 (-featureContainerPosition.x, 0f, 0f);
		}

		if (nowSelectTab == TAB.RANKING) {
			// アニメーションの最初から最後まででループ
			float startTime = UnityEngine.Time.time;
			// Over 0.6 seconds, the small bar's value drops by up to 1 along the linear curve.
			// Example: from 0.8, halfway through it is 0.8 minus 0.5, which is 0.3.
			float duration = 0.6f;
			float nowScrollBarValue = scrollBarSmall.GetComponent <UIScrollBar>().value;
			// ゆっくりスクロールさせたいから少し多めにはずし、ほんの少ししかスクロールしてないのに位置情報がフェードインしてくる挙動を防止
			const float moveDistance = 1f;
			while (UnityEngine.Time.time - startTime < duration) {
				scrollBarSmall.GetComponent <UIScrollBar> ().value = nowScrollBarValue - (moveDistance * animCurve.Evaluate((UnityEngine.Time.time - startTime) / duration));
				yield return 0;
			}
		} else if (nowSelectTab == TAB.SEARCH && defaultSearchTab == SearchTop.DefaultTab.search) {
			SearchTop.UIController.Singleton().Tab_SwithToSearch();
		} else if (nowSelectTab == TAB.SEARCH && defaultSearchTab == SearchTop.DefaultTab.comment) {
			SearchTop.UIController.Singleton().Tab_SwithToComment();
		} else {
			// The panel jumps to y 0 while the slide tween plays.
			this.contentsPanel.localPosition = panelPosition;
			this.slideTween.ResetToBeginning();
			this.slideTween.PlayForward();
			this.scrollPositionBefore = contentsPanel.localPosition.y;
			float animationDurationCount = 0;
			// Holds the panel at the top and keeps scrollPositionBefore in step for wait seconds,
			// so BannerReposition does not count the announce tween as a scroll. With wait 0, the
			// first check ends the loop.
			while (true) {
				animationDurationCount += Time.deltaTime;
				if (animationDurationCount < wait) {
					  this.contentsPanel.localPosition = panelPosition;
					  scrollPanelClass.clipOffset = Vector2.zero;
					  scrollPositionBefore = contentsPanel.localPosition.y;
					yield return null;
				} else {
					break;
				}
			}
		}
		// The same soft clipping that Awake sets.
		scrollPanel.GetComponent <UIPanel> ().clipping = UIDrawCall.Clipping.SoftClip;
		ShowButtonGroupAndHideTopLink();
		contentsPanel.GetComponent <UIScrollView> ().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
	}

	/// <summary>
	/// Update calls this every frame while isScroll is true. Each call resets the top link alpha to
	/// 0, then moves the panel alphas by 0.1 in the direction the scroll calls for, and schedules
	/// StartHideScrollBar one second later.
	/// </summary>
	public void ShowScrollBar () {
		float fadeOutAlpha = 0.1f;
		topLinkObject.GetComponent <UIPanel> ().alpha = 0f;
		topLinkObject.SetActive (true);
		buttonGroupObject.SetActive (true);
		// After the first visit, scrolling up the page or being in bottom-spring mode fades the
		// button group out and marks the top link to be shown.
		if ((!isFirstHomeAccess && isScrollDown) || isBottomSpring) {
			buttonGroupObject.GetComponent <UIPanel> ().alpha -= fadeOutAlpha;
			topLinkObject.GetComponent <UIPanel> ().alpha -= fadeOutAlpha;
			isShowTopLink = true;
		} else {
			buttonGroupObject.GetComponent <UIPanel> ().alpha += fadeOutAlpha;
			isShowTopLink = false;
		}
		// Invoke finds the method by name, and every call schedules another one.
		Invoke ("StartHideScrollBar", 1f);
		isFirstHomeAccess = false;
	}
	/// <summary>
	/// Called through Invoke by name from ShowScrollBar.
	/// </summary>
	public void StartHideScrollBar () {
		StartCoroutine (CheckIsScroll ());
	}

	/// <summary>
	/// Waits three seconds of no scrolling, ending early if scrolling starts again. The fade is
	/// skipped while the tutorial panel is active.
	/// </summary>
	private IEnumerator CheckIsScroll () {
		float startTime = UnityEngine.Time.time;
		float duration = 3f;
		while (UnityEngine.Time.time - startTime < duration) {
			if (isScroll || isScrollKeywordSearch) {
				yield break;
			}
			yield return 0;
		}
		// No fade while the tutorial panel is up.
		if (!tutorialPanel.activeSelf) {
			StartCoroutine (HideScrollBar ());
		}
	}

	/// <summary>
	/// For 0.3 seconds, shifts alpha between the button group and the top link each frame, then
	/// settles: top link fully shown and group hidden if the top link was wanted or bottom-spring
	/// mode is on (which it clears); otherwise the opposite.
	/// </summary>
	private IEnumerator HideScrollBar () {
		float startTime = UnityEngine.Time.time;
		float duration = 0.3f;
		float alphaBase = 1.0f;
		float fadeOutAlpha = 0.1f;
		float fadeInAlpha = 0.05f;

		// Each frame checks the group's alpha against 1: below it, the top link grows and the
		// group fades; otherwise the group grows and the top link fades.
		while (UnityEngine.Time.time - startTime < duration) {
			if (buttonGroupObject.GetComponent<UIPanel>().alpha < alphaBase) {
				topLinkObject.GetComponent <UIPanel> ().alpha += fadeInAlpha;
				buttonGroupObject.GetComponent <UIPanel> ().alpha -= fadeOutAlpha;
			} else {
				buttonGroupObject.GetComponent <UIPanel> ().alpha += fadeInAlpha;
				topLinkObject.GetComponent <UIPanel> ().alpha -= fadeOutAlpha;
			}
			yield return 0;
		}
		this.handle.gameObject.SetActive(false);
		// The final state overrides whatever the per-frame steps left behind.
		if (isShowTopLink || isBottomSpring) {
			topLinkObject.GetComponent <UIPanel> ().alpha = alphaBase;
			buttonGroupObject.GetComponent <UIPanel> ().alpha = 0f;
			isBottomSpring = false;
		} else {
			topLinkObject.GetComponent <UIPanel> ().alpha = 0f;
			buttonGroupObject.GetComponent <UIPanel> ().alpha = alphaBase;
		}
	}

	/// <summary>
	/// Resets to the resting state: both objects active, the group fully visible, the top link
	/// transparent, and all scroll flags cleared.
	/// </summary>
	public void ShowButtonGroupAndHideTopLink () {
		topLinkObject.SetActive (true);
		buttonGroupObject.SetActive (true);
		isScrollDown = false;
		isBottomSpring = false;
		isShowTopLink = false;
		topLinkObject.GetComponent <UIPanel> ().alpha = 0f;
		buttonGroupObject.GetComponent <UIPanel> ().alpha = 1.0f;
	}


	/// <summary>
	/// Like the method above, but hides both objects completely.
	/// </summary>
	public void HideButtonGroupAndHideTopLink () {
		topLinkObject.SetActive (false);
		buttonGroupObject.SetActive (false);
		isScrollDown = false;
		isBottomSpring = false;
		isShowTopLink = false;
		topLinkObject.GetComponent <UIPanel> ().alpha = 0f;
		buttonGroupObject.GetComponent <UIPanel> ().alpha = 0f;
	}
	#endregion
	/// <summary>
	/// フリーボタンのバッジを表示するか判別するメソッド
	/// </summary>
	private void SetFooterBadge(){
		#region チャレンジボタンのバッジ表示
		// Sets the footer challenge and free gacha badge flags in the session. A badge shows when
		// the server's start date is newer than the one stored as checked, or when no checked date
		// is stored. The challenge badge also shows when the roulette condition below holds.
		bool isRoulette = false;
		// Server dates are parsed without a catch, so a bad format throws here.
		if (!string.IsNullOrEmpty (HomeDao.ChallengeStartDate)) {
			challengeStartDate = DateTime.Parse (HomeDao.ChallengeStartDate, System.Globalization.CultureInfo.InvariantCulture);
		}
		// A stored date that fails to parse is ignored and stays DateTime.MinValue, which counts
		// as never checked.
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("CHALLENGE_START_DATE")) {
			try{
				checkedChallengeStartDate = DateTime.Parse (VCPermanentData.GetData ("CHALLENGE_START_DATE"), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch{
			}
		}
		// The roulette badge needs remaining spins and both stored keys. A stored flag of "0"
		// shows it only when today's server date (in local time) is a later day than the saved
		// date; any other flag value shows it at once.
		if (UserDao.RouletteRemainingCount > 0) {
			if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("REWARD_ROULETTE_POPUP_FLAG") && VCPermanentData.HasKeyAndNullOrEmptyCheck ("REWARD_ROULETTE_DATE")) {
				// A saved date that fails to parse leaves saveTime at MinValue, and the MinValue
				// check below then keeps the badge off.
				if (VCPermanentData.GetData ("REWARD_ROULETTE_POPUP_FLAG") == "0") {
					DateTime checkTime, saveTime;
					DateTime nowTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
					nowTime = nowTime.AddSeconds (HomeDao.NowTimeStamp);
					checkTime = nowTime.ToLocalTime ();
					saveTime = new DateTime ();
					try{
						saveTime = DateTime.Parse (VCPermanentData.GetData ("REWARD_ROULETTE_DATE"), System.Globalization.CultureInfo.InvariantCulture);
					}
					catch {
					}
					if (saveTime != DateTime.MinValue && checkTime.Date > saveTime.Date) {
						isRoulette = true;
					}
				} else {
					isRoulette = true;
				}
			}
		}
		// && binds tighter than ||, so isRoulette alone is enough to set the badge, whatever the
		// dates are.
		if (challengeStartDate != DateTime.MinValue && ((checkedChallengeStartDate == DateTime.MinValue) || (checkedChallengeStartDate < challengeStartDate)) || isRoulette) {
				SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, false);
		}
		// The clear count is stored only when non-zero, so a 0 leaves any earlier session value in
		// place.
		if (HomeDao.ChallengeClearCount != 0) {
			SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, HomeDao.ChallengeClearCount);
		}
		#endregion
		#region 無料ガチャボタンのバッジ表示
		// The same newer-than-checked rule as the challenge badge, for the free gacha start date.
		if (!string.IsNullOrEmpty (HomeDao.FreeGachaStartDate)) {
			freeGachaStartDate = DateTime.Parse (HomeDao.FreeGachaStartDate, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("FREE_GACHA_START_DATE")) {
			try{
				checkedFreeGachaStartDate = DateTime.Parse (VCPermanentData.GetData ("FREE_GACHA_START_DATE"), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch{
			}
		}
		if(freeGachaStartDate != DateTime.MinValue && ((checkedFreeGachaStartDate == DateTime.MinValue) || (checkedFreeGachaStartDate < freeGachaStartDate))) {
				SessionData.Set (SessionDataKey.FOOTER_GACHA_FREE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
		}
		#endregion
		checkCompelMessage ();
	}
	/// <summary>
	/// お誕生日強制表示フラグをSessionDataに設定するメソッド
	/// </summary>
	public void checkCompelMessage(){
		#region 祝ってもらいたい表示
		// The birthday message flag is true when the server id is non-zero and no id is stored or
		// the stored id differs. Example: server 5 and stored 5 give false; stored 3 gives true. A
		// stored value that is not a number makes int.Parse throw.
		int myBirthdayId = HomeDao.YourBirthdayId;
		int setBirthdayId; // PlayerPrefsから取得。
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("MYROOM_YOUR_BIRTHDAY_ID")) {
			setBirthdayId = int.Parse (VCPermanentData.GetData ("MYROOM_YOUR_BIRTHDAY_ID"));
		} else {
			setBirthdayId = 0;
		}
		// The condition is true whenever the server id is non-zero and not equal to the stored
		// one, since a stored 0 also differs.
		if(myBirthdayId != 0 && (setBirthdayId == 0 || myBirthdayId != setBirthdayId)) {
			SessionData.Set (SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, false);
		}
		#endregion
		#region お祝いしたほうがいいぜ！
		// The same rule, for the other birthday id and its own stored key.
		int hisBirthdayId = HomeDao.HisBirthdayId;
		int setCompelBirthdayId; // PlayerPrefsから取得。
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("MYROOM_HIS_BIRTHDAY_ID")) {
			setCompelBirthdayId = int.Parse (VCPermanentData.GetData ("MYROOM_HIS_BIRTHDAY_ID"));
		} else {
			setCompelBirthdayId = 0;
		}
		if(hisBirthdayId != 0 && (setCompelBirthdayId == 0 || hisBirthdayId != setCompelBirthdayId)) {
			SessionData.Set (SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, false);
		}
		#endregion		
	}

	/// <summary>
	/// ホームメイン画面に再遷移（ルーレット演出再読み込みの際に使用）
	/// </summary>
	public void ResetHomeTab () {
		// Rebuilds the tab currently shown. The free, new and feature flags and nowSelectTab are
		// cleared so that ChangeTab passes its same-tab check and creates the prefab again.
		// FindObjectOfType skips inactive objects, and ChangeTab deactivates unselected pages, so
		// the tab found normally belongs to the visible page.
		FreeTabContainer freeTab = FindObjectOfType<FreeTabContainer> ();
		NewTabController newTab = FindObjectOfType<NewTabController> ();
		FeatureTabContainer featureTab = FindObjectOfType<FeatureTabContainer> ();

		isFreeTabDisplay = false;
		isNewTabDisplay = false;
		isFeatureTabDisplay = false;
		nowSelectTab = TAB.DEFAULT;

		// Checked in the order free, new, feature; the first one found wins. If none is found, the
		// flags stay cleared and nothing is rebuilt.
		if (freeTab != null) {
			DestroyTab ();
			StartCoroutine (ChangeTab (TAB.FREE));
		} else if (newTab != null) {
			DestroyTab ();
			StartCoroutine (ChangeTab (TAB.NEW));
		} else if (featureTab != null) {
			DestroyTab ();
			StartCoroutine (ChangeTab (TAB.FEATURE));
		}
	}

	/// <summary>
	/// 既存のTABタッグを削除
	/// </summary>
	private void DestroyTab () {
		// Removes every child of the free, new and feature containers. Destroy takes effect at the
		// end of the frame, so the old children still exist while ChangeTab, started in the same
		// frame, creates the new prefab.
		foreach (Transform child in freeContainer.transform) {
			Destroy (child.gameObject);
		}
		foreach (Transform child in newContainer.transform) {
			Destroy (child.gameObject);
		}
		foreach (Transform child in featureContainer.transform) {
			Destroy (child.gameObject);
		}
	}

	private void SetTabPosition () {
	}
}
