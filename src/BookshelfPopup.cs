/*
 * Shows a title's purchased stories, fetching 36 at a time from BookshelfPurchasedDao by offset
 * and sort type and cloning a hidden template for each story button. The sort choice is kept in
 * SessionData, and so are the offset and scroll bar value when a story is tapped. Reopening
 * restores the list from DAO stock data, or otherwise refetches every page up to that offset.
 * Update drives loading more: staying at the bottom of a drag for over 20 frames calls readMore.
 * SCROLL_STATUS keeps a second load from starting until a new drag or a stop resets it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BookshelfPopup : MonoBehaviour
{
	//ソート方法
	public enum SORT {
		/// <summary>
		/// The int value is sent as sort_type and stored in SessionData.
		/// </summary>
		RELEASE = 0,
		GET_DATE = 1,
	}

	[SerializeField] private Transform scrollPanel;          // スクロールパネル
	private UIScrollView scrollView;                         // スクロールビュー
	private UIScrollBar scrollBar;                           // スクロールバー
	private Transform grid;                                  // 表示するオブジェクトの親 グリッド
	private Transform sortPullDownBase;					     // ソートプルダウン
	private Color titleBgColor;								 // タイトル背景色
	private Color titleChColor;								 // タイトル文字色

	// ストーリー情報リスト
	private IList<BookshelfDto> storyList;
	//現在のソート
	SORT currentSort;

	//タイトルID
	int selectedTitleId;

	//シーンローディング中
	bool isSceneLoadingFlag = false;

	//このPopup内でのUpdate最初の一回を取得検知用
	bool isUpdateFrameCall = false;

	// スクロール状態
	public enum SCROLL_STATUS
	{
		none = 0,
		dragStart,
		apiStart,
		apiComplete,
		displayStart,
		displaying,
		displayFinish
	}

	/// <summary>
	/// Moves none → dragStart → displaying → displayFinish and back to none. Only readMore and the
	/// scroll callbacks change it.
	/// </summary>
	private SCROLL_STATUS moreStart = SCROLL_STATUS.none;
	public SCROLL_STATUS MoreStart{
		get{return moreStart;}
		set{
			//ドラッグを離すとき、カウントを初期化
			if(value == SCROLL_STATUS.none){
				// Resetting here means each new drag must count its frames from zero.
				_dragvalueCount = 0;
			}
			moreStart = value;
		}
	}

	//どのくらいのscrollBarValueが連続していたらDRAG_FINISHにするのか(調整済み)
	private const int ScrollMoreReadDelay = 20;
	//DRAG使ったときに
	int _dragvalueCount;

	// OFFSET値
	int limitOffset = 0;

	// 全て取得したら立てるフラグ
	bool _isOver;

	public void ShowPopup(int titleId)
	{
		// Set first so the onChange that SetPopupList fires is ignored. The first Update clears
		// it.
		isSceneLoadingFlag = true;
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
		// マスタ情報の取得
		var titleDto  = MasterDao.MTitleDao.GetDto(titleId);
		if(titleDto == null) return;

		//現在のソート情報
		currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, 0));

		selectedTitleId = titleId;
		// グリッドの親
		grid = scrollPanel.Find("StoryGrid");

		//プルダウン
		sortPullDownBase   = this.transform.Find("SortPullDownBase/SortPullDown");
		// Registered on every ShowPopup call, which matters if the method runs twice.
		EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
		SetPopupList();
		// タイトル
		this.transform.Find("TitleLabel").GetComponent<UILabel>().text = titleDto.Name;

		// タイトルの各色情報
		titleBgColor	   = titleDto.BgColor1;
		titleChColor	   = titleDto.TextColor1;

		scrollView = scrollPanel.GetComponent<UIScrollView>();
		scrollBar = this.transform.Find("ScrollBar").GetComponent<UIScrollBar>();
		// The drag start and stopped-moving callbacks drive the load-more state. The drag finish
		// handler is empty.
		scrollView.onDragStarted = OnDragStarted;
		scrollView.onDragFinished = OnDragFinished;
		scrollView.onStoppedMoving = OnStoppedMoving;
		scrollView.ResetPosition();

		// These are non-zero only if OnTapStory saved them before an earlier close. Both stay at 0
		// on a fresh open.
		int previousLimitOffset	   = SessionData.Get<int>(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
		float previousScrollBarValue = SessionData.Get<float>(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);

		//前回取得した分のlimitOffsetを使用する。
		if (previousLimitOffset > 0)
		{
			limitOffset = previousLimitOffset;
		}

		//値が入っていれば前回のポップアップの情報で表示する
		if(previousLimitOffset > 0 || previousScrollBarValue > 0)
		{
			Redisplay(previousLimitOffset, previousScrollBarValue);
			return;
		}
		// Fresh open: one page from offset 0.
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// 一度移動して戻ってきたときの処理
	/// </summary>
	/// <param name="previousLimitOffset">前回のlimitOffset</param>
	/// <param name="previousScrollBarValue">スクロールバーポジション</param>
	void Redisplay(int previousLimitOffset, float previousScrollBarValue)
	{
		// The saved values are deleted up front, so the restore happens only once.
		SessionData.Delete(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
		SessionData.Delete(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);

		//前回取得したデータからlimitOffsetの数を完全に再現する場合
		var storyList = BookshelfPurchasedDao.GetPreviousStockData(selectedTitleId, (int)currentSort, previousLimitOffset);
		// Uses stock data the DAO still holds to rebuild without network calls. The refetch path
		// runs only when this comes back null or empty.
		if (storyList != null && storyList.Count > 0)
		{
			SetStoryList(storyList, selectedTitleId);
			// The scroll bar is set before ResetPosition. Update applies previousScrollValue once
			// more after isSetStatusOk turns true.
			scrollBar.value = previousScrollBarValue;
			scrollView.ResetPosition();

			//前回のスクロールバー参照値
			previousScrollValue = previousScrollBarValue;

			//位置情報取得完了
			isSetStatusOk = true;

			return;
		}
		//得たデータが不十分などうして前回を完全に再現できない場合
		StartCoroutine(StartRedisplayTask(previousScrollBarValue));
	}

	//前回の状態を復元するためにストーリーを再取得する

	IEnumerator StartRedisplayTask(float barValue)
	{
		//前回取得した分と同量を取得してゆく
		int loopCount = limitOffset / 36;
		// Example: limitOffset 72 gives 72/36 = 2, then 3 pages, at offsets 0, 36 and 72.
		loopCount++;
		for (int i = 0; i < loopCount; i++)
		{
			int nowOffset = 36 * i;
			//ストーリー情報
			Dictionary<string, object> dataStory = new Dictionary<string, object>() {
				{ "m_title_id", selectedTitleId },
				{ "offset", nowOffset },
				{ "row_count", 36 },
				{ "sort_type", (int)currentSort }
			};

			yield return StartCoroutine(
				BookshelfPurchasedDao.Using(dataStory));

			var list = BookshelfPurchasedDao.PurchaseStoryList;
			// An empty page sets _isOver, but the loop still requests the remaining offsets.
			if (list != null && list.Count > 0) {
				SetStoryList(list, selectedTitleId);
			}
			else
			{
				_isOver = true;
			}
		}
		scrollBar.value = barValue;
		scrollView.ResetPosition();

		//前回のスクロールバー参照値
		previousScrollValue = barValue;

		//位置情報取得完了
		isSetStatusOk = true;
	}

	IEnumerator StartTask()
	{
		// ストーリー情報の新規取得
		Dictionary<string, object> dataStory = new Dictionary<string, object>() {
			{ "m_title_id", selectedTitleId },
			{ "offset", limitOffset },
			{ "row_count", 36 },
			{ "sort_type", (int)currentSort }
		};
		yield return StartCoroutine(
			BookshelfPurchasedDao.Using(dataStory));

		var list = BookshelfPurchasedDao.PurchaseStoryList;
		if (list != null && list.Count > 0) {
			SetStoryList(list, selectedTitleId);
		}
		else
		{
			_isOver = true;
		}
	}

	// ストーリー一覧を引数の情報でセットする
	public void SetStoryList(IList<BookshelfDto> list, int titleId)
	{
		// Only the latest page is kept in storyList, while buttons from every page pile up under
		// the grid.
		storyList = list;
		foreach(var storyPurchaseDto in storyList) {
			// A story id missing from master data yields null, which CreateStoryButton skips.
			CreateStoryButton(MasterDao.MGstoryDao.GetDto(storyPurchaseDto.StoryId));
		}

		GridSort();
	}

	// ストーリー詳細ボタンを生成して配置する
	private void CreateStoryButton(MGstoryDto storyDto)
	{
		if(storyDto == null) { return; }
		
		GameObject baseObject = scrollPanel.Find("StoryButtonBase").gameObject;
		// The clone is parented to the grid. It is named with the story id and activated, since
		// the template itself stays hidden.
		GameObject storyObject = GameObject.Instantiate(baseObject, grid) as GameObject;
		bool isNewStory = storyDto.NewStoryFlag;
		
		storyObject.name = storyDto.GstoryId.ToString();
		storyObject.transform.localScale = new Vector3(1f, 1f, 1f);
		storyObject.SetActive(true);
		
		// 各パーツに値をセット
		UILabel storyLabel = storyObject.transform.Find("Label").GetComponent<UILabel>();
		storyLabel.text	   = storyDto.Name;
		storyLabel.color   = titleChColor;

		storyObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleBgColor;
		storyObject.transform.Find("NewBand").gameObject.SetActive(isNewStory);
		// The delegate is bound by method name, so renaming OnTapStory breaks the button.
		// Parameter 0 carries this story's id.
		EventDelegate selectStoryButtonEventDelegate = new EventDelegate(this, "OnTapStory");
		selectStoryButtonEventDelegate.parameters[0].value = storyDto.GstoryId;
		storyObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(selectStoryButtonEventDelegate);

		// サムネイル画像
		storyObject.AddComponent<LazyLoadTexture>().SetUrl(storyDto.ImgUrl, (Texture2D texture) =>
			{
				// Runs when the lazy loader hands back the texture. It hides the loading marker,
				// applies the texture and enables the fade tween.
				storyObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
				storyObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
				storyObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
			});
	}

	// ストーリーが押された時のコールバック
	public void OnTapStory(int storyId)
	{
		// Saves the route, the story, the open flags, the page offset and the bar position, so
		// ShowPopup can rebuild this view after the story detail closes.
		EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BOOKSHELF_PURCHASE_TAB);
		SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, storyId);
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, true);
		//limitOffsetの値をセッションに渡す
		SessionData.Set<int>(SessionDataKey.BOOKSHELF_LIMIT_OFFSET, limitOffset);
		SessionData.Set<float>(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE, scrollBar.value);

		CommonPopupManager.ClosePopup();
	}

	// プルダウンをセット
	private void SetPopupList()
	{
		UIPopupList popupList = sortPullDownBase.GetComponent<UIPopupList>();
		// Items are added in SORT order, and the current sort selects the matching label.
		popupList.Clear();
		string label = "";

		popupList.AddItem(Message.ReleaseSelectLabel);
		popupList.AddItem(Message.PurchasedSelectLabel);

		if (currentSort == SORT.RELEASE)	 { label = Message.ReleaseSelectLabel;   }
		else														 { label = Message.PurchasedSelectLabel; }

		// The second argument makes Set notify onChange, which isSceneLoadingFlag suppresses
		// during ShowPopup.
		popupList.Set(label, true);
	}

	// プルダウン切り替え
	public void OnChangePullDown()
	{
		// Ignored until the first Update clears the flag.
		if (isSceneLoadingFlag)                   return; //ポップアップオープン時のソート変更呼ばれを無視
		if (UIPopupList.current.value == "")         return; //設置位置変更された時は空が返ってくるので無視
		if (UIPopupList.current.value == Message.ReleaseSelectLabel) { currentSort = SORT.RELEASE;  }
		else														 { currentSort = SORT.GET_DATE; }

		SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, (int)currentSort);

		// The old buttons are removed and _isOver is cleared before refetching from offset 0 with
		// the new sort.
		NGUITools.DestroyChildren(grid);
		_isOver = false;
		StartCoroutine(StartChangeSort());
	}

	//プルダウン変更時
	IEnumerator StartChangeSort()
	{
		//最初からストーリーセット
		limitOffset = 0;

		// ストーリー情報の新規取得
		Dictionary<string, object> dataStory = new Dictionary<string, object>() {
			{ "m_title_id", selectedTitleId },
			{ "offset", limitOffset },
			{ "row_count", 36 },
			{ "sort_type", (int)currentSort }
		};
		yield return StartCoroutine(
			BookshelfPurchasedDao.Using(dataStory));

		var list = BookshelfPurchasedDao.PurchaseStoryList;
		if (list != null && list.Count > 0) {
			SetStoryList(list, selectedTitleId);
		}
		else
		{
			_isOver = true;
		}
		scrollView.ResetPosition();

	}

	// グリッド整理
	private void GridSort()
	{
		// Custom sorting, then Reposition, lays out the newly added buttons.
		UIGrid uiGrid = grid.gameObject.GetComponent<UIGrid>();
		uiGrid.sorting = UIGrid.Sorting.Custom;
		uiGrid.Reposition();
	}

	bool isSetStatusOk = false;
	bool isSetScrollValue = false;
	float previousScrollValue;

	/// <summary>
	/// 更新時の処理
	/// </summary>
	void Update()
	{
		// The first frame after opening re-enables sort changes.
		if (!isUpdateFrameCall)
		{
			isSceneLoadingFlag = false;
			isUpdateFrameCall = true;
		}

		//前回のスクロールバーを再現
		if (!isSetScrollValue && isSetStatusOk && previousScrollValue > 0)
		{
			// Applied once, a frame after a restore, over the earlier ResetPosition.
			scrollBar.value = previousScrollValue;
			isSetScrollValue = true;
		}

		// Counts frames that stay in the dragStart state with the bar at the bottom (value ≥ 1).
		if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1f)
		{
			_dragvalueCount++;
		}

		//ドラッグして、一定数以上スクロールが止まらなかった場合
		if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay)
		{
			// On the 21st such frame readMore starts. Before its first yield it leaves dragStart,
			// so it starts only once per drag.
			StartCoroutine(readMore());
		};
	}

	//もっと読む
	IEnumerator readMore()
	{
		//もうリストがなかったらスルー
		if (_isOver)
		{
			MoreStart = SCROLL_STATUS.displayFinish;
			yield break;
		}
		MoreStart = SCROLL_STATUS.displaying;
		// The offset moves forward before the fetch. It stays forward even if the page is empty,
		// and that value is what OnTapStory saves.
		limitOffset += 36;

		// ストーリー情報の新規取得
		Dictionary<string, object> dataStory = new Dictionary<string, object>() {
			{ "m_title_id", selectedTitleId },
			{ "offset", limitOffset },
			{ "row_count", 36 },
			{ "sort_type", (int)currentSort }
		};
		yield return StartCoroutine(
			BookshelfPurchasedDao.Using(dataStory));

		var list = BookshelfPurchasedDao.PurchaseStoryList;
		if (list != null && list.Count > 0) {
			SetStoryList(list, selectedTitleId);
		}
		else
		{
			_isOver = true;
		}
		// The next drag start or scroll stop returns the state to none, which allows another load.
		MoreStart = SCROLL_STATUS.displayFinish;
	}

	void OnDragStarted()
	{
		// A finished load is cleared here, so a new drag can start counting. A load still
		// displaying is left alone.
		if (MoreStart == SCROLL_STATUS.displayFinish)
		{
			MoreStart = SCROLL_STATUS.none;
		}
		if (MoreStart != SCROLL_STATUS.none) return;
		MoreStart = SCROLL_STATUS.dragStart;
	}

	void OnDragFinished()
	{
	}

	void OnStoppedMoving()
	{
		// Lets a stop after a load clear the state without needing a new drag.
		if (MoreStart == SCROLL_STATUS.displayFinish)
		{
			MoreStart = SCROLL_STATUS.none;
		}
	}

	//ポップアップ閉じる
	public void OnCloseButton()
	{
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
		// Clears the DAO stock, so a later open cannot restore from this session's pages.
		BookshelfPurchasedDao.CleartStockData();
		CommonPopupManager.ClosePopup();
	}
		
}
