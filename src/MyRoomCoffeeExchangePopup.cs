/*
 * Lets the player choose how many coffees to exchange and shows the points that would remain
 * afterwards. Awake caches the panel and the quantity field and sets the fixed texts. Start then
 * calls SetLayout, which needs those cached transforms, prepares the input and wires both
 * handlers. Every edit of the field reruns SetExchangeAfterPoint. The exchange button validates
 * the amount before opening the shared exchange popup, and that popup's close callback brings up a
 * fresh coffee popup.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class MyRoomCoffeeExchangePopup : MonoBehaviour {
	[SerializeField] private GameObject mHeaderLabel;

	private Transform scrollPanel;
	private Transform coffeeNumLabelTransform;
	private UIInput coffeeNumInput;

	/// <summary>
	/// Quantity placed in the field by SetLayout, so the after-point line first shows the cost of a
	/// single coffee.
	/// </summary>
	private const int FIRST_VALUE = 1;
	// 入力できる文字数
	private const int MAX_CHAR_CAPITAL = 3;
	// バリデート用正規表現
	private const string PATTERN_SPECIAL = @"[\\ \　\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";
	
	void Awake () {				
		scrollPanel = transform.Find("Panel");
		coffeeNumLabelTransform = scrollPanel.transform.Find("CoffeeNum/Label");

		// タイトルテキストの設定
		mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCoffeeTitleLabel;
		// 交換するコーヒーの個数ラベルの設定
		scrollPanel.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeExchangeLabel;
		// 交換するコーヒーの所持ポイントラベルの設定
		scrollPanel.Find("Point/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeePoint;
		// 交換するボタンラベルの設定
		scrollPanel.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeExchangeButton;
		// 閉じるボタンラベルの設定
		scrollPanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeCloseButton;
	}

	void Start () {
		SetLayout();
	}
	
	void Update () {
	}

	/// <summary>
	/// コーヒー交換レイアウト設定
	/// </summary>
	public void SetLayout() {
		coffeeNumInput = coffeeNumLabelTransform.GetComponent<UIInput>();
		coffeeNumInput.value = FIRST_VALUE.ToString(); // 初期値
		coffeeNumInput.characterLimit = MAX_CHAR_CAPITAL; // 制限文字数
		coffeeNumInput.keyboardType = UIInput.KeyboardType.NumberPad; // テンキー

		scrollPanel.Find("Point/BeforeLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeExchangePointLabel, UserDao.TotalPoint);
		SetExchangeAfterPoint();
		
		// 交換するボタンSet
		EventDelegate eventDelegate = new EventDelegate(this, "OnExchangeButton");
		// Add appends, so each further SetLayout call stacks another click handler, whereas
		// EventDelegate.Set below replaces the onChange list.
		scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		
		// テキスト入力した時
		EventDelegate.Set(coffeeNumInput.onChange, new EventDelegate.Callback(SetExchangeAfterPoint));
	}
	
	/// <summary>
	/// 交換ボタンを押下
	/// </summary>
	public void OnExchangeButton() {
		// Reads the text of the UILabel on the quantity object rather than coffeeNumInput.value,
		// so only Awake has to have run.
		string inputValue = coffeeNumLabelTransform.GetComponent<UILabel>().text;
		
		// バリデート
		if(!Validation(inputValue)) {
			CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomCoffeeInputError, null);
			return;
		}

		int defaultGetItemId = MyRoomCoffeeCheckDao.CoffeeCheckData.ExchangeGetItemId; // 交換するアイテム
		// Validation has already limited the text to one to three digits with a value above zero,
		// so this conversion cannot fail or overflow; the largest value is 999.
		int exchangeCount = Convert.ToInt32(inputValue);				// 交換する素材レベルの個数
		
		// 交換ポップアップ表示
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
			() => {
                // On close this popup is dismissed through OnCloseButton, a further ClosePopup
                // follows, and a new coffee popup is shown, whose Start fetches the coffee data
                // again.
                OnCloseButton();
				CommonPopupManager.ClosePopup();
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCoffeePopup"));
			}).GetComponent<ExchangePopup>().ShowPopupExchangeItem(defaultGetItemId, exchangeCount);
	}
	
	/// <summary>
	/// 所持ポイントから交換後のポイント
	/// </summary>
	public void SetExchangeAfterPoint() {
		string inputValue = coffeeNumInput.value;
		// Invalid or empty input counts as zero coffees, so the after-point line then equals the
		// current total.
		int coffeeCount = 0;

		// バリデート
		if(Validation(inputValue)) {
			coffeeCount = Convert.ToInt32(inputValue);
		}

		// Example: with 500 points and a price of 120, 3 coffees leave 140 and the after line
		// shows; 5 coffees give -100, and the shortage notice replaces the after line and its
		// icon.
		int exchangeAfterPoint = UserDao.TotalPoint - MyRoomCoffeeCheckDao.CoffeeCheckData.Point * coffeeCount;
		if (exchangeAfterPoint >= 0) {
			scrollPanel.Find("Point/AfterLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeExchangePointLabel, exchangeAfterPoint);
			scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(true);
			scrollPanel.Find("Point/Icon").gameObject.SetActive(true);
			scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = "";
			scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(false);
		}
		else {
			scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(false);
			scrollPanel.Find("Point/Icon").gameObject.SetActive(false);
			scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = Message.MyRoomCoffeeShortageLabel;
			scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// バリデーション
	/// </summary>
	/// <param name="text"></param>
	public bool Validation(string text) {
		// Length must be 1 to MAX_CHAR_CAPITAL (3); a null text throws here, and each failed check
		// below logs the input and returns false.
		if (text.Length == 0 || text.Length > MAX_CHAR_CAPITAL) {
			Debug.Log("文字の長さが不正です : " + text);
			return false;
		}
		if (Regex.IsMatch(text, PATTERN_SPECIAL)) {
			Debug.Log("不正です : " + text);
			return false;
		}
		// Rejects anything other than half-width digits, such as letters or full-width digits.
		if (!Regex.IsMatch(text, @"^[0-9]+\z")) {
			Debug.Log("不正です : " + text);
			return false;
		}
		// All-zero inputs such as "0" or "000" are rejected here, while leading zeros as in "007"
		// pass as 7.
		if (Convert.ToInt32(text) <= 0) {
			Debug.Log("0個以下です : " + text);
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}
}
