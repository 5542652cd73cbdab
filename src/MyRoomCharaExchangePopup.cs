/*
 * Confirms spending points on a character item. Awake caches the widgets, Start writes the fixed
 * texts, and ShowMyRoomCharaExchangePopup shows the point balance before and after and wires the
 * exchange button to the item id. Tapping exchange opens ExchangePopup, whose callback closes
 * popups and then opens the character list.
 */
using UnityEngine;

public class MyRoomCharaExchangePopup : MonoBehaviour
{
	private UILabel header;

	private UILabel confirmLabel;

	private UILabel keyTitle;

	private GameObject beforeMyroomKeyCount;

	private GameObject afterMyroomKeyCount;

	private GameObject arrowSprite;

	private UILabel exchangeButtonLabel;

	private UILabel cancelButtonLabel;

	private GameObject shortageInfoLabel;

	private GameObject pointInfoObject;

	private GameObject exchangeButton;

	private GameObject cancelButton;

	private void Awake()
	{
		header = base.transform.Find("Label").GetComponent<UILabel>();
		confirmLabel = base.transform.Find("ConfirmLabel").GetComponent<UILabel>();
		pointInfoObject = base.transform.Find("Point").gameObject;
		keyTitle = pointInfoObject.transform.Find("Title/Label").GetComponent<UILabel>();
		beforeMyroomKeyCount = pointInfoObject.transform.Find("BeforeLabel").gameObject;
		afterMyroomKeyCount = pointInfoObject.transform.Find("AfterLabel").gameObject;
		arrowSprite = pointInfoObject.transform.Find("Arrow").gameObject;
		exchangeButton = base.transform.Find("ExchangeButton").gameObject;
		exchangeButtonLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
		cancelButton = base.transform.Find("CancelButton").gameObject;
		cancelButtonLabel = cancelButton.transform.Find("Label").GetComponent<UILabel>();
		shortageInfoLabel = base.transform.Find("ShortageInfoLabel").gameObject;
		// Hidden until a point shortage is found.
		shortageInfoLabel.SetActive(false);
	}

	private void Start()
	{
		header.text = Message.MyRoomCharaExchangeHeaderLabel;
		keyTitle.text = Message.MyRoomCharaExchangeKeyTitleLabel;
		exchangeButtonLabel.text = Message.MyRoomCharaExchangeKeyUseLabel;
		cancelButtonLabel.text = Message.MyRoomCharaExchangeCancelLabel;
	}

	public void ShowMyRoomCharaExchangePopup(int point, int exchangeGetItemId, string itemName)
	{
		confirmLabel.text = string.Format(Message.MyRoomCharaExchangeConfirmLabel, point, itemName);
		beforeMyroomKeyCount.GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaExchangePointLabel, UserDao.TotalPoint.ToString());
		// Balance after the exchange: 50 points for an item costing 80 gives -30, which takes the
		// shortage branch.
		int num = UserDao.TotalPoint - point;
		if (num >= 0)
		{
			afterMyroomKeyCount.GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaExchangePointLabel, num.ToString());
		}
		else
		{
			arrowSprite.SetActive(false);
			afterMyroomKeyCount.SetActive(false);
			// With the after label and arrow hidden, the point block moves up 15 units.
			pointInfoObject.transform.localPosition = new Vector3(pointInfoObject.transform.localPosition.x, pointInfoObject.transform.localPosition.y + 15f, pointInfoObject.transform.localPosition.z);
			shortageInfoLabel.GetComponent<UILabel>().text = Message.MyRoomCharaExchangeShortageLabel;
			shortageInfoLabel.SetActive(true);
		}
		// Wired in both branches, so the exchange button still responds on a shortage.
		SetOnClickEvent(exchangeGetItemId);
	}

	private void OnExchangeButton(int getItemId)
	{
		// The callback calls ClosePopup twice, once through OnCloseButton and once directly, then
		// opens the character list with the current room status.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), delegate
		{
			OnCloseButton();
			CommonPopupManager.ClosePopup();
			GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null);
			MyRoomCharaListPopup component = gameObject.GetComponent<MyRoomCharaListPopup>();
			component.ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
		}).GetComponent<ExchangePopup>().ShowPopupExchangeItem(getItemId, 0);
	}

	private void SetOnClickEvent(int getItemId)
	{
		// NGUI's EventDelegate finds OnExchangeButton by name, so renaming it or changing its
		// single int parameter breaks the binding; parameters[0] carries the item id.
		EventDelegate eventDelegate = new EventDelegate(this, "OnExchangeButton");
		eventDelegate.parameters[0].value = getItemId;
		// onClick.Add appends to the button's handler list, so each call adds another handler.
		exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
