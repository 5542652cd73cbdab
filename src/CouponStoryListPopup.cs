/*
 * Shows the coupons usable for a story as selectable rows and passes the chosen one to a follow-up
 * popup. SetLayout either reads StoryDetailDao.CouponInfoList directly or, when flag is positive,
 * first runs StoryDetailDao.Using for the story and reads the list afterwards. Both paths then
 * build rows with CreateList and wire the decide and cancel buttons. A row tap stores the coupon's
 * item ID and type in fields and highlights that row. The decide button reads those fields to open
 * the beginner ticket popup, the exchange popup or a not-selected message.
 */
using System;
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using SolteDor;

/// <summary>
/// クーポン対象一覧ポップアップ
/// </summary>
public class CouponStoryListPopup: MonoBehaviour
{
	[SerializeField]
	private Transform couponPanel;
	private readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0f, 200f, 0f);
	//選択されているクーポンstorie_id
	private int selectCouponId;
	//選択されているクーポンtype
	private int selectCouponType;
	/// <summary>
	/// Set in SetLayout or StartTask just before CreateList enumerates it.
	/// </summary>
	private IList<CouponInfoDto> couponList;

	protected void Update()
	{
	}

	//================================================================================================
	// protected Function
	//================================================================================================
	protected void Awake()
	{
		//誘導メッセージ設定
		var message = transform.Find("GuideMessage");
		message.GetComponent<UILabel>().text = (string)Message.CouponGuideMessage;
	}

	//================================================================================================
	// public Function
	//================================================================================================
	/// <summary>
	/// 表示レイアウト設定
	/// </summary>
	/// <param name="itemId"> </param>
	/// <param name="storyId"> </param>
	/// <param name="flag"> </param>
	public void SetLayout(int itemId, int storyId, int flag)
	{
		// A positive flag fetches the coupon list first. Zero or a negative flag uses whatever
		// StoryDetailDao.CouponInfoList already holds.
		if (flag > 0)
		{
			StartCoroutine(StartTask(itemId, storyId));
		}
		else
		{
			couponList = StoryDetailDao.CouponInfoList;
			CreateList();
			SetBasicAction(itemId);
		}
	}

	/// <summary>
	/// 表示レイアウト設定
	/// </summary>
	/// <param name="itemId"> </param>
	/// <param name="storyId"> </param>
	private IEnumerator StartTask(int itemId, int storyId)
	{
		//初期処理
		Dictionary<string, object> param = new Dictionary<string, object>();
		// The request sends the story ID, with reward_chapter_appli_flag fixed at 1.
		param.Add("gstory_id", storyId);
		param.Add("reward_chapter_appli_flag", 1);
		// Waiting on the nested coroutine means the list is read only after StoryDetailDao.Using
		// has finished.
		yield return StartCoroutine(StoryDetailDao.Using(param));

		couponList = StoryDetailDao.CouponInfoList;
		CreateList();
		SetBasicAction(itemId);
	}

	/// <summary>
	/// クーポンリスト生成
	/// </summary>
	public void CreateList()
	{
		Transform grid;
		GameObject createObject, item;

		grid = couponPanel.transform.Find("CouponBase");
		item = grid.gameObject;
		item.SetActive(true);

		// The template is active only for the instantiation, so the clone starts active while
		// CouponBase is hidden again.
		grid = Instantiate(grid, couponPanel.transform);

		item.SetActive(false);

		// Grid設定
		grid.localScale = new Vector3(1f, 1f, 1f);
		grid.localPosition = GRID_POSITION_COUPON_LIST;
		grid.name = "Grid";
		// This is the row template inside the clone. It is hidden after the loop so only generated
		// rows remain visible.
		item = grid.Find("ItemBase").gameObject;

		int objCnt = 0;
		foreach (CouponInfoDto dto in couponList)
		{
			createObject = Instantiate(item, grid);
			// The four-digit name is the row's index in couponList, for example 0004 for the fifth
			// coupon. OnTapSelectCoupon parses it back.
			createObject.name = objCnt.ToString("0000");
			//アイテム画像　ダウンロード
			var img = createObject.transform.Find("Texture").gameObject;
			LazyLoadTexture lazy = img.AddComponent<LazyLoadTexture>();
			lazy.SetUrl(dto.ImageUrl, (t) =>
			{
				img.transform.Find("Loading").gameObject.SetActive(false);
				img.GetComponent<UITexture>().mainTexture = t;
				img.GetComponent<TweenAlpha>().enabled = true;
			});
			//詳細ボタン設定
			EventDelegate onTapFunc = new EventDelegate(this, "OnTapIcon");
			onTapFunc.parameters[0].value = dto;
			createObject.transform.Find("Texture").GetComponent<UIEventTrigger>().onClick.Add(onTapFunc);
			//クーポン情報セット
			createObject.transform.Find("Name")
				.GetComponent<UILabel>().text = dto.Name;
			createObject.transform.Find("Count")
				.GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, dto.Count);
			// Invariant-culture parsing keeps the result independent of device locale. An
			// unparsable date throws and stops the loop.
			DateTime startDate = DateTime.Parse(dto.StartDate, CultureInfo.InvariantCulture);
			var endDate = DateTime.Parse(dto.EndDate, CultureInfo.InvariantCulture);

			// An end year of 9999 uses the no-limit format with only the start date. Other years
			// show both start and end.
			if (endDate.Year == 9999)
			{
				createObject.transform.Find("UseLimit")
				.GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate, startDate.Year, startDate.Month, startDate.Day);
			}
			else
			{
				createObject.transform.Find("UseLimit")
				.GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate
					, startDate.Year, startDate.Month, startDate.Day
					, endDate.Year, endDate.Month, endDate.Day);
			}

			//選択ボタン設定
			onTapFunc = new EventDelegate(this, "OnTapSelectCoupon");
			// Only the row object is bound; the handler recovers the DTO from the row's name.
			onTapFunc.parameters[0].value = createObject;
			createObject.transform.Find("TapField").GetComponent<UIEventTrigger>().onClick.Add(onTapFunc);

			objCnt++;
		}
		item.SetActive(false);
	}

	/// <summary>
	/// クーポン詳細表示ボタン
	/// </summary>
	public void OnTapIcon(CouponInfoDto dto)
	{
		var prefab = Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup");
		// The detail popup opens in MINI mode for this coupon's item ID and type, with null given
		// as the close callback.
		CommonPopupManager.ShowPopup(prefab, null).GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.MINI), false);
	}

	/// <summary>
	/// クーポン選択ボタン
	/// </summary>
	public void OnTapSelectCoupon(GameObject creatObject)
	{
		// The name parses back to the list index, so 0004 becomes 4. This requires
		// StoryDetailDao.CouponInfoList to still hold the list the rows were built from.
		int idx = Convert.ToInt32(creatObject.name);
		CouponInfoDto dto = StoryDetailDao.CouponInfoList[idx];
		selectCouponId = dto.MGetItemId;
		selectCouponType = dto.CouponType;
		// Every sibling with a Frame is updated: the tapped row shows its Frame and hides Sprite,
		// and the rest do the opposite.
		foreach (Transform t in creatObject.transform.parent)
		{
			// Frameを持たない要素は処理を飛ばす
			if (t.Find("Frame") == null)
			{
				continue;
			}
			//選択時
			if (t.name == creatObject.name)
			{
				SwicthSelectIcon(t.gameObject, true);
				t.Find("Sprite").gameObject.SetActive(false);
			}
			else
			{
				SwicthSelectIcon(t.gameObject, false);
				t.Find("Sprite").gameObject.SetActive(true);
			}
		}
	}
	//================================================================================================
	// private Function
	//================================================================================================
	/// <summary> 選択アイコンを表示・非表示を切り替える </summary>
	/// <param name="item">　切り替えるオブジェクト </param>
	/// <param name="selectFlag"> 表示・非表示切り替えフラグ </param>
	private void SwicthSelectIcon(GameObject item, bool selectFlag)
	{
		item.transform.Find("Frame").gameObject.SetActive(selectFlag);
	}

	/// <summary>
	/// ボタン設定
	/// </summary>
	private void SetBasicAction(int itemId)
	{
		GameObject selectBtn = transform.Find("SelectButton").gameObject;
		GameObject cancelBtn = transform.Find("CancelButton").gameObject;

		//テキスト設定
		selectBtn.transform.Find("Label").GetComponent<UILabel>().text = (string)Message.CouponDecide;
		cancelBtn.transform.Find("Label").GetComponent<UILabel>().text = (string)Message.CouponCancel;

		//コールバック設定
		var onTapFunc = new EventDelegate(this, "OnTapSelectButton");
		// itemId is forwarded unchanged to ExchangePopup when the decide button is tapped.
		onTapFunc.parameters[0].value = itemId;
		selectBtn.GetComponent<UIEventTrigger>().onClick.Add(onTapFunc);
		onTapFunc = new EventDelegate(this, "OnTapCloseButton");
		cancelBtn.GetComponent<UIEventTrigger>().onClick.Add(onTapFunc);
	}

	/// <summary> 選択ボタン処理 </summary>
	public void OnTapSelectButton(int itemId)
	{
		// An item ID of 0 counts as no selection, including a coupon whose MGetItemId is 0.
		int selectItemId = 0;
		//クーポンが選択されているかチェック
		if (selectCouponId != 0)
		{
			selectItemId = selectCouponId;
		}
		if (selectItemId == 0)
		{
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton((string)Message.Yes, () => { CommonPopupManager.ClosePopup(); });
			CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, format, false, false, "[0e1438]");
		}
		else
		{
			//初心者応援UPチケットは分岐
			if (selectCouponType == 4 || selectCouponType == 5 || selectCouponType == 6)
			{
				// Types 4, 5 and 6 open BeginnerTicketUsePopup in vertical mode with the selected
				// ID, then return before the exchange popup.
				var prefab = Resources.Load<GameObject>("Prefabs/Popup/BeginnerTicketUsePopup");
				CommonPopupManager
					.ShowPopup(prefab, () =>
					{
						CommonPopupManager.ClosePopup();
					})
					.GetComponent<BeginnerTicketUsePopup>()
					.ShowPopup(BeginnerTicketUsePopup.POPUP_MODE.VERTICAL, selectCouponId);
				return;
			}
			// 交換所ボタンへの案内処理
			VCPermanentData.SetData("SELECT_COUPON_ITEM_ID", selectItemId.ToString());
			var prefab2 = Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup");
			CommonPopupManager.ShowPopup(prefab2,() =>
			{
				CommonPopupManager.ClosePopup();
			})
			.GetComponent<ExchangePopup>()
			.ShowPopupExchangeItem(itemId, 0);
			VCPermanentData.Delete("SELECT_COUPON_ITEM_ID");	// 次回は不要なのでデータを削除する
		}
	}
	/// <summary> キャンセルボタン処理 </summary>
	public void OnTapCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
