/*
 * Lets the user gift the current story to another user by support ID. The entry panel takes the
 * ID, a server lookup returns the recipient's profile, cost and expiry, and a confirm panel shows
 * them before the gift request is sent. The lookup results live in static fields, so every
 * instance shares them and they keep their values between openings. ShowConfirmPopup and
 * OnTapSendButton read whatever the last GetGiftUserInfo stored. Awake must run before ShowPopup,
 * and ShowPopup must run before OnTapConfirm reads the support ID label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolteDor;

public class GiftPopup : MonoBehaviour
{
	private  Transform gift;
	private  Transform confirm;
	private UILabel mTopLabel;
	private  UILabel mMessageLabel;
	private  UILabel supportId;
	private  UIInput supportIdInput;

	/// <summary>
	/// Static lookup results, written by GetGiftUserInfo (receiveUserId also by OnTapConfirm and
	/// ShowPopup); they keep their values after the popup closes.
	/// </summary>
	private static string receiveUserId = "";
	private static string receiveUserLastName = "";
	private static string receiveUserFirstName = "";
	private static string receiveUserNickName = "";
	private static int receiveUserBirthDay = 0;
	private static int exchangePoint = 0;
	private static string expiredDate = "";
	private static bool checkResult = false;
	private static bool checkSale = false;

	private void Awake()
	{
		mTopLabel = transform.Find("TopLabel").GetComponent<UILabel>();
		mMessageLabel = transform.Find("MessageLabel").GetComponent<UILabel>();
		gift = transform.Find("Gift");
		confirm = transform.Find("Confirm");
	}


	/// <summary>
	/// Fills the entry panel's labels and caches the support ID label; only receiveUserId is
	/// cleared, the other cached lookup values stay as they were.
	/// </summary>
	public void ShowPopup()
	{
		mTopLabel.text = Message.TopLabelGift;
		mMessageLabel.text = Message.MessageLabelGift;
		transform.Find("Gift/SupportIdInput/TitleSupportId").GetComponent<UILabel>().text = Message.TitleSupportId;
		transform.Find("Gift/Button/Label").GetComponent<UILabel>().text = Message.ConfirmButtonLabel;
		transform.Find("Gift/Notice/SubjectLabel").GetComponent<UILabel>().text = Message.NoticeSubjectLabel;
		transform.Find("Gift/Notice/DetailLabel").GetComponent<UILabel>().text = Message.NoticeDetailLabel;
		supportId = transform.Find("Gift/SupportIdInput/LabelSupportId").GetComponent<UILabel>();
		supportIdInput = transform.Find("Gift/SupportIdInput/LabelSupportId").GetComponent<UIInput>();

		receiveUserId = "";
		gift.gameObject.SetActive(true);
	}

	public void ShowConfirmPopup()
	{
		// checkResult comes from the server's check_result field; when it is false the panels stay
		// as they are and the support ID error shows instead.
		if (checkResult == true)
		{
			mTopLabel.text = Message.TopLabelConfirm;
			mMessageLabel.text = Message.MessageLabelConfirm;
			confirm.Find("FProfile/Subject").GetComponent<UILabel>().text = Message.FProfileSubjectLabel;
			confirm.Find("FProfile/Detail").GetComponent<UILabel>().text = string.Format(Message.FProfileDetailLabel, receiveUserNickName, receiveUserFirstName, receiveUserLastName);
			confirm.Find("GiftStory/Subject").GetComponent<UILabel>().text = Message.GiftStorySubjectLabel;
			confirm.Find("GiftStory/Detail").GetComponent<UILabel>().text = string.Format(Message.GiftStoryDetailLabel, StoryDetailDao.GStoryinfo.TitleName, StoryDetailDao.GStoryinfo.GstoryName);
			confirm.Find("UseCoins/Subject").GetComponent<UILabel>().text = Message.UseCoinsSubjectLabel;
			confirm.Find("UseCoins/Detail").GetComponent<UILabel>().text = string.Format(Message.UseCoinsDetailLabel, exchangePoint, UserDao.TotalPoint);
			confirm.Find("UseCoins/Exception").GetComponent<UILabel>().text = string.Format(Message.UseCoinsSaleDetailLabel);
			confirm.Find("ExpiredDate/Subject").GetComponent<UILabel>().text = Message.ExpiredDateSubjectLabel;
			confirm.Find("ExpiredDate/Detail").GetComponent<UILabel>().text = expiredDate;
			confirm.Find("Button/Label").GetComponent<UILabel>().text = Message.SendButtonLabel;
			// The sale notice row is turned on when attention_flag was true; nothing in this
			// method turns it off.
			if ( checkSale == true ) {
			  confirm.Find("UseCoins/Exception").gameObject.SetActive(true);	  
			}
			gift.gameObject.SetActive(false);
			confirm.gameObject.SetActive(true);
		}else{
			CommonPopupManager.ShowSmallPopupMessage(Message.SupportIdErrorMessage, null);	
		}
	}

	public void OnTapConfirm()
	{
		string _supportId = supportId.text;
		if (string.IsNullOrEmpty(_supportId))
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.SupportIdNotInputMessage, null);
			return;
		}
		// The ID must start with a digit and have at least two characters, all ASCII letters or
		// digits: "1ab2" passes, while "ab12" and "7" fail.
		if (Regex.Match(_supportId, "^[0-9][a-zA-Z0-9]+$").Success)
		{
			// Both the entered ID and the stored own UID go through EncryptUtility.Decode before
			// comparing, so a matching pair refuses gifting to oneself.
			if (EncryptUtility.Decode(_supportId) == EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)))
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.OwnSupportIdErrorMessage, null);
				return;
			}
			receiveUserId = _supportId;
			StartCoroutine(GetInfo());
		}
		else
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.SupportIdErrorMessage, null);
		}
	}

	public void OnTapSendButton()
	{
		// With 30 points and a cost of 50, 30 < 50 so the shortage dialog opens instead of
		// sending; exactly enough points goes straight to SendGift.
		if (UserDao.TotalPoint < exchangePoint)
		{
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.Yes, () =>
			{
				// Yes opens the shop; when it closes, the top popup is closed and the confirm
				// panel is rebuilt from the cached static values, so the balance line shows the
				// new total.
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () =>
				{
					CommonPopupManager.ClosePopup();
					ShowConfirmPopup();
				});
			}, Message.Close, () =>
			{
				CommonPopupManager.ClosePopup();
			});
			CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeShort, null, 20, format);
		}
		else
		{
			SendGift();
		}
	}

	/// <summary>
	/// Waits for the lookup to finish before building the confirm panel, so ShowConfirmPopup sees
	/// the values just received.
	/// </summary>
	IEnumerator GetInfo()
	{
		yield return StartCoroutine(GetGiftUserInfo());
		ShowConfirmPopup();
	}

	IEnumerator GetGiftUserInfo()
	{
		string responseData = "";
		IDictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("receive_user_id", receiveUserId);
		postData.Add("exchange_item_id", StoryDetailDao.GStoryinfo.ExchangeItemId);
		IEnumerator request = CommonWebRequest.Api("/api/get_gift_user_info.php", postData, response =>
		{
			responseData = response;
		});
		// Steps the request enumerator by hand, waiting one frame between steps; the callback sets
		// responseData during one of these steps.
		while (request.MoveNext())
		{
			yield return null;
		}
		// Each key below is read with a direct indexer and a cast, so the response needs all of
		// them with these types; birthday and exchange_point go through Convert.ToInt32.
		Dictionary<string, System.Object> userInfo = MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
		receiveUserLastName = (string)userInfo["last_name"];
		receiveUserFirstName = (string)userInfo["first_name"];
		receiveUserNickName = (string)userInfo["nickname"];
		receiveUserBirthDay = Convert.ToInt32(userInfo["birthday"]);
		exchangePoint = Convert.ToInt32(userInfo["exchange_point"]);
		expiredDate = (string)userInfo["expired_date"];
		checkResult = (bool)userInfo["check_result"];
		checkSale = (bool)userInfo["attention_flag"];
	}

	public  void SendGift()
	{
		IDictionary<string, object> postData = new Dictionary<string, object>();
		postData.Add("receive_user_id", receiveUserId);
		// This endpoint receives the item id under m_exchange_item_id, whereas the lookup request
		// uses exchange_item_id.
		postData.Add("m_exchange_item_id", StoryDetailDao.GStoryinfo.ExchangeItemId);

		StartCoroutine(CommonWebRequest.Api("/api/post_gift_api.php", postData, response =>
		{
			var json = MiniJson.Deserialize(response) as Dictionary<string, System.Object>;
			bool exchangeResult = (bool)json["exchange_result"];
			// Both outcomes close the top popup first, then show either the completion popup or
			// the possession error.
			if (exchangeResult)
			{
				CommonPopupManager.ClosePopup();
				ShowGiftCompletePopup();
			}
			else
			{
				CommonPopupManager.ClosePopup();
				CommonPopupManager.ShowSmallPopupMessage(Message.PossessionErrorMessage, null);
			}
		}));
	}

	public  void ShowGiftCompletePopup()
	{
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftCompletePopup"), null);
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	public void OnGiftHelp()
	{
		CommonPopupManager.ShowPopup(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl("/webview/gift_help.php");
	}
}
