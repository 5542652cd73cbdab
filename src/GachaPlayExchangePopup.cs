/*
 * Confirms a gacha play paid with hearts or with one coupon, sends it through GachaPlayDao, then
 * loads the next scene. One of the two Show methods must run first, to store the series, type and
 * count that are sent later. OnGachaPlayExecute starts the request at most once per instance. The
 * skip-effect checkbox is saved in permanent data and decides whether a successful play opens the
 * play scene or goes straight to results. A failure shows a message that leads to a scene chosen
 * by its status code.
 */
using UnityEngine;
using System.Collections;
using SolteDor;

public class GachaPlayExchangePopup : MonoBehaviour
{
	private bool isClose;

	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	/// <summary>
	/// These request parameters are stored by the Show methods and sent unchanged by
	/// StartPostGachaPlay. After the heart version of ShowPopup, the coupon pair keeps whatever it
	/// held before, 0 on a fresh instance.
	/// </summary>
	private int sendGachaSeriesId;
	private int sendGachaType;
	private int sendPlayNumber;
	private int sendCouponMGetItemId;
	private int sendCouponUseNumber;
	/// <summary>
	/// Holds FLAG_ON or FLAG_OFF. It is loaded from GACHA_EVENT_SKIP_EFFECT and written back on
	/// each toggle.
	/// </summary>
	private int skipEffectFlag;
	/// <summary>
	/// Set on the first execute, so any later taps return early.
	/// </summary>
	private bool isPlay = false;

	/// <summary>
	/// ハート使用の確認ポップアップを表示
	/// </summary>
	public void ShowPopup(int gachaSeriesId, int gachaType, int gachaPlayNumber, int exchangeHeartNumber)
	{
		sendGachaSeriesId = gachaSeriesId;
		sendGachaType = gachaType;
		sendPlayNumber = gachaPlayNumber;

		// An empty saved value leaves the flag unchanged, which is FLAG_OFF (0) on a fresh
		// instance. Only FLAG_ON switches the checkbox sprite.
		if(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT") != "")
		{
			skipEffectFlag = System.Convert.ToInt32(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT"));
		}
		if(skipEffectFlag == FLAG_ON)
		{
			transform.Find("SkipEffectCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}

		transform.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventPlayLabel);
		// Shows the current hearts and the balance after paying; for example, 30 hearts and a cost
		// of 10 show 30 and 20.
		transform.Find("UseHeartLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventUseHeart, UserDao.Heart, (UserDao.Heart - exchangeHeartNumber));
		transform.Find("SkipEffectLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventSkipLabel);
		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = string.Format(Message.OK);
	}

	public void ShowCouponUsePopup(int gachaSeriesId, int gachaType, int gachaPlayNumber, int couponMGetItemId, string couponName, int couponCount)
	{
		// A coupon play always uses one coupon, so the label shows couponCount and couponCount -
		// 1, and 1 is sent as the use number.
		int exchangeNumber = 1;
		sendGachaSeriesId = gachaSeriesId;
		sendGachaType = gachaType;
		sendPlayNumber = gachaPlayNumber;
		sendCouponMGetItemId = couponMGetItemId;
		sendCouponUseNumber = exchangeNumber;

		if(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT") != "")
		{
			skipEffectFlag = System.Convert.ToInt32(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT"));
		}
		if(skipEffectFlag == FLAG_ON)
		{
			transform.Find("SkipEffectCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}
			
		transform.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventPlayCouponLabel, couponName);
		transform.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
		transform.Find("UseHeartLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventUseCoupon, couponCount, (couponCount - exchangeNumber));
		transform.Find("SkipEffectLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventSkipLabel);
		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = string.Format(Message.OK);
	}

	public void OnSkipEffectCheck()
	{
		if(skipEffectFlag == FLAG_ON)
		{
			skipEffectFlag = FLAG_OFF;
			transform.Find("SkipEffectCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
		}
		else
		{
			skipEffectFlag = FLAG_ON;
			transform.Find("SkipEffectCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}
		// Saved as "1" or "0", the form the Show methods read back with Convert.ToInt32.
		VCPermanentData.SetData("GACHA_EVENT_SKIP_EFFECT", skipEffectFlag.ToString());
	}

	public void OnGachaPlayExecute()
	{
		if(isPlay)
		{
			return;
		}
		// The flag is set before the reset and the request, so a tap during the request does
		// nothing.
		isPlay = true;
		GachaPlayDao.Reset();                             // 各種値を初期化
		StartCoroutine(StartPostGachaPlay());                                       // 実行
	}

	/// <summary>
	/// ガチャプレイ実行後の処理
	/// </summary>
	private IEnumerator StartPostGachaPlay()
	{
		yield return StartCoroutine(GachaPlayDao.Using(sendGachaSeriesId, sendGachaType, sendPlayNumber, sendCouponMGetItemId, sendCouponUseNumber));
		// PlayStatus 0 means success; any other value is passed on as a failure code.
		if(GachaPlayDao.PlayStatus == 0)
		{
			// ガチャプレイ成功：プレイ、またはカード獲得結果画面へ遷移
			gachaPlaySuccess();
		}
		else
		{
			// ガチャプレイ失敗
			gachaPlayFailure(GachaPlayDao.PlayStatus);
		}
	}

	/// <summary>
	/// ガチャプレイ成功：プレイ、またはカード獲得結果画面へ遷移
	/// </summary>
	private void gachaPlaySuccess()
	{
		// Only FLAG_OFF opens the play scene; FLAG_ON goes straight to the result scene.
		if (skipEffectFlag == FLAG_OFF){
			// プレイ画面へ遷移
			StartCoroutine(CommonSceneManager.LoadScene (SceneName.GachaEventPlayScene));
		}else{
			// カード獲得結果画面へ遷移
			StartCoroutine(CommonSceneManager.LoadScene (SceneName.GachaEventResultScene));
		}
	}

	/// <summary>
	/// ガチャプレイ失敗
	/// </summary>
	private void gachaPlayFailure(int playStatus)
	{
		string eventMessage = Message.GachaPlayExchangeImpossible;
		SceneName nextScene = SceneName.HomeScene;
		// Status 1 (not enough hearts) and 3 (already complete) return to the event top, while 2
		// (event over) and 4 (cannot play) return to the event list. Any other code keeps the
		// cannot-play message and goes to the home scene.
		switch(playStatus)
		{
			case 1:
				// ハート不足
				eventMessage = Message.GachaPlayExchangeLackHeart;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case 2:
				// イベント終了
				eventMessage = Message.GachaPlayExchangeEventOver;
				nextScene = SceneName.GachaEventListScene;
				break;
			case 3:
				// コンプリート済み
				eventMessage = Message.GachaPlayExchangeAlreadyComplete;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case 4:
				// プレイ不可
				eventMessage = Message.GachaPlayExchangeImpossible;
				nextScene = SceneName.GachaEventListScene;
				break;
		}
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton( Message.OK, delegate()
			{
				// 次の画面に遷移
				StartCoroutine(CommonSceneManager.LoadScene(nextScene));
			});
		// The OK button and the popup's close callback both load the same nextScene.
		CommonPopupManager.ShowSmallPopupMessage(eventMessage,delegate(){
			// 次の画面に遷移
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		},20,format,false,false,"[0e1438]");
	}


	/// <summary>
	/// 閉じる処理
	/// </summary>
	public void OnCloseButton()
	{
		// 既に閉じる処理が呼ばれている場合は処理を行わない
		if(isClose)
		{
			return;
		}

		CommonPopupManager.ClosePopup();
		isClose = true;
	}
}
