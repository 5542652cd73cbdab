/*
 * Runs the my-room screen: it shows the partner character, his random comments, the level meter,
 * the countdown timer, the banners and the BGM, or an entrance panel when the room is not active.
 * Awake looks up the UI nodes and wires their taps, and Start runs StartTask, which waits for the
 * room API call and then builds the screen from MyRoomDao in a fixed order. A tap on the character
 * shows a comment, swaps his face and either plays a voice clip or runs a heart effect followed by
 * SetAppealTask. SetAppealTask posts the appeal, moves the meter and may start the countdown.
 * Update steps the countdown and the meter each frame. The fields isErase, isCountDownFlag,
 * isCommentScoreUpFlag and the static isLoad gate which of these paths may run at a given moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SolteDor;

public class MyRoomSceneController : MonoBehaviour
{
	
	// 定数定義
	private const int FLAG_ON                    = 1;
	private const int FLAG_OFF                   = 0;
	private const int DEFALT_FACE_TYPE           = 1;
	/// <summary>
	/// Name of the child of the entrance panel whose collider and sprite SetEntrance switches on
	/// MyRoomDao.FreeGachaFlag.
	/// </summary>
	private const string GACHA_BUTTON_OBJECT_NAME = "FirstFreeGachaButton";

	/// <summary>
	/// Sentinel for "no countdown": a MyRoomDao.LimitTime equal to this means no timer is running.
	/// It is also parsed as the zero point that the countdown advances from.
	/// </summary>
	private string defaltTime 					= "00:00:00";
	/// <summary>
	/// Pop target for the touch label while touches remain below UntilBreakMax.
	/// </summary>
	private readonly Vector3 LABEL_TWEEN_SCALE_SMALL = new Vector3(1.1f, 1.1f, 1.0f);
	/// <summary>
	/// Pop target for the time label, and for the touch label once touches have refilled to
	/// UntilBreakMax.
	/// </summary>
	private readonly Vector3 LABEL_TWEEN_SCALE_LARGE = new Vector3(1.5f, 1.5f, 1.0f);
	/// <summary>
	/// Placeholder tokens in server comments, replaced with the user's first and last name before a
	/// comment is shown.
	/// </summary>
	private string userFirstName = "[USER_FIRST_NAME]";
	private string userLastName = "[USER_LAST_NAME]";
	/// <summary>
	/// Minimum fade delay, in seconds, for a comment bubble; CommentDisplayTime raises any shorter
	/// value to this.
	/// </summary>
	private float commentTime = 3.3f;
	private float commentTimeEn = 6.0f;

	// 変数
	[SerializeField]
	private GameObject _effectController;
	private Transform scrollPanel;
	private Transform entrancePanel;
	private Transform infoObject;
	private Transform limitTimeObject;
	private Transform touchTutorialPanel;
	private Transform tutoriaTouchMessage;
	private Transform storyTutorialPanel;
	private Transform eventTutorialPanel;
	private GameObject charaIconObject;
	private GameObject randomCommentObject;
	private GameObject voiceIcon;

	/// <summary>
	/// titleId, charaId and the two master DTOs are cached by SetInfo; later handlers and push ids
	/// use charaId.
	/// </summary>
	private int titleId;
	private int charaId;
	private MTitleDto mTitleDto;
	private MCharaDto mCharaDto;

	/// <summary>
	/// Guard against overlapping comments. OnTapChara sets it, and CommentFinish clears it when the
	/// fade ends. It is cleared at once instead when a countdown is running or the level is max.
	/// </summary>
	private bool isErase;
	private UILabel limitTimeLabel;
	private UILabel kareTouchLabel;
	/// <summary>
	/// Parsed LimitTime; only its time of day matters, because breakEndTime is parsed from
	/// "00:00:00" on the same date.
	/// </summary>
	private DateTime breakTime;
	/// <summary>
	/// Starts at midnight of that date and grows by each frame's deltaTime. For example, LimitTime
	/// "01:30:00" gives 90 minutes left at the start.
	/// </summary>
	private DateTime breakEndTime;
	/// <summary>
	/// Remaining time, breakTime minus breakEndTime; it drives the label until it goes negative.
	/// </summary>
	private TimeSpan diffTime;
	/// <summary>
	/// True while the timer runs. When it is true, Update calls CountDown each frame, and taps skip
	/// the appeal request.
	/// </summary>
	private bool isCountDownFlag;
	private UILabel meterLabel;
	private UIProgressBar meterProgressBar;
	/// <summary>
	/// Target meter value; Update moves the bar toward it.
	/// </summary>
	private float meterRating;
	/// <summary>
	/// Set by MeterUp to start the meter animation in Update; cleared once the bar reaches
	/// meterRating.
	/// </summary>
	private bool isCommentScoreUpFlag;

	private GameObject announceContainer;
	/// <summary>
	/// Index of the last comment shown, used to re-roll an immediate repeat.
	/// </summary>
	private int lastRandomComment;
	/// <summary>
	/// Start sets this to true so the first tap never compares against the default index 0.
	/// </summary>
	private bool isFirstRandomCommentFlag;

	private bool isMyRoomTutorial;
	private bool isMyRoomTrialCheck;
	private bool isMyRoomTouchTutorial;
	private bool isMyRoomStoryTutorial;
	/// <summary>
	/// Stays false until the first face texture arrives; OnTapChara shows no comment before that.
	/// </summary>
	private bool isFirstCharaSet;

	/// <summary>
	/// Static, so it is shared by every instance. It is true from the start of a voice load until
	/// shortly after playback starts, and it blocks all taps on the character.
	/// </summary>
	private static bool isLoad;
	private GameObject rewardIcon;

	/// <summary>
	/// Mirrors whether the reward icon is shown, as decided in SwitchLimitTimeLabel.
	/// </summary>
	private bool rewardFlag;

	/// <summary>
	/// Set by a failed BGM download; DownloadBgm then skips playback.
	/// </summary>
	private bool isDlError;
	private SolteDor.VCSoundUtility.BGMOption option;

	/// <summary>
	/// The comment bubble's AudioSource, assigned in PlaySetVoice and polled by Checking.
	/// </summary>
	public static AudioSource audioSource;

	void Awake ()
	{
		// The first call uses an empty title and no footer selection; StartTask calls it again
		// with the room name once the data is loaded.
		CommonSceneManager.AwakeScene( "", SelectedFooterButtonType.NONE, true );
		// 画面遷移ログ送信
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "MyRoomScene", "", "", ""));

		//タップ対象
		scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;

		//初期遷移パネル
		entrancePanel = GameObject.Find("UIRoot/MainCamera/EntrancePanel").transform;

		//情報パネル
		infoObject = scrollPanel.Find("Info");


		// Both character-select buttons share one caption; SetEntrance decides which of them
		// becomes visible.
		entrancePanel.Find("SelectCharaButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSelectCharaButton;
		entrancePanel.Find("SelectCharaRightButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSelectCharaButton;
		entrancePanel.Find("ViewItemButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopViewItemButton;
		entrancePanel.Find("SubscriptionButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSubscriptionButton;
		scrollPanel.transform.Find("Info/Level/Label").gameObject.GetComponent<UILabel>().text = Message.MyRoomTopLevelLabel;

		//理想の夫婦時間用ラベル
		limitTimeObject = infoObject.Find("LimitTime");

		//キャラクター画
		charaIconObject = scrollPanel.Find("CharaTexture").gameObject;

		//ランダムな一言
		randomCommentObject = scrollPanel.Find("RandomComment").gameObject;
		
		//アナウンスコンテナ
		announceContainer = scrollPanel.Find("Announce").gameObject;
		
		//話しかける音声用アイコン
		voiceIcon = randomCommentObject.transform.Find("VoiceIcon").gameObject;

		// These labels live under LimitTime; SwitchLimitTimeLabel shows either the Time child or
		// the Touch child, never both.
		limitTimeLabel = limitTimeObject.Find("Time/TimeLabel").GetComponent<UILabel>();
		kareTouchLabel = limitTimeObject.Find("Touch/Label").GetComponent<UILabel>();

		//進捗率
		meterLabel = infoObject.Find("Score/Label").GetComponent<UILabel>();
		// The bar's value is set directly in SetInfo and MeterUp and animated in Update.
		meterProgressBar = infoObject.Find("Score/Meter").GetComponent<UIProgressBar>();
		rewardIcon = infoObject.Find("RewardIcon").gameObject;


		//キャラ画像タップ
		EventDelegate onClickDelegate = new EventDelegate(this, "OnTapChara");
		// EventDelegate binds by method name, so renaming OnTapChara silently breaks the tap; the
		// same holds for the other name-bound handlers.
		charaIconObject.GetComponent<UIEventTrigger>().onClick.Add(onClickDelegate);

		// 理想の夫婦タップ
		EventDelegate onCoffeeDelegate = new EventDelegate(this, "OnTapCoffee");
		// A tap on the timer or touch area opens the coffee popup, whichever of the two is
		// showing.
		limitTimeObject.GetComponent<UIEventTrigger>().onClick.Add(onCoffeeDelegate);

		//コメント表示終了
		EventDelegate.Set(randomCommentObject.GetComponent<TweenAlpha>().onFinished, CommentFinish);
	}

	private void Start()
	{
		// StartTask runs as a coroutine across several frames, so the screen fills in only after
		// its requests finish.
		StartCoroutine(StartTask());
		// The next tap's random pick is then not checked against the default lastRandomComment.
		isFirstRandomCommentFlag = true;
	}

	private IEnumerator StartTask()
	{
		//最初の初期化通信
		yield return StartCoroutine(CommonWebRequest.Api(
			"/api/myroom_top_api.php"
		));

		//多言語化DBに紐づく言語ならよみにゆく
		if (!LanguageManager.isDefault())
		{
			// Translations for this character's chat lines at the current level. They are loaded
			// before any tap so that OnTapChara can look up each comment id.
			var param = new Dictionary<string, object> ();
			param.Add("language_code", (int)LanguageManager.currentLanguage);
			param.Add("translation_type", (int)MTranslateDao.TYPES.CHAT);
			param.Add("id", MyRoomDao.CharaId);
			param.Add("level", MyRoomDao.Level);
			yield return StartCoroutine(MTranslateDao.Using(param));
		}
		
		// Non-active rooms (guest, trial ended and so on) hide the main scroll panel and show only
		// the entrance buttons.
		if(MyRoomDao.MyRoomStatus != (int)MasterDao.MyroomStatus.Active)
		{
			scrollPanel.gameObject.SetActive(false);
			SetEntrance(MyRoomDao.MyRoomStatus);
		}
		else
		{
			// Active rooms may jump straight to the welcome story; StartTask waits for that
			// coroutine before continuing.
			entrancePanel.gameObject.SetActive(false);
			yield return StartCoroutine(OnStartWelcomeStory());
		}
		
		//マスター読みに行ってDomainNameが変わって削除することがあるので先にここにいれる
		var mtTitleDto = MasterDao.MTitleDao.GetDto(MyRoomDao.TitleId);

		//キャラストリーリソースキャッシュ
		if(mtTitleDto != null && MyRoomDao.CharaId != 0)
		{
			// Runs only when the title exists in the master data and a character is set.
			FileUtility.CheckMyroomDirectory(
				MasterDao.MCacheStoryResourceKeepDays,
				mtTitleDto.DomainName,
				MyRoomDao.CharaId
			);
		}
		//ポップアップシーケンス
		CheckPopup();
		
		//タッチ実演チュートリアル表示
		ShowTouchTutorial();
		//マイルームチュートリアルメッセージ２用メッセージ表示
		ShowTutorialIntroPanel();

		// SetInfo must run before SetStatusMessagePopup, because OpenAddStoryPopup reads
		// mCharaDto.Name, which SetInfo fills. It reads isMyRoomTutorial as set by
		// ShowTutorialIntroPanel just above.
		SetInfo();
		// SetBanner checks the entrance panel's active state, so it must follow the status branch
		// above.
		SetBanner();
		// This can open the status, level-up or story popups, or skip them all during the
		// tutorial.
		SetStatusMessagePopup();

		//level更新通知あればポップアップ
		if(MyRoomDao.NoticeFlag == (int)MasterDao.YesNo.Yes)
		{
			// Level-up notice from the server; closing the popup puts NEW icons on the history and
			// closet buttons.
			CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
				delegate
				{
					SetIconAfterLevel();
				}
			);
		}

		// フッター下部タブバッチ描画
		SetFooterBadge();

		// 強制メッセージ来たら表示
		SetCompelMessage();

		// トライアル終了(トライアル期間外)のバッジ表示
		HideTrialBadge();

		// Updates the trial notice banner from the entrance popup data.
		SetNoticeInfo();
		
		// The second AwakeScene call sets the real title and the my-room footer tab, and
		// StartScene then runs.
		CommonSceneManager.AwakeScene( MyRoomDao.RoomName, SelectedFooterButtonType.MYROOM, false );
		StartCoroutine (CommonSceneManager.StartScene());
	}
	
	/// <summary>
	/// ポップアップのシーケンスを判定する。
	/// </summary>
	private void CheckPopup()
	{
		// Both flags are kept in fields; later steps (SetInfo, SetStatusMessagePopup) reuse
		// isMyRoomTutorial without reading it again.
		isMyRoomTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomFirstTime);
		isMyRoomTrialCheck = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomTrialCheck);
		// 初回チュートリアルの場合
		if(isMyRoomTutorial && MyRoomDao.MyRoomStatus == (int)MasterDao.MyroomStatus.Active)
		{
			// トライアル確認シーケンス
			if(isMyRoomTrialCheck)
			{
				// Started without waiting, so the popups below open in the same frame.
				StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomTrialCheck, true));

				// トライアル期間終了前１週間通知ポップアップ表示
				if(!UserDao.IsSubscriptionMember() && MyRoomDao.EntrancePopupStatus == (int)MasterDao.MyroomPopupFlag.JustBeforeWeek)
				{
					// Non-member in the last trial week: show the status popup, whose close
					// callback opens the level-up popup itself.
					OnStatusMessagePopup();
				}
				// 初回レベルアップ（チュートリアル版）レベル2表示
				// サブスク会員もしくは、サブスク会員でなく バッジ未表示のとき
				if(UserDao.IsSubscriptionMember() || (!UserDao.IsSubscriptionMember() && MyRoomDao.EntrancePopupStatus != (int)MasterDao.MyroomPopupFlag.JustBeforeWeek))
				{
					// This condition reduces to "member, or not in the last week", the exact
					// complement of the one above, so exactly one of the two popup paths runs.
					OpenFirstLevelUpPopup();
				}
			}
			// bgm設定
			if(!string.IsNullOrEmpty(MyRoomDao.Bgm) && MyRoomDao.MyRoomStatus == (int)MasterDao.MyroomStatus.Active)
			{
				// During the first-time tutorial the BGM starts here, because SetInfo stops it
				// when isMyRoomTutorial is set.
				PlaySetBgm(MyRoomDao.Bgm);
			}
		}
		else
		{
			// 2週目以降のチュートリアル中
			if(!UserDao.IsSubscriptionMember() && MyRoomDao.EntrancePopupStatus == (int)MasterDao.MyroomPopupFlag.JustBeforeWeek)
			{
				// The key is per trial id; for trial 5 it is "MYROOM_ENTRANCE_POPUP_FLAG_5". The
				// popup shows when no value is stored or the stored value differs from the current
				// status.
				if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_ENTRANCE_POPUP_FLAG_" + MyRoomDao.MyRoomTrialId) ||
				   VCPermanentData.GetData("MYROOM_ENTRANCE_POPUP_FLAG_" + MyRoomDao.MyRoomTrialId) != MyRoomDao.EntrancePopupStatus.ToString()) {

					// トライアル期間終了前１週間通知ポップアップ表示
					OnStatusMessagePopup();
				}
			}
		}
	}
	/// <summary>
	/// タッチ実演チュートリアル表示
	/// </summary>
	private void ShowTouchTutorial()
	{
		isMyRoomTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomFirstTime);
		isMyRoomTouchTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomTouchTutorial);
		// All three must hold: first-time tutorial, touch demo still pending, and at least one
		// touch left before the break.
		if(isMyRoomTutorial && isMyRoomTouchTutorial && MyRoomDao.UntilBreak != 0)
		{
			touchTutorialPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/TouchTutorialPanel").transform;
			tutoriaTouchMessage = touchTutorialPanel.transform.Find("MessageLabel").transform;
			touchTutorialPanel.gameObject.SetActive(true);
			tutoriaTouchMessage.gameObject.SetActive(true);
			// The message shows the number of touches left, for example 3.
			touchTutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomTutorialMessageTouch, MyRoomDao.UntilBreak);
			EventDelegate onClick = new EventDelegate(this, "OnTutorialTouchCommentClose");
			touchTutorialPanel.transform.Find("Background").GetComponent<UIEventTrigger>().onClick.Add(onClick);
		}
	}

	/// <summary>
	/// タッチ実演チュートリアルコメントを閉じる
	/// </summary>
	public void OnTutorialTouchCommentClose()
	{
		// Closing the hint hides only the message and then acts as a real tap on the character.
		tutoriaTouchMessage.gameObject.SetActive(false);
		// OnTapChara still returns early if a voice is loading or no face texture has arrived yet.
		OnTapChara();
	}
	
	/// <summary>
	/// ストーリー説明チュートリアル画面を表示する。
	/// </summary>
	public void ShowStoryTutorial()
	{
		// Shown only while both the first-time tutorial and the story tutorial are pending; it
		// also marks the touch demo as done.
		isMyRoomTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomFirstTime);
		isMyRoomStoryTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomStoryTutorial);
		if(isMyRoomTutorial && isMyRoomStoryTutorial)
		{
			// タッチ実演フラグを解除する
			StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomTouchTutorial, true));

			// タッチ実演を閉じる
			touchTutorialPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/TouchTutorialPanel").transform;
			// The touch panel is looked up again because touchTutorialPanel may still be null when
			// ShowTouchTutorial skipped it.
			touchTutorialPanel.gameObject.SetActive(false);

			// ストーリー説明チュートリアル表示
			storyTutorialPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/StoryTutorialPanel").transform;
			// The close handler below opens the memory popup after dismissing this panel.
			storyTutorialPanel.gameObject.SetActive(true);
			storyTutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.MyRoomTutorialMessageStory;
			storyTutorialPanel.transform.Find("MessageLabel/LabelSmall").GetComponent<UILabel>().text = Message.MyRoomTutorialMessageStorySmall;
			// The handler is added to the Background trigger, so a tap anywhere on the dimmed area
			// closes the panel.
			EventDelegate onClick = new EventDelegate(this, "OnTutorialStoryCommentClose");
			storyTutorialPanel.transform.Find("Background").GetComponent<UIEventTrigger>().onClick.Add(onClick);
		}
	}

	/// <summary>
	/// ストーリー説明チュートリアルを閉じる
	/// </summary>
	public void OnTutorialStoryCommentClose()
	{
		// ストーリー説明フラグを解除する
		StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomStoryTutorial, true));

		// After the story flag update starts, the memory popup opens right away.
		storyTutorialPanel.gameObject.SetActive(false);
		// This also hides the NEW and play icons on the history button.
		OnTapHistoryButton();
	}
	
	/// <summary>
	/// マイルーム初回チュートリアル説明画面を表示する
	/// </summary>
	public void ShowTutorialIntroPanel()
	{
		isMyRoomTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomFirstTime);
		isMyRoomTouchTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomTouchTutorial);
		// Runs once the touch demo is no longer pending but the first-time tutorial is, and only
		// in an active room.
		if(isMyRoomTutorial && !isMyRoomTouchTutorial && MyRoomDao.MyRoomStatus == (int)MasterDao.MyroomStatus.Active) 
		{
			// ポップアップ表示
			GameObject popup = CommonPopupManager.ShowPopup(Resources.Load <GameObject> ("Prefabs/Panel/Tutorial/TutorialIntroPanel"), delegate {
				// Runs when the intro popup closes.
				bool bgmCheckFlag = false;

				// The session flag is read twice: first as the condition, then stored, and then
				// deleted so it applies once.
				if(SessionData.Get<bool>(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, false))
				{
					// When the flag is set, the server is told setting 0 for the BGM type of this
					// character.
					bgmCheckFlag = SessionData.Get<bool>(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, false);
					SessionData.Delete(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG);

					// BGMチェックフラグ連携
					Dictionary <string, object> param = new Dictionary<string, object> ();
					param.Add("chara_id", MyRoomDao.CharaId);
					param.Add("setting_type", (int)MasterDao.MyRoomSetting.Bgm);
					param.Add("setting_id", 0);
					StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php", param));
				}
				// BGM
				if(!string.IsNullOrEmpty(MyRoomDao.Bgm) && !bgmCheckFlag && MyRoomDao.MyRoomStatus == (int)MasterDao.MyroomStatus.Active)
				{
					// The BGM plays only if one is set and the user did not tick the check in the
					// intro.
					PlaySetBgm(MyRoomDao.Bgm);
				}else if (bgmCheckFlag && MyRoomDao.MyRoomStatus == (int)MasterDao.MyroomStatus.Active)
				{
					// With the check ticked, any BGM stops with a 0.2 second fade.
					SolteDor.VCSoundUtility.Stop(SolteDor.VCSoundUtility.SoundType.BGM, 0.2f);
				}
			});

			// 初回説明画面2の表示
			popup.GetComponent<TutorialIntroPanel>().ShowPopup((int)MasterDao.MyRoomSceneMessage.EventGacha);
			
			// 今必見のコメント表示
			eventTutorialPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/EventTutorialPanel").transform;
			// This hint stays until its background is tapped, and the tap destroys it.
			eventTutorialPanel.gameObject.SetActive(true);
			eventTutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.MyRoomTutorialMessageEvent;
			EventDelegate onClick = new EventDelegate(this, "OnTutorialEventCommentClose");
			eventTutorialPanel.transform.Find("Background").GetComponent<UIEventTrigger>().onClick.Add(onClick);

			// マイルーム初回チュートリアルフラグを解除する
			StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomFirstTime, true));
		}
	}

	/// <summary>
	/// 今必見コメントを閉じる
	/// </summary>
	public void OnTutorialEventCommentClose()
	{
		// The panel is destroyed, not hidden, so a second tap on the background cannot reach it.
		Destroy(eventTutorialPanel.gameObject);
	}

	/// <summary>
	/// お部屋の情報を設定
	/// </summary>
	private void SetInfo()
	{
		// A missing title or character leaves the whole info area (labels, countdown, images, BGM)
		// untouched.
		titleId = MyRoomDao.TitleId;
		charaId = MyRoomDao.CharaId;
		mTitleDto = MasterDao.MTitleDao.GetDto(titleId);
		mCharaDto = MasterDao.MCharaDao.GetDto(charaId);

		// Early return: nothing below runs, and mCharaDto stays null for later readers.
		if(mTitleDto == null)
		{
			return;
		}
		if(mCharaDto == null)
		{
			return;
		}

		//名前
		infoObject.Find("Name/Label").GetComponent<UILabel>().text = mCharaDto.Name;
		
		//レベル
		infoObject.Find("Level/LevelLabel").GetComponent<UILabel>().text = MyRoomDao.Level.ToString();
		//レベル進捗率下部ラベル
		if(MyRoomDao.Level != MyRoomDao.LevelMax)
		{
			//MAXレベルじゃないとき
			meterLabel.text = MyRoomDao.ScoreNow + "/" + MyRoomDao.ScoreMax;
		}
		else
		{
			//MAXレベル
			meterLabel.text = Message.MyRoomMaxLevelLabel;
		}

		//進捗率
		meterRating = (float)MyRoomDao.ScoreNow / (float)MyRoomDao.ScoreMax;
		// Float division: ScoreNow 30 of ScoreMax 120 gives 0.25; a ScoreMax of 0 yields infinity
		// or NaN instead of throwing.
		meterProgressBar.value = meterRating;
		
		//理想の夫婦時間　保存されている場合
		if(MyRoomDao.LimitTime != defaltTime)
		{
			//カウントダウンフラグ
			isCountDownFlag = true;
		}
		// 表示部分 true/false： エフェクト有/無
		SwitchLimitTimeLabel(false);

		//タイトル名
		StartCoroutine(
		CommonWebRequest.Texture(
			mTitleDto.ImgUrl,
			delegate(Texture2D texture)
			{
				// The title image arrives asynchronously; the callback sets it whenever the
				// download completes.
				infoObject.Find("Name/Texture").GetComponent<UITexture>().mainTexture = texture;
			})
		);

		//キャラ画
		ChangeCharaImg((int)MasterDao.MCharaImageListFaceType.Normal);
		
		//背景画像
		string bgFileUrl = MyRoomDao.BgFileName;
		// The background is set to alpha 0 and its TweenAlpha is enabled, so it fades in after
		// loading.
		StartCoroutine(
			CommonWebRequest.Texture(
				bgFileUrl,
				delegate(Texture2D texture) {
					UITexture bgTextureObj = scrollPanel.Find("Background").GetComponent<UITexture>();
					bgTextureObj.mainTexture = texture;
					// The alpha is zeroed before the tween is enabled, so the first frame does not
					// flash the full image.
					bgTextureObj.alpha = 0f;
					scrollPanel.Find("Background").GetComponent<TweenAlpha>().enabled = true;
				}
			)
		);

		//履歴ボタンのリンク作成
		CreateScoreHistoryButton(infoObject.Find("Score/History").gameObject);
		
		//BGM
		if(!string.IsNullOrEmpty(MyRoomDao.Bgm) && !isMyRoomTutorial)
		{
			// The BGM is played here only outside the first-time tutorial; the tutorial paths
			// start it themselves.
			PlaySetBgm(MyRoomDao.Bgm);
		}
		else
		{
			// No BGM, or tutorial active: any playing BGM fades out over 0.2 seconds.
			SolteDor.VCSoundUtility.Stop(SolteDor.VCSoundUtility.SoundType.BGM, 0.2f);
		}
	}

	//理想の夫婦ボタン
	public void SwitchLimitTimeLabel(bool isEffectFlag = false)
	{
		// Chooses between the countdown view and the touches-left view. With an effect, the shown
		// label pops; without one, it just switches.
		if(isCountDownFlag)
		{
			// 理想の夫婦時間中：LimitTime　カウントダウン
			limitTimeLabel.text = MyRoomDao.LimitTime;
			// Both times are parsed with the invariant culture from "HH:mm:ss" strings, so both
			// get the same current date. Each call restarts the countdown from the full LimitTime.
			breakTime = DateTime.Parse(MyRoomDao.LimitTime, System.Globalization.CultureInfo.InvariantCulture);
			// Resets the running clock to midnight; CountDown then adds the frame times to it.
			breakEndTime = DateTime.Parse(defaltTime, System.Globalization.CultureInfo.InvariantCulture);

			limitTimeObject.Find("Time").gameObject.SetActive(true);
			limitTimeObject.Find("Touch").gameObject.SetActive(false);
			if (isEffectFlag)
			{
				// Only the time label uses the large pop, and ResetToBeginning replays the tween
				// from its start.
				limitTimeObject.Find("Time").GetComponent<TweenScale>().to = this.LABEL_TWEEN_SCALE_LARGE;
				limitTimeObject.Find("Time").GetComponent<TweenScale>().enabled = true;
				limitTimeObject.Find("Time").GetComponent<TweenScale>().ResetToBeginning();
			}
		}
		else
		{
			// 理想の夫婦時間後：残りタッチ回数
			if(MyRoomDao.Level != MyRoomDao.LevelMax)
			{
				//MAXレベルじゃないとき
				kareTouchLabel.text = string.Format(Message.MyRoomKareTouchLabel, MyRoomDao.UntilBreak);
			}
			else
			{
				//MAXレベルの場合、タッチ回数非表示
				kareTouchLabel.text = string.Format(Message.MyRoomKareTouchLabel, "-");
			}
			
			// Outside a countdown the touch counter is shown; at max level it reads "-".
			limitTimeObject.Find("Time").gameObject.SetActive(false);
			limitTimeObject.Find("Touch").gameObject.SetActive(true);

			if (isEffectFlag)
			{
				// Example: 2 of 5 touches left gives the small pop; 5 of 5 (a fresh refill) gives
				// the large one.
				if (MyRoomDao.UntilBreak < MyRoomDao.UntilBreakMax)
				{
					limitTimeObject.Find("Touch").GetComponent<TweenScale>().to = this.LABEL_TWEEN_SCALE_SMALL;
				}
				else
				{
					limitTimeObject.Find("Touch").GetComponent<TweenScale>().to = this.LABEL_TWEEN_SCALE_LARGE;
				}
				limitTimeObject.Find("Touch").GetComponent<TweenScale>().enabled = true;
				limitTimeObject.Find("Touch").GetComponent<TweenScale>().ResetToBeginning();
				// Re-checks the touch demo, since the new touch count may now allow it.
				ShowTouchTutorial();
			}
			// The push id is per character: ENDOFBREAK plus charaId, so character 12 uses
			// ENDOFBREAK + 12.
			LocalPushHelper.CancelLocalPush((int)LocalPushManager.LocalPushID.ENDOFBREAK + charaId); //理夫カウント中のプッシュキャンセル
		}
		
		//理想の夫婦プレゼント獲得可能ならボタン表示
		if(MasterDao.FunctionDao.isEnableReward() && MasterDao.FunctionDao.isEnableRewardCandy() && MyRoomDao.RewardRemainingCount > 0 && MyRoomDao.LimitTime != defaltTime)
		{
			// The reward icon needs both reward feature switches, at least one reward left, and a
			// running timer value.
			rewardIcon.SetActive(true);
			rewardFlag = true;
		}
		else
		{
			rewardIcon.SetActive(false);
			rewardFlag = false;
		}
	}

	/// <summary>
	/// バナー情報を設定
	/// </summary>
	private void SetBanner()
	{
		// Banners appear only on the active room view; the entrance panel stays active for the
		// other statuses.
		if(!entrancePanel.gameObject.activeSelf)
		{
			IList<BannerListDto> bannerList = MyRoomDao.BannerList;
			
			//アナウンスコンテナ
			GameObject prefab = Resources.Load("Prefabs/Scene/MyRoom/MyRoomAnnounce") as GameObject;
			// The prefab is instantiated under the announce container and handed the banner list
			// from MyRoomDao.
			GameObject obj01 = NGUITools.AddChild(announceContainer, prefab);
			obj01.name = "Banner";
			obj01.GetComponent<MyRoomAnnounceContainer>().setBanner(bannerList);
		}
	}
	
	/// <summary>
	/// キャラクターアイコンをタップしたとき
	/// </summary>
	private void OnTapChara()
	{
		// Taps are ignored while a voice clip is loading or about to start.
		if (isLoad)
		{
			return;
		}

		//タップ時アニメ
		charaIconObject.GetComponent<TweenScale>().enabled = true;
		charaIconObject.GetComponent<TweenScale>().ResetToBeginning();
		
		// A new comment starts only when none is showing and the first face image has arrived.
		if(!isErase && isFirstCharaSet)
		{
			//起動中の為短時間連続起動できない様にスイッチ
			isErase = true;

			//通常コメント
			IList<CommentListDto> commentList = MyRoomDao.CommentList;
			// Range(0, count) excludes its upper bound, so the roll is an index from 0 to count-1.
			int commentCount = commentList.Count;
			int nextListPoint = 0;
			if(commentCount > 0)
			{
				// ランダム処理 start
				int randomComment = UnityEngine.Random.Range(0,commentCount);
				// 直前と同じ番号の時のみ処理をやり直す
				if(!isFirstRandomCommentFlag && commentCount >= 2 && lastRandomComment == randomComment)
				{
					// There is only one re-roll. With two comments, a repeat still has a 1 in 4
					// chance (1/2 on the first roll times 1/2 on the re-roll).
					randomComment = UnityEngine.Random.Range(0,commentCount);
				}

				// After the first tap, later taps check for repeats.
				lastRandomComment = randomComment;
				isFirstRandomCommentFlag = false;
				
				//ワードを格納
				string returnComment = "";
				// In the default language the server text is used as is; otherwise the translation
				// is used and the server text is the fallback.
				if(LanguageManager.isDefault())
				{
					returnComment = commentList[randomComment].Comment;
				}
				else
				{
					// RandomCommentを多言語化
					var translateDto = MTranslateDao.GetDtoByCommentId(commentList[randomComment].CommentId);
					// No translation for this comment id: keep the original text.
					if(translateDto == null)
					{
						returnComment = commentList[randomComment].Comment;
					}
					else
					{
						returnComment = translateDto.Word;
					}
				}

				// ユーザー名表記変更
				if (returnComment.Contains(userFirstName))
				{
					// Both name tokens are replaced; a comment without them is left unchanged.
					returnComment = returnComment.Replace(userFirstName, UserDao.FirstName);
				}
				if (returnComment.Contains(userLastName))
				{
					returnComment = returnComment.Replace(userLastName, UserDao.LastName);
				}

				//代入
				randomCommentObject.GetComponent<UILabel>().text = returnComment;

				//表情変更
				this.ChangeCharaImg(commentList[randomComment].FaceType);
				nextListPoint = randomComment;
			}
			else
			{
				//空っぽのメッセージ
				randomCommentObject.GetComponent<UILabel>().text = "…";
			}

			// コメント表示時間をリセット
			this.CommentDisplayTime();
			// CommentDisplayTime has already reset the fade delay, so the bubble stays for at
			// least commentTime seconds.
			randomCommentObject.SetActive(true);
			randomCommentObject.GetComponent<TweenAlpha>().enabled = true;
			randomCommentObject.GetComponent<TweenAlpha>().ResetToBeginning();
			
			//活性の処理
			if(!isCountDownFlag && MyRoomDao.Level != MyRoomDao.LevelMax)
			{
				//カウントダウン中でなくMAXレベルでない場合はエフェクト後にアピール処理
				_effectController.GetComponent<MyRoomHeartGetEffectController>().PlayHeartGetEffect(delegate{
					// The appeal request runs only after the heart effect finishes, and isErase
					// stays set until the bubble fades.
					StartCoroutine(SetAppealTask());
				});

			}
			else
			{
				if(commentCount > 0)
				{
					// 話しかけた音声周り
					if(string.IsNullOrEmpty(commentList[nextListPoint].VoiceFile))
					{
						// なければアイコンを消す
						voiceIcon.SetActive(false);
					}
					else
					{
						// The voice icon and clip are handled only on this path, during a
						// countdown or at max level; an appeal tap has no voice.
						voiceIcon.SetActive(true);
					}
					// 再生
					PlaySetVoice(commentList[nextListPoint].VoiceFile);
				}
			}

			//カウントダウン中またはMAXレベルならスイッチを戻す
			if(isCountDownFlag || MyRoomDao.Level == MyRoomDao.LevelMax)
			{
				// On this path no appeal is pending, so further taps are allowed at once; the next
				// tap restarts the bubble's fade.
				isErase = false;
			}
		}
	}

	/// <summary>
	/// コメント終了処理
	/// </summary>
	public void CommentFinish()
	{
		// Called by the bubble's TweenAlpha when its fade ends, as wired in Awake.
		randomCommentObject.SetActive(false);
		//表情初期化
		this.ChangeCharaImg((int)MasterDao.MCharaImageListFaceType.Normal);

		//スイッチを元に戻す
		isErase = false;
	}

	/// <summary>
	/// コメントの基礎呼び出し時間をリセットする
	/// </summary>
	private void CommentDisplayTime(float time = 0f)
	{
		// Example: the default 0 becomes 3.3; a 2.0 second clip also gives 3.3; a 5.2 second clip
		// gives 5.2.
		if (time == 0f || time < this.commentTime)
		{
			time = this.commentTime;
		}
		// The delay is the wait before the fade-out starts, and restarting the tween applies the
		// new value.
		randomCommentObject.GetComponent<TweenAlpha>().delay = time;
		randomCommentObject.GetComponent<TweenAlpha>().ResetToBeginning();
	}

	/// <summary>
	/// 入口パネル制御
	/// </summary>
	/// <param name="myroomStatus">My room status.</param>
	private void SetEntrance(int myroomStatus)
	{

		// StartTask calls this only for non-active statuses, so this early return is a guard.
		if(myroomStatus == (int)MasterDao.MyroomStatus.Active)
		{
			//メイン通常再生　myRoomStatus == 0			
			return;
		}
		else
		{
			// The panel's child buttons are all switched on individually below; statuses not
			// listed in the switch show only the gacha button state.
			entrancePanel.gameObject.SetActive(true);
			
			//無料ガチャの有無でボタンを切り替える
			if(MyRoomDao.FreeGachaFlag)
			{
				// The free gacha button is enabled with the "btn_event" sprite, or greyed out with
				// "btn_event_g" and its collider off.
				entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<BoxCollider>().enabled = true;
				entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<UISprite>().spriteName = "btn_event";
			}
			else
			{
				entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<BoxCollider>().enabled = false;
				entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<UISprite>().spriteName = "btn_event_g";
			}
			// Each case shows one explanatory text and a set of buttons.
			switch (myroomStatus)
			{
				// The guest and non-subscription cases differ only in their text node; both branch
				// on whether the gacha was ever played.
				case (int)MasterDao.MyroomStatus.Guest:
					//ガチャまで進んだらメンバーの方はとても仲良しになります
					entrancePanel.Find("Texture/MemberTxt").gameObject.SetActive(true);
					if(MyRoomDao.GachaPlayedFlag == 0)
					{
						//ガチャしてない人ガチャ案内
						entrancePanel.Find("SelectCharaButton").gameObject.SetActive(true);
						entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					}
					else
					{
						//リストのみ
						entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
						entrancePanel.Find("SelectCharaRightButton").gameObject.SetActive(true);
						entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					}
					break;

				// Before any gacha play the user gets the select and gacha buttons; after one, the
				// item list, right select and gacha buttons.
				case (int)MasterDao.MyroomStatus.NonSubscription:
					//ガチャまで進んだらチャレンジになります
					entrancePanel.Find("Texture/NoMemberTxt").gameObject.SetActive(true);
					if(MyRoomDao.GachaPlayedFlag == 0)
					{
						//ガチャしてない人ガチャ案内
						entrancePanel.Find("SelectCharaButton").gameObject.SetActive(true);
						entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					}
					else
					{
						//リストのみ
						entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
						entrancePanel.Find("SelectCharaRightButton").gameObject.SetActive(true);
						entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					}
					break;

				// The three ended or waiting statuses show the same buttons: item list,
				// subscription and gacha.
				case (int)MasterDao.MyroomStatus.TrialFinish:
					//トライアル終了
					entrancePanel.Find("Texture/TrialEndTxt").gameObject.SetActive(true);
					entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
					entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
					entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					break;

				case (int)MasterDao.MyroomStatus.WithinOneMonth:
					// 非会員の終了してから1ヶ月待ち
					entrancePanel.Find("Texture/WitinOneMonthTxt").gameObject.SetActive(true);
					entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
					entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
					entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					break;

				case (int)MasterDao.MyroomStatus.OverOneMonth:
					// 非会員の終了してから1ヶ月経過
					entrancePanel.Find("Texture/OverOneMonthTxt").gameObject.SetActive(true);
					entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
					entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
					entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive(true);
					break;
			}
		}
	}


	/// <summary>
	/// キャラアピールのサーバー更新処理
	/// </summary>
	private IEnumerator SetAppealTask()
	{
		//キャラアピールのサーバー計算UPDATE処理
		Dictionary <string, object> param = new Dictionary<string, object> ();
		// The appeal call sends only the current character id.
		param.Add("chara_id", charaId);
	
		string responseData = "";
		// The response text is captured but not read; the updated state is taken from MyRoomDao
		// afterwards.
		IEnumerator process = CommonWebRequest.Api(
			"/api/myroom_appeal_api.php",
			param,
			delegate(string response)
			{
				responseData = response;
			}
		);
		// The request enumerator is stepped by hand, one frame per step, instead of being passed
		// to StartCoroutine.
		while(process.MoveNext())
		{
			yield return null;
		}

		//理想の夫婦カウントダウン開始	
		if(MyRoomDao.LimitTime != defaltTime)
		{
			// A new LimitTime means this tap filled the touches and started the timer.
			isCountDownFlag = true;
		}

		//タッチ残り回数か理想の夫婦カウントダウンを出現させる
		bool isEffectFlag = true; //エフェクト有
		// This resets the countdown base and pops the label that is now showing.
		SwitchLimitTimeLabel(isEffectFlag);
			
		// Level up: translations for the new level are reloaded first, so later comments match the
		// new level.
		if(MyRoomDao.NoticeFlag == (int)MasterDao.YesNo.Yes)
		{
			//levelに応じてコメント更新
			if(!LanguageManager.isDefault())
			{
				// These parameters match the ones in StartTask, but with the new level.
				var param2 = new Dictionary<string, object> ();
				param2.Add("language_code", (int)LanguageManager.currentLanguage);
				param2.Add("translation_type", (int)MTranslateDao.TYPES.CHAT);
				param2.Add("id", charaId);
				param2.Add("level", MyRoomDao.Level);
				yield return StartCoroutine(MTranslateDao.Using(param2));
			}

			// 上昇フラグ有
			MeterUp(this.meterProgressBar.value, 1.0f);
			// The bar first fills to 1.0; when the popup closes it restarts from 0 and rises to
			// the new level's ratio.
			CommonPopupManager.ShowPopup(
				Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
				delegate{
					// Example: after a level up with 10 of 200 points, the bar rises from 0 to
					// 0.05.
					MeterUp(0, ((float)MyRoomDao.ScoreNow / (float)MyRoomDao.ScoreMax));
					SetIconAfterLevel();
				}
			);
			//ラベル変更
			infoObject.Find("Level/LevelLabel").GetComponent<UILabel>().text = MyRoomDao.Level.ToString();
		}
		else
		{
			//メーター上昇
			MeterUp(meterProgressBar.value, ((float)MyRoomDao.ScoreNow / (float)MyRoomDao.ScoreMax));
		}


		//理想の夫婦したとき時の再通知
		if(isCountDownFlag)
		{
			//二重登録防止のためのキャンセル
			LocalPushHelper.CancelLocalPush((int)LocalPushManager.LocalPushID.ENDOFBREAK + charaId);

			// The end-of-break push is scheduled only if the user enabled that push setting; the
			// cancel above clears any earlier one.
			if(UserDao.pushFlag(MasterDao.PushSetting.idalendobreak)) //理夫終了
			{
				// 終了までの秒数で通知を登録
				TimeSpan timeDifference = breakTime - breakEndTime;
				// breakEndTime was just reset to midnight, so the difference is the full
				// LimitTime. For example, "00:45:00" schedules the push 2700 seconds ahead.
				LocalPushHelper.ReserveLocalPush(string.Format(Message.LocalPushEndofBreak, MasterDao.MCharaDao.GetDto(charaId).Name), (int)timeDifference.TotalSeconds, (int)LocalPushManager.LocalPushID.ENDOFBREAK + charaId);
			}
		}
	}

	/// <summary>
	/// メーター上昇の設定
	/// </summary>
	private void MeterUp(float start, float end)
	{
		// The label shows the final values at once; only the bar animates.
		if(MyRoomDao.Level != MyRoomDao.LevelMax)
		{
			//レベルMAXになるまでの上昇
			meterLabel.text = MyRoomDao.ScoreNow.ToString() + "/" + MyRoomDao.ScoreMax.ToString();
		}
		else
		{
			//レベルMAXになった時
			meterLabel.text = Message.MyRoomMaxLevelLabel;
		}
		// The bar jumps to the start value and then climbs 0.01 per frame in Update. From 0.25 to
		// 0.40 takes 15 frames.
		meterProgressBar.value = start;
		// Target for the Update loop.
		meterRating = end;
		//上昇フラグ
		isCommentScoreUpFlag = true;
	}

	public void OnTapCoffee()
	{
		// The popup is shown with no close callback.
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomCoffeePopup")
			, null
		);
	}

	/// <summary>
	/// キャラチェンジボタン
	/// </summary>
	public void OnTapCharaChangeButton()
	{
		GameObject popup = CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomCharaListPopup")
			, null
		);
		// The character list popup receives the room status, so it can tailor its list to it.
		popup.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
	}

	/// <summary>
	/// プレイ履歴ボタン
	/// </summary>
	public  void OnTapHistoryButton()
	{
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomMemoryPopup")
			, null
		);
		// Opening the memory popup clears both badges on the history button.
		scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(false);
		scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(false);
	}

	/// <summary>
	/// ポップアップクローゼットボタン
	/// </summary>
	public  void OnTapClosetButton()
	{
		// The closet opens on its default tab for the current character.
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomClosetPopup")
			, null
		).GetComponent<MyRoomClosetPopup>().ShowClosetPopup(charaId, MyRoomClosetPopup.TAB.DEFAULT);
		scrollPanel.Find("ClosetBotton/NewIcon").gameObject.SetActive(false);
	}

	/// <summary>
	/// イベントボタン
	/// </summary>
	public  void OnTapEventButton()
	{
		// The tab key is deleted and then set, so the event list opens on its ACTIVE tab.
		SessionData.Delete(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB);
		// The stored tab is read after the scene loads.
		SessionData.Set<GachaEventListSceneController.TAB>(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
		StartCoroutine (CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
	}

	/// <summary>
	/// キャラクター画像を表情により変更
	/// </summary>
	/// <param name="face_type">Face type.</param>
	public void ChangeCharaImg(int face_type)
	{
		// An empty URL (no image for that face) leaves the current picture unchanged.
		string charaImgUrl = ""; 
		charaImgUrl = getImgFaceType(face_type);

		//キャラ画
		if(charaImgUrl != "")
		{
			
			// Each call starts a download; if two finish out of order, the later one to finish
			// wins.
			StartCoroutine(
				CommonWebRequest.Texture(
					charaImgUrl,
					delegate(Texture2D texture) {
						//キャラ画像置き換え
						charaIconObject.GetComponent<UITexture>().mainTexture = texture;
						// Set when the first texture arrives; from then on taps can show comments.
						isFirstCharaSet = true;
					}
				)
			);
		}
	}

	// キャラ画像取得
	private string getImgFaceType(int face_type)
	{
		string imgUrl = "";

		// Returns the first image whose face type matches, or "" if none does.
		foreach(var dto in MyRoomDao.CharaImageList)
		{
			if(dto.FaceType == face_type)
			{
				imgUrl = dto.Img;
				break;
			}
		}

		return imgUrl;
	}

	private void Update()
	{
		// The countdown and the meter animation run independently each frame.
		if(isCountDownFlag)
		{
			CountDown();
		}

		//メーターの上昇
		if (isCommentScoreUpFlag)
		{
			// The meter moves in fixed steps of 0.01, so it may overshoot the target by up to
			// 0.01.
			if (this.meterProgressBar.value < this.meterRating)	//目標値に達するまで
			{
				// The step is per frame, so the animation speed depends on the frame rate.
				this.meterProgressBar.value += 0.01f;
			}
			else
			{
				// 完了したので初期化
				this.isCommentScoreUpFlag = false;
			}
		}
		
	}

	/// <summary>
	/// 理想の夫婦時間中のカウントダウン
	/// </summary>
	public void CountDown()
	{
		// Advances the clock by real elapsed time.
		breakEndTime = breakEndTime.AddSeconds(Time.deltaTime);
		diffTime = breakTime - breakEndTime;
		// Zero still shows "0:0:0"; only a negative remainder ends the countdown.
		if(diffTime.TotalSeconds >=0)
		{
			// Days are folded into hours. A remainder of 1 day 2:03:04 shows hours 26, minutes 3,
			// seconds 4.
			limitTimeLabel.text = string.Format(Message.UnlimitedTicketCountDown, Mathf.Abs(diffTime.Hours + diffTime.Days*24), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
		}
		else
		{
			//カウント終了
			isCountDownFlag = false;
			//残りタッチ回数を表示
			bool isEffectFlag = true; //エフェクト有
			// This switches to the touch counter with a pop, cancels the break push and may show
			// the touch demo.
			SwitchLimitTimeLabel(isEffectFlag);
		}
	}
	
	/// <summary>
	/// ストーリーの詳細を表示します
	/// </summary>
	public void ShowPopupStoryDetail(int gid)
	{
		//遷移前元　記録開始
		EventLogDao.SetStoryDetailRoute (EventLogDao.ROUTE_MY_ROOM_SCENE_CONTROLLER);
		
		// The route is recorded before opening, so logging attributes the detail view to this
		// screen.
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/StoryDetailPopup"),
			null
		).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gid);
	}

	/// <summary>
	/// スコア履歴ボタンのイベント
	/// </summary>
	private void CreateScoreHistoryButton(GameObject button)
	{
		//ポップアップWebView用起動のためのデリゲート
		EventDelegate onTap = new EventDelegate(this, "OnTapOpenWebView");
		//デリゲートにURLパラメータを記録
		onTap.parameters[0].value = string.Format("/webview/myroom_score_history.php?charaid={0}", charaId);
		//ボタンのクリックイベントにデリゲートを設定
		button.GetComponent<UIEventTrigger>().onClick.Add(onTap);
	}

	/// <summary>
	///受け取ったURLをポップアップWEBViewに送信する 
	/// </summary>
	public void OnTapOpenWebView(string url)
	{
		// Receives the URL bound in CreateScoreHistoryButton; for character 12 it ends in
		// "charaid=12".
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/WebViewPopup"),
			null
		).GetComponent<WebViewPopup>().SetUrl(url);
	}
	
	/// <summary>
	/// サブスク会員の内容を見る
	/// </summary>
	public void OnTapSubscription()
	{
		// The shop tab is stored before the popup opens, so the shop starts on the subscription
		// tab.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		
		// If the user subscribed in the shop, the scene reloads so the room status is fetched
		// again.
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/Shop/ShopPopup"),
			delegate {
				
				// サブスクリプション会員になったか
				if(UserDao.IsSubscriptionMember()){
					//マイルームへ強制遷移
					StartCoroutine (CommonSceneManager.LoadScene(SceneName.MyRoomScene));
				}
			}
		);
	}

	/// <summary>
	/// レベルアップ後の新着アイコン表示
	/// </summary>
	private void SetIconAfterLevel()
	{
		// The NEW icons mirror the server flags after a level up.
		if(MyRoomDao.MemoryNewFlag == (int)MasterDao.YesNo.Yes)
		{
			scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
		}
		if(MyRoomDao.ClosetNewFlag == (int)MasterDao.YesNo.Yes)
		{
			scrollPanel.Find("ClosetBotton/NewIcon").gameObject.SetActive(true);
		}
		// ストーリー解放通知がある場合はポップアップを表示するようにする
		if(scrollPanel.Find("HistoryPopIcon").gameObject.activeSelf)
		{
			// A click handler is bound to the story pop icon only if that icon is already visible.
			EventDelegate onTap = new EventDelegate(this, "OnStartStory");
			// The first delegate parameter is bound to the story id released at this level, which
			// OnStartStory then plays.
			onTap.parameters[0].value = MyRoomDao.ReleaseGstoryId;
			scrollPanel.Find("HistoryPopIcon").gameObject.GetComponent<UIEventTrigger>().onClick.Add(onTap);
		}
	}

	/// <summary>
	/// ストーリーを再生する
	/// </summary>
	private void OnStartStory(int gstoryId)
	{
		// The story scene reads this id from the session after loading.
		SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);
		StartCoroutine (CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
	
	/// <summary>
	/// 初回キャラ、初回ユーザーストーリー案内
	/// </summary>
	private IEnumerator OnStartWelcomeStory()
	{
		// First visit with this character or user: jump straight into the welcome story.
		if(MyRoomDao.FirstFlag == (int)MasterDao.YesNo.Yes)
		{
			int gStoryId = MyRoomDao.GstoryId;
			// ストーリー再生の前に上げておく
			if(MyRoomDao.Level > 1)
			{
				// Written before the story plays. OpenFirstLevelUpPopup reads it to show a
				// level-up popup, and its presence stops OpenAddStoryPopup.
				VCPermanentData.SetData("MYROOM_FIRST_FLAG", ((int)MasterDao.YesNo.Yes).ToString());
			}
			
			// Deferred NEW mark: OpenFirstLevelUpPopup shows it after its popup closes.
			if(MyRoomDao.MemoryNewFlag == (int)MasterDao.YesNo.Yes)
			{
				SessionData.Set<bool>(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, true);
			}

			// ストーリー再生
			SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gStoryId);
			// The scene load starts and StartTask continues after the short wait below.
			StartCoroutine (CommonSceneManager.LoadScene(SceneName.StoryScene));
			// StartTask resumes after this 0.3 second wait, while the scene load is still in
			// progress.
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// ステータスメッセージの設定
	/// トライアル表示タイミング、強制表示タイミングを調整する
	/// </summary>
	public void SetStatusMessagePopup()
	{
		// Compares the server popup status with the value stored for this trial id.
		string entrancePopupDate = MyRoomDao.EntrancePopupDate;
		int entrancePopupStatus = MyRoomDao.EntrancePopupStatus;
		string localEntrancePopupStatus = "";
		// An unset or empty key counts as "no stored status".
		if(VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_ENTRANCE_POPUP_FLAG_" + MyRoomDao.MyRoomTrialId))
		{
			localEntrancePopupStatus = VCPermanentData.GetData("MYROOM_ENTRANCE_POPUP_FLAG_" + MyRoomDao.MyRoomTrialId);
		}
		// The stored value is cleared when the server reports no date with Normal status, or when
		// the stored status differs from the current one.
		if((entrancePopupDate == "" && entrancePopupStatus == (int)MasterDao.MyroomPopupFlag.Normal) || ((localEntrancePopupStatus != "") && (localEntrancePopupStatus != entrancePopupStatus.ToString())))
		{
			localEntrancePopupStatus = "";
			VCPermanentData.Delete("MYROOM_ENTRANCE_POPUP_FLAG_" + MyRoomDao.MyRoomTrialId);
		}

		// Normal and JustBeforeWeek fall through to the level-up check; any other status is a
		// forced popup.
		switch (entrancePopupStatus)
		{
			case (int)MasterDao.MyroomPopupFlag.Normal:
				break;

			case (int)MasterDao.MyroomPopupFlag.JustBeforeWeek:
				break;

			default:
				//強制表示タイミングかどうか
				if(localEntrancePopupStatus == "")
				{
					// After a forced popup the method returns; the popup's close callback opens
					// the level-up and story popups instead.
					OnStatusMessagePopup();
					return;
				}
				break;
		}
		
		// チュートリアル中でなければ
		if(!isMyRoomTutorial)
		{
			// Outside the tutorial, the level-up and story popups open unless a non-member in the
			// last week has not yet seen this status.
			if(UserDao.IsSubscriptionMember() || entrancePopupStatus != (int)MasterDao.MyroomPopupFlag.JustBeforeWeek || entrancePopupStatus.ToString() == localEntrancePopupStatus)
			{
				// トライアル明け初回レベルアップポップアップ表示
				OpenFirstLevelUpPopup();
				// ストーリー追加サインポップアップ表示
				OpenAddStoryPopup();
			}
		}
	}

	/// <summary>
	/// フッターバッジ表示
	/// </summary>
	private void SetFooterBadge()
	{
		// Default DateTime equals DateTime.MinValue, which stands for "not set" in both
		// comparisons below.
		DateTime freeGachaStartDate = new DateTime();
		DateTime localFreeGachaStartDate = new DateTime();

		// Re-read here, so the badge follows the current tutorial flag rather than the field set
		// earlier.
		isMyRoomTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.MyRoomFirstTime);

		// マイルーム画面での無料バッジ制御
		if(!string.IsNullOrEmpty(MyRoomDao.FreeGachaStartDate))
		{
			// The server start date is parsed with the invariant culture.
			freeGachaStartDate = DateTime.Parse(MyRoomDao.FreeGachaStartDate, System.Globalization.CultureInfo.InvariantCulture);
		}
		if(VCPermanentData.HasKeyAndNullOrEmptyCheck("FREE_GACHA_START_DATE"))
		{
			// A stored date that cannot be parsed is ignored and left at MinValue, which counts as
			// never visited.
			try
			{
				localFreeGachaStartDate = DateTime.Parse(VCPermanentData.GetData("FREE_GACHA_START_DATE"), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch{}
		}

		// 無料バナーが設定されている場合
		if(freeGachaStartDate != DateTime.MinValue)
		{
			// かつ最終アクセス時間が未設定、または無料シナリオ開始時刻の方が新しい場合
			if(localFreeGachaStartDate == DateTime.MinValue || freeGachaStartDate > localFreeGachaStartDate)
			{
				// かつチュートリアル中でない場合
				if(!isMyRoomTutorial)
				{
					// Badge on: the server has a free gacha start date newer than the stored one,
					// and the tutorial is over.
					SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, true);
					scrollPanel.Find("EventsBotton/FreeIcon").gameObject.SetActive(true);
					return;
				}
			}
		}
		// In every other case the badge is off in both the session and the scroll panel.
		SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
		scrollPanel.Find("EventsBotton/FreeIcon").gameObject.SetActive(false);
	}

	/// <summary>
	/// 強制/通常メッセージのバッジ表示制御
	/// </summary>
	public void SetCompelMessage()
	{
		// 日付が変わった場合は表示フラグをOFFにする
		checkCompelMessage();

		//他のキャラからの強制メッセージ
		if(MyRoomDao.OthersCompelMessageFlag == (int)MasterDao.YesNo.Yes)
		{
			// Shows the play icon on the character-change button while another character has a
			// forced message.
			scrollPanel.Find("CharaChangeBotton/PlayIcon").gameObject.SetActive(true);
		}else{
			scrollPanel.Find("CharaChangeBotton/PlayIcon").gameObject.SetActive(false);
		}
		
		//強制メッセージ確認フラグがあればプレイ履歴にアイコン表示
		if(SessionData.Get(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, 0) == (int)MasterDao.YesNo.Yes)
		{
			// The session flag is consumed: it shows the history play icon once and is reset to
			// No.
			scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(true);
			SessionData.Set(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, (int)MasterDao.YesNo.No);
		}

		// The forced message popup is not shown during the first-time tutorial; closing it marks
		// the history play icon.
		if(!isMyRoomTutorial && MyRoomDao.CompelMessageFlag)
		{
			// The popup's layout is set right after ShowPopup returns it.
			CommonPopupManager.ShowPopup(
				Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup"),
				delegate{
					scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(true);
				}
			).GetComponent<MyRoomCompelMessagePopup>().SetLayout();
		}
	}

	/// <summary>
	/// 日付が変わった場合は表示フラグをOFFにする
	/// </summary>
	private void checkCompelMessage()
	{
		// The current birthday and normal message ids from HomeDao are stored, and each footer
		// badge flag is set to false.
		int messageId = 0;
		messageId = HomeDao.YourBirthdayId;
		// Ids are stored as strings; 0 is stored when HomeDao reports none.
		VCPermanentData.SetData("MYROOM_YOUR_BIRTHDAY_ID", messageId.ToString());

		// お誕生日メッセージ（自分）
		SessionData.Set<bool>(SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, false);

		messageId = HomeDao.HisBirthdayId;
		VCPermanentData.SetData("MYROOM_HIS_BIRTHDAY_ID", messageId.ToString());
		// お誕生日メッセージ（彼）
		SessionData.Set<bool>(SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, false);

		// The normal message follows the same pattern as the two birthday messages.
		messageId = HomeDao.NormalMessageId;
		VCPermanentData.SetData("MYROOM_COMPEL_MESSAGE_ID", messageId.ToString());
		// 通常メッセージ
		SessionData.Set<bool>(SessionDataKey.FOOTER_NORMAL_MESSAGE_FLAG, false);
	}

	/// <summary>
	/// トライアル終了(トライアル期間外)のバッジ表示 
	/// </summary>
	private void HideTrialBadge()
	{
		// Stores the trial id only when one exists, so a 0 never overwrites a stored id.
		if(HomeDao.TrialId != 0)
		{
			VCPermanentData.SetData("MYROOM_TRIAL_BADGE_FLAG", HomeDao.TrialId.ToString());
		}
	}
	
	/// <summary>
	/// 活性が上がらない理由の文言のセットを行う
	/// </summary>
	public void SetNoticeInfo()
	{
		// The notice shows the trial end month and day, with the trial name when one is set.
		if(MyRoomDao.MyRoomNoticeFlag == (int)MasterDao.YesNo.Yes)
		{
			scrollPanel.Find("NoticeMessage").gameObject.SetActive(true);
			// When no date is set, month and day stay 0 and are shown as 0.
			int month = 0;
			int day = 0;
			if(MyRoomDao.EntrancePopupDate != "")
			{
				DateTime endDate = DateTime.Parse(MyRoomDao.EntrancePopupDate, System.Globalization.CultureInfo.InvariantCulture);
				month = endDate.Month;
				day = endDate.Day;
			}
			// The campaign text is used only when both a trial name and a trial id are set.
			if(MyRoomDao.EntrancePopupTrialName != "" && MyRoomDao.MyRoomTrialId != 0)
			{
				scrollPanel.Find("NoticeMessage/Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomTrialCpNoticeLabel, MyRoomDao.EntrancePopupTrialName, month, day);
			}
			else
			{
				// The generic trial notice, without a name.
				scrollPanel.Find("NoticeMessage/Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomTrialNoticeLabel, month, day);
			}
		}
		else
		{
			scrollPanel.Find("NoticeMessage").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// トライアルステータスメッセージの表示
	/// </summary>
	public void OnStatusMessagePopup()
	{
		// Closing the status popup continues the popup chain: level-up first, then story added.
		CommonPopupManager.ShowPopup(
			Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup"),
			delegate{
				//トライアル明け初回レベルアップポップアップ表示
				OpenFirstLevelUpPopup();
				// ストーリー追加サインポップアップ表示
				OpenAddStoryPopup();
				//マイルームへ強制遷移
				if(UserDao.IsSubscriptionMember())
				{					
					// A user who became a member while the popup was open gets the scene reloaded
					// with the new status.
					StartCoroutine (CommonSceneManager.LoadScene(SceneName.MyRoomScene));
				}
			}
		);
	}
	/// <summary>
	/// BGM再生
	/// </summary>
	private void PlaySetBgm(string bgmurl)
	{
		// Empty URLs are ignored here, so LocalBgmPlay always receives a value.
		if(string.IsNullOrEmpty(bgmurl))
		{
			return;
		}
		//ローカルのBGM再生
		LocalBgmPlay(bgmurl);
	}

	/// <summary>
	/// ローカルのBGMを再生＋無ければDownLoadしてソレを再生
	/// </summary>
	/// <param name="bgmurl"></param>
	public void LocalBgmPlay(string bgmurl)
	{
		// The query part is dropped: "bgm/a.mp3?v=2" becomes "bgm/a.mp3", which names the cached
		// file.
		List<string> url = StringUtility.StringToList(bgmurl, "?");

		// 再生パス作成
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + url[0];
		// Cache layout: persistent data path, then Audio, the BGM sound type name, the my-room
		// cache type and the file path.
		string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmPath);

		//ローカルに保存されている場合
		if(File.Exists(fullPath))
		{
			// Cached file: play it in a loop at volume 0.3.
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
			VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
		}
		else
		{
			// No download URL can be built for this path, so nothing plays.
			if (string.IsNullOrEmpty(MasterDao.SetPathUrl(url[0])))
			{
				return;
			}
			// The path without the query is downloaded to the same cache location and played
			// afterwards.
			StartCoroutine(DownloadBgm(url[0], fullPath));
		}
	}


	/// <summary>
	/// BGMをダウンロードして再生
	/// </summary>
	/// <param name="bgmurl">Bgmurl.</param>
	/// <param name="fullPath">Full path.</param>
	public IEnumerator DownloadBgm(string bgmurl, string fullPath)
	{
		// DLするURLを作成
		string downLoadURL = MasterDao.SetPathUrl(bgmurl);
		// The same relative path as LocalBgmPlay, so the downloaded file is found by Play.
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;

		// The callback only records failure; success leaves isDlError unchanged.
		IEnumerator process = CommonWebRequest.Download(downLoadURL, fullPath, delegate (bool result) {
			// DLエラー時は何も実行せず処理終了
			if(!result)
			{
				// Once set, the flag stays true for the rest of this controller's life.
				isDlError = true;
				return;
			}
		}, true);
		// Stepped by hand, one frame per step, as in SetAppealTask.
		while(process.MoveNext())
		{
			yield return null;
		}
		// Waits half a second before playing the new file.
		yield return new WaitForSeconds(0.5f);
		//DLに成功した場合だけBGM再生
		if (!isDlError)
		{
			// Plays only if no download on this controller has failed, with the same loop and
			// volume as the cached path.
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
			VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
		}
	}

	/// <summary>
	/// 音源設定
	/// </summary>
	private void PlaySetVoice(string voiceurl)
	{
		// The clip is cleared first, so a comment without a voice does not replay the previous
		// one.
		audioSource = randomCommentObject.gameObject.GetComponent<AudioSource>();
		audioSource.clip = null;

		// Empty voice file: nothing loads, and isLoad stays unchanged.
		if(string.IsNullOrEmpty(voiceurl))
		{
			return;
		}

		// Taps are blocked from here until PlayStart, Checking or a load failure clears the flag.
		isLoad = true;
		// The query string is dropped, as for BGM, to name the cached file.
		List<string> url = StringUtility.StringToList(voiceurl, "?");

		// 再生パス作成
		string filePath = FileUtility.CACHE_TYPE.MyRoom + "/" + url[0];
		// Voices are cached under the BGM sound-type folder, next to the room BGM files.
		string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, filePath);

		// ローカルに保存されている場合	
		if(File.Exists(fullPath))
		{
			// Cached voices are read straight from disk.
			StartCoroutine(LoadClip(fullPath, delegate(AudioClip audioClip) {
				PlayStart(audioClip);
			}));
		}
		else
		{
			//callBack付きDL
			DownloadVoice(voiceurl, fullPath, delegate(AudioClip audioClip) {
				PlayStart(audioClip);
			});
		}
	}



	/// <summary>
	/// 音データをDLしてきて読み込み、コールバックに渡す。マイルーム専用
	/// </summary>
	/// <param name="voiceurl">Voiceurl.</param>
	/// <param name="fullPath">Full path.</param>
	/// <param name="callback">Callback.</param>
	public void DownloadVoice(string voiceurl, string fullPath, Action<AudioClip> callback)
	{
		// DLするURLを作成
		string downLoadURL = MasterDao.SetPathUrl(voiceurl);
		// The download result is not used; only the file's existence decides success.
		StartCoroutine(CommonWebRequest.Download(downLoadURL, fullPath, delegate (bool result) {
			// A missing file ends the load: the callback gets null and taps are allowed again.
			if(!File.Exists(fullPath))
			{
				// PlayStart treats null as failure and clears isLoad itself too.
				callback(null);
				isLoad = false;
				return;
			}else{
				// The downloaded file is loaded from disk, just like a cached one.
				StartCoroutine(LoadClip(fullPath, delegate(AudioClip audioClip) {
					callback(audioClip);			
				}));
			}
		}, false));
	}

	/// <summary>
	/// 音声再生スタート
	/// </summary>
	/// <param name="audioClip">Audio clip.</param>
	private void PlayStart(AudioClip audioClip)
	{
		// LoadAudioData must succeed before playback; any failure only clears isLoad.
		if (audioClip != null && audioClip.LoadAudioData()) {
			audioSource.clip = audioClip;
			// While the voice plays, the BGM is turned down to 0.05.
			audioSource.Play ();
			//音量下げておく	
			SolteDor.VCSoundUtility.SetVolume(SolteDor.VCSoundUtility.SoundType.BGM, 0.05f);

			//セリフを聞かせられるだけの時間をコメントの表示時間に加算
			CommentDisplayTime(audioClip.length);

		} else { isLoad = false; return; }

		// 再生終了処理
		StartCoroutine(Checking(delegate () {
			
			//音量戻して
		    SolteDor.VCSoundUtility.SetVolume(SolteDor.VCSoundUtility.SoundType.BGM, 0.3f);

		}));
	}

	/// <summary>
	/// 再生終了を待ってコールバックを呼ぶ
	/// </summary>
	private IEnumerator Checking(Action callback)
	{
		// After 0.3 seconds taps are allowed again, even though the voice is still playing.
		yield return new WaitForSeconds(0.3f);	//ちょっと待ってから
		// A new tap from here on can start another clip on the same AudioSource.
		isLoad = false;
		// Polls at each fixed update until the source stops; a clip started in the meantime
		// extends the wait.
		do {
			yield return new WaitForFixedUpdate ();	// ちゃんと最後まで再生する
		} while (audioSource.isPlaying);
		// The callback restores the BGM volume to 0.3.
		callback();
	}
	
	/// <summary>
	/// ローカルの音声ファイルを読み込む
	/// </summary>
	public IEnumerator LoadClip(string fullPath, Action<AudioClip> callback)
	{
		// A missing file clears isLoad and yields nothing, so the callback is never called.
		if (File.Exists(fullPath))
		{
			fullPath = "file://" + fullPath;
			
			// The clip is decoded as MPEG; the using block disposes of the request after the
			// callback.
			using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fullPath, AudioType.MPEG))
			{
				// Waits for the read to finish before taking the clip.
				yield return www.SendWebRequest (); //読むのに待って
				callback (DownloadHandlerAudioClip.GetContent (www));
			}
		}
		else
		{
			//ロードできない状態	
			isLoad = false;
			// Yields once so the coroutine still completes normally.
			yield return null; //何もしない
		}
	}


	/// <summary>
	/// お知らせボタン
	/// </summary>
	public void OnTapNoticeButton(bool flag = false)
	{
		// The flag is passed to the notice popup's SetLayout; the entrance button always passes
		// true.
		CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomNoticePopup"),
			null
		).GetComponent<MyRoomNoticePopup>().SetLayout(flag);
	}

	/// <summary>
	/// 初回はヘルプを表示してからお知らせを表示する
	/// </summary>
	public void OnTapEntranceNoticeButton()
	{
		// The first tap stores the key and shows the help page first; closing it opens the
		// notices.
		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("ENDOFBREAK_FIRST_NOTICE_FLAG")){
			VCPermanentData.SetData("ENDOFBREAK_FIRST_NOTICE_FLAG", ((int)MasterDao.YesNo.Yes).ToString());
			// The key is set before showing, so the help appears once even if this popup is closed
			// early.
			CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
				delegate
				{
					OnTapNoticeButton(true);
				}
					).GetComponent<WebViewPopup>().SetUrl("/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA");
		}
		else
		{
			// On later taps the notices open directly.
			OnTapNoticeButton(true);
		}
	}

	/// <summary>
	/// トライアル明け初回レベルアップポップアップ表示
	/// </summary>
	public void OpenFirstLevelUpPopup()
	{
		// マイルームが有効でない場合は出さない
		if(MyRoomDao.MyRoomStatus != (int)MasterDao.MyroomStatus.Active)
		{
			// Only active rooms get this popup.
			return;
		}
		// トライアル明け初回レベルアップKEYがあるか
		if(VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") && (VCPermanentData.GetData("MYROOM_FIRST_FLAG") == ((int)MasterDao.YesNo.Yes).ToString()) && MyRoomDao.Level > 1)
		{
			// Requires the stored first flag, written by OnStartWelcomeStory, and a level above 1.
			CommonPopupManager.ShowPopup(
				Resources.Load <GameObject> ("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
				delegate{
					SetIconAfterLevel();

					// 解禁の通知はポップアップの後に行う
					if(SessionData.Get(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, false))
					{
						// The deferred NEW mark from OnStartWelcomeStory is shown only after the
						// level-up popup closes.
						SessionData.Set<bool>(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, false);
						scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
					}
				}
			);
		}
	}

	/// <summary>
	/// ストーリー追加サインポップアップ表示
	/// </summary>
	public void OpenAddStoryPopup()
	{
		// 初回エピソード配信時は表示させない
		if(MyRoomDao.FirstFlag == (int)MasterDao.YesNo.Yes)
		{
			// It is skipped while the welcome story is pending.
			return;
		}
		// 初回フラグがなく、ストーリー新着がある場合
		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") && MyRoomDao.StoryNewFlag == (int)MasterDao.YesNo.Yes)
		{
			// Reads mCharaDto, so SetInfo must have run with a valid character first.
			string message = string.Format(Message.MyRoomCharaStoryAddMessage, mCharaDto.Name);
			MessagePopup.Format format = new MessagePopup.Format();
			// The Yes button closes the popup and marks the history button NEW.
			format.SetButton(Message.Yes, delegate {
				CommonPopupManager.ClosePopup();
				//プレイ履歴パネルボタンに、NEW! 表示
				scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
			});

			// ポップアップ表示
			GameObject popup = CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
			// The label resizes to fit longer story messages.
			popup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
		}
	}
}
