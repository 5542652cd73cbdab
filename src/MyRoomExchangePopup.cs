/*
 * Builds and drives a popup that asks the user to spend points on a my-room item, either a
 * character or a closet item, and then routes them to the next popup. A Show method fills the
 * shared labels through SetItemBaseLayout, picks and loads one of three icon objects, and records
 * itemType. Button clicks are bound by method name to OnExchangeClosetButton and
 * OnBundlePopupButton, which close this popup and open either the exchange popup or the bundle
 * detail popup. mBundleId is shared state: it must be set before SetItemBaseLayout runs, because
 * SetOnClickEvent reads it to bind and lay out the bundle button.
 */
using UnityEngine;
using SolteDor;

/// <summary>
/// マイルーム交換ポップアップ
/// </summary>
public class MyRoomExchangePopup : MonoBehaviour
{
    private Transform scrollPanel;

    private Transform itemBaseTransform;

    private Transform exchangeButtonTransform;

    private GameObject charaIcon;

    private GameObject closetBackgroundIcon;

    private GameObject closetFrameIcon;

    // ポップアップアイテム種別 - キャラ
    private const int ITEM_TYPE_CHARA = 0;

    // ポップアップアイテム種別 - クローゼット
    private const int ITEM_TYPE_CLOSET = 1;

    // ポップアップアイテム種別
    private int itemType;

    private int mBundleId;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // Resolves every child once; all three icon objects start hidden so only the one a Show
        // method activates is visible.
        scrollPanel = transform.Find("Panel");
        itemBaseTransform = scrollPanel.Find("ItemBase");
        charaIcon = scrollPanel.Find("IconBase/CharaIcon").gameObject;
        closetBackgroundIcon = scrollPanel.Find("IconBase/ClosetBackgroundIcon").gameObject;
        closetFrameIcon = scrollPanel.Find("IconBase/ClosetFrameIcon").gameObject;
        charaIcon.SetActive(false);
        closetBackgroundIcon.SetActive(false);
        closetFrameIcon.SetActive(false);
    }

    /// <summary>
    /// マイルーム交換ポップアップ表示 - キャラ
    /// </summary>
    public void ShowMyRoomCharaExchangePopup(int point, int exchangeGetItemId, string itemName, string imagePath, int charaId)
    {
        // ラベルや入手ボタンを設定
        string itemTypeName = Message.MyRoomExchangePopupCharaLabel;
        // Labels and buttons are set before the master lookup, so when the character is missing
        // the method returns with text and buttons in place but no icon shown.
        SetItemBaseLayout(point, exchangeGetItemId, itemName, itemTypeName);

        // キャラ情報取得
        MCharaDto mCharaDto = MasterDao.MCharaDao.GetDto(charaId);
        if (mCharaDto == null)
        {
            return;
        }

        // アイコン設定
        SetCharaIcon(imagePath, mCharaDto.TitleId);

        itemType = ITEM_TYPE_CHARA;
    }

    /// <summary>
    /// マイルーム交換ポップアップ表示 - クローゼット
    /// </summary>
    public void ShowMyRoomClosetExchangePopup(int point, int exchangeGetItemId, string itemName, string imagePath, MyRoomClosetPopup.TAB closetTab, int bundleId = 0)
    {
        // Stored first because SetItemBaseLayout, via SetOnClickEvent, reads mBundleId to bind the
        // bundle button and decide whether it is shown; the default 0 means no bundle.
        mBundleId = bundleId;
        // Tabs not matched below leave this empty, so the confirm message gets an empty type name
        // and no icon is activated.
        string itemTypeName = "";
        //アイテム種別の名称を設定
        if (closetTab == MyRoomClosetPopup.TAB.DRESS_TAB)
        {
            itemTypeName = Message.ClosetPopupDressTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB)
        {
            itemTypeName = Message.ClosetPopupCommentPackTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUND_TAB)
        {
            itemTypeName = Message.ClosetPopupBackGroundTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB)
        {
            itemTypeName = Message.ClosetPopupBackGroundMusicTab;
        }

        // ラベルや入手ボタンを設定
        SetItemBaseLayout(point, exchangeGetItemId, itemName, itemTypeName);

        // アイコン設定
        // 着せ替え、ヒッコミ声かけセットは着せ替え、背景、BGMはコマ
        if (closetTab == MyRoomClosetPopup.TAB.DRESS_TAB || closetTab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB)
        {
            // Dress and comment-pack items use the background-style icon, while background and BGM
            // items use the frame-style icon.
            SetClosetIcon(imagePath, closetBackgroundIcon);
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUND_TAB || closetTab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB)
        {
            SetClosetIcon(imagePath, closetFrameIcon);
        }

        itemType = ITEM_TYPE_CLOSET;
    }

    /// <summary>
    /// アイテム情報レイアウト設定
    /// </summary>
    public void SetItemBaseLayout(int point, int exchangeGetItemId, string itemName, string itemTypeName)
    {
        // アイテム名
        itemBaseTransform.transform.Find("ItemLabel").GetComponent<UILabel>().text = itemName;
        // 交換確認メッセージ
        itemBaseTransform.transform.Find("ConfirmLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomExchangePopupComfirmMessage, point, itemTypeName);
        // ポイント
        itemBaseTransform.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomExchangePopupPointLabel, UserDao.TotalPoint.ToString());
        // 入手ボタン
        scrollPanel.transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.MyRoomExchangePopupExchangeButton;
        // バンドルを見るボタン
        scrollPanel.transform.Find("ExchangeBundleButton/Label").GetComponent<UILabel>().text = Message.MyRoomExchangePopupBundleExchange;

        // ボタンにイベント設定
        SetOnClickEvent(exchangeGetItemId);
    }

    /// <summary>
    /// Shows the character icon right away and fills it asynchronously: the portrait through
    /// LazyLoadTexture and the title logo through a coroutine using the title's image URL from
    /// master data.
    /// </summary>
    public void SetCharaIcon(string imagePath, int titleId)
    {
        // 画像非同期読み込み
        charaIcon.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (texture) =>
        {
            // When the portrait arrives the Loading child is hidden, and the texture starts at
            // alpha 0 with its TweenAlpha enabled so it fades in instead of popping.
            charaIcon.transform.Find("Loading").gameObject.SetActive(false);
            var uiTexture = charaIcon.transform.Find("Texture").GetComponent<UITexture>();
            uiTexture.mainTexture = texture;
            uiTexture.alpha = 0;
            charaIcon.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }
        );
        // タイトルロゴ画像非同期読み込み
        StartCoroutine(CommonWebRequest.Texture(MasterDao.MTitleDao.GetDto(titleId).ImgUrl, (texture) =>
        {
            charaIcon.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        }));
        // Activated before either texture arrives, so the Loading child is what shows until the
        // callback hides it.
        charaIcon.SetActive(true);
    }

    /// <summary>
    /// クローゼットアイコン設定
    /// </summary>
    public void SetClosetIcon(string imagePath, GameObject closetIconObject)
    {
        // 画像非同期読み込み
        closetIconObject.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (texture) =>
        {
            closetIconObject.transform.Find("Loading").gameObject.SetActive(false);
            var uiTexture = closetIconObject.transform.Find("Texture").GetComponent<UITexture>();
            uiTexture.mainTexture = texture;
            uiTexture.alpha = 0;
            closetIconObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }
        );
        closetIconObject.SetActive(true);
    }

    /// <summary>
    /// 「入手」ボタンタップ時処理 - クローゼットアイテム
    /// </summary>
    void OnExchangeClosetButton(int getItemId)
    {
        // Handles both characters and closet items despite the name; this popup is closed before
        // the exchange popup is opened.
        OnCloseButton();

        // The callback given to ShowPopup decides the next screen from itemType, mBundleId and the
        // session flag, and ShowPopupExchangeItem receives the item id with 0 as its second
        // argument.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () =>
        {
            //バンドルがない、または表示フラグがtrueのときポップアップを閉じる
            if (mBundleId == 0 || SessionData.Get<bool>(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, false))
            {
                // With a bundle and no session flag, the popup stack is left as is and the bundle
                // detail is reopened below instead.
                CommonPopupManager.ClosePopup();
            }
            if (itemType == ITEM_TYPE_CHARA)
            {
                // マイルームキャラ一覧に戻る
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null).GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
            }
            else if (itemType == ITEM_TYPE_CLOSET)
            {
                // No bundle, or the flag is set, reopens the closet on its default tab; otherwise,
                // for example mBundleId = 12 with no flag, bundle detail 12 is reopened.
                if (mBundleId == 0 || SessionData.Get<bool>(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, false))
                {
                    //セッション情報でバンドル詳細画面からのポップアップの場合のみ保持する情報なので初期化する
                    SessionData.Delete(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG);
                    // クローゼットポップアップに戻る
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomClosetPopup"), null).GetComponent<MyRoomClosetPopup>().ShowClosetPopup(0, MyRoomClosetPopup.TAB.DEFAULT);
                }
                //バンドルがある場合はバンドル詳細画面に戻る
                else
                {
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () =>
                    {
                    }).GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(mBundleId);
                }
            }
        }).GetComponent<ExchangePopup>().ShowPopupExchangeItem(getItemId, 0);
    }

    /// <summary>
    /// 「バンドルを見る」ボタンタップ時処理
    /// </summary>
    void OnBundlePopupButton(int bundleId)
    {
        // bundleId is the value bound when SetOnClickEvent ran, not a fresh read of mBundleId.
        OnCloseButton();

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () =>
        {
        }).GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    /// <summary>
    /// イベント設定
    /// </summary>
    private void SetOnClickEvent(int getItemId)
    {
        // 入手ボタンタップ時のイベント設定
        var exchangeButtonEventListenerDelegate = new EventDelegate(this, "OnExchangeClosetButton");
        // EventDelegate resolves the handler by its string name and passes parameters[0] as its
        // argument, so renaming OnExchangeClosetButton or changing its signature breaks this
        // binding.
        exchangeButtonEventListenerDelegate.parameters[0].value = getItemId;
        var exchangeButtonEventListener = scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>();
        exchangeButtonEventListener.onClick.Add(exchangeButtonEventListenerDelegate);

        //バンドルを見るボタンタップ時のイベント設定
        var exchangeBundleButtonEventListenerDelegate = new EventDelegate(this, "OnBundlePopupButton");
        // Binds the current mBundleId, which is why the closet Show method sets it before calling
        // SetItemBaseLayout.
        exchangeBundleButtonEventListenerDelegate.parameters[0].value = mBundleId;
        var exchangeBundleButtonListener = scrollPanel.Find("ExchangeBundleButton").GetComponent<UIEventTrigger>();
        exchangeBundleButtonListener.onClick.Add(exchangeBundleButtonEventListenerDelegate);

        // ボタン位置調整
        if (mBundleId == 0)
        {
            //バンドルを見るボタンを非表示
            exchangeBundleButtonListener.gameObject.SetActive(false);
            //入手ボタンを真ん中に表示
            Vector3 pos = exchangeButtonEventListener.gameObject.transform.localPosition;
            // With no bundle the exchange button is centred at x = 0; with a bundle the two
            // buttons sit at x = -80 and x = 80 in local space.
            pos.x = 0f;
            exchangeButtonEventListener.gameObject.transform.localPosition = pos;
        }
        else
        {
            //バンドルを見るボタンを表示
            exchangeBundleButtonListener.gameObject.SetActive(true);
            //入手ボタンを左側に配置
            Vector3 posEx = exchangeButtonEventListener.gameObject.transform.localPosition;
            posEx.x = -80f;
            exchangeButtonEventListener.gameObject.transform.localPosition = posEx;
            //バンドルを見るボタンを右側に配置
            Vector3 posBundle = exchangeBundleButtonListener.gameObject.transform.localPosition;
            posBundle.x = 80f;
            exchangeBundleButtonListener.gameObject.transform.localPosition = posBundle;
        }
    }

    /// <summary>
    /// 「閉じる」ボタンタップ時処理
    /// </summary>
    public void OnCloseButton()
    {
        // Delegates closing to CommonPopupManager; the exchange and bundle handlers call this
        // before opening their own popup.
        CommonPopupManager.ClosePopup();
    }
}
