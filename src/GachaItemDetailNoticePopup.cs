/*
 * Fills a notice popup in one of two layouts and wires its open button to match.
 * NOTICE_TYPE_NOMEMBER shows a membership message, and its button opens the shop on the
 * subscription tab. Any other type shows a message naming a character, and its button opens the
 * room character list popup. The close handler calls CommonPopupManager.ClosePopup at most once
 * per instance.
 */
using UnityEngine;
using SolteDor;

public class GachaItemDetailNoticePopup : MonoBehaviour
{
	/** 通知タイプ：会員プッシュ*/
	public const int NOTICE_TYPE_NOMEMBER = 1;
	/** 通知タイプ：未リリースプッシュ*/
	public const int NOTICE_TYPE_NORELEASE = 2;

	/// <summary>
	/// Set after the first close, so repeated taps do not call ClosePopup again.
	/// </summary>
	private bool isClose;

	/// <summary>
	/// 通知ポップアップを表示
	/// </summary>
	public void ShowPopup(int noticeType, int charaId = 0)
	{
		// Only NOTICE_TYPE_NOMEMBER takes this branch. NOTICE_TYPE_NORELEASE and any other value
		// fall to the character branch, which is the only one that uses charaId.
		if(noticeType == NOTICE_TYPE_NOMEMBER)
		{
			transform.Find("Header").GetComponent<UILabel>().text = Message.GachaItemDetailNoticeNoMemberHeader;
			transform.Find("Message").GetComponent<UILabel>().text = Message.GachaItemDetailNoticeNoMemberMessage;

			EventDelegate ev = new EventDelegate(this, "OnShopButton");
			transform.Find("OpenButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			transform.Find("OpenButton/Label").GetComponent<UILabel>().text = Message.MyRoomStatusMessageMonthlyAccessPass;
		}
		else
		{
			// An unknown charaId or an empty master name leaves charaName empty, so the header is
			// formatted with an empty string instead of failing.
			string charaName = "";
			MCharaDto charaDto = MasterDao.MCharaDao.GetDto(charaId);
			if(charaDto != null && !string.IsNullOrEmpty(charaDto.Name))
			{
				charaName = charaDto.Name;
			}
			transform.Find("Header").GetComponent<UILabel>().text = string.Format(Message.GachaItemDetailNoticeHeader, charaName);
			transform.Find("Message").GetComponent<UILabel>().text = Message.GachaItemDetailNoticeMessage;

			EventDelegate ev = new EventDelegate(this, "OnCharaListPopup");
			transform.Find("OpenButton").GetComponent<UIEventTrigger>().onClick.Add(ev);
			transform.Find("OpenButton/Label").GetComponent<UILabel>().text = Message.MyRoomCharaListPopupHeaderLabel;
		}
	}

	/// <summary>
	/// オープンボタン：ショップ画面へ遷移
	/// </summary>
	public void OnShopButton()
	{
		// The subscription tab is written under SHOP_POPUP_TAB before the shop popup is shown.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		// The callback given with the shop popup checks membership again when it runs. It loads
		// the event item list scene only if the user has become a subscription member.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () => {
			// 会員になった場合はアイテム一覧へ遷移
			if(UserDao.IsSubscriptionMember())
			{
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
			}
		});
	}

	/// <summary>
	/// オープンボタン：キャラクター一覧ポップアップ表示
	/// </summary>
	public void OnCharaListPopup()
	{
		GameObject popup = (GameObject)CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null);
		popup.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
	}

	/// <summary>
	/// OK：閉じる処理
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
