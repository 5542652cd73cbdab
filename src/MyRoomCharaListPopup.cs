/*
 * Builds a grid of character entries from the list fetched by MyRoomCharaListDao, lets the player
 * select a released character, and sends that choice to the server. ShowMyRoomCharaListPopup
 * stores the status flag and starts ShowTask, which waits for the fetch, shows the key count,
 * fills the grid and hooks up the shared change button. CreateItem clones mItemBase for each
 * entry. Released entries are wired to OnTapChara and exchangeable locked entries to
 * OnTapExchangeChara, and CreateItem records the default selection in the OnTap fields.
 * OnTapSubmitCharaButton reads that selection and leads through one or two confirmation popups to
 * SetCharaTask. A nonzero firstStatus hides levels and score labels, shows score pops and changes
 * the confirmation path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCharaListPopup : MonoBehaviour {

	// リストを表示するための入れ物
	[SerializeField] Transform mItemGrid;
	// リストアイテムのベース
	[SerializeField] GameObject mItemBase;
	// ヘッダーラベル
	[SerializeField] GameObject mHeaderLabel;
	// 注意ラベル
	[SerializeField] GameObject mAttentionLabel;
	// マイルームキーの所有数ラベル
	[SerializeField] GameObject mKeyNumberLabel;
	// マイルームキーの所有数の単位用ラベル
	[SerializeField] GameObject mUnitLabel;

	// スクロールパネル
	private Transform scrollPanel;
	// タップした時に対象のオブジェクト保持用
	private GameObject OnTapObject;
	// タップした時に対象のキャラIDの
	private int OnTapCharaId;
	// タップした時にストーリー解放済みかどうか
	private int OnTapCharaIsStory;
	// 初回かどうか
	private int firstStatus;
	// フラグ（ON）
	private const int FLAG_ON = 1;
	// フラグ（OFF）
	private const int FLAG_OFF = 0;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// Cached here because SetCharaInfo later looks up DummySprite and Table under this
		// transform.
		scrollPanel = transform.Find("ScrollView");
		mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCharaListPopupHeaderLabel;
		mAttentionLabel.GetComponent<UILabel>().text = Message.MyRoomCharaListPopupAttentionLabel;
		// Set on the template before any cloning, so every clone made by CreateItem carries this
		// text.
		mItemBase.transform.Find("NoLabel/Label").gameObject.GetComponent<UILabel>().text = Message.MyRoomCharaReleaseNoLabel;
	}

	/// <summary>
	/// プレイヤーマイルーム解放キャラ一覧Popup表示
	/// </summary>
	public void ShowMyRoomCharaListPopup(int status){
		// Must be stored before ShowTask starts, because CreateItem reads firstStatus for every
		// item it builds.
		firstStatus = status;
		StartCoroutine (ShowTask ());
	}

	/// <summary>
	/// キャラ一覧情報取得API（player_mroom_chara_list_api.php）
	/// </summary>
	/// <returns>The task.</returns>
	public IEnumerator ShowTask()
	{
		// キャラ一覧情報取得（player_mroom_chara_list_api.php）
		MyRoomCharaListDao.Reset ();
		// CharaList and MyroomKeyCount are read only after this fetch has finished.
		yield return StartCoroutine (MyRoomCharaListDao.Using ());

		// マイルームキー所有数表示
		SetMyroomKeyInfo();

		// キャラボタンの配置
		SetCharaInfo();

		// どのキャラ選択しても表示されるボタンに、キャラ変更API呼び出し処理追加
		var delTapSubmitCharaButton = new EventDelegate(this, "OnTapSubmitCharaButton");
		// One handler serves every character; it acts on whatever the OnTap fields hold at the
		// moment of the click.
		transform.Find("CharaChangeButton/Button").GetComponent<UIEventTrigger>().onClick.Add(delTapSubmitCharaButton);
	}

	/// <summary>
	/// キャラボタンの配置
	/// </summary>
	public void SetCharaInfo()
	{
		// アバター一覧
		IList<MyRoomCharaDto> charaList = MyRoomCharaListDao.CharaList;

		// 初期アバター用・ダミー
		int dummySpriteCount = 0;
		// Inactive template cloned to fill empty cells in the last row.
		GameObject dummySprite = scrollPanel.Find("DummySprite").gameObject;

		// 一覧を表示
		int count = 0;
		// count rises for every DTO, including those where CreateItem returns early and builds
		// nothing.
		foreach( MyRoomCharaDto dto in charaList ) {
			CreateItem( count, dto );
			count++;
		}

		// 選択中のキャラのフレームを表示する
		OnTapObject.transform.Find("Frame").gameObject.SetActive( true );

		// ダミー配置
		dummySpriteCount = 3 - count % 3;
		// 3 - count % 3 pads the last row to a multiple of three: 7 entries give 7 % 3 = 1, so 2
		// dummies; 6 entries give 3, which means no padding.
		if( dummySpriteCount != 3 ) {
			for( int i = 0; i < dummySpriteCount; i++ ) {
				GameObject createObject = Instantiate(dummySprite, mItemGrid) as GameObject;
				createObject.SetActive( true );
			}
		}

		// クローンのベース削除
		mItemBase.transform.parent = transform;
		// The template is moved out of mItemGrid and hidden before the grid is repositioned, so
		// the grid holds only clones and dummies.
		mItemBase.SetActive( false );

		// リストをソートします.
		mItemGrid.GetComponent<UIGrid>().Reposition();
		scrollPanel.Find("Table").GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// リストを作ります.
	/// </summary>
	private void CreateItem( int index, MyRoomCharaDto data )
	{
		// 称号ID
		int titleId = data.TitleId;
		// キャラクターID
		int charaId = data.CharaId;
		// 表示フラグ
		int activeFlag = data.ActiveFlag;
		// 強制演出フラグ
		int compelMessageFlag = data.CompelMessageFlag;
		// 解放フラグ（1:解放、0:解放なし）
		int releaseFlag = data.ReleaseFlag;
		// ストーリー解放済みフラグ
		int isStoryFlag = data.IsStoryFlag;
		// 総推し数
		int totalScore = data.TotalScore;

		// キャラクター
		MCharaDto characterDto = MasterDao.MCharaDao.GetDto (charaId);
		// 称号
		MTitleDto titleDto = MasterDao.MTitleDao.GetDto (titleId);

		// マスタにデータが無かった場合処理を抜ける(※基本あり得ない)
		if (characterDto == null || titleDto == null) {
			// Nothing is created for this entry, but its index is still used up, so clone names
			// can skip a number.
			return;
		}

		// オブジェクト生成
		GameObject createObject = Instantiate(mItemBase, mItemGrid) as GameObject;
		// Zero-padded to three digits, e.g. index 7 becomes "007".
		createObject.name = index.ToString("D3");
		// キャラ名を取得
		string charaName = characterDto.Name;

		// キャラクター名セット
		createObject.transform.Find("CharaLabel").GetComponent<UILabel>().text = charaName;

		// キャラクター画像セット
		string imagePath = data.ImageFilePath;
		// With an empty path no loader is attached, and the Loading object stays visible.
		if (imagePath != "") {
			LazyLoadTexture loadTexture = createObject.AddComponent<LazyLoadTexture> ();
			loadTexture.SetUrl (imagePath, delegate(Texture2D texture) {
				//	読み込み中画像は非表示にする
				createObject.transform.Find("Loading").gameObject.SetActive(false);
				createObject.transform.Find("Texture").GetComponent<UITexture> ().mainTexture = texture;
				// Alpha starts at 0 and the enabled TweenAlpha then fades the image in.
				createObject.transform.Find ("Texture").GetComponent<UITexture> ().alpha = 0;
				createObject.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
			});
		}

		// 称号ロゴセット
		StartCoroutine (CommonWebRequest.Texture (titleDto.ImgUrl, delegate(Texture2D texture) {
			createObject.transform.Find ("TitleLogo").GetComponent<UITexture> ().mainTexture = texture;
		}, 0, 0));

		// EventDelegate binds by method name; the parameter slots follow OnTapChara's signature
		// order (id, clone, story flag), so renaming or reordering that method breaks the binding.
		var delTapChara = new EventDelegate(this, "OnTapChara");
		delTapChara.parameters[0].value = charaId;
		delTapChara.parameters[1].value = createObject;
		delTapChara.parameters[2].value = isStoryFlag;

		// The seven slots match OnTapExchangeChara's parameter order exactly.
		var delTapExchangeChara = new EventDelegate(this, "OnTapExchangeChara");
		delTapExchangeChara.parameters[0].value = charaId;
		delTapExchangeChara.parameters[1].value = data.Point;
		delTapExchangeChara.parameters[2].value = data.GetItemId;
		delTapExchangeChara.parameters[3].value = data.ExchangeGetItemId;
		delTapExchangeChara.parameters[4].value = charaName;
		delTapExchangeChara.parameters[5].value = imagePath;
		delTapExchangeChara.parameters[6].value = isStoryFlag;

		// 解放状態に合わせてボタン処理付与
		UIEventTrigger uiEventTrigger = createObject.AddComponent<UIEventTrigger> ();
		// 解放していない表示オブジェクト
		GameObject NoLabelObject = createObject.transform.Find("NoLabel").gameObject;
		// レベル表示オブジェクト
		GameObject levelLabelObject = createObject.transform.Find("LevelLabel").gameObject;
		// Only released characters can be selected; locked ones either open the exchange flow or
		// do nothing on tap.
		if (releaseFlag == 1) {
			// 「解放していない」文字の表示をOFF
			NoLabelObject.SetActive (false);

			// イベント処理
			uiEventTrigger.onClick.Add (delTapChara);

			// A level of 0 or less hides the level label.
			if (data.Level > 0) {
				levelLabelObject.SetActive( true );
				levelLabelObject.transform.Find("Level").GetComponent<UILabel>().text = string.Format (Message.MyRoomCharaListPopupLevelLabel, data.Level);
			} else {
				levelLabelObject.SetActive( false );
			}
		} else {
			// 「解放していない」文字の表示をON
			NoLabelObject.SetActive (true);
			// 交換が可能な場合
			if (data.ExchangeFlag == 1) {
				// 必要キー数表示
				NoLabelObject.transform.Find ("Price/KeyNum").gameObject.GetComponent<UILabel> ().text = "1";
				// 必要ポイント表示
				NoLabelObject.transform.Find ("Price/Label").gameObject.GetComponent<UILabel> ().text = data.Point.ToString ();
				// イベント処理
				uiEventTrigger.onClick.Add (delTapExchangeChara);
			} else {
				// 所有キー数非表示表示
				NoLabelObject.transform.Find ("Price/KeyNum").gameObject.GetComponent<UILabel> ().text = "-";
				// 必要ポイント非表示表示
				NoLabelObject.transform.Find ("Price/Label").gameObject.GetComponent<UILabel> ().text = Message.ShopPriceNo;
				// 色をシルバーに変更
				NoLabelObject.transform.Find ("Price").gameObject.GetComponent<UISprite> ().color = Color.gray;
			}

			// Locked characters never show a level.
			levelLabelObject.SetActive( false );

			// richlabel表示
			NoLabelObject.transform.Find ("ScoreLabel/Score").GetComponent<UILabel> ().text = string.Format (Message.MyRoomCharaListPopupScoreLabel, totalScore);

			// キャラ解放がない場合は非表示にする
			if (totalScore == 0 || firstStatus != FLAG_OFF) {
				// In first-time mode the score appears in FirstScorePop instead, so this label is
				// hidden; it is also hidden when the score is 0.
				NoLabelObject.transform.Find ("ScoreLabel").gameObject.SetActive( false );
			}
		}

		// 初回の場合
		if (firstStatus != FLAG_OFF) {
			// レベル表示しない
			levelLabelObject.SetActive( false );

			// ポップの表示
			if (totalScore > 0) {
				// The first-time pop appears only for a positive score.
				createObject.transform.Find ("FirstScorePop").gameObject.SetActive (true);
				// スコア数表示
				createObject.transform.Find ("FirstScorePop/Score").GetComponent<UILabel>().text = string.Format( Message.MyRoomCharaListPopupScorePop, totalScore );
			}
		}

		// フレーム
		GameObject frame = createObject.transform.Find ("Frame").gameObject;
		// プレイヤーが選択中のキャラを反転させる
		if (activeFlag == 1) {
			// 初期値保持
			OnTapObject = createObject;
			// The player's active character wins over the index-0 default, because the else branch
			// runs only when this entry is not active.
			OnTapCharaId = charaId;
			OnTapCharaIsStory = isStoryFlag;

		} else if (index == 0) {
			// デフォルト設定
			OnTapObject = createObject;
			// Falls back to the first entry, which keeps a selection even if no entry is active; a
			// later active entry overwrites it.
			OnTapCharaId = charaId;
			OnTapCharaIsStory = isStoryFlag;
		}
		// Every frame starts hidden; SetCharaInfo turns on only the selected one after all items
		// are built.
		frame.SetActive (false);

		// マイページアイコンの制御
		GameObject PlayIcon = createObject.transform.Find ("PlayIcon").gameObject;
		// PlayIcon visibility follows compelMessageFlag, where 1 means shown.
		if( compelMessageFlag == 1 ) {
			PlayIcon.SetActive( true );
		} else {
			PlayIcon.SetActive( false );
		}

		// オブジェクトをアクティブにします.
		createObject.SetActive( true );
	}

	/// <summary>
	/// キャラ選択イベント処理
	/// </summary>
	/// <param name="charaId">Chara identifier.</param>
	private void OnTapChara(int charaId, GameObject createObject, int isStoryFlag)
	{
		// フレームの取得
		GameObject frame = createObject.transform.Find ("Frame").gameObject;

		// An active frame means this clone is already selected, so the swap is skipped.
		if (frame.activeSelf == false) {
			// 現在フォーカスしているフレームを非表示
			OnTapObject.transform.Find ("Frame").gameObject.SetActive (false);

			// 対象のフレームを表示
			frame.SetActive (true);

			// フォーカスを外した処理
			OnTapObject = createObject;
			// OnTapObject and OnTapCharaId change together, so the frame shown and the id sent in
			// SetCharaTask stay in step.
			OnTapCharaId = charaId;
		}

		// ストーリー解放フラグを保持
		OnTapCharaIsStory = isStoryFlag;
	}

	/// <summary>
	/// キャラ選択イベント処理
	/// </summary>
	/// <param name="charaId">Chara identifier.</param>
	private void OnTapExchangeChara(int charaId, int point, int getItemId, int exchangeGetItemId, string itemName, string imagePath, int isStoryFlag)
	{
		// 非ストーリーの場合、アドベンチャー報酬で入手後の開放を促してから、再度アイテム交換の処理
		if (isStoryFlag == FLAG_OFF) {
			// 非ストーリーの場合、
			string message = string.Format( Message.MyRoomCharaStoryAddLaterAttention, itemName );
			// 念の為、確認のダイアログ
			MessagePopup.Format format = new MessagePopup.Format();
			// Yes first closes the warning and then opens the release popup with the same
			// arguments as the direct path below.
			format.SetButton( Message.Yes, delegate() {
				CommonPopupManager.ClosePopup();
				GameObject popup2 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup"));
				MyRoomCharaReleasePopup script2 = popup2.GetComponent<MyRoomCharaReleasePopup>();
				script2.ShowPopup( point, getItemId, exchangeGetItemId, itemName, imagePath, charaId, MyRoomCharaListDao.MyroomKeyCount );
			});
			var messagePopup = CommonPopupManager.ShowSmallPopupMessage( message, null, 16, format, false, false );
			// ResizeFreely lets the label grow to fit the formatted character name.
			messagePopup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
			return;
		}

		// Characters that already have a story skip the warning and open the release popup
		// directly.
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup"));
		MyRoomCharaReleasePopup script = popup.GetComponent<MyRoomCharaReleasePopup>();
		script.ShowPopup( point, getItemId, exchangeGetItemId, itemName, imagePath, charaId, MyRoomCharaListDao.MyroomKeyCount );
	}

	/// <summary>
	/// キャラ変更ボタン押下イベント処理
	/// </summary>
	private void OnTapSubmitCharaButton()
	{
		// キャラクター名
		string charaName = OnTapObject.transform.Find("CharaLabel").GetComponent<UILabel>().text;

		// In normal mode one confirmation follows; in first-time mode the story check can add a
		// warning before the confirmation.
		if (firstStatus == FLAG_OFF) {
			// 確認デリゲート
			string title = string.Format(Message.MyRoomCharaListPopupComfirmMessage, charaName );
			OpenConfirmPopup( title );

		} else {
			OnTapSubmitCharaAddStoryCheck( charaName, true );
		}
	}

	/// <summary>
	/// 確認パターンを開く処理
	/// </summary>
	/// <param name="comfirmMessage">Confirm message.</param>
	private void OpenConfirmPopup( string comfirmMessage )
	{
		// こちらにしますか？メッセージを表示
		MessagePopup.Format format = new MessagePopup.Format();
		// Submit sends the change via SetCharaTask; cancel only closes the confirmation.
		format.SetButton( Message.MyRoomCharaListPopupSubmitButton, delegate() {
			StartCoroutine(SetCharaTask());
		}, Message.MyRoomCharaListPopupCancelButton ,delegate() {
			CommonPopupManager.ClosePopup();
		}
		);
		CommonPopupManager.ShowSmallPopupMessage( comfirmMessage, null, 20, format, false, false );
	}

	/// <summary>
	/// 非ストーリーなのを何とか救いたい処理
	/// </summary>
	private void OnTapSubmitCharaAddStoryCheck(string charaName, bool firstFlag = false)
	{
		// 非ストーリーの場合、
		if (OnTapCharaIsStory == FLAG_OFF) {
			// A selection without a story gets a warning first; Yes then opens the first-time
			// confirmation.
			string title = string.Format(Message.MyRoomCharaStoryAddLaterAttention, charaName );
			// 念の為、確認のダイアログ
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton( Message.Yes, delegate() {
				CommonPopupManager.ClosePopup();
				// 確認デリゲート
				string message = string.Format(Message.MyRoomCharaListPopupComfirmFirstMessage, charaName );
				OpenConfirmPopup( message );
			});
			var popup = CommonPopupManager.ShowSmallPopupMessage( title, null, 16, format, false, false );
			popup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
			return;
		}

		// 確認デリゲート
		string comfirmMessage;
		// Story-flagged selections go straight to the first-time confirmation.
		comfirmMessage = string.Format(Message.MyRoomCharaListPopupComfirmFirstMessage, charaName );
		OpenConfirmPopup( comfirmMessage );
	}

	/// <summary>
	/// キャラ選択を行った時の動作
	/// </summary>
	/// <returns>The chara task.</returns>
	private IEnumerator SetCharaTask()
	{
		// パラメータ作成
		Dictionary<string, object> options = new Dictionary<string, object>();

		// キャラID_セット
		options.Add("chara_id", OnTapCharaId );

		// キャラ変更取得API実施
		yield return StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php", options));

		// The MyRoom scene reload starts once the setting API coroutine has finished.
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
	}

	/// <summary>
	/// キャラ一覧表示閉じるボタン押下イベント処理
	/// </summary>
	public void OnCloseButton()
	{
		// Popup終了
		CommonPopupManager.ClosePopup ();
	}

	/// <summary>
	/// マイルームキーの所持数を表示
	/// </summary>
	public void SetMyroomKeyInfo()
	{
		mKeyNumberLabel.GetComponent<UILabel>().text = MyRoomCharaListDao.MyroomKeyCount.ToString();

		// キーが100以上の場合
		if(MyRoomCharaListDao.MyroomKeyCount >= 100) {
			// The unit label moves right from its current spot, by 20 for three digits and 10 for
			// two, e.g. 57 keys shifts it by 10; since the shift is relative, it is applied once
			// per popup.
			mUnitLabel.transform.localPosition = new Vector3(mUnitLabel.transform.localPosition.x + 20, mUnitLabel.transform.localPosition.y, mUnitLabel.transform.localPosition.z);
		// キーが10以上の場合 
		} else if (MyRoomCharaListDao.MyroomKeyCount >= 10) {
			mUnitLabel.transform.localPosition = new Vector3(mUnitLabel.transform.localPosition.x + 10, mUnitLabel.transform.localPosition.y, mUnitLabel.transform.localPosition.z);
		}
	}
}
