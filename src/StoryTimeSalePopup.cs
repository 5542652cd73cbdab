/*
 * Drives a time-limited story sale popup. It loads the sale data through TimeSaleDao and fills
 * either the sale panel or the expired panel, then counts down the remaining time each frame from
 * the server-supplied clock. The countdown waits on isStartTimeLimit, which only SetPanel clears,
 * and stops once isTimeOut is set. Pressing purchase fetches an exchange item id and opens a
 * coupon or plain exchange popup; its close callback, CloseCheck, opens the story detail and
 * refreshes the home sale icon once the story is owned. isOpenPopup, set by the purchase button,
 * suppresses the fade-in if the sale expires meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;


public class StoryTimeSalePopup: MonoBehaviour

{

	/// <summary>
	/// Story id the popup shows; it is overwritten from TimeSaleDao data on each load and sent to
	/// the exchange item API.
	/// </summary>
	private int gstoryId;
	private MTitleDto mTitleDto;
	private System.DateTime limitTime;
	/// <summary>
	/// Parsed from the server's string and then advanced locally in Update, so the countdown does
	/// not read the device clock.
	/// </summary>
	private System.DateTime nowTime;
	private System.TimeSpan diffTime;
	[SerializeField] UILabel TimeText;
	/// <summary>
	/// Set once the countdown crosses the limit; after that Update does nothing more.
	/// </summary>
	private bool isTimeOut;
	[SerializeField] GameObject salePopup;
	[SerializeField] GameObject closePopup;
	/// <summary>
	/// True from the purchase button until CheckHomeSaleFlag finishes; while true, expiry skips the
	/// fade-in animation.
	/// </summary>
	private bool isOpenPopup = false;
	/// <summary>
	/// Stays true until SetPanel has parsed both times, so Update never counts down from unset
	/// DateTime values.
	/// </summary>
	private bool isStartTimeLimit;
	void Awake()
	{
		isTimeOut = false;
		isOpenPopup = false;
		isStartTimeLimit = true;
        // The sale panel is visible by default; the closed panel appears only for a missing story
        // id or on timeout.
        salePopup.SetActive(true);
        closePopup.SetActive(false);
    }
	
	public void ShowStoryTimeSale(int gstory = 0)
	{
		// The passed id only lasts until loading finishes; ShowStoryTimeSalePopupTask replaces it
		// with the id from the loaded sale data.
		this.gstoryId = gstory;
		// Reset runs before the load in Show, whereas OneShowTimeSale skips both and reads
		// whatever TimeSaleDao already holds.
		TimeSaleDao.Reset();
		Show();
	}

	public void OneShowTimeSale()
	{
		OneShowStoryTimeSalePopupTask();
	}

	private void OneShowStoryTimeSalePopupTask()
	{
		// A zero id from the data makes SetPanel show the closed panel.
		this.gstoryId = (TimeSaleDao.TimeSaleData.GstoryId != 0) ? TimeSaleDao.TimeSaleData.GstoryId : 0;
		SetPanel(gstoryId);
	}

	public void Show()
	{
		StartCoroutine(ShowStoryTimeSalePopupTask());
	}

	private IEnumerator ShowStoryTimeSalePopupTask()
	{
		// Waits for the sale data before reading it; SetPanel reads TitleId, times and names from
		// the same data.
		yield return StartCoroutine(TimeSaleDao.Using());

		this.gstoryId = (TimeSaleDao.TimeSaleData.GstoryId != 0) ? TimeSaleDao.TimeSaleData.GstoryId : 0;
		SetPanel(gstoryId);
	}

	private IEnumerator LoadStoryTimeSaleTask()
	{
		yield return StartCoroutine(TimeSaleDao.Using());
	}

	public void SetPanel(int gstoryId)
	{
		// A zero or negative id means no active sale: only the closed panel's texts are filled and
		// shown, and the countdown never starts because isStartTimeLimit stays true.
		if(gstoryId <= 0)
		{
			SetClosePanel();
			salePopup.SetActive(false);
			closePopup.SetActive(true);
			return;
		}			
		// Title colours come from the master title record for the sale's TitleId.
		mTitleDto = MasterDao.MTitleDao.GetDto(TimeSaleDao.TimeSaleData.TitleId);
		transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().text = "";
		transform.Find("SalePopup/TitleBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		transform.Find("SalePopup/MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		transform.Find("SalePopup/StoryPurchaseButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		transform.Find("SalePopup/TimeLimitLabel").GetComponent<UILabel>().color = Color.black;
		transform.Find("SalePopup/Caution-1").GetComponent<UILabel>().color = Color.black;
		transform.Find("SalePopup/Caution-2").GetComponent<UILabel>().color = Color.black;
		transform.Find("SalePopup/TitleMainLabel").GetComponent<UILabel>().color = Color.black;
		TimeText.color = new Color(0.81f,0.32f,0.59f,1f);
		var child_StoryPurchaseButton = transform.Find("SalePopup/StoryPurchaseButton");
		child_StoryPurchaseButton.gameObject.GetComponent<UISprite>().color = new Color(0.81f,0.32f,0.59f,1f);
		child_StoryPurchaseButton.Find("Label").GetComponent<UILabel>().text = Message.TimeSaleLabelPurchase;

		// The coupon balloon is only switched on here when coupons exist; nothing in this class
		// switches it off.
		if(TimeSaleDao.CouponInfoList.Count != 0)
		{
			child_StoryPurchaseButton.Find("CouponBallon/Label").GetComponent<UILabel>().text = Message.CouponStoryBalloon;
			child_StoryPurchaseButton.Find("CouponBallon").gameObject.SetActive(true);
		}

		// The image loads asynchronously; the Loading indicator stays visible until the callback
		// assigns the texture.
		StartCoroutine(
			CommonWebRequest.Texture(MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl, (Texture2D texture) => {
				transform.Find("SalePopup/StoryImageBase/Loading").gameObject.SetActive(false);
				transform.Find("SalePopup/StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
			}
		));

		// Both times are parsed with the invariant culture, so the server's format reads the same
		// under every device locale.
		nowTime = System.DateTime.Parse(TimeSaleDao.TimeSaleData.NowTime, CultureInfo.InvariantCulture);
		limitTime = System.DateTime.Parse(TimeSaleDao.TimeSaleData.TimeSaleLimit, CultureInfo.InvariantCulture);
		var timeDiff = limitTime - nowTime;
		// From here on Update advances nowTime and refreshes TimeText every frame.
		isStartTimeLimit = false;

		transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().text = TimeSaleDao.TimeSaleData.GstoryName;
		transform.Find("SalePopup/MessageLabel").GetComponent<UILabel>().text = string.Format(Message.StoryClearPopupMessage2, TimeSaleDao.TimeSaleData.ChapterName);
		transform.Find("SalePopup/TimeLimitLabel").GetComponent<UILabel>().text = Message.TimeSaleEndLabel;
		transform.Find("SalePopup/Caution-1").GetComponent<UILabel>().text = Message.TimeSaleCautionLabel1st;
		transform.Find("SalePopup/Caution-2").GetComponent<UILabel>().text = Message.TimeSaleCautionLabel2nd;
		transform.Find("SalePopup/TitleMainLabel").GetComponent<UILabel>().text = Message.TimeSaleTitleLabel;
		// Only the Hours, Minutes and Seconds parts are shown, so whole days drop out: 1 day 2 h 3
		// m 4 s displays as 02:03:04.
		TimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);
		// Fills the closed panel now too, so it is ready when the countdown later swaps panels.
		SetClosePanel();
	}

	public void SetClosePanel()
	{
		transform.Find("ClosePopup/MessageLabel").GetComponent<UILabel>().color = Color.black;
		transform.Find("ClosePopup/CautionLabel1st").GetComponent<UILabel>().color = Color.black;
		transform.Find("ClosePopup/CautionLabel3rd").GetComponent<UILabel>().color = Color.black;
		transform.Find("ClosePopup/MessageLabel").GetComponent<UILabel>().text = Message.TimedOutSaleLabel;
		transform.Find("ClosePopup/CautionLabel1st").GetComponent<UILabel>().text = Message.TimeSaleCautionLabel1st;
		transform.Find("ClosePopup/CautionLabel3rd").GetComponent<UILabel>().text = Message.TimeSaleCautionLabel3rd;
	}

	public void OnStoryPurchaseButton()
	{
	    // Marks the purchase flow as open, so a timeout during it swaps panels without the fade.
	    this.isOpenPopup = true;
	    // The session flag stays 1 until OnCloseButton clears it.
	    SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 1);
	    StartCoroutine(ShowExchangePopup());
	}

	private IEnumerator ShowExchangePopup()
	{
	    var param = new Dictionary<string, object>
	    {
	        { "m_gstory_id", this.gstoryId }
	    };
	    var responseData = "";
	    yield return CommonWebRequest.Api("/api/get_exchange_item_id_api.php", param, response => responseData = response,true);

	    // An empty response, including one where the callback never ran, ends the flow without
	    // opening any popup.
	    if (string.IsNullOrEmpty(responseData))
	    {
	        yield break;
	    }

	    var data = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
	    // The exchange item id is read from the response's m_gstory_id field.
	    var exchangeItemId = Convert.ToInt32(data["m_gstory_id"]);

		EventLogDao.SetExchageRoute(EventLogDao.ROUTE_STORY_TIME_SALE_POPUP);

		// With coupons, the coupon exchange popup is used and its close callback also closes this
		// popup; otherwise OnExchangePopup's callback closes this popup only when the story was
		// bought.
		if(TimeSaleDao.CouponInfoList.Count != 0)
		{
		    var saleStoryButton = 6;

		    var exchangeCouponPopup = CommonPopupManager.ShowPopup(
		    Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"),
		    () => {
		        this.CloseCheck();
		        this.OnCloseButton();
		    }).GetComponent<GstoryExchangeCouponPopup>();

		    exchangeCouponPopup.SetLayout(exchangeItemId, this.gstoryId, saleStoryButton, 0, false);
		}
		else
		{
		    OnExchangePopup(exchangeItemId);
		}
	}




	public void OnExchangePopup(int exchangeItemId)
	{
	   GameObject popup = CommonPopupManager.ShowPopup(
	       Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
	       () => {
	           this.CloseCheck();
	       });
	   popup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, 0);
	}

	/// <summary>
	/// Clears both exchange flags before closing the top popup.
	/// </summary>
	public void OnCloseButton()
	{
		SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);
		SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
		CommonPopupManager.ClosePopup();
	}

	void CloseCheck()
	{
		// Acts only when the user now owns the story; otherwise the sale popup stays open.
		if(UserDao.isGstoryPurchase(gstoryId))
		{
			OnCloseButton();
			EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_TIME_SALE_POPUP);
			CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
				null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
			// Resetting HomeDao and reloading the home data lets the sale icon reflect the
			// purchase.
			HomeDao.Reset();
			StartCoroutine(
				CheckHomeSaleFlag()
			);
		}
	}

	private IEnumerator CheckHomeSaleFlag()
	{
		HomeCommonDao.ReConnect();
		yield return StartCoroutine(HomeCommonDao.Using());
		// When no time-sale stories remain, the home SaleButton is hidden and the icon grid
		// repositioned to close the gap.
		if (UserDao.TimeSaleGstoryList.Count <= 0)
		{
			GameObject.Find("UIRoot/MainCamera/IconButtonGroup/Grid/SaleButton").gameObject.SetActive(false);
			GameObject.Find("Controller").gameObject.GetComponent<HomeSceneController>().RepositionIconGroup();
		}
		// isOpenPopup is reset only here, so it stays true after an exchange popup closes without
		// a purchase.
		isOpenPopup = false;
	}

	private void SetTimeOutAnimation()
	{
		if(!isOpenPopup)
		{
			// ClosePanel stays hidden during the 0.7 s fade from alpha 0 to 1 and reappears when
			// the tween finishes.
			transform.Find("ClosePanel").gameObject.SetActive(false);
			var tween = this.gameObject.AddComponent<TweenAlpha>();
			tween.from = 0;
			tween.to   = 1;
			tween.duration = 0.7f;
			tween.style = UITweener.Style.Once;
			EventDelegate.Set(tween.onFinished, delegate() {
				transform.Find("ClosePanel").gameObject.SetActive(true);
			});
		}			
        // The panels swap whether or not the fade ran.
        salePopup.SetActive(false);
        closePopup.SetActive(true);
    }	


	void Update()
	{
		if(!isTimeOut)
		{
			if(!isStartTimeLimit)
			{
				// Adds each frame's elapsed seconds to the server time, e.g. about 0.016 s per
				// frame at 60 fps.
				nowTime += System.TimeSpan.FromSeconds(1 * Time.deltaTime);
				var timeDiff = limitTime - nowTime;
				TimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);
				// TotalHours turns negative as soon as the limit passes; -1 s is about -0.0003 h,
				// which triggers the one-time switch.
				if(timeDiff.TotalHours < 0)
				{
					isTimeOut = true;
					SetTimeOutAnimation();
				}
			}
		}

	}	
}
