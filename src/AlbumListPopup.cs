/*
 * Builds and runs a popup that shows one title's album entries as a grid of thumbnail buttons,
 * split into a main-story tab and a special tab, with a character filter and an all-or-owned sort.
 * SetAlbumList is the entry point: it restores the tab, sort and filter from SessionData and fills
 * both pull-downs. It then starts a coroutine that loads AlbumDao for the title, caches the main
 * and special lists, attaches the pull-down callbacks and calls SelectTab. SelectTab and the
 * pull-down handlers clear the grid and rebuild it through SetMainAlbum or SetSpecialAlbum, which
 * pass each entry to SelectCreateAlbum. Sort, filter, tab and scroll position live in SessionData,
 * so they survive leaving for a story or movie and coming back; closing resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ResponseTypes;

/// <summary>
/// アルバム一覧.
/// </summary>
public class AlbumListPopup : MonoBehaviour
{
	/// <summary>
	/// アルバムタイプ.
	/// </summary>
	public enum ALBUMTYPE
	{
		/// <summary>
		/// Values run from 1 to 4 and are compared with the integer AlbumType of each AlbumDto; in
		/// this class only the movie value changes behaviour.
		/// </summary>
		ALBUM_TYPE_STILL = 1,
		ALBUM_TYPE_MOVIE,
		ALBUM_TYPE_VOICE,
		ALBUM_TYPE_LIVE2D
	}

	/// <summary>
	/// ソートタイプ.
	/// </summary>
	public enum SORT
	{
		/// <summary>
		/// ALL is 0 and POSSEESION is 1; these values double as indexes into sortNameSet and
		/// sortNameList, so their order must match those lists.
		/// </summary>
		ALL,
		POSSEESION
	}

	/// <summary>
	/// ばね定数.
	/// </summary>
	private const float	SPRING_POWER = 10f;

	/// <summary>
	/// メインストーリータブ。.
	/// </summary>
	private const int MAIN_TITLE_TAB = 1;

	/// <summary>
	/// 特別篇タブ。.
	/// </summary>
	private const int SPECIAL_TITLE_TAB = 2;

	/// <summary>
	/// スクロールパネル.
	/// </summary>
	[SerializeField] private Transform scrollPanel;

	/// <summary>
	/// タブパネル.
	/// </summary>
	[SerializeField] private Transform conditionPanel;

	/// <summary>
	/// 現在のタブID.
	/// </summary>
	private int currentTabId;

	/// <summary>
	/// タブ選択色.
	/// </summary>
	private Color labelColorWhite;

	/// <summary>
	/// タブ選択色.
	/// </summary>
	private Color labelColorPink;

	/// <summary>
	/// タッチボイスリストデータ.
	/// </summary>
	private List<TouchVoiceListData> touchVoiceList;

	/// <summary>
	/// 名前文字列設定.
	/// </summary>
	private string[] sortNameSet = new string[]
	{
		Message.AllPullDown,
		Message.AlbumOwned,
	};

	/// <summary>
	/// 現在のソートタイプ.
	/// </summary>
	private SORT currentSort;

	/// <summary>
	/// 所持フィルターパネル.
	/// </summary>
	private Transform PosseesionPullDownBase;

	/// <summary>
	/// 所持ソート
	/// </summary>
	private UIPopupList sortPosseesionName;

	/// <summary>
	/// 所持ソート文字リスト
	/// </summary>
	private List<string> sortNameList;

	/// <summary>
	/// 現在のフィルター。.
	/// </summary>
	private int currentFilter;

	/// <summary>
	/// フィルターパネル.
	/// </summary>
	private Transform sortPullDownBase;

	/// <summary>
	/// キャラフィルター.
	/// </summary>
	private UIPopupList sortCharaName;

	/// <summary>
	/// キャラフィルター文字リスト。.
	/// </summary>
	private List<string> charaNameFilterList;

	/// <summary>
	/// アルバムグリッド.
	/// </summary>
	private Transform albumGrid;

	/// <summary>
	/// アルバムタイトルID.
	/// </summary>
	private int albumTitleId;

	/// <summary>
	/// キャラリスト.
	/// </summary>
	private IList<MCharaDto> mMcharaDtoList;

	/// <summary>
	/// タイトル背景色.
	/// </summary>
	private Color titleBgColor;

	/// <summary>
	/// メインストーリーアルバムリスト.
	/// </summary>
	private List<AlbumListDto> mainAlbumList;

	/// <summary>
	/// 特別篇アルバムリスト.
	/// </summary>
	private List<AlbumListDto> subAlbumList;

	/// <summary>
	/// タイトル文字色。.
	/// </summary>
	private Color titleChColor;

	/// <summary>
	/// アルバムプレビューリスト.
	/// </summary>
	private List<string> albumPreviewFilterList;
	/// <summary>
	/// スクロール位置.
	/// </summary>
	private Vector3 localPanelPositon;
	/// <summary>
	/// タブ切替中フラグ.
	/// </summary>
	private bool isRoll = false;
	
	/// <summary>
	/// はじめのセットリストをします.
	/// </summary>
	/// <param name="titleId">Title identifier.</param>
	public void SetAlbumList(int tab, int titleId)
	{
		// Entering the list clears the reopen and sort flags and records the title id;
		// SetPopupList reads the title id back from SessionData, so it must be stored before that
		// call.
		SessionData.Set(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);
		SessionData.Set(SessionDataKey.ALBUM_SELECT_TITLE_ID, titleId);
		SessionData.Set(SessionDataKey.ALBUM_OPEN_SORT_FLAG, false);
		albumTitleId = titleId;
		// The tab, sort and filter read here default to the main tab, ALL and 0 (the
		// all-characters entry) when nothing was stored, and otherwise restore the choices made
		// before leaving for a story or movie.
		currentTabId = SessionData.Get<int>( SessionDataKey.ALBUM_SELECT_TAB, MAIN_TITLE_TAB);
		this.conditionPanel.Find( "MainButton/Label" ).GetComponent<UILabel>().text = Message.AlbumMainButton;
		this.conditionPanel.Find( "SpecialButton/Label" ).GetComponent<UILabel>().text = Message.AlbumSpecialButton;

		// With tweenTarget cleared, the buttons do not tint their sprites on hover or press, which
		// leaves the tab colors to SetTabLayout.
		this.conditionPanel.Find( "MainButton" ).GetComponent<UIButton>().tweenTarget = null;
		this.conditionPanel.Find( "SpecialButton" ).GetComponent<UIButton>().tweenTarget = null;

		// The selected tab gets a pink sprite with a white label; the other tab gets the reverse.
		ColorUtility.TryParseHtmlString("#FFFFFF", out labelColorWhite);
		ColorUtility.TryParseHtmlString("#CE5296", out labelColorPink);

		sortCharaName = null;
		sortPosseesionName = null;
		isRoll = false;	
		// The panel's starting local position is kept as the default scroll target for GridSort; a
		// saved vertical position from SessionData replaces only its y.
		localPanelPositon = new Vector3( this.scrollPanel.transform.localPosition.x,this.scrollPanel.transform.localPosition.y, this.scrollPanel.transform.localPosition.z);
	

		charaNameFilterList = new List<string>();
		sortNameList = new List<string>();
		albumPreviewFilterList = new List<string>();
		touchVoiceList = new List<TouchVoiceListData>();

		currentSort = SessionData.Get<SORT>(SessionDataKey.ALBUM_SELECT_SORT, SORT.ALL);
		currentFilter = SessionData.Get<int>( SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
		
		this.albumGrid = this.scrollPanel.Find("AlbumGrid");
		this.sortPullDownBase = this.transform.Find("SortPullDownBase/SortPullDown");
		this.PosseesionPullDownBase = this.transform.Find("SortPullDownBase/PosseesionPullDown");
		
		// Fills the pull-downs now so they show the stored choices at once; SetPopupAlbum fills
		// them again once the album data has loaded.
		SetPopupList ();

		this.transform.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Name;
		titleBgColor = MasterDao.MTitleDao.GetDto(albumTitleId).BgColor1;
		titleChColor = MasterDao.MTitleDao.GetDto(albumTitleId).TextColor1;

		// When ALBUM_DETAIL_POPUP_FLAG is true, the cached album data is reset before loading, and
		// the flag is cleared so this happens only once.
		if( SessionData.Get<bool>( SessionDataKey.ALBUM_DETAIL_POPUP_FLAG) )
		{
			AlbumDao.Reset();
			SessionData.Set(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, false);
		}

		StartCoroutine (SetPopupAlbum (titleId));
	}

	/// <summary>
	/// コールバックメソッドを指定する
	/// </summary>
	private void SetEventDelegate()
	{
		// These callbacks are attached only after SetPopupList has filled both lists and set their
		// selections, so the handlers are not attached during that setup.
		EventDelegate.Add(this.sortPullDownBase.GetComponent<UIPopupList>().onChange, new EventDelegate.Callback(OnChangePullDown));
		EventDelegate.Add(this.PosseesionPullDownBase.GetComponent<UIPopupList>().onChange, new EventDelegate.Callback(OnChangeSortPullDown));
	}

	/// <summary>
	/// ポップアップリストの作成.
	/// </summary>
	private void SetPopupList()
	{
		sortCharaName = this.sortPullDownBase.GetComponent<UIPopupList>();
		sortCharaName.Clear ();
		this.charaNameFilterList.Clear();

		// Only characters belonging to this title are offered; when the title has none, the error
		// scene is started.
		mMcharaDtoList = MasterDao.MCharaDao.GetDtoListTitle (albumTitleId);
		if (mMcharaDtoList == null || mMcharaDtoList.Count <= 0)
		{
			StartCoroutine( CommonSceneManager.ErrorScene() );
		}
		// フィルター選択
		string str = "";
		// Index 0 of both the popup and charaNameFilterList is always the all entry, so a stored
		// filter id of 0 means no filter and id k names the k-th character kept below.
		sortCharaName.AddItem(Message.AllPullDown);
		this.charaNameFilterList.Add(Message.AllPullDown);
		foreach (MCharaDto dto in mMcharaDtoList)
		{//キャラ某が登録がされないようにする。
			// A character is listed only if it has at least one story under the selected title.
			// SetMainAlbum treats filter id k as mainAlbumList[k - 1], so the k-th name kept here
			// selects that list entry.
			if( MasterDao.MGstoryDao.GetDtoListTitleChara(SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID),dto.CharaId).Count > 0)
			{		
				sortCharaName.AddItem(dto.Name);
				this.charaNameFilterList.Add(dto.Name);
			}
		}		

		// 現在のフィルターを選択する
		str = this.charaNameFilterList[this.currentFilter];
		sortCharaName.Set(str, true);
		
		sortPosseesionName = this.PosseesionPullDownBase.GetComponent<UIPopupList>();
		sortPosseesionName.Clear();
		this.sortNameList.Clear();
		foreach(var dto in sortNameSet)
		{
			sortPosseesionName.AddItem(dto);
			this.sortNameList.Add(dto);
		}
		// The sort enum value is used directly as the index: ALL at 0 and POSSEESION at 1.
		str = this.sortNameList[(int)this.currentSort];
		sortPosseesionName.Set(str, true);
	}

	/// <summary>
	/// ストーリー選択.
	/// </summary>
	public void OnTapStory(int storyId, int ID = 0)
	{
		// Tapping a locked album stores its story id and the current scroll y, truncated to int.
		// It also sets the flags that make the list restore that scroll position when reopened,
		// and resets the album cache before the popup closes.
		SessionData.Set( SessionDataKey.ALBUM_SELECT_GSTORY_ID, storyId);
		SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
		SessionData.Set( SessionDataKey.ALBUM_OPEN_POPUP_FLAG, true);
		SessionData.Set( SessionDataKey.ALBUM_OPEN_SORT_FLAG, false);
		SessionData.Set( SessionDataKey.ALBUM_SCROLL_VERTICAL_POSITION, (int)this.scrollPanel.transform.localPosition.y);
		SessionData.Set( SessionDataKey.ALBUM_SCROLL_POSITION_FLAG, true);
		AlbumDao.Reset();
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 絞込条件の変更で再描画する.
	/// </summary>
	public void OnChangePullDown()
	{
		// Changes are ignored when the value is empty or while ALBUM_OPEN_SORT_FLAG is true.
		if (UIPopupList.current.value == "" ||
		    SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG) == true)
		{
			return;
		}

		// A value not found in the list gives -1, which falls back to 0 (all characters). Example:
		// with names [all, A, B], picking B gives filter 2.
		currentFilter = this.charaNameFilterList.IndexOf(UIPopupList.current.value);
		currentFilter = (currentFilter == -1) ? 0 : currentFilter;
		// The filter is stored because SetMainAlbum reads it from SessionData rather than from
		// currentFilter.
		SessionData.Set( SessionDataKey.ALBUM_SELECT_FILTER_ID, currentFilter);

		NGUITools.DestroyChildren(this.albumGrid);
		
		SelectTab();
		GridSort ();
	}
	
	/// <summary>
	/// ソートの変更。.
	/// </summary>
	public void OnChangeSortPullDown()
	{
		if (UIPopupList.current.value == "" ||
		    SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG) == true)
		{
			return;
		}

		// Uses the same index lookup as the character filter; a missing value gives -1, which
		// becomes ALL.
		currentSort = (SORT)this.sortNameList.IndexOf(UIPopupList.current.value);
		currentSort = (currentSort == (SORT)(-1)) ? SORT.ALL : currentSort;
		// The sort must be stored before rebuilding, since SelectCreateAlbum picks its creation
		// path from SessionData, not from currentSort.
		SessionData.Set( SessionDataKey.ALBUM_SELECT_SORT, currentSort);

		NGUITools.DestroyChildren(this.albumGrid);
		// Both sorts rebuild the current tab in the same way; the difference appears only inside
		// SelectCreateAlbum.
		switch (currentSort) {
		case SORT.ALL:
			SelectTab ();
			break;
		case SORT.POSSEESION:
			SelectTab ();
			break;
		}
		GridSort ();

	}

	/// <summary>
	/// タブ選択.
	/// </summary>
	private void SelectTab()
	{			
		// The grid and both preview lists are cleared before rebuilding, so preview paging and
		// touch voice data cover only the entries of the current tab and filter.
		SessionData.Set(SessionDataKey.ALBUM_SELECT_TAB, currentTabId);
		NGUITools.DestroyChildren(this.albumGrid);
		this.albumPreviewFilterList.Clear ();
		this.touchVoiceList.Clear ();
		// タブ作成
		var mainTab = this.conditionPanel.Find("MainButton").GetComponent<UISprite>();
		var mainTabLabel = this.conditionPanel.Find("MainButton/Label").GetComponent<UILabel>();
		var specialTab = this.conditionPanel.Find("SpecialButton").GetComponent<UISprite>();
		var specialTabLabel = this.conditionPanel.Find("SpecialButton/Label").GetComponent<UILabel>();

		SetTabLayout(mainTab, mainTabLabel, this.currentTabId == MAIN_TITLE_TAB);
		SetTabLayout(specialTab, specialTabLabel, this.currentTabId == SPECIAL_TITLE_TAB);
		
		// A tab id other than the two constants builds nothing.
		switch(this.currentTabId)
		{
		case MAIN_TITLE_TAB:
			SetMainAlbum();
			break;
		case SPECIAL_TITLE_TAB:
			SetSpecialAlbum();
			break;
		}
		// Releases the isRoll guard that the tab tap handlers set before calling here.
		isRoll = false;
		GridSort ();

		// The scroll flag is cleared after GridSort has used it, so a restored scroll position
		// applies only to the first build after returning.
		SessionData.Set( SessionDataKey.ALBUM_SCROLL_POSITION_FLAG, false);
	}

	private void GridSort()
	{
		// Reposition lays out the grid's children, then SpringPanel moves the scroll panel toward
		// its target with strength SPRING_POWER.
		this.albumGrid.gameObject.GetComponent<UIGrid>().Reposition();
		// When returning from a story, y comes from the saved vertical position while x and z come
		// from the start position; otherwise the panel springs back to its start position.
		if (SessionData.Get<bool>( SessionDataKey.ALBUM_SCROLL_POSITION_FLAG))
		{
			Vector3 pos = new Vector3( this.localPanelPositon.x, SessionData.Get<int>( SessionDataKey.ALBUM_SCROLL_VERTICAL_POSITION), this.localPanelPositon.z);
			SpringPanel.Begin(this.scrollPanel.gameObject, pos, SPRING_POWER);
		}
		else
		{
			SpringPanel.Begin(this.scrollPanel.gameObject, this.localPanelPositon, SPRING_POWER);
		}
		
	}
	/// <summary>
	/// 戻るボタンをタップ.
	/// </summary>
	public void OnCloseButton()
	{
		// Closing resets filter, sort and tab to their defaults, so the next open starts on the
		// main tab with no filter and the ALL sort.
		SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		SessionData.Set(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);
		SessionData.Set( SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
		SessionData.Set( SessionDataKey.ALBUM_SELECT_SORT, SORT.ALL);		
		SessionData.Set( SessionDataKey.ALBUM_SELECT_TAB, MAIN_TITLE_TAB);
		AlbumDao.Reset();
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// メイン篇タブ.
	/// </summary>
	public void OnTapMainTitleTab()
	{
		// Tapping the tab that is already shown does nothing.
		if (this.currentTabId == MAIN_TITLE_TAB)
		{
			return;
		}
		
		// isRoll blocks a second tab switch while one is in progress.
		if( isRoll == true ) return;	
		
		isRoll = true;	
		// The scroll view is reset before the new tab's entries are built.
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();	
		this.currentTabId = MAIN_TITLE_TAB;
		SelectTab();
	}

	/// <summary>
	/// 特別篇タブ.
	/// </summary>
	public void OnTapSpecialTitleTab()
	{
		if (this.currentTabId == SPECIAL_TITLE_TAB)
		{
			return;
		}
		
		if( isRoll == true ) return;	
		
		isRoll = true;	
		this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();	
		this.currentTabId = SPECIAL_TITLE_TAB;
		SelectTab();
	}

	/// <summary>
	/// タブレイアウト設定.
	/// </summary>
	/// <param name="tabSprite">SpriteData.</param>
	/// <param name="tabLabel">TextData.</param>
	/// <param name="isSelect">If set to <c>true</c> is select.</param>
	private void SetTabLayout(UISprite tabSprite, UILabel tabLabel, bool isSelect)
	{
		if (isSelect)
		{
			tabSprite.color = labelColorPink;
			tabLabel.color = labelColorWhite;
		}
		else
		{
			tabSprite.color = labelColorWhite;
			tabLabel.color = labelColorPink;
		}
	}

	/// <summary>
	/// メインストーリーのアルバムを作る.
	/// </summary>
	private void SetMainAlbum()
	{
		this.sortPullDownBase.gameObject.SetActive(true);
		int filtNum = SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_FILTER_ID);

		// Filter 0 shows every character's albums; filter k shows only mainAlbumList[k - 1].
		// Example: filter 2 reads mainAlbumList[1].
		if (filtNum > 0)
		{
			foreach (var albumDto in this.mainAlbumList[filtNum - 1].AlbumList)
			{
				SelectCreateAlbum(albumDto);			
			}
		}
		else
		{
			foreach (var albumList in this.mainAlbumList)
			{
				foreach (var albumDto in albumList.AlbumList)
				{
					SelectCreateAlbum(albumDto);					
				}
			}
		}
		GridSort ();
	}

	/// <summary>
	/// 特別篇の作る.
	/// </summary>
	private void SetSpecialAlbum()
	{
		// The special tab hides the character pull-down and always lists every entry, ignoring the
		// stored filter.
		this.sortPullDownBase.gameObject.SetActive(false);
		foreach (var albumList in this.subAlbumList)
		{
			foreach (var albumDto in albumList.AlbumList)
			{
				SelectCreateAlbum(albumDto);				
			}
		}
		GridSort ();
	}

	/// <summary>
	/// ソートの選択作成.
	/// </summary>
	/// <param name="dto">Dto.</param>
	public void SelectCreateAlbum(AlbumDto dto)
	{
		// The preview list is fed before the sort decides whether a button is made for the entry.
		CreateAlbumPreviewList(dto);
		switch (SessionData.Get<SORT> (SessionDataKey.ALBUM_SELECT_SORT)) {
		
		case SORT.ALL:
			StartCoroutine (CreateAlbum (dto));
			break;
		case SORT.POSSEESION:
			StartCoroutine (CreateAlbumPosseesion (dto));
			break;
		}		
	}

	/// <summary>
	/// ソートALLの処理.
	/// </summary>
	/// <returns>The album.</returns>
	/// <param name="dto">Dto.</param>
	public IEnumerator CreateAlbum(AlbumDto dto)
	{
		// A hidden template under the scroll panel is cloned into the grid, named after the album
		// id and tinted with the title's colors.
		var AlbumButtonBase = this.scrollPanel.Find("AlbumButtonBase").gameObject;
		var albumObject = GameObject.Instantiate(AlbumButtonBase, this.albumGrid, false) as GameObject;
		albumObject.name = Convert.ToString(dto.AlbumId);
		albumObject.transform.localScale = new Vector3(1f, 1f, 1f);
		albumObject.SetActive(true);
		albumObject.transform.Find("Label").GetComponent<UILabel>().color = titleChColor;
		albumObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleBgColor;
		if (dto.ReleaseFlag == true)
		{
			// Released entries download their thumbnail; the callback hides the loading marker and
			// fades the image in. The click handler is added only after this request coroutine
			// finishes.
			yield return StartCoroutine(CommonWebRequest.Texture (dto.ThumbnailFileName, (Texture2D texture) => {
				albumObject.transform.Find ("Texture/Loading").gameObject.SetActive (false);
				albumObject.transform.Find ("Texture").GetComponent<UITexture> ().mainTexture = texture;
				albumObject.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
			}, 0, 0));
			
			if (dto.AlbumType == (int)ALBUMTYPE.ALBUM_TYPE_MOVIE)
			{
				// EventDelegate binds by method name and its parameters are set by position, so
				// their order must match OnTapThumbnailMovie(downloadFileName, gstory).
				var ed = new EventDelegate (this, "OnTapThumbnailMovie");
				ed.parameters [0].value = dto.DownloadFileName;
				ed.parameters [1].value = dto.GstoryId;
				albumObject.transform.Find ("Button").GetComponent<UIEventTrigger> ().onClick.Add (ed);
			}
			else
			{
				var ed = new EventDelegate (this, "OnTapThumbnail");
				ed.parameters [0].value = dto.DownloadFileName;
				albumObject.transform.Find ("Button").GetComponent<UIEventTrigger> ().onClick.Add (ed);
			}
		}
		else
		{
			// Unreleased entries show a bundled placeholder image and open their story through
			// OnTapStory with the story id.
			var ed = new EventDelegate(this, "OnTapStory");
			ed.parameters[0].value = dto.GstoryId;
			albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(ed);
			albumObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
			albumObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = (Texture)Resources.Load("Common/storypop_btn_album");
			albumObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}	
	}

	/// <summary>
	/// ソートPosseesionの処理.
	/// </summary>
	/// <returns>The album posseesion.</returns>
	/// <param name="dto">Dto.</param>
	public IEnumerator CreateAlbumPosseesion(AlbumDto dto)
	{	
		
		// Under the owned sort, only released entries get a button, so unreleased ones produce
		// nothing. The button setup matches the released branch of CreateAlbum.
		if (dto.ReleaseFlag == true)
		{//すでに存在するアルバム
		 
			var AlbumButtonBase = this.scrollPanel.Find("AlbumButtonBase").gameObject;
			var albumObject = GameObject.Instantiate(AlbumButtonBase, this.albumGrid, false) as GameObject;
			albumObject.name = Convert.ToString(dto.AlbumId);
			albumObject.transform.localScale = new Vector3(1f, 1f, 1f);
			albumObject.SetActive(true);
			albumObject.transform.Find("Label").GetComponent<UILabel>().color = titleChColor;
			albumObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleBgColor;
			yield return StartCoroutine(CommonWebRequest.Texture (dto.ThumbnailFileName, (Texture2D texture) => {
				albumObject.transform.Find ("Texture/Loading").gameObject.SetActive (false);
				albumObject.transform.Find ("Texture").GetComponent<UITexture> ().mainTexture = texture;
				albumObject.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
			}, 0, 0));
			
			if (dto.AlbumType == (int)ALBUMTYPE.ALBUM_TYPE_MOVIE)
			{
				var ed = new EventDelegate (this, "OnTapThumbnailMovie");
				ed.parameters [0].value = dto.DownloadFileName;
				ed.parameters [1].value = dto.GstoryId;
				albumObject.transform.Find ("Button").GetComponent<UIEventTrigger> ().onClick.Add (ed);
			}
			else
			{
				var ed = new EventDelegate (this, "OnTapThumbnail");
				ed.parameters [0].value = dto.DownloadFileName;
				albumObject.transform.Find ("Button").GetComponent<UIEventTrigger> ().onClick.Add (ed);
			}
		}
	}
	/// <summary>
	/// アルバム部品作成
	/// </summary>
	/// <returns>The popup album.</returns>
	/// <param name="titleId">Title identifier.</param>
	private IEnumerator SetPopupAlbum(int titleId)
	{
		// Loads the album data for the title into AlbumDao, then rebuilds the pull-downs, caches
		// the main and special lists, attaches the callbacks and builds the current tab. SelectTab
		// needs the cached lists, so it comes last.
		Dictionary<string, System.Object> param = new Dictionary<string, System.Object>();
		param.Add("title_id", titleId);
		yield return StartCoroutine(AlbumDao.Using(param));
				
		// ポップアップリストを作り直す
		SetPopupList ();
		SetAlbumList();
		SetEventDelegate();
		this.SelectTab();
	}
	
	/// <summary>
	/// メインリスト、特別篇リスト作成
	/// </summary>
	private void SetAlbumList()
	{
		// Both lists are read from AlbumDao, which SetPopupAlbum fills through AlbumDao.Using
		// before calling here.
		mainAlbumList = AlbumDao.GetMainAlbumList();
		subAlbumList = AlbumDao.GetSubAlbumList();
	}
	
	/// <summary>
	/// ムービーではない場合のプレビュー.
	/// </summary>
	/// <param name="downloadFileName">Download file name.</param>
	public void OnTapThumbnail (string downloadFileName)
	{
		// The preview popup receives the tapped file name plus every previewable file name of the
		// current view; its close callback reactivates this object.
		var albumPreviewPopup = CommonPopupManager.ShowPopup (
			                        Resources.Load<GameObject> ("Prefabs/Popup/AlbumPreviewPopup"),
			                        () => {
			this.gameObject.SetActive (true);
		}
		);
		albumPreviewPopup.GetComponent<AlbumPreviewPopup> ().SetThumnailTexture (downloadFileName, this.albumPreviewFilterList);
		// Touch voice data is passed only when at least one previewable entry carries it.
		if (this.touchVoiceList.Count > 0) {
			albumPreviewPopup.GetComponent<AlbumPreviewPopup> ().SetTouchVoiceBaseData (this.touchVoiceList);
		}
	}

	/// <summary>
	/// ムービープレビュー.
	/// </summary>
	/// <param name="downloadFileName">Download file name.</param>
	/// <param name="gstory">Gstory.</param>
	public void OnTapThumbnailMovie(string downloadFileName,int gstory)
	{
		string filename = downloadFileName;
		// An empty file name does nothing. Otherwise the current scene, or AlbumListScene if none
		// is stored, is saved as the scene to return to. The movie flags and story id are stored,
		// and the movie panel plays the file under the selected title id as a string.
		if (filename != "")
		{
			SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get(SessionDataKey.SCENE_NAME, SceneName.AlbumListScene));

			SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 1);
			SessionData.Set(SessionDataKey.MOVIE_GSTORY_ID, gstory);
			// ムービー画面を開く
			var panel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"),
			() =>
			{
				this.gameObject.SetActive(true);
			});
			panel.GetComponent<DownloadMoviePanel>().LocalMoviePlay(filename, SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID).ToString());
		}
	}

	/// <summary>
	/// 破棄時にアルバムデータをリセットする.
	/// </summary>
	private void OnDestroy()
	{
		// The cache is dropped on destroy, so the next open loads the album data again.
		AlbumDao.Reset();
	}

	/// <summary>
	/// アルバムリストにアルバムを作成する.
	/// </summary>
	public void CreateAlbumPreviewList(AlbumDto dto)
	{
		// Only released non-movie albums can be previewed; each adds its file name in grid order.
		// Touch voice data is kept only when the entry has it, paired with the same file name.
		if (dto.AlbumType != (int)ALBUMTYPE.ALBUM_TYPE_MOVIE && dto.ReleaseFlag == true)
		{
			this.albumPreviewFilterList.Add (dto.DownloadFileName);
			if (dto.TouchVoiceInfoList != null) {
				var touchVoicelist = new TouchVoiceListData ();
				touchVoicelist.Set (dto.DownloadFileName, dto.TouchVoiceInfoList);
				this.touchVoiceList.Add (touchVoicelist);
			}
		}
	}
}
