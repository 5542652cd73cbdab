/*
 * Offers ways to unlock one story: with points through the exchange popup, with a member ticket,
 * or through a bundle. SetData must be called first, because it loads the story's master record
 * and bundle list, labels the buttons, sets how the ticket button looks and logs the popup view.
 * Each child popup opened here calls CloseCheck when it closes. This popup therefore closes itself
 * once the story counts as purchased, and otherwise stays open for another choice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GstoryExchangePopup : MonoBehaviour
{
	private bool isClose = false;
	private MGstoryDto mGstoryDto;

	/// <summary>
	/// Home layout type used to look up the bundle see-more layout when there is not exactly one
	/// bundle.
	/// </summary>
	private int bundleLayoutType = 8;
	private IList<MBundleGetItemDto> bundleList = new List<MBundleGetItemDto>();

	public void SetData(int gstoryId)
	{
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.ExchangeGstoryMessage;
		mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		// bundleList becomes null when the bundle master is absent; OnTapBundleButton treats null
		// the same as any count other than one.
		bundleList = (MasterDao.MBundleGetItemDao == null)? null : MasterDao.MBundleGetItemDao.GetDtoBundleList(mGstoryDto.GstoryId);

		transform.Find("StoryTitleLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryName,mGstoryDto.Name);
		transform.Find("PointButton/Label").GetComponent<UILabel>().text = Message.ExchangeGstoryUsePoint;
		//会員プランのみの場合はチケットからアンロックの判定が変わる
		if (MasterDao.FunctionDao.isEnableNewSubscription())
		{
			transform.Find("TicketButton/Label").GetComponent<UILabel>().text = Message.ExchangeGstoryUseTicketNew;
		}
		else
		{
			transform.Find("TicketButton/Label").GetComponent<UILabel>().text = Message.ExchangeGstoryUseTicket;
		}


		bundleSwitch();
		noSubscriptionExchangeSwitch();


		// For story id 42 this gives "|story=42|".
		string log_param = "|story=" + mGstoryDto.GstoryId + "|";
		//ポップアップ表示ログ
		StartCoroutine(EventLogDao.DoEventLogAPI(
			EventLogDao.ACTION_POPUP_VIEW,
			SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
			"GstoryExchangePopup",
			"",
			log_param
		));
	}

	public void OnCloseButton()
	{
		// The flag makes repeated calls, such as a tap followed by CloseCheck, close only one
		// popup.
		if (isClose) { return; }
		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	public void OnPointButton()
	{
		StartCoroutine(ShowExchangePopup());
	}

	IEnumerator ShowExchangePopup()
	{
		//ポイント交換ポップアップ表示において交換方法「ポイント」,遷移もとXXの表示用にgstoryIdからexchange_item_idを取得する
		IDictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("m_gstory_id" , mGstoryDto.GstoryId);
		string responseData = "";
		yield return CommonWebRequest.Api("/api/get_exchange_item_id_api.php", postData, response =>
		{
			responseData = response;
		});

		// An empty response stops here without opening anything.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		var json = MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
		// The id handed to ExchangePopup is read from the response's m_gstory_id field and passed
		// with 0 as the second argument.
		int exchangeItemId = Convert.ToInt32(json["m_gstory_id"]);


		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), ()=>{
			CloseCheck();
		}).GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, 0);
	}

	public void OnTicketButton()
	{
		// Stories flagged 1 cannot be unlocked with tickets; noSubscriptionExchangeSwitch only
		// greys the button for them, so taps still arrive here and this notice explains why.
		if (mGstoryDto.NoSubscriptionExchangeFlag == 1) {
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.OK, () =>
			{
				CommonPopupManager.ClosePopup();
			});

			CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, null, 20, format);
			return;
		}

		//2020/12/08 月会費システムの場合遷移先を変える	
		if (0 < UserDao.SubscriptionContinuedMonths)
		{
			// Subscribers with no tickets left get the limit message; those with at least one get
			// the ticket confirmation popup.
			if (UserDao.MemberStoryTicket <= 0)
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit, null);
			}
			else
			{
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeTicketPopup"), ()=>{
					CloseCheck();
				}).GetComponent<GstoryExchangeTicketPopup>().SetData(mGstoryDto.GstoryId);
			}
		}
		else
		{
			// Non-subscribers are sent to the shop on its subscribe tab, and the small shop
			// variant is used while ClearPopupScene is active.
			SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
			string shopPopupPath = "Prefabs/Popup/Shop/ShopPopup";
			if (SceneName.ClearPopupScene.ToString() == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
			{
				SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
				shopPopupPath = "Prefabs/Popup/Shop/ShopSmallPopup";
			}

			CommonPopupManager.ShowPopup(Resources.Load<GameObject>(shopPopupPath), null);
		}
	}

	IEnumerator ExecTicketUseApi()
	{
		IDictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("m_gstory_id" , mGstoryDto.GstoryId);
		postData.Add("push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString());
		string responseData = "";
		yield return CommonWebRequest.Api("/api/post_ticket_use_api.php", postData, response =>
		{
			responseData = response;
		});

		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		var json = MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;

		int status = Convert.ToInt32(json["status"]);
		// Status 1 means the ticket limit was reached; any other status shows nothing here before
		// CloseCheck.
		if (status == 1)
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit, null);
		}
		CloseCheck();
	}


	//「XXXへ」ボタンの表示切り替え
	public void bundleSwitch()
	{
		// The bundle button is hidden unconditionally here.
		transform.Find("BundleButton").gameObject.SetActive(false);
	}

	public void OnTapBundleButton()
	{
	//現状スペック的にバンドルリスト選択ではなく、バンドル詳細へ飛ばすのでlistが１の場合の動作しか想定しない
		if(bundleList!= null && bundleList.Count == 1)
		{
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), ()=>{
				CloseCheck();
			}).GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleList[0].BundleId);
		}
		else
		{
			var bundleLayoutId = HomeDao.MHomeLayoutDao.GetDtoListLayoutType(bundleLayoutType).HomeLayoutId;
			var bundleSeeMorePopupId = HomeDao.MHomeLayoutDao.GetDtoListLayoutType(bundleLayoutType).PopupId;
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), ()=>{
				CloseCheck();
			}).GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(bundleLayoutId, bundleSeeMorePopupId, bundleList);
		}
	}


	//「チケットを使って解除するボタン」の表示切り替え
	public void noSubscriptionExchangeSwitch()
	{
		//2020/12/15 	チケット非対象話ならチケットボタンの表示を切り替え
		if (mGstoryDto.NoSubscriptionExchangeFlag == 1)
		{
			transform.Find("TicketButton").GetComponent<UISprite>().color = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().hover = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().pressed = Color.gray;
		}
		//会員プランのみの場合はチケットからアンロックの判定が変わる、会員でないのでアンロック不可
		if (MasterDao.FunctionDao.isEnableNewSubscription() && UserDao.SubscriptionContinuedMonths <= 0)
		{
			transform.Find("TicketButton").GetComponent<BoxCollider>().enabled = false;
			transform.Find("TicketButton").GetComponent<UISprite>().color = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().hover = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().pressed = Color.gray;
		}
	}


	private void CloseCheck()
	{
		// Closes only when the story is now purchased; a cancelled or failed exchange leaves this
		// popup open.
		if (UserDao.isGstoryPurchase(mGstoryDto.GstoryId)) { OnCloseButton(); }
	}
}
