/*
 * Builds the legacy subscription-plan section and the point-purchase list of the shop popup,
 * filling NGUI objects found by child path from the ShopDao and UserDao data. The subscription
 * code uses at most one plan entry and switches between a buy button and a member-status panel
 * depending on whether the user has any subscribed months. The point list clones hidden template
 * rows once per product, attaching click delegates that carry the product id and filing each clone
 * by product id in mPointCreateContainer. Limited-time and login-bonus offers are created first,
 * then regular items, and the index keeps counting across both. SetBonusItemLabel raises
 * bonusItemNoteFlag, which SetBonusItemNote reads and then clears, so the note must be set after
 * every row has been built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public partial class ShopPopup : MonoBehaviour
{
    /// <summary>
    /// プラン情報UIパーツ（旧プランのため非推奨）
    /// </summary>
    /// <param name="memberInfo">プラン情報パーツ</param>
    private void SetOldPlanMemberInfo(GameObject memberInfo)
    {
        // Every Find path must exist under memberInfo, because Transform.Find returns null for a
        // missing child and the chained GetComponent or gameObject access then throws.
        memberInfo.transform.Find("Head/Label").GetComponent<UILabel>().text = Message.ShopMemberInfoOldHeader;
        memberInfo.transform.Find("Continue/ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
        memberInfo.transform.Find("Continue/Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);
        // The end date needs at least 10 characters: characters 0–3, 5–6 and 8–9 become the three
        // format arguments, and positions 4 and 7 are skipped as separators.
        if (!string.IsNullOrEmpty(ShopDao.MSubscriptionEndDate) && ShopDao.MSubscriptionEndDate.Length >= 10) {
            memberInfo.transform.Find("Continue/EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, ShopDao.MSubscriptionEndDate.Substring(0, 4), ShopDao.MSubscriptionEndDate.Substring(5, 2), ShopDao.MSubscriptionEndDate.Substring(8, 2));
        } else {
            // Empty strings still fill all three format slots, so the caption renders with its
            // fixed text but without digits.
            memberInfo.transform.Find("Continue/EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, "", "", "");
        }
        memberInfo.transform.Find("FreeStory/FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
        memberInfo.transform.Find("FreeStory/StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);

        // The caution text appears only when some member story tickets are invalid. Otherwise the
        // caution is hidden, and the ticket count moves to local y 0 while keeping its x and z.
        if (ShopDao.InvalidMemberStoryTicketNum > 0) {
            memberInfo.transform.Find("FreeStory/Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, ShopDao.InvalidMemberStoryTicketNum.ToString());
        } else {
            memberInfo.transform.Find("FreeStory/Caution").gameObject.SetActive(false);
            // The position is read and written back with only y changed, because
            // Transform.localPosition returns a struct copy that has to be reassigned as a whole.
            var basePosition = memberInfo.transform.Find("FreeStory/StoryNum").transform.localPosition;
            memberInfo.transform.Find("FreeStory/StoryNum").transform.localPosition = new Vector3(basePosition.x, 0, basePosition.z);
        }
        var birthday = UserDao.BirthDay.ToString();
        memberInfo.transform.Find("Birthday/BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
        // Zero means no birthday is set. The value must have exactly eight digits, which are split
        // 4/2/2, so digits abcdefgh become "abcd", "ef" and "gh". Any other length shows the
        // no-birthday message.
        if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
            memberInfo.transform.Find("Birthday/BirthdayInfo").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoBirthday, birthday.Substring(0, 4), birthday.Substring(4, 2), birthday.Substring(6, 2));
        } else {
            memberInfo.transform.Find("Birthday/BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
        }
    }

    /// <summary>
    /// サブスクリプション獲得用のコンテナサイズ生成（旧プランのため非推奨）
    /// </summary>
    private void CreateOldSubscribeLayout()
    {
        // If the plan list is null, the whole plan setup is skipped, and only the one-time button
        // and label setup below can still run.
        if (ShopDao.MSubscribeItemList != null) {
            var index = 0;
            foreach (Dictionary<string, object> map in ShopDao.MSubscribeItemList) {
                // Entries whose "type" key is present and not 1 are skipped. Entries without a
                // "type" key are treated as usable.
                if (map.ContainsKey("type") && Convert.ToInt32(map["type"]) != 1) {
                    continue;
                }
                // This direct cast requires "product_id" to be present and to hold a string, or an
                // exception is thrown.
                var productId = (string)map["product_id"];

                var buyButton = mSubscribeContainer.transform.Find("0_Head/BuyButton").gameObject;
                var subscribeInfo = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo").gameObject;
                var continueInfo = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Continue").gameObject;
                var freeStoryInfo = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/FreeStory").gameObject;
                var birthdayInfo = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Birthday").gameObject;

                var shopInfo = mSubscribeContainer.transform.Find("1_Info").gameObject;
                var memberInfo = mSubscribeContainer.transform.Find("1_MemberInfo").gameObject;

                // The buy button label is ShopCourseAdmission formatted with the price text that
                // GetPrice returns for this product.
                buyButton.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ShopCourseAdmission, GetPrice(productId));

                // NGUI's EventDelegate binds to OnTapSubscribe by name. Its first parameter is
                // preset to the product id, so the handler receives it when the button is tapped.
                var dele = new EventDelegate(this, "OnTapSubscribe");
                dele.parameters[0].value = productId;
                buyButton.GetComponent<UIButton>().onClick.Add(dele);

                // サブスクリプション登録していればコンテナ生成
                if (UserDao.SubscriptionContinuedMonths > 0) {
                    // The user is subscribed (continued months above zero), so the buy button is
                    // hidden and the head's SubscribeInfo is filled with the same continue, ticket
                    // and birthday fields that SetOldPlanMemberInfo sets, using paths relative to
                    // each sub-panel.
                    buyButton.SetActive(false);

                    continueInfo.transform.Find("ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
                    continueInfo.transform.Find("Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);
                    // The same rule as the member panel applies here: a string of at least 10
                    // characters gives the year, month and day slices, and anything shorter gives
                    // blank slots.
                    if (!string.IsNullOrEmpty(ShopDao.MSubscriptionEndDate) && ShopDao.MSubscriptionEndDate.Length >= 10) {
                        continueInfo.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, ShopDao.MSubscriptionEndDate.Substring(0, 4), ShopDao.MSubscriptionEndDate.Substring(5, 2), ShopDao.MSubscriptionEndDate.Substring(8, 2));
                    } else {
                        continueInfo.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, "", "", "");
                    }
                    freeStoryInfo.transform.Find("FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
                    freeStoryInfo.transform.Find("StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);

                    // When there are no invalid tickets, the caution is hidden and the ticket
                    // count is reset to local y 0, as in SetOldPlanMemberInfo.
                    if (ShopDao.InvalidMemberStoryTicketNum > 0) {
                        freeStoryInfo.transform.Find("Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, ShopDao.InvalidMemberStoryTicketNum.ToString());
                    } else {
                        freeStoryInfo.transform.Find("Caution").gameObject.SetActive(false);
                        var basePosition = freeStoryInfo.transform.Find("StoryNum").transform.localPosition;
                        freeStoryInfo.transform.Find("StoryNum").transform.localPosition = new Vector3(basePosition.x, 0, basePosition.z);
                    }
                    var birthday = UserDao.BirthDay.ToString();
                    birthdayInfo.transform.Find("BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
                    // An eight-digit birthday value is split 4/2/2. Zero or any other length shows
                    // the no-birthday text.
                    if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
                        birthdayInfo.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoBirthday, birthday.Substring(0, 4), birthday.Substring(4, 2), birthday.Substring(6, 2));
                    } else {
                        birthdayInfo.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
                    }

                    // SubscribeInfo is turned on here because the unsubscribed branch turns it
                    // off.
                    subscribeInfo.SetActive(true);

                    // In the tab popup, a subscriber sees the member panel with a how-to button
                    // wired to OnHowToSubscribe. Any other popup type shows the shop info panel
                    // instead.
                    if (shopPopupType == ShopPopupType.SHOP_TAB_POPUP) {
                        shopInfo.SetActive(false);
                        memberInfo.SetActive(true);
                        memberInfo.transform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToSubscrive;
                        var helpDelegate = new EventDelegate(this, "OnHowToSubscribe");
                        memberInfo.transform.Find("X_HowToButton").GetComponent<UIButton>().onClick.Add(helpDelegate);
                    } else {
                        shopInfo.SetActive(true);
                        memberInfo.SetActive(false);
                    }
                } else {
                    // The user is not subscribed, so the buy button and the shop info panel are
                    // shown, and the member status is hidden.
                    buyButton.SetActive(true);
                    subscribeInfo.SetActive(false);

                    shopInfo.SetActive(true);
                    memberInfo.SetActive(false);
                }

                // サブスクリプション未登録者またはショップのポップアップなら詳細画像
                if (shopPopupType == ShopPopupType.SHOP_TAB_POPUP && UserDao.SubscriptionContinuedMonths <= 0 || shopPopupType == ShopPopupType.SHOP_SMALL_POPUP) {
                    // The condition above groups as (tab popup and not subscribed) or small popup,
                    // which are the cases where shopInfo was made visible. An empty image URL
                    // skips the download.
                    if (ShopDao.ShopPlanInfoImgUrl != string.Empty) {
                        // The callback runs when the download finishes, after this method has
                        // returned. MakePixelPerfect resizes the UITexture to the loaded texture's
                        // pixel size.
                        StartCoroutine(CommonWebRequest.Texture(ShopDao.ShopPlanInfoImgUrl, (texture) => {
                            var infoTexture = shopInfo.transform.Find("Texture").GetComponent<UITexture>();
                            infoTexture.mainTexture = texture;
                            infoTexture.MakePixelPerfect();
                        }));
                    }
                }

                // The break ends the loop after the first usable entry, so at most one plan is
                // laid out and index never goes above 1.
                index++;
                break;
            }
        }

        // The buttons and restore setup run only while isCreatedSubscribe is false. This block
        // runs even when the plan list was null.
        if (!isCreatedSubscribe) {
            // ショップの場合は規約関連非表示
            if (shopPopupType == ShopPopupType.SHOP_SMALL_POPUP) {
                // The small shop popup hides the four legal and help buttons, while their handlers
                // below are still rewired.
                mSubscribeContainer.transform.Find("99_Buttons/ButtonTermOfUse").gameObject.SetActive(false);
                mSubscribeContainer.transform.Find("99_Buttons/ButtonPlivacyPolicy").gameObject.SetActive(false);
                mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp").gameObject.SetActive(false);
                mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou").gameObject.SetActive(false);
            }

            mSubscribeContainer.transform.Find("1_Info/Label").GetComponent<UILabel>().text = Message.ShopSubscribeMessage;
            // The table is repositioned right after the info label text changes, so rows are laid
            // out again for the label's new size.
            mSubscribeContainer.GetComponent<UITable>().Reposition();

            mSubscribeContainer.transform.Find("3_Restore/RestoreButton/Label").GetComponent<UILabel>().text = Message.ShopRestore;
            // Each button's onClick is cleared before its handler is added, so repeated runs leave
            // exactly one delegate per button.
            mSubscribeContainer.transform.Find("3_Restore/RestoreButton").GetComponent<UIButton>().onClick.Clear();
            mSubscribeContainer.transform.Find("3_Restore/RestoreButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnRestore"));

            mSubscribeContainer.transform.Find("99_Buttons/ButtonTermOfUse").GetComponent<UIButton>().onClick.Clear();
            mSubscribeContainer.transform.Find("99_Buttons/ButtonTermOfUse").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnPolicyButton"));

            mSubscribeContainer.transform.Find("99_Buttons/ButtonPlivacyPolicy").GetComponent<UIButton>().onClick.Clear();
            mSubscribeContainer.transform.Find("99_Buttons/ButtonPlivacyPolicy").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnPrivacyPolicyButton"));

            mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp/Label").GetComponent<UILabel>().text = Message.ShopButtonSubscribeHelp;
            mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp").GetComponent<UIButton>().onClick.Clear();
            mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnSubscribeHelp"));

            mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
            mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou").GetComponent<UIButton>().onClick.Clear();
            mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnTorihikiHou"));
        }
    }

    /// <summary>
    /// ポイント購入用のコンテナ生成
    /// </summary>
    private void CreatePointContainer()
    {
        // The list is built only once. isCreatedPoint is set at the end, and later calls do
        // nothing.
        if (!isCreatedPoint) {
            var trans = mPointContainer.transform;

            // A fresh map from product id to row object is filled by this method and by the
            // limited-item and login-bonus creators.
            mPointCreateContainer = new Dictionary<string, GameObject>();

            //ベース作成
            GameObject createPointBase;
            GameObject createLimitedPointBase;
            GameObject createLogBonusSalePointBase;
            // On a redraw the templates are no longer under the container, because a previous
            // build moved them under this popup. They are looked up under pointItemChangeParent
            // instead.
            if (isRedaw) {
                createPointBase = pointItemChangeParent.Find("PointItemBase").gameObject;
                createLimitedPointBase = pointItemChangeParent.Find("LimitedPointItemBase").gameObject;
                createLogBonusSalePointBase = pointItemChangeParent.Find("LoginBonusSalePointItemBase").gameObject;
            } else {
                createPointBase = trans.Find("PointItemBase").gameObject;
                createLimitedPointBase = trans.Find("LimitedPointItemBase").gameObject;
                createLogBonusSalePointBase = trans.Find("LoginBonusSalePointItemBase").gameObject;
            }

            // An inactive regular template means it was parked by an earlier build. All three
            // templates are moved back under pointItemObejctParent, and only the regular one is
            // reactivated here, because the limited template is reactivated by
            // CreateLimiteditemContainer when it is needed.
            if (!createPointBase.gameObject.activeSelf) {
                createPointBase.transform.parent = pointItemObejctParent;
                createLimitedPointBase.transform.parent = pointItemObejctParent;
                createLogBonusSalePointBase.transform.parent = pointItemObejctParent;
                createPointBase.gameObject.SetActive(true);
            }


            // If the point list is null, no rows are created and the bonus note is not touched,
            // but the labels, help button and template parking below still run.
            if (ShopDao.MPointItemList != null) {
                int index = 0;

                foreach (Dictionary<string, object> map in ShopDao.MPointItemList) {
                    var limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;
                    // A row is a limited offer only when "is_limited_item" is true and
                    // "limited_item_info" is a non-empty dictionary. This read has no ContainsKey
                    // check, so both keys must be present.
                    if (Convert.ToBoolean(map["is_limited_item"]) && limitedItemInfo != null && limitedItemInfo.Count != 0) {
                        // Special offers are numbered first. For example, two limited items take
                        // indices 0 and 1, and the first regular row then gets 2.
                        CreateLimiteditemContainer("point", map, index);
                        index++;
                    }

                    //ログインボーナスポイント割引があり作成
                    if (map.ContainsKey("is_login_bonus_sale") && Convert.ToBoolean(map["is_login_bonus_sale"])) {
                        // A login-bonus sale entry gets its own row and index. An entry flagged as
                        // both limited and login-bonus sale reaches both creators.
                        CreateLoginBonusSaleContainer("point", map, index, mPointCreateContainer);
                        index++;
                    }
                }

                // Once the special rows exist, their templates are parked under the popup and
                // hidden, so they are not children of the container table.
                createLimitedPointBase.transform.parent = transform;
                createLimitedPointBase.SetActive(false);

                createLogBonusSalePointBase.transform.parent = transform;
                createLogBonusSalePointBase.SetActive(false);

                var isLoginSale = false;
                foreach (Dictionary<string, object> map in ShopDao.MPointItemList) {
                    // Missing flags count as false here, so a plain entry needs neither key to be
                    // listed as a regular row.
                    var isLimitedValue = map.ContainsKey("is_limited_item") ? Convert.ToBoolean(map["is_limited_item"]) : false;
                    isLoginSale = map.ContainsKey("is_login_bonus_sale") ? Convert.ToBoolean(map["is_login_bonus_sale"]) : false;
                    if (!isLimitedValue && !isLoginSale) {
                        //ベースから作成
                        var createPoint = Instantiate(createPointBase, trans) as GameObject;
                        // Names are zero-padded to three digits (index 7 gives "007"), so names up
                        // to 999 compare as text in creation order.
                        createPoint.name = index.ToString().PadLeft(3, '0');


                        //ボタンイベント
                        var dele = new EventDelegate(this, "OnTapPoint");
                        // This is the same delegate pattern as the subscribe button: OnTapPoint
                        // receives this product id when the row's buy trigger is clicked.
                        dele.parameters[0].value = (string)map["product_id"];
                        createPoint.transform.Find("BuyButton").GetComponent<UIEventTrigger>().onClick.Add(dele);

                        //表記を変更
                        createPoint.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
                        createPoint.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

                        // These two calls decide the free-point text, the sale badge and the
                        // bonus-item badge from the entry's counts. The bonus call may raise
                        // bonusItemNoteFlag.
                        SetFreePointLabel(map, createPoint);
                        SetBonusItemLabel(map, createPoint);

                        // Dictionary.Add throws if this product id is already a key in
                        // mPointCreateContainer.
                        mPointCreateContainer.Add((string)map["product_id"], createPoint);

                        index++;
                    }
                }
                // This has to follow the loop, because the note's visibility depends on whether
                // any row set bonusItemNoteFlag.
                SetBonusItemNote(trans);
            }

            //説明分変更
            trans.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
            trans.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;

            // Only the tab popup gets the how-to label and the OnPointHelp handler.
            if (shopPopupType == ShopPopupType.SHOP_TAB_POPUP) {
                trans.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToPoint;
                var helpDelegate = new EventDelegate(this, "OnPointHelp");
                trans.Find("X_HowToButton/Button").gameObject.GetComponent<UIButton>().onClick.Add(helpDelegate);
            }

            // This records where the templates sat while cloning and marks the popup itself as
            // their parking place, which the isRedaw lookup at the top relies on.
            pointItemObejctParent = createPointBase.transform.parent;
            pointItemChangeParent = transform;

            // The regular template is parked outside the container and hidden before Reposition,
            // so the table lays out only the cloned rows.
            createPointBase.transform.parent = transform;
            createPointBase.SetActive(false);
            trans.GetComponent<UITable>().Reposition();

            isCreatedPoint = true;
        }
    }

    /// <summary>
    /// 期間限定アイテムの期間かどうかで生成
    /// </summary>
    private void CreateLimiteditemContainer(string createBase, Dictionary<string, object> map, int index)
    {
        GameObject createObject;
        // The product is marked in isLimitedItemCount before its row is built.
        isLimitedItemCount[(string)map["product_id"]] = true;

        if (createBase == "point") {
            Transform trans = mPointContainer.transform;
            // The template is looked up under the point container. If it is inactive, it is moved
            // under pointItemObejctParent and activated, so the clone starts out active.
            var createPointBase = trans.Find("LimitedPointItemBase").gameObject;
            if (!createPointBase.gameObject.activeSelf) {
                createPointBase.transform.parent = pointItemObejctParent;
                createPointBase.gameObject.SetActive(true);
            }

            // The clone is parented to the container and named by zero-padded index, like the
            // regular rows.
            createObject = Instantiate(createPointBase, trans) as GameObject;
            createObject.name = index.ToString().PadLeft(3, '0');

            var dele = new EventDelegate(this, "OnTapPoint");
            dele.parameters[0].value = (string)map["product_id"];
            createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>().onClick.Add(dele);

            createObject.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
            createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

            // The limited-info dictionary must hold the caption, end time, image file name and
            // server "now" time. A missing key throws KeyNotFoundException.
            var limitedValue = map["limited_item_info"] as Dictionary<string, object>;

            createObject.transform.Find("LimitedCaption").GetComponent<UILabel>().text = limitedValue["limited_item_caption"].ToString();

            // The end time text is stored with the row's countdown label (added below) as one
            // entry per product.
            Dictionary<string, object> endTimeDic = new Dictionary<string, object>();
            endTimeDic.Add("limit_time", limitedValue["limited_item_time"].ToString());

            //画像差し替え
            var url = MasterDao.SetPathUrl(limitedValue["limited_item_image_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            // The image is requested only when SetPathUrl returns a non-empty URL. LazyLoadTexture
            // calls back with the texture, which then gets the alpha tween enabled and white
            // colour.
            if (url != string.Empty) {
                createObject.AddComponent<LazyLoadTexture>().SetUrl(url, (texture) => {
                    createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                    createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                    createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
                });
            }

            createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
            // The remaining time is the server's "now" value subtracted from the end time, both
            // parsed with the invariant culture. DateTime.Parse throws FormatException if either
            // text cannot be parsed.
            createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>().text = SetEndLimitedItemTime(DateTime.Parse(limitedValue["limited_now_date_time"].ToString(), CultureInfo.InvariantCulture), DateTime.Parse(limitedValue["limited_item_time"].ToString(), CultureInfo.InvariantCulture));

            // Only the first limited item of either kind sets nowLimitedItemTime, because
            // insertNowTimeFlag stops later items from overwriting it.
            if (!insertNowTimeFlag) {
                nowLimitedItemTime = DateTime.Parse(limitedValue["limited_now_date_time"].ToString(), CultureInfo.InvariantCulture);
                insertNowTimeFlag = true;
            }

            // The stored label is the same UILabel that already shows the initial remaining time.
            endTimeDic.Add("label", createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>());

            uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
            // The indexer replaces any earlier entry for this product id. uLimitedItemList then
            // refers to the point list object itself, not a copy.
            uLimitedItemPointList[(string)map["product_id"]] = endTimeDic;
            uLimitedItemList = uLimitedItemPointList;

            // The free-point and sale text uses the same rules as regular rows. Limited rows get
            // no bonus-item label.
            SetFreePointLabel(map, createObject);

            // Dictionary.Add throws if this product id already has a row.
            mPointCreateContainer.Add((string)map["product_id"], createObject);
        } else if (createBase == "heart") {
            // The heart branch repeats the point steps with the heart container and template, the
            // OnTapHeart handler, a name of the entry's name plus HeartUnit, the heart list and
            // mHeartCreateContainer.
            Transform trans = mHeartContainer.transform;
            var createHeartBase = trans.Find("LimitedHeartItemBase").gameObject;
            if (!createHeartBase.gameObject.activeSelf) {
                createHeartBase.transform.parent = heartItemObejctParent;
                createHeartBase.gameObject.SetActive(true);
            }

            createObject = Instantiate(createHeartBase, trans) as GameObject;
            createObject.name = index.ToString().PadLeft(3, '0');

            var dele = new EventDelegate(this, "OnTapHeart");
            dele.parameters[0].value = (string)map["product_id"];
            createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>().onClick.Add(dele);

            createObject.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"] + Message.HeartUnit;
            createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

            var limitedValue = map["limited_item_info"] as Dictionary<string, object>;

            createObject.transform.Find("LimitedCaption").GetComponent<UILabel>().text = limitedValue["limited_item_caption"].ToString();

            Dictionary<string, object> endTimeDic = new Dictionary<string, object>();
            endTimeDic.Add("limit_time", limitedValue["limited_item_time"].ToString());

            //画像差し替え
            var url = MasterDao.SetPathUrl(limitedValue["limited_item_image_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            if (url != string.Empty) {
                createObject.AddComponent<LazyLoadTexture>().SetUrl(url, (texture) => {
                    createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                    createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                    createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
                });
            }

            createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
            // The countdown text is computed as in the point branch, from the server "now" value
            // and the end time.
            createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>().text = SetEndLimitedItemTime(DateTime.Parse(limitedValue["limited_now_date_time"].ToString(), CultureInfo.InvariantCulture), DateTime.Parse(limitedValue["limited_item_time"].ToString(), CultureInfo.InvariantCulture));

            endTimeDic.Add("label", createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>());

            uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
            // Like the point branch, the indexer replaces a prior entry for this product, and
            // uLimitedItemList refers to the heart list object.
            uLimitedItemHeartList[(string)map["product_id"]] = endTimeDic;
            uLimitedItemList = uLimitedItemHeartList;

            if (!insertNowTimeFlag) {
                nowLimitedItemTime = DateTime.Parse(limitedValue["limited_now_date_time"].ToString(), CultureInfo.InvariantCulture);
                insertNowTimeFlag = true;
            }

            // This row is labelled with SetFreeHeartLabel instead of the point version.
            SetFreeHeartLabel(map, createObject);
            mHeartCreateContainer.Add((string)map["product_id"], createObject);
        }
    }

    /// <summary>
    /// 期間限定アイテムの終了時刻文字列セット
    /// </summary>
    /// <param name="now">現在時刻</param>
    /// <param name="endLimitedItem">終了時刻</param>
    private string SetEndLimitedItemTime(DateTime now, DateTime endLimitedItem)
    {
        string str;

        // A negative span (end already passed) never has positive Days, so it falls to the hour
        // branch with negative components.
        TimeSpan ts = endLimitedItem - now;

        // Whole days win: 1 day 3 h 20 m shows only the day count 1. Under a day, 5 h 4 m 3 s
        // passes 5, 4 and 3 to the hour format.
        if (ts.Days > 0) {
            str = string.Format(Message.ShopLimitedItemCountDownDate, ts.Days);
        } else {
            str = string.Format(Message.ShopLimitedItemCountDownHour, ts.Hours, ts.Minutes, ts.Seconds);
        }
        return str;
    }

    /// <summary>
    /// フリーポイントのラベル付け(ポイント)
    /// </summary>
    /// <param name="map">データ</param>
    /// <param name="createObject">作成オブジェクト</param>
    private void SetFreePointLabel(Dictionary<string, object> map, GameObject createObject)
    {
        UILabel freePointLabel = createObject.transform.Find("FreePoint").GetComponent<UILabel>();
        // The sale branch needs both a positive purchase limit and positive sale points. With
        // limit_count 3, sale_point 50 and free_point 20, the text is the limit message with "3",
        // then ShopFreePoint, then the plus message with "70".
        if (Convert.ToInt32(map["limit_count"]) > 0 && Convert.ToInt32(map["sale_point"]) > 0) {
            if (Convert.ToInt32(map["free_point"]) > 0) {
                freePointLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, (Convert.ToInt32(map["free_point"]) + Convert.ToInt32(map["sale_point"])).ToString());
            } else {
                // If free_point is not positive, only the sale points are shown, so sale_point 50
                // gives "50".
                freePointLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, Convert.ToInt32(map["sale_point"]).ToString());
            }
            createObject.transform.Find("Sale").gameObject.SetActive(true);
        } else if (Convert.ToInt32(map["free_point"]) > 0) {
            freePointLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, Convert.ToInt32(map["free_point"]).ToString());
            createObject.transform.Find("Sale").gameObject.SetActive(false);
        } else {
            // Without a sale or free points, the label is blanked and the badge is hidden.
            freePointLabel.text = "";
            createObject.transform.Find("Sale").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ボーナスアイテムのラベル付け
    /// </summary>
    /// <param name="map">データ</param>
    /// <param name="createObject">作成オブジェクト</param>
    private void SetBonusItemLabel(Dictionary<string, object> map, GameObject createObject)
    {
        var bonusObj = createObject.transform.Find("BonusItem").gameObject;
        // The bonus badge needs a positive purchase limit and a positive bonus item count. All the
        // keys read here, including "bonus_item_file_name", must be present.
        if (Convert.ToInt32(map["limit_count"]) > 0 && Convert.ToInt32(map["bonus_item"]) > 0) {
            bonusObj.transform.Find("ItemCount").GetComponent<UILabel>().text = string.Format(Message.ShopBonusItemAddNumber, map["bonus_item"].ToString());
            // The count label is given depth 11 and the image depth 10 in the callback, so the
            // count draws above the image.
            bonusObj.transform.Find("ItemCount").GetComponent<UILabel>().depth = 11;
            bonusObj.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.ShopBonusItemCount, map["limit_count"].ToString());
            if (!string.IsNullOrEmpty(map["bonus_item_file_name"].ToString())) {
                // The image URL is built from the file name and downloaded asynchronously. An
                // empty file name leaves the texture unchanged.
                StartCoroutine(CommonWebRequest.Texture(MasterDao.SetPathUrl(map["bonus_item_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0), (texture) => {
                    var width = texture.width;
                    var height = texture.height;
                    // The width is fixed at 65 and the height is 65 divided by the aspect ratio.
                    // For a 100×200 texture, scale is 0.5 and height is 130. Convert.ToInt32
                    // rounds half to even, so 32.5 becomes 32.
                    var scale = (float)width / height;

                    var BonusItemImage = bonusObj.GetComponent<UITexture>();
                    BonusItemImage.mainTexture = texture;
                    BonusItemImage.width = 65;
                    BonusItemImage.height = Convert.ToInt32(65 / scale);
                    BonusItemImage.depth = 10;
                }));
            }
            bonusObj.SetActive(true);
            // Any row that shows a bonus raises the shared flag, which SetBonusItemNote reads
            // after the whole list has been built.
            bonusItemNoteFlag = true;
        } else {
            bonusObj.SetActive(false);
        }
    }

    /// <summary>
    /// ボーナスアイテムの注釈セット
    /// </summary>
    /// <param name="parent">対象要素</param>
    private void SetBonusItemNote(Transform parent)
    {
        // Find returns null when "_Note" is absent, for example after an earlier call destroyed
        // it, and then only the flag reset and reposition run.
        var createNoteObj = parent.transform.Find("_Note");
        if (createNoteObj != null) {
            createNoteObj.Find("Label").GetComponent<UILabel>().text = Message.ShopBonusItemNote;
            // If at least one row showed a bonus, the note is shown. Otherwise it is destroyed and
            // cannot be shown by later calls.
            if (bonusItemNoteFlag) {
                createNoteObj.gameObject.SetActive(true);
            } else {
                Destroy(createNoteObj.gameObject);
            }
        }
        // The flag is cleared so that the next list build starts with no bonus recorded.
        bonusItemNoteFlag = false;
        // The table is repositioned here so it reflects the shown or removed note.
        parent.GetComponent<UITable>().Reposition();
    }
}
