/*
 * Builds and drives a shop popup with NGUI widgets. Awake finds child objects by path, creates the
 * subscription container from a Resources prefab, sets tab bar positions, and starts the ShowTask
 * coroutine. When shopPopupType is SubscriptionReg, Awake also wires the history tabs and
 * unlimited ticket labels and restores the last tab from SessionData; in the other layout Awake
 * leaves those fields unassigned, which is why later code checks the type first. Update runs the
 * per-frame texture setup and countdowns. SetPopupHeaderPoint refreshes the header from UserDao
 * and ShopDao, then calls UpdateSubscribeContainer, which fetches shop info again and rebuilds the
 * subscription layout only once it has first been created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ショップポップアップクラス
/// </summary>
public partial class ShopPopup : MonoBehaviour
{
	/// <summary>サブスクリプションのコンテンツ背景</summary>
	private const string SubscriptionBackground = "shop_subscription_new_background";
	/// <summary>コインのアイコン</summary>
	private const string SubscriptionIconPoint = "shop_subscription_new_icon_point";
	/// <summary>ハーフのアイコン</summary>
	private const string SubscriptionIconHalf = "shop_subscription_new_icon_half";
	/// <summary>ハートのアイコン</summary>
	private const string SubscriptionIconHeart = "shop_subscription_new_icon_heart";
	/// <summary>継続ボーナスのお知らせ</summary>
	private const string SubscriptionContinueBonus = "shop_subscription_new_continue_bonus";
	/// <summary>旧制度の案内バナー</summary>
	private const string SubscriptionOldBanner = "shop_subscription_old_banner";
	/// <summary>旧制度の案内テキスト</summary>
	private const string SubscriptionOldInfo = "shop_subscription_old_info";

	/// <summary>ポップアップの表示タイプ</summary>
	[SerializeField]
	private ShopPopupType shopPopupType;
	/// <summary>プラスタグの料金パラメータ名</summary>
	public const string PARAM_KEY_PF_PRICE = "pf_price";
	/// <summary>タブ(選択)の文字色</summary>
	public Color TabLabelEnable;
	/// <summary>タブ(非選択)の文字色</summary>
	public Color TabLabelDisable;

	/// <summary>オン</summary>
	private const int FLAG_ON = 1;
	/// <summary>オフ</summary>
	private const int FLAG_OFF = 0;

	/// <summary>リストタイプ(貯める)</summary>
	private const int TYPE_ADD = 0;
	/// <summary>リストタイプ(使う)</summary>
	private const int TYPE_USE = 1;

	/// <summary>データタイプ(無料ポイント)</summary>
	private const int DATA_FREE_POINT = 0;
	/// <summary>データタイプ(購入)</summary>
	private const int DATA_PURCHASE = 1;
	/// <summary>データタイプ(会員)</summary>
	private const int DATA_MONTHLY = 2;
	/// <summary>データタイプ(特限会員)</summary>
	private const int DATA_EXTRA_MONTHLY = 3;

	/// <summary>購入済み毎月金額</summary>
	private int mMonthTotalPayment;
	/// <summary>毎月支払い可能な上限</summary>
	private int mMonthPaymentLimit;
	// <summary>購入ポイントストーリコンテナ</summary>
	private GameObject mSubscribeContainer;
	/// <summary>ポイント購入ストーリーコンテナ</summary>
	private GameObject mPointContainer;
	/// <summary>ハート購入ストーリーコンテナ</summary>
	private GameObject mHeartContainer;
	/// <summary>無制限チケット購入ストーリーコンテナ</summary>
	private GameObject mUnlimitedTicketContainer;
	/// <summary>ショップタブバー</summary>
	private Transform mShopTabBar;
	/// <summary>ショップタブ</summary>
	private Transform mShopTab;
	/// <summary>ショップタブバー移動ツイーン</summary>
	private TweenPosition mShopTabBarTween;
	// <summary>タブバー移動先座標(購入ポイント)</summary>
	private Vector3 mTabTweenPositionSubscribe;
	/// <summary>タブバー移動先座標(ポイント)</summary>
	private Vector3 mTabTweenPositionPoint;
	/// <summary>タブバー移動先座標(ハート)</summary>
	private Vector3 mTabTweenPositionHeart;
	/// <summary>タブバー移動先座標(無制限チケット)</summary>
	private Vector3 mTabTweenPositionUnlimitedTicket;

	/// <summary>購入ポイント生成済みか</summary>
	private bool isCreatedSubscribe;

	/// <summary>購入可能なサブスクリプション表示数</summary>
	public int mSubscribeSelect;
	/// <summary>ポイント生成済みか</summary>
	private bool isCreatedPoint;
	/// <summary>ハート生成済みか</summary>
	private bool isCreatedHeart;
	/// <summary>無制限チケット生成済みか</summary>
	private bool isCreatedUnlimitedTicket;
	/// <summary>チュートリアル表示ステップ</summary>
	private int tutorialStep;
	/// <summary>無制限チケットチュートリアル表示ステップ</summary>
	private int unlimitedTicketTutorialStep;

	/// <summary>ショップ(購入ポイント)タブテキスト</summary>
	private UILabel mSubscribeTabLabel;
	/// <summary>ショップ(ポイント)タブテキスト</summary>
	private UILabel mPointTabLabel;
	/// <summary>ショップ(ハート)タブテキスト</summary>
	private UILabel mHeartTabLabel;
	/// <summary>ショップ(無制限チケット)タブテキスト</summary>
	private UILabel mUnlimitedTicketTabLabel;
	/// <summary>ショップ(購入ポイント)タブ色ツイーン</summary>
	private TweenColor mSubscribeTabTween;
	/// <summary>ショップ(ポイント)タブ色ツイーン</summary>
	private TweenColor mPointTabTween;
	/// <summary>ショップ(ハート)タブ色ツイーン</summary>
	private TweenColor mHeartTabTween;
	/// <summary>ショップ(無制限チケット)タブ色ツイーン</summary>
	private TweenColor mUnlimitedTicketTabTween;
	/// <summary>ショップ(ポイント)タブイベントトリガー</summary>
	private UIEventTrigger mSubscribeTabEvent;
	/// <summary>ショップ(ポイント)タブイベントトリガー</summary>
	private UIEventTrigger mPointTabEvent;
	/// <summary>ショップ(ハート)タブイベントトリガー</summary>
	private UIEventTrigger mHeartTabEvent;
	/// <summary>ショップ(無制限チケット)タブイベントトリガー</summary>
	private UIEventTrigger mUnlimitedTicketTabEvent;

	/// <summary>所有ポイントラベル</summary>
	private UILabel mTotalPoint;
	/// <summary>無料ポイントラベル</summary>
	private UILabel mFreePoint;
	/// <summary>購入ポイント会費ラベル</summary>
	private UILabel mCoase;
	/// <summary>所有ハートラベル</summary>
	private UILabel mHeartPoint;
	// <summary>購入ポイントの無料期間ラベル</summary>
	private UILabel mFreeStory;
	/// <summary>無料ハートラベル</summary>
	private UILabel mFreeHeart;
	/// <summary>所有無制限チケットラベル</summary>
	private UILabel mUnlimitedTicket;
	/// <summary>所有無制限チケットの残り時間ラベル</summary>
	private UILabel mRemainingTime;
	/// <summary>無制限チケットの無効日表示ラベル</summary>
	private UILabel mInvalidLabel;
	/// <summary>購入ポイントの終了日表示ラベル</summary>
	private UILabel mSubscriptionEndDateLabel;

	/// <summary>新制度サブスク会員ステータス</summary>
	private GameObject mNewSubscriptionStatus;
	/// <summary>旧制度サブスク会員ステータス</summary>
	private GameObject mOldSubscriptionStatus;

	/// <summary>現在のタブ(ポイント/履歴)</summary>
	private TAB mNowShopTab;
	/// <summary>チャージ中フラグ</summary>
	private bool isChanging;
	/// <summary>クローズフラグ</summary>
	private bool isClose;

	/// <summary>ショップスクロール</summary>
	private Transform mShopScroll;
	/// <summary>ショップスクロールパネル</summary>
	private UIPanel mShopScrollPanel;
	/// <summary>ショップスクロールビュー</summary>
	private UIScrollView mShopScrollView;
	/// <summary>年齢確認画面</summary>
	private Transform mAgeVerify;
	/// <summary>ショップ画面</summary>
	private Transform mShopMenu;
	/// <summary>クローズボタン</summary>
	private Transform mCloseButton;

	/// <summary>年齢確認画面表示ツイーン</summary>
	private TweenAlpha mAgeVerifyTween;
	/// <summary>ショップ画面表示ツイーン</summary>
	private TweenAlpha mShopMenuTween;

	/// <summary>購入ポイントセールアイコン</summary>
	private GameObject mTabSaleIcon;
	/// <summary>ハートセールアイコン</summary>
	private GameObject mTabHeartSaleIcon;

	/// <summary>ショップ(ポイント)生成済みディクショナリー</summary>
	private Dictionary<string, GameObject> mPointCreateContainer;
	/// <summary>ショップ(ハート)生成済みディクショナリー</summary>
	private Dictionary<string, GameObject> mHeartCreateContainer;
	/// <summary>ポイントストーリーアイテム親オブジェクト</summary>
	private Transform pointItemObejctParent;
	/// <summary>ハートストーリーアイテム親オブジェクト</summary>
	private Transform heartItemObejctParent;
	/// <summary>ポイントストーリー差し込み可能オブジェクト</summary>
	private Transform pointItemChangeParent;
	/// <summary>ハートストーリー差し込み可能オブジェクト</summary>
	private Transform heartItemChangeParent;
	/// <summary>表示再生成フラグ</summary>
	private bool isRedaw;

	/// <summary>現在の取得時刻</summary>
	private DateTime nowLimitedItemTime;
	/// <summary>現在の取得時刻差し込みフラグ</summary>
	private bool insertNowTimeFlag;

	/// <summary>ショップタブ</summary>
	private Transform changeShopHistoryTab;

	/// <summary>指定時刻</summary>
	private DateTime limitTime;
	/// <summary>現在時刻</summary>
	private DateTime nowTime;
	/// <summary>指定時刻と現在時刻の差分</summary>
	private TimeSpan diffTime;

	/// <summary>ショップ(ポイント履歴)コンテナ</summary>
	private GameObject mPointHistoryContainer;
	/// <summary>ショップ(購入ポイント履歴)コンテナ</summary>
	private GameObject mSubscribeHistoryContainer;
	/// <summary>ショップ(ハート履歴)コンテナ</summary>
	private GameObject mHeartHistoryContainer;
	/// <summary>ショップ(無制限チケット履歴)コンテナ</summary>
	private GameObject mUnlimitedTicketHistoryContainer;

	/// <summary>履歴タブバー</summary>
	private Transform mHistoryTabBar;
	/// <summary>履歴タブ</summary>
	private Transform mHistoryTab;
	/// <summary>履歴タブバー移動ツイーン</summary>
	private TweenPosition mHistoryTabBarTween;

	/// <summary>購入ポイント履歴生成済みか</summary>
	private bool isCreatedSubscribeHistory;
	/// <summary>ポイント履歴生成済みか</summary>
	private bool isCreatedHistory;
	/// <summary>ハート履歴生成済みか</summary>
	private bool isCreatedHeartHistory;
	/// <summary>無制限チケット履歴生成済みか</summary>
	private bool isCreatedUnlimitedTicketHistory;

	/// <summary>履歴タブ(購入ポイント)タブテキスト</summary>
	private UILabel mSubscribeHistoryTabLabel;
	/// <summary>履歴タブ(ポイント)タブテキスト</summary>
	private UILabel mHistoryTabLabel;
	/// <summary>履歴タブ(ハート)タブテキスト</summary>
	private UILabel mHeartHistoryTabLabel;
	/// <summary>履歴タブ(無制限チケット)タブテキスト</summary>
	private UILabel mUnlimitedTicketHistoryTabLabel;
	/// <summary>履歴タブ(購入ポイント)タブ色ツイーン</summary>
	private TweenColor mSubscribeHistoryTabTween;
	/// <summary>履歴タブ(ポイント)タブ色ツイーン</summary>
	private TweenColor mHistoryTabTween;
	/// <summary>履歴タブ(ハート)タブ色ツイーン</summary>
	private TweenColor mHeartHistoryTabTween;
	/// <summary>履歴タブ(無制限チケット)タブ色ツイーン</summary>
	private TweenColor mUnlimitedTicketHistoryTabTween;
	/// <summary>履歴タブ(購入ポイント)タブイベントトリガー</summary>
	private UIEventTrigger mSubscribeHistoryTabEvent;
	/// <summary>履歴タブ(ポイント)タブイベントトリガー</summary>
	private UIEventTrigger mPointHistoryTabEvent;
	/// <summary>履歴タブ(ハート)タブイベントトリガー</summary>
	private UIEventTrigger mHeartHistoryTabEvent;
	/// <summary>履歴タブ(無制限チケット)タブイベントトリガー</summary>
	private UIEventTrigger mUnlimitedTicketHistoryTabEvent;

	/// <summary>現在の履歴タブ(ポイント履歴/ハート履歴)</summary>
	private TAB mNowHistoryTab;

	/// <summary>履歴スクロール</summary>
	private Transform mHistoryScroll;
	/// <summary>履歴スクロールパネル</summary>
	private UIPanel mHistoryScrollPanel;
	/// <summary>履歴スクロールビュー</summary>
	private UIScrollView mHistoryScrollView;

	/// <summary>ショップ画面表示ツイーン</summary>
	private TweenAlpha mHistoryMenuTween;

	/// <summary>ボタン表示用</summary>
	private const int DISPLAY_LIMIT_COUNT = 9;

	/// <summary>初回表示フラグ</summary>
	private bool firstShopDisplay;
	/// <summary>初回表示フラグ</summary>
	private bool firstHisotryDisplay;
	/// <summary>選択中メイン側タップ</summary>
	int NOW_TAB = 0;
	/// <summary>ボーナスアイテムを利用に関する注意ポップアップを表示済みか</summary>
	private bool bonusItemNoteFlag;

	/// <summary>サブスクリプションテクスチャの読み込み済み</summary>
	private bool isSubscribeTextureLoaded = false;
	/// <summary>サブスクリプションテクスチャの調整済み</summary>
	private bool isResizeSubscribeTexture = false;

	/// <summary>年齢確認画面表示中か</summary>
	private bool isShowAgeVerify;
	/// <summary>購入ポイント処理中か</summary>
	private bool isBuyPointProcess;
	/// <summary>ハート処理中か</summary>
	private bool isBuyHeartProcess;
	/// <summary>無制限チケット処理中か</summary>
	private bool isBuyUnlimitedTicketProcess;

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Awake()
	{
		// The two popup types use different tab bar targets. SubscriptionReg spaces four tabs from
		// x -164 to 170, so the bar for the point tab goes to x -60. The other type spaces three
		// tabs at -150, 0 and 150. Its unlimited ticket target stays at the origin because that
		// type has no ticket tab.
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			mTabTweenPositionSubscribe = new Vector3(-164f, -25f, 0f);
			mTabTweenPositionPoint = new Vector3(-60f, -25f, 0f);
			mTabTweenPositionHeart = new Vector3(60f, -25f, 0f);
			mTabTweenPositionUnlimitedTicket = new Vector3(170f, -25f, 0f);
		}
		else 
		{
			mTabTweenPositionSubscribe = new Vector3(-150f, -25f, 0f);
			mTabTweenPositionPoint = new Vector3(0, -25f, 0f);
			mTabTweenPositionHeart = new Vector3(150f, -25f, 0f);
			mTabTweenPositionUnlimitedTicket = new Vector3(0, 0f, 0f);
		}
		// The tab root sits at a different depth in each prefab. It is ShopMenu/TabPanel/ShopTab
		// for SubscriptionReg and ShopMenu/Tab otherwise, and mShopTab is looked up from this path
		// further down.
		string shopTabPath = "";
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			shopTabPath = "ShopMenu/TabPanel/ShopTab";
		}
		else 
		{
			shopTabPath = "ShopMenu/Tab";
		}

		// transform.Find returns null when a child is missing. The SetActive calls right after it
		// would then throw a NullReferenceException, so these paths must match the prefab
		// hierarchy.
		mAgeVerify = transform.Find("AgeVerify");
		mShopMenu = transform.Find("ShopMenu");
		mCloseButton = transform.Find("CloseButton");
		// The age verification screen, the shop menu and the close button all start hidden. Awake
		// itself never turns them back on.
		mAgeVerify.gameObject.SetActive(false);
		mShopMenu.gameObject.SetActive(false);
		mCloseButton.gameObject.SetActive(false);

		// The shop scroll is forced active, and its UIPanel and UIScrollView are cached.
		// UpdateSubscribe later resets this transform's y position and the panel's clipOffset to
		// return the list to the top.
		mShopScroll = transform.Find("ShopMenu/ShopScroll");
		mShopScroll.gameObject.SetActive(true);
		mShopScrollPanel = mShopScroll.GetComponent<UIPanel>();
		mShopScrollView = mShopScroll.GetComponent<UIScrollView>();
		mPointContainer = mShopScroll.Find("PointContainer").gameObject;
		mHeartContainer = mShopScroll.Find("HeartContainer").gameObject;
		
		//サブスプリクションのプレハブ差し替え
		GameObject pathObject = Resources.Load<GameObject>("Prefabs/Popup/Shop/SubscribeContainer");
		// The subscription container is created from a prefab as a child of mShopScroll, so it is
		// clipped and scrolled with the other shop lists. Scale is forced to 1, and the name is
		// set explicitly to replace the "(Clone)" suffix that Instantiate adds.
		mSubscribeContainer = Instantiate(pathObject, mShopScroll);
		mSubscribeContainer.transform.localScale = new Vector3(1f, 1f, 1f);
		mSubscribeContainer.name = "SubscribeContainer";
		// In SubscriptionReg the container is placed at y 105 and anchored to the scroll. Its
		// anchors update only OnStart, not every frame. The other layout places it at y 50 with no
		// anchor.
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			mSubscribeContainer.transform.localPosition = new Vector3(-230f, 105f, 0f);
			mSubscribeContainer.GetComponent<UIWidget>().SetAnchor(mShopScroll);
			mSubscribeContainer.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnStart;
		}
		else 
		{
			mSubscribeContainer.transform.localPosition = new Vector3(-230f, 50f, 0f);
		}
		// The subscription, point and heart containers all start inactive. Selecting a tab decides
		// which one becomes visible.
		mSubscribeContainer.SetActive(false);
		mPointContainer.SetActive(false);
		mHeartContainer.SetActive(false);

		// Only the SubscriptionReg prefab has a TicketContainer under the scroll. In the other
		// type mUnlimitedTicketContainer is left unset here.
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			mUnlimitedTicketContainer = mShopScroll.Find("TicketContainer").gameObject;
			mUnlimitedTicketContainer.SetActive(false);
		}

		// The tab root is found with the path chosen above and kept active. TabBar is the moving
		// highlight, and its TweenPosition targets the positions set at the start of Awake.
		mShopTab = transform.Find(shopTabPath);
		mShopTab.gameObject.SetActive(true);
		mShopTabBar = mShopTab.Find("TabBar");
		mShopTabBarTween = mShopTabBar.GetComponent<TweenPosition>();

		// Each tab child carries a TweenColor, a UILabel and a UIEventTrigger, and all three are
		// cached. The label text comes from Message rather than from the prefab.
		mSubscribeTabTween = mShopTab.Find("SubscribeTab").GetComponent<TweenColor>();
		mSubscribeTabLabel = mShopTab.Find("SubscribeTab").GetComponent<UILabel>();
		mSubscribeTabLabel.text = Message.ShopTabSubscrive;
		mSubscribeTabEvent = mShopTab.Find("SubscribeTab").GetComponent<UIEventTrigger>();

		// The point tab uses the same three components as the subscription tab, and its label is
		// likewise set from Message.
		mPointTabTween = mShopTab.Find("PointTab").GetComponent<TweenColor>();
		mPointTabLabel = mShopTab.Find("PointTab").GetComponent<UILabel>();
		mPointTabLabel.text = Message.ShopTabPoint;
		mPointTabEvent = mShopTab.Find("PointTab").GetComponent<UIEventTrigger>();

		// The heart tab follows the same pattern: color tween, label text from Message, and event
		// trigger.
		mHeartTabTween = mShopTab.Find("HeartTab").GetComponent<TweenColor>();
		mHeartTabLabel = mShopTab.Find("HeartTab").GetComponent<UILabel>();
		mHeartTabLabel.text = Message.ShopTabHeart;
		mHeartTabEvent = mShopTab.Find("HeartTab").GetComponent<UIEventTrigger>();

		// The unlimited ticket tab exists only in SubscriptionReg. The header tab transform stored
		// in changeShopHistoryTab is also looked up only in this layout.
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			mUnlimitedTicketTabTween = mShopTab.Find("UnlimitedTicketTab").GetComponent<TweenColor>();
			mUnlimitedTicketTabLabel = mShopTab.Find("UnlimitedTicketTab").GetComponent<UILabel>();
			mUnlimitedTicketTabLabel.text = Message.ShopTabUnlimitedTicket;
			mUnlimitedTicketTabEvent = mShopTab.Find("UnlimitedTicketTab").GetComponent<UIEventTrigger>();
			changeShopHistoryTab = transform.Find("ShopMenu/Header/Tab").transform;
		}

		// These are the sale badges for the subscription and heart tabs. Both are found under the
		// tab root, so both prefab layouts must contain Sale and HeartSale children.
		mTabSaleIcon = mShopTab.Find("Sale").gameObject;
		mTabHeartSaleIcon = mShopTab.Find("HeartSale").gameObject;

		// nowTab defaults to POINT. Only the SubscriptionReg branch overwrites it from
		// SessionData, so the other type always opens on the shop main tab.
		ShopPopup.TAB nowTab = ShopPopup.TAB.POINT;


		// These header labels exist in both layouts. SetPopupHeaderPoint fills them with totals,
		// free amounts with their expiry dates, and the subscription text.
		mTotalPoint = transform.Find("ShopMenu/PointLabel").GetComponent<UILabel>();
		mFreePoint = transform.Find("ShopMenu/FreePointLabel").GetComponent<UILabel>();
		mCoase = transform.Find("ShopMenu/SubscribeLabel").GetComponent<UILabel>();
		mHeartPoint = transform.Find("ShopMenu/HeartLabel").GetComponent<UILabel>();
		mFreeStory = transform.Find("ShopMenu/FreeStoryLabel").GetComponent<UILabel>();
		mFreeHeart = transform.Find("ShopMenu/FreeHeartLabel").GetComponent<UILabel>();
		// This block covers header labels, status badges and history objects that exist only in
		// SubscriptionReg. mUnlimitedTicket first shows the no-ticket message, and
		// SetPopupHeaderPoint replaces it when UserDao.UnlimitedTicketInfo is not null.
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			mUnlimitedTicket = transform.Find("ShopMenu/UnlimitedTicketLabel").GetComponent<UILabel>();
			mRemainingTime = transform.Find("ShopMenu/RemainingTime").GetComponent<UILabel>();
			mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
			//無効日表示ラベル
			mInvalidLabel = transform.Find("ShopMenu/InvalidLabel").GetComponent<UILabel>();
			//終了日表示
			mSubscriptionEndDateLabel = transform.Find("ShopMenu/EndDetailLabel").GetComponent<UILabel>();
			mNewSubscriptionStatus = transform.Find("ShopMenu/NewSubscriptionStatus").gameObject;
			mOldSubscriptionStatus = transform.Find("ShopMenu/OldSubscriptionStatus").gameObject;


			// The history scroll mirrors the shop scroll. Its four history containers start
			// hidden, and its tab strip has its own bar tween, labels, color tweens and event
			// triggers.
			mHistoryScroll = transform.Find("ShopMenu/HistoryScroll");
			mHistoryScroll.gameObject.SetActive(true);
			mHistoryScrollPanel = mHistoryScroll.GetComponent<UIPanel>();
			mHistoryScrollView = mHistoryScroll.GetComponent<UIScrollView>();
			mSubscribeHistoryContainer = transform.Find("ShopMenu/HistoryScroll/SubscribeHistoryContainer").gameObject;
			mPointHistoryContainer = transform.Find("ShopMenu/HistoryScroll/PointHistoryContainer").gameObject;
			mHeartHistoryContainer = transform.Find("ShopMenu/HistoryScroll/HeartHistoryContainer").gameObject;
			mUnlimitedTicketHistoryContainer = transform.Find("ShopMenu/HistoryScroll/UnlimitedTicketHistoryContainer").gameObject;
			mSubscribeHistoryContainer.SetActive(false);
			mPointHistoryContainer.SetActive(false);
			mHeartHistoryContainer.SetActive(false);
			mUnlimitedTicketHistoryContainer.SetActive(false);

			mHistoryTab = transform.Find("ShopMenu/TabPanel/HistoryTab");
			mHistoryTab.gameObject.SetActive(true);
			mHistoryTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab/TabBar");
			mHistoryTabBarTween = mHistoryTabBar.GetComponent<TweenPosition>();
			mSubscribeHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<TweenColor>();
			mSubscribeHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UILabel>();

			// The subscription history tab label depends on the same new-subscription flag.
			// CreateSubscribeContainer and UpdateSubscribe use that flag to choose between the new
			// and old layout.
			if (MasterDao.FunctionDao.isEnableNewSubscription())
			{
				mSubscribeHistoryTabLabel.text = Message.ShopTabNewSubscribeHistory;
			}
			else 
			{
				mSubscribeHistoryTabLabel.text = Message.ShopTabSubscribeHistory;
			}

			mSubscribeHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UIEventTrigger>();

			// The point, heart and unlimited ticket history tabs are each cached with a color
			// tween, a label and an event trigger, and each label text comes from Message.
			mHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<TweenColor>();
			mHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UILabel>();
			mHistoryTabLabel.text = Message.ShopTabHistory;
			mPointHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UIEventTrigger>();
			mHeartHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<TweenColor>();
			mHeartHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UILabel>();
			mHeartHistoryTabLabel.text = Message.ShopTabHeartHistory;
			mHeartHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UIEventTrigger>();
			mUnlimitedTicketHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<TweenColor>();
			mUnlimitedTicketHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UILabel>();
			mUnlimitedTicketHistoryTabLabel.text = Message.ShopTabUnlimitedTicketHistory;
			mUnlimitedTicketHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UIEventTrigger>();

			// SetUnlimitedTicket is called only after every SubscriptionReg label and container
			// above has been looked up.
			SetUnlimitedTicket();

			// The saved main tab is read from SessionData with POINT as the fallback. Only HISTORY
			// changes the starting main tab below.
			nowTab = SessionData.Get(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		}

		// StartCoroutine runs ShowTask at once, up to its first yield. Shop loading therefore
		// begins before the main tab is chosen and the scroll objects are toggled below.
		StartCoroutine(ShowTask());

		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			// Any saved value other than HISTORY opens the shop side. That path shows the shop
			// scroll and tabs and hides the history ones, and the HISTORY branch does the reverse.
			// NOW_TAB keeps the MAIN_TAB value as an int.
			if(nowTab != ShopPopup.TAB.HISTORY)
			{
				NOW_TAB = (int)ShopPopup.MAIN_TAB.SHOP;
				SetChangeTab(ShopPopup.MAIN_TAB.SHOP);
				mHistoryScroll.gameObject.SetActive(false);
				mHistoryTab.gameObject.SetActive(false);
				mShopScroll.gameObject.SetActive(true);
				mShopTab.gameObject.SetActive(true);
			}
			else if (nowTab == ShopPopup.TAB.HISTORY)
			{
				NOW_TAB = (int)ShopPopup.MAIN_TAB.HISTORY;
				SetChangeTab(ShopPopup.MAIN_TAB.HISTORY);
				mShopScroll.gameObject.SetActive(false);
				mShopTab.gameObject.SetActive(false);
				mHistoryScroll.gameObject.SetActive(true);
				mHistoryTab.gameObject.SetActive(true);
			}
			// NO_POPUP_WEBVIW is set to 0 while this popup is open.
			SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);
		}
		else 
		{
			NOW_TAB = (int)ShopPopup.MAIN_TAB.SHOP;
		}
		// This runs for every popup type, so the flag is 0 for the other layout as well.
		// OnCloseButton sets it back to 1, but only for SubscriptionReg.
		SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

		// A popup view event is logged through a coroutine. It sends the current scene name from
		// SessionData and "ShopPopup" as the screen.
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_POPUP_VIEW, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString() , "ShopPopup", "", ""));
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	/// <returns>コルーチン</returns>
	private IEnumerator ShowTask()
	{
		// ShowShopTask must finish before history loading starts. History is loaded only in
		// SubscriptionReg, because only that type assigned the history objects in Awake.
		yield return StartCoroutine(ShowShopTask());

		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			yield return StartCoroutine(ShowHistoryTask());
		}
	}
	/// <summary>
	/// フレーム更新処理
	/// </summary>
	public void Update()
	{
		// This runs every frame, so the methods it calls must be cheap or guard themselves. The
		// subscription texture flags isSubscribeTextureLoaded and isResizeSubscribeTexture exist
		// for that purpose. The ticket countdown runs only in SubscriptionReg, whose labels exist.
		SetSubscribeTexture();
        if(shopPopupType == ShopPopupType.SubscriptionReg)
        {
		    UnlimitedTicketCountDown();
        }
		IsLimitedItemCountDown();
	}

	/// <summary>
	/// ポップアップのヘッダ部分を更新する
	/// </summary>
	private void SetPopupHeaderPoint()
	{
		// Totals are formatted through Message templates. The point total uses ShopPt, and the
		// heart count is the number followed by HeartUnit.
		mTotalPoint.text = string.Format(Message.ShopPt, UserDao.TotalPoint);
		mHeartPoint.text = UserDao.Heart + Message.HeartUnit;
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			SetInvalidLabel();
		}
		// The expiry part is added only when an invalid-date string is present. In that case the
		// line shows the free amount, the expiry label, the date, and the count that expires. Free
		// hearts below follow the same rule.
		if(0 < UserDao.FreePointInvalidDate.Length)
		{
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint) + Message.ShopHeaderInvalidDate + UserDao.FreePointInvalidDate + " " + string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
		}
		else 
		{
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint);
		}
		if(0 < UserDao.FreeHeartInvalidDate.Length)
		{
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart) + Message.ShopHeaderInvalidDate + UserDao.FreeHeartInvalidDate + " " + UserDao.FreeHeartInvalidCount + Message.HeartUnit;
		}
		else
		{
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart);
		}
		// The subscription header has three outcomes. If new subscriptions are enabled, it shows
		// the status heading with no story text. Otherwise, with continued months above 0, it
		// shows the member story ticket count. Otherwise it shows the not-subscribed text.
		if (MasterDao.FunctionDao.isEnableNewSubscription())
		{
			mCoase.text = Message.ShopHeaderSubscribeStatus;
			mFreeStory.text = string.Empty;
		}
		else if (UserDao.SubscriptionContinuedMonths > 0) {
			mCoase.text = Message.ShopHeaderSubscribe;
			mFreeStory.text = string.Format(Message.ShopHeaderSubscribeStory, UserDao.MemberStoryTicket);
		}
		else 
		{
			mCoase.text = Message.ShopHeaderSubscribeNone;
			mFreeStory.text = string.Empty;
		}
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			// When UnlimitedTicketInfo is null the label is left unchanged. It keeps whatever it
			// last showed, which at first is the no-ticket message set in Awake.
			if(UserDao.UnlimitedTicketInfo != null)
			{
				mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
				SetUnlimitedTicket();
			}
		}

		//サブスクリプションの終了日(新規サブスクリプションの場合はステータスを表示)
		if (MasterDao.FunctionDao.isEnableNewSubscription() && shopPopupType == ShopPopupType.SubscriptionReg)
		{
            // With new subscriptions enabled, the end date label is cleared and the two status
            // badges replace it.
            mSubscriptionEndDateLabel.text = string.Empty;

            // The new-plan badge reads NewSubscriptionContinuedMonths, and the old-plan badge
            // below reads SubscriptionContinuedMonths. An active plan gets a filled pink
            // background with white text, and an inactive one gets a gray frame with gray text.
            if (UserDao.NewSubscriptionContinuedMonths > 0) {
				//継続中
				mNewSubscriptionStatus.GetComponent<UISprite>().spriteName = "header_num_bg";
				mNewSubscriptionStatus.GetComponent<UISprite>().color = PortalConfig.COLOR_PINK;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_WHITE;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().text = Message.ShopSubscriptionNewPlanMember;
			}
			else 
			{
				//未加入
				mNewSubscriptionStatus.GetComponent<UISprite>().spriteName = "header_num_bg_frame";
				mNewSubscriptionStatus.GetComponent<UISprite>().color = PortalConfig.COLOR_GRAY;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_GRAY;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_GRAY;
				mNewSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().text = Message.ShopSubscriptionNewPlanNoMember;
			}

			// The old-plan badge is styled the same way from SubscriptionContinuedMonths. A value
			// of 0 or below counts as not subscribed.
			if (UserDao.SubscriptionContinuedMonths > 0) {
				//継続中
				mOldSubscriptionStatus.GetComponent<UISprite>().spriteName = "header_num_bg";
				mOldSubscriptionStatus.GetComponent<UISprite>().color = PortalConfig.COLOR_PINK;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_WHITE;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().text = Message.ShopSubscriptionOldPlanMember;
			}
			else 
			{
				//未加入
				mOldSubscriptionStatus.GetComponent<UISprite>().spriteName = "header_num_bg_frame";
				mOldSubscriptionStatus.GetComponent<UISprite>().color = PortalConfig.COLOR_GRAY;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_GRAY;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_GRAY;
				mOldSubscriptionStatus.transform.Find("Label").GetComponent<UILabel>().text = Message.ShopSubscriptionOldPlanNoMember;
			}
		}
		else if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
            // Without new subscriptions both badges are hidden. The old end date is shown instead,
            // formatted as a two-digit year, month and day.
            mNewSubscriptionStatus.SetActive(false);
            mOldSubscriptionStatus.SetActive(false);
            
            if (!string.IsNullOrEmpty(ShopDao.MSubscriptionEndDate))
			{
				DateTime endDate;
				// If the date fails to parse, the label is left as it was rather than cleared.
				// Only a null or empty date clears it.
				if(DateTime.TryParse(ShopDao.MSubscriptionEndDate, out endDate))
				{
					mSubscriptionEndDateLabel.text = string.Format(Message.ShopSubscribeEndDate, endDate.ToString("yy/MM/dd"));
				}
			}
			else
			{
				mSubscriptionEndDateLabel.text = string.Empty;
			}
		}

		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			// HeaderFooterPanel is found by name on each call. This keeps its ticket display in
			// step with the popup header after a purchase or refresh.
			GameObject.Find("HeaderFooterPanel").GetComponent<global::HeaderFooterPanel>().SetUnlimitedTicket();
		}

		// The subscription list is refreshed last, after all header values are written. Nothing
		// happens if the list has never been created.
		UpdateSubscribeContainer();
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnCloseButton()
	{
		// isClose keeps a second tap from closing the popup again. The flag is set only after
		// ClosePopup has been called.
		if(isClose)
		{
			return;
		}
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			// This SessionData flag is set to 1 just before the popup closes and is reset to 0
			// each time Awake runs.
			SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
		if(shopPopupType == ShopPopupType.SubscriptionReg)
		{
			// The unlimited ticket tutorial on the header panel is requested only after the popup
			// has been closed.
			GameObject.Find("HeaderFooterPanel").GetComponent<global::HeaderFooterPanel>().ShowUnlitedTicketTutorial();
		}
	}

	/// <summary>
	/// 購入ポイントタブ選択時のコールバック
	/// </summary>
	public void OnSubscribeButton()
	{
		// Each tab callback only starts the ChangeTab coroutine with its TAB value. Switching and
		// any lazy creation happen there.
		StartCoroutine(ChangeTab(ShopPopup.TAB.SUBSCRIBE));
	}

	/// <summary>
	/// ポイントタブ選択時のコールバック
	/// </summary>
	public void OnPointButton()
	{
		StartCoroutine(ChangeTab(ShopPopup.TAB.POINT));
	}

	/// <summary>
	/// ハートタブ選択時のコールバック
	/// </summary>
	public void OnHeartButton()
	{
		StartCoroutine(ChangeTab(ShopPopup.TAB.HEART));
	}

	/// <summary>
	/// 無制限チケットタブ選択時のコールバック
	/// </summary>
	public void OnUnlimitedTicketButton()
	{
		// The tutorial panel is looked up before the tab switch starts. The ticket tutorial is
		// shown only when that panel is not already active and ShopDao holds at least one
		// unlimited ticket item.
		GameObject objTutorialPanel = transform.Find("ShopMenu/TutorialPanel").gameObject;
		StartCoroutine(ChangeTab(ShopPopup.TAB.UNLIMITED_TICKET));

		if(!objTutorialPanel.activeSelf)
		{
			if(ShopDao.MUnlimitedTicketItemList != null && ShopDao.MUnlimitedTicketItemList.Count != 0)
			{
				ShowUnlimitedTicketTutorial();
			}
		}
	}

	/// <summary>
	/// 購入ポイントコンテナの生成
	/// </summary>
	private void CreateSubscribeContainer()
	{
		// Building is done once. Repeated calls return early until isCreatedSubscribe is cleared,
		// and later content changes go through UpdateSubscribe instead.
		if(isCreatedSubscribe)
		{
			return;
		}
		// The new-subscription feature flag chooses which layout is built. The same check in
		// UpdateSubscribe keeps rebuilds consistent with the first build.
		if (MasterDao.FunctionDao.isEnableNewSubscription())
		{
			CreateNewSubscribeLayout();
		}
		else 
		{
			CreateOldSubscribeLayout();
		}
		
		isCreatedSubscribe = true;
	}
	/// <summary>
	/// サブスクリプションの情報を更新する
	/// </summary>
	void UpdateSubscribeContainer()
	{
		// Before the first CreateSubscribeContainer this does nothing, so a header refresh never
		// builds the subscription list early. Otherwise the container is hidden during the reload.
		if(isCreatedSubscribe == false)
		{
			return;
		}

		mSubscribeContainer.SetActive(false);
		StartCoroutine(UpdateSubscribe());
	}

	IEnumerator UpdateSubscribe()
	{
		// Shop info is fetched again before the layout is rebuilt, so the new rows reflect the
		// latest subscription state.
		yield return StartCoroutine(GetShopInfo());
		// The tab is checked after the fetch, so a tab switch made while waiting is respected.
		bool isSubscribeTab = mNowShopTab == ShopPopup.TAB.SUBSCRIBE;
		if (isSubscribeTab)
		{
			// When the subscription tab is visible, the drag position and clip offset are reset
			// before the rebuild, so the rows are not laid out against a scrolled panel.
			mShopScrollView.DisableSpring();
			mShopScroll.localPosition = new Vector3(mShopScroll.localPosition.x, 0f, mShopScroll.localPosition.z);	// ドラッグ位置初期化
			mShopScrollPanel.clipOffset = Vector2.zero;				// クリップ位置初期化
		}
		if (MasterDao.FunctionDao.isEnableNewSubscription())
		{
			CreateNewSubscribeLayout();
		}
		else 
		{
			CreateOldSubscribeLayout();
		}
		// On any other tab the rebuilt container stays hidden, because UpdateSubscribeContainer
		// deactivated it. It is shown again when its tab is selected.
		if (!isSubscribeTab)
		{
			yield break;
		}
		// The container is activated, the UITable repositions the rebuilt rows, and the scroll is
		// reset again. This undoes any movement caused by the reposition.
		mSubscribeContainer.SetActive(true);
		mSubscribeContainer.GetComponent<UITable>().Reposition();
		mShopScrollView.DisableSpring();
		mShopScroll.localPosition = new Vector3(mShopScroll.localPosition.x, 0f, mShopScroll.localPosition.z);	// ドラッグ位置初期化
		mShopScrollPanel.clipOffset = Vector2.zero;				// クリップ位置初期化

		// ResetPosition then aligns the scroll view with its content after the new layout.
		mShopScrollView.ResetPosition();
	}
}
