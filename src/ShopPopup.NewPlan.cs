/*
 * Builds the subscription section of the shop popup from the children of mSubscribeContainer, with
 * NGUI widgets. CreateNewSubscribeLayout hides the older sections and finds the new ones by path.
 * It then shows or resizes them according to which of UserDao.SubscriptionContinuedMonths and
 * NewSubscriptionContinuedMonths is positive, and whether shopPopupType is SHOP_POPUP or
 * SHOP_SMALL_POPUP. While ShopDao.MSubscribeItemList is non-null, it sets labels, binds click
 * handlers by method name, and calls SetSubscriptionSelectButton (which calls SetSelectButton for
 * each select entry) and SetSubscriptionPurchaseButton. The member-info panels are filled last,
 * outside that check. The methods share mSubscribeSelect, shopPopupType and newPlanProductId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ShopPopup : MonoBehaviour {

	/// <summary>
	/// 2023年2月1日 新規課金プランUI
	/// </summary>
	private void CreateNewSubscribeLayout() {
		// Each of these is filled by Transform.Find on a fixed child path, so every path must
		// exist in the prefab; a missing child returns null and the following .gameObject access
		// throws before any layout is applied.
		GameObject buttonHowTosubscribe = null;
		GameObject buttonWhatSubscribe = null;
		GameObject newPlanBuyButton = null;
		GameObject memberInfo = null;
		GameObject oldPlanBuyButton = null;
		GameObject buttonDescription = null;
		GameObject buttonRestore = null;
		GameObject buttonBottom = null;

		// 不要なレイアウトを非表示に
		mSubscribeContainer.transform.Find("0_Head").gameObject.SetActive(false);
		mSubscribeContainer.transform.Find("1_Info").gameObject.SetActive(false);
		mSubscribeContainer.transform.Find("1_MemberInfo").gameObject.SetActive(false);
		mSubscribeContainer.transform.Find("3_Restore").gameObject.SetActive(false);
		mSubscribeContainer.transform.Find("99_Buttons").gameObject.SetActive(false);

		// オブジェクトを設定
		buttonHowTosubscribe = mSubscribeContainer.transform.Find("10_HowToButton").gameObject;
		buttonWhatSubscribe = mSubscribeContainer.transform.Find("20_GuideButton").gameObject;
		newPlanBuyButton = mSubscribeContainer.transform.Find("30_BuyNewPlan").gameObject;
		memberInfo = mSubscribeContainer.transform.Find("40_MemberInfo").gameObject;
		oldPlanBuyButton = mSubscribeContainer.transform.Find("50_BuyOldPlan").gameObject;
		buttonDescription = mSubscribeContainer.transform.Find("60_DescriptionButton").gameObject;
		buttonRestore = mSubscribeContainer.transform.Find("70_RestoreButton").gameObject;
		buttonBottom = mSubscribeContainer.transform.Find("99_BottomButtons").gameObject;


		// スプライトの参照を設定
		newPlanBuyButton.transform.Find("Texture").GetComponent<UISprite>().spriteName = SubscriptionBackground;
		// The three icon sprites set here are the same ones later reused on the member-info select
		// buttons, so both places show matching artwork.
		newPlanBuyButton.transform.Find("Texture/IconPoint").GetComponent<UISprite>().spriteName = SubscriptionIconPoint;
		newPlanBuyButton.transform.Find("Texture/IconHalf").GetComponent<UISprite>().spriteName = SubscriptionIconHalf;
		newPlanBuyButton.transform.Find("Texture/IconHeart").GetComponent<UISprite>().spriteName = SubscriptionIconHeart;

		// Old-plan sprites are set before any visibility decision, so they are ready even in
		// branches that hide this button.
		oldPlanBuyButton.transform.Find("Head").GetComponent<UISprite>().spriteName = SubscriptionOldBanner;
		oldPlanBuyButton.transform.Find("OldSubscribeGuide").GetComponent<UISprite>().spriteName = SubscriptionOldInfo;

		// Everything up to the closing brace of this block runs only with a loaded item list;
		// without it the new-layout children keep whatever active state the prefab gave them, and
		// only the member-info text below is filled.
		if (ShopDao.MSubscribeItemList != null) {

			// Four cases come from the two month counters, where zero or below means no plan. The
			// combined case must be tested first, because the single-counter else-ifs below would
			// otherwise catch it.
			if (0 < UserDao.SubscriptionContinuedMonths && 0 < UserDao.NewSubscriptionContinuedMonths) {
				// 旧プラン有り、新プラン有り
				buttonHowTosubscribe.SetActive(false);
				buttonWhatSubscribe.SetActive(false);
				newPlanBuyButton.SetActive(false);
				oldPlanBuyButton.SetActive(false);
				memberInfo.transform.Find("Frame/NewPlan").gameObject.SetActive(true);
				memberInfo.transform.Find("Frame/OldPlan").gameObject.SetActive(true);
				// The frame holds both plan blocks, so it is the tallest of the branches. Its
				// collider keeps its own x size, takes the sprite height, and is centred at minus
				// half that height, so with 800 it spans y 0 to -800 below a top pivot (integer
				// division).
				memberInfo.transform.Find("Frame").GetComponent<UISprite>().height = 800;
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size = new Vector3(memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size.x, memberInfo.transform.Find("Frame").GetComponent<UISprite>().height, 0);
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.transform.Find("Frame").GetComponent<UISprite>().height / 2, 0);

				memberInfo.transform.Find("Frame/NewPlan/Buttons/PointSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconPoint;
				memberInfo.transform.Find("Frame/NewPlan/Buttons/HalfSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconHalf;
				memberInfo.transform.Find("Frame/NewPlan/Buttons/HeartSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconHeart;
				memberInfo.transform.Find("Frame/NewPlan/Continue/ContinueBonus").GetComponent<UISprite>().spriteName = SubscriptionContinueBonus;
				// The outer widget and its collider are resized the same way as the frame: 814
				// gives a collider centred at y -407. Here the collider width is taken from the
				// widget width.
				memberInfo.GetComponent<UIWidget>().height = 814;
				memberInfo.GetComponent<BoxCollider>().size = new Vector3(memberInfo.GetComponent<UIWidget>().width, memberInfo.GetComponent<UIWidget>().height, 0);
				memberInfo.GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.GetComponent<UIWidget>().height / 2, 0);
				memberInfo.SetActive(true);
				buttonDescription.SetActive(true);

			} else if (0 < UserDao.NewSubscriptionContinuedMonths) {
				// 旧プラン無し、新プラン有り
				buttonHowTosubscribe.SetActive(false);
				buttonWhatSubscribe.SetActive(false);
				newPlanBuyButton.SetActive(false);
				// With only the new plan, the old-plan purchase stays offered while the new-plan
				// purchase is hidden. The frame shrinks to 550 because the OldPlan block is turned
				// off.
				oldPlanBuyButton.SetActive(true);
				memberInfo.transform.Find("Frame/NewPlan").gameObject.SetActive(true);
				memberInfo.transform.Find("Frame/OldPlan").gameObject.SetActive(false);
				memberInfo.transform.Find("Frame").GetComponent<UISprite>().height = 550;
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size = new Vector3(memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size.x, memberInfo.transform.Find("Frame").GetComponent<UISprite>().height, 0);
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.transform.Find("Frame").GetComponent<UISprite>().height / 2, 0);

				memberInfo.transform.Find("Frame/NewPlan/Buttons/PointSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconPoint;
				memberInfo.transform.Find("Frame/NewPlan/Buttons/HalfSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconHalf;
				memberInfo.transform.Find("Frame/NewPlan/Buttons/HeartSelectButton").GetComponent<UISprite>().spriteName = SubscriptionIconHeart;
				memberInfo.transform.Find("Frame/NewPlan/Continue/ContinueBonus").GetComponent<UISprite>().spriteName = SubscriptionContinueBonus;
				memberInfo.GetComponent<UIWidget>().height = 584;
				// Unlike the both-plans branch, the collider keeps its existing x size here; only
				// height and centre change (584 gives centre -292).
				memberInfo.GetComponent<BoxCollider>().size = new Vector3(memberInfo.GetComponent<BoxCollider>().size.x, memberInfo.GetComponent<UIWidget>().height, 0);
				memberInfo.GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.GetComponent<UIWidget>().height / 2, 0);
				memberInfo.SetActive(true);
				buttonDescription.SetActive(true);

			} else if (0 < UserDao.SubscriptionContinuedMonths) {
				// 旧プラン有り、新プラン無し
				if (shopPopupType == ShopPopupType.SHOP_POPUP) {
					buttonHowTosubscribe.SetActive(false);
					buttonWhatSubscribe.SetActive(true);
					newPlanBuyButton.SetActive(false);
				} else {
					buttonHowTosubscribe.SetActive(true);
					buttonWhatSubscribe.SetActive(false);
					newPlanBuyButton.SetActive(true);
				}
				oldPlanBuyButton.SetActive(false);
				memberInfo.transform.Find("Frame/NewPlan").gameObject.SetActive(false);
				// OldPlan is the only block left, so it is moved to the frame origin and its own
				// header is hidden; the frame then needs just 260 of height.
				memberInfo.transform.Find("Frame/OldPlan").localPosition = new Vector3(0, 0, 0);
				memberInfo.transform.Find("Frame/OldPlan/Head").gameObject.SetActive(false);
				memberInfo.transform.Find("Frame/OldPlan").gameObject.SetActive(true);
				memberInfo.transform.Find("Frame").GetComponent<UISprite>().height = 260;
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size = new Vector3(memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().size.x, memberInfo.transform.Find("Frame").GetComponent<UISprite>().height, 0);
				memberInfo.transform.Find("Frame").GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.transform.Find("Frame").GetComponent<UISprite>().height / 2, 0);

				memberInfo.GetComponent<UIWidget>().height = 274;
				memberInfo.GetComponent<BoxCollider>().size = new Vector3(memberInfo.GetComponent<UIWidget>().width, memberInfo.GetComponent<UIWidget>().height, 0);
				memberInfo.GetComponent<BoxCollider>().center = new Vector3(0, -memberInfo.GetComponent<UIWidget>().height / 2, 0);
				memberInfo.SetActive(true);
				buttonDescription.SetActive(true);

			} else {
				// 旧プラン無し、新プラン無し
				buttonHowTosubscribe.SetActive(true);
				buttonWhatSubscribe.SetActive(false);
				newPlanBuyButton.SetActive(true);
				oldPlanBuyButton.SetActive(true);
				memberInfo.SetActive(false);
				buttonDescription.SetActive(false);
			}
			// Restore and bottom links are enabled in every case; the small popup then turns the
			// bottom links off again.
			buttonRestore.SetActive(true);
			buttonBottom.SetActive(true);

			// The compact popup drops the how-to, description and bottom sections and the old-plan
			// guide image. It then moves Head, BuyButton and Caution up by 100 and shrinks the
			// old-plan widget by 100: a height of 400 becomes 300 with the collider centre at
			// -150. These offsets are relative, so each run on the same objects moves and shrinks
			// them by another 100.
			if (shopPopupType == ShopPopupType.SHOP_SMALL_POPUP) {

				buttonHowTosubscribe.SetActive(false);
				buttonDescription.SetActive(false);
				buttonBottom.SetActive(false);

				oldPlanBuyButton.transform.Find("OldSubscribeGuide").gameObject.SetActive(false);
				oldPlanBuyButton.transform.Find("Head").localPosition = new Vector2(oldPlanBuyButton.transform.Find("Head").localPosition.x,
																						 (oldPlanBuyButton.transform.Find("Head").localPosition.y + 100));
				oldPlanBuyButton.transform.Find("BuyButton").localPosition = new Vector2(oldPlanBuyButton.transform.Find("BuyButton").localPosition.x,
																						 (oldPlanBuyButton.transform.Find("BuyButton").localPosition.y + 100));
				oldPlanBuyButton.transform.Find("Caution").localPosition = new Vector2(oldPlanBuyButton.transform.Find("Caution").localPosition.x,
																					   (oldPlanBuyButton.transform.Find("Caution").localPosition.y + 100));
				oldPlanBuyButton.GetComponent<UIWidget>().height -= 100;
				oldPlanBuyButton.GetComponent<BoxCollider>().size = new Vector3(oldPlanBuyButton.GetComponent<UIWidget>().width, oldPlanBuyButton.GetComponent<UIWidget>().height, 0);
				oldPlanBuyButton.GetComponent<BoxCollider>().center = new Vector3(0, -oldPlanBuyButton.GetComponent<UIWidget>().height / 2, 0);
			}

			// Texts are assigned whether or not the button is visible, so a later SetActive(true)
			// shows correct wording.
			newPlanBuyButton.transform.Find("Texture/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectHead;
			newPlanBuyButton.transform.Find("Caution").GetComponent<UILabel>().text = Message.ShopSubscriptionNewPlanCaution;
			oldPlanBuyButton.transform.Find("Head/Label").GetComponent<UILabel>().text = Message.ShopMemberInfoOldHeader;
			oldPlanBuyButton.transform.Find("Caution").GetComponent<UILabel>().text = Message.ShopSubscriptionOldPlanCaution;

			// LazyLoadで画像を設定
			if (ShopDao.NewSubscribeAnnounceImage != "") {
				// The callback runs once the texture arrives. It sizes the UITexture to the
				// image's pixel size and makes the container 20 taller. It centres the button
				// vertically and calls Reposition so the UITable moves the siblings to fit the new
				// height, then enables the fade-in tween. A 600×300 image gives a container height
				// of 320 and a button y of -160. An empty URL skips loading entirely.
				buttonWhatSubscribe.transform.Find("Button").gameObject.AddComponent<LazyLoadTexture>().SetUrl(ShopDao.NewSubscribeAnnounceImage, delegate(Texture2D texture) {
					int width = texture.width;
					int height = texture.height;

					buttonWhatSubscribe.transform.Find("Button").GetComponent<UITexture>().mainTexture = texture;
					buttonWhatSubscribe.transform.Find("Button").GetComponent<UITexture>().width = width;
					buttonWhatSubscribe.transform.Find("Button").GetComponent<UITexture>().height = height;
					buttonWhatSubscribe.GetComponent<UIWidget>().height = height + 20;
					buttonWhatSubscribe.transform.Find("Button").localPosition = new Vector3(buttonWhatSubscribe.transform.Find("Button").localPosition.x, -(buttonWhatSubscribe.GetComponent<UIWidget>().height / 2), 0);
					mSubscribeContainer.GetComponent<UITable>().Reposition();

					buttonWhatSubscribe.transform.Find("Button").GetComponent<TweenAlpha>().enabled = true;
				});
			}

			// Clearing before Add keeps rebuilt layouts from stacking duplicate handlers. This
			// button uses a UIEventTrigger rather than a UIButton, and the handler is found by the
			// method name on this component.
			buttonWhatSubscribe.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Clear();
			buttonWhatSubscribe.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(this, "OnGuideSubscribe"));

			// ボタン
			buttonHowTosubscribe.transform.Find("Button/Label").GetComponent<UILabel>().text = Message.ShopHowToSubscrive;
			buttonHowTosubscribe.transform.Find("Button").GetComponent<UIButton>().onClick.Clear();
			// Handler names do not follow the variable names: the how-to button calls
			// OnWhatSubscribe, and the description button further down calls OnHowToSubscribe.
			buttonHowTosubscribe.transform.Find("Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnWhatSubscribe"));

			oldPlanBuyButton.transform.Find("OldSubscribeGuide").GetComponent<UIButton>().onClick.Clear();
			oldPlanBuyButton.transform.Find("OldSubscribeGuide").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnOldSubscribeGuide"));

			buttonDescription.transform.Find("Button/Label").GetComponent<UILabel>().text = Message.ShopDescriptionSubscrive;
			buttonDescription.transform.Find("Button").GetComponent<UIButton>().onClick.Clear();
			buttonDescription.transform.Find("Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnHowToSubscribe"));

			buttonRestore.transform.Find("RestoreButton/Label").GetComponent<UILabel>().text = Message.ShopRestore;
			buttonRestore.transform.Find("RestoreButton").GetComponent<UIButton>().onClick.Clear();
			buttonRestore.transform.Find("RestoreButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnRestore"));

			buttonBottom.transform.Find("ButtonTermOfUse").GetComponent<UIButton>().onClick.Clear();
			buttonBottom.transform.Find("ButtonTermOfUse").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnPolicyButton"));

			buttonBottom.transform.Find("ButtonPlivacyPolicy").GetComponent<UIButton>().onClick.Clear();
			buttonBottom.transform.Find("ButtonPlivacyPolicy").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnPrivacyPolicyButton"));

			buttonBottom.transform.Find("ButtonSubscribeHelp/Label").GetComponent<UILabel>().text = Message.ShopButtonSubscribeHelp;
			buttonBottom.transform.Find("ButtonSubscribeHelp").GetComponent<UIButton>().onClick.Clear();
			buttonBottom.transform.Find("ButtonSubscribeHelp").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnSubscribeHelp"));

			buttonBottom.transform.Find("ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			buttonBottom.transform.Find("ButtonTorihikiHou").GetComponent<UIButton>().onClick.Clear();
			buttonBottom.transform.Find("ButtonTorihikiHou").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnTorihikiHou"));



			// 選択情報を設定
			if (ShopDao.MNewSubscriptionSelectInfo != null && ShopDao.MNewSubscriptionSelectInfo.Count > 0) {
				SetSubscriptionSelectButton(newPlanBuyButton.transform.Find("Texture").gameObject, memberInfo.transform.Find("Frame/NewPlan/Buttons").gameObject);
			}

			// 課金
			SetSubscriptionPurchaseButton(oldPlanBuyButton, newPlanBuyButton);

		}

		// This sits outside the item-list check, so member texts are written whenever a counter is
		// positive, even if the frame layout above was skipped.
		if (0 < UserDao.NewSubscriptionContinuedMonths) {
			// 新プラン情報を設定
			SetNewPlanMemberInfo(memberInfo.transform.Find("Frame/NewPlan").gameObject);
		}

		if (0 < UserDao.SubscriptionContinuedMonths) {
			// 旧プラン情報を設定
			SetOldPlanMemberInfo(memberInfo.transform.Find("Frame/OldPlan").gameObject);
		}
	}

	/// <summary>
	/// 2023年2月1日 課金部分
	/// </summary>
	/// <param name="buyOldPlan">古いプランオブジェクト</param>
	/// <param name="buyNewPlan">新しいプランオブジェクト</param>
	private void SetSubscriptionPurchaseButton(GameObject buyOldPlan, GameObject buyNewPlan) {
		// 情報リストで一番地を使う
		bool foundFirst = false;
		// The first item of type 1 (an item with no type key also counts as 1) goes to the
		// old-plan button. Every other item, including later type-1 items, rewrites the new-plan
		// button, so the last of those wins. For items A(1), B(2), C(1), the old button gets A and
		// the new button ends with C. newPlanProductId ends as the last item's id.
		foreach (Dictionary<string, object> subscriptionItem in ShopDao.MSubscribeItemList) {
			// Each item must hold a string under product_id; a missing key or another type throws
			// here and stops the loop.
			string productId = (string)subscriptionItem["product_id"];
			int type = subscriptionItem.ContainsKey("type") ? Convert.ToInt32(subscriptionItem["type"]) : 1;

			newPlanProductId = productId;

			if (type == 1 && !foundFirst) {
				// 旧課金プランのボタン
				buyOldPlan.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = string.Format(Message.ShopCourseAdmissionOld, GetPrice(productId));
				// parameters[0] is the first argument of OnTapSubscribe; the product id is stored
				// now and passed on tap.
				EventDelegate oldEventDelegate = new EventDelegate(this, "OnTapSubscribe");
				oldEventDelegate.parameters[0].value = productId;
				buyOldPlan.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Clear();
				buyOldPlan.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Add(oldEventDelegate);
				foundFirst = true;
			} else {
				// 新規課金プランのボタン
				buyNewPlan.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = string.Format(Message.ShopCourseAdmissionNew, GetPrice(productId));
				EventDelegate newEventDelegate = new EventDelegate(this, "OnTapNewSubscribe");
				newEventDelegate.parameters[0].value = productId;
				// The purchase delegate receives the select list object itself as its second
				// argument, along with the product id.
				newEventDelegate.parameters[1].value = ShopDao.MNewSubscriptionSelectInfo;
				buyNewPlan.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Clear();
				buyNewPlan.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Add(newEventDelegate);
				// 新規課金プラン
				newPlanProductId = productId;
			}
		}
	}

	/// <summary>
	/// 2023年2月1日
	/// </summary>
	private void SetSelectButton(GameObject buttonObject, int subscriptionSelectId, string displayName, string detail, bool userSelectedType, int type) {
		// Shows one select button and binds OnTapSubscriptionSelect with the select id, the
		// mSubscribeSelect value at this moment, and the type. The stored int does not follow
		// later changes to mSubscribeSelect until the buttons are rebuilt.
		buttonObject.SetActive(true);
		buttonObject.transform.Find("Selected/Label").GetComponent<UILabel>().text = Message.ShopMemberInfoItemSelected;
		EventDelegate eventDelegate = new EventDelegate(this, "OnTapSubscriptionSelect");
		eventDelegate.parameters[0].value = subscriptionSelectId;
		eventDelegate.parameters[1].value = mSubscribeSelect;
		eventDelegate.parameters[2].value = type;
		buttonObject.GetComponent<UIButton>().onClick.Clear();
		buttonObject.GetComponent<UIButton>().onClick.Add(eventDelegate);
		buttonObject.transform.Find("Label").GetComponent<UILabel>().text = displayName;
		buttonObject.transform.Find("Detail").GetComponent<UILabel>().text = detail;
		// Setting all four UIButton colours fixes the tint across hover and press. The selected
		// option is opaque white, shows its Selected marker, and loses its collider so it cannot
		// be tapped again. Others are grey (192/255) at about 63% alpha (160/255), with the marker
		// hidden and the collider on.
		if (userSelectedType) {
			Color c = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1f);
			buttonObject.GetComponent<UISprite>().color = c;
			buttonObject.GetComponent<UIButton>().defaultColor = c;
			buttonObject.GetComponent<UIButton>().hover = c;
			buttonObject.GetComponent<UIButton>().pressed = c;
			buttonObject.GetComponent<UIButton>().disabledColor = c;
			buttonObject.transform.Find("Selected").gameObject.SetActive(true);
			buttonObject.GetComponent<BoxCollider>().enabled = false;
		} else {
			Color c = new Color(192f / 255f, 192f / 255f, 192f / 255f, 160f / 255f);
			buttonObject.GetComponent<UISprite>().color = c;
			buttonObject.GetComponent<UIButton>().defaultColor = c;
			buttonObject.GetComponent<UIButton>().hover = c;
			buttonObject.GetComponent<UIButton>().pressed = c;
			buttonObject.GetComponent<UIButton>().disabledColor = c;
			buttonObject.transform.Find("Selected").gameObject.SetActive(false);
			buttonObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// 2023年2月1日 新規課金パターンの選択ボタン
	/// </summary>
	/// <param name="labelParent">newPlanBuyButton.transform.Find("Texture")</param>
	/// <param name="buttonParent">memberInfo.transform.Find("Frame/NewPlan/Buttons")</param>
	private void SetSubscriptionSelectButton(GameObject labelParent, GameObject buttonParent) {
		// The icons inside the new-plan buy button and the select buttons in the member panel
		// receive the same texts, so both views describe each option identically.
		GameObject iconPoint = labelParent.transform.Find("IconPoint").gameObject;
		GameObject iconHalf = labelParent.transform.Find("IconHalf").gameObject;
		GameObject iconHeart = labelParent.transform.Find("IconHeart").gameObject;

		GameObject pointSelectButton = buttonParent.transform.Find("PointSelectButton").gameObject;
		GameObject halfSelectButton = buttonParent.transform.Find("HalfSelectButton").gameObject;
		GameObject heartSelectButton = buttonParent.transform.Find("HeartSelectButton").gameObject;

		// All three buttons are hidden first, so only types present in the list reappear.
		pointSelectButton.SetActive(false);
		halfSelectButton.SetActive(false);
		heartSelectButton.SetActive(false);

		// Missing keys default to 0. An entry with type outside 1–3 is ignored, and a repeated
		// type overwrites the earlier entry's labels and button.
		foreach (Dictionary<string, object> subscriptionSelectItem in ShopDao.MNewSubscriptionSelectInfo) {
			int subscriptionSelectId = subscriptionSelectItem.ContainsKey("subscription_select_id") ? Convert.ToInt32(subscriptionSelectItem["subscription_select_id"]) : 0;
			int type = subscriptionSelectItem.ContainsKey("type") ? Convert.ToInt32(subscriptionSelectItem["type"]) : 0;
			int chargePoint = subscriptionSelectItem.ContainsKey("charge_point") ? Convert.ToInt32(subscriptionSelectItem["charge_point"]) : 0;
			int freePoint = subscriptionSelectItem.ContainsKey("free_point") ? Convert.ToInt32(subscriptionSelectItem["free_point"]) : 0;
			int bonusPoint = subscriptionSelectItem.ContainsKey("bonus_point") ? Convert.ToInt32(subscriptionSelectItem["bonus_point"]) : 0;
			int chargeHeart = subscriptionSelectItem.ContainsKey("charge_heart") ? Convert.ToInt32(subscriptionSelectItem["charge_heart"]) : 0;
			int freeHeart = subscriptionSelectItem.ContainsKey("free_heart") ? Convert.ToInt32(subscriptionSelectItem["free_heart"]) : 0;
			int bonusHeart = subscriptionSelectItem.ContainsKey("bonus_heart") ? Convert.ToInt32(subscriptionSelectItem["bonus_heart"]) : 0;

			string displayName = "";
			string detail = "";
			// Selection is matched on type, not on subscription_select_id.
			bool selected = type == mSubscribeSelect;
			// Totals add paid, free and bonus amounts, and the detail shows paid against free plus
			// bonus. Charge 1000, free 200, bonus 100 give a total of 1300 and a detail of 1000 /
			// 300.
			int pointSum = chargePoint + freePoint + bonusPoint;
			int heartSum = chargeHeart + freeHeart + bonusHeart;
			int freeSumPoint = freePoint + bonusPoint;
			int freeSumHeart = freeHeart + bonusHeart;
			// Type 1 grants points only, 2 grants both points and hearts, and 3 grants hearts
			// only, each with its own message format.
			if (type == 1) {
				displayName = string.Format(Message.ShopSubscriptionSelectItemPoint, pointSum);
				detail = string.Format(Message.ShopSubscriptionSelectItemPointDetail, chargePoint, freeSumPoint);
				iconPoint.transform.Find("Item").GetComponent<UILabel>().text = displayName;
				iconPoint.transform.Find("Detail").GetComponent<UILabel>().text = detail;
				SetSelectButton(pointSelectButton, subscriptionSelectId, displayName, detail, selected, type);
			} else if (type == 2)  {
				displayName = string.Format(Message.ShopSubscriptionSelectItemHalf, pointSum, heartSum);
				detail = string.Format(Message.ShopSubscriptionSelectItemHalfDetail, chargePoint, freeSumPoint, chargeHeart, freeSumHeart);
				iconHalf.transform.Find("Item").GetComponent<UILabel>().text = displayName;
				iconHalf.transform.Find("Detail").GetComponent<UILabel>().text = detail;
				SetSelectButton(halfSelectButton, subscriptionSelectId, displayName, detail, selected, type);
			} else if (type == 3)  {
				displayName = string.Format(Message.ShopSubscriptionSelectItemHeart, heartSum);
				detail = string.Format(Message.ShopSubscriptionSelectItemHeartDetail, chargeHeart, freeSumHeart);
				iconHeart.transform.Find("Item").GetComponent<UILabel>().text = displayName;
				iconHeart.transform.Find("Detail").GetComponent<UILabel>().text = detail;
				SetSelectButton(heartSelectButton, subscriptionSelectId, displayName, detail, selected, type);
			}
		}
	}

	/// <summary>
	/// 2023年2月1日
	/// </summary>
	private void SetNewPlanMemberInfo(GameObject memberInfo) {
		memberInfo.transform.Find("Head/Label").GetComponent<UILabel>().text = Message.ShopMemberInfoHeader;
		memberInfo.transform.Find("Label").GetComponent<UILabel>().text = Message.ShopMemberInfoSelect;
		memberInfo.transform.Find("Caution").GetComponent<UILabel>().text = Message.ShopMemberInfoNewCaution;

		// 継続情報
		memberInfo.transform.Find("Continue/ContinueLabel").GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
		// The month count is read from the new-plan counter even though the caller also shows this
		// panel when both plans exist.
		memberInfo.transform.Find("Continue/Month").GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.NewSubscriptionContinuedMonths);
		// The end date is used only when it has at least 10 characters. Its year, month and day
		// are cut at offsets 0–4, 5–7 and 8–10, which assumes a yyyy-MM-dd prefix.
		if (!string.IsNullOrEmpty(ShopDao.MNewSubscriptionEndDate) && ShopDao.MNewSubscriptionEndDate.Length >= 10) {
			// 10桁目までによって日付部分のみを取得
			// “2020-04-19T02:57:55.590Z”のような形で取るので
			memberInfo.transform.Find("Continue/EndDate").GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, ShopDao.MNewSubscriptionEndDate.Substring(0, 4),
																									   ShopDao.MNewSubscriptionEndDate.Substring(5, 2),
																									   ShopDao.MNewSubscriptionEndDate.Substring(8, 2));
			// The continue bonus badge is only turned on here, never off, so it keeps its prior
			// state when ContinuedBonus is not 1 or the date is missing.
			if (ShopDao.ContinuedBonus == 1) {
				memberInfo.transform.Find("Continue/ContinueBonus").gameObject.SetActive(true);
			}
		} else {
			// Without a usable end date, the format still runs with three empty strings so the
			// label keeps its fixed wording.
			memberInfo.transform.Find("Continue/EndDate").GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, "", "", "");
		}

		// 誕生日
		string stringBirthDay = UserDao.BirthDay.ToString();
		memberInfo.transform.Find("Birthday/BirthdayLabel").GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
		// BirthDay must be an eight-digit yyyyMMdd number, split 4/2/2. Zero or any other length
		// shows the no-birthday message instead.
		if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
			memberInfo.transform.Find("Birthday/BirthdayInfo").GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoBirthday, stringBirthDay.Substring(0, 4),
																											 stringBirthDay.Substring(4, 2),
																											 stringBirthDay.Substring(6, 2));
		} else {
			memberInfo.transform.Find("Birthday/BirthdayInfo").GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
		}
	}
}
