/*
 * Runs the bookshelf screen. Awake resolves the child UI nodes, restores the chosen tab and sort
 * from SessionData or VCPermanentData, may reopen a shop or story-detail popup, and then starts
 * StartTask. StartTask loads data through BookshelfDao, builds the title sort indexes and calls
 * SelectTab. SelectTab clears both grids, lays out the tabs, header and pull-down, and fills
 * either the title grid (purchase, bookmark) or the story grid (favorite, reading, new story).
 * Story lists appear in pages of displayLimitCount, with a "see more" row that appends the rest.
 * SessionData carries the tab, sort, scroll position and popup flags across scene loads and popup
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolteDor;

/// <summary>
/// scrollPanel and conditionPanel must be assigned in the inspector, because Awake reaches every
/// other node through them by child path.
/// </summary>
public class BookshelfSceneController : MonoBehaviour {

	/// <summary>
	/// The numeric values are stored in SessionData as ints and turned back into SORT with
	/// Enum.ToObject, so changing them would misread saved sorts.
	/// </summary>
	public enum SORT {
		RELEASE = 0,
		GET_DATE = 1,
	}

	/* 変数全般*/
	public static int PURCHASE_TAB = 1;
	/// <summary>
	/// Together with PURCHASE_TAB, these ids are compared against currentTabId and saved as strings
	/// in VCPermanentData, so changing a value would make a saved selection open a different tab.
	/// </summary>
	public static int FAVORITE_TAB = 2;
	public static int READING_TAB = 4;
	public static int BOOKMARK_TITLE_TAB = 5;
	public static int NEW_STORY_TAB = 6;

	/// <summary>
	/// Parent of TitleGrid, StoryGrid, the TitleButtonBase, StoryButtonBase and MoreStory templates
	/// that get cloned, and TextureFavoriteNoImage. Its local position and clip offset are what the
	/// scroll save and restore code records.
	/// </summary>
	[SerializeField]private Transform scrollPanel = null;
	/// <summary>
	/// Parent of the sort pull-down, MenuHeader, MenuPanel, HelpButton and the TitleListTab and
	/// NewStoryTab buttons.
	/// </summary>
	[SerializeField]private Transform conditionPanel = null;
	/* 表示タブ種類ID　*/
	private int currentTabId = 0;
	/// <summary>
	/// Chooses between release order and the second order (purchase date for the purchase tab, get
	/// date for favorites) in GridSort and SetFavoriteList.
	/// </summary>
	private SORT currentSort = SORT.RELEASE;
	/// <summary>
	/// Holds title buttons, each named by its title id so that GridSort can parse the names back
	/// into ids.
	/// </summary>
	private Transform grid = null;
	/// <summary>
	/// Holds the node that carries the UIPopupList (path SortPullDownBase/SortPullDown), while
	/// sortPullDown below holds its parent container, which is toggled to hide the whole control.
	/// </summary>
	private Transform sortPullDownBase = null;
	/// <summary>
	/// Holds story buttons named by a four-digit display index, plus the trailing MoreStory row.
	/// </summary>
	private Transform storygrid = null;
	private Transform tabScrollPanel = null;
	private Transform sortPullDown = null;
	private Transform menuHeader = null;
	private Transform menuPanel = null;
	private Transform helpButton = null;
	private Transform textureFavoriteNoImage = null;
	/// <summary>
	/// Maps a purchased title id to its sibling position, with the newest release at 0. StartTask
	/// fills it and GridSort reads it.
	/// </summary>
	private Dictionary<int,int> pReleaseSortIndex = null;
	/// <summary>
	/// Maps a purchased title id to its sibling position, taken from the PurchaseTitleDic value
	/// strings in descending order.
	/// </summary>
	private Dictionary<int,int> pPurchaseSortIndex = null;
	private Dictionary<int,int> cReleaseSortIndex = null;
	private Dictionary<int,int> cNewArrivalSortIndex = null;
	private Dictionary<int,int> bReleaseSortIndex = null;
	private Dictionary<int,int> bNewArrivalSortIndex = null;
	private IList<int> idList = null;
	private const int FREE_STORY_ID = 2;//変数で当該キャンペーンストーリーの判定追加
	/// <summary>
	/// Cleared at the start of each createStoryGrid, which then appends only the MoreStory row, so
	/// element 0 is always the latest MoreStory row that SeeMoreStory destroys.
	/// </summary>
	private List<GameObject> list_storygrid = new List<GameObject>();
	private Color labelColorWhite;
	private Color labelColorPink;
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	/// <summary>
	/// Set by the tab handlers and cleared when a list build finishes, so taps on another tab
	/// during a rebuild are ignored.
	/// </summary>
	private bool isRoll = false;
	/// <summary>
	/// While true, OnChangePullDown ignores changes. SetPopupList's popup.Set fires onChange during
	/// a tab switch, and without this flag that would trigger a second sort or rebuild.
	/// </summary>
	private bool isSceneLoadingFlag = false;
	//ディスプレイ制限
	private const int displayLimitCount = 30;
	/// <summary>
	/// These defaults are written by ScrollSessionReset and used by StartTask when no saved
	/// position exists.
	/// </summary>
	private const float scrollPanelLocalPositionY = 21f;
	private const float scrollPanelClipOffsetY = 0f;
	/// <summary>
	/// Sent to BookshelfDao.Using as common_master_check_flag. Only the first StartTask of a scene
	/// instance sends FLAG_ON, and every later run (after popup closes) sends FLAG_OFF.
	/// </summary>
	private int commonMasterCheckFlag = FLAG_ON;
	// チュートリアル一本化対応追加開始
	private const string TUTORIAL_BOOKSHELF_PREFAB_PATH = "Prefabs/Panel/Tutorial/BookshelfTutorial";
	/// <summary>
	/// StartTask's tutorial clone is renamed to this, and OnTutorialBookshelfClose finds it by this
	/// name under UIRoot/MainCamera to destroy it.
	/// </summary>
	private const string TUTORIAL_BOOKSHELF_PREFAB_NAME = "BookshelfTutorial";

	// スプライト名
	private const string BOOKSHELF_ICON_POINT_SELECTED_NAME = "bookshelf_icon_point_selected";
	private const string BOOKSHELF_ICON_POINT_UNSELECTED_NAME = "bookshelf_icon_point_unselected";
	private const string BOOKSHELF_ICON_CART_NAME = "bookshelf_cart_unselected";
	private const string BOOKSHELF_TAB_SELECTED_NAME = "bookshelf_tab_selected";
	private const string BOOKSHELF_TAB_UNSELECTED_NAME = "bookshelf_tab_unselected";


	/* 初期化　*/
	void Awake () {
		// シーン読み込みの開始通知（Assertの出力抑止のため開始座標からシーン開始させる。）
		isSceneLoadingFlag = true;

		// シーン遷移通知
		// ※アサート回避のため、現在のシーンのサイズが0で、遷移予定のシーンのスケールが1であるタイミングでアサートが出る現象があったため、シーン遷移に最初に処理するよう変更
		CommonSceneManager.AwakeScene(Message.BookshelfSceneName, SelectedFooterButtonType.BOOKSHELF, true);

		// 画面表示ログ
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "BookshelfScene", "", "", ""));

		// グリッドパネルの取得
		grid = scrollPanel.Find("TitleGrid");
		// Every lookup below is by hierarchy path, so renaming or moving a node in the scene makes
		// the later calls on these fields throw.
		sortPullDownBase = conditionPanel.Find("SortPullDownBase/SortPullDown");
		storygrid = scrollPanel.Find("StoryGrid");
		sortPullDown = conditionPanel.Find("SortPullDownBase");
		menuHeader = conditionPanel.Find("MenuHeader");
		menuPanel = conditionPanel.Find("MenuPanel");
		helpButton = conditionPanel.Find("HelpButton");
		textureFavoriteNoImage = scrollPanel.Find("TextureFavoriteNoImage");

		// Parsed once here and reused by the layout methods: the first color marks selected labels
		// and icons, the second marks unselected ones.
		ColorUtility.TryParseHtmlString("#FFFFFF", out labelColorWhite);
		ColorUtility.TryParseHtmlString("#CE5296", out labelColorPink);


		// The tab is resolved in order: session value, then the permanent value, then READING_TAB.
		// For example, a fresh session with the permanent value "2" opens FAVORITE_TAB.
		currentTabId = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TAB);

		// A session value of zero or less counts as "no selection in this session".
		if( currentTabId <= 0 ) {
			if( VCPermanentData.HasKeyAndNullOrEmptyCheck( "BOOKSHELF_SELECT_TAB" ) ) {
				// The stored string comes from SelectTab's currentTabId.ToString(), so it parses
				// back to one of the tab ids.
				currentTabId = Convert.ToInt32( VCPermanentData.GetData( "BOOKSHELF_SELECT_TAB" ) );

			}
			else {
				currentTabId = READING_TAB;
			}
		}

		// DefaultTweenの削除
		conditionPanel.Find("TitleListTab").GetComponent<UIButton> ().tweenTarget = null;
		// Clearing tweenTarget keeps NGUI's default press and hover tint off these two tabs, so
		// the sprite and label colors set by SetTabLayout are not overwritten.
		conditionPanel.Find("NewStoryTab").GetComponent<UIButton> ().tweenTarget = null;

		// When no sort is stored, the default passed here makes it SORT.RELEASE.
		currentSort = (SORT)Enum.ToObject(typeof(SORT),SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)SORT.RELEASE));
		
		
		// 無制限引換券取得後、BookshelfSceneに遷移したときにShopPopupを表示する
		var popupFlg = SessionData.Get<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
		// The flag is reset before the popup opens, so the shop popup is shown once per flag and
		// not again on the next visit.
		if (popupFlg == FLAG_ON) {
			// セッションを"0"に戻す
			SessionData.Set<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
			// ポップアップを表示する
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
		}
		
		// ストーリー詳細ポップアップ表示制御コードflg==1ならポップを表示する
		var detailPopupFlg = SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
		// The tab saved in the session wins over the permanent value here. The story id is copied
		// into BOOKSHELF_SELECT_STORY_ID because OpenStoryDetailPopup reads that key.
		if (detailPopupFlg == FLAG_ON) {
			var storedTabId = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TAB);
			if (storedTabId > 0) {
				currentTabId = storedTabId;
			}
			SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
			SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, SessionData.Get<int>(SessionDataKey.GSTORY_ID));
			
			// This popup opens before StartTask has built any list. Its close callback either
			// reopens it or restarts StartTask.
			OpenStoryDetailPopup();
		}
		// ここまで
		
		// プルダウン初期化
		EventDelegate.Add(this.sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);

		//リストのスクロールがリセットされる（保持から除外した）条件
		if (SessionData.Get<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, 0) != FLAG_ON) {
			// The scroll position survives only when OnTapStory or OnReadStory set the recovery
			// flag before leaving. Otherwise the position and all three see-more flags go back to
			// their defaults.
			ScrollSessionReset();
		}

		// 購入データのキャッシュを破棄
		BookshelfPurchasedDao.CleartStockData ();

		// The tutorial overlay is created before the data load, so it covers the screen while the
		// list is built.
		ShowTutorialBookshelf();

		// Started last so that every field above is set before StartTask runs SelectTab.
		StartCoroutine(StartTask());
	}

	// プルダウンの再設定
	private void SetPopupList(){
		// 初期化
		UIPopupList popup = this.sortPullDownBase.GetComponent<UIPopupList>();
		// Items are cleared and added again for each tab, because the purchase and favorite tabs
		// label their second sort differently.
		popup.Clear();

		// The container is shown first. The reading, bookmark and new-story branches below hide it
		// again because those tabs have no sort.
		this.sortPullDown.gameObject.SetActive(true);
		this.sortPullDownBase.GetComponent<UIPopupList>().gameObject.SetActive(true);

		// Tabs without a sort leave this empty. popup.Set("") then notifies onChange with an empty
		// value, which OnChangePullDown drops.
		string popupItem = "";
		if(this.currentTabId == PURCHASE_TAB){
			popup.AddItem(Message.ReleaseSelectLabel);
			popup.AddItem(Message.PurchasedSelectLabel);

			// On the purchase tab, GET_DATE shows the purchased-order label. On the favorite tab,
			// the same value shows the registration-order label.
			if(currentSort == SORT.RELEASE){
				popupItem = Message.ReleaseSelectLabel;
			}
			else{
				popupItem = Message.PurchasedSelectLabel;
			}
		}
		else if(this.currentTabId == FAVORITE_TAB){
			popup.AddItem(Message.ReleaseSelectLabel);
			popup.AddItem(Message.RegSelectLabel);

			if(currentSort == SORT.RELEASE){
				popupItem = Message.ReleaseSelectLabel;
			}
			else{
				popupItem = Message.RegSelectLabel;
			}
		}
		else if(this.currentTabId == READING_TAB) {
			this.sortPullDown.gameObject.SetActive(false);
		}
		else if(this.currentTabId == BOOKMARK_TITLE_TAB || this.currentTabId == NEW_STORY_TAB){
			this.sortPullDown.gameObject.SetActive(false);
		}

		popup.Set(popupItem, true);
	}
	
	// タブ選択
	private void SelectTab(){
		// The see-more state is read per tab from the session, so a list that was expanded before
		// leaving the scene is expanded again on return.
		int seeMoreFlag = 0;	// もっとみるリストフラグ

		// タブ選択状態を保持する
		SessionData.Set<int> (SessionDataKey.BOOKSHELF_SELECT_TAB, this.currentTabId);
		// Saved permanently as well, so the next Awake can restore the tab even when the session
		// is empty.
		VCPermanentData.SetData( "BOOKSHELF_SELECT_TAB", this.currentTabId.ToString() );

		// リセット
		NGUITools.DestroyChildren(this.grid.gameObject.transform);
		NGUITools.DestroyChildren(this.storygrid.gameObject.transform);
		this.SetButtonLayout();
		this.SetHeader();
		this.SetPopupList();	// プルダウンの再設定
		// Closes the menu panel, since tabs are switched from that menu.
		this.OnTapMenuCancel();	// メニューをクローズ

		// リスト更新
		if(this.currentTabId == PURCHASE_TAB){
			// The purchase list runs as a coroutine because it may wait before reopening a popup.
			StartCoroutine(this.SetTitleList());
		}
		else if(this.currentTabId == FAVORITE_TAB){
			this.SetFavoriteList();
			seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE, 0);
		}
		else if(this.currentTabId == READING_TAB){
			this.SetReadingList();
			seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_READING, 0);
		}
		else if(this.currentTabId == BOOKMARK_TITLE_TAB){
			// Bookmarked titles go into the title grid and have no see-more paging.
			this.SetBookmarkTitleList();
		}
		else if(this.currentTabId == NEW_STORY_TAB){
			this.SetNewStoryList();
			seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY, 0);
		}

		// もっとみる
		if (seeMoreFlag == FLAG_ON){
			// Runs after the first page is built. SeeMoreStory removes the MoreStory row and
			// appends the rest; for 45 reading stories, 30 are built first and the remaining 15
			// are added here.
			this.SeeMoreStory(seeMoreFlag);
		}
	}
	
	// ボタンのレイアウト
	private void SetButtonLayout(){
		// ボタン類の取得
		UISprite tts = this.conditionPanel.Find("TitleListTab").GetComponent<UISprite>();
		// Abbreviated locals: tts/ttl are the title-list tab sprite and label, nss/nsl the
		// new-story tab, and the mp* groups are the icon, label and background of each menu entry.
		UILabel ttl = this.conditionPanel.Find("TitleListTab/Label").GetComponent<UILabel>();
		UISprite nss = this.conditionPanel.Find("NewStoryTab").GetComponent<UISprite>();
		UILabel nsl = this.conditionPanel.Find("NewStoryTab/Label").GetComponent<UILabel>();
		UISprite mpbi = this.menuPanel.Find("MenuListPopup/Bookmark/Icon").GetComponent<UISprite>();
		UILabel mpbl = this.menuPanel.Find("MenuListPopup/Bookmark/Label").GetComponent<UILabel>();
		UISprite mpbb = this.menuPanel.Find("MenuListPopup/Bookmark/Bg").GetComponent<UISprite>();
		UISprite mpri = this.menuPanel.Find("MenuListPopup/Reading/Icon").GetComponent<UISprite>();
		UILabel mprl = this.menuPanel.Find("MenuListPopup/Reading/Label").GetComponent<UILabel>();
		UISprite mprb = this.menuPanel.Find("MenuListPopup/Reading/Bg").GetComponent<UISprite>();
		UISprite mppi = this.menuPanel.Find("MenuListPopup/Purchase/Icon").GetComponent<UISprite>();
		UILabel mppl = this.menuPanel.Find("MenuListPopup/Purchase/Label").GetComponent<UILabel>();
		UISprite mppb = this.menuPanel.Find("MenuListPopup/Purchase/Bg").GetComponent<UISprite>();
		UISprite mpfi = this.menuPanel.Find("MenuListPopup/Favorite/Icon").GetComponent<UISprite>();
		UILabel mpfl = this.menuPanel.Find("MenuListPopup/Favorite/Label").GetComponent<UILabel>();
		UISprite mpfb = this.menuPanel.Find("MenuListPopup/Favorite/Bg").GetComponent<UISprite>();

		// The bookmark and new-story tabs share one menu entry, Bookmark, which is marked as
		// selected for either tab.
		this.SetTabLayout(tts, ttl, this.currentTabId == BOOKMARK_TITLE_TAB);
		this.SetTabLayout(nss, nsl, this.currentTabId == NEW_STORY_TAB);
		// ペラパネプルダウンUI対応につき、下記変更
		this.SetMenuLayout(mpbl, mpbb, (this.currentTabId == BOOKMARK_TITLE_TAB || this.currentTabId == NEW_STORY_TAB));
		this.SetMenuLayout(mprl, mprb, this.currentTabId == READING_TAB);
		this.SetMenuLayout(mppl, mppb, this.currentTabId == PURCHASE_TAB);
		this.SetMenuLayout(mpfl, mpfb, this.currentTabId == FAVORITE_TAB);

		// The two sub-tabs appear only in the bookmark group. The Bookmark and Reading icons are
		// tinted by color, while the Purchase and Favorite icons swap sprite names instead.
		if(this.currentTabId == BOOKMARK_TITLE_TAB || this.currentTabId == NEW_STORY_TAB){
			this.conditionPanel.Find("TitleListTab").gameObject.SetActive(true);
			this.conditionPanel.Find("NewStoryTab").gameObject.SetActive(true);

			mpbi.color = this.labelColorWhite;
			mpri.color = this.labelColorPink;
			mppi.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
			mpfi.spriteName = BOOKSHELF_ICON_CART_NAME;

			// The help button appears only in the bookmark group. OnBookshelfHelp opens the
			// favorite help URL from it.
			this.helpButton.gameObject.SetActive(true);

			// ブックマークしているタイトルが無い場合は画像を表示する
			if(BookshelfDao.BookmarkTitleDic.Count == 0){

				// 表示
				this.textureFavoriteNoImage.gameObject.SetActive (true);
			}
			else{
				// 非表示
				this.textureFavoriteNoImage.gameObject.SetActive (false);
			}
		}
		else if(this.currentTabId == READING_TAB) {
			this.conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
			this.conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);

			mpbi.color = this.labelColorPink;
			mpri.color = this.labelColorWhite;
			mppi.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
			mpfi.spriteName = BOOKSHELF_ICON_CART_NAME;

			this.helpButton.gameObject.SetActive(false);
			// ブックマーク画像非表示
			this.textureFavoriteNoImage.gameObject.SetActive (false);	
		}
		else if(this.currentTabId == PURCHASE_TAB){
			this.conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
			this.conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);

			mpbi.color = this.labelColorPink;
			mpri.color = this.labelColorPink;
			mppi.spriteName = BOOKSHELF_ICON_POINT_SELECTED_NAME;
			mpfi.spriteName = BOOKSHELF_ICON_CART_NAME;

			this.helpButton.gameObject.SetActive(false);
			// ブックマーク画像非表示
			this.textureFavoriteNoImage.gameObject.SetActive (false);	
		}
		else if(this.currentTabId == FAVORITE_TAB){
			this.conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
			this.conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);

			mpbi.color = this.labelColorPink;
			mpri.color = this.labelColorPink;
			mppi.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
			mpfi.spriteName = "bookshelf_cart_selected";

			this.helpButton.gameObject.SetActive(false);
			// ブックマーク画像非表示
			this.textureFavoriteNoImage.gameObject.SetActive (false);	
		}
	}

	// タブのレイアウト
	private void SetTabLayout(UISprite tabSprite, UILabel tabLabel, bool isSelect){
		// The selected tab is drawn at height 46 and the unselected one at 37, so the selected tab
		// stands 9 units taller.
		if(isSelect){
			tabSprite.spriteName = BOOKSHELF_TAB_SELECTED_NAME;
			tabSprite.height = 46;
			tabLabel.color = this.labelColorWhite;
		}
		else{
			tabSprite.spriteName = BOOKSHELF_TAB_UNSELECTED_NAME;
			tabSprite.height = 37;
			tabLabel.color = this.labelColorPink;
		}
	}
	
	// メニューのレイアウト
	private void SetMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect){
		// Only the selected entry gets its background sprite enabled, and its label turns to the
		// selected color.
		if(isSelect){
			menuLabel.color = this.labelColorWhite;
			selectBg.enabled = true;
		}
		else{
			menuLabel.color = this.labelColorPink;
			selectBg.enabled = false;
		}
	}

	// ヘッダーの設定
	private void SetHeader(){
		// Exactly one header child is active for each of the five tab ids. The bookmark and
		// new-story tabs share the Bookmark header.
		this.menuHeader.Find("Bookmark").gameObject.SetActive((this.currentTabId == BOOKMARK_TITLE_TAB || this.currentTabId == NEW_STORY_TAB));
		this.menuHeader.Find("Reading").gameObject.SetActive(this.currentTabId == READING_TAB);
		this.menuHeader.Find("Purchase").gameObject.SetActive(this.currentTabId == PURCHASE_TAB);
		this.menuHeader.Find("Favorite").gameObject.SetActive(this.currentTabId == FAVORITE_TAB);
	}
	
	// 所持タイトル情報の作成
	private IEnumerator SetTitleList(){
		// Titles missing from master data return null here, and CreateTitleButton skips them.
		// GridSort then moves the created buttons into the chosen order.
		foreach(KeyValuePair<int, string> p in BookshelfDao.PurchaseTitleDic){
			CreateTitleButton(MasterDao.MTitleDao.GetDto(p.Key));
		}

		// ソート
		this.GridSort();
		
		// 購入ポップアップを表示する場合は再度表示
		if(SessionData.Get<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG) == true){
			// メッセージポップアップか決済ポップアップが表示されている場合は表示させない
			MessagePopup messagePopup = FindObjectOfType<MessagePopup>();
			while(messagePopup != null){
				yield return null;
			}
			ShopPopup shopPopup = FindObjectOfType<ShopPopup>();
			while(shopPopup != null){
				yield return null;
			}
			// Reopens the purchased-title popup for the remembered title. isTap is false so the
			// popup's saved sort, offset and scroll keys are kept.
			OnTapTitle(SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_ID), false);
		}
		else if(SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG) == true){
			// Reopens the story-detail popup when it was open before the last transition.
			OpenStoryDetailPopup();
		}

		// The tab guard and loading flag are cleared only after the list exists, so pull-down
		// changes before this point are ignored.
		this.isRoll = false;

		//シーン読み込みの終了通知
		this.isSceneLoadingFlag = false;
	}
	
	// お気に入りストーリー情報の作成
	private void SetFavoriteList(int seeMoreFlag = 0){
		IList<int> idList = new List<int>();

		// The source dictionary depends on the sort, and its enumeration order becomes the display
		// order of the stories.
		if(this.currentSort == SORT.RELEASE){
			foreach(KeyValuePair<int, string> p in BookshelfDao.FavoriteStoryReleaseDateDic){
				idList.Add(p.Key);
			}
		}
		else if(this.currentSort == SORT.GET_DATE){
			foreach(KeyValuePair<int, string> p in BookshelfDao.FavoriteStoryGetDateDic){
				idList.Add(p.Key);
			}
		}

		// A favorite list built from GridSort or a tab switch always passes seeMoreFlag 0 and
		// starts on the first page.
		this.createStoryGrid(idList, seeMoreFlag);
	}
	
	// 読みかけストーリー情報の作成
	private void SetReadingList(int seeMoreFlag = 0){
		IList<int> idList = new List<int>();

		// The reading list has a single order, the enumeration order of ReadingStoryDic.
		foreach(KeyValuePair<int, string> p in BookshelfDao.ReadingStoryDic){
			idList.Add(p.Key);
		}
		
		this.createStoryGrid(idList, seeMoreFlag);
	}
	
	// ブックマーク済みタイトル情報の一覧
	private void SetBookmarkTitleList(){
		// Titles are created in BookmarkTitleDic order, and no sort index is applied to them.
		foreach(KeyValuePair<int, string> p in BookshelfDao.BookmarkTitleDic){
			CreateTitleButton(MasterDao.MTitleDao.GetDto(p.Key));
		}

		// 独自ソート
		var gridData = this.grid.GetComponent<UIGrid>();
		// The sorting mode is set to Custom and the grid is laid out. No index map is used for
		// this tab, unlike GridSort.
		gridData.sorting = UIGrid.Sorting.Custom;
		gridData.Reposition();
		
		this.isRoll = false;

		//シーン読み込みの終了通知
		this.isSceneLoadingFlag = false;
	}
	
	// （更新）ストーリー情報の作成
	private void SetNewStoryList(int seeMoreFlag = 0){
		IList<int> idList = new List<int>();

		foreach(KeyValuePair<int, string> p in BookshelfDao.NewStoryDic){
			idList.Add(p.Key);
		}
		
		this.createStoryGrid(idList, seeMoreFlag);
	}
	
	// ストーリーボタン群を作成する
	private void createStoryGrid(IList<int> storyIdList, int seeMoreFlag){
		// Reset here so that after this build the list holds only this call's MoreStory row.
		list_storygrid.Clear ();
		
		MGstoryDto storyDto;
		int count = 0;
		
		foreach (int storyId in storyIdList){
			//リストの取得
			storyDto = MasterDao.MGstoryDao.GetDto(storyId);
			// A null storyDto is never counted, so it does not use up one of the 30 slots.
			if(storyDto == null){
				// An id missing from master is skipped, and the build goes on with the next one.
				continue;
			}
			
			// On the reading tab, stories of StoryType 1 are dropped without being counted. Every
			// other story goes to the paging branch below.
			if(this.currentTabId == READING_TAB && storyDto != null && storyDto.StoryType == 1){
			}
			else{
				// count is the position among shown stories. The first pass builds positions 0 to
				// 29, and the see-more pass builds positions from 30 on, so names on the second
				// page continue from "0030".
				if(seeMoreFlag == FLAG_OFF){
					if(count < displayLimitCount){
						this.CreateStoryButton(storyDto, count);
					}
				}
				else{
					if(displayLimitCount <= count){
						this.CreateStoryButton(storyDto, count);
					}
				}
				
				// Incremented even when no button is built, so positions stay the same across both
				// passes.
				count++;
			}
		}
		
		// A MoreStory row is added at the end of every build. When the condition below fails, it
		// stays in the active state it had in the template.
		GameObject moreStory = GameObject.Instantiate (this.scrollPanel.Find("MoreStory").gameObject, this.storygrid) as GameObject;
		GameObject moreStoryLabel = moreStory.gameObject.transform.Find("Label").gameObject;
		moreStoryLabel.GetComponent<UILabel>().text = Message.MoreReadLabel;
		list_storygrid.Add (moreStory);
		
		// Shown only on the first page and only when the raw id list holds more than 30 entries.
		// For example, 31 ids show the row and 30 do not.
		if(seeMoreFlag == FLAG_OFF && displayLimitCount < storyIdList.Count){
			moreStory.SetActive(true);
			// NGUI resolves "SeeMoreStory" by name, so renaming that method breaks this button
			// without a compile error. Its single parameter is set to FLAG_ON.
			EventDelegate moreList = new EventDelegate(this, "SeeMoreStory");
			moreList.parameters[0].value = FLAG_ON;
			moreStoryLabel.GetComponent<UIEventTrigger>().onClick.Add(moreList);
			moreStoryLabel.SetActive(true);
		}
		
		// Lays out the story grid after all children are added.
		this.storygrid.GetComponent<UIGrid>().Reposition();
		
		// Clears the tab guard and loading flag once the story list is in place.
		this.isRoll = false;
		
		//シーン読み込みの終了通知
		this.isSceneLoadingFlag = false;
	}

	// もっとみる
	private void SeeMoreStory(int seeMoreFlag){
		// Removes the first page's MoreStory row. The already built buttons are kept, because
		// nothing clears the grid here.
		GameObject.Destroy(list_storygrid[0]);

		// Sets the tab's see-more session flag so that a later SelectTab, for example after
		// returning from a story, expands the list again.
		if(this.currentTabId == READING_TAB){
			SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_READING,1);
			SetReadingList(seeMoreFlag);
		}
		else if(this.currentTabId == NEW_STORY_TAB){
			SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY,1);
			SetNewStoryList(seeMoreFlag);
		}
		else if(this.currentTabId == FAVORITE_TAB){
			SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE,1);
			SetFavoriteList(seeMoreFlag);
		}
	}
	
	// タイトルボタン作成
	private void CreateTitleButton(MTitleDto titleDto) {
		// Titles not found in master data produce no button.
		if(titleDto == null) {
			return;
		}

		GameObject titleButton = this.scrollPanel.Find("TitleButtonBase").gameObject;
		GameObject titleObject = GameObject.Instantiate(titleButton, this.grid) as GameObject;
		// The name is the title id, because GridSort converts child names back with
		// Convert.ToInt32 to find each title.
		titleObject.name = titleDto.TitleId.ToString ();
		titleObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		titleObject.SetActive(true);

		titleObject.transform.Find("TitleText").GetComponent<UILabel>().text = titleDto.Name;
		titleObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleDto.BgColor1;

		// NGUI calls OnTapTitle by name with (titleId, true), which marks it as a real tap.
		EventDelegate setSelectTitle = new EventDelegate(this, "OnTapTitle");
		setSelectTitle.parameters[0].value = titleDto.TitleId;
		setSelectTitle.parameters[1].value = true;
		titleObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(setSelectTitle);
		
		// 画像取得
		titleObject.AddComponent<LazyLoadTexture>().SetUrl( titleDto.ImgUrl, (Texture2D texture) => {
			titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
		} );
		titleObject.AddComponent<LazyLoadTexture>().SetUrl( titleDto.IntroImgUrl, (Texture2D texture) => {
			titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
			titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
			titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
		} );
	}
	
	// ストーリーボタン作成
	private void CreateStoryButton(MGstoryDto dto, int index) {
		// Stories whose title is missing from master data are skipped, so a gap in numbered names
		// can appear.
		MTitleDto titleDto = MasterDao.MTitleDao.GetDto(dto.TitleId);
		if(titleDto == null) {
			return;
		}
		
		GameObject storyPrefab = this.scrollPanel.Find("StoryButtonBase").gameObject;
		GameObject storyObject = GameObject.Instantiate(storyPrefab, this.storygrid) as GameObject;
		// The index is zero-padded to four digits, so 7 becomes "0007". OnExchangeStory later
		// looks up the row by this name.
		storyObject.name = index.ToString("0000");
		storyObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		
		storyObject.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
		storyObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);
		// The caption comes from BookshelfDao by story id and is drawn with the text and outline
		// colors parsed below.
		string caption = BookshelfDao.GetStoryCaption(dto.GstoryId);
		UILabel storyLabel = storyObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
		storyLabel.text = caption;
		
		Color textColor;
		Color uwabanColor;
		// Both parses use the same literal, so the caption text and its effect share one color.
		ColorUtility.TryParseHtmlString("#9B9B9BFF", out textColor);
		ColorUtility.TryParseHtmlString("#9B9B9BFF", out uwabanColor);
		storyLabel.color = textColor;
		storyLabel.effectColor = uwabanColor;
		
		// タイトル
		string title = titleDto.Name;								// タイトル名
		// The title's background color tints the Shadow sprite, and its text color is used for the
		// title label.
		Color titleBgColor = titleDto.BgColor1;							 
		Color titleTextColor = titleDto.TextColor1;						 
		
		UILabel titleLable = storyObject.transform.Find("TitleLabel").GetComponent<UILabel>();
		titleLable.text = title;
		titleLable.color = titleTextColor;
		
		GameObject shadow = storyObject.transform.Find("Shadow").gameObject;
		shadow.GetComponent<UISprite>().color = titleBgColor;
		
		// 読む遷移リンク情報
		EventDelegate nextStory = new EventDelegate(this, "OnTapStory");
		nextStory.parameters[0].value = dto.GstoryId;
		storyObject.GetComponent<UIEventTrigger>().onClick.Add(nextStory);
		
		// 詳細
		if(!string.IsNullOrEmpty(dto.Detail)) {
			GameObject detail = storyObject.transform.Find("Detail").gameObject;
			detail.GetComponent<UILabel>().text = dto.Detail;
			detail.SetActive(true);
		}
		
		// 非表示にしとく
		if(dto.StoryType == 3|| dto.StoryType == 1 || dto.StoryType == 4) {
			storyObject.transform.Find("Rating").gameObject.SetActive(false);
			storyObject.transform.Find("RatingCount").gameObject.SetActive(false);
		}
		else{
			storyObject.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)dto.RatingAverage/(float)5;
			storyObject.transform.Find("RatingCount").GetComponent<UILabel>().text = "(" + dto.RatingCount.ToString() + ")";
		}
		
		// Type 3 stories and play-limited stories get neither a read button nor an exchange
		// button.
		if (dto.StoryType != 3 && dto.PlayLimitStoryFlag != 1) {
			
			GameObject readButton = storyObject.transform.Find("ReadButton").gameObject;
			UILabel readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
			
			GameObject exchangeButton = storyObject.transform.Find("ExchangeButton").gameObject;
			UILabel exchangeLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
			
			bool isPurchased = UserDao.isGstoryPurchase(dto.GstoryId);
			int continueScenarioId = UserDao.GetGstoryContinueScenario(dto.GstoryId);
			
			// 購入済みはタイトル画面へ続きから開く
			if(this.currentTabId == READING_TAB && (continueScenarioId > 0)) {
				
				readLabel.text = Message.ReadMore;
				
				readButton.SetActive(true);
				
				// This read button also passes the continue scenario id, so OnReadStory resumes
				// from that point.
				EventDelegate nextReadStory = new EventDelegate(this, "OnReadStory");
				nextReadStory.parameters[0].value = dto.GstoryId;
				nextReadStory.parameters[1].value = continueScenarioId;
				readButton.GetComponent<UIEventTrigger>().onClick.Add(nextReadStory);
				
				exchangeButton.SetActive(false);
			}
			else {
				
				// A read button appears when the story is purchased or has a free chapter.
				if(isPurchased || dto.FreeChapterId != 0) {
					
					// Label order: purchased or costs no points gives Read; otherwise
					// AllStoryFreeFlag 1 or 2 gives AllFreeRead; anything else gives TrialRead.
					if (isPurchased || dto.ExchangePoint <= 0) {
						readLabel.text = Message.Read;
					}
					else if (dto.AllStoryFreeFlag == 1) {
						readLabel.text = Message.AllFreeRead;
					}
					else if (dto.AllStoryFreeFlag == 2) {
						readLabel.text = Message.AllFreeRead;
					}
					else {
						readLabel.text = Message.TrialRead;
					}
					
					readButton.SetActive(true);
					
					EventDelegate nextReadStory = new EventDelegate(this, "OnReadStory");
					nextReadStory.parameters[0].value = dto.GstoryId;
					// Only the id is set here, so OnReadStory gets its default continue id of 0.
					readButton.GetComponent<UIEventTrigger>().onClick.Add(nextReadStory);
				}
				
				// The exchange button appears for unpurchased stories that cost points. It also
				// carries the row name so the row can be updated after a purchase.
				if(!isPurchased && 0 < dto.ExchangePoint) {
					
					exchangeLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
					
					EventDelegate nextExchangeStory = new EventDelegate(this, "OnExchangeStory");
					nextExchangeStory.parameters[0].value = dto.GstoryId;
					nextExchangeStory.parameters[1].value = storyObject.name;
					exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(nextExchangeStory);
					
					exchangeButton.SetActive(true);
				}
			}
		}
		
		// 画像取得
		storyObject.AddComponent<LazyLoadTexture>().SetUrl( dto.ImgUrl, (Texture2D texture) => {
			storyObject.transform.Find("Loading").gameObject.SetActive(false);
			UITexture storyTexture_Base = storyObject.transform.Find("Icon").GetComponent<UITexture>();
			storyTexture_Base.mainTexture = texture;

			// アルファ値初期化
			storyTexture_Base.alpha = 0;
			storyObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;

		});

		storyObject.SetActive(true);
	}
	
	// タイトルボタンタッチ
	// タイトルにタップイベントの設定
	// タブの判定
	private void OnTapTitle(int titleId, bool isTap) {
		// A real tap resets the popup's story sort, list offset and scroll bar. Reopening from
		// SetTitleList passes false and keeps them.
		if (isTap == true) {
			SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, (int)SORT.RELEASE);
			SessionData.Delete(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
			SessionData.Delete (SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);
		}
		
		// The open flag is cleared here, and the popup code is expected to set it when it wants to
		// be reopened.
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
		SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_TITLE_ID, titleId);
		
		// ブックマークされているタイトルリストのときは、タイトルシーンへ遷移
		if(this.currentTabId == BOOKMARK_TITLE_TAB) {
			SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
		}
		// 購入済みタイトルリストのときは購入済みポップアップ表示
		else if(this.currentTabId == PURCHASE_TAB){
			StartCoroutine(this.OpenBookshelfPopup(titleId));
		}
	}
	
	/// <summary>
	/// ストーリー詳細ポップアップ表示
	/// </summary>
	public void OnTapStory(int storyId) {

		// Records which tab the detail popup was opened from, for event logging.
		this.SetStoryDetailRouteEvent ();

		SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, (int)SORT.RELEASE);
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
		
		// 戻る時のリスト表示維持設定
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG,FLAG_ON);
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, this.scrollPanel.localPosition.y);
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, this.scrollPanel.GetComponent<UIPanel>().clipOffset.y);
		
		// ポップアップを表示する
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), ()=>{
			// Bookshelfのタスクを再仕掛け
			StartCoroutine(this.StartTask());
		}).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);
	}
	
	// 購入済みポップアップを表示
	private IEnumerator OpenBookshelfPopup(int titleId) {
		//表示開始
		CommonWebRequest.GetLoadingPanel().Visible(500);
		
		// ストーリー詳細ポップアップが表示されている場合は表示しない
		StoryDetailPopup storyPopup = FindObjectOfType<StoryDetailPopup>();
		while(storyPopup != null){
			yield return null;
		}
		// ポップアップを表示する
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BookshelfPopup"), ()=>{
			//表示終了
			CommonWebRequest.GetLoadingPanel().Invisibul();
			// ストーリー詳細ポップアップが開かれていた場合は再度表示する
			if(SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG) == true){
				// After the purchased popup closes, the story-detail popup is reopened when the
				// flag asks for it.
				OpenStoryDetailPopup();
			}
		}).GetComponent<BookshelfPopup>().ShowPopup(titleId);
	}

	// ストーリー詳細ポップアップを表示
	private void OpenStoryDetailPopup() {

		this.SetStoryDetailRouteEvent ();

		// The flag is cleared before showing. If the popup sets it again, the close callback
		// reopens the popup, and this repeats until the flag stays false.
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), ()=>{
			if(SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG) == true){
				OpenStoryDetailPopup();
			}
			else{
				// When the loop ends, the tab and sort are read back from the session and
				// StartTask rebuilds the screen, since the popup may have changed them.
				currentTabId = SessionData.Get<int> (SessionDataKey.BOOKSHELF_SELECT_TAB);
				currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int> (SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)SORT.RELEASE));

				StartCoroutine(StartTask());
			}
		}).GetComponent<StoryDetailPopup>().ShowStoryDetailPopupFromBookshelf(SessionData.Get<int> (SessionDataKey.BOOKSHELF_SELECT_STORY_ID, 0));
	}

	/// <summary>
	/// ストーリー読む遷移
	/// </summary>
	public void OnReadStory(int gstoryId, int continueScenarioId = 0) {
		// A story missing from master data is treated as type 0.
		MGstoryDto storyDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		int storyType = storyDto != null ? storyDto.StoryType : 0;
		int gstoryContinueStoryType = UserDao.GetGstoryContinueChapterStoryType (gstoryId);

		// Both helpers write session state for the story scene. The continue id of 0 from plain
		// read buttons is passed through unchanged.
		StoryHelper.SetContinueSession(gstoryId, continueScenarioId);
		StoryHelper.SetSpecialStorySession(storyType, gstoryContinueStoryType);

		// 戻る時のリスト表示維持設定
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG,FLAG_ON);
		// Saves the scroll state as OnTapStory does, so that coming back from the story scene
		// restores the list position.
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, this.scrollPanel.localPosition.y);
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, this.scrollPanel.GetComponent<UIPanel>().clipOffset.y);
		
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
	
	// ストーリー購入リンク
	public void OnExchangeStory(int gstoryId, string index) {
		
		// Logs the exchange with the same tab-to-route mapping used for story details.
		this.SetExchangeRouteEvent ();
		
		// ポップアップを表示する
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), ()=>{
			// After the popup closes, a successful purchase hides the exchange button on the row
			// named index and shows the read button with the Read label.
			if(UserDao.isGstoryPurchase(gstoryId)){
				
				string setIndex = "";
				setIndex = index;
				
				GameObject targetObject = storygrid.Find(setIndex).gameObject;
				targetObject.transform.Find("ExchangeButton").gameObject.SetActive(false);
				
				GameObject readButton = targetObject.transform.Find("ReadButton").gameObject;
				readButton.SetActive(true);
				readButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Read;
			}
		}).GetComponent<GstoryExchangePopup>().SetData(gstoryId);
	}
	
	private void InitPullDown() {
		// Resets both the title and story sorts to release order. Only the purchase and favorite
		// tab handlers call it, since only those tabs show a sort.
		this.currentSort = SORT.RELEASE;
		SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)currentSort);
		SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, (int)SORT.RELEASE);
	}
	
	// ボタンイベント設定
	// 購入済みタブ選択
	public void OnTapPurchasedTab(){
		
		// Tapping the tab that is already open does nothing, and the isRoll guard drops taps while
		// a list is still being built.
		if(currentTabId == PURCHASE_TAB)
			return;
		
		if(isRoll == true) return;
		isRoll =true;
		
		//シーン読み込みの開始通知
		isSceneLoadingFlag = true;
		
		// Scrolls to the top and clears saved scroll and see-more state before SelectTab rebuilds
		// the list.
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		ScrollSessionReset();
		InitPullDown();
		currentTabId = PURCHASE_TAB;
		
		this.SelectTab();
	}
	
	// お気に入りタブ選択
	public void OnTapFavoriteTab(){
		// Same guards and reset as the purchase tab, including InitPullDown, because the favorite
		// tab also has a sort.
		if(currentTabId == FAVORITE_TAB)
			return;
		
		if(isRoll == true) return;
		isRoll =true;
		
		//シーン読み込みの開始通知
		isSceneLoadingFlag = true;
		
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		ScrollSessionReset();
		InitPullDown();
		currentTabId = FAVORITE_TAB;
		
		this.SelectTab();
	}
	
	// 読みかけタブ選択
	public void OnTapReadingTab(){
		// Same guards as the purchase tab. There is no InitPullDown, because this tab hides the
		// sort.
		if(currentTabId == READING_TAB)
			return;
		
		if(isRoll == true) return;
		isRoll =true;
		
		//シーン読み込みの開始通知
		isSceneLoadingFlag = true;
		
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		ScrollSessionReset();
		currentTabId = READING_TAB;
		
		this.SelectTab();
	}
	
	// ブックマーク済みタイトルタブ選択
	public void OnTapBookmarkTitleTab(){
		// Same guards as the reading tab, since this tab also has no sort.
		if(currentTabId == BOOKMARK_TITLE_TAB)
			return;
		
		if(isRoll == true) return;
		isRoll =true;
		
		//シーン読み込みの開始通知
		isSceneLoadingFlag = true;
		
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		ScrollSessionReset();
		currentTabId = BOOKMARK_TITLE_TAB;
		
		this.SelectTab();
	}
	
	// （更新）ストーリータブ
	public void OnTapNewStoryTab(){
		// Same guards as the reading tab. LoadImgUrl may later replace this tab with the bookmark
		// tab when no bookmarks exist.
		if(currentTabId == NEW_STORY_TAB)
			return;

		if(isRoll == true) return;
		isRoll =true;
		
		//シーン読み込みの開始通知
		isSceneLoadingFlag = true;
		
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		ScrollSessionReset();
		currentTabId = NEW_STORY_TAB;
		
		this.SelectTab();
	}
	
	// 購入済みタブプルダウン変更
	public void OnChangePullDown(){
		//シーン読み込み中はプルダウンの値切り替えのタイミングはリストを作り直すので、表示を開始させないように除外します
		if(this.isSceneLoadingFlag == true) return;
		//プルダウンがすげ替わるとき、３つのタイミングで起動するのでエラー対応
		if(UIPopupList.current.value == "") return;
		
		// The label is set by hand from the selected value.
		this.sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;
		
		// Any non-empty value other than the release label selects GET_DATE.
		if(UIPopupList.current.value == Message.ReleaseSelectLabel){
			this.currentSort = SORT.RELEASE;
		}
		else{
			this.currentSort = SORT.GET_DATE;
		}
		
		SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)currentSort);
		
		ScrollSessionReset();
		
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		
		// GridSort moves purchased titles into the new order, or rebuilds the favorite list from
		// the matching dictionary.
		this.GridSort();
	}
	
	// メニューボタンタッチ
	public void OnTapMenuButton(){
		this.menuPanel.gameObject.SetActive(true);
	}
	
	// メニューボタンキャンセル
	public void OnTapMenuCancel(){
		// Hides the menu and resets its alpha tween to run from 0 to 1 over 0.2 seconds, ready for
		// the next time the menu opens.
		this.menuPanel.gameObject.SetActive(false);
		
		this.menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>().from = 0;
		this.menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>().to = 1;
		this.menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>().duration = 0.2f;
		
		this.menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>().ResetToBeginning ();
		this.menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>().PlayForward ();
	}
	
	public void OnBookshelfHelp() {
		// Does nothing when the help URL is empty.
		if(BookshelfDao.FavoriteHelpUrl.Length > 0) {
			
			GameObject panel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
			WebViewPopup webViewPopup = panel.GetComponent<WebViewPopup>();
			webViewPopup.SetUrl(BookshelfDao.FavoriteHelpUrl);
		}
	}
	// チュートリアル一本化対応追加開始
	public void ShowTutorialBookshelf(){
	// Shown only when UserDao reports that the first-visit bookshelf tutorial should still be
	// displayed.
	if(UserDao.GetDtoTutorialDisplay(TutorialType.BookshelfSceneFirstTime,0)){
			GameObject tutorialBookshelfPrefab = (GameObject)GameObject.Instantiate (Resources.Load (TUTORIAL_BOOKSHELF_PREFAB_PATH));
			tutorialBookshelfPrefab.name = TUTORIAL_BOOKSHELF_PREFAB_NAME;
			tutorialBookshelfPrefab.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
			tutorialBookshelfPrefab.transform.Find("TutorialMask").gameObject.SetActive(true);
			tutorialBookshelfPrefab.transform.Find("CaptionSprite").gameObject.SetActive(true);
			
			//カメラ設定による画面ズレバグ防止処理
			Vector3 tutorialBookshelfPrefabScale = tutorialBookshelfPrefab.transform.localScale;
			// The scale is forced to 1 after reparenting, so the overlay lines up with the screen.
			tutorialBookshelfPrefabScale = new Vector3(1,1,1);
			tutorialBookshelfPrefab.transform.localScale = tutorialBookshelfPrefabScale;
			
			// Tapping the overlay background calls OnTutorialBookshelfClose by name.
			EventDelegate onClose = new EventDelegate(this, "OnTutorialBookshelfClose");
			tutorialBookshelfPrefab.transform.Find("BackGround").GetComponent<UIEventTrigger>().onClick.Add(onClose);
			
			tutorialBookshelfPrefab.transform.Find("CaptionSprite/Label").GetComponent<UILabel>().text = Message.TutorialMessage24;
		}
	}
	
	//書架画面 チュートリアルクローズイベント
	public void OnTutorialBookshelfClose(){
		// Destroys the overlay and reports the tutorial type as used through TutorialUpdateDao.
		GameObject.Destroy(GameObject.Find("UIRoot/MainCamera").transform.Find(TUTORIAL_BOOKSHELF_PREFAB_NAME).gameObject);
		StartCoroutine(TutorialUpdateDao.Using(TutorialType.BookshelfSceneFirstTime,true));
	}
	// チュートリアル一本化対応追加終了
	
	
	/// <summary>
	/// タイトルIDをキーにして、ストーリー一覧取得
	/// </summary>
	private IList<BookshelfDto> GetStoryList(IDictionary<int, IList<BookshelfDto>> dic, int titleId) {
		// TryGetValue leaves list null when titleId is absent, so callers get null for an unknown
		// title.
		IList<BookshelfDto> list;
		dic.TryGetValue (titleId, out list);
		return list;
	}
	
	/// <summary>
	/// データ初期読み込み
	/// </summary>
	private IEnumerator StartTask() {
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		// The flag is sent as it stands, and it is switched off only after the first load
		// finishes.
		parameters.Add ("common_master_check_flag", this.commonMasterCheckFlag);

		// Every dictionary read below depends on this load having finished.
		yield return StartCoroutine(BookshelfDao.Using(parameters));

		/// 更新チェックを行わない場合は初期化対象外にしてデータ保持を行う対応 ここから
		this.commonMasterCheckFlag = FLAG_OFF;
		/// ここまで

		// ソートインデックス
		pReleaseSortIndex = new Dictionary<int, int>();
		cReleaseSortIndex = new Dictionary<int, int>();
		// The release index covers purchased titles only, and titles missing from master data are
		// left out.
		pReleaseSortIndex = this.SetReleaseSortIndex (BookshelfDao.PurchaseTitleDic);
		// Builds pPurchaseSortIndex from the purchase dictionary values.
		SetPurchaseSortIndex();
		
		// 画像のURL
		LoadImgUrl();
		
		// リスト復元
		this.SelectTab();
		
		// The scroll position is restored after SelectTab has rebuilt the list, and the flag is
		// then cleared so the position is applied only once.
		if(SessionData.Get<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, 0) == FLAG_ON){
			float y = SessionData.Get<float>(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanelLocalPositionY);
			float clipY =SessionData.Get<float>(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanelClipOffsetY);
			this.scrollPanel.localPosition = new Vector3(0,y,0);
			this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0,clipY);
			SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG,FLAG_OFF);
		}

		// Notifies the common scene manager that the scene may start.
		StartCoroutine(CommonSceneManager.StartScene());

		//============取得したタイトルのチュートリアル追加
		if(UserDao.GetDtoTutorialDisplay(TutorialType.BookshelfSceneFirstTime,0)){
			// On a first visit, the help web page also opens after loading.
			this.OnBookshelfHelp();
		}
	}
	
	// 画像のURLセット
	private void LoadImgUrl(){
		// Runs before SelectTab, so when there are no bookmarks, a saved new-story tab is replaced
		// by the bookmark tab.
		if(BookshelfDao.BookmarkTitleDic.Count == 0 && this.currentTabId == NEW_STORY_TAB){
			this.currentTabId = BOOKMARK_TITLE_TAB;
		}
		
		// ブックマーク数が0の場合、以下の処理
		if(BookshelfDao.BookmarkTitleDic.Count == 0){
			// The placeholder image comes from MasterDao.SRC_DOMAIN followed by the file name from
			// BookshelfDao, and it fades in once loaded.
			this.textureFavoriteNoImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(MasterDao.SRC_DOMAIN + BookshelfDao.FavoriteNoImageFileName, (Texture2D texture) => {
				this.textureFavoriteNoImage.GetComponent<UITexture>().mainTexture = texture;
				this.textureFavoriteNoImage.GetComponent<TweenAlpha>().enabled = true;
			});
			
			this.textureFavoriteNoImage.gameObject.SetActive (true);
			
			// ブックマークタブ更新脱落対応
			this.conditionPanel.Find("NewStoryTab").GetComponent<UIButton> ().enabled = false;
		}
	}
	
	// グリットソート
	private void GridSort(){
		// The title grid uses Custom sorting so that the sibling positions set below are kept.
		UIGrid gridData = this.grid.GetComponent<UIGrid>();
		
		// カスタムにする
		gridData.sorting = UIGrid.Sorting.Custom;
		
		// 並びを決める
		Dictionary<int,int> setIndex = null;
		// Only the purchase tab reorders titles by index. The favorite tab is rebuilt from the
		// dictionary for the current sort, and other tabs are left as they are.
		if(this.currentTabId == PURCHASE_TAB){
			if(this.currentSort == SORT.RELEASE){
				setIndex = this.pReleaseSortIndex;
			}
			else if(this.currentSort == SORT.GET_DATE){
				setIndex = this.pPurchaseSortIndex;
			}
		}
		else if(this.currentTabId == FAVORITE_TAB){
			NGUITools.DestroyChildren(storygrid.gameObject.transform);
			this.SetFavoriteList();
		}
		
		// タイトルの並び替え
		if(setIndex != null){
			// Each map entry moves the title whose name parses to the key to that sibling index.
			// Map entries are in position order (0, 1, 2…), so each title lands behind those
			// placed before it.
			foreach(KeyValuePair<int, int> e in setIndex){
				foreach(Transform t in gridData.GetChildList()){
					
					// 対象を見つける
					int titleId = Convert.ToInt32(t.name);
					if(titleId == e.Key){
						// 並び替え
						t.SetSiblingIndex(e.Value);
						break;
					}
				}
			}
			
			// 再配置
			gridData.Reposition();
		}
	}
	
	// リリース順レンジ格納
	private Dictionary<int, int> SetReleaseSortIndex(IDictionary<int, string> dic) {
		// Maps title id to position by release date. Titles missing from master data get no entry,
		// and GridSort then leaves them in place.
		Dictionary<int, int> sortIndex = new Dictionary<int, int>();
		IList<MTitleDto> dtoList = new List<MTitleDto>();
		
		foreach (KeyValuePair<int, string> pair in dic) {
			MTitleDto dto = MasterDao.MTitleDao.GetDto(pair.Key);
			if(dto != null) {
				dtoList.Add(dto);
			}
		}
		
		if(dtoList != null){
			
			Dictionary<int,string> val = new Dictionary<int, string>();
			
			// リストをループ
			foreach (MTitleDto dto in dtoList){
				// Keys of dic are unique, so Add never meets a duplicate title id here.
				val.Add(dto.TitleId,dto.ReleaseDate);
			}
			
			int i = 0;
			List<KeyValuePair<int, string>> sortedList = sortStringByValue (val);
			// The ascending sort is reversed, so the largest release string gets index 0. With "B"
			// greater than "A", title B goes first.
			sortedList.Reverse ();
			foreach(KeyValuePair<int, string> item in sortedList) {
				sortIndex.Add (item.Key, i++);
			}
		}
		return sortIndex;
	}
	
	private Dictionary<int, int> SetReleaseSortIndexStory(IList<BookshelfDto> list) {
		Dictionary<int, int> sortIndex = new Dictionary<int, int>();
		
		// The list must really be a List<BookshelfDto>. It is sorted and reversed in place, so the
		// caller's list ends up in descending story release order.
		List<BookshelfDto> dtoList = (List<BookshelfDto>)list;
		dtoList.Sort(delegate(BookshelfDto a, BookshelfDto b)
		             {
			return String.Compare(a.StoryReleaseDate, b.StoryReleaseDate);
		}
		             );
		
		dtoList.Reverse();
		int i = 0;
		foreach(BookshelfDto dto in dtoList) {
			sortIndex.Add (dto.StoryId, i++);
		}
		return sortIndex;
	}
	
	// 購入順レンジ格納
	private void SetPurchaseSortIndex() {
		Dictionary<int,string> val = new Dictionary<int, string>();
		pPurchaseSortIndex = new Dictionary<int, int>();
		
		// Uses the PurchaseTitleDic value strings as the order key, so the largest value gets
		// position 0.
		val = BookshelfDao.PurchaseTitleDic as Dictionary<int,string>;
		
		int i = 0;
		List<KeyValuePair<int, string>> sortedList = sortStringByValue (val);
		sortedList.Reverse ();
		foreach(KeyValuePair<int, string> item in sortedList) {
			pPurchaseSortIndex.Add (item.Key, i++);
		}
	}
	
	private List<KeyValuePair<int, string>> sortStringByValue(Dictionary<int, string> dict) {
		//  Enumerableでリストに変換
		List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(dict);
		//  Value(V)の比較関数（Comparison(T)デリゲート）を作ってCompare()へ渡す
		list.Sort(delegate(KeyValuePair<int, string> kvp1, KeyValuePair<int, string> kvp2)
		          {
			// String.Compare is culture-sensitive, and List.Sort is not stable, so titles with
			// equal value strings may come out in any relative order.
			return String.Compare(kvp1.Value, kvp2.Value);
		}
		          );
		
		return list;
	}
	
	/// <summary>
	/// [MonoBehavior]
	/// シーン回収時の処理
	/// </summary>
	void OnDestroy() {
		
	}
	
	/// <summary>
	/// リストのスクロールがリセットされる条件
	/// </summary>
	private void ScrollSessionReset(){
		// Resets the saved scroll state to the defaults and collapses all three see-more lists.
		// Awake, the tab handlers and the pull-down all call this.
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, FLAG_OFF);
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanelLocalPositionY);
		SessionData.Set(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanelClipOffsetY);
		
		// もっとみるフラグ
		SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_READING, 0);
		SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY, 0);
		SessionData.Set(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE, 0);
	}

	public void SetStoryDetailRouteEvent() {

		// Purchase and bookmark tabs set no route.
		if(this.currentTabId == FAVORITE_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_FAVORITE_TAB);
		}else if(this.currentTabId == READING_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_READING_TAB);
		}else if(this.currentTabId == NEW_STORY_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_NEW_STORY_TAB);
		}
	}

	public void SetExchangeRouteEvent() {
		
		// Same tab-to-route mapping as SetStoryDetailRouteEvent, used before the exchange popup
		// opens.
		if(this.currentTabId == FAVORITE_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_FAVORITE_TAB);
		}else if(this.currentTabId == READING_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_READING_TAB);
		}else if(this.currentTabId == NEW_STORY_TAB){
			EventLogDao.SetStoryDetailRoute (
				EventLogDao.ROUTE_BOOKSHELF_NEW_STORY_TAB);
		}
	}

}
