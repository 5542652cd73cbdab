/*
 * Runs a prize roulette popup whose spin is unlocked by a rewarded video. SetRoulettePopup loads
 * the roulette data, resets the spin state and lays the prizes out around the board. OnClickStart
 * requests the video. The callbacks registered in OnRewardStart only record the outcome in
 * rewardStatus, and Update acts on it: a reward starts the lottery request and the spin.
 * OnClickStop makes Update slow the board in stages until it rests on the angle taken from
 * RouletterResultDao, then the result view is shown. OnCloseResult rebuilds the popup for another
 * round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class RoulettePopup : MonoBehaviour {
	private Transform rouletteContainer;

	private Transform resultContainer;
	private GameObject boardWrap;
	private GameObject board;
	private GameObject buttonViewing;
	private GameObject buttonStop;
	private GameObject buttonNoViewing;
	private GameObject buttonSkip;
	private GameObject countIcon;
	private GameObject attentionLabel;
	private GameObject stopLabel;
	private GameObject helpButton;
	/// <summary>
	/// Copied from RouletteDao.HelpUrl in SetItemBoard and opened by OnTapHelp in a web view popup.
	/// </summary>
	private string helpUrl;

	// 開始フラグ
	private bool isStarted = false;

	// 停止フラグ
	private bool isStopped = false;

	// 停止後 減速フラグ
	private bool decelerate = false;

	// 抽選結果取得済みフラグ
	private bool isLotteryDone = false;

	// 減速処理で使用する時間を格納
	private float compareTime;

	// くるくるの値
	private float zAngle;

	// 基本待機時間
	private const float INITIAL_WAIT_TIME = 1.0f;

	// 必要な待機時間
	private float popupWait = INITIAL_WAIT_TIME;

	// 1秒あたりの移動角度
	private float speedPerSec = INITIAL_SPEED;
	/// <summary>
	/// Degrees per second at the start of each spin; Initialize restores speedPerSec to this.
	/// </summary>
	private const float INITIAL_SPEED = 220.0f;

	// 1回転の角度
	private float fullAngle = INITIAL_ANGLE;
	/// <summary>
	/// Nothing shown changes fullAngle from 360, so the stop-angle arithmetic works in whole turns
	/// of 360 degrees.
	/// </summary>
	private const float INITIAL_ANGLE = 360;

	// 回転アニメーションフレーム数
	private int animationFrames = 120;

	// FLAGのON/OFF
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	// ボーナス タイプ
	private const int POINT_TYPE = 1;
	private const int HEART_TYPE = 2;

	// ルーレットボード数
	private const int BOAD_COUNT_SIX = 6;
	private const int BOAD_COUNT_EIGHT = 8;

	// フォント
	private GameObject fontPrefab;
	private GameObject fontObject;

	// リザルト フェードイン
	private TweenAlpha resultTweenAlpha;

	// header アイテム
	private GameObject headerPointContainer;
	private GameObject headerHeartContainer;
	private TweenScale headerPointTween;
	private CountUpLabel headerPointLabel;
	private TweenScale headerHeartTween;
	private CountUpLabel headerHeartLabel;

	// 景品 画像
	private UISprite prizeSprite;

	// 動画再生
	bool loadFaildFlag = false;
	bool loadSuccessFlag = false;

	/// <summary>
	/// Set by the ad callbacks and read and cleared in Update, so the popup's response to an ad
	/// outcome happens inside Update.
	/// </summary>
	private IronSourceManager.REWARD_STATUS rewardStatus;


	/// <summary>
	/// Caches the child objects by fixed paths. Transform.Find returns null for a missing child, so
	/// a changed prefab hierarchy makes the .gameObject access throw here.
	/// </summary>
	void Awake() {
		// Destroys any object with this exact name before the popup sets itself up.
		if (GameObject.Find("NendRewardController") != null) {
			Destroy(GameObject.Find("NendRewardController"));
		}

		// Container
		rouletteContainer = transform.Find("RouletteContainer");

		resultContainer = transform.Find("ResultContainer");

		// Button
		buttonViewing = rouletteContainer.transform.Find("Button/ButtonViewing").gameObject;
		buttonStop = rouletteContainer.transform.Find("Button/ButtonStop").gameObject;
		boardWrap = rouletteContainer.transform.Find("RouletteBoardWrap").gameObject;
		buttonNoViewing = rouletteContainer.transform.Find("Button/ButtonNoViewing").gameObject;
		buttonSkip = rouletteContainer.transform.Find("Button/ButtonSkip").gameObject;

		// Label
		countIcon = rouletteContainer.transform.Find("CountIcon").gameObject;
		stopLabel = rouletteContainer.transform.Find("StopLabel").gameObject;
		attentionLabel = rouletteContainer.transform.Find("AttentionLabel").gameObject;
		helpButton = rouletteContainer.transform.Find("HelpButton").gameObject;
		board = boardWrap.transform.Find("RouletteBoard").gameObject;

		// header area
		headerPointContainer = resultContainer.transform.Find("Header/PointContainer").gameObject;
		headerHeartContainer = resultContainer.transform.Find("Header/HeartContainer").gameObject;
		headerPointTween = headerPointContainer.transform.Find("PointIcon").GetComponent<TweenScale>();
		headerPointLabel = headerPointContainer.transform.Find("PointLabel").GetComponent<CountUpLabel>();
		headerHeartTween = headerHeartContainer.transform.Find("HeartIcon").GetComponent<TweenScale>();
		headerHeartLabel = headerHeartContainer.transform.Find("HeartLabel").GetComponent<CountUpLabel>();

		// ルーレットポップアップ利用済みフラグをセット
		VCPermanentData.SetData("REWARD_ROULETTE_POPUP_FLAG", FLAG_ON.ToString());

		// チャレンジバッジは一度外す
		SessionData.Set(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, false);
	}


	/* 初期化 */
	private void Initialize() {
		// Called on every rebuild so a new spin starts at 220 deg/s from angle 0 with a one-second
		// pause after stopping.
		popupWait = INITIAL_WAIT_TIME;
		compareTime = 0;
		zAngle = 0;
		speedPerSec = INITIAL_SPEED;
		fullAngle = INITIAL_ANGLE;
	}

	private void InitializeRouletteSetting() {
		// Puts the visual rotation back to match the zAngle that Initialize cleared.
		boardWrap.transform.localRotation = Quaternion.Euler(0, 0, 0);

		buttonViewing.SetActive(true);
		buttonSkip.SetActive(false);
		buttonStop.SetActive(false);
		buttonNoViewing.SetActive(false);
		attentionLabel.SetActive(true);
		stopLabel.SetActive(false);
		helpButton.SetActive(true);
		countIcon.SetActive(true);

		headerPointContainer.SetActive(false);
		headerHeartContainer.SetActive(false);
	}


	private void Update() {
		// くるくる回す
		if(isStarted) {
			// zAngle grows without bound while spinning; Quaternion.Euler wraps it, and the stop
			// checks read the wrapped localEulerAngles.z instead of zAngle.
			zAngle = zAngle + Time.deltaTime * speedPerSec;
			boardWrap.transform.localRotation = Quaternion.Euler(0, 0, zAngle);
		}

		// 素早く減速処理
		if(isStopped) {
			// popupWait only starts counting down once the speed has reached zero, giving the
			// one-second pause before the result.
			if(popupWait > 0) {
				// 加速中の減速
				if(speedPerSec > 64) {
					// Each frame removes speed in proportion to the carried remainder plus frame
					// time, in tenths of a second. Example: compareTime 0 and deltaTime 0.02 give
					// 0.2 × 3 = 0.6 deg/s, and compareTime becomes 0.02.
					speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 3f;
					compareTime = (compareTime + Time.deltaTime) % 0.1f;
					// Clamps to exactly 64 so the equality test in the next branch can hold the
					// board at a steady 64 deg/s.
					if(speedPerSec < 64) {
						speedPerSec = 64;
					}

				// 減速中
				} else if(speedPerSec > 24) {
					// 一度減速してから、速度64で固定
					if(speedPerSec == 64) {
						// Each StopPosition step is 360/120 = 3 degrees. Example: StopPosition 40
						// gives stopAngle 120, and a board at 58 degrees gives (120 + 360 − 58) %
						// 360 = 62 degrees left to turn forward.
						float stopAngle = (RouletterResultDao.StopPosition * fullAngle) / animationFrames;
						float nowAngle = (float)Mathf.Round(boardWrap.transform.localEulerAngles.z);
						int angleCheck = (int)(stopAngle + fullAngle - nowAngle) % (int)fullAngle;

						// 速度64で60°~65°の位置に存在していたら、減速を開始する
						if(speedPerSec == 64 && angleCheck >= 60 && angleCheck < 65) {
							speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 2.5f;
							compareTime = (compareTime + Time.deltaTime) % 0.1f;
						}

					// 通常の減速
					} else {
						// Once below 64 the speed keeps dropping at the 1.5 rate until it reaches
						// 24, where the final stage takes over.
						speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 1.5f;
						compareTime = (compareTime + Time.deltaTime) % 0.1f;
					}

				// ゆっくり停止
				} else if(speedPerSec > 0) {
					// Speed bottoms out just under 10 deg/s so the board keeps creeping until the
					// exact angle test below succeeds.
					if(speedPerSec > 10) {
						speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 1.3f;
					}
					compareTime = (compareTime + Time.deltaTime) % 0.1f;

					// 停止位置で速度をゼロにする
					float stopAngle = (RouletterResultDao.StopPosition * fullAngle) / animationFrames;
					float nowAngle = (float)Mathf.Round(boardWrap.transform.localEulerAngles.z);
					// Rounding the current angle and truncating to int means the speed drops to
					// zero on the frame where the remaining distance truncates to 0 degrees.
					if((int)(stopAngle + fullAngle - nowAngle) % (int)fullAngle == 0) {
						speedPerSec = 0;
					}

				} else {
					// At zero speed, isStarted is still true, but the rotation step adds nothing
					// while the pause runs down.
					popupWait -= Time.deltaTime;
					speedPerSec = 0;
				}

			} else {
				// Clearing both flags right after showing the result keeps this branch from
				// running SetResultContainer again on later frames.
				rouletteContainer.gameObject.SetActive(true);
				SetResultContainer();
				isStarted = false;
				isStopped = false;
			}

		}
		// The status is reset to NONE before acting, so each callback is handled once.
		switch(rewardStatus){
			case IronSourceManager.REWARD_STATUS.REWARDED:
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("reward_type", 1);
				args.Add("play_flag", 1);
				args.Add("m_roulette_id", RouletteDao.RouletteId);
				// Reports the play to the server with the current roulette id, and starts the spin
				// in the same frame without waiting for the report.
				StartCoroutine(RewardPlayDao.PlayReward(args));
				RewardCallBack();
				AdjustSettings.TrackEventReward();
				break;
			case IronSourceManager.REWARD_STATUS.FAILED:
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				this.loadFaildFlag = true;
				break;
		}

		// A failure hides the loading panel shown by OnClickStart and tells the user the video
		// could not play.
		if(loadFaildFlag) {
			loadFaildFlag = false;
			CommonWebRequest.GetLoadingPanel().Invisibul();
			CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage);
		}
	}


	/* セット */
	public void SetRoulettePopup() {
		// Clears the roulette data before ShowTask reloads it.
		RouletteDao.Reset();
		StartCoroutine(ShowTask());
	}

	private IEnumerator ShowTask() {
		// boardのItemを削除
		foreach(Transform child in board.transform) {
			Destroy(child.gameObject);
		}

		// The board is rebuilt only after RouletteDao.Using completes, because SetItemBoard reads
		// ItemList, the flags and the counts from it.
		yield return StartCoroutine(RouletteDao.Using());

		//  初期化
		Initialize();

		// ルーレット画像の初期設定
		InitializeRouletteSetting();

		// ボード要素をセット
		SetItemBoard();

		rouletteContainer.gameObject.SetActive(true);
	}


	//ボード要素をセット
	public void SetItemBoard() {
		// アイテムの位置・角度設定
		float radius = 136f;
		// baseAngle 90 puts the reference at the top of the board. Prize centres sit 136 units
		// from the board centre.
		float baseAngle = 90;
		float SIX_ANGLE = 60;
		float EIGHT_ANGLE = 45;
		float angleCount = 0;
		float angle = 0;

		// loading
		OnRewardStart();

		// フリーフォントセット
		if(fontObject == null) {
			// The font is loaded once and kept as a child, so later rebuilds reuse it.
			fontPrefab = (GameObject)Resources.Load("Font/NotoSansCJKjp-Regular");
			fontObject = Instantiate(fontPrefab);
			fontObject.transform.parent = transform;
		}

		// 角度を決める
		IList<RouletteDto> rouletteList = RouletteDao.ItemList;
		angle = SIX_ANGLE;
		// Exactly eight items use the eight-slice board and 45° slices; any other count uses the
		// six-slice board with 60° slices.
		if(rouletteList.Count == BOAD_COUNT_EIGHT) {
			board.GetComponent<UISprite>().spriteName = "roulette_board8";
			angle = EIGHT_ANGLE;
		} else {
			board.GetComponent<UISprite>().spriteName = "roulette_board";
		}

		foreach(RouletteDto dto in rouletteList) {

            // 景品画像
            GameObject prizeItem = new GameObject("PrizeItem");
			prizeItem.transform.parent = board.transform;
			UISprite prizeSprite = prizeItem.AddComponent<UISprite>();
			prizeSprite.atlas = board.GetComponent<UISprite>().atlas;
			prizeSprite.depth = 4;
			prizeSprite.spriteName = string.Format("{0}_{1}_{2}", "prize", dto.BonusType, dto.BonusRank);
			prizeSprite.width = 71;
			prizeSprite.height = 71;
			// Each prize sits at the middle of its slice, going clockwise from the top. With six
			// items, the first is at 90 − 0 − 30 = 60°, giving x ≈ 68 and y ≈ 118; the next is at
			// 0°.
			float xAngle = baseAngle - angleCount - ((fullAngle * angle / INITIAL_ANGLE) / 2);
			float x = Mathf.Cos(xAngle * Mathf.Deg2Rad) * radius;
			float y = Mathf.Sin(xAngle * Mathf.Deg2Rad) * radius;
			prizeItem.transform.localPosition = new Vector3(x, y, 0);
			// Rotating by xAngle − 90 turns the sprite's top away from the board centre; the first
			// six-slice item gets −30°.
			prizeItem.transform.localRotation = Quaternion.Euler(0, 0, xAngle - baseAngle);
			prizeItem.transform.localScale = new Vector3(1, 1, 1);

            // 景品名
 			GameObject labelItem = new GameObject("PrizeLabel") {
				transform = {
					parent = prizeItem.transform
				}
			};
			var label = labelItem.AddComponent<UILabel>();
			// The bracketed prefix is an NGUI inline colour tag applied to the prize name.
			label.text = "[ce5396]" + dto.Name;

			label.fontSize = 24;

			label.effectStyle = UILabel.Effect.Outline;
			label.effectColor = PortalConfig.COLOR_WHITE;

			label.depth = 4;
			label.bitmapFont = fontObject.GetComponent<UIFont>();
			float xx = 0;
			float yy = -50;
			// Placed 50 units below the prize centre, the label inherits the prize's rotation and
			// so stays radial.
			labelItem.transform.localPosition = new Vector3(xx, yy, 0);
			labelItem.transform.localRotation = Quaternion.Euler(0, 0, 0);
			labelItem.transform.localScale = new Vector3(1, 1, 1);

			angleCount = angleCount + angle;
		}

		// 2倍タイム 表示切り替え
		if(RouletteDao.FeverFlag == FLAG_ON) {
			// TwiceIcon is toggled here and may be hidden again below when rewards are
			// unavailable.
			rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(true);
			attentionLabel.GetComponent<UILabel>().text = Message.RouletteTwiceLabel;
		} else {
			rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(false);
			attentionLabel.GetComponent<UILabel>().text = Message.RouletteViewingVideoLbal;
		}

		//抽選前の報酬問合かつ残り回数が0より上ならテキスト設定
		if(RouletteDao.RewardEnableFlag == FLAG_ON) {
			// With rewards enabled but no plays left, the video button is swapped for the disabled
			// one and the counter is hidden.
			if(0 < UserDao.RouletteRemainingCount) {
				countIcon.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.RouletteCountLabel, UserDao.RouletteRemainingCount);
			} else {
				countIcon.SetActive(false);
				buttonViewing.SetActive(false);
				buttonNoViewing.SetActive(true);
			}

		//報酬問い合わせ 不可能
		} else {
			// When rewards are disabled, the popup shows the finish message and hides the fever
			// icon even during fever.
			countIcon.SetActive(false);
			rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(false);
			buttonViewing.SetActive(false);
			buttonNoViewing.SetActive(true);
			attentionLabel.GetComponent<UILabel>().text = Message.RouletteFinishLabel;
		}

		stopLabel.GetComponent<UILabel>().text = Message.RouletteTapStopLabel;

		rouletteContainer.transform.Find("CloseButton").gameObject.SetActive(true);
		rouletteContainer.transform.Find("CloseZoneButton").gameObject.SetActive(true);
		helpUrl = RouletteDao.HelpUrl;
	}

	/* ルーレット処理 */
	// ガチャ開始ボタン
	public void OnClickStart() {
		// The loading panel stays up until Update handles the ad result.
		CommonWebRequest.GetLoadingPanel().Visible(700);
		IronSourceManager.Singleton().TapShowReward(1, 0);
	}
	/// <summary>
	/// Runs only after a completed video. The lottery request and the spin start together, and the
	/// close buttons are hidden so the popup can't be dismissed mid-spin.
	/// </summary>
	public void RewardCallBack(){
		isLotteryDone = false;
		StartCoroutine(LoginBonusLotteryTask());
		isStarted = true; 
		buttonViewing.SetActive(false);
		buttonStop.SetActive(true);
		countIcon.SetActive(false);
		stopLabel.SetActive(true);
		attentionLabel.SetActive(false);
		helpButton.SetActive(false);
		rouletteContainer.transform.Find("CloseButton").gameObject.SetActive(false);
		rouletteContainer.transform.Find("CloseZoneButton").gameObject.SetActive(false);
	}
	// ガチャ停止ボタン
	public void OnClickStop() {
		buttonStop.SetActive(false);
		buttonSkip.SetActive(true);
		rouletteContainer.transform.Find("StopLabel").gameObject.GetComponent<UILabel>().text = Message.RouletteSkipLabel;
		// Only braking begins here. The board keeps turning until Update reaches the stop angle,
		// and the skip button replaces the stop button.
		isStopped = true;
	}

	// 遊び方
	public void OnTapHelp() {
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(helpUrl);
	}

	// 閉じる
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}


	/* スキップ処理 */
	// タップ
	public void OnTapSkip() {
		// Skipping is ignored until the lottery request finishes, because SetResultContainer reads
		// RouletterResultDao.
		if(!isLotteryDone) {
			return;
		}
		// Zeroing the wait and clearing both flags stops Update from also showing the result.
		popupWait = 0;
		isStarted = false;
		isStopped = false;

		rouletteContainer.gameObject.SetActive(true);
		SetResultContainer();
		buttonSkip.SetActive(false);
	}


	/* 回転位置情報取得、抽選結果表示 */
	/// <summary>ルーレットの結果処理</summary>
	/// <remarks>RouletterResultDaoから回転する場所を取得して回転するよう調整</remarks>
	private IEnumerator LoginBonusLotteryTask() {
		// 開始するにあたってもらう情報 ルーレットID
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add("m_roulette_id", RouletteDao.RouletteId);
		// isLotteryDone becomes true only after this request completes, so OnTapSkip stays ignored
		// until then.
		yield return StartCoroutine(RouletterResultDao.Using(args));
		isLotteryDone = true;
		// 抽選後日付処理
		VCPermanentData.SetData("REWARD_ROULETTE_DATE", RouletterResultDao.PlayDate);
		// ルーレットポップアップのフラグを0に
		VCPermanentData.SetData("REWARD_ROULETTE_POPUP_FLAG", FLAG_OFF.ToString());
	}

	public void OnRewardStart(){
		// The lambdas only store a status, so any UI work waits for Update. Registration is
		// repeated on each board rebuild.
		IronSourceManager.Singleton().SetRewardedCallback(()=>this.rewardStatus = IronSourceManager.REWARD_STATUS.REWARDED );
		IronSourceManager.Singleton().SetShowFailedCallback(()=>this.rewardStatus = IronSourceManager.REWARD_STATUS.FAILED );
	}


	/* 抽選結果 */
	public void SetResultContainer() {
		resultContainer.gameObject.SetActive(true);
		// A new TweenAlpha is added on every result; OnCloseResult destroys it so they do not pile
		// up.
		resultTweenAlpha = resultContainer.gameObject.AddComponent<TweenAlpha>();
		resultTweenAlpha.from = 0;
		resultTweenAlpha.to = 1;
		resultTweenAlpha.duration = 0.3f;

		// 景品画像
		int prizeType;
		string msgType;
		// A non-zero Point means a point prize, otherwise a heart prize. The sprite name follows
		// the board's prize_type_rank pattern.
		if(RouletterResultDao.Point != 0) {
			prizeType = POINT_TYPE;
			msgType = Message.Point;
		} else {
			prizeType = HEART_TYPE;
			msgType = Message.Heart;
		}
		prizeSprite = resultContainer.transform.Find("PrizeImage").GetComponent<UISprite>();
		prizeSprite.spriteName = string.Format("prize_{0}_{1}", prizeType, RouletterResultDao.Rank);

		resultContainer.transform.Find("PrizeLabel").gameObject.GetComponent<UILabel>().text = RouletterResultDao.Name;
		resultContainer.transform.Find("MsgLabel").gameObject.GetComponent<UILabel>().text = string.Format(Message.RouletteResultMessage, msgType);

		SetHeader();
	}


	/* 終了ボタン押下 */
	public void OnCloseResult() {
		// Hides the result, drops the fade tween, then rebuilds the board through SetRoulettePopup
		// and rewinds the header icon tweens.
		resultContainer.gameObject.SetActive(false);

		//リソース解放
		Destroy(resultTweenAlpha);

		//ルーレット画面生成
		SetRoulettePopup();

		//ヘッダーアニメーションリセット
		headerPointTween.ResetToBeginning();
		headerHeartTween.ResetToBeginning();
	}


	/* ヘッダー */
	private void SetHeader() {
		// The labels start from the pre-lottery totals so AddHeaderItem can count up by the amount
		// won.
		headerPointLabel.SetParam(RouletterResultDao.BeforePoint);
		headerHeartLabel.SetParam(RouletterResultDao.BeforeHeart);
		StartCoroutine(AddHeaderItem(true));
	}

	private IEnumerator AddHeaderItem(bool immediate) {
		// Delays the header animation by 0.75 s after the result fade begins.
		yield return new WaitForSeconds(0.75f);

		if(RouletterResultDao.Point != 0) {
			headerPointContainer.SetActive(true);
			headerPointLabel.AddParam(RouletterResultDao.Point, immediate);
			headerPointTween.enabled = true;
			headerPointTween.PlayForward();
		}

		if(RouletterResultDao.Heart != 0) {
			headerHeartContainer.SetActive(true);
			headerHeartLabel.AddParam(RouletterResultDao.Heart, immediate);
			headerHeartTween.enabled = true;
			headerHeartTween.PlayForward();
		}

		// Stores the free totals as the pre-lottery value plus the amount won; a zero amount
		// leaves the earlier value unchanged.
		UserDao.freePoint = RouletterResultDao.BeforeFreePoint + RouletterResultDao.Point;
		UserDao.freeHeart = RouletterResultDao.BeforeFreeHeart + RouletterResultDao.Heart;
	}
}
