/*
 * Offers a bonus chance for a gacha series. ShowPopup loads the offer through MyRoomBonusChanceDao
 * and fills the labels from it, and the join button opens the shop on its subscription tab.
 * Cancelling asks for confirmation, then posts a reject request and moves to the gacha event
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyRoomBonusChancePopup : MonoBehaviour
{
	public int gachaSeriesId;

	private UILabel message1;

	private UILabel message2;

	private UILabel boxLabel;

	private int rejectFlag;

	private void Awake()
	{
		message1 = base.transform.Find("Message1").GetComponent<UILabel>();
		message2 = base.transform.Find("Message2").GetComponent<UILabel>();
		boxLabel = base.transform.Find("Box/Label").GetComponent<UILabel>();
	}

	public void ShowPopup(int gachaId)
	{
		gachaSeriesId = gachaId;
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// Labels are filled only after the DAO coroutine finishes, so they show its loaded counts.
	/// </summary>
	private IEnumerator StartTask()
	{
		yield return StartCoroutine(MyRoomBonusChanceDao.Using(gachaSeriesId));
		SetLabel();
	}

	private void SetLabel()
	{
		message1.text = Message.MyRoomBonusChanceMessage1;
		message2.text = string.Format(Message.MyRoomBonusChanceMessage2, MyRoomBonusChanceDao.BonusFreePlayCount);
		boxLabel.text = string.Format(Message.MyRoomBonusChanceBox, MyRoomBonusChanceDao.BonusHeartNumber);
	}

	public void OnJoinButton()
	{
		// Stored in session so the shop opens on the subscription tab; the shop's callback closes
		// this popup only if the user is now a subscription member.
		SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), delegate
		{
			if (UserDao.IsSubscriptionMember())
			{
				CommonPopupManager.ClosePopup();
			}
		});
	}

	public void OnCancelButton()
	{
		// The left button calls ClosePopup; the right one starts the reject sequence.
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.MyRoomBonusChanceRemindBack, delegate
		{
			CommonPopupManager.ClosePopup();
		}, Message.MyRoomBonusChanceRemindClose, delegate
		{
			StartCoroutine(StartRejectTask());
		});
		CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomBonusChanceRemindMessage, null, 20, format, false, false, "[0e1438]");
	}

	public IEnumerator StartRejectTask()
	{
		// The request finishes first, then the popup closes, the series id is stored for the next
		// scene, and the scene loads.
		yield return CallRejectApi();
		CommonPopupManager.ClosePopup();
		SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, gachaSeriesId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
	}

	public IEnumerator CallRejectApi()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("m_gacha_series_id", gachaSeriesId);
		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/post_bonus_chance_reject_api.php", dictionary, delegate(string response)
		{
			responseData = response;
		});
		// The request enumerator is stepped by hand, one frame per step, while its callback fills
		// responseData.
		while (process.MoveNext())
		{
			yield return null;
		}
		if (!string.IsNullOrEmpty(responseData))
		{
			IDictionary<string, object> dictionary2 = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
			// reject_flag is read only when the response parses to a dictionary holding a non-null
			// value for it.
			if (dictionary2 != null && dictionary2.ContainsKey("reject_flag") && dictionary2["reject_flag"] != null)
			{
				rejectFlag = System.Convert.ToInt32(dictionary2["reject_flag"]);
			}
		}
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
