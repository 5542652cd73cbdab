/*
 * Shows the popup that offers the next chapter of the current story, either to read at once if it
 * is already owned or to be exchanged first. Show reads the current and next story ids from
 * session data, looks up their master rows and checks ownership. StartTask fetches the chapter
 * detail through StoryEndNextDetailDao, keeps a reference to it, and then SetLayout fills the
 * panel. The purchase button either plays the next chapter or opens the exchange popup. When that
 * popup closes, its callback resets the exchange flags and then either plays the chapter or shows
 * this popup again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * 購入ストーリー起動ポップアップコンテナ
 */

public class NextStoryPurchasePopupContainer : MonoBehaviour {
	/**
	 * ストーリーパネル
	 */
	[SerializeField]
	Transform panel;

	// gstoryId
	private int gstoryId;

	// 現在のストーリーデータ
	private MGstoryDto gstorydto;

	// 次章ストーリーID
	private int nextGstoryId;

	// 現在のタイトルデータ
	private MTitleDto mTitleDto;

	// StoryEndNextDetailDto
	private StoryEndNextDetailDto storyEndNextDetailData;

	// 次章購入済みフラグ
	private bool nextPurchaseFlag = false;

	/**
	 * ポップアップの表示制御
	 */
	public void Show(){
		// アクティブ
		transform.gameObject.SetActive(true);

		gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
		nextGstoryId = SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID);
		gstorydto = MasterDao.MGstoryDao.GetDto(gstoryId);
		// Colours come from the current story's title, not the next story's.
		mTitleDto = MasterDao.MTitleDao.GetDto(gstorydto.TitleId);

		// 次章のストーリーを購入済みかチェック
		if (UserDao.isGstoryPurchase(nextGstoryId)) {
			// 既に購入済み
			nextPurchaseFlag = true;
		}

		// StartTask runs after the ownership check because SetLayout chooses the button text from
		// nextPurchaseFlag, which Show only ever sets to true.
		StartCoroutine(this.StartTask());
	}

	/**
	 * 通信を行い、データを表示する。
	 */
	private IEnumerator StartTask() {
		// 送信データ
		var sendDic = new Dictionary<string, object>();
		sendDic.Add("gstory_id", gstoryId);
		sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.CHAPTER_ID));
		sendDic.Add("next_chapter_id", SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));

		yield return StartCoroutine(StoryEndNextDetailDao.Using(sendDic));

		// ReadStory and the button text both read this stored reference.
		this.storyEndNextDetailData = StoryEndNextDetailDao.StoryEndNextDetailData;

		SetLayout();
	}

	// ポップアップに関する情報をセットする
	private void SetLayout(){
		// ストーリー名
		this.panel.Find("StoryName").GetComponent<UILabel>().text = this.gstorydto.Name;

		// メッセージ
		this.panel.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextStoryPurchaseMessage;

		// ボタン文言
		if (nextPurchaseFlag) {
			// If the chapter is owned, the label is built from the chapter number only; otherwise
			// it is built from the chapter number and NextStoryPoint.
			this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.NextStoryPurchaseButton2, storyEndNextDetailData.ChapterNo);
		} else {
			this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.NextStoryPurchaseButton, storyEndNextDetailData.ChapterNo, storyEndNextDetailData.NextStoryPoint);
		}

		// 背景色
		this.panel.Find("NextStoryBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		// ストーリー名
		this.panel.Find("StoryName").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// メッセージの文字色
		this.panel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// ボタンの文字色
		this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().color = this.mTitleDto.TextColor2;
		// ボタンの背景色
		this.panel.Find("PurchaseButton").GetComponent<UISprite>().color = this.mTitleDto.BgColor4;

		// ストーリー画像
		StartCoroutine(CommonWebRequest.Texture(gstorydto.ImgUrl, (Texture2D texture) => {
			this.panel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
			this.panel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));
	}

	/**
	 * ストーリー購入ボタン
	 */
	public void OnStoryPurchaseButton() {
		// The exchange route is recorded before either branch, so it is set even when the chapter
		// is already owned and no exchange happens.
		EventLogDao.SetExchageRoute(EventLogDao.ROUTE_NEXT_STORY_PURCHASE_POPUP_CONTAINER);

		if (nextPurchaseFlag) {
			// ストーリーを開始
			ReadStory();
		} else {
			// 交換条件満たしてなければストーリー交換ポップアップを表示する
			SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 1);
			// The callback runs when the exchange popup closes. Both flags are cleared on either
			// path, so the next exchange starts from 0.
			GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => {
				// The completion flag defaults to 0, so a missing value is treated as a failed
				// exchange.
				if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0) == 1) {
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG,0);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);

					// 交換できた場合はストーリーを開始
					ReadStory();
				} else {
					// On failure Show runs again, which re-reads session data, re-checks ownership
					// and repeats the detail request.
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG,0);
					SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
					// 交換できなかった場合はこの画面を残したまま、ストーリー交換画面で戻る
					Show();
				}
			});
			// The next story id is handed over only after ShowPopup has returned the popup
			// instance.
			popup.GetComponent<GstoryExchangePopup>().SetData(nextGstoryId);
		}
	}

	/**
	 * ストーリー再生
	 */
	public void ReadStory(){
		// 次章のシナリオIDを設定
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, storyEndNextDetailData.ScenarioId);
		// Plays the scenario id from the stored chapter detail, so this relies on StartTask having
		// completed.
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	/*
	 * 閉じるボタンが押されたとき
	 */
	public void OnCloseButton() {
		// 次章ストーリーIDを消去
		SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);
		CommonPopupManager.ClosePopup();
	}
}
