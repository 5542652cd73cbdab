/*
 * Shows the detail popup for one bundle: it loads the bundle's data through BundleDetailDao, fills
 * an information panel with the price button, and lays out one button per item the bundle
 * contains. ShowBundleDetailPopup starts a coroutine that hides the popup, waits for the DAO,
 * shows the popup again, and then runs SetInformationPanel and SetBundleItemList, or the error
 * popup when the result status is 0. Both setters read the static BundleDetailDao results, and the
 * bundle ID is kept in a field so that later button handlers can use it. Every tap handler closes
 * this popup through CommonPopupManager before opening the next one, and the bundle exchange
 * reopens a fresh copy of this popup when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バンドル詳細ポップアップ
/// </summary>
public class BundleDetailPopup : MonoBehaviour {

    public enum bundleType {
        SALE,
        NORMAL
    }

    /// <summary>
    /// Cached once in Awake from scrollPanel's children and reused on every show, so all later Find
    /// calls depend on these child names.
    /// </summary>
    private Transform storyTab;
    private Transform storyGrid;
    private Transform informationPanel;
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    [SerializeField]
	private Transform scrollPanel;

    /// <summary>
    /// Neither this nor the next two fields are read by any method here; purchase state is taken
    /// from BundleDetailDao instead.
    /// </summary>
    private bool isPurchased; // バンドルすべて購入しているかどうか
    private int exchangeItemId; // 交換アイテムのID
    private bool bundleExchangeFlag;
    /// <summary>
    /// The bundle ID from the last ShowBundleDetailPopup call; OpenExchangePopup passes it on and
    /// the exchange popup's close callback reloads it.
    /// </summary>
    private int bundle;
    private const string ICON_POINT_NAME = "story_detail_icon_point"; //ポイントアイコンの画像名
    private const string PURCHASED_BAND_NAME = "gain_band"; // 購入済み画像

    private string sumBundleStoryPointLabel; // バンドル限定交換ポイント（ラベル）

    /// <summary>
    /// Overwritten by each CreateStoryButton call, so it only holds the title of the story button
    /// built most recently.
    /// </summary>
    private MTitleDto mTitleDto; //タイトルDto（暫定対応）
    private MBundleDto mBundleDto;

    private bool isRoll = false; //新規アイテム用 回転フラグ

    //初回のみ呼ばれるメソッド
    private void Awake() {
        // scrollPanel must be assigned in the Inspector, and StoryGrid is looked up under
        // StoryTab, so a renamed child makes the later Find calls return null.
        informationPanel = scrollPanel.Find("InformationPanel");
        storyTab = scrollPanel.Find("StoryTab");
        storyGrid = storyTab.Find("StoryGrid");
    }

    /// <summary>
    /// セッション情報を取得しセット処理開始
    /// </summary>
    public void ShowBundleDetailPopup(int bundleId) {
        isRoll = false;
        // Stored before the coroutine starts so that click handlers added later can still reach
        // the ID after the coroutine ends.
        bundle = bundleId;
        StartCoroutine(ShowBundlePopupTask(bundle));
    }

	/// <summary>
	/// バンドル一覧ポップアップの表示
	/// </summary>
	private IEnumerator ShowBundlePopupTask(int bundleId) {
		//ポップアップ非表示
		transform.Find("PopupPanel").gameObject.SetActive(false);
		// Both panels stay hidden for as long as the DAO request runs, so stale content from an
		// earlier bundle is never shown during loading.
		transform.Find("PopupBackGround").gameObject.SetActive(false);

        // The DAO request takes one parameter, m_bundle_id; the yield waits for the whole request
        // before BundleItemInfo is read below.
        Dictionary<string, object> paramList = new Dictionary<string, object>();
        paramList.Add("m_bundle_id", bundleId);

        //バンドル情報を取得
        yield return StartCoroutine(BundleDetailDao.Using(paramList));

        //ポップアップ表示
        transform.Find("PopupPanel").gameObject.SetActive(true);
        // The panels are shown again before the status check, so on failure the error popup below
        // still opens over a visible popup.
        transform.Find("PopupBackGround").gameObject.SetActive(true);

        //BundleItemInfoステータスを取得
        if (BundleDetailDao.BundleItemInfo.ResultStatus != 0) {
            //商品情報表示エリア
            SetInformationPanel(bundle);

            //バンドルに含まれているアイテム
            SetBundleItemList(bundle);
        } else {
            //エラー
            OnErrorButton();
        }
    }
    /// <summary>
    /// エラー処理 ポップアップを閉じる
    /// </summary>
    public void OnErrorButton() {
        // The OK button's callback closes the message popup itself, while the ClosePopup call
        // below closes this bundle popup first.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () => {
            CommonPopupManager.ClosePopup();
        });

        // Closing before showing means the error message replaces the bundle popup instead of
        // stacking on top of it.
        CommonPopupManager.ClosePopup();

        // The message is shown with the caller-supplied format, so its only button is the OK
        // button set above.
        CommonPopupManager.ShowSmallPopupMessage(
            Message.BundleLimitMessage,
            null,
            20,
            format,
            false,
            false,
            "[0e1438]"
        );
    }

    /// <summary>
    /// 商品情報表示エリアのセット
    /// </summary>
    private void SetInformationPanel(int bundleId) {
        // Returns null when the master DAO is not loaded, and the early return below then leaves
        // every label and the button as they were.
        mBundleDto = (MasterDao.MBundleDao == null) ? null : MasterDao.MBundleDao.GetDto(bundleId);

        if (mBundleDto == null) {
            return;
        }

        //バンドル名
        informationPanel.Find("BundleLabel").GetComponent<UILabel>().text = mBundleDto.Name;

        //ストーリー一覧
        informationPanel.Find("StoryListLabel").GetComponent<UILabel>().text = Message.StoryList;
        //警告文
        informationPanel.Find("SetWarningLabel").GetComponent<UILabel>().text = Message.BundleWarningLabel2;

        //バンドルのサムネイル
        StartCoroutine(CommonWebRequest.Texture(mBundleDto.ImgUrl, (Texture2D texture) => {
            // Runs when the download finishes, which may be after the rest of this method has
            // already filled in the panel.
            informationPanel.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
        }, 0, 0));

        //紹介文
        informationPanel.Find("CaptionLabel").GetComponent<UILabel>().text = "[0e1438]" + mBundleDto.Caption;

        //コストボタン・アイテム書き換え
        Transform button = informationPanel.Find("Button2");
        // Clearing first keeps handlers from stacking up when the same popup object is filled
        // again for another bundle.
        button.GetComponent<UIEventTrigger>().onClick.Clear();
		// Re-enables the trigger and button each time, because the branches below may have
		// disabled the collider on an earlier call.
		button.GetComponent<UIEventTrigger>().enabled = true;
        button.gameObject.SetActive(true);
        // priceLabel holds the text of every branch below, from the exchange-not-possible messages
        // to the sale price string.
        UILabel priceLabel = button.Find("Label").GetComponent<UILabel>(); // ボタンのラベル
        BoxCollider boxCollider = button.gameObject.GetComponent<BoxCollider>();

        //取り消し線ラベル
        UILabel textCrossLabel = button.Find("Label/textCrossLabel").GetComponent<UILabel>();
        // The crossed-out label stays hidden unless the sale branch turns it on.
        textCrossLabel.gameObject.SetActive(false);

        //ポイントが足りないときにボタンの上に表示するマスク
        GameObject maskObj = informationPanel.transform.Find("Mask").gameObject;

        //達成不可能時に設置する吹き出し
        UILabel noteLabel = informationPanel.transform.Find("Note").GetComponent<UILabel>();
        // The note is shown only in the sale branch, and only when the standard after-exchange
        // point is higher than the bundle's.
        noteLabel.gameObject.SetActive(false);

        /* ボタン関連 */
        UISprite markSprite = button.Find("MarkSprite").GetComponent<UISprite>();

        /* バンドルセール関連 */
        Transform saleObject = button.Find("SaleObject");         //セールオブジェクト
        // The discount label lives inside SaleObject, so hiding SaleObject also hides the
        // percentage text.
        UILabel discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>(); // 〇〇%OFFのラベル

        //デフォルト非表示
        saleObject.gameObject.SetActive(false);

        /******************
         * ボタン・情報表示
         * ****************/
        if (BundleDetailDao.BundleItemInfo.BundleExchangetype == 1) {
            /** 交換できないバンドル **/
            priceLabel.text = Message.PurchaseTabLabel;
            // Exchange type 1 returns at once, so neither the point icon nor a click handler is
            // set on this button.
            maskObj.gameObject.SetActive(true);
            //ボタン押せなくする
            boxCollider.enabled = false;
            return;

        } else if (BundleDetailDao.BundleItemInfo.BundleExchangetype == 2) {
            //置き換えなし
            priceLabel.text = Message.BundleExchangeNotReplaced;
            // Type 2 also returns early, with the same masked and collider-disabled button as type
            // 1 but a different label.
            maskObj.gameObject.SetActive(true);
            boxCollider.enabled = false;
            return;
        } else if (BundleDetailDao.BundleItemInfo.BundleBeforePoint <= 0) {
            /** 購入済み **/
            priceLabel.text = Message.BundleExchangeComp;
            // Unlike types 1 and 2, this branch and the next fall through, so the icon and click
            // delegate are still set on a button whose collider is off.
            maskObj.gameObject.SetActive(true);
            //ボタン押せなくする
            boxCollider.enabled = false;
        } else if (BundleDetailDao.BundleItemInfo.BundleAfterPoint <= 0) {
            /** 置き換え後0以下 **/
            priceLabel.text = Message.BundleExchangeNotReplaced;
            // Reached only when the before point is positive but the after point is 0 or less.
            maskObj.gameObject.SetActive(true);
            //ボタン押せなくする
            boxCollider.enabled = false;
        } else {
            /** 諸々OK **/

            //　バンドルセール
            if (BundleDetailDao.BundleItemInfo.DefaultAfterPoint == BundleDetailDao.BundleItemInfo.DefaultBeforePoint) {

                //セールのラベルなしの場合
                priceLabel.text = string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleAfterPoint);
                // Equal default before and after points mean no sale, so only the bundle's
                // after-exchange point is shown.
                saleObject.gameObject.SetActive(false);

            } else {

                /** 割引表示対応 **/
                textCrossLabel.text = Message.TextCrossLabel;
                // Shown only in the sale case, which is when DefaultAfterPoint differs from
                // DefaultBeforePoint.
                textCrossLabel.gameObject.SetActive(true);

                //　交換前ポイント + 交換後ポイント
                sumBundleStoryPointLabel = string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleBeforePoint) + Message.BeforePurchasePoint;
                // The label joins the formatted before point, the BeforePurchasePoint text and the
                // formatted after point, so both prices appear on one button.
                priceLabel.text = sumBundleStoryPointLabel + string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleAfterPoint);

                //達成不可能時のメッセージ
                noteLabel.text = Message.CanNotPurchaseMessage;

                // ％off表示
                discountLabel.text = string.Format(Message.BundleSaleLabel, BundleDetailDao.BundleItemInfo.BundleDiffPoint);
                // BundleDiffPoint is passed straight to the sale format string; this code computes
                // no percentage itself.
                saleObject.gameObject.SetActive(true);

                //標準の交換後ポイントがバンドルの交換後ポイントより大きい場合
                if (BundleDetailDao.BundleItemInfo.DefaultAfterPoint > BundleDetailDao.BundleItemInfo.BundleAfterPoint) {
                    // For example, with DefaultAfterPoint 400 and BundleAfterPoint 200, 400 > 200,
                    // so the note is shown; with equal values it stays hidden.
                    noteLabel.gameObject.SetActive(true);
                }
            }
        }

        //ボタン・アイコン書き換え
        markSprite.spriteName = ICON_POINT_NAME;

        //ボタンをクリック
        EventDelegate ed = new EventDelegate(this, "OnBundlePointButton");
        // NGUI binds the delegate by the method name string, so renaming OnBundlePointButton
        // breaks this binding; parameter 0 is the bundle's exchange item ID.
        ed.parameters[0].value = BundleDetailDao.BundleItemInfo.BundleExchangeItemId;
        button.GetComponent<UIEventTrigger>().onClick.Add(ed);
    }

    /// <summary>
    /// バンドルに含まれているアイテムのセット
    /// </summary>
    private void SetBundleItemList(int bundleId) {

        //既存のアイテムを削除
        NGUITools.DestroyChildren(storyGrid);
        //リストのnullチェック
        if (BundleDetailDao.BundleItemList == null) {
            // With no item list the grid stays empty, and none of the layout, background size or
            // warning placement below runs.
            return;
        }

        // Counts only the buttons that were created, because each skipped item leaves through
        // continue before the increment at the end of the loop.
        int childCount = 0; // 子要素の数をカウント
        foreach (BundleItemDto bundleItemDto in BundleDetailDao.BundleItemList) {
            // 1のときData(Story)を、それ以外はData(Closet)を出力する

            if (bundleItemDto.GetItemCategoryType == 1) {
                //ストーリー情報表示

                //nullチェック
                if (!BundleDetailDao.GetItemGstoryDic.ContainsKey(bundleItemDto.GetItemId)) {
                    // Category 1 items are story items, and their item ID is mapped to a story ID
                    // through GetItemGstoryDic before the master lookup.
                    continue;
                }
                //ストーリー名称&ストーリーのサムネ取得
                MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(BundleDetailDao.GetItemGstoryDic[bundleItemDto.GetItemId]);

                //nullチェック
                if (mGstoryDto == null) {
                    continue;
                }

                //ストーリーボタン作成
                CreateStoryButton(mGstoryDto, childCount);
            } else {
                //クローゼット情報表示

                ClosetItemDto closetItem = null;
                // The tab chosen here controls the BGM image size, the voice icon check and the
                // tab passed to the exchange popup later.
                MyRoomClosetPopup.TAB popupTab = MyRoomClosetPopup.TAB.DEFAULT;

                //BGM
                if (bundleItemDto.GetItemCategoryType == 8) {
                    //nullチェック
                    if (!BundleDetailDao.BgmDic.ContainsKey(bundleItemDto.GetItemId)) {
                        // Each closet category looks up its own dictionary by item ID, and an item
                        // missing from that dictionary is skipped without a button.
                        continue;
                    }
                    closetItem = BundleDetailDao.BgmDic[bundleItemDto.GetItemId];
                    // Category 8 maps to the BGM tab.
                    popupTab = MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB;
                    //衣装
                } else if(bundleItemDto.GetItemCategoryType == 16) {
                    //nullチェック
                    if (!BundleDetailDao.DressDic.ContainsKey(bundleItemDto.GetItemId)) {
                        continue;
                    }
                    closetItem = BundleDetailDao.DressDic[bundleItemDto.GetItemId];
                    // Category 16 maps to the dress tab.
                    popupTab = MyRoomClosetPopup.TAB.DRESS_TAB;
                    //コメントパック
                } else if(bundleItemDto.GetItemCategoryType == 17) {
                    //nullチェック
                    if (!BundleDetailDao.CommentPackDic.ContainsKey(bundleItemDto.GetItemId)) {
                        continue;
                    }
                    closetItem = BundleDetailDao.CommentPackDic[bundleItemDto.GetItemId];
                    // Category 17 maps to the comment pack tab.
                    popupTab = MyRoomClosetPopup.TAB.COMMENT_PACK_TAB;
                    //部屋背景
                } else if(bundleItemDto.GetItemCategoryType == 18) {
                    //nullチェック
                    if (!BundleDetailDao.BgImageDic.ContainsKey(bundleItemDto.GetItemId)) {
                        continue;
                    }
                    closetItem = BundleDetailDao.BgImageDic[bundleItemDto.GetItemId];
                    // Category 18 maps to the background tab; a category other than 1, 8, 16, 17
                    // or 18 leaves closetItem null and is skipped below.
                    popupTab = MyRoomClosetPopup.TAB.BACKGROUND_TAB;
                }

                //nullチェック
                if (closetItem == null) {
                    // Also catches a dictionary entry whose stored value is null.
                    continue;
                }

                //クローゼットアイテムボタン作成
                CreateClosetItem(closetItem, childCount, bundleItemDto.GetItemCategoryType, popupTab);
            }
            // The count runs in list order, so the zero-padded object names follow the order of
            // BundleItemList.
            childCount++;
        }

        //グリッド取得
        UIGrid grid = storyGrid.GetComponent<UIGrid>();

        //バンドルに含まれるアイテムの数に応じて表示を調整する
        if (childCount == 1) {
            // A single item is moved to a fixed local x of -140 instead of keeping the grid's
            // usual position.
            Vector3 localPos = grid.gameObject.transform.localPosition;
            localPos.x = -140;
            grid.gameObject.transform.localPosition = localPos;

        } else if (childCount == 2) {
            // With two items the grid is anchored on its right edge before it is repositioned.
            grid.pivot = UIWidget.Pivot.Right;
        }

        //グリッド 再配置
        grid.Reposition();

        //グリッドのタブの背景画像の大きさを調整
        int classCount = grid.GetChildList().Count;
        // Rows are the child count divided by maxPerLine, rounded up; for example, 5 children with
        // 3 per line gives Ceiling(1.67) = 2 rows.
        double column = System.Math.Ceiling((double)classCount / (double)grid.maxPerLine);
        UISprite tabBackGround = storyTab.Find("TabBackground").GetComponent<UISprite>();
        //値の初期化
        tabBackGround.height = 230;
        int addY = 10;
        // Continuing that example, the background height becomes 10 + cellHeight × 2, so it grows
        // by one cell per row.
        int add_height = (int)(grid.cellHeight * column);

        tabBackGround.height = addY + add_height;

        //WarningPanelの位置設定
        Transform WarningPanel = scrollPanel.Find("WarningPanel");
        // The warning text is set on every show, even though the panel itself is only moved below.
        WarningPanel.Find("WarningLabel").GetComponent<UILabel>().text = Message.BundleWarningLabel;

        //グリッドの最後の要素の下に配置
        SetPosition(WarningPanel, WarningPanel.position.x, grid.GetChild(classCount - 1).position.y - 0.25f);

        //スクロールの位置調整
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// ストーリーボタンの作成
    /// </summary>
    /// <param name="storyDto">ストーリーのDTO</param>
    /// <param name="index">ストーリーNo</param>
    private void CreateStoryButton(MGstoryDto storyDto, int index) {
        //複製元オブジェクト取得
        GameObject baseObj = storyTab.Find("ItemButtonBase/StoryObject").gameObject;

        //ストーリーオブジェクト生成(コピーするオブジェクトから生成)
        GameObject storyObject = Instantiate(baseObj, storyGrid) as GameObject;

        mTitleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);

        //nullチェック
        if (mTitleDto == null) {
            return;
        }

        //オブジェクト名にIndexを格納(00000~例: 00012)
        storyObject.name = index.ToString("00000");

        //ストーリーオブジェクト(初期化)
        storyObject.transform.localScale = new Vector3(1f, 1f, 1f);
        storyObject.SetActive(true);

        //ストーリーオブジェクト(ストーリー名)
        UILabel label = storyObject.transform.Find("Label").GetComponent<UILabel> ();
        label.text = storyDto.Name;
        label.color = mTitleDto.TextColor1;

        // ストーリー詳細ボタンイベント追加
        EventDelegate ed = new EventDelegate(this, "OnTapStory");
        // OnTapStory receives the story ID, not the title ID, through this parameter.
        ed.parameters[0].value = storyDto.GstoryId;
        storyObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add( ed );

        // ストーリーのサムネイル設定
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(storyDto.ImgUrl, (Texture2D texture) =>
        {
            // ローディング画像を消す
            storyObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            // The loading image is hidden first, then the texture is set and its alpha tween
            // enabled, so the thumbnail fades in where the spinner was.
            storyObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            storyObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
        // 作品のタイトルのロゴ画像設定
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(mTitleDto.ImgUrl, (Texture2D texture) =>
        {
            // The title logo and the thumbnail load on their own, so either can appear first.
            storyObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        //購入済みのストーリーか判定し、分岐
		if (UserDao.isGstoryPurchase(storyDto.GstoryId) == true) {
            // The band is shown only when UserDao reports the story as purchased; otherwise the
            // copied base object's band state is kept.
            storyObject.transform.Find("PurchasedBand").GetComponent<UISprite>().spriteName = PURCHASED_BAND_NAME;
            storyObject.transform.Find("PurchasedBand").gameObject.SetActive(true);
        }

        //スクロールの位置調整
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// クローゼットアイテムボタンの作成
    /// </summary>
    /// <param name="createItemData">バンドルに表示するクローゼットアイテムの情報</param>
    /// <param name="index">インデックスナンバー</param>
    private void CreateClosetItem(ClosetItemDto createItemData, int index, int getItemCategoryType, MyRoomClosetPopup.TAB tab) {
        //複製元オブジェクト取得
        GameObject baseObj = storyTab.Find("ItemButtonBase/ClosetObject").gameObject;

        //クローゼットオブジェクト生成(コピーするオブジェクトから生成)
        GameObject closetObject = Instantiate(baseObj, storyGrid) as GameObject;

        //表示する
        closetObject.SetActive(true);

        //画像のファイルパス
        string imageFilePath = createItemData.ImageFilePath;

        //GameObject名にnoを設定（00000~）
        closetObject.name = index.ToString("00000");

        //解放状態の場合
        if (createItemData.ReleaseFlag == FLAG_ON) {
            // A released item shows no price, and tapping it opens the item detail popup instead
            // of an exchange.
            closetObject.transform.Find("NoLabel").gameObject.SetActive(false);

            //商品詳細ポップアップを開く
            EventDelegate ed = new EventDelegate(this, "OnItemInfoIcon");
            // The whole DTO and its category type are passed so OnItemInfoIcon can work out the
            // BGM download case.
            ed.parameters[0].value = createItemData;
            ed.parameters[1].value = getItemCategoryType;
            closetObject.GetComponent<UIEventTrigger>().onClick.Add(ed);

            //購入済みに表示
            closetObject.transform.Find("PurchasedBand").GetComponent<UISprite>().spriteName = PURCHASED_BAND_NAME;
            closetObject.transform.Find("PurchasedBand").gameObject.SetActive(true);
        } else {//解放されていない場合
            // An unreleased item always shows its price area; the exchange flag below decides
            // whether it can be tapped.
            closetObject.transform.Find("NoLabel").gameObject.SetActive(true);

            //交換可能の場合
            if (createItemData.ExchangeFlag == FLAG_ON) {
                //ポイント
                closetObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = createItemData.Point.ToString();

                //ポップアップを開く
                EventDelegate ed = new EventDelegate(this, "OpenExchangePopup");
                // The five values are passed in the same order as OpenExchangePopup's parameters:
                // point, exchange item ID, name, image path and tab.
                ed.parameters[0].value = createItemData.Point;
                ed.parameters[1].value = createItemData.ExchangeGetItemId;
                ed.parameters[2].value = createItemData.Name;
                ed.parameters[3].value = imageFilePath;
                ed.parameters[4].value = tab;
                closetObject.GetComponent<UIEventTrigger>().onClick.Add(ed);

                //交換不可能な場合
            } else {
                // A non-exchangeable item gets the ShopPriceNo text and a gray price sprite, and
                // no click handler is added.
                closetObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = Message.ShopPriceNo;
                //価格の色も暗くする
                closetObject.transform.Find("NoLabel/Price").gameObject.GetComponent<UISprite>().color = Color.gray;
            }
        }

        //画像URLが設定されていた場合
        if (imageFilePath != "") {
            //テクスチャ設定
            closetObject.AddComponent<LazyLoadTexture>().SetUrl(imageFilePath, (Texture2D texture) =>
            {
                //ローディング画像を消す
                closetObject.transform.Find("Loading").gameObject.SetActive(false);
                // Runs after the download, so the Loading child is hidden and the texture set only
                // once the image exists.
                UITexture texture2d = closetObject.transform.Find("Texture").GetComponent<UITexture>();
                texture2d.mainTexture = texture;
                //BGMタブの場合
                if (tab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB) {
                    // Only the BGM tab sizes the texture to 136 by 136; other tabs keep the base
                    // object's size.
                    texture2d.width = 136;
                    texture2d.height = 136;
                }
                //フェードインしているようにみせる
                texture2d.alpha = 0f;
                // Alpha is set to 0 before the tween is enabled so the image fades in from fully
                // transparent.
                closetObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
        }

        //インフォボタン
        GameObject infoObj = closetObject.transform.Find("InfoIcon").gameObject;
        //インフォボタンを表示する場合
        if (createItemData.InfoFlag == FLAG_ON) {
            // The info icon gets the same OnItemInfoIcon handler as a tap on a released item, so
            // both open the same detail popup.
            EventDelegate ed = new EventDelegate(this, "OnItemInfoIcon");
            ed.parameters[0].value = createItemData;
            ed.parameters[1].value = getItemCategoryType;
            infoObj.GetComponent<UIEventTrigger>().onClick.Add(ed);

            infoObj.SetActive(true);
        } else {
            //インフォボタン非表示
            infoObj.SetActive(false);
        }

        //スコア
        closetObject.transform.Find("Score/Label").gameObject.GetComponent<UILabel>().text = string.Format(Message.MyRoomClosetPopupScoreNum, createItemData.Score.ToString());
        //スコアが0の場合　ポイント表示しない
        if (createItemData.Score == 0) {
            // The score label is filled before this check, but the whole Score object is hidden
            // when the score is 0.
            closetObject.transform.Find("Score").gameObject.SetActive(false);
        } else {
            closetObject.transform.Find("Score").gameObject.SetActive(true);
        }
        //アイテム名
        closetObject.transform.Find("ItemName").gameObject.GetComponent<UILabel>().text = createItemData.Name;

        //コメントパックで声付きパックのみ表示するアイコン
        if (tab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB) {
            // The voice icon is only turned on here and never turned off, so it depends on the
            // base object's default for every other item.
            if(createItemData.VoicePackFlag == FLAG_ON) {
                closetObject.transform.Find("VoiceIcon").gameObject.SetActive(true);
            }
        }
    }

    //　ストーリー詳細ボタン
public void OnTapStory(int storyId) {
        // 通過経路設定
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BUNDLE_DETAIL_POPUP);

        // This popup is closed before the story detail opens, so going back from the story detail
        // does not return here.
        OnCloseButton();

        StoryDetailPopup storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () => {
        }).GetComponent<StoryDetailPopup>();

        // The route set above is logged as the bundle detail popup before the story popup loads
        // the story.
        storyDetailPopup.ShowStoryDetailPopup(storyId);
    }

    /// <summary>
    /// クローゼットアイテムインフォボタン
    /// </summary>
    public void OnItemInfoIcon(ClosetItemDto createItemData, int getItemCategoryType) {

        //クローゼットアイテムIDを取得
        int closetItemId = createItemData.GetItemId;
        //初期値設定
        bool isDownload = false;
        // For every category but BGM, the release flag is passed through unchanged as the use flag
        // and isDownload stays false.
        int getUseFlag = createItemData.ReleaseFlag;

        //BGMの場合
        if (getItemCategoryType == 8) {
            // 獲得済かつダウンロードしていない場合、trueに変更
            isDownload = createItemData.ReleaseFlag == 0 ? true : false;
            // For BGM the use flag is forced to 1; for example, a BGM item with ReleaseFlag 0 is
            // shown with use flag 1 and isDownload true.
            getUseFlag = 1;
        }

        GachaItemDetailPopup gachaItemDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), () => {
        }).GetComponent<GachaItemDetailPopup>();

        // The closet item ID is passed to the popup, not the bundle ID.
        gachaItemDetailPopup.ShowItemDetailPopupTask(closetItemId, getUseFlag, isDownload, "");
    }

    /// <summary>
    /// ポイントボタン押下（商品詳細ポップアップを開く）
    /// </summary>
    public void OpenExchangePopup(int point, int exchangeGetItemId, string itemName, string thumbnail, MyRoomClosetPopup.TAB tab) {
        // The bundle ID from the field is passed last, so the exchange popup knows which bundle it
        // was opened from.
        OnCloseButton();

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomExchangePopup"), () => {
        }).GetComponent<MyRoomExchangePopup>().ShowMyRoomClosetExchangePopup(point, exchangeGetItemId, itemName, thumbnail, tab, bundle);
    }
	/// <summary>
	/// バンドルポイント置き換えボタン押下
	/// </summary>
	public void OnBundlePointButton(int exchangeItemId) {
        // 通過経路設定
        EventLogDao.SetExchageRoute(EventLogDao.ROUTE_BUNDLE_DETAIL_POPUP);

        // The close callback passed below runs Redisplay, which loads a new copy of this popup
        // after the exchange popup closes.
        OnCloseButton();

		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => {
			// Reloading shows the bundle's point and purchase state as they are after the
			// exchange.
			Redisplay(bundle);
		}).GetComponent<ExchangePopup>().ShowPopupExchangeItem (exchangeItemId, BundleDetailDao.BundleItemInfo.BundleAfterPoint);
	}



    /// <summary>
    /// Closes through CommonPopupManager; every tap handler here calls this before it opens the
    /// next popup.
    /// </summary>
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }

    //回転制御
    private void rollControl() {
        if (isRoll == true) {
        }
    }

    /// <summary>
    /// 再描画処理
    /// </summary>
    private void Redisplay(int bundleId) {
        //リロード
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () => {
        }).GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    /// <summary>
    /// オブジェクトの座標を設定する
    /// </summary>
    private void SetPosition(Transform t, float x, float y){
        // Works in world space and keeps the current z, so only x and y change.
        Vector3 position = t.position;
        position.x = x;
        position.y = y;
        t.position = position;
    }
}
