/*
 * Confirms spending a member story ticket on one story and runs the unlock request. SetData must
 * be called first to load the story's master record and label the popup. The exchange button calls
 * the ticket-use API, reports the ticket limit, or sends non-subscribers to the shop. After a
 * request that returns a response, the ticket count is redrawn, and the popup closes itself if the
 * story is now purchased.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GstoryExchangeTicketPopup : MonoBehaviour
{
	private bool isClose = false;
	private MGstoryDto mGstoryDto;

	public void SetData(int gstoryId)
	{
		mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.ExchangeMessage;
		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.Exchange;
		transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
		transform.Find("StoryTitleLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryName,mGstoryDto.Name);
		transform.Find("TicketLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryTicketCount,UserDao.MemberStoryTicket);
		SetText();	
	}
	/// <summary>
	/// Redraws the ticket count from UserDao, so after a request it shows the count then held.
	/// </summary>
	private void SetText(){
		transform.Find("TicketLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryTicketCount,UserDao.MemberStoryTicket);
	}

	public void OnCloseButton()
	{
		// Guards so a second call, such as CloseCheck after a manual close, does not close another
		// popup.
		if (isClose) { return; }
		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	public void OnExchangeButton()
	{
		//2020/12/08 復本月会費システムの場合遷移先を変える	
		if (0 < UserDao.SubscriptionContinuedMonths)
		{
			// A count of zero or below stops here with the limit message, before any request is
			// made.
			if (UserDao.MemberStoryTicket <= 0)
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit, null);
			}
			else
			{
				//解除を実行する
				StartCoroutine(ExecTicketUseApi());
			}
		}
		else
		{
			SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
			string shopPopupPath = "Prefabs/Popup/Shop/ShopPopup";
			if (SceneName.ClearPopupScene.ToString() == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
			{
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

		// An empty response ends the coroutine without refreshing the count or closing.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		var json = MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;

		int status = Convert.ToInt32(json["status"]);
		// Status 0 is a successful unlock: the home tab is reset on the home scene, a tap log is
		// posted when a buy route was recorded, and a ticket exchange event is sent.
		if (status == 0)
		{
			// This local flag, separate from the field of the same name, holds the coroutine until
			// the success message's callback runs.
			bool isClose = false;
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
			{
				HomeSceneController.Singleton().ResetHomeTab();
			}

			if (SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0) != 0)
			{
				StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapBuyRouteExchangeTicket, SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0), mGstoryDto.GstoryId) , LogCallDao.LOG_TYPE.TAPLOG, 1.0f));
			}

			StartCoroutine(EventLogDao.SendExchangeEvent(
				mGstoryDto.GstoryId,
				0,
				mGstoryDto.Name,
				EventLogDao.EXCHANGE_TYPE.ticket
			));

			CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ExchangeGstoryUseTicketSuccess, UserDao.MemberStoryTicket), () => {
				isClose = true;
				// When the exchange started from the clear popup flow, the completion flag is set
				// for that flow to read.
				if( SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG , 0 ) == 1){
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG,1);
				}
			});
			while (isClose == false)
			{
				yield return null;
			}
		}
		else if (status == 1)
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit, null);
		}
		else if (status == 2)
		{
			// Status 2 is also treated as success, but it skips the logs and the clear-popup flag.
			bool isClose = false;
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
			{
				HomeSceneController.Singleton().ResetHomeTab();
			}
			CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ExchangeGstoryUseTicketSuccess, UserDao.MemberStoryTicket), () => {
				isClose = true;
			});
			while (isClose == false)
			{
				yield return null;
			}
		}
		else if (status == 3)
		{
			// Status 3 means the story cannot be unlocked with tickets.
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.OK, () =>
			{
				CommonPopupManager.ClosePopup();
			});
			CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, null, 20, format);
		}
		// Runs after any status, including unknown ones, and only once any success message has
		// been dismissed.
		SetText();	
		CloseCheck();
	}

	private void CloseCheck()
	{
		if (UserDao.isGstoryPurchase(mGstoryDto.GstoryId)) { OnCloseButton(); }
	}
}
