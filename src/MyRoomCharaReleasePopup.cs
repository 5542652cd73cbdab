/*
 * Shows the cost of releasing one locked character with a room key, and either spends the key
 * through MyRoomCharaReleaseDao or opens the exchange popup when the player has none. ShowPopup
 * fills the stored fields that OnTapUseButton and MyroomKeyUseTask read later, so it must run
 * before the use button is tapped. On success a success popup opens, whose close handler closes
 * this popup and opens a new character list; on any other result an error message leads to a
 * reload of the MyRoom scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCharaReleasePopup : MonoBehaviour {

	// 交換に必要な交換キーの数
	private const int EXCHANGE_KEY_COUNT = 1;
	// フラグ（ON）
	private const int FLAG_ON = 1;
	// フラグ（OFF）
	private const int FLAG_OFF = 0;

	// 解放するキャラのアイコン
	private GameObject charaIcon;
	// 解放するキャラの名前
	private UILabel charaName;
	// ヘッダー
	private UILabel header;
	// キータイトル
	private UILabel keyTitle;
	// 解放前のマイルームキー数
	private UILabel beforeMyroomKeyCount;
	// 解放後のマイルームキー数
	private UILabel afterMyroomKeyCount;
	// キー使用ボタンラベル
	private UILabel keyUseButtonLabel;
	// プレイヤーのマイルームキー数
	private int userMyroomKeyCount;
	// 解放するアイテム名
	private string releaseItemName;
	// 交換に必要なポイント
	private int releasePoint;
	// 解放アイテムID
	private int releaseGetItemId;
	// 交換アイテムID
	private int releaseExchangeGetItemId;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		charaIcon = transform.Find ("CharaIcon").gameObject;
		charaName = transform.Find ("CharaName").GetComponent<UILabel> ();
		header = transform.Find ("Label").GetComponent<UILabel> ();
		keyTitle = transform.Find ("MyRoomKeyNumber/Title/Label").GetComponent<UILabel> ();
		beforeMyroomKeyCount = transform.Find ("MyRoomKeyNumber/BeforeLabel").GetComponent<UILabel> ();
		afterMyroomKeyCount = transform.Find ("MyRoomKeyNumber/AfterLabel").GetComponent<UILabel> ();
		keyUseButtonLabel = transform.Find ("UseButton/Label").GetComponent<UILabel> ();

		charaIcon.SetActive (false);

		// Release state is cleared before this popup can call the release API.
		MyRoomCharaReleaseDao.Reset ();
	}

	/// <summary>
	/// メッセージを作成
	/// </summary>
	private void Start()
	{
		// メッセージセット
		header.text = Message.MyRoomCharaReleaseHeaderLabel;
		keyTitle.text = Message.MyRoomCharaReleaseKeyTitleLabel;
		keyUseButtonLabel.text = Message.MyRoomCharaReleaseKeyUseLabel;
	}

	// Popup表示
	public void ShowPopup ( int point, int getItemId, int exchangeGetItemId, string itemName, string imagePath, int charaId, int myroomKeyCount ) {
		//キーの所有数取得(プレイヤーの所有数として保持)
		userMyroomKeyCount = myroomKeyCount;
		releaseItemName = itemName;
		releasePoint = point;
		releaseGetItemId = getItemId;
		releaseExchangeGetItemId = exchangeGetItemId;

		// キャラ名セット
		charaName.text = itemName;

		// 0以下にはならないように制御する
		if (myroomKeyCount > 0) {
			beforeMyroomKeyCount.text = myroomKeyCount.ToString ();
			// The after value is one less than the before value, e.g. 3 keys show 3 and then 2. A
			// count of 0 or less shows 0 for both.
			afterMyroomKeyCount.text = (myroomKeyCount - FLAG_ON).ToString ();
		} else {
			beforeMyroomKeyCount.text = FLAG_OFF.ToString();
			afterMyroomKeyCount.text = FLAG_OFF.ToString();
		}

		// キャラ画像セット
		LazyLoadTexture loadTexture = charaIcon.AddComponent<LazyLoadTexture> ();
		loadTexture.SetUrl (imagePath, delegate(Texture2D texture) {
			//	読み込み中画像は非表示にする
			charaIcon.transform.Find("Loading").gameObject.SetActive(false);
			charaIcon.transform.Find ("Texture").GetComponent<UITexture> ().mainTexture = texture;
			charaIcon.transform.Find ("Texture").GetComponent<UITexture> ().alpha = 0;
			charaIcon.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
		});

		// title logoセット
		if (MasterDao.MCharaDao.GetDto (charaId) != null) {
			// The title comes from the character's TitleId; only the character lookup is
			// null-checked.
			StartCoroutine (CommonWebRequest.Texture (MasterDao.MTitleDao.GetDto(MasterDao.MCharaDao.GetDto (charaId).TitleId).ImgUrl, delegate(Texture2D texture) {
				charaIcon.transform.Find ("TitleLogo").GetComponent<UITexture> ().mainTexture = texture;
			}, 0, 0));
		}
		// The icon is shown right away, while the image and logo may still be loading.
		charaIcon.SetActive (true);
	}

	/// <summary>
	/// キータップイベント処理
	/// </summary>
	public void OnTapUseButton()
	{
		//　キーが足りている場合
		if (userMyroomKeyCount - 1 >= 0) {
			// キャラ選択を行った時の動作
			StartCoroutine (MyroomKeyUseTask ());
		} else {
			// With fewer than one key, the exchange popup opens with the point cost, exchange item
			// id and name; its close callback also closes this popup.
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaExchangePopup"), delegate {
				OnCloseButton();
			}).GetComponent<MyRoomCharaExchangePopup>().ShowMyRoomCharaExchangePopup(releasePoint, releaseExchangeGetItemId, releaseItemName);
		}
	}

	/// <summary>
	/// マイルームキー利用APIを呼び出します（player_mroom_chara_release_api.php）
	/// </summary>
	/// <returns>The chara release task.</returns>
	private IEnumerator MyroomKeyUseTask()
	{
		// パラメータ作成（交換アイテムのget_item_id）
		Dictionary<string, object> options = new Dictionary<string, object>();
		// The release call sends releaseGetItemId, not the exchange item id.
		options.Add ("m_get_item_id", releaseGetItemId);
		// マイルームキー利用実施
		yield return StartCoroutine (MyRoomCharaReleaseDao.Using (options));

		// A UseResult of 1 counts as success; any other value takes the error path.
		if (MyRoomCharaReleaseDao.UseResult == 1) {
			// Popup表示
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleaseSuccessPopup"), delegate {
				// Two ClosePopup calls come before a new list popup, which gets
				// MyRoomDao.MyRoomStatus as its first-time flag.
				OnCloseButton();
				CommonPopupManager.ClosePopup ();
				// キャラ一覧Popup表示
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup")).GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
			}).GetComponent<MyRoomCharaReleaseSuccessPopup>().ShowPopup(MyRoomCharaReleaseDao.MyroomKeyCount);
		} else {
			// On failure, closing the message reloads the MyRoom scene.
			CommonPopupManager.ShowSmallPopupMessage( Message.ApiErrorUnknown, delegate() {
				CommonPopupManager.ClosePopup();
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
			}, 20, null, false, false );
		}
	}

	/// <summary>
	/// キャラ一覧表示閉じるボタン押下イベント処理
	/// </summary>
	public void OnCloseButton()
	{
		// Popup終了
		CommonPopupManager.ClosePopup ();
	}
}
