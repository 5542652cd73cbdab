/*
 * Builds, animates and switches a three-tab challenge list (limited, normal and cleared) inside a
 * popup. Awake caches child objects and starts ShowTask, which first waits for the challenge check
 * API, then moves the layout up when the reward roulette is off, and finally fades the menu in on
 * the tab stored in session data. ChangeTab is the one path for switching tabs: it fetches each
 * tab's list at most once through its DAO, builds that tab's grid at most once, and cross-fades
 * the containers while isChanging blocks other taps. Row clicks open other popups whose close
 * callbacks close this popup and open a new ChallengePopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チャレンジポップ
/// </summary>
public class ChallengePopup : MonoBehaviour
{
	/// <summary>
	/// TAB values are read back from session data under CHALLENGE_POPUP_TAB in ShowChallengeMenu,
	/// so their numbers (0, 1, 2) are what that session entry holds.
	/// </summary>
	public enum TAB : int
	{
		LIMITED_CHALLENGE = 0, 
		NORMAL_CHALLENGE, 
		CLEAR_CHALLENGE
	}
	
	/// <summary>
	/// Members are compared as ints with dto.transitionInfo.TransitionType, so their order (None =
	/// 0 up to Notification = 7) must match the numeric codes in the list data; reordering them
	/// sends rows to the wrong click handler.
	/// </summary>
	public enum TransitionType
	{
		None,
		StoryDetail,
		Shop,
		TapChallenge,
		TitleScene,
		Transfer,
		DailyFree,
		Notification,
	};

	/// <summary>
	/// タブ情報格納領域
	/// </summary>
	private GameObject mLimitedChallengeContainer = null;   //限定チャレンジコンテナ
	private GameObject mNormalChallengeContainer = null;    //通常チャレンジコンテナ
	private GameObject mClearChallengeContainer = null;     //達成コンテナ
	/// <summary>
	/// The New badge shows a count on every tab, but the cleared-count label is only switched on by
	/// CreateClearChallengeContainer.
	/// </summary>
	private Transform mNewBatchCount = null;     //「New」バッジ
	private Transform mClearChallengeCount = null;     //達成チャレンジ数

	/// <summary>
	/// タブ情報格納領域
	/// </summary>
	private Transform mTabBar = null;                               //タブ
	private TweenPosition mTabBarTween = null;                      //タブのポジションTween
	/// <summary>
	/// The isCreated flags let each tab's grid be built once per popup instance; the isGet flags
	/// below let each list be fetched once, so going back to a tab reuses both.
	/// </summary>
	private bool isCreatedLimitedChallenge = false;                 //限定チャレンジ作成済みフラグ
	private bool isCreatedNormalChallenge = false;                  //通常チャレンジ作成済みフラグ
	private bool isCreatedClearChallenge = false;                   //達成チャレンジ作成済みフラグ
	private bool isGetLimitedChallengeList = false;			     	//限定チャレンジデータ取得フラグ
	private bool isGetNormalChallengeList = false;			     	//通常チャレンジデータ取得フラグ
    private bool isGetClearChallengeList = false;			     	//クリアチャレンジデータ取得フラグ
	private UILabel mLimitedChallengeTabLabel = null;               //限定チャレンジタブラベル
	private UILabel mNormalChallengeTabLabel = null;                //通常チャレンジタブラベル
	private UILabel mClearChallengeTabLabel = null;                 //達成チャレンジタブラベル
	private TweenColor mLimitedChallengeTabTween = null;			//限定チャレンジタブColor
	private TweenColor mNormalChallengeTabTween = null;				//通常チャレンジタブColor
	private TweenColor mClearChallengeTabTween = null;				//達成チャレンジタブColor
	/// <summary>
	/// The starting value is not used to skip work on the first ChangeTab call, because isFirst
	/// bypasses the same-tab check.
	/// </summary>
	private TAB mNowTab = TAB.NORMAL_CHALLENGE;                     //現在のタブ
	/// <summary>
	/// Stays true for the whole of ChangeTab, including its waits, so tab taps made during a
	/// transition are dropped rather than queued.
	/// </summary>
	private bool isChanging = false;                                //変更中フラグ
	/// <summary>
	/// Set to false in ChangeTab at the same time as the cleared tab's collider is switched off.
	/// </summary>
	private bool clearChallengeTabTabValid = true;                  //達成チャレンジ無効フラグ

	/// <summary>
	/// Tab bar positions under each tab label, 130 units apart on x; ChangeTab snaps or tweens the
	/// bar between them.
	/// </summary>
	private Vector3 mTabTweenPositionLimitedChallenge = new Vector3(-130f, -22f, 0f);    //限定チャレンジタブのポジション
	private Vector3 mTabTweenPositionNormalChallenge = new Vector3(0f, -22f, 0f);        //通常チャレンジタブのポジション
	private Vector3 mTabTweenPositionClearChallenge = new Vector3(130f, -22f, 0f);       //達成チャレンジタブのポジション

	/// <summary>
	/// Makes OnCloseButton act once; later calls from the close button or from the return callbacks
	/// of child popups do nothing.
	/// </summary>
	private bool isClose = false;               //閉じるボタンが押された時にtrue
	/// <summary>
	/// Selects the fade-in-only path of ChangeTab and is cleared at the end of the first tab
	/// change.
	/// </summary>
	private bool isFirst = true;                //ポップアップで一回目の時にtureにする

	/// <summary>
	/// スクロール関連の値を格納
	/// </summary>
	private Transform mScroll = null;  //スクロール領域
	private UIPanel mScrollPanel = null;  //スクロールパネル
	private UIScrollView mScrollView = null;  //スクロールビュー

	/// <summary>
	/// NGUI clip regions are (center x, center y, width, height). The cleared tab's region keeps
	/// the same bottom edge as the others (-77 - 200 = -277 and -101 - 176 = -277) but its top edge
	/// is 48 units lower (123 versus 75).
	/// </summary>
	private readonly Vector4 mScrollBaseClipRegionLimited = new Vector4(0f, -77f, 430f, 400f); //テープ描画開始位置制限(報酬ありの限定チャレンジ)
	private readonly Vector4 mScrollBaseClipRegionNormal = new Vector4(0f, -77f, 430f, 400f);  //テープ描画開始位置制限(報酬ありの通常チャレンジ)
	private readonly Vector4 mScrollBaseClipRegionClear = new Vector4(0f, -101f, 430f, 352f);  //テープ描画開始位置制限(報酬ありの達成チャレンジ)

	/// <summary>
	/// Restored on every tab change while the roulette is on, so a newly shown tab does not keep
	/// the scroll position of the previous one.
	/// </summary>
	private readonly Vector2 mScrollResetOffset = new Vector2(0f, 59f);  //スクロールの表示位置(戻ったとき用)
	private const float mScrollResetYPos = -107f; //スクロールパネルのY座標

	/// <summary>
	/// ルーレットなしの場合の値
	/// </summary>
	private readonly Vector2 mRewardOffTabPosition = new Vector2(0f, 215f); //ルーレットなし場合のタブポジション
	/// <summary>
	/// With the roulette off, each region is 100 units taller (500 versus 400, 452 versus 352),
	/// matching ShowTask hiding the reward button and moving the tab and scroll panel up.
	/// </summary>
	private readonly Vector4 mRewardOffScrollClipRegionLimited = new Vector4(0f, -77f, 430f, 500f); //テープ描画開始位置制限(ルーレットなしの限定チャレンジ)
	private readonly Vector4 mRewardOffScrollClipRegionNormal = new Vector4(0f, -77f, 430f, 500f);  //テープ描画開始位置制限(ルーレットなしの通常チャレンジ)
	private readonly Vector4 mRewardOffScrollClipRegionClear = new Vector4(0f, -101f, 430f, 452f);  //テープ描画開始位置制限(ルーレットなしの達成チャレンジ)
	/// <summary>
	/// Roulette-off counterparts of mScrollResetOffset and mScrollResetYPos, applied by ShowTask
	/// and again on every tab change.
	/// </summary>
	private readonly Vector2 mRewardOffScrollOffset = new Vector2(0f, 9f);  //スクロールの表示位置(ルーレットなし用)
	private const float mRewardOffScrollPosY = -7f; //スクロールパネルのY座標

	/// <summary>
	/// Row icons: the _02 sprites are used when hearts are 10 or more or points are 100 or more,
	/// the _01 sprites otherwise.
	/// </summary>
	private const string challengeIconHeartName = "challenge_ic_heart_01";           //ハートアイコン(単品)
	private const string challengeIconHeartMultiName = "challenge_ic_heart_02";      //ハートアイコン(10本・複数)
	private const string challengeIconPointName = "challenge_ic_point_01";          //ジェムアイコン(単品)
	private const string challengeIconPointMultiName = "challenge_ic_point_02";     //ジェムアイコン(100個・複数)

	/// <summary>
	/// ボタン情報格納領域
	/// </summary>
	private UILabel mRewardButtonLabel = null;  //ルーレット残り回数表示

	/// <summary>
	/// 報酬領域
	/// </summary>
	private Transform mGift = null;

	/// <summary>
	/// メニュー格納領域
	/// </summary>
	private Transform mChallengeMenu = null; //メニュー領域
	/// <summary>
	/// Kept active from Awake on, so the popup can be closed while the check API is still running
	/// and the menu is hidden.
	/// </summary>
	private Transform mCloseButton = null;  //閉じるボタン

	//ヘルプ画面のURL
	private string mChallengeHelpUrl = "/webview/challenge_help.php";

	//限定チャレンジ時間
	System.DateTime limitTime;
	/// <summary>
	/// Scratch values reused for every row; previousViewTime is only assigned when a stored view
	/// time exists, otherwise it keeps whatever it held before.
	/// </summary>
	System.DateTime nowTime;
	TimeSpan diffTime;
	System.DateTime previousViewTime;

	/// <summary>
	/// Parsed per cleared row only to format the displayed date.
	/// </summary>
	System.DateTime clearDate;	//クリア日
	                                         
	/// <summary>
	/// Set to true when the player confirms a tap challenge in ShowTapChallenge.
	/// </summary>
	bool isTapChallengeClear = false;           //タップチャレンジ実施済みフラグ

	/// <summary>
	/// ポップアップ初期化
	/// </summary>
	private void Awake()
	{
		//スクロールビュー領域取得
		mChallengeMenu = transform.Find ("ChallengeMenu");
        // These paths must exist in the prefab; every later step uses the found objects without
        // null checks.
        mCloseButton = transform.Find ("CloseButton");

		//各メニューのOFF化
		mChallengeMenu.gameObject.SetActive (false);
		// The menu stays hidden until ShowChallengeMenu activates it after the check API returns,
		// so until then only the close button is visible.
		mCloseButton.gameObject.SetActive (true);

		// The scroll panel object carries both the UIPanel that clips the list and the
		// UIScrollView that drags and springs it.
		mScroll = transform.Find("ChallengeMenu/ScrollPanel");
		mScrollPanel = mScroll.GetComponent<UIPanel>();
		mScrollView = mScroll.GetComponent<UIScrollView>();

		//コンテナ類取得
		mLimitedChallengeContainer = transform.Find("ChallengeMenu/ScrollPanel/LimitedChallengeContainer").gameObject;
		mNormalChallengeContainer = transform.Find("ChallengeMenu/ScrollPanel/NormalChallengeContainer").gameObject;
		mClearChallengeContainer = transform.Find("ChallengeMenu/ScrollPanel/ClearChallengeContainer").gameObject;

		//ルーレットボタンラベル取得
		mRewardButtonLabel = transform.Find("ChallengeMenu/ControllePanel/RewardButton/Label").GetComponent<UILabel>();

		//プレゼントボタン取得
		mGift = transform.Find("ChallengeMenu/GiftPanel");
		// The gift panel stays hidden except while the cleared tab is shown.
		mGift.gameObject.SetActive(false);

		mTabBar = transform.Find("ChallengeMenu/ControllePanel/Tab/TabBar");
		mTabBarTween = mTabBar.GetComponent<TweenPosition>();
		// Each tab object carries both a TweenColor, played forward to highlight the chosen tab
		// and reversed to unhighlight it, and the UILabel whose color and collider ChangeTab may
		// disable.
		mLimitedChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/LimitedChallengeTab").GetComponent<TweenColor>();
		mLimitedChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/LimitedChallengeTab").GetComponent<UILabel>();
		mNormalChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/NormalChallengeTab").GetComponent<TweenColor>();
		mNormalChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/NormalChallengeTab").GetComponent<UILabel>();
		mClearChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeTab").GetComponent<TweenColor>();
		mClearChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeTab").GetComponent<UILabel>();
		mNewBatchCount = transform.Find("ChallengeMenu/ControllePanel/Tab/NewBatchCount");
		mClearChallengeCount = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeCount");

		//各フラグの調整
		isCreatedLimitedChallenge = false;
		// Each new instance refetches and rebuilds every tab it opens, because these flags live on
		// the instance and not in session data.
		isCreatedNormalChallenge = false;
        isCreatedClearChallenge = false;
        isGetLimitedChallengeList = false;
        isGetNormalChallengeList = false;
        isGetClearChallengeList = false;

		//webviewで開いてる状態のはずがないので「開いていない」で登録
		SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

		// ShowTask runs as a coroutine; the event log request below starts in the same frame and
		// does not wait for it.
		StartCoroutine(ShowTask());

		//ログ命令
		StartCoroutine(EventLogDao.DoEventLogAPI
		               (EventLogDao.ACTION_POPUP_VIEW
		                , SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString()
		                , "ChallengePopup"
		                , ""
		                , ""
		                ));
	}
	
	/// <summary>
	/// タスク実行
	/// </summary>
	/// <returns>The task.</returns>
	private IEnumerator ShowTask()
	{
		//アラートが見たかどうかを判別
        yield return StartCoroutine(CheckChallenge());

		//ルーレット機能なしの場合
		if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
        {
            //ルーレットボタンを使わない
            Transform lRewardButton = transform.Find("ChallengeMenu/ControllePanel/RewardButton");
            // The tab and scroll adjustments only run when the reward button exists, so without it
            // the default placement is kept.
            if (lRewardButton != null)
            {
                lRewardButton.gameObject.SetActive(false);

                Transform lTab = transform.Find("ChallengeMenu/ControllePanel/Tab");
                if (lTab != null)
                {
                    //bgのエフェクトが煩いのでタブのボタンを移動させる
                    //ただしタブのオリジナルサイズ自体が変わっているのでポジションを手動で合わせる
                    lTab.localPosition = mRewardOffTabPosition;
                }
                //おまけにスクロールパネルの高さも必要に応じて広くする
                mScroll.localPosition = new Vector3(mScroll.localPosition.x, mRewardOffScrollPosY, mScroll.localPosition.z);

                //上記を行ったのでスクロールパネルの制限値の削除しておく
                mScrollPanel.clipOffset = mRewardOffScrollOffset;
            }
        }

		// Runs after the layout adjustment, so the first tab is built and shown with the final
		// geometry.
		ShowChallengeMenu();
	}

	/// <summary>
	/// 残りルーレット回数表示
	/// </summary>
	private void ShowRouletteRemaining()
	{
		// Zero or negative remaining counts show the end message; any positive count, such as 3,
		// is passed as the argument of ChallengeRewardRemaining. Called on every tab change and
		// when the roulette popup closes.
		if (UserDao.RouletteRemainingCount <= 0)
		{
			mRewardButtonLabel.text = Message.ChallengeRewardEnd;
		}
		else
		{
			mRewardButtonLabel.text = string.Format(Message.ChallengeRewardRemaining, UserDao.RouletteRemainingCount);
		}
	}

	/// <summary>
	/// チャレンジメニューを表示
	/// </summary>
	private void ShowChallengeMenu()
	{
		UIWidget lMenuWidget = mChallengeMenu.GetComponent<UIWidget>();
		TweenAlpha lMenuTween = mChallengeMenu.GetComponent<TweenAlpha>();
		// Alpha is set to 0 and the TweenAlpha enabled before activation, so the menu fades in
		// rather than showing at full opacity for a frame.
		lMenuWidget.alpha = 0f;
		lMenuTween.enabled = true;

		mChallengeMenu.gameObject.SetActive(true);

		// Defaults to the normal tab when no tab is stored in session data.
		TAB lTab = SessionData.Get<TAB>(SessionDataKey.CHALLENGE_POPUP_TAB, TAB.NORMAL_CHALLENGE);
		if (lTab == TAB.LIMITED_CHALLENGE)
		{
			// The bar is snapped, not tweened, because the first ChangeTab call also snaps it.
			mTabBar.localPosition = mTabTweenPositionLimitedChallenge;
		}
		else if (lTab == TAB.NORMAL_CHALLENGE)
		{
			mTabBar.localPosition = mTabTweenPositionNormalChallenge;
		}
		else if (lTab == TAB.CLEAR_CHALLENGE)
		{
			mTabBar.localPosition = mTabTweenPositionClearChallenge;
		}

		// This is the first ChangeTab call, so isFirst is still true and the chosen tab is opened
		// even if it equals mNowTab.
		StartCoroutine(ChangeTab(lTab));
	}

	/// <summary>
	/// タブを変更
	/// </summary>
	/// <returns>The tab.</returns>
	/// <param name="nextTab">Next tab.</param>
	private IEnumerator ChangeTab(TAB nextTab)
	{
		// Re-entry guard: a tab tap during a running transition is ignored.
		if (isChanging)
		{
			yield break;
		}
		// After the first call, tapping the tab already shown does nothing.
		if (isFirst == false && mNowTab == nextTab)
		{
			yield break;
		}
		isChanging = true;

		GameObject nextContainer = null;
		Vector3 nextTabPosition = Vector3.zero;
		if (nextTab == TAB.LIMITED_CHALLENGE)
		{
			nextContainer = mLimitedChallengeContainer;
			nextTabPosition = mTabTweenPositionLimitedChallenge;
			// The list is fetched from the server only the first time this tab opens in this
			// instance; the Create call after it builds the grid only once as well.
			if (!isGetLimitedChallengeList)
			{
				yield return StartCoroutine(GetLimitedChallengeList());
			}
			CreateLimitedChallengeContainer();
			// Highlights the new tab's label; the old one is reversed in the later-change branch
			// below.
			mLimitedChallengeTabTween.PlayForward();
		}
		else if (nextTab == TAB.NORMAL_CHALLENGE)
		{
			nextContainer = mNormalChallengeContainer;
			nextTabPosition = mTabTweenPositionNormalChallenge;
			if (!isGetNormalChallengeList)
			{
				yield return StartCoroutine(GetNormalChallengeList());
			}
			CreateNormalChallengeContainer();
			mNormalChallengeTabTween.PlayForward();
		}
		else if (nextTab == TAB.CLEAR_CHALLENGE)
		{
			nextContainer = mClearChallengeContainer;
			nextTabPosition = mTabTweenPositionClearChallenge;
			if (!isGetClearChallengeList)
			{
				yield return StartCoroutine(GetClearChallengeList());
			}
			CreateClearChallengeContainer();
			mClearChallengeTabTween.PlayForward();
			// Opening the cleared tab resets the footer's cleared count in session data to 0.
			SessionData.Set<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, 0);
		}

		// Refreshes the roulette label, since the remaining count may have changed while another
		// popup was open.
		ShowRouletteRemaining();

		// チャレンジクリア集計が0の場合は達成タブをグレー化＆タブ無効にする
		if( ChallengeListDao.ClearChallengeCount == 0 )
		{
			mClearChallengeTabLabel.color = Color.gray;
	        mClearChallengeTabLabel.GetComponent<BoxCollider>().enabled = false;
	        clearChallengeTabTabValid = false;
		}

		//　１回目のポップアップ表示時のみ
		//コンテナのみ展開
		if (isFirst)
		{
			// First display: the bar is snapped and the container fades 0 to 1 over the tab bar
			// tween's duration; with a 0.3 s tween the wait below is 0.3 s.
			mTabBar.localPosition = nextTabPosition;
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			 
			TweenAlpha lTween = nextContainer.GetComponent<TweenAlpha>();
			lTween.from = 0f;
			lTween.to = 1f;
			lTween.duration = mTabBarTween.duration;
			lTween.ResetToBeginning();
			lTween.PlayForward();
			yield return new WaitForSeconds(lTween.duration);
		}
		//それ以降はコンテナ切り替えの動作あり
		else
		{
			// Later changes: the bar tweens from where it is now to the new tab while the old
			// container fades out in half the duration and the new one then fades in over the full
			// duration. With a 0.4 s tween that is 0.2 s out plus 0.4 s in, during which taps are
			// dropped.
			mTabBarTween.from = mTabBar.localPosition;
			mTabBarTween.to = nextTabPosition;
			mTabBarTween.ResetToBeginning();
			mTabBarTween.PlayForward();

			//現在表示されているものを削除

			GameObject nowContainer = null;

			if (mNowTab == TAB.LIMITED_CHALLENGE)
			{
				nowContainer = mLimitedChallengeContainer;
				mLimitedChallengeTabTween.PlayReverse();
			}
			else if (mNowTab == TAB.NORMAL_CHALLENGE)
			{
				nowContainer = mNormalChallengeContainer;
				mNormalChallengeTabTween.PlayReverse();
			}
			else if (mNowTab == TAB.CLEAR_CHALLENGE)
			{
				nowContainer = mClearChallengeContainer;
				mClearChallengeTabTween.PlayReverse();
			}

			TweenAlpha lUpTween = nowContainer.GetComponent<TweenAlpha>();
			lUpTween.from = 1f;
			lUpTween.to = 0f;
			lUpTween.duration = mTabBarTween.duration/2;
			lUpTween.ResetToBeginning();
			lUpTween.PlayForward();
			yield return new WaitForSeconds(lUpTween.duration);
            // The old container is deactivated only after its fade ends; DisableSpring then stops
            // any running scroll spring so it does not move the panel after the position is reset
            // below.
            nowContainer.SetActive(false);
			mScrollView.DisableSpring();

			//ルーレット機能が無効の場合はそれぞれで表示調整
			if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
			{
				mScroll.localPosition = new Vector3(mScroll.localPosition.x, mRewardOffScrollPosY, mScroll.localPosition.z);
			}
			//ルーレットがオンの場合は所定の位置にスクロール
			else
			{
				mScroll.localPosition = new Vector3(mScroll.localPosition.x, mScrollResetYPos, mScroll.localPosition.z);
			}

			//スクロールパネルの切り取り値（限定チャレンジは報酬ありなババーをはみ出す）を戻しておく
			if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
			{
				mScrollPanel.clipOffset = mRewardOffScrollOffset;
			}
			else
			{
				mScrollPanel.clipOffset = mScrollResetOffset;
			}

			//新規のものを作っていく
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);

			TweenAlpha lTween = nextContainer.GetComponent<TweenAlpha>();
			lTween.from = 0f;
			lTween.to = 1f;
			lTween.duration = mTabBarTween.duration;
			lTween.ResetToBeginning();
			lTween.PlayForward();
			yield return new WaitForSeconds(lTween.duration);
		}

		//次のタブを現在のタブに
		mNowTab = nextTab;
		isChanging = false;
		isFirst = false;
	}

	/// <summary>
	/// 閉じるボタンが押された
	/// </summary>
	public void OnCloseButton()
	{
		if (isClose)
		{
			return;
		}

		// Marks the webview-popup state as 1 when closing, the counterpart of the 0 written in
		// Awake.
		SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
		CommonPopupManager.ClosePopup();
		// Set after ClosePopup, so any later call returns at the guard above.
		isClose = true;
	}

	/// <summary>
	/// 限定チャレンジタブが押された
	/// </summary>
	public void OnLimitedChallengeButton()
	{
		// Ignored by ChangeTab while another change runs or when this tab is already shown.
		StartCoroutine(ChangeTab(TAB.LIMITED_CHALLENGE));
	}

	/// <summary>
	/// 通常チャレンジタブが押された
	/// </summary>
	public void OnNormalChallengeButton()
	{
		StartCoroutine(ChangeTab(TAB.NORMAL_CHALLENGE));
	}

	/// <summary>
	/// 達成チャレンジタブが押された
	/// </summary>
	public void OnClearChallengeButton()
	{
		StartCoroutine(ChangeTab(TAB.CLEAR_CHALLENGE));
	}


	/// <summary>
	/// 限定チャレンジのコンテナを作成する
	/// </summary>
	private void CreateLimitedChallengeContainer()
	{
		//ルーレット機能なしの場合
		if (!MasterDao.FunctionDao.isEnableReward()
			 || !MasterDao.FunctionDao.isEnableRewardRoulette())
		{
			//ルーレットボタンが出ている場合はそれようにアジャストしているのでそちらを使う
			mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionNormal;
		}
		else
		{
			// With the roulette off this tab uses mRewardOffScrollClipRegionNormal, which holds
			// the same values (0, -77, 430, 500) as the limited one.
			mScrollPanel.baseClipRegion = mScrollBaseClipRegionLimited;
		}
		// The gift panel is hidden on the limited and normal tabs.
		mGift.gameObject.SetActive(false);

		//「New」バッジ更新
		if(ChallengeListDao.NewClearChallengeCount != 0)
		{
			mNewBatchCount.gameObject.SetActive(true);
			// The badge count comes from ChallengeListDao on the limited and normal tabs, and from
			// ClearChallengeListDao on the cleared tab.
			mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ChallengeListDao.NewClearChallengeCount.ToString();
		}
		else
		{
			mNewBatchCount.gameObject.SetActive(false);
		}

		mClearChallengeCount.gameObject.SetActive(false);
		
		// Badge and clip updates above run on every visit; the grid below is built only on the
		// first.
		if (isCreatedLimitedChallenge == false)
		{
			//消す
			if (mLimitedChallengeContainer.transform.Find("Grid") != null)
			{
				// Removes an earlier clone; Destroy takes effect at the end of the frame, so the
				// old Grid can still exist while the new one is created with the same name.
				Destroy(mLimitedChallengeContainer.transform.Find("Grid").gameObject);
			}

			//作る
			Transform baseTransform = mLimitedChallengeContainer.transform.Find("GridBase");
			// GridBase is a template: it is activated so the clone starts active, then deactivated
			// again so only the clone is visible.
			baseTransform.gameObject.SetActive(true);
			Transform duplicateGrid = (Transform)Instantiate (baseTransform);
			// Assigning transform.parent keeps world position, rotation and scale, so local scale
			// and position are set explicitly next.
			duplicateGrid.parent = mLimitedChallengeContainer.transform;
			baseTransform.gameObject.SetActive(false);

			// All three tabs place their grid at the same local position (215, -60, 0).
			Vector3 pos = new Vector3 (215, -60, 0);
		
			duplicateGrid.localScale      = new Vector3(1f, 1f, 1f);
			duplicateGrid.localPosition   = pos;
			duplicateGrid.name = "Grid";

			// ItemBase is the row template inside the clone; each row is cloned from it and it is
			// hidden after the loop.
			GameObject baseGameObj = duplicateGrid.Find("ItemBase").gameObject;
			GameObject noChallengeGameObj = duplicateGrid.Find("NoChallenge").gameObject;

			// Remaining time is measured from the server's NowTime, not the device clock, parsed
			// with invariant culture.
			nowTime = DateTime.Parse(ChallengeListDao.NowTime, System.Globalization.CultureInfo.InvariantCulture);

			int counter = 0;

			foreach (ChallengeListDto dto in ChallengeListDao.LimitedChallengeList)
			{
				GameObject gameObj = (GameObject)Instantiate(baseGameObj, duplicateGrid);
				// Rows are named with five zero-padded digits (row 7 becomes "00007"), so ordering
				// by name matches list order.
				gameObj.name = counter.ToString("00000");

				//画面遷移先が無ければフレームの配色を変える
				if (dto.transitionInfo == null ||
				    dto.transitionInfo.TransitionType == (int)TransitionType.None)
				{
					// Rows without a transition lose their BackGroundFrame and get no click
					// handler; each other type adds an EventDelegate that names a public method of
					// this class by string and fills its parameters by index, so renaming those
					// methods or changing their parameter order is not caught by the compiler.
					gameObj.transform.Find("BackGroundFrame").gameObject.SetActive (false);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.StoryDetail)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupStoryDetail");
					newEvent.parameters [0].value = dto.transitionInfo.GstoryId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.Shop)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupShop");
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.TapChallenge)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowTapChallenge");
					newEvent.parameters [0].value = dto.transitionInfo.ExplainText;
					newEvent.parameters [1].value = dto.ChallengeId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.TitleScene)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowTitleScene");
					newEvent.parameters [0].value = dto.transitionInfo.TitleId;
					newEvent.parameters [1].value = dto.transitionInfo.CharaId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.Transfer)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupTransfer");
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.DailyFree)
				{
					IList<DailyFreeListDto> bannerList = HomeDao.DailyFree.dailyFreeList;
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupDailyFree");
					// Every DailyFree row passes the first banner of HomeDao's daily free list,
					// whichever row was tapped.
					newEvent.parameters [0].value = bannerList[0];
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}

				limitTime = DateTime.Parse(dto.LimitTime, System.Globalization.CultureInfo.InvariantCulture);
				// Only the largest whole unit is shown: 1 day 5 h gives 1 day, 3 h 20 m gives 3
				// hours, 45 m gives 45 minutes, and under a minute (including a time already past)
				// gives 1 minute.
				diffTime = limitTime - nowTime;

				//ラベルには残日数、時間、分で一番でかいものだけを表示
				if (diffTime.Days >= 1)
				{
					gameObj.transform.Find("Limit/Label").GetComponent<UILabel>().text = string.Format(Message.ChallengeLimitTimeDays, Mathf.Abs (diffTime.Days));
				}
				else if (diffTime.Hours >= 1)
				{
					gameObj.transform.Find("Limit/Label").GetComponent<UILabel>().text = string.Format(Message.ChallengeLimitTimeHours, Mathf.Abs (diffTime.Hours));
				}
				else if (diffTime.Minutes >= 1)
				{
					gameObj.transform.Find("Limit/Label").GetComponent<UILabel>().text = string.Format(Message.ChallengeLimitTimeMinutes, Mathf.Abs (diffTime.Minutes));
				}
				else
				{
					gameObj.transform.Find("Limit/Label").GetComponent<UILabel>().text = string.Format(Message.ChallengeLimitTimeMinutes, Mathf.Abs (1));
				}

				gameObj.transform.Find("Name/Label").GetComponent<UILabel>().text = dto.ChallengeName;
				gameObj.transform.Find("Details").GetComponent<UILabel>().text = dto.ChallengeDetails;

				// Hearts take precedence over points: AddHeart 10 uses the multi heart icon,
				// AddHeart 0 with AddPoint 50 uses the single point icon, and both 0 shows the
				// point label with 0.
				if (dto.AddHeart != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddHeartLabel, dto.AddHeart.ToString());

					if (dto.AddHeart >= 10)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
					}
				}
				else if (dto.AddPoint != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());

					if (dto.AddPoint >= 100)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
					}
				}
				else
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());
					gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
				}

				// Progress is the ratio of current to required clears, for example 3 of 5 gives
				// 0.6 and the label "3/5".
				gameObj.transform.Find("Bar").GetComponent<UIProgressBar>().value = (float)dto.NowClearCount / (float)dto.MaxClearCount;
				gameObj.transform.Find("Bar/Label").GetComponent<UILabel>().text = dto.NowClearCount.ToString() + "/" + dto.MaxClearCount.ToString();

				//最終閲覧日が有るかどうか
				if(SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_LIMITED_CHALLENGE"))
				{
					//最終閲覧文字を日付型へ
					previousViewTime = DateTime.Parse(SolteDor.VCPermanentData.GetData("NEW_DISPLAY_LIMITED_CHALLENGE"), System.Globalization.CultureInfo.InvariantCulture);
				}

				//最終閲覧より新しい場合はNewを表示
				if (DateTime.Parse(dto.StartDate, System.Globalization.CultureInfo.InvariantCulture).CompareTo (previousViewTime) == 1)
				{
					gameObj.transform.Find ("NewBatch").gameObject.SetActive (true);
				}
				counter++;
			}

			// The template is hidden after cloning so it is not laid out as an extra row;
			// Reposition arranges the active rows.
			baseGameObj.SetActive(false);
			duplicateGrid.GetComponent<UIGrid>().Reposition();
			// An empty list shows the NoChallenge object with the limited-specific message instead
			// of rows.
			if (ChallengeListDao.LimitedChallengeList.Count > 0)
			{
				noChallengeGameObj.SetActive(false);
			}
            else
            {
                noChallengeGameObj.transform.Find("label").GetComponent<UILabel> ().text = Message.NoLimitedChallenge;
                noChallengeGameObj.SetActive(true);
            }

            //閲覧時間を一番最新に更新
            SolteDor.VCPermanentData.SetData ("NEW_DISPLAY_LIMITED_CHALLENGE", ChallengeListDao.NowTime);

			
			// Set last, so a second visit in the same instance skips the whole build.
			isCreatedLimitedChallenge = true;
		}
	}


	/// <summary>
	/// 通常チャレンジのコンテナを作成する
	/// </summary>
	private void CreateNormalChallengeContainer()
	{
		//ルーレット機能なしの場合
		if (!MasterDao.FunctionDao.isEnableReward()
			 || !MasterDao.FunctionDao.isEnableRewardRoulette())
		{
			//ルーレットボタンが出ている場合はそれようにアジャストしているのでそちらを使う
			mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionNormal;
		}
		else
		{
			// Same clip handling as the limited tab; with the roulette off both use the same
			// reward-off region.
			mScrollPanel.baseClipRegion = mScrollBaseClipRegionNormal;
		}

		mGift.gameObject.SetActive(false);

		//「New」バッジ更新
		if (ChallengeListDao.NewClearChallengeCount != 0)
		{
			mNewBatchCount.gameObject.SetActive(true);
			mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ChallengeListDao.NewClearChallengeCount.ToString();
		}
		else
		{
			mNewBatchCount.gameObject.SetActive(false);
		}

		mClearChallengeCount.gameObject.SetActive(false);
		
		// Builds the normal grid with the same steps as the limited grid, except there is no
		// remaining-time label and a Notification transition is also handled.
		if (isCreatedNormalChallenge == false)
		{
			//消す
			if (mNormalChallengeContainer.transform.Find("Grid") != null)
			{
				Destroy(mNormalChallengeContainer.transform.Find("Grid").gameObject);
			}

			//作る
			Transform baseTransform = mNormalChallengeContainer.transform.Find("GridBase");
			baseTransform.gameObject.SetActive(true);
			Transform duplicateGrid = (Transform)Instantiate (baseTransform);
			duplicateGrid.parent = mNormalChallengeContainer.transform;
			baseTransform.gameObject.SetActive(false);

			Vector3 pos = new Vector3 (215, -60, 0);
			
			duplicateGrid.localScale      = new Vector3(1f, 1f, 1f);
			duplicateGrid.localPosition   = pos;
			duplicateGrid.name = "Grid";

			GameObject baseGameObj = duplicateGrid.Find("ItemBase").gameObject;
			GameObject noChallengeGameObj = duplicateGrid.Find("NoChallenge").gameObject;
			
			// nowTime is parsed here but the normal rows show no remaining time.
			nowTime = DateTime.Parse(ChallengeListDao.NowTime, System.Globalization.CultureInfo.InvariantCulture);

			int counter = 0;

			foreach (ChallengeListDto dto in ChallengeListDao.NormalChallengeList)
			{
				GameObject gameObj = (GameObject)Instantiate(baseGameObj, duplicateGrid);
				gameObj.name = counter.ToString("00000");

				//画面遷移先が無ければフレームの配色を変える
				if (dto.transitionInfo == null ||
				    dto.transitionInfo.TransitionType == (int)TransitionType.None)
				{
					gameObj.transform.Find("BackGroundFrame").gameObject.SetActive (false);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.StoryDetail)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupStoryDetail");
					newEvent.parameters [0].value = dto.transitionInfo.GstoryId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.Shop)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupShop");
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.TapChallenge)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowTapChallenge");
					newEvent.parameters [0].value = dto.transitionInfo.ExplainText;
					newEvent.parameters [1].value = dto.ChallengeId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.TitleScene)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowTitleScene");
					newEvent.parameters [0].value = dto.transitionInfo.TitleId;
					newEvent.parameters [1].value = dto.transitionInfo.CharaId;
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.Transfer)
				{
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupTransfer");
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.DailyFree)
				{
					IList<DailyFreeListDto> bannerList = HomeDao.DailyFree.dailyFreeList;
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupDailyFree");
					newEvent.parameters [0].value = bannerList[0];
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}
				else if (dto.transitionInfo.TransitionType == (int)TransitionType.Notification)
				{
					// Only normal rows react to the Notification transition; in the limited build
					// such a row keeps its frame but gets no click handler.
					EventDelegate newEvent = new EventDelegate (this, "ShowPopupNotification");
					gameObj.GetComponent<UIEventTrigger> ().onClick.Add (newEvent);
				}

				gameObj.transform.Find("Name/Label").GetComponent<UILabel>().text = dto.ChallengeName;
				gameObj.transform.Find("Details").GetComponent<UILabel>().text = dto.ChallengeDetails;

				if (dto.AddHeart != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddHeartLabel, dto.AddHeart.ToString());
					
					if (dto.AddHeart >= 10)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
					}
				}
				else if (dto.AddPoint != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());
					
					if (dto.AddPoint >= 100)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
					}
				}
				else
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());
					gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
				}
				// Same ratio as the limited rows: 2 of 4 clears gives 0.5 and "2/4".
				gameObj.transform.Find("Bar").GetComponent<UIProgressBar>().value = (float)(dto.NowClearCount) / (float)(dto.MaxClearCount);
				gameObj.transform.Find("Bar/Label").GetComponent<UILabel>().text = dto.NowClearCount.ToString() + "/" + dto.MaxClearCount.ToString();
				
				//最終閲覧日が有るかどうか
				if(SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_NORMAL_CHALLENGE"))
				{
					//最終閲覧文字を日付型へ
					previousViewTime = DateTime.Parse(SolteDor.VCPermanentData.GetData("NEW_DISPLAY_NORMAL_CHALLENGE"), System.Globalization.CultureInfo.InvariantCulture);
				}
				
				//最終閲覧より新しい場合はNewを表示
				if (DateTime.Parse(dto.StartDate, System.Globalization.CultureInfo.InvariantCulture).CompareTo (previousViewTime) == 1)
				{
					gameObj.transform.Find ("NewBatch").gameObject.SetActive (true);
				}
				counter++;
			}

			baseGameObj.SetActive(false);
			duplicateGrid.GetComponent<UIGrid>().Reposition();
			if (ChallengeListDao.NormalChallengeList.Count > 0)
			{
				noChallengeGameObj.SetActive(false);
			}
            else
            {
                // Uses the normal-specific empty message.
                noChallengeGameObj.transform.Find("label").GetComponent<UILabel> ().text = Message.NoNormalChallenge;
                noChallengeGameObj.SetActive(true);
            }

            //閲覧時間を一番最新に更新
            SolteDor.VCPermanentData.SetData ("NEW_DISPLAY_NORMAL_CHALLENGE", ChallengeListDao.NowTime);
			
			isCreatedNormalChallenge = true;
		}
	}


	/// <summary>
	/// 達成チャレンジのコンテナを作成する
	/// </summary>
	private void CreateClearChallengeContainer()
	{
		//ルーレット機能なしの場合
		if (!MasterDao.FunctionDao.isEnableReward()
			 || !MasterDao.FunctionDao.isEnableRewardRoulette())
		{
			// The cleared region is 48 units shorter at the top than the other tabs', in both the
			// roulette-on and roulette-off layouts.
			mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionClear;
		}
		else
		{
			mScrollPanel.baseClipRegion = mScrollBaseClipRegionClear;
		}

		//報酬ボタンはここだけon
		mGift.gameObject.SetActive(true);

		//「New」バッジ更新
		if(ClearChallengeListDao.NewClearChallengeCount != 0)
		{
			mNewBatchCount.gameObject.SetActive(true);
			mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ClearChallengeListDao.NewClearChallengeCount.ToString();
		}
		else
		{
			mNewBatchCount.gameObject.SetActive(false);
		}

		//達成チャレンジ数更新
		mClearChallengeCount.gameObject.SetActive(true);
		// The count label shows the number of cleared entries, for example 12 entries gives
		// ChallengeClearDate's sibling message ClearChallengeCount formatted with 12.
		mClearChallengeCount.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ClearChallengeCount, ClearChallengeListDao.ClearChallengeList.Count);

		// The cleared grid has no NoChallenge handling; an empty list just produces a grid with no
		// rows.
		if (isCreatedClearChallenge == false)
		{
			//消す
			if (mClearChallengeContainer.transform.Find("Grid") != null)
			{
				Destroy(mClearChallengeContainer.transform.Find("Grid").gameObject);
			}

			//作る
			Transform baseTransform = mClearChallengeContainer.transform.Find("GridBase");
			baseTransform.gameObject.SetActive(true);
			Transform duplicateGrid = (Transform)Instantiate (baseTransform);
			duplicateGrid.parent = mClearChallengeContainer.transform;
			baseTransform.gameObject.SetActive(false);

			Vector3 pos = new Vector3 (215, -60, 0);
			
			duplicateGrid.localScale      = new Vector3(1f, 1f, 1f);
			duplicateGrid.localPosition   = pos;
			duplicateGrid.name = "Grid";

			GameObject baseGameObj = duplicateGrid.Find("ItemBase").gameObject;

			int counter = 0;

			foreach (ClearChallengeListDto dto in ClearChallengeListDao.ClearChallengeList)
			{
				GameObject gameObj = (GameObject)Instantiate(baseGameObj , duplicateGrid);
				gameObj.name = counter.ToString("00000");

				gameObj.transform.Find("Name/Label").GetComponent<UILabel>().text = dto.ChallengeName;
				gameObj.transform.Find("Details").GetComponent<UILabel>().text = dto.ChallengeDetails;
				// Parsed with invariant culture and formatted with "yyyy/M/d", which drops the
				// time and leading zeros on month and day.
				clearDate = DateTime.Parse(dto.ClearDate, System.Globalization.CultureInfo.InvariantCulture);
				//日時の細い方は消しておく
				gameObj.transform.Find("ClearDate").GetComponent<UILabel>().text = string.Format(Message.ChallengeClearDate, clearDate.ToString("yyyy/M/d"));

				if (dto.AddHeart != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddHeartLabel, dto.AddHeart.ToString());
					
					if (dto.AddHeart >= 10)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
					}
				}
				else if (dto.AddPoint != 0)
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());
					
					if (dto.AddPoint >= 100)
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
					}
					else
					{
						gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
					}
				}
				else
				{
					gameObj.transform.Find("Add/Label").GetComponent<UILabel>().text = string.Format(Message.AddPointLabel, dto.AddPoint.ToString());
					gameObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
				}

				//分かりにくいが2は既読
				if (dto.ChallengeStatus == 1)
				{
					// Status 1 shows the highlighted background and the NewClear mark; any other
					// status shows the plain background and the Clear mark.
					gameObj.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "challenge_bg_02";
					gameObj.transform.Find("NewClear").gameObject.SetActive(true);
					gameObj.transform.Find("Clear").gameObject.SetActive(false);
				}
				else
				{
					gameObj.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "challenge_bg_03";
					gameObj.transform.Find("NewClear").gameObject.SetActive(false);
					gameObj.transform.Find("Clear").gameObject.SetActive(true);
				}
				
				counter++;
			}

			baseGameObj.SetActive(false);
			duplicateGrid.GetComponent<UIGrid>().Reposition();
			
			// Set last so later visits only refresh the badge, gift and count.
			isCreatedClearChallenge = true;
		}
	}


	/// <summary>
	/// チャレンジチェック
	/// </summary>
	/// <returns>The challenge.</returns>
	/// <param name="ChallengeId">Challenge identifier.</param>
	private IEnumerator CheckChallenge(int ChallengeId = 0)
	{
		// ChallengeId 0 means a plain check with no id, as ShowTask does; a nonzero id is sent as
		// m_challenge_id, as ShowTapChallengeClear does.
		Dictionary<string, object> request = new Dictionary<string, object>();
		if (ChallengeId != 0)
		{
			request.Add("m_challenge_id", ChallengeId);
		}
		string responseData = "";

        // The API enumerator is stepped by hand, one frame per step, and its callback stores the
        // response text in responseData.
        IEnumerator process = CommonWebRequest.Api("/api/check_challenge_api.php", request, response =>
        {
            responseData = response;
        }, true, null);
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response or one that does not parse into a dictionary ends the check quietly
        // without any tracking event.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary responseDictionary = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        if (responseDictionary == null)
        {
            yield break;
        }

        // Each flag key that is present fires its own tracking event; only the key's presence is
        // tested, its value is ignored, and several events can fire in one call.
        if (responseDictionary.Contains("challenge_clear_flag_exchenge"))
        {
            //交換所利用
            AdjustSettings.TrackEventBeginnerMissonExchange();
        }
        if (responseDictionary.Contains("challenge_clear_flag_special"))
        {
            //メインストーリー周回1回クリア
            AdjustSettings.TrackEventBeginnerMissoSpecialStory();
        }
        if (responseDictionary.Contains("challenge_clear_flag_story"))
        {
            //メインストーリー（おべんきょう）を1ルート1話クリアする
            AdjustSettings.TrackEventBeginnerMissonStory();
        }
        // Waits one more frame before returning to the caller.
        yield return null;

    }


	/// <summary>
	/// 限定チャレンジを使う
	/// </summary>
	/// <returns>The limited challenge list.</returns>
	private IEnumerator GetLimitedChallengeList()
	{
        //API回数削減の対策で、ポップアップを開く度にAPIでデータ取得してた仕組みを見直し、
        //isGetLimitedChallengeListフラグで初回のみデータ取得してそれ以降キャッシュから情報が取得できるのでAPIアクセスが行われない
        //この仕組みで度々データ取り直しがうまく行かない（空で表示される）等ので最新の状態を取得したい場合は
        //仕様上、画面遷移を行ってトップページに戻り直す必要がある（適宜、バックグランド移行→フォアグラウンドでも良いだろう）
        Dictionary<string, object> request = new Dictionary<string, object>();
		// challenge_type 1 requests the limited list; GetNormalChallengeList sends 0. The flag is
		// set only after the DAO call completes.
		request.Add ("challenge_type", 1);
		yield return StartCoroutine (ChallengeListDao.Using (request));
        isGetLimitedChallengeList = true;
	}

	/// <summary>
	/// 通常チャレンジを使う
	/// </summary>
	/// <returns>The normal challenge list.</returns>
	private IEnumerator GetNormalChallengeList()
	{
        //API回数削減の対策で、ポップアップを開く度にAPIでデータ取得してた仕組みを見直し、
        //isGetNormalChallengeListフラグで初回のみデータ取得してそれ以降キャッシュから情報が取得できるのでAPIアクセスが行われない
        //この仕組みで度々データ取り直しがうまく行かない（空で表示される）等ので最新の状態を取得したい場合は
        //仕様上、画面遷移を行ってトップページに戻り直す必要がある（適宜、バックグランド移行→フォアグラウンドでも良いだろう）
        Dictionary<string, object> request = new Dictionary<string, object>();
		// challenge_type 0 requests the normal list.
		request.Add("challenge_type", 0);
		yield return StartCoroutine(ChallengeListDao.Using(request));
        isGetNormalChallengeList = true;
	}

	/// <summary>
	/// 達成チャレンジを使う
	/// </summary>
	/// <returns>The clear challenge list.</returns>
	private IEnumerator GetClearChallengeList()
	{
        //API回数削減の対策で、ポップアップを開く度にAPIでデータ取得してた仕組みを見直し、
        //isGetClearChallengeListフラグで初回のみデータ取得してそれ以降キャッシュから情報が取得できるのでAPIアクセスが行われない
        //この仕組みで度々データ取り直しがうまく行かない（空で表示される）等ので最新の状態を取得したい場合は
        //仕様上、画面遷移を行ってトップページに戻り直す必要がある（適宜、バックグランド移行→フォアグラウンドでも良いだろう）
        //ポップアップリストは上記に書いたAPIと比べて取得するデータが小さいのでこのAPIは呼べるが、念のため他に合わせて対策しておく
        yield return StartCoroutine(ClearChallengeListDao.Using(null));
        // Set after the fetch, so a failed or empty fetch is not retried within this popup.
        isGetClearChallengeList = true;
    }

	/// <summary>
	/// help表示
	/// </summary>
	public void OnChallengeHelp()
	{
		//urlに指定あり？
		if (mChallengeHelpUrl.Length <= 0)
		{
			// An empty URL opens nothing.
			return;
		}
		//webviewで開く
		WebViewPopup popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>();
		popup.SetUrl(mChallengeHelpUrl);
	}

	/// <summary>
	/// プレゼントブタンをタップ
	/// </summary>
	public void OnOpenGiftButton()
	{
		//一先ずこのポップアップを消しておかないと閉じるボタンのイベントが誤爆する
		CommonPopupManager.ClosePopup();
		
		//次はキャンペーンのプレゼントタブを開く
		SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TAB, CampaignPanel.GIFT_TAB);
		
		//キャンペーンメニューボタンタップ
		CampaignPanel.missionFlag = true;
		// Looks up the campaign panel by its absolute scene path, so that object must exist in the
		// current scene.
		GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").GetComponent<CampaignPanel>().OntapCampaignButton();
	}

	/// <summary>
	/// ルーレットを表示
	/// </summary>
	public void OnRewardButton()
	{
		// The close callback refreshes the remaining-roulette label once the roulette popup is
		// closed.
		GameObject popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/RoulettePopup"), (Action) (() => {
			ShowRouletteRemaining();
		}));
		
		//ルーレットの状態を更新
		RoulettePopup popup = popupObj.GetComponent<RoulettePopup>();
		// The roulette state is set after the popup is created, before the player can interact
		// with it.
		popup.SetRoulettePopup();
	}

	/// <summary>
	/// ストーリーページへ飛ぶ
	/// </summary>
	public void ShowPopupStoryDetail(int gstoryId)
	{
		// Records this popup as the route into story detail for event logging.
		EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_CHALLENGE_POPUP);
		
		Debug.Log("CLICK.STORY:" + gstoryId);
		// When the story popup closes, this popup closes too and a new ChallengePopup opens, which
		// runs Awake again and refetches every list it shows.
		GameObject popup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup") , (Action) (()=> 
        {
			this.OnCloseButton();
			CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup") , null);
		}));

		StoryDetailPopup storyDetailPopup = popup.GetComponent<StoryDetailPopup>();
		// The story id from the row's transition info is passed in after the popup exists.
		storyDetailPopup.ShowStoryDetailPopup(gstoryId);


	}

	/// <summary>
	/// ショップページへ飛ぶ
	/// </summary>
	public void ShowPopupShop()
	{
		// Same return pattern as the story popup: closing the shop closes this popup and opens a
		// new one.
		CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup") , (Action) (()=> 
        {
			this.OnCloseButton();
			CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup") , null);
		}));
	}

	/// <summary>
	/// プッシュページへ飛ぶ
	/// </summary>
	public void ShowPopupNotification()
	{
		// Same return pattern; the notification settings are shown after the popup is created.
		GameObject popup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/NotificationSettingPopup") , (Action) (()=> 
		{
			this.OnCloseButton();
			CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup") , null);
		}));

		NotificationSettingPopup notificationPopup = popup.GetComponent<NotificationSettingPopup>();
		notificationPopup.ShowNotificationSettingPopup();
	}

	/// <summary>
	/// タップチャレンジ表示
	/// </summary>
	public void ShowTapChallenge(string message, int challengeId)
	{
		// Only a Yes button is set; confirming closes the message, marks the tap challenge done
		// and starts the clear flow.
		MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, (Action)(() =>
        {
            isTapChallengeClear = true;
            CommonPopupManager.ClosePopup();
            StartCoroutine(ShowTapChallengeClear(challengeId));
          }
        ));

		// The row's explanation text is the message body.
		CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, true, false, "[0e1438]");
	}

	/// <summary>
	/// タップチャレンジ表示
	/// </summary>
	private IEnumerator ShowTapChallengeClear(int challengeId)
	{
		// Sends the challenge id to the check API first, so the tap challenge is reported before
		// the thanks popup appears.
		yield return StartCoroutine(CheckChallenge(challengeId));
		
		CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/ChallengeThanksPopup"), (Action)(()=>
			{
				this.OnCloseButton();
				CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup") , null);
            }));

        // Refreshes the campaign badge through the first CampaignPanel found in the scene.
        UnityEngine.Object.FindObjectOfType<CampaignPanel>().CheckCampaignBatch();
	}

	/// <summary>
	/// タイトルページ/キャラページへの画面遷移
	/// </summary>
	public void ShowTitleScene(int action_data, int charaId)
	{
		MessagePopup.Format format = new MessagePopup.Format();
		// Yes stores the title id and, when charaId is nonzero, also selects tab 2 and the
		// character before loading the title scene; No only closes the message.
		format.SetButton(Message.Yes, (Action) (() => {
			CommonPopupManager.ClosePopup();
			SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, action_data);
			if (charaId != 0)
			{
				SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
				SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, charaId);
			}
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
		}),
		Message.No,
		(Action) (() => {
			CommonPopupManager.ClosePopup();
		}));
		string message = "";
		// A nonzero charaId takes precedence over the title. If the master lookup finds nothing,
		// the message stays an empty string. The bracketed prefix is NGUI color markup for the
		// name.
		if (charaId != 0)
		{
			MCharaDto mCharaDto = MasterDao.MCharaDao.GetDto(charaId);
			if (mCharaDto != null)
			{
				message = "[ce5396]" + mCharaDto.Name + Message.ShowCharaSceneMessage;
			}
		}
		else
		{
			if (MasterDao.MTitleDao.GetDto(action_data) != null)
			{
				message = "[ce5396]" + MasterDao.MTitleDao.GetDto(action_data).Name + Message.ShowTitleSceneMessage;
			}
		}

		CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
	}

	/// <summary>
	/// 今日のダブルクエストを開く
	/// </summary>
	public void ShowPopupDailyFree(DailyFreeListDto bannerDto)
	{
		//エフェクトを流すフラグを立てる
		SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, HomeDao.IsFirstFrag[bannerDto.DailyFreeId]);

		// No close callback is passed, so closing the daily free popup does not reopen this popup.
		GameObject popup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup") , null);
		//こちらのポップアップだけ情報をあらかじめ注入しないとデータ取得がうまく行かないので、関数作って値を渡す
		popup.GetComponent<DailyFreePopup>().ShowDailyFreePopup(bannerDto.DailyFreeId);
	}

	/// <summary>
	/// ユーザ引き継ぎページへ飛ぶ
	/// </summary>
	public void ShowPopupTransfer()
	{
		// Same return pattern: closing the transfer popup closes this popup and opens a new
		// ChallengePopup.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TransferPopup") , (Action)(() => 
	    {
			OnCloseButton();
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup") , null);
		}));
	}
}
