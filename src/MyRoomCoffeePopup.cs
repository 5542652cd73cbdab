/*
 * Shows the selected character's coffee state and offers three actions: drinking a coffee, opening
 * the point exchange, and watching a rewarded video for a recovery. Awake hides every direct child
 * of the panel. Start then runs GetCoffeeTask, which loads the coffee data, registers the video
 * callbacks and fills the panel in SetLayout, and only after that shows the children, so no button
 * can be tapped before the data and callbacks exist. The video callbacks only set rewardStatus;
 * Update reads and clears it each frame and sends the reward calls or shows an error. The drink
 * and the recovery requests both go to the same use API with use_type 1 or 2, and on success they
 * close the popup and reload the room scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCoffeePopup : MonoBehaviour {

	[SerializeField] private GameObject mHeaderLabel;
	
	// 色分け用赤
	public const string MYROOM_COFFEE_COLOR_PINK = "#CE5296";

	// 色分け用グレー
	public const string MYROOM_COFFEE_COLOR_GREY = "#9B9B9BFF";

	// 制限時間未設定
	public const string MYROOM_COFFEE_DEFALT_TIME = "00:00:00";

	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	private const int CANDY_TYPE = 4;

	/** 回復結果：失敗 */
	private const int RECOVERY_TYPE_CANDY = 1;
	private const int RECOVERY_TYPE_REWARD = 2;
	/** 回復結果 */
	private static int RESULT_REWARD;

	private Transform scrollPanel;

	private bool loadFaildFlag = false;

	private bool loadSuccessFlag = false;

	/// <summary>
	/// Written by the video callbacks from OnRewardStart and consumed by Update, which resets it to
	/// NONE before acting, so each outcome is handled once.
	/// </summary>
	private IronSourceManager.REWARD_STATUS rewardStatus = IronSourceManager.REWARD_STATUS.NONE;

	void Awake () {
		scrollPanel = transform.Find("Panel");

		foreach( Transform child in scrollPanel ){
			child.gameObject.SetActive( false );
		}

		// タイトルテキストの設定
		mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCoffeeTitleLabel;
		// コーヒーの個数ラベルの設定
		scrollPanel.Find("ItemCount/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeItemCount;
		// 飲める残り時間ラベルの設定
		scrollPanel.Find("Time/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeTime;
		// 使用するボタンラベルの設定
		scrollPanel.Find("UseButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeUseButton;
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(GetCoffeeTask());
	}

	void Update ()
	{
		if (rewardStatus != IronSourceManager.REWARD_STATUS.NONE)
		{
			switch(rewardStatus)
			{
			case IronSourceManager.REWARD_STATUS.REWARDED: 
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				Dictionary<string, object> param = new Dictionary<string, object> {
					{"reward_type" , CANDY_TYPE},
					{"play_flag" , FLAG_ON},
					{"m_chara_id", MyRoomDao.CharaId}
				};
				// The play record and the recovery request start together as two separate
				// coroutines; neither waits for the other.
				StartCoroutine(RewardPlayDao.PlayReward(param));
				RewardCallBack();
				AdjustSettings.TrackEventReward();
				break;
			case IronSourceManager.REWARD_STATUS.FAILED: 
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				// Handled by the check just below in the same frame, which hides the loading panel
				// shown by OnTapRewardButton and shows the no-video message.
				this.loadFaildFlag = true;
				break;
			}
		}

		if (this.loadFaildFlag) {
			this.loadFaildFlag = false;

			CommonWebRequest.GetLoadingPanel().Invisibul();
			CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage, null);
		}
	}

	/// <summary>
	/// コーヒー情報を取得するタスク
	/// </summary>
	IEnumerator GetCoffeeTask() {
		Dictionary<string, object> param = new Dictionary<string, object> {
			{"chara_id", MyRoomDao.CharaId}
		};

		// Fills MyRoomCoffeeCheckDao.CoffeeCheckData, which SetLayout here and the exchange popup
		// both read.
		yield return StartCoroutine(MyRoomCoffeeCheckDao.Using("/api/myroom_coffee_check_api.php", param));

		OnRewardStart();
		SetLayout();
		
		// Only direct children are reactivated, so the labels SetLayout hid inside ItemCount and
		// Time stay hidden; CountIcon, however, is shown again here even where SetLayout hid it,
		// unless the reward feature flags are off.
		foreach( Transform child in scrollPanel ){
			child.gameObject.SetActive( true );
			if (child.name == "RewardButton" || child.name == "CountIcon")
			{
				if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardCandy())
				{
					child.gameObject.SetActive( false );
				}
			}
		}
	}

	/// <summary>
	/// コーヒー選択レイアウト設定
	/// </summary>
	public void SetLayout() {

		int chara_id = MyRoomDao.CharaId;
		MCharaDto myChara = MasterDao.MCharaDao.GetDto(chara_id);
		// Without the character record the method returns before any button is wired, yet
		// GetCoffeeTask still shows the panel with only the Awake texts.
		if (myChara == null) {
			return;
		}

		Transform countTransform = scrollPanel.Find("ItemCount");
		Transform timeTransform = scrollPanel.Find("Time");
		Transform useTransform = scrollPanel.Find("UseButton");
		Transform buyTransform = scrollPanel.Find("BuyButton");
		Transform rewardTransform = scrollPanel.Find("RewardButton");
		Transform rewardCountTransform = scrollPanel.Find("CountIcon");

		rewardTransform.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeRewardLabel;
		rewardCountTransform.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeRewardTomorrow;

		// コーヒーの数ラベルSet
		if (MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount > 0) {
			countTransform.Find("BeforeLabel").GetComponent<UILabel>().text = MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount.ToString();
			// Shows the count before and after drinking one, for example 3 and 2.
			countTransform.Find("AfterLabel").GetComponent<UILabel>().text = (MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount-1).ToString();
		}
		else {
			countTransform.Find("NoLabel").GetComponent<UILabel>().text = "0";
			countTransform.Find("NoLabel").gameObject.SetActive(true);
			countTransform.Find("BeforeLabel").gameObject.SetActive(false);
			countTransform.Find("AfterLabel").gameObject.SetActive(false);
			countTransform.Find("Icon").gameObject.SetActive(false);
		}
		
		// 残り時間ラベルSet
		if (MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME) {
			timeTransform.Find("BeforeLabel").GetComponent<UILabel>().text = MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime;
			timeTransform.Find("AfterLabel").GetComponent<UILabel>().text = MYROOM_COFFEE_DEFALT_TIME;
		}
		else {
			timeTransform.Find("NoLabel").GetComponent<UILabel>().text = Message.MyRoomCoffeeNoLimitTimeLabel;
			timeTransform.Find("NoLabel").gameObject.SetActive(true);
			timeTransform.Find("BeforeLabel").gameObject.SetActive(false);
			timeTransform.Find("AfterLabel").gameObject.SetActive(false);
			timeTransform.Find("Icon").gameObject.SetActive(false);
		}
		
		// 注意文ラベル
		scrollPanel.Find("Label").GetComponent<UILabel>().text = String.Format(Message.MyRoomCoffeeUseComfirmLabel, myChara.Name);

		// ボタンSet
		// 使用ボタン
		EventDelegate eventDelegateUse = new EventDelegate(this, "OnTapUseButton");
		useTransform.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateUse);

		Color rgb     = GetColor (MYROOM_COFFEE_COLOR_PINK);
		Color rgbGrey = GetColor (MYROOM_COFFEE_COLOR_GREY);

		// 交換ボタン
		if (MyRoomCoffeeCheckDao.CoffeeCheckData.ExchangeFlag == FLAG_ON && MyRoomCoffeeCheckDao.CoffeeCheckData.Point > 0) {
			buyTransform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeePointLabel, MyRoomCoffeeCheckDao.CoffeeCheckData.Point);
			EventDelegate eventDelegateBuy = new EventDelegate(this, "OnTapBuyButton");
			buyTransform.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateBuy);
		}
		else {
			buyTransform.Find("Label").GetComponent<UILabel>().text = Message.ShopPriceNo;
			buyTransform.GetComponent<UISprite>().color = rgbGrey;
			buyTransform.GetComponent<ButtonActionManager>().enabled = false;
		}

		// 回復ボタン
		EventDelegate eventDelegateReward = new EventDelegate(this, "OnTapRewardButton");
		rewardTransform.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateReward);

		var useBox  = useTransform.GetComponent<BoxCollider>();
		var useSprite = useTransform.GetComponent<UISprite>();

		var rewardBox  = rewardTransform.GetComponent<BoxCollider>();
		var rewardSprite = rewardTransform.GetComponent<UISprite>();

		// 使用ボタンの表示
		if (MyRoomCoffeeCheckDao.CoffeeCheckData.UsableFlag == FLAG_ON
			&& MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount > 0
			&& MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME) {
			// The handler is added in every case, so turning the BoxCollider off is what blocks
			// taps; enabling it needs the use flag on, at least one coffee and a set limit time.
			useBox.enabled = true;
			useSprite.color = rgb;

		} else {
			useBox.enabled = false;
			useSprite.color = rgbGrey;
		}

		// 回復ボタンの表示
		if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardCandy()) {
			rewardBox.enabled = false;
			rewardSprite.color = rgbGrey;
			rewardCountTransform.gameObject.SetActive(false);
		}
		else {
			// The recovery button is tappable only when the feature flags are on, a limit time is
			// set and RewardRemainingCount is above zero; with no limit time but tries left, it
			// stays grey while still showing the count.
			if (MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME) {
				if (MyRoomDao.RewardRemainingCount > 0) {
					rewardBox.enabled = true;
					rewardSprite.color = rgb;
					rewardCountTransform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeRewardCountLabel, MyRoomDao.RewardRemainingCount);
				}
				else { // キャパオーバー
					rewardBox.enabled = false;
					rewardSprite.color = rgbGrey;
					rewardCountTransform.gameObject.SetActive(false);
				}
			}
			else {
				if (MyRoomDao.RewardRemainingCount > 0) {
					rewardBox.enabled = false;
					rewardSprite.color = rgbGrey;
					rewardCountTransform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeRewardCountLabel, MyRoomDao.RewardRemainingCount);
				}
				else { // キャパオーバー
					rewardBox.enabled = false;
					rewardSprite.color = rgbGrey;
					rewardCountTransform.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 使用ボタンを押下
	/// </summary>
	private void OnTapUseButton() {
		StartCoroutine(CoffeeUseTask());
	}

	/// <summary>
	/// コーヒーを使用するタスク
	/// </summary>
	private IEnumerator CoffeeUseTask() {
		Dictionary<string, object> param = new Dictionary<string, object> {
			{"chara_id", MyRoomDao.CharaId},
			{"use_type", 1}
		};
		string responseData = "";
		// The callback only copies the response; an empty result ends the task with the popup left
		// open and no message.
		yield return CommonWebRequest.Api("/api/myroom_coffee_use_api.php", param, response => {
			responseData = response;
		});
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		var apiResponse = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		int useResult = Convert.ToInt32(apiResponse["use_result"]);
		int coffeeCount = Convert.ToInt32(apiResponse["coffee_count"]);

		// 使用失敗
		if(useResult == FLAG_ON) {
			CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomCoffeeUsedLabel, () => {
				CommonPopupManager.ClosePopup();
				FindObjectOfType<MyRoomSceneController>().SwitchLimitTimeLabel(false);
			});
		}
		// 使用成功
		else {
			CommonPopupManager.ClosePopup();
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
		}
	}
	
	/// <summary>
	/// 購入ボタンを押下
	/// </summary>
	private void OnTapBuyButton() {
		// 交換ポップアップ表示
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCoffeeExchangePopup"));
	}
	
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 色情報取得
	/// </summary>
	/// <param name="colorCode"></param>
	/// <returns></returns>
	Color GetColor (string colorCode)
	{
		Color rgb;
		ColorUtility.TryParseHtmlString( colorCode, out rgb );
		return rgb;
	}

	/// <summary>
	/// 動画視聴ボタン用の処理.
	/// </summary>
	public void OnTapRewardButton()
	{
		// Update hides this panel when the video reports that it failed to show.
		CommonWebRequest.GetLoadingPanel().Visible(700);
		IronSourceManager.Singleton().TapShowReward(CANDY_TYPE, 0);
	}

	public void OnRewardStart(){
		IronSourceManager.Singleton().SetRewardedCallback(() => {
			rewardStatus = IronSourceManager.REWARD_STATUS.REWARDED;
		});
		IronSourceManager.Singleton().SetShowFailedCallback(() => {
			rewardStatus = IronSourceManager.REWARD_STATUS.FAILED;
		});
	}

	public void RewardCallBack()
	{
		StartCoroutine(BreakTimeRecoveryTask());
	}

	/// <summary>
	/// 休憩時間回復Task.
	/// </summary>
	private IEnumerator BreakTimeRecoveryTask() {
		Dictionary<string, object> param = new Dictionary<string, object> {
			{"chara_id", MyRoomDao.CharaId},
			{"use_type", 2}
		};
		string responseData = "";
		yield return CommonWebRequest.Api("/api/myroom_coffee_use_api.php", param, response => {
			responseData = response;
		});
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		var apiResponse = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		if (apiResponse != null && apiResponse.ContainsKey("reward_result")) {
			RESULT_REWARD = Convert.ToInt32(apiResponse["reward_result"]);
		}

		// 回復失敗
		if(RESULT_REWARD == RECOVERY_TYPE_CANDY) {
			CommonPopupManager.ShowSmallPopupMessage(Message.RewardCandyResultMessage, () => {
				CommonPopupManager.ClosePopup();
				FindObjectOfType<MyRoomSceneController>().SwitchLimitTimeLabel(false);
			});
		}
		// 使用成功
		else {
			CommonPopupManager.ClosePopup();
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
		}
	}
}
