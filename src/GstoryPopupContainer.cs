/*
 * Builds and drives a popup that offers the next story or chapter after a read: it asks the server
 * for details, picks one of four panel layouts from the returned flags, then styles and fills that
 * panel's buttons. Show starts the StartTask coroutine, which waits for StoryEndNextDetailDao to
 * load before SetPanel reads StoryEndNextDetailData. Every purchase, shop or reward button opens a
 * child popup whose close action either loads the story scene after a completed exchange or calls
 * Show again to rebuild the panel. The resize helpers share the saved base sizes and the
 * isChangePanel flag so the background can be put back. Update counts down a timed sale and
 * reverts the purchase button when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GstoryPopupContainer : MonoBehaviour
{
	/// <summary>
	/// Story id used for the server request, the image lookup and the local not-bought record
	/// removal; set before Show.
	/// </summary>
	private int gstoryId;
	/// <summary>
	/// When true, StartTask adds recommend_flag to the request; ShowFromFreeEndStory clears it.
	/// </summary>
	private bool isRecommend;
	/// <summary>
	/// Sale end and a running "now" taken from server strings in IsHourOnlyStoryPurchas, so the
	/// countdown follows the server's clock and not the device's.
	/// </summary>
	private DateTime timeLimit;
	private DateTime nowTime;
	/// <summary>
	/// Set only by IsHourOnlyStoryPurchas; Update clears it once the sale has ended so
	/// CleanUpTimeSale runs a single time.
	/// </summary>
	private bool isCheckTime;
	/// <summary>
	/// The server flags compared against these are ints where 1 means on and 0 means off.
	/// </summary>
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	[SerializeField]
	private Transform followBoth;
	[SerializeField]
	private Transform followExchange;
	[SerializeField]
	private Transform followItem;
	[SerializeField]
	private Transform NotFollow;
	/// <summary>
	/// Panel currently shown; SetPanel hides it before picking a new one, so repeated Show calls
	/// swap panels instead of stacking them.
	/// </summary>
	private Transform displayPanel;

	/// <summary>
	/// Background, dot tile and close-panel values captured before the first resize, so
	/// ChangeBaseBackGroundsize can restore them; isChangePanel tells whether they are current.
	/// </summary>
	private int BaseBackGroundSpriteHeight;
	private int BaseDotTileSpriteHeight;
	private Vector3 BaseClosePanelLocalPosition;
	private bool isChangePanel;

	/// <summary>
	/// Taller sizes for the followBoth layout, which holds more content than the other follow
	/// layouts.
	/// </summary>
	private int changeBackGroundBothSpriteHeight = 390;
	private int changeDotTileBothSpriteHeight = 360;

	/// <summary>
	/// Sizes for the followItem and followExchange layouts.
	/// </summary>
	private int changeBackGroundSpriteHeight = 360;
	private int changeDotTileSpriteHeight = 330;

	/// <summary>
	/// Local y given to ClosePanel for the both layout and for the other follow layouts; x and z
	/// stay as they are.
	/// </summary>
	private float changeClosePanelBothTransform = 220f;
	private float changeClosePanelTransform = 205f;

	/// <summary>
	/// Title colors looked up in SetPanel and read again by CleanUpTimeSale, so SetPanel must have
	/// run first.
	/// </summary>
	private MTitleDto mTitleDto;

	void Update() 
	{
		if(isCheckTime)
		{
			// Advances the server-based time by the real time of this frame; after about one
			// second of frames, 09:59:59.5 against a 10:00:00 limit gives a negative gap and ends
			// the sale.
			nowTime += TimeSpan.FromSeconds(1 * Time.deltaTime);
			if((timeLimit - nowTime).TotalHours< 0)
			{
			isCheckTime = false;
			CleanUpTimeSale();
			}
		}
	}


	/// <summary>
	/// 呼び出し元
	/// </summary>
	public enum transitionFrom
	{
		//おすすめ一覧から呼ばれた場合
		RECOMMEND,
		//無料分読了終了時に呼ばれた場合
		READ_FREE_END,
	}
	/// <summary>
	/// Chooses the message text in SetPanel.
	/// </summary>
	private transitionFrom from;
	/// <summary>
	/// Entry point after the free part is read; marks the caller so SetPanel adds the next-volume
	/// message and leaves recommend_flag out of the request.
	/// </summary>
	public void ShowFromFreeEndStory(int gstory)
	{
		from = transitionFrom.READ_FREE_END;
		gstoryId = gstory;
		isRecommend = false;
		Show();
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		// Activates first because StartCoroutine needs an active GameObject to run.
		this.transform.gameObject.SetActive(true);
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private IEnumerator StartTask() 
	{
		// Request parameters: story id plus the current and next chapter ids kept in SessionData.
		var param = new Dictionary<string, object>();
		param.Add("gstory_id", gstoryId);
		param.Add("chapter_id", SessionData.Get<int>( SessionDataKey.CHAPTER_ID));
		param.Add("next_chapter_id", SessionData.Get<int>( SessionDataKey.NEXT_CHAPTER_ID));
		if (isRecommend)
		{
			param.Add("recommend_flag", FLAG_ON);
		}

		// 次巻情報取得前にPopup情報取得
		yield return StartCoroutine(StoryEndNextDetailDao.Using(param));
		SetPanel(gstoryId);

	}


	/// <summary>
	/// パネルのセット
	/// </summary>
	public void SetPanel(int gstoryId)
	{
		// Resolves the title colors used for all labels and buttons below.
		mTitleDto = MasterDao.MTitleDao.GetDto(StoryEndNextDetailDao.StoryEndNextDetailData.TitleId);

		int rewardEnableFlag = StoryEndNextDetailDao.StoryEndNextDetailData.RewardFlag;

		int ChapterRewardFlag = StoryEndNextDetailDao.StoryEndNextDetailData.ChapterRewardFlag;

		int followNotPanelFlag = StoryEndNextDetailDao.StoryEndNextDetailData.FirstExchangeStoryFlag;

		int beginnerItemFlag = StoryEndNextDetailDao.StoryEndNextDetailData.BeginnerItemSaleFlag;
		
		if(displayPanel != null)
		{
			displayPanel.gameObject.SetActive(false);
		}


		// Reward flags take priority over the follow flags: either reward shows followItem with
		// the reward texture on and the beginner texture off, and its click is bound to the reward
		// popup.
		if(rewardEnableFlag == FLAG_ON || ChapterRewardFlag == FLAG_ON)
		{
			displayPanel = followItem;
			ChangeFollowBackGroundSize();
			followItem.Find("FollowTexture/BeginnerItemTexture").gameObject.SetActive(false);
			Transform rewardTransform = followItem.Find("FollowTexture/RewardTexture");
			rewardTransform.gameObject.SetActive(true);
			SetRewardPlayEvent(rewardTransform.gameObject,FLAG_ON,StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeItemId,StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId,ChapterRewardFlag);
		}

		else if(followNotPanelFlag == FLAG_OFF && beginnerItemFlag == FLAG_ON)
		{
			displayPanel = followBoth;
			ChangeFollowBackGroundSizeBoth();
		}
		else if(followNotPanelFlag == FLAG_OFF && beginnerItemFlag == FLAG_OFF)
		{
			displayPanel = followExchange;
			ChangeFollowBackGroundSize();
		}
		else if(followNotPanelFlag == FLAG_ON && beginnerItemFlag == FLAG_ON)
		{
			displayPanel = followItem;
			ChangeFollowBackGroundSize();
		}
		else
		{
			displayPanel = NotFollow;
			if(isChangePanel)
			{
				ChangeBaseBackGroundsize();
			}

		}

		displayPanel.gameObject.SetActive(true);

		//タイトル色
		displayPanel.transform.Find ("StoryObject/TitleLabel").GetComponent<UILabel>().text = "";
		displayPanel.transform.Find ("StoryObject/TitleBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		displayPanel.transform.Find ("StoryObject/TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		displayPanel.transform.Find ("StoryObject/MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;

		//ボタン
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton").GetComponent<UISprite>().color = mTitleDto.BgColor4;
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/SaleObject/LineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/SaleObject/AfterPointLabel").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/SaleObject/BeforePointLabel").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		// Same color that IsNormalSaleStoryPurchas gives the button during a sale.
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/SaleObject/DiscountLabel").GetComponent<UILabel>().color = new Color(0.81f,0.32f,0.59f,1);
		displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/CouponBallon/Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;

		displayPanel.transform.Find ("ButtonObject/ChapterPurchaseButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		displayPanel.transform.Find ("ButtonObject/ChapterPurchaseButton").GetComponent<UISprite>().color = mTitleDto.BgColor4;

		displayPanel.transform.Find ("ButtonObject/MonthPurchaseButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		displayPanel.transform.Find ("ButtonObject/MonthPurchaseButton").GetComponent<UISprite>().color = mTitleDto.BgColor2;

		Transform storyPurchaseButton = displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton");
		storyPurchaseButton.Find ("Label").GetComponent<UILabel>().text = string.Format(Message.AllPurchaseLabel, StoryEndNextDetailDao.StoryEndNextDetailData.Point);
		// The coupon balloon is switched on here when the server lists coupons;
		// OnStoryPurchaseButton then opens the coupon variant of the exchange popup.
		if(StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList.Count != 0)
		{
			displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton/CouponBallon").gameObject.SetActive(true);
		}
			
		Transform chapterPurchaseButton = displayPanel.transform.Find ("ButtonObject/ChapterPurchaseButton");
		chapterPurchaseButton.Find ("Label").GetComponent<UILabel>().text =  string.Format(Message.ChapterPurchaseLabel, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterNo, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterPoint) ;
		// A chapter flag of 0 replaces the label with the no-purchase text, grays the button and
		// removes its collider so it cannot be tapped.
		if(StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeFlag == 0)
		{
			chapterPurchaseButton.Find ("Label").GetComponent<UILabel>().text = string.Format(Message.ChapterNoPurchaseLabel,StoryEndNextDetailDao.StoryEndNextDetailData.ChapterNo);
			chapterPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			chapterPurchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		}


		Transform monthPurchaseButton = displayPanel.transform.Find ("ButtonObject/MonthPurchaseButton");
		monthPurchaseButton.Find ("Label").GetComponent<UILabel>().text = string.Format(Message.RegCourseLabel);

		// The story image loads asynchronously; the callback hides the loading indicator and sets
		// the texture when it arrives.
		StartCoroutine(CommonWebRequest.Texture(MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl, (texture) =>
		{
			displayPanel.transform.Find ("StoryObject/StoryImageBase/Loading").gameObject.SetActive(false);
			displayPanel.transform.Find ("StoryObject/StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));

		displayPanel.transform.Find ("StoryObject/TitleLabel").GetComponent<UILabel>().text = StoryEndNextDetailDao.StoryEndNextDetailData.GstoryName;

		switch (from)
		{
			case transitionFrom.RECOMMEND:
				displayPanel.transform.Find ("StoryObject/MessageLabel").GetComponent<UILabel>().text = StoryEndNextDetailDao.StoryEndNextDetailData.Caption;
				break;
			case transitionFrom.READ_FREE_END:
				var curChapterId = SessionData.Get<int>( SessionDataKey.CHAPTER_ID);
				var nextChapterId = SessionData.Get<int>( SessionDataKey.NEXT_CHAPTER_ID);
				// Equal ids are read as there being no next volume, so the caption alone is shown;
				// otherwise the caption goes into the next-volume message.
				if (curChapterId == nextChapterId)
				{
					// 次巻なし
					displayPanel.transform.Find ("StoryObject/MessageLabel").GetComponent<UILabel>().text  = StoryEndNextDetailDao.StoryEndNextDetailData.Caption;
				}
				else 
				{
					// 次巻あり
					displayPanel.transform.Find ("StoryObject/MessageLabel").GetComponent<UILabel>().text  = string.Format(Message.StoryClearPopupMessage2, StoryEndNextDetailDao.StoryEndNextDetailData.Caption);
				}
				break;
		}

		//ストーリー交換ができない状態であれば、全てのボタンを無効にする
		if(StoryEndNextDetailDao.StoryEndNextDetailData.StoryExchangeFlag == 0)
		{
			storyPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			storyPurchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;

			chapterPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			chapterPurchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;

			monthPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			monthPurchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		// Order matters: the subscription check may leave for the story scene, and the timed sale
		// runs after the normal sale so its labels win when both apply.
		IsSubscriptionMember();
		IsNormalSaleStoryPurchas();
		IsHourOnlyStoryPurchas();
	}

	/// <summary>
	/// 次巻へ進むボタン
	/// </summary>
	public void OnFreeChapterButton()
	{

		// Stores the scenario to play so the story scene can start it.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	/// <summary>
	/// ストーリー単品購入ボタン
	/// </summary>
	public void OnStoryPurchaseButton()
	{
		//交換後ポップアップからの判定用。交換したフラグ。
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_ON);
		// Saves the member-free flag and scenario for the screens after the exchange, and records
		// this popup as the exchange route for event logging.
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG,StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag);
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID,StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		EventLogDao.SetExchageRoute(EventLogDao.ROUTE_GSTORY_POPUP_CONTAINER);
		if(StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList.Count != 0)
		{
			// With coupons, opens the coupon exchange popup with a list size of 5; a BeforePoint
			// above 0 marks it as a sale.
			var couponListSize = 5;
			bool isTimeSale =false;
			if(StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint >0)
			{
				isTimeSale = true;
			}
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"),
			closeAction:() =>
				{
		 			// A completed exchange resets both session flags, drops this story from the
		 			// local not-bought record and opens the story; otherwise the flags are reset
		 			// and the panel is rebuilt with Show.
		 			if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON)
					{
						SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
						SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
						PrefsCustomData.Remove("RECCOMEND_NOT_BUY_DATA",gstoryId);
						OnFreeChapterButton();
					}
					else
					{
						SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
						SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
						Show();
					}
				}

			).GetComponent<GstoryExchangeCouponPopup>().SetLayout(StoryEndNextDetailDao.StoryEndNextDetailData.ExchangeItemId,StoryEndNextDetailDao.StoryEndNextDetailData.GstoryId,couponListSize,FLAG_OFF,isTimeSale);
			// Returns so the plain exchange popup below is not opened as well.
			return;
		}
		
		// Without coupons the plain story exchange popup is used; its close action follows the
		// same rules as the coupon path.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"),
		closeAction:() =>
			{
		 		if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON)
				{
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					PrefsCustomData.Remove("RECCOMEND_NOT_BUY_DATA",gstoryId);
					OnFreeChapterButton();
				}
				else
				{
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					Show();
				}
			}

		).GetComponent<GstoryExchangePopup>().SetData(StoryEndNextDetailDao.StoryEndNextDetailData.GstoryId);
	}

	/// <summary>
	/// チャプター購入ボタン
	/// </summary>
	public void OnChapterPurchaseButton()
	{
		//交換後ポップアップからの判定用。交換したフラグ。
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_ON);
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG,StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag);
		SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID,StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		EventLogDao.SetExchageRoute(EventLogDao.ROUTE_GSTORY_POPUP_CONTAINER);
		// Chapter exchange uses the chapter's item id; unlike the story path, a completed exchange
		// does not clear the not-bought record.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
		closeAction:() =>
			{
		 		if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON)
				{
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					OnFreeChapterButton();
				}
				else
				{
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					Show();
				}
			}

		).GetComponent<ExchangePopup>().ShowPopupExchangeItem(StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeItemId);
	}

	/// <summary>
	/// /月額購入ボタン(直接プランページに写るように変更)
	/// </summary>
	public void OnMonthPurchaseButton()
	{
		Debug.Log("==OnMonthPurchaseButton========");
		// When the server says subscription cannot be exchanged here, only a message with an OK
		// button is shown and the shop is not opened.
		if(StoryEndNextDetailDao.StoryEndNextDetailData.NoSubscriptionExchangeFlag == FLAG_ON)
		{
			var format = new MessagePopup.Format();
			format.SetButton(Message.OK, () =>
			{
				CommonPopupManager.ClosePopup();
			});
			CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, format:format);
			return;
		}

		// Presets the shop tab so the shop opens on the subscription tab.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSmallPopup"),
			closeAction: () =>
			{
				// Rechecks membership after the shop closes; Show then rebuilds the panel from a
				// fresh request.
				IsSubscriptionMember();
				Show();
			});
	}

	/// <summary>
	/// /フォロー入手予定ボタン
	/// </summary>
	public void OnFollowBeginnerSetTexture()
	{
		// Opens the shop on the point tab; closing it rebuilds the panel.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSmallPopup"),
			closeAction: () =>
			{
				Show();
			});
	}

	/// <summary>
	/// ストーリー読む報酬 or チャプター読む報酬
	/// </summary>
	private void SetRewardPlayEvent(GameObject obj, int rewardEnablePlayFlag,int exchangeId, int scenarioId, int chapterRewardFlag)
	{
		// NGUI binds by method name, and parameters 0 to 3 line up with the four arguments of
		// OnFollowRewardPlayTexture.
		EventDelegate onClick = new EventDelegate(this, "OnFollowRewardPlayTexture");

		onClick.parameters[0].value = rewardEnablePlayFlag;
		onClick.parameters[1].value = exchangeId;
		onClick.parameters[2].value = scenarioId;
		onClick.parameters[3].value = chapterRewardFlag;

		UIEventTrigger eventTrigger = obj.GetComponent<UIEventTrigger>();
		// Clearing first keeps handlers from piling up when SetPanel runs again on the same
		// object.
		eventTrigger.onClick.Clear();
		eventTrigger.onClick.Add(onClick);
	}

	private void OnFollowRewardPlayTexture(int rewardEnablePlayFlag,int exchangeId,int scenarioId, int chapterRewardFlag)
	{
		const int REWARD_POPUP_CHAPTER = 3;
		const int REWARD_POPUP_STORY = 2;
		// A chapter flag of 1 picks popup type 3; anything else picks type 2.
		int type = chapterRewardFlag == FLAG_ON ? REWARD_POPUP_CHAPTER : REWARD_POPUP_STORY;
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/RewardPopup"),
			closeAction: () =>
			{
				Show();
			}).GetComponent<RewardStoryPopup>().ShowPopupRewardReleaseItemTypeStory(rewardEnablePlayFlag,type, 0, exchangeId,scenarioId,ScriptEngine.PlaySetting.E_PlayMode.normal);
	}

	/// <summary>
	/// /購読ボタンが可能かどうか
	/// </summary>
	private void IsSubscriptionMember()
	{
		Transform monthPurchaseButton = displayPanel.transform.Find ("ButtonObject/MonthPurchaseButton");
		//月額プラン購入状況で、表示を出す出さないの変更
		if(StoryEndNextDetailDao.StoryEndNextDetailData.NoSubscriptionExchangeFlag == FLAG_ON)
		{
			// Members lose the month button, and when the story is member-free the story scene
			// loads at once; non-members see it grayed only when the no-subscription flag is on.
			if(UserDao.IsSubscriptionMember())
			{
				monthPurchaseButton.gameObject.SetActive(false);
				if(StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag == FLAG_ON)
				{
					OnFreeChapterButton();
				}
			}
			else
			{
				monthPurchaseButton.gameObject.SetActive(true);
				monthPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			}
		}
		else
		{
			// Without the no-subscription flag, non-members keep whatever state SetPanel left the
			// button in.
			if(UserDao.IsSubscriptionMember())
			{
				monthPurchaseButton.gameObject.SetActive(false);
				if(StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag == FLAG_ON)
				{
					OnFreeChapterButton();
				}
			}
		}
	}

	/// <summary>
	/// /セール価格のみボタン表示
	/// </summary>
	private void IsNormalSaleStoryPurchas()
	{
		//セール中は、単品ストーリー購入ボタンの背景色を変更する
		if(StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint > 0)
		{
			Transform storyPurchaseButton = displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton");
			storyPurchaseButton.Find ("Label").gameObject.SetActive(false);
			storyPurchaseButton.Find ("SaleObject").gameObject.SetActive(true);
			storyPurchaseButton.GetComponent<UISprite>().color = new Color(0.81f,0.32f,0.59f,1);

			storyPurchaseButton.Find ("SaleObject/AfterPointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleAfterPoint, StoryEndNextDetailDao.StoryEndNextDetailData.Point);
			storyPurchaseButton.Find ("SaleObject/BeforePointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleBeforePoint,  StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint);
			storyPurchaseButton.Find ("SaleObject/DiscountLabel").GetComponent<UILabel>().text = string.Format(Message.SaleDiscountPoint , (StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint - StoryEndNextDetailDao.StoryEndNextDetailData.Point));
		}
	}

	/// <summary>
	/// /時間限定セール価格ボタン表示
	/// </summary>
	private void IsHourOnlyStoryPurchas()
	{
		//時間限定セール中は、単品ストーリー購入ボタンの背景色を変更する
		if(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleFlag)
		{
			Transform storyPurchaseButton = displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton");
			storyPurchaseButton.Find ("Label").gameObject.SetActive(false);
			storyPurchaseButton.Find ("SaleObject").gameObject.SetActive(true);
			storyPurchaseButton.GetComponent<UISprite>().color = new Color(0.81f,0.32f,0.59f,1);

			storyPurchaseButton.Find ("SaleObject/AfterPointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleAfterPoint, StoryEndNextDetailDao.StoryEndNextDetailData.Point);
			storyPurchaseButton.Find ("SaleObject/BeforePointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleBeforePoint,  StoryEndNextDetailDao.StoryEndNextDetailData.SaleBeforePont);
			storyPurchaseButton.Find ("SaleObject/DiscountLabel").GetComponent<UILabel>().text = Message.TimeSaleLabel;

			isCheckTime = true;
			// InvariantCulture keeps parsing of the server strings the same on any device locale.
			nowTime = DateTime.Parse(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleLimitNow, System.Globalization.CultureInfo.InvariantCulture);
			timeLimit = DateTime.Parse(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleLimit,System.Globalization.CultureInfo.InvariantCulture);

		}
	}

	/// <summary>
	/// / 時間限定セール終了
	/// </summary>
	private void CleanUpTimeSale()
	{
		//タイマーが終了したらストーリー単品ボタンを通常のボタンにする
		Transform purchaseButton = displayPanel.transform.Find ("ButtonObject/StoryPurchaseButton");
		// The collider stays off while the button fades in over 0.7 seconds and is turned back on
		// by the onFinished handler, so it cannot be tapped mid-fade.
		purchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		TweenAlpha tweenAlpha = purchaseButton.gameObject.AddComponent<TweenAlpha>();
		tweenAlpha.from = 0;
		tweenAlpha.to = 1;
		tweenAlpha.duration = 0.7f;
		tweenAlpha.style = UITweener.Style.Once;
		purchaseButton.Find ("Label").gameObject.SetActive(true);
		purchaseButton.Find ("SaleObject").gameObject.SetActive(false);
		// Back to the title's normal button color with the regular label in place of the sale
		// object.
		purchaseButton.GetComponent<UISprite>().color = mTitleDto.BgColor4;
		EventDelegate.Set(tweenAlpha.onFinished, () =>
		{
			purchaseButton.gameObject.GetComponent<BoxCollider>().enabled = true;
		});
	}
	/// <summary>
	/// 背景色の大きさ変更_フォロー有　交換物ボタンあり
	/// </summary>
	private void ChangeFollowBackGroundSizeBoth()
	{
		// Background and ClosePanel are siblings under this object's parent, so the parent must
		// hold them.
		Transform backGround = transform.parent.transform.Find("Background");
		// Base sizes are saved only before the first resize; saving again would store the resized
		// values and ChangeBaseBackGroundsize could no longer restore the original.
		if(!isChangePanel)
		{
			BaseBackGroundSpriteHeight = backGround.GetComponent<UISprite>().height;
			BaseDotTileSpriteHeight = backGround.Find("DotTile").GetComponent<UISprite>().height;
			BaseClosePanelLocalPosition = transform.parent.transform.Find("ClosePanel").localPosition;
		}

		backGround.GetComponent<UISprite>().height = changeBackGroundBothSpriteHeight;
		backGround.transform.Find("DotTile").GetComponent<UISprite>().height = changeDotTileBothSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = new Vector3(transform.parent.transform.Find("ClosePanel").localPosition.x, changeClosePanelBothTransform, transform.parent.transform.Find("ClosePanel").localPosition.z);
		isChangePanel = true;
	}
	/// <summary>
	/// 背景色の大きさ変更_フォロー有　チャプター読む報酬あり
	/// </summary>
	private void ChangeFollowBackGroundSize()
	{
		// Same as ChangeFollowBackGroundSizeBoth but with the shorter heights and close-panel y.
		Transform backGround = transform.parent.transform.Find("Background");
		if(!isChangePanel)
		{
			BaseBackGroundSpriteHeight = backGround.GetComponent<UISprite>().height;
			BaseDotTileSpriteHeight = backGround.Find("DotTile").GetComponent<UISprite>().height;
			BaseClosePanelLocalPosition = transform.parent.transform.Find("ClosePanel").localPosition;
		}

		backGround.GetComponent<UISprite>().height = changeBackGroundSpriteHeight;
		backGround.transform.Find("DotTile").GetComponent<UISprite>().height = changeDotTileSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = new Vector3(transform.parent.transform.Find("ClosePanel").localPosition.x, changeClosePanelTransform, transform.parent.transform.Find("ClosePanel").localPosition.z);
		isChangePanel = true;
	}
	/// <summary>
	/// 背景色の大きさ
	/// </summary>
	private void ChangeBaseBackGroundsize()
	{
		// Restores the saved sizes; it is only valid after a follow layout has captured them,
		// which SetPanel ensures by checking isChangePanel.
		Transform backGround = transform.parent.transform.Find("Background");
		backGround.GetComponent<UISprite>().height = BaseBackGroundSpriteHeight;
		backGround.transform.Find("DotTile").GetComponent<UISprite>().height = BaseDotTileSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = BaseClosePanelLocalPosition;
		isChangePanel = false;
	}

}
