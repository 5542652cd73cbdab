/*
 * Builds and refreshes the shop popup's heart rows, login-bonus sale rows and unlimited-ticket
 * rows, runs the countdown labels, sets up the tabs and the age check, and replays purchases that
 * were paid for but not yet applied. ShowShopTask fetches shop data and store prices, prepares the
 * header, then either shows the age pane or calls ShowShopMenu, which picks the start tab and
 * starts CheckPurchased. Each Create method clones hidden template children and sets its isCreated
 * flag so it runs once. The Update methods hide a container, refetch data in a coroutine, destroy
 * the old clones and rebuild, with isRedaw set while the templates sit under the popup root. The
 * countdown methods move local clocks forward by Time.deltaTime on each call.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SolteDor;
using Object = UnityEngine.Object;

/// <summary>
/// ショップ画面
/// </summary>	
public partial class ShopPopup : MonoBehaviour
{
	#region createContainer
	/// <summary>
    /// ログインボーナスセール商品を作成する
    /// </summary>
    /// <param name="createBase">作成するセールアイテムのタイプ</param>
    /// <param name="map">商品情報</param>
    /// <param name="index">作成するアイテムの番号</param>
    /// <param name="container">作成したアイテムの格納先</param>
    private void CreateLoginBonusSaleContainer(string createBase, Dictionary<string, object> map,  int index, Dictionary<string, GameObject> container)
	{
		GameObject createObject;
		// A createBase of "point" picks the point container, the OnTapPoint handler and the point
		// template. Any other value, such as "heart", picks the heart versions.
		Transform defaultTransform = (createBase == "point") ? mPointContainer.transform : mHeartContainer.transform;
		string buyMethod = (createBase == "point") ? "OnTapPoint" : "OnTapHeart";
		string baseObjName = (createBase == "point") ? "LoginBonusSalePointItemBase" : "LoginBonusSaleHeartItemBase";

		createObject = defaultTransform.Find(baseObjName).gameObject;
		// The template is switched on before cloning so that the clone is created active.
		if(!createObject.gameObject.activeSelf) {
			createObject.gameObject.SetActive(true);
		}
		GameObject obj;
		obj = Object.Instantiate(createObject, defaultTransform)as GameObject;
		// The index is zero-padded to three digits, so 7 becomes "007" and the names sort in index
		// order up to 999.
		obj.name=index.ToString().PadLeft(3, '0');

		//BUYボタン
		EventDelegate buyEvent = new EventDelegate(this, buyMethod);
		// product_id is the parameter the buy handler gets when it is tapped. The cast throws if
		// the value is not a string.
		buyEvent.parameters[0].value = (string)map["product_id"];
		obj.transform.Find("BuyButton").GetComponent<UIEventTrigger>().onClick.Add(buyEvent);

		//商品名
		obj.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"];

		// 値段
		obj.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

		// セール内容
		// 表記ページをログインボーナスからにするかキャプションにするか
		string infoButtonMethod = "";
		string infoButtonMethodParam = "";
		// The MAIN popup's info button opens the webview detail page, and every other popup type
		// opens the caption page. The product map must hold the key for the current type, or the
		// lookup below throws KeyNotFoundException.
		if (shopPopupType == ShopPopupType.MAIN) {
			infoButtonMethod = "OnTapLoginBonusSetDetail";
			infoButtonMethodParam = "webview_page";
		} else {
			infoButtonMethod = "OnTapLoginBonusSetCaption";
			infoButtonMethodParam = "caption_page";
		}
		// 商品詳細
		EventDelegate infoEvent = new EventDelegate(this, infoButtonMethod);
		infoEvent.parameters[0].value = (string)map[infoButtonMethodParam];
		obj.transform.Find("Info").GetComponent<UIEventTrigger>().onClick.Add(infoEvent);

		// 商品詳細ボタンのテキスト
		obj.transform.Find("Info/Label").GetComponent<UILabel>().text = Message.ShopLoginBonusSetDetial;

		// Dictionary.Add throws on a duplicate product_id, so each product can have only one row
		// in a container. Because the row is registered here, UpdateHeartGrid and UpdatePointGrid
		// can find it and destroy it later.
		container.Add((string)map["product_id"], obj);
	}

    /// <summary>
    /// サーバー通信で購入管理情報、課金情報を取り直し、ポイントのコンテナを作成し直す。
    /// </summary>
    private void UpdatePointContainer()
    {
        // Before the first build there is nothing to refresh, and the first Create call reads
        // current data anyway.
        if(!isCreatedPoint)
        {
            return;
        }

        // The container stays hidden while the coroutine refetches, so stale rows cannot be seen
        // or tapped. UpdatePointGrid turns it back on at the end.
        mPointContainer.SetActive(false);
        StartCoroutine(this.UpdatePointGrid());
    }

    /// <summary>
    /// サーバー通信で購入管理情報、課金情報を取り直し、ハートコンテナを作成し直す。
    /// </summary>
    private void UpdateHeartContainer()
    {
        if(!isCreatedHeart)
        {
            return;
        }

        mHeartContainer.SetActive(false);
        StartCoroutine(this.UpdateHeartGrid());
    }

    /// <summary>
    /// ポイント一覧を更新する。
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdatePointGrid()
    {
        //サーバーから商品情報を取得
        yield return StartCoroutine(this.GetShopInfo());

        //価格取得
        yield return StartCoroutine(this.GetStoreInfo());

        // Only clones registered in mPointCreateContainer are destroyed, so templates that are not
        // in the dictionary survive. Each clone is detached before Destroy because Destroy only
        // takes effect at the end of the frame. Without the detach, the dead rows would still be
        // children when the rebuild repositions the table.
        foreach(KeyValuePair<string, GameObject> kvp in this.mPointCreateContainer)
        {
            kvp.Value.gameObject.transform.parent = null;
            Destroy(kvp.Value);
        }

        // Clearing isCreatedPoint lets the Create call run again. isRedaw is true only during that
        // synchronous call.
        isRedaw = true;
        isCreatedPoint = false;
        CreatePointContainer();
        isRedaw = false;

        mPointContainer.SetActive(true);
    }

    /// <summary>
    /// ハートの一覧を更新する。
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateHeartGrid()
    {
        //サーバーから商品情報を取得
        yield return StartCoroutine(this.GetShopInfo());

        //価格取得
        yield return StartCoroutine(this.GetStoreInfo());

        // Same teardown as the point grid: detach each registered heart clone, then destroy it.
        foreach(KeyValuePair<string, GameObject> kvp in this.mHeartCreateContainer)
        {
            kvp.Value.gameObject.transform.parent = null;
            Destroy(kvp.Value);
        }

        // While isRedaw is true, CreateHeartContainer looks up its templates under
        // heartItemChangeParent. The first build set that to the popup root, where the templates
        // were parked.
        isRedaw = true;
        isCreatedHeart = false;
        CreateHeartContainer();
        isRedaw = false;

        mHeartContainer.SetActive(true);
    }

	private void SetSaleItemMap() {
		// The map is rebuilt from scratch. Each key is the item name formatted with
		// Message.ShopPt, and the indexer is used instead of Add, so a later item with the same
		// key replaces an earlier one.
		mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();
		foreach(Dictionary<string, object> map in ShopDao.MPointItemList) {
			string key = string.Format(Message.ShopPt, (string)map["name"]);
			mSaleItemMap[key] = map;
		}
	}
	
	/// <summary>
	/// ハートアイテムを作成する
	/// </summary>
	private void CreateHeartContainer()
	{
		//作成済みの場合は何もしない
		if(this.isCreatedHeart) {
			return;
		}

		Transform defaultTransform = mHeartContainer.transform;
		// A new dictionary replaces the old one. UpdateHeartGrid destroys the old entries before
		// this runs.
		this.mHeartCreateContainer = new Dictionary<string, GameObject>();

        GameObject createObject;
        GameObject createLimitedObject;
        GameObject createLimitedloginBonusSaleObjcect;
        // After the first build, all three templates are parked under the popup root, so a rebuild
        // must look for them there instead of in the container.
        if(this.isRedaw) // 再描画の場合
        {
            createObject = this.heartItemChangeParent.Find("HeartItemBase").gameObject;
            createLimitedObject = this.heartItemChangeParent.Find("LimitedHeartItemBase").gameObject;
            createLimitedloginBonusSaleObjcect = this.heartItemChangeParent.Find("LoginBonusSaleHeartItemBase").gameObject;
        }
        else
        {
            createObject = defaultTransform.Find("HeartItemBase").gameObject;
            createLimitedObject = defaultTransform.Find("LimitedHeartItemBase").gameObject;
            createLimitedloginBonusSaleObjcect = defaultTransform.Find("LoginBonusSaleHeartItemBase").gameObject;
        }
		// An inactive HeartItemBase means the templates were parked. All three are moved back
		// under heartItemObejctParent, the parent recorded at the end of the previous build. Only
		// the normal template is reactivated here; CreateLoginBonusSaleContainer activates the
		// sale template itself.
		if(!createObject.gameObject.activeSelf) {
            createObject.transform.parent = this.heartItemObejctParent;
            createLimitedObject.transform.parent = this.heartItemObejctParent;
            createLimitedloginBonusSaleObjcect.transform.parent = this.heartItemObejctParent;
			createObject.gameObject.SetActive(true);
		}
		
		// One running index is shared by limited, sale and normal rows, so their names form a
		// single sequence. For the list [A normal, B limited, C sale], B is named "000", C "001"
		// and A "002".
		int i = 0;

		if(ShopDao.MHeartItemList != null) {
			foreach(Dictionary<string, object> map in ShopDao.MHeartItemList) {
				// 限定商品
				IDictionary<string, object> limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;

				// 限定商品、文字通り他とは異なります。
				if(Convert.ToBoolean(map["is_limited_item"]) && limitedItemInfo != null && 0<limitedItemInfo.Count) { 
					// A limited row needs is_limited_item to be true and a non-empty
					// limited_item_info. The as-cast gives null for any other type. This map must
					// contain the limited_item_info key, because it is read without a ContainsKey
					// check.
					CreateLimiteditemContainer("heart", map, i);
					i++;
				}

				// ログインボーナスセール
				if (map.ContainsKey("is_login_bonus_sale") && Convert.ToBoolean(map["is_login_bonus_sale"])) {
					// An item flagged as both limited and login-bonus sale gets a row from each
					// helper, and the index advances twice.
					CreateLoginBonusSaleContainer("heart", map, i, this.mHeartCreateContainer);
					i++;
				}
			}

            // Once the special rows are cloned, their templates are moved to the popup root and
            // hidden so the table does not lay them out.
            createLimitedObject.transform.parent = gameObject.transform;
			createLimitedObject.SetActive(false);
            createLimitedloginBonusSaleObjcect.transform.parent = gameObject.transform;
            createLimitedloginBonusSaleObjcect.SetActive(false);

			bool isLoginBonusSale = false;

			foreach(Dictionary<string, object> map in ShopDao.MHeartItemList) {
				// Normal rows are items that are neither limited nor login-bonus sale. A missing
				// key counts as false.
				bool isLimited = map.ContainsKey("is_limited_item") ? Convert.ToBoolean(map["is_limited_item"]) : false;
				isLoginBonusSale = map.ContainsKey("is_login_bonus_sale") ? Convert.ToBoolean(map["is_login_bonus_sale"]) : false;
				if(!isLimited && !isLoginBonusSale) {
					GameObject obj;
					obj = Object.Instantiate(createObject, defaultTransform)as GameObject;
					obj.name=i.ToString().PadLeft(3, '0');

					EventDelegate tapEvent = new EventDelegate(this, "OnTapHeart");
					tapEvent.parameters[0].value = (string)map["product_id"];
					obj.transform.Find("BuyButton").GetComponent<UIEventTrigger>().onClick.Add(tapEvent);

					// The name label is the item name followed by the heart unit text.
					obj.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"] + Message.HeartUnit;

					//価格
					obj.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

					//「ハート＊＊付与」
					SetFreeHeartLabel(map, obj);

					//「★＊＊本に＄＄円特典つき」の表示
					SetBonusItemLabel(map, obj);

					// The product id must be unique among all rows in this container, including
					// the login-bonus sale rows, or Add throws.
					this.mHeartCreateContainer.Add((string)map["product_id"], obj);
					i++;
				}
			}
			// 特典つき表示の作成
			SetBonusItemNote (defaultTransform);
		}

        // These labels are set even when MHeartItemList is null and no rows were built.
        defaultTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
		defaultTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;

		// The heart help button is wired only in the MAIN popup.
		if (shopPopupType == ShopPopupType.MAIN) {
            defaultTransform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToHeart;
            EventDelegate howToClick = new EventDelegate(this, "OnHeartHelp");
            defaultTransform.Find("X_HowToButton/Button").gameObject.GetComponent<UIButton>().onClick.Add(howToClick);
		}

        // The normal template's current parent is saved before it is parked, so the next rebuild
        // can put all three templates back there. heartItemChangeParent is set to the root, which
        // is where the template goes next.
        this.heartItemObejctParent = createObject.transform.parent;
        this.heartItemChangeParent = this.transform;
		createObject.transform.parent = this.transform;
		createObject.SetActive(false);

		// The destroyed clones were detached earlier, so the layout counts only the new rows.
		defaultTransform.GetComponent<UITable>().Reposition();

		this.isCreatedHeart = true;
	}

	/// <summary>
	/// 無料ハートラベルに設定する内容を作成
	/// </summary>
	/// <param name="map">商品情報</param>
	/// <param name="createObject">設定先</param>
	void SetFreeHeartLabel(Dictionary<string, object> map, GameObject createObject) {
		// The sale branch runs when both limit_count and sale_heart are positive. It shows the
		// purchase limit and the sum of free_heart and sale_heart. For example, limit_count 3,
		// free_heart 10 and sale_heart 5 give ShopSaleLimitCount with "3", then ShopFreePoint,
		// then ShopPlusHeart with "15". A missing key throws.
		UILabel freeHeartLabel = createObject.transform.Find("FreeHeart").GetComponent<UILabel>();

		//赤テキスト用
		if(0 < Convert.ToInt32(map["limit_count"]) && 0 < Convert.ToInt32(map["sale_heart"])) {
			if(0 < Convert.ToInt32(map["free_heart"])) {
				freeHeartLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString())
				+ Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, (Convert.ToInt32(map["free_heart"]) + Convert.ToInt32(map["sale_heart"])).ToString());
			} else {
				freeHeartLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString())
				+ Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, Convert.ToInt32(map["sale_heart"]).ToString());
			}
			// The Sale badge is shown only in the sale branch. The return skips the free-heart
			// branch below.
			createObject.transform.Find("Sale").gameObject.SetActive(true);

			return;
		}
		//緑テキスト用
		if(0 < Convert.ToInt32(map["free_heart"])) {
			freeHeartLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, Convert.ToInt32(map["free_heart"]).ToString());
		} else {
			freeHeartLabel.text = "";
		}
		createObject.transform.Find("Sale").gameObject.SetActive(false);


	}

    /// <summary>
    /// 回数無制限チケットアイテムを作成する
    /// </summary>
    private void CreateUnlimitedTicketContainer()
    {
        if(this.isCreatedUnlimitedTicket)
        {
            return;
        }

        Transform defaultTransform = mUnlimitedTicketContainer.transform;

        GameObject createObject = defaultTransform.Find("ItemBase").gameObject;
        GameObject tutorialTransform = this.transform.Find("ShopMenu/TutorialPanel").gameObject;

        // The footer buttons are hidden while rows are added and shown again after the loop.
        defaultTransform.Find("Z_Buttons").gameObject.SetActive(false);

        // TicketItemListがあったら
        if(ShopDao.MUnlimitedTicketItemList != null && ShopDao.MUnlimitedTicketItemList.Count != 0)
        {
            int i = 0;

            foreach(Dictionary<string, object> map in ShopDao.MUnlimitedTicketItemList)
            {
                GameObject obj;

                obj = Object.Instantiate(createObject, defaultTransform)as GameObject;
                // These numeric names are how UpdateUnlimiteTicket picks out ticket rows with
                // Int32.TryParse. Non-numeric children such as DefalutNoTicket are skipped there.
                obj.name=i.ToString().PadLeft(3, '0');

                // 使っていたらBUYボタンを押せないようにする。
                Transform buyButton = obj.transform.Find("BuyButton");

                BoxCollider buyButtonCollider = buyButton.gameObject.GetComponent<BoxCollider>();

                GameObject mask = obj.transform.Find("Mask").gameObject;

                // 使用可能だったら
                if((bool)map["ticket_buy_flag"])
                {
                    // タップイベント追加
                    EventDelegate tapEvent = new EventDelegate(this, "OnTapUnlimitedTicket");
                    tapEvent.parameters[0].value = (string)map["product_id"];
                    buyButton.GetComponent<UIEventTrigger>().onClick.Add(tapEvent);

                    // マスク削除
                    mask.gameObject.SetActive(false);
                }
                // 使用不可能だったら
                else
                {
                    // spriteの色を暗くする。
                    Color color;
                    // The tint is applied only if the colour string parses.
                    if(ColorUtility.TryParseHtmlString("#878787B5" ,out color))
                    {
                        buyButton.GetComponent<UISprite>().color = color;
                    }

                    // BoxColliderをDisableにする。
                    buyButtonCollider.enabled = false;
                }

                string limitedName = (string)map["name"];

                // Names longer than 10 characters use the overflow format, so a name of exactly 10
                // characters still uses the normal one. limit_time is passed to the format as it
                // is stored.
                if(limitedName.Length > 10)
                {
                    obj.transform.Find("Name").GetComponent<UILabel>().text =
                        string.Format(Message.ShopUnlimitedTicketOverFlow, limitedName, map["limit_time"]);
                }
                else
                {
                    obj.transform.Find("Name").GetComponent<UILabel>().text =
                        string.Format(Message.ShopUnlimitedTicket, limitedName, map["limit_time"]);
                }

                //価格
                obj.transform.Find("BuyButton/Label").GetComponent<UILabel>().text
                = GetPrice((string)map["product_id"]);

                //詳細
                obj.transform.Find("info/Label").GetComponent<UILabel>().text
                = Message.ShopUnlimitedTicketInfo;

                // Tapping the info button passes unlimited_info_url to OnTapInfo.
                EventDelegate tapTicketInfoEvent = new EventDelegate(this, "OnTapInfo");
                tapTicketInfoEvent.parameters[0].value = (string)map["unlimited_info_url"];

                obj.transform.Find("info").GetComponent<UIEventTrigger>().onClick.Add(tapTicketInfoEvent);

                // デフォルトのSpriteを削除する。
                Object.Destroy(defaultTransform.transform.Find("DefalutNoTicket").gameObject);

                i++;
            }
        }
        else if(!string.IsNullOrEmpty(ShopDao.MUnlimitedTicketNoItemName))
        {
            // チケットが無かったらnon-availableスプライトにする。
            defaultTransform.transform.Find("DefalutNoTicket").gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("No Image Path.");
        }

        defaultTransform.Find("Z_Buttons").gameObject.SetActive(true);
        defaultTransform.Find("X_HowToButton").gameObject.SetActive(true);

        defaultTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
        defaultTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;
        defaultTransform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToUnlimitedTicket;

        // The template is parked under the popup root and hidden so it is neither laid out nor
        // shown.
        createObject.transform.parent = this.transform;
        createObject.SetActive(false);

        defaultTransform.GetComponent<UITable>().Reposition();

        this.isCreatedUnlimitedTicket = true;
    }

    /// <summary>
    /// 回数無制限チケットを更新する
    /// </summary>
    private void UpdateUnlimiteTicketContainer()
    {
        if(!isCreatedUnlimitedTicket)
        {
            return;
        }

        // visibleをfalseにする。
        mUnlimitedTicketContainer.SetActive(false);
        // The container is hidden now, and the coroutine shows it again when it finishes.
        StartCoroutine(this.UpdateUnlimiteTicket());
    }

    /// <summary>
    /// 回数無制限チケットのデータ更新
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateUnlimiteTicket()
    {
        // ショップの情報を再度取得する。
        yield return StartCoroutine(this.GetShopInfo());

        // The children are the template leftovers plus the numbered ticket rows created by
        // CreateUnlimitedTicketContainer.
        foreach(Transform child in mUnlimitedTicketContainer.transform)
        {
            // The refetched shop data is not read here. Every numbered row is dimmed and its
            // collider disabled. Tap handlers stay bound, but the disabled collider blocks them.
            int a;
            // ついでに子オブジェクトの[数字]オブジェクトに操作を加える。
            if(Int32.TryParse(child.gameObject.name, out a))
            {
                // スプライトを灰色に
                UISprite buyButton = child.Find("BuyButton").GetComponent<UISprite>();

                BoxCollider buyButtonCollider = child.Find("BuyButton").GetComponent<BoxCollider>();
                
                // spriteの色を暗くする。
                Color color;
                if(ColorUtility.TryParseHtmlString("#878787B5" ,out color))
                {
                    buyButton.color = color;
                }

                // BoxColliderをDisableにする。
                buyButtonCollider.enabled = false;
            }
        }

        mUnlimitedTicketContainer.SetActive(true);
    }

    /// <summary>
    /// 限定商品のカウントダウンメソッド
    /// </summary>
    private void IsLimitedItemCountDown()
    {
        // nowLimitedItemTimeに経過時間を加算
        nowLimitedItemTime = nowLimitedItemTime.AddSeconds(Time.deltaTime);

        // nullじゃなかったら
        if(uLimitedItemList !=  null)
        {
            // jsonのKey"1"とか"2"を集めたList
            List<string> keyList = new List<string>(isLimitedItemCount.Keys);

            // isLimitedItemCountに登録されているKey("1"とか"2")でループ
            foreach(string key in keyList)
            {
                // カウントダウンが必要&&uLimitedItemListに含まれていたら
                if(isLimitedItemCount[key] == true && uLimitedItemList.ContainsKey(key))
                {
                    LimitedItemCountDown(key.ToString(),uLimitedItemList[key.ToString()]);
                }
            }
        }
    }

    /// <summary>
    /// 目に見えて時間がわかるカウントダウン
    /// </summary>
    /// <param name="productId"> 商品のID </param>
    /// <param name="limitedItem"> 限定商品の情報 </param>
    private void LimitedItemCountDown(string productId, Dictionary<string, object> limitedItem)
    {
        // limit_time is parsed with the invariant culture on every call, and the difference from
        // the local clock is the time left.
        TimeSpan diffTime = DateTime.Parse(limitedItem["limit_time"].ToString(),
        CultureInfo.InvariantCulture) - nowLimitedItemTime;

        // The label object is stored in the item dictionary under "label". The as-cast gives null
        // if it is not a UILabel.
        UILabel timeLabel = limitedItem["label"] as UILabel;

        // 0d > 0 || 0d == 0
        if(diffTime.TotalSeconds >= 0d)
        {
            // 残り時間が一日以上存在していたら
            string countDownView = "";// 空で初期化

            // 1日以上だったら
            if(diffTime.Days > 0)
            {
                countDownView = string.Format(Message.ShopLimitedItemCountDownDate, diffTime.Days);
            }
            else
            {
                countDownView = string.Format(Message.ShopLimitedItemCountDownHour,
                 Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
            }

            // 取得した面時間の書式を変更して表示させる。
            timeLabel.text = countDownView;
        }
        else
        {
            // カウントダウンを停止させる。
            isLimitedItemCount[productId] = false;

            // 00:00:00表記にする。
            timeLabel.text = "00:00:00";
        }
    }

    /// <summary>
    /// チケット時間のカウントダウンメソッド
    /// </summary>
    private void UnlimitedTicketCountDown()
    {
        // nowTime加算
        nowTime = nowTime.AddSeconds(Time.deltaTime);

        // limitTime - nowTime
        diffTime = limitTime - nowTime;

        // 0d == 0 || 0d > 0
        if(diffTime.TotalSeconds >= 0)
        {
            // 残り時間があったらTicketを使用できる状態にして表示
            this.mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
            // Only the Hours, Minutes and Seconds parts are passed. A span of 1 day 2 hours 5
            // minutes passes 2, 5 and 0.
            this.mRemainingTime.text = string.Format(Message.ShopHeaderUnlimitedTicketTime,
             Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            // Ticketを使用不可能す。
            this.mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
            this.mRemainingTime.text = "";
        }
    }

    /// <summary>
    /// UnlimitedTicketDataで残りの時間を更新する
    /// </summary>
    private void SetUnlimitedTicket()
    {
        // 時間を上書きする。
        if(UserDao.UnlimitedTicketInfo != null)
        {
            // チケットが稼働中だったら
            if(UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            {
                // 稼働中の切符の終了時間を記録
                this.uUnlimitedTicketTime = UserDao.UnlimitedTicketInfo.LimitTime;
                this.uNowTime = UserDao.UnlimitedTicketInfo.NowTime;

                // String > DateTime
                this.limitTime = DateTime.Parse(this.uUnlimitedTicketTime, CultureInfo.InvariantCulture);
                this.nowTime = DateTime.Parse(this.uNowTime, CultureInfo.InvariantCulture);
            }
            // Ticketを使用不可能す。
            else
            {
                this.mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
                this.mRemainingTime.text = "";
            }
        }
        else
        {
            // Ticketを使用不可能す。
            this.mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
            this.mRemainingTime.text = "";
        }
    }
	
    /// <summary>
    /// タブのセット
    /// </summary>
    private void SetTabEvent()
    {
        EventDelegate pointTabEvent = new EventDelegate(this, "OnPointButton");
        mPointTabEvent.onClick.Add(pointTabEvent);

        EventDelegate heartTabEvent = new EventDelegate(this, "OnHeartButton");
        mHeartTabEvent.onClick.Add(heartTabEvent);

        EventDelegate subscribeTabEvent = new EventDelegate(this, "OnSubscribeButton");
        mSubscribeTabEvent.onClick.Add(subscribeTabEvent);

        // The unlimited-ticket tab is wired only in the MAIN popup.
        if (shopPopupType == ShopPopupType.MAIN) 
        {
            // このチケット模様・パターン使うよ。
            EventDelegate unlimitedTicketTabEvent = new EventDelegate(this, "OnUnlimitedTicketButton");
            mUnlimitedTicketTabEvent.onClick.Add(unlimitedTicketTabEvent);
        }
    }

    /// <summary>
    /// カラーコードから色を取得する
    /// </summary>
    /// <param name="colorCode">カラーコード</param>
    /// <returns>色</returns>
    private Color GetColor(string colorCode)
    {
        Color color;
        // Html colour strings such as "#FFFFFF" leave alpha at 1, which gives opaque white.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

	/// <summary>
	/// ショップ/買い物情報Tabのセット
	/// </summary>
    private void SetChangeTab(MAIN_TAB changeTab)
    {
		Transform changeShopTab			= changeShopHistoryTab.Find("ShopTab");
		Transform changeHistoryTab		= changeShopHistoryTab.Find("HistoryTab");
		changeShopTab.Find("Label").GetComponent<UILabel>().text		= Message.ShopHeaderTabShop;
		changeHistoryTab.Find("Label").GetComponent<UILabel>().text	= Message.ShopHeaderTabHistory;

		// Both tab backgrounds get the on colour. The selected tab is marked by its sprite name
		// and by swapped label colours: the selected label is white and the other label uses the
		// on colour.
		Color onColor = GetColor("#CE5296FF");
		Color offColor = GetColor("#FFFFFF");
		changeShopTab.GetComponent<UISprite>().color		= onColor;
		changeHistoryTab.GetComponent<UISprite>().color	= onColor;

		// Any value other than SHOP or HISTORY only updates the texts and the background tint, and
		// NOW_TAB keeps its old value.
		if( changeTab == MAIN_TAB.SHOP) {
			changeShopTab.GetComponent<UISprite>().spriteName		= "tab_rank_on1";
			changeHistoryTab.GetComponent<UISprite>().spriteName	= "tab_rank_off2";
			changeShopTab.Find("Label").GetComponent<UILabel>().color 			= offColor;
			changeShopTab.Find("Label").GetComponent<UILabel>().effectColor	= offColor;
			changeHistoryTab.Find("Label").GetComponent<UILabel>().color		= onColor;
			changeHistoryTab.Find("Label").GetComponent<UILabel>().effectColor= onColor;

			changeShopTab.Find("Icon").GetComponent<UISprite>().color	= offColor;
			changeHistoryTab.Find("Icon").GetComponent<UISprite>().spriteName	= "ic_history_off";
			NOW_TAB = (int)MAIN_TAB.SHOP;
		} else if (changeTab == MAIN_TAB.HISTORY) {
			changeShopTab.GetComponent<UISprite>().spriteName		= "tab_rank_off1";
			changeHistoryTab.GetComponent<UISprite>().spriteName		= "tab_rank_on2";
			changeShopTab.Find("Label").GetComponent<UILabel>().color 			= onColor;
			changeShopTab.Find("Label").GetComponent<UILabel>().effectColor	= onColor;
			changeHistoryTab.Find("Label").GetComponent<UILabel>().color		= offColor;
			changeHistoryTab.Find("Label").GetComponent<UILabel>().effectColor= offColor;

			changeShopTab.Find("Icon").GetComponent<UISprite>().color	= onColor;
			changeHistoryTab.Find("Icon").GetComponent<UISprite>().spriteName	= "info_icon_history";
			NOW_TAB = (int)MAIN_TAB.HISTORY;
		}
    }

	/// <summary>
	/// ショップ画面から切り替えでHistory画面に行くボタンのセット
	/// </summary>
	private void SetChangeToHistoryTabEvent() {
		// Only the history tab gets a click handler here.
		UIEventTrigger changeHistoryButton = changeShopHistoryTab.Find("HistoryTab").GetComponent<UIEventTrigger>();
		EventDelegate historyPopupEvent = new EventDelegate(this, "OnHistoryTab");
		changeHistoryButton.onClick.Add(historyPopupEvent);
	}

    /// <summary>
    /// ショップ画面を表示するまでのタスク
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowShopTask()
    {
        //サーバーから商品情報を取得
        yield return StartCoroutine(this.GetShopInfo());

        //価格取得
        yield return StartCoroutine(this.GetStoreInfo());

		if (shopPopupType == ShopPopupType.MAIN) {
			SetChangeToHistoryTabEvent();
			SetPopupHeaderPoint(); // ポイント表示のセット
			SetUnlimitedTicket();

            UnlimitedTicketFinishPopup();
        }
		// Once AGE_VERIFY_FLAG is stored in SessionData, the age pane is skipped and the menu
		// opens directly. The history tab hides the shop tab bar and its scroll view instead.
		if (NOW_TAB == (int)MAIN_TAB.SHOP) {
            // 年齢認証判定
            if (!SessionData.Get<bool>(SessionDataKey.AGE_VERIFY_FLAG))
            {
                ShowAgeVerify();
            }
            else
            {
                ShowShopMenu();
                mCloseButton.gameObject.SetActive(true);
            }
		}else if (NOW_TAB == (int)MAIN_TAB.HISTORY) {
			mShopTab.gameObject.SetActive(false);
			mShopScroll.gameObject.SetActive(false);
		}

		SetTabEvent();

        if(shopPopupType == ShopPopupType.MAIN)
        {
            // ShowTutorialの条件が無制限チケットのチュートリアル中じゃない。
            if(!transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject.activeSelf)
            {
                ShowTutorial();
            }
        }
        else
        {
            ShowTutorial();
        }
    }

    /// <summary>
    /// 誕生日入力ペイン
    /// </summary>
    private void ShowAgeVerify()
	{
		// This flag lets CloseAgeVerify run only once for each showing.
		isShowAgeVerify = true;
		
		//誕生日が登録されていたら
		if(UserDao.BirthDay != 0)
		{
			//8桁の日付だったら
			if(UserDao.BirthDay.ToString().Length == 8)
			{
				string birthDay = UserDao.BirthDay.ToString();
				DateTime date = new DateTime(int.Parse(birthDay.Substring(0, 4)),
				int.Parse(birthDay.Substring(4, 2)),
				int.Parse(birthDay.Substring(6, 2)));

				DateTime today = DateTime.Today;
				int age = today.Year - date.Year;
				age -= (date > today.AddYears(-age)) ? 1 : 0;

				// Ages under 16 go to type 1, ages 16 to 19 to type 2, and ages 20 and over to
				// type 3.
				if(age < 16)
				{
                	OnAgeType1Button();
					return;
				}
				else if(age < 20)
				{
                	OnAgeType2Button();
					return;
				}
				else
				{
                	OnAgeType3Button();
					return;
				}
			}
		}

		// 年齢確認に表示させる誕生日が存在しないとき
		UIWidget widget = mAgeVerify.GetComponent<UIWidget>();
		TweenAlpha tA = mAgeVerify.GetComponent<TweenAlpha>();
		widget.alpha = 0f;
		tA.enabled = true;
		mAgeVerify.gameObject.SetActive(true);

		//非表示条件チケット依存タブ
        if(shopPopupType == ShopPopupType.MAIN)
        {
            // 無制限チケットの購入画像タップ時消すようにする。
            mCloseButton.gameObject.SetActive(false);
            this.transform.Find("CloseZoneButton").gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// 年齢入力ペインを閉じるタスク
    /// </summary>
    /// <param name="ageType">年齢区分</param>
    /// <returns></returns>
    private IEnumerator CloseAgeVerify(int ageType)
	{
		// A second call for the same showing exits at once.
		if(!isShowAgeVerify)
		{
			yield break;
		}
		isShowAgeVerify = false;

		TweenAlpha tA = mAgeVerify.GetComponent<TweenAlpha>();
		tA.PlayReverse();

		// Types 1 and 2 must confirm the monthly total against the monthly limit. The wait ends
		// when isDone becomes true, which the No button and the popup's close callback set; Yes
		// sets only isYes.
		if(ageType != 3)
		{
			//YESならショップメニューを表示
			bool isYes = false;
			bool isDone  = false;
			MessagePopup.Format presetButtons = new MessagePopup.Format();
			presetButtons.SetButton(Message.Yes, () =>
				{
					isYes = true;
					CommonPopupManager.ClosePopup();
				},
				Message.No, () =>
				{
					isDone = true;
					CommonPopupManager.ClosePopup();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage(
				string.Format(Message.ShopParentConfirm, mMonthTotalPayment, mMonthPaymentLimit),
				() =>
				{
					isDone = true;
				},
				20,
				presetButtons
			);

			while(false == isDone)
			{
				yield return null;
			}

			if(isYes)
			{
				SessionData.Set(SessionDataKey.AGE_VERIFY_FLAG, true);
				mAgeVerify.gameObject.SetActive(false);
				ShowShopMenu();
			}
			else
			{
				// On No, the flag is not stored, so the age check appears again next time.
				CommonPopupManager.ClosePopup();
			}
		}
		else
		{
			// Type 3 stores the flag at once and waits for the fade to finish before hiding the
			// pane.
			SessionData.Set(SessionDataKey.AGE_VERIFY_FLAG, true);
			yield return new WaitForSeconds(tA.duration);

			//ショップメニューを表示
			mAgeVerify.gameObject.SetActive(false);
			ShowShopMenu();
		}
		
        // The close button comes back whatever the answer was.
        mCloseButton.gameObject.SetActive(true);

		//非表示条件チケット依存タブ
        if(shopPopupType == ShopPopupType.MAIN)
        {        
            this.transform.Find("CloseZoneButton").gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// ショップメニューを表示させる
    /// </summary>
	private void ShowShopMenu()
	{
		TweenAlpha shopMenuTweenAlpha = mShopMenu.GetComponent<TweenAlpha>();
		// The small popup starts the menu fully transparent so its tween fades it in.
		if(shopPopupType == ShopPopupType.SHOP_SMALL_POPUP)
		{
			mShopMenu.GetComponent<UIWidget>().alpha = 0f;
		}
		shopMenuTweenAlpha.enabled = true;
		mShopMenu.gameObject.SetActive(true);

		// The start tab comes from the session and defaults to POINT. An unknown value also falls
		// back to POINT.
		TAB startTab = SessionData.Get<TAB>(SessionDataKey.SHOP_POPUP_TAB, TAB.POINT);
		
		// 初期表示
		if (startTab == TAB.POINT) {
			mShopTabBar.localPosition = mTabTweenPositionPoint;
		} else if (startTab == TAB.SUBSCRIBE) {
			mShopTabBar.localPosition = mTabTweenPositionSubscribe;
		} else if (startTab == TAB.HEART) {
			mShopTabBar.localPosition = mTabTweenPositionHeart;
		} else if (startTab == TAB.UNLIMITED_TICKET) {
			mShopTabBar.localPosition = mTabTweenPositionUnlimitedTicket;
		}else {
			startTab = TAB.POINT;
			mShopTabBar.localPosition = mTabTweenPositionPoint;
		}
		// The tab switch and the purchase check run as separate coroutines, without waiting on
		// each other.
		StartCoroutine(this.ChangeTab(startTab));
		// 購入済みで未反映の商品があれば復旧する
		StartCoroutine(CheckPurchased());
	}

	
	/// <summary>
	/// VCPurchaseで購入済み確認して復旧処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckPurchased() 
	{
		// Product ids from all three item lists are collected into a single check list.
		if(ShopDao.MPointItemList != null || ShopDao.MHeartItemList != null || ShopDao.MUnlimitedTicketItemList != null)
        {
			List<string> checkList = new List<string>();
            List<string> purchasedList = new List<string>();
			if (ShopDao.MPointItemList != null) {
				foreach (Dictionary<string, object> map in ShopDao.MPointItemList)
				{
					checkList.Add((string)map["product_id"]);
				}
			}
			if (ShopDao.MHeartItemList != null) {
				foreach (Dictionary<string, object> map in ShopDao.MHeartItemList) {
					checkList.Add((string)map["product_id"]);
				}
			}
			if (ShopDao.MUnlimitedTicketItemList != null) {
				foreach (Dictionary<string, object> map in ShopDao.MUnlimitedTicketItemList) {
					checkList.Add((string)map["product_id"]);
				}
			}

			// A pluginResult of -1 is read as success. Each id must then appear in purchased as a
			// boxed bool, or the lookup or cast throws.
			yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(checkList, false, (int pluginResult, Dictionary<string, object> purchased) => {
				if (-1 == pluginResult) {
					foreach (string productId in checkList) {
						if ((bool)purchased[productId]) {
							purchasedList.Add(productId);
						}
					}
				}
			}));

            bool isDone = false;
            // The resume message appears only if at least one pending purchase was found, and the
            // loop waits until it is closed.
            if(0 < purchasedList.Count)
            {
				//復旧処理の前に再開旨のメッセージ表示
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopResumePurchase, () =>
				{
					isDone = true;
				});

				while(isDone == false)
				{
					yield return null;
				}

                // Every pending id goes to all three purchase handlers, whatever list it came
                // from. After the calls, the loop waits one frame for each of the three
                // in-progress flags that is set.
                foreach(string productId in purchasedList)
				{
					OnTapPoint(productId);
					OnTapHeart(productId);
					OnTapUnlimitedTicket(productId);

					if(this.isBuyPointProcess)
					{
						yield return null;
					}

					if(this.isBuyHeartProcess)
					{
						yield return null;
					}

					if(this.isBuyUnlimitedTicketProcess)
					{
						yield return null;
					}
				}
				// The completion message is shown once, after all pending ids have been handled.
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopPocessComp);
			}
		}
	}

	#endregion
}
