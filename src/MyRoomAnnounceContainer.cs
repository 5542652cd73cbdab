/*
 * Drives a looping, horizontally scrolling banner carousel with one indicator dot per banner,
 * built from a list of banner DTOs. setBanner must run first: it finds the grid, tween and
 * template children, clones one banner and one dot per entry (plus dot-less copies when there are
 * exactly two), and hides the templates. While a banner is pressed, Update follows the pointer
 * once the first 10 units of movement show the drag is horizontal; vertical movement hands the
 * drag back to the parent scroll view. When not pressed, it advances every 5.5 seconds. Snaps and
 * auto-advances both go through PlayBannerMoveAnimation, which tweens the grid to a cell boundary
 * and swaps dot colours. Banners are moved around the grid so the strip appears endless, and a tap
 * dispatches on the banner's type to a scene load, popup or browser link.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyRoomAnnounceContainer : MonoBehaviour
{ 
	/// <summary>
	/// Width of one banner slot in grid units; index n is shown when the grid sits at x = n * -215,
	/// so -430 shows index 2.
	/// </summary>
	private const float BANNER_CELL = 215f;
	private const float BANNER_SCROLL_INTERVAL = 5.5f;

	private GameObject mBannerBase;
	private GameObject mDotBase;
	private Transform mBannerGrid;
	private Transform mDotGrid;
	private TweenPosition mBannerTween;
	private Transform mViewPanel;
	private int mNowIndex;                                 // 現在表示されているバナーのindex
	private int mBannerDotNum;                             // バナーの総数
	private float mBannerTweenTimer;                       // バナーの自動スクロールのタイマー
	private List<GameObject> mBannerList;                  // バナーのリスト

	/// <summary>
	/// Converts screen pixels to UI units; setBanner sets it to 854 / Screen.height, so on a
	/// 1708-pixel screen a 20-pixel move counts as 10.
	/// </summary>
	private float mScreenRate = 1.0f;
	private UIScrollView mParentScrollView; // 親要素であるUIScrollView
	private bool mIsCheckScroll;            // スクロールの判定を行うかどうか
	private float mTotalX;                  // 横方向の移動量を集計していくのに使用
	private float mTotalY;                  // 縦方向の移動量を集計していくのに使用
	private bool mIsDrag;                   // ドラッグ操作中かどうかのフラグ
	private float mBeforeX;                 // 前回のドラッグ処理で渡されたポインタのX座標
	private float mBeforeY;                 // 前回のドラッグ処理で渡されたポインタのY座標
	private float mPrevGridPosX;            // 前回のGridのX座標

	void  Start()
	{
	}

	void Update()
	{
		// This runs every frame, pressed or not, so mBeforeX always holds the previous frame's
		// pointer x, which RepositionBanner compares against to find the drag direction.
		float deltaX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
		mBeforeX = Input.mousePosition.x;
		mTotalX += deltaX;

		// バナーの方向にドラッグをしているか、スクロールの方向にドラッグをしているか
		if (mIsCheckScroll == true)
		{
			float deltaY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
			mBeforeY = Input.mousePosition.y;
			mTotalY += deltaY;

			// 10px Xが横にスクロールした場合はバナーのスクロールを実行
			if (Mathf.Abs(mTotalX) >= 10f)
			{
				// Horizontal wins; the same frame falls through and moves the grid by deltaX.
				mIsCheckScroll = false;
			}
			// 10px Yが縦にスクロールした場合は親要素であるUIScrollViewを操作
			else if (Mathf.Abs(mTotalY) >= 10f)
			{
				// Vertical wins; releasing snaps the carousel and returns drag handling to the
				// parent scroll view.
				OnReleaseBanner();
				return;
			}
			else
			{
				// Under 10 units on both axes no direction is decided, so the grid does not move
				// yet.
				return;
			}
		}
		// A single banner neither scrolls nor wraps.
		if (mBannerDotNum >= 2)
		{
			if (mIsDrag == true)
			{
				mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + deltaX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
			}
			else
			{
				// 5.5秒間隔で自動スクロール
				mBannerTweenTimer += Time.deltaTime;
				// The timer only counts while not dragging, and OnReleaseBanner zeroes it, so a
				// full interval passes after each release.
				if (mBannerTweenTimer > BANNER_SCROLL_INTERVAL)
				{
					mBannerTweenTimer = 0f;
					ShowNextBanner();
				}
			}

			// An unchanged x since last frame means no tween or drag is moving the grid, and only
			// then is it safe to jump.
			float gridPosX = mBannerGrid.localPosition.x;

			// 無限スクロール用のループポイント
			if (mPrevGridPosX == gridPosX)
			{
				// スクロールが停止している時のみ動作
				if (gridPosX > 107500)
				{
					// Shifting by 107500 units moves the grid 500 cells; y and z are also reset to
					// 0.
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 107500, 0, 0);
					// Count * 500 is a multiple of mBannerDotNum (Count is the dot count, or twice
					// it), so the dot picked for mNowIndex stays the same.
					mNowIndex += (mBannerList.Count * 500);
				}
				else if (gridPosX < (-107500))
				{
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 107500, 0, 0);
					mNowIndex -= (mBannerList.Count * 500);
				}
			}
			mPrevGridPosX = gridPosX;

			// A banner more than half the strip width from the view centre jumps to the other end.
			// With three banners totalWidth is 645; with the grid at -430, a banner at local x 0
			// gives -430 < -322.5 and moves to 645, just right of index 2.
			float totalWidth = BANNER_CELL * mBannerList.Count;
			foreach (GameObject gameObject in mBannerList)
			{
				float distance = gameObject.transform.localPosition.x + gridPosX;
				if (distance > 0.5f * totalWidth)
				{
					gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x - totalWidth, 0, 0);
				}
				else if (distance < (-0.5f) * totalWidth)
				{
					gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + totalWidth, 0, 0);
				}
			}
		}
	}

	//----------------------------------
	// 最初のバナーのドットを表示
	//----------------------------------
	private void ShowFirstBanner()
	{
		if (mBannerDotNum <= 0)
		{
			return;
		}

		// 現在表示されているバナーのindexに合わせてドットの色を変更する
		TweenColor tween = this.GetDotGridTween(mNowIndex);
		// The first dot plays forward to its highlighted colour; other dots stay at their tween
		// start.
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	//----------------------------------
	// 次のバナーを表示
	//----------------------------------
	private void ShowNextBanner()
	{
		// Callers on an empty carousel get no-op here and in RepositionBanner, so GetDotGridTween
		// never divides by zero.
		if (mBannerDotNum <= 0)
		{
			return;
		}

		// 次に表示されるバナーのindex
		int nextIndex = (int)Mathf.Floor(-1.0f * mBannerGrid.localPosition.x / BANNER_CELL) + 1;

		// Index is one past the cell the grid has reached: at x = -430, floor(2) + 1 = 3;
		// mid-tween at -300, floor(1.395) + 1 = 2.
		this.PlayBannerMoveAnimation(nextIndex, 0.5f);
	}

	//----------------------------------
	// バナーを元にいた座標に戻す
	//----------------------------------
	private void RepositionBanner()
	{
		if (mBannerDotNum <= 0)
		{
			return;
		}

		// 次に表示されるバナーのindex
		// バナーのタップ判定中には"0.1″固定
		float value = 0.1f;
		float beforeX = Input.mousePosition.x;
		// The pointer moved left since the last frame, so the bias favours the next cell.
		if (mBeforeX > beforeX)
		{
			value = 0.9f;
		}
		// The bias decides the snap: at x = -250, -x/215 = 1.163; leftward gives floor(2.063) = 2,
		// advancing once a tenth of a cell is passed, otherwise floor(1.263) = 1, snapping back
		// unless dragged past nine tenths.
		int nextIndex = (int)Mathf.Floor(value - mBannerGrid.localPosition.x / BANNER_CELL);

		this.PlayBannerMoveAnimation(nextIndex, 0.2f);
	}

	//----------------------------------
	// バナーを設定
	//----------------------------------
	private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
	{
		// バナーのアニメーションをセット
		int width = nextIndex * (int)(BANNER_CELL * (-1));
		// The tween starts from wherever the grid is now, so a snap after a partial drag is
		// smooth.
		mBannerTween.duration = animDuration;
		mBannerTween.from = mBannerGrid.localPosition;
		mBannerTween.to = new Vector3(
				width, // トゥイーンの終了時点でのX座標
				mBannerGrid.localPosition.y,
				mBannerGrid.localPosition.z);
		mBannerTween.ResetToBeginning();
		mBannerTween.PlayForward();

		// ドットの色をセットする（現在のドットの色を反対にさせることでドットの色を変更する）
		TweenColor prevTween = this.GetDotGridTween(mNowIndex);
		TweenColor nextTween = this.GetDotGridTween(nextIndex);
		// Indices congruent modulo mBannerDotNum return the same dot, so a move that lands on the
		// same dot leaves its colour alone.
		if (prevTween != nextTween)
		{
			prevTween.PlayReverse();
			nextTween.ResetToBeginning();
			nextTween.PlayForward();
		}
		// Stored unreduced; it may grow or go negative, and the loop points in Update pull it
		// back.
		mNowIndex = nextIndex;
	}

	TweenColor GetDotGridTween(int index)
	{
		int unsignedIndex = this.UnsignedMod(index, mBannerDotNum);
		// Dots are named 0 to mBannerDotNum - 1 in CreateBanner, so the reduced index finds the
		// dot by name.
		GameObject dot = mDotGrid.Find(unsignedIndex.ToString()).gameObject;
		TweenColor tween = dot.GetComponent<TweenColor>();
		return tween;
	}

	//----------------------------------
	// 符号なし剰余
	//----------------------------------
	private int UnsignedMod(int a, int b)
	{
		// Floor division keeps the result in [0, b) for negative a: a = -1, b = 3 gives
		// floor(-0.333) = -1, so -1 + 3 = 2.
		return a - (int)Mathf.Floor((float)a / b) * b;
	}

	//----------------------------------
	// バナーを生成する
	//----------------------------------
	private GameObject CreateBanner(int index, BannerListDto bannerDto, bool createDotFlag)
	{
		GameObject bunnerObject = UnityEngine.Object.Instantiate(mBannerBase, mBannerGrid) as GameObject;
		bunnerObject.name = index.ToString();

		// ボタンに登録するイベントの生成
		EventDelegate eventDelegateTap = new EventDelegate(this, "OnTapBanner");
		// The parameters are filled by position to match OnTapBanner's (int, string, string)
		// signature; changing either side needs both changed.
		eventDelegateTap.parameters[0].value = bannerDto.Type;
		eventDelegateTap.parameters[1].value = bannerDto.Data;
		eventDelegateTap.parameters[2].value = bannerDto.ImgUrl;

		// タップイベントをバナー本体に登録
		UIEventTrigger eventTrigger = bunnerObject.GetComponent<UIEventTrigger>();
		eventTrigger.onClick.Add(eventDelegateTap);

		EventDelegate eventDelegatePress = new EventDelegate(this, "OnPressBanner");
		eventTrigger.onPress.Add(eventDelegatePress);

		EventDelegate eventDelegateRelease = new EventDelegate(this, "OnReleaseBanner");
		eventTrigger.onRelease.Add(eventDelegateRelease);

		// ドットの生成
		if (createDotFlag == true)
		{
			// Only original banners get a dot, keeping the dot count equal to mBannerDotNum.
			GameObject dotObject = UnityEngine.Object.Instantiate(mDotBase, mDotGrid) as GameObject;
			dotObject.name = index.ToString();
		}

		// バナーの画像を作成
		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (texture) =>
		{
			// The texture loads asynchronously; when it arrives the loading indicator is hidden
			// and the fade-in is enabled.
			bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
			UITexture uiTexture = bunnerObject.transform.Find("Texture").GetComponent<UITexture>();
			uiTexture.mainTexture = texture;
			bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}));

		return bunnerObject;
	}

	//========================
	// 処理登録用
	// 限定：タップ時の処理
	//========================
	public void OnTapBanner(int action_type, string action_data, string imageUrl)
	{
		// The route and image are logged before the switch, so even types that do nothing are
		// recorded.
		EventLogDao.SetBannerRoute(EventLogDao.ROUTE_MY_ROOM_ANNOUNCE_CONTAINER);
		EventLogDao.SetBannerImageUrl(imageUrl);

		switch (action_type)
		{
			case 1:// データ内容によってシーン遷移する。
				switch (action_data)
				{
					case "HomeScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
						break;
					case "MyPageScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
						break;
					case "BookshelfScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
						break;
					case "TitleListScene":
						// This key loads SearchTop, not a scene of the same name.
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
						break;
					case "VoteHomeScene":/* ヴォートホーム */
						// Each vote case clears and then rewrites the vote id and name from
						// HomeDao before loading.
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
						break;
					case "VoteOfficeScene":/* 編集部のおすすめ */
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
						break;
					case "VoteRankingScene":/* ランキング */
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
						break;
					case "MyRoomScene":/* マイルーム */
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
						break;
					case "GachaEventListScene": /* ガチャ一覧 */
						SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
						break;
					default:
						break;
				}
				break;
			case 2:// シーン遷移（ストーリー閲覧画面）
				// int.Parse throws FormatException when action_data is not an integer; types 3, 4
				// and 8 parse the same way.
				SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			case 3:// シーン遷移（タイトル画面）
				SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;
			case 4:// ストーリー詳細を表示
				EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
				var storyDetailPopUp = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
				var story = CommonPopupManager.ShowPopup(storyDetailPopUp);
				var storyDetailPopup = story.GetComponent<StoryDetailPopup>();
				storyDetailPopup.ShowStoryDetailPopup(int.Parse(action_data));
				break;
			case 5:// アプリ外リンク（外部ブラウザ）
				var format = new MessagePopup.Format();
				// The link opens only after the user confirms; either button closes the popup.
				format.SetButton(Message.Yes, () =>
				{
					CommonPopupManager.ClosePopup();
					Application.OpenURL(action_data);
				}, Message.No, () =>
				{
					CommonPopupManager.ClosePopup();
				});
				CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, false, false, "[0e1438]");
				break;
			case 6:// アプリ内リンク（WEBビュー）
				var webviewPopUp = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
				var webview = CommonPopupManager.ShowPopup(webviewPopUp);
				var webviewPopup = webview.GetComponent<WebViewPopup>();
				webviewPopup.SetUrl(action_data);
				break;
			case 7:
				break;
			case 8: // ガチャイベント詳細
				SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
				break;
			default:
				break;
		}
	}


	//========================
	// 処理登録用
	// スクロールビューにドラッグを与えない
	//========================
	public void OnPressBanner()
	{
		// ドラッグ操作開始
		mIsDrag = true;

		// スクロール方向の判定を開始する
		mIsCheckScroll = true;
		// Direction totals and the pointer baseline restart with each press, so Update measures
		// from here.
		mTotalX = 0.0f;
		mTotalY = 0.0f;
		mBeforeX = Input.mousePosition.x;
		mBeforeY = Input.mousePosition.y;

		// 自動スクロール停止
		mBannerTween.enabled = false;

		// リストのドラッグを一時的に無効化する
		UIDragScrollView uiDragScrollView = gameObject.GetComponent<UIDragScrollView>();
		// Saved so OnReleaseBanner can restore it; clearing the reference keeps the parent list
		// from scrolling during the drag.
		mParentScrollView = uiDragScrollView.scrollView; // 無効化前に親要素であるUIScrollViewを取得
		uiDragScrollView.scrollView = null;

		// 全てのバナーのドラッグ無効化
		foreach (GameObject tempObject in mBannerList)
		{
			UIDragScrollView tmpUiDragScrollView = tempObject.GetComponent<UIDragScrollView>();
			if (tmpUiDragScrollView != null)
			{
				tmpUiDragScrollView.scrollView = null;
			}
		}
	}

	//========================
	// 処理登録用
	// スクロールビューにドラッグを与える
	//========================
	public void OnReleaseBanner()
	{
		// ドラッグ操作終了
		mIsDrag = false;

		// 方向判定を終了する
		mIsCheckScroll = false;

		// タイマークリア
		mBannerTweenTimer = 0f;

		// バナーの位置修正を行う
		RepositionBanner();

		// リストのドラッグを再度設定し有効化する
		UIDragScrollView uiDragScrollView = gameObject.GetComponent<UIDragScrollView>();
		// Also reached from Update when a vertical drag is detected, handing the drag back to the
		// parent list.
		uiDragScrollView.scrollView = mParentScrollView;

		// 全てのバナーのドラッグ有効化
		foreach (GameObject tempObject in mBannerList)
		{
			UIDragScrollView tmpUiDragScrollView = tempObject.GetComponent<UIDragScrollView>();
			if (tmpUiDragScrollView != null)
			{
				tmpUiDragScrollView.scrollView = mParentScrollView;
			}
		}
	}

	//-----------------------------------
	// 疑似的なバナーを設定
	//-----------------------------------
	public void setBanner(IList<BannerListDto> bannerList)
	{
		// These lookups run before the null and empty checks, so the references exist even for an
		// empty carousel.
		mScreenRate = 854.0f / Screen.height;
		mViewPanel = this.transform.Find("ViewPanel");
		mBannerGrid = mViewPanel.transform.Find("BannerGrid");
		mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
		mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
		mDotGrid = mViewPanel.transform.Find("DotGrid");
		mDotBase = mDotGrid.Find("DotBase").gameObject;

		if (bannerList == null)
		{
			return;
		}

		// バナー数の数だけ生成
		mBannerDotNum = bannerList.Count;
		// With no banners mBannerList stays unset and mBannerDotNum stays 0, so Update skips its
		// scrolling work.
		if (mBannerDotNum == 0)
		{
			return;
		}
		mBannerList = new List<GameObject>();
		int newIndex = 0;
		for (int index = 0; index < mBannerDotNum; index++)
		{
			mBannerList.Add(CreateBanner(newIndex, bannerList[index], true));
			newIndex ++;
		}
		// 2枚の場合は複製を追加
		newIndex = 0;
		// Two banners are cloned as indices 2 and 3 without dots, giving four cells so the wrap in
		// Update always has a banner to place on each side.
		if(mBannerDotNum == 2)
		{
			for (int index = 0; index < mBannerDotNum; index++)
			{
				mBannerList.Add(CreateBanner(newIndex + 2, bannerList[index], false));
				newIndex++;
			}
		}
		// コピーされるものを親に設定
		mBannerBase.transform.parent = mViewPanel.transform;
		mDotBase.transform.parent = mViewPanel.transform;
		// コピーされるものは非表示
		mBannerBase.SetActive(false);
		mDotBase.SetActive(false);

		this.ShowFirstBanner();
	}
}
