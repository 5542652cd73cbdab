/*
 * Shows a popup of memory content split into four tabbed lists (reward stories, event stories, an
 * album and messages) that share one scroll panel. Awake caches the child widgets by path and
 * hides every container. Start waits for MyRoomMemoryDao.Using, fills the character header, opens
 * the reward tab, and only then wires the tab and filter clicks. ChangeTab is the one path for
 * switching: it builds the target grid through a Create method, then plays the tab bar, tab colour
 * and fade tweens, guarded by isChanging. The all/owned filter clears the created flags and
 * re-enters ChangeTab for the current tab so its grid is rebuilt under the new filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyRoomMemoryPopup : MonoBehaviour
{
    /// <summary>
    /// Local positions given to each freshly cloned Grid. The reward story, event story and message
    /// grids share one offset, and the album grid has its own.
    /// </summary>
    private readonly Vector3 GRID_POSITION_REWARD_STORY = new Vector3(230, -50, 0);
    private readonly Vector3 GRID_POSITION_EVENT_STORY = new Vector3(230, -50, 0);
    private readonly Vector3 GRID_POSITION_ALBUM = new Vector3(75, -98, 0);
    private readonly Vector3 GRID_POSITION_MESSAGE = new Vector3(230, -50, 0);

    /// <summary>
    /// Tab bar local positions, one per tab. ChangeTab snaps the bar to one of these on first
    /// display and tweens between them afterwards.
    /// </summary>
    private readonly Vector3 TAB_TWEEN_POSITION_REWARD_STORY = new Vector3(-170, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_EVENT_STORY = new Vector3(-55, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_ALBUM = new Vector3(55, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_MESSAGE = new Vector3(170, -24, 0);

    /// <summary>
    /// Y position the scroll panel returns to whenever a tab or filter changes. Together with a
    /// zero clipOffset, this brings the list back to its start.
    /// </summary>
    private const float SCROLL_POSITION_Y = -148;   // スクロール初期位置(y)

    /// <summary>
    /// Compared against each album entry's AlbumType in CreateAlbumContainer. Only the STILL and
    /// MOVIE values attach a tap handler there.
    /// </summary>
    private const int ALBUM_TYPE_STILL = 1;         // お気に入りアルバムタイプ：静止画
    private const int ALBUM_TYPE_MOVIE = 2;         // お気に入りアルバムタイプ：ムービー
    private const int ALBUM_TYPE_VOICE = 3;         // お気に入りアルバムタイプ：ボイスボタン
    private const int ALBUM_TYPE_LIVE2D = 4;        // お気に入りアルバムタイプ：ライブ2D

    /// <summary>
    /// Event story entries whose master genre differs from this value are not built in the event
    /// tab and are subtracted from its owned/total counts.
    /// </summary>
    private const int EVENT_STORY_GENRE_ID = 9;     // イベントストーリータブに表示するジャンル

    /// <summary>
    /// Sent as play_message_type when a message story is played from this popup.
    /// </summary>
    private const int COMPEL_MESSAGE_ACTION_TYPE_MEMORY_PLAY = 2; // 強制メッセージ：トップ画面ストーリー経由で見た場合

    /// <summary>
    /// Release, new and unplayed states arrive as ints, so they are compared with these values
    /// rather than treated as booleans.
    /// </summary>
    private const int FLAG_ON = 1;                  // フラグON
    private const int FLAG_OFF = 0;                 // フラグOFF

    private GameObject charaIconObject;             // 担当アイドルアイコンオブジェクト
    private UILabel charaNameLabel;                 // 担当アイドル名ラベル
    private UILabel possessionNumberLabel;          // 所持数ラベル

    /// <summary>
    /// Adjusted counts cached by CreateEventStoryContainer. The genre exclusion is only computed
    /// while a grid is built, so the revisit path reuses these values instead of the raw DAO
    /// totals.
    /// </summary>
    private int eventStoryReleaseCount;             // イベントストーリーの所持数
    private int eventStoryAllCount;                 // イベントストーリーのコンプ数

    /* ストーリー再生済みフラグ */
    private int action_type;                        // ストーリー再生済みフラグで使用（API）

    /* コンテナ系 */
    private GameObject rewardStoryContainer;        // リワードストーリーコンテナオブジェクト
    private GameObject eventStoryContainer;         // イベントストーリーコンテナオブジェクト
    private GameObject albumContainer;              // アルバムコンテナオブジェクト
    private GameObject messageContainer;            // メッセージコンテナオブジェクト
    /// <summary>
    /// Only looked up when the DAO reports unplayed messages, so it stays null otherwise.
    /// </summary>
    private GameObject unplayedMessageNewIcon;      // 新着メッセージオブジェクト

    /* タブ系 */
    private UILabel rewardStoryTabLabel;            // リワードストーリータブ文字
    private UILabel eventStoryTabLabel;             // イベントストーリータブ文字
    private UILabel albumTabLabel;                  // アルバムタブ文字
    private UILabel messageTabLabel;                // メッセージタブ文字

    private TweenColor rewardStoryTabTweenColor;    // リワードストーリータブ色変更
    private TweenColor eventStoryTabTweenColor;     // イベントストーリータブ色変更
    private TweenColor albumTabTweenColor;          // アルバムタブ色変更
    private TweenColor messageTweenColor;           // メッセージタブ色変更
    
    private UIEventTrigger rewardStoryTabEvent;     // リワードストーリータブイベント
    private UIEventTrigger eventStoryTabEvent;      // イベントストーリータブイベント
    private UIEventTrigger albumTabEvent;           // アルバムタブイベント
    private UIEventTrigger messageTabEvent;         // メッセージタブイベント

    /* フィルターボタン系 */
    private Transform allButtonTransform;           // すべてボタン(transform)
    private Transform ownButtonTransform;           // 所持のみボタン(transform)    

    private UIEventTrigger allButtonEvent;          // すべてボタンイベント
    private UIEventTrigger ownButtonEvent;          // 所持のみボタンイベント

    /* フラグ系 */
    private FILTER nowFilterButton;                 // 現在のフィルターボタン
    /// <summary>
    /// Set by OnFilterTabContents and cleared only at the end of ChangeTab. Filter presses are
    /// therefore ignored until the rebuilt tab has finished fading in.
    /// </summary>
    private bool isFilterChanging;                  // フィルターボタン切り替えフラグ
    /// <summary>
    /// Lets a revisit skip rebuilding the grid. OnFilterTabContents clears the story and album
    /// flags so that the next ChangeTab rebuilds under the new filter.
    /// </summary>
    private bool isCreatedRewardStory;              // 報酬ストーリー作成フラグ
    private bool isCreatedEventStory;               // イベントストーリー作成フラグ
    private bool isCreatedAlbum;                    // アルバム作成フラグ
    private bool isCreatedMessage;                  // メッセージ作成フラグ

    /* タブ用フィールド */
    private Transform tabBar;                       // タブバー(transform)
    private TweenPosition tabBarTween;              // タブバー用TweenPosition
    /// <summary>
    /// Starts as TAB.REWARD, the enum's zero value. It is updated only after a ChangeTab run
    /// completes, so during the animation it still names the outgoing tab.
    /// </summary>
    private TAB nowSelectTab;                       // 現在選択されているタブ
    /// <summary>
    /// Blocks overlapping ChangeTab coroutines. Taps that arrive mid-animation are dropped, not
    /// queued.
    /// </summary>
    private bool isChanging;                        // タブ変更中フラグ
    /// <summary>
    /// True on first open and again after each filter change. In that state ChangeTab snaps the tab
    /// bar, skips the fade-out and accepts the tab that is already selected.
    /// </summary>
    private bool isShowPopupFirst = true;           // ポップアップが表示された直後のフラグ

    /* スクロールパネル */
    private Transform scrollTransform;              // スクロール(transform)
    private UIPanel scrollPanel;                    // スクロール(UIPanel)
    private UIScrollView scrollView;                // スクロール(UIScrollView)

    /* ------------------------------ MonoBehaviourメソッド ------------------------------- */
    private void Awake()
    {
        // Every child path below is resolved once here. If a child is renamed in the prefab, the
        // matching Find returns null and the following member access or GetComponent call throws.
        this.scrollTransform           = this.transform.Find("ScrollPanel");
        this.scrollTransform.gameObject.SetActive(true);
        this.scrollPanel               = this.scrollTransform.GetComponent<UIPanel>();
        this.scrollView                = this.scrollTransform.GetComponent<UIScrollView>();

        this.transform.Find("Header/Label").GetComponent<UILabel>().text     = Message.RoomMemoryPopupHeaderLabel;
        
        this.charaIconObject           = this.transform.Find("CharaInfo/CharaIcon").gameObject;
        this.charaNameLabel            = this.transform.Find("CharaInfo/CharaName").GetComponent<UILabel>();
        this.possessionNumberLabel     = this.transform.Find("PossessionNumber").GetComponent<UILabel>();

        this.rewardStoryContainer      = this.transform.Find("ScrollPanel/RewardStoryContainer").gameObject;
        this.eventStoryContainer       = this.transform.Find("ScrollPanel/EventStoryContainer").gameObject;
        this.albumContainer  　　　 　 = this.transform.Find("ScrollPanel/AlbumContainer").gameObject;
        this.messageContainer          = this.transform.Find("ScrollPanel/MessageContainer").gameObject;

        // All four containers start hidden, and ChangeTab activates only the one being shown.
        this.rewardStoryContainer.SetActive(false);
        this.eventStoryContainer.SetActive(false);
        this.albumContainer.SetActive(false);
        this.messageContainer.SetActive(false);

        this.tabBar                    = this.transform.Find("TabPanel/TabBar");
        this.tabBarTween               = this.tabBar.GetComponent<TweenPosition>();

        this.rewardStoryTabTweenColor  = this.transform.Find("TabPanel/RewardStoryTab").GetComponent<TweenColor>();
        this.rewardStoryTabLabel       = this.transform.Find("TabPanel/RewardStoryTab").GetComponent<UILabel>();
        this.rewardStoryTabLabel.text  = Message.RoomMemoryPopupRewardStoryTab;
        this.rewardStoryTabEvent       = this.transform.Find("TabPanel/RewardStoryTab").GetComponent<UIEventTrigger>(); 

        this.eventStoryTabTweenColor   = this.transform.Find("TabPanel/EventStoryTab").GetComponent<TweenColor>();
        this.eventStoryTabLabel        = this.transform.Find("TabPanel/EventStoryTab").GetComponent<UILabel>();
        this.eventStoryTabLabel.text   = Message.RoomMemoryPopupEventStoryTab;
        this.eventStoryTabEvent        = this.transform.Find("TabPanel/EventStoryTab").GetComponent<UIEventTrigger>();

        this.albumTabTweenColor        = this.transform.Find("TabPanel/AlbumTab").GetComponent<TweenColor>();
        this.albumTabLabel             = this.transform.Find("TabPanel/AlbumTab").GetComponent<UILabel>();
        this.albumTabLabel.text        = Message.RoomMemoryPopupAlbumTab;
        this.albumTabEvent             = this.transform.Find("TabPanel/AlbumTab").GetComponent<UIEventTrigger>(); 

        this.messageTweenColor         = this.transform.Find("TabPanel/MessageTab").GetComponent<TweenColor>();
        this.messageTabLabel           = this.transform.Find("TabPanel/MessageTab").GetComponent<UILabel>();
        this.messageTabLabel.text      = Message.RoomMemoryPopupMeaageTab;
        this.messageTabEvent           = this.transform.Find("TabPanel/MessageTab").GetComponent<UIEventTrigger>();

        this.allButtonTransform        = this.transform.Find("FilterButtonPanel/AllButton");
        this.ownButtonTransform        = this.transform.Find("FilterButtonPanel/OwnButton");
        this.allButtonEvent            = this.allButtonTransform.GetComponent<UIEventTrigger>();
        this.ownButtonEvent            = this.ownButtonTransform.GetComponent<UIEventTrigger>();

        this.allButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupAll;
        this.ownButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupOwn;

        // The DAO is reset here, before Start's coroutine waits on MyRoomMemoryDao.Using to fill
        // it.
        MyRoomMemoryDao.Reset();
    }

    private void Start()
    {
        // Start runs after Awake, so every cached reference used by StartTask is already set.
        this.StartCoroutine(StartTask());
    }
    
    private void Update()
    {
    }

    /* ------------------------------ プライベートメソッド -------------------------------- */
    /* 初期化系 */
    private IEnumerator StartTask()
    {
        // Everything below reads DAO data, so it must wait for Using to finish.
        yield return this.StartCoroutine(MyRoomMemoryDao.Using());
        this.SetCharaInfo();
        // Not awaited: the first tab starts fading in while the click handlers are still being
        // added. isShowPopupFirst is still true at this point, so ChangeTab takes the path without
        // a fade-out.
        this.StartCoroutine(this.ChangeTab(TAB.REWARD));
        this.SetTabEvent();
        this.SetFilterButtonEvent();
        SetUnplayedMessageNewIcon();
    }
    private void SetCharaInfo()
    {
        // The icon texture arrives later through the callback, while the name is set at once from
        // the DAO.
        string charaImgUrl = MasterDao.MCharaDao.GetDto(MyRoomDao.CharaId).ImgUrl;     // 担当アイドルの画像URL
        this.StartCoroutine(CommonWebRequest.Texture(charaImgUrl ,(Texture2D texture) => {
            this.charaIconObject.GetComponent<UITexture>().mainTexture = texture;
        }));
        this.charaNameLabel.text = MyRoomMemoryDao.CharaName;    // 担当アイドルの名前を設定
    }
    private void SetTabEvent()
    {
        // NGUI's EventDelegate binds by method name, so each string must match a method of this
        // component. Renaming a handler requires changing its string here too.
        var rewardStoryEventDelegate = new EventDelegate(this, "OnRewardStoryTab");
        this.rewardStoryTabEvent.onClick.Add(rewardStoryEventDelegate);
        var eventStoryEventDelegate = new EventDelegate(this, "OnEventStoryTab");
        this.eventStoryTabEvent.onClick.Add(eventStoryEventDelegate);
        var albumEventDelegate = new EventDelegate(this, "OnAlbumTab");
        this.albumTabEvent.onClick.Add(albumEventDelegate);
        var messageEventDelegate = new EventDelegate(this, "OnMessageTab");
        this.messageTabEvent.onClick.Add(messageEventDelegate);
    }
    private void SetFilterButtonEvent()
    {
        var allButtonEventDelegate = new EventDelegate(this, "OnAllButton");
        this.allButtonEvent.onClick.Add(allButtonEventDelegate);
        var ownButtonEventDelegate = new EventDelegate(this, "OnOwnButton");
        this.ownButtonEvent.onClick.Add(ownButtonEventDelegate);

    }
    /* 新着メッセージアイコン設定 */
    public void SetUnplayedMessageNewIcon()
    {
        // The icon is only switched on here; no code here switches it off again.
        if(MyRoomMemoryDao.UnplayedMessageFlag == FLAG_ON)
        {
            GameObject tab = this.transform.Find("TabPanel/MessageTab").gameObject;
            this.unplayedMessageNewIcon = tab.transform.Find("NewIcon").gameObject;
            this.unplayedMessageNewIcon.SetActive(true);
        }
    }
    /* ------ タブ ------- */
    /* リワードストーリータブ押下時ボタンメソッド */
    public void OnRewardStoryTab()
    {
        // Each tab handler only starts ChangeTab. Duplicate and mid-animation presses are filtered
        // inside it.
        this.StartCoroutine(this.ChangeTab(TAB.REWARD));
    }
    /* イベントストーリータブ押下時ボタンメソッド */
    public void OnEventStoryTab()
    {
        this.StartCoroutine(this.ChangeTab(TAB.SECRET));
    }
    /* アルバムタブ押下時ボタンメソッド */
    public void OnAlbumTab()
    {
        this.StartCoroutine(this.ChangeTab(TAB.ALBUM));
    }
    /* メッセージタブ押下時ボタンメソッド */
    public void OnMessageTab()
    {
        this.StartCoroutine(this.ChangeTab(TAB.MESSAGE));
    }
    /* タブ変更処理 */
    private IEnumerator ChangeTab(TAB nextTab)
    {
        // タブ変更中ならここで抜ける
        if(this.isChanging) yield break;
 
        // 表示直後しか来ないはずだが、自分をもう一度呼んだときはここで抜ける
        if(!this.isShowPopupFirst && this.nowSelectTab == nextTab) yield break;

        // Set before any work, so a second tap during the tweens below is rejected by the first
        // guard.
        this.isChanging = true;
        GameObject nextContainer = null;
        Vector3 tabTweenPos = Vector3.zero;

        /* 遷移先のタブと必要な情報を設定する */
        if (nextTab == TAB.REWARD)
        {
            nextContainer = this.rewardStoryContainer;
            tabTweenPos= TAB_TWEEN_POSITION_REWARD_STORY;
            // Each Create call runs synchronously before any animation, so the grid exists before
            // its container is activated and faded in.
            CreateRewardStoryContainer();
            this.rewardStoryTabTweenColor.PlayForward();
        }
        else if (nextTab == TAB.SECRET)
        {
            nextContainer = this.eventStoryContainer;
            tabTweenPos = TAB_TWEEN_POSITION_EVENT_STORY;
            CreateEventStoryContainer();
            this.eventStoryTabTweenColor.PlayForward();
        }
        else if (nextTab == TAB.ALBUM)
        {
            nextContainer = this.albumContainer;
            tabTweenPos = TAB_TWEEN_POSITION_ALBUM;
            CreateAlbumContainer();
            this.albumTabTweenColor.PlayForward();
        }
        else if(nextTab == TAB.MESSAGE)
        {
            nextContainer = this.messageContainer;
            tabTweenPos = TAB_TWEEN_POSITION_MESSAGE;
            CreateMessageContainer();
            this.messageTweenColor.PlayForward();
        }

        /* タブ変更のアニメーションを再生する */
        // 最初に表示されるときのアニメーション
        if(this.isShowPopupFirst)
        {
            // First display: the bar jumps straight to its slot and only the new container fades
            // in, since there is no previous container to fade out.
            this.tabBar.localPosition = tabTweenPos;
            nextContainer.GetComponent<UIWidget>().alpha = 0.0f;
            nextContainer.SetActive(true);

            /* コンテンツのフェードイン */
            TweenAlpha nextContainerTween = nextContainer.GetComponent<TweenAlpha>();
            nextContainerTween.from = 0.0f;
            nextContainerTween.to = 1.0f;
            // The fade-in reuses the tab bar tween's duration. On this path the bar tween itself
            // is not played, so only the duration value is borrowed.
            nextContainerTween.duration = this.tabBarTween.duration;
            nextContainerTween.ResetToBeginning();
            nextContainerTween.PlayForward();
        
            // 終了するまで待つ
            yield return new WaitForSeconds(nextContainerTween.duration);
        }
        // タブ変更のアニメーション
        else
        {
            // Starting from the bar's current position keeps the motion continuous even if it sits
            // at a snapped slot from the first-display path.
            this.tabBarTween.from = this.tabBar.localPosition;
            this.tabBarTween.to = tabTweenPos;
            this.tabBarTween.ResetToBeginning();
            this.tabBarTween.PlayForward();

            // Picks the outgoing container and reverses its tab colour tween, mirroring the
            // PlayForward done for the incoming tab above.
            GameObject nowContainer = null;
            if(this.nowSelectTab == TAB.REWARD)
            {
                nowContainer = this.rewardStoryContainer;
                this.rewardStoryTabTweenColor.PlayReverse();
            }
            else if(this.nowSelectTab == TAB.SECRET)
            {
                nowContainer = this.eventStoryContainer;
                this.eventStoryTabTweenColor.PlayReverse();
            }
            else if (this.nowSelectTab == TAB.ALBUM)
            {
                nowContainer = this.albumContainer;
                this.albumTabTweenColor.PlayReverse();
            }
            else if (this.nowSelectTab == TAB.MESSAGE)
            {
                nowContainer = this.messageContainer;
                this.messageTweenColor.PlayReverse();
            }

            /* コンテンツのフェードアウト */
            TweenAlpha nowContainerTween = nowContainer.GetComponent<TweenAlpha>();
            nowContainerTween.from = 1.0f;
            nowContainerTween.to = 0.0f;
            // The fade-out takes half the bar duration. For example, with a 0.4 s bar tween the
            // old list is gone after 0.2 s while the bar is still moving. The new list then fades
            // in over 0.4 s, so one switch takes 0.6 s in total.
            nowContainerTween.duration = this.tabBarTween.duration / 2.0f;
            nowContainerTween.ResetToBeginning();
            nowContainerTween.PlayForward();

            // フェードアウト・タブバー移動アニメーションが終了するまで待つ
            yield return new WaitForSeconds(nowContainerTween.duration);

            // 現在表示中のコンテナを非表示し、スクロールポジションを左上にしてから、次のコンテナを表示する
            nowContainer.SetActive(false);
            // Spring is disabled first so that a running spring does not pull the panel away from
            // the reset position. Position and clipOffset are reset together so the new list is
            // shown from its top.
            this.scrollView.DisableSpring();
            this.scrollTransform.localPosition = new Vector3(this.scrollTransform.localPosition.x, SCROLL_POSITION_Y, this.scrollTransform.localPosition.z);
            this.scrollPanel.clipOffset = Vector2.zero;

            // 次のコンテナをフェードイン
            nextContainer.GetComponent<UIWidget>().alpha = 0.0f;
            nextContainer.SetActive(true);
        
            /* コンテンツのフェードイン */
            TweenAlpha nextContainerTween = nextContainer.GetComponent<TweenAlpha>();
            nextContainerTween.from = 0.0f;
            nextContainerTween.to = 1.0f;
            nextContainerTween.duration = this.tabBarTween.duration;
            nextContainerTween.ResetToBeginning();
            nextContainerTween.PlayForward();
        
            // 終了するまで待つ
            yield return new WaitForSeconds(nextContainerTween.duration);
        }

        // State is committed only after the final wait. Taps during the whole sequence are
        // rejected by isChanging.
        this.nowSelectTab = nextTab;
        this.isChanging = false;
        // Clearing isFilterChanging here ends the lock taken in OnFilterTabContents, since a
        // filter change always runs through this method.
        this.isFilterChanging = false;
        this.isShowPopupFirst = false;
    }

/* ------------- コンテナ初期化メソッド ------------- */
    private void CreateRewardStoryContainer()
    {
        // The owned/total label is shown for the story and album tabs and hidden by
        // CreateMessageContainer.
        this.possessionNumberLabel.gameObject.SetActive(true);
        
        // 再表示時
        if (this.isCreatedRewardStory)
        {
            // Revisit path: the grid already matches the current filter. Only the label is
            // refreshed, because another tab overwrote it.
            this.possessionNumberLabel.text = MyRoomMemoryDao.RewardStoryReleaseCount + "/" + MyRoomMemoryDao.RewardStoryAllCount;
            return;
        }

        // 古いグリッドがあるなら削除する
        if (this.rewardStoryContainer.transform.Find("Grid") != null)
        {
            // A grid from an earlier build under another filter is removed here. The new clone
            // below receives the same name.
            UnityEngine.Object.Destroy(this.rewardStoryContainer.transform.Find("Grid").gameObject);
        }

        // 新しいグリッドを作成
        Transform gridBaseTransform = this.rewardStoryContainer.transform.Find("GridBase");
        gridBaseTransform.gameObject.SetActive(true); // コピー元はSetActiveはできるが、必ず非表示のなので、コピー先で表示されなかった。
        // The GridBase template stays in the container inactive. Each build clones it into the
        // same parent and works only on the clone.
        var gridTransform = UnityEngine.Object.Instantiate(gridBaseTransform, this.rewardStoryContainer.transform);
        gridBaseTransform.gameObject.SetActive(false);
        gridTransform.localScale = new Vector3(1, 1, 1);
        gridTransform.localPosition = this.GRID_POSITION_REWARD_STORY;
        // The fixed name "Grid" is what the Find above looks for on the next rebuild.
        gridTransform.name = "Grid"; // Clone を外す

        // プレハブ取得
        GameObject itemBaseObject = gridTransform.Find("ItemBase").gameObject;

        /* 既読ボタン文章設定 */
        itemBaseObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;

        // アイテム追加
        IList<MemoryStoryDto> storyList = MyRoomMemoryDao.RewardStoryList;
        // Records whether at least one entry passed the filter; it decides the owned-only empty
        // message.
        bool isExistGridItem = false;
        foreach (var storyDto in storyList)
        {
            // 開放されているもの、開放されてないもので切り替える
            if (this.nowFilterButton == FILTER.OWN && storyDto.ReleaseFlag == FLAG_OFF)
            {
                // 開放されていない場合はスキップする
                continue;
            }

            // Master data supplies the thumbnail, story name and title logo. A missing story or
            // title record returns from the method at this point.
            var gStoryDto = MasterDao.MGstoryDao.GetDto(storyDto.GstoryId);
            if (gStoryDto == null)
            {
                return;
            }

            var titleDto = MasterDao.MTitleDao.GetDto(gStoryDto.TitleId);
            if (titleDto == null)
            {
                return;
            }

            string thumbnailImageUrl = gStoryDto.ImgUrl;
            string titleImageUrl = titleDto.ImgUrl;
            string storyName = gStoryDto.Name;
            
            // Each entry is a clone of the ItemBase template inside the new grid. The template
            // itself is hidden after the loop.
            var createObject = UnityEngine.Object.Instantiate(itemBaseObject, gridTransform);
            // Zero padding keeps text order equal to numeric order. For example, 42 becomes
            // "00042", which sorts before "00100"; values above 99999 print more digits.
            createObject.name = storyDto.SortNumber.ToString("00000");
            // Two LazyLoadTexture components are added per item: this one for the thumbnail and a
            // second one below for the title logo. Each callback touches only its own widgets,
            // captured through createObject.
            var lazyLoad = createObject.AddComponent<LazyLoadTexture>();
            
            /* ストーリーのサムネイル */
            lazyLoad.SetUrl(thumbnailImageUrl,(Texture2D texture) => {
                // The loading indicator is hidden, and the icon's alpha tween enabled, only once
                // the texture has arrived.
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture; 
                createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
            });

            /* Newフラグ */
            bool isNew = storyDto.NewFlag == FLAG_ON;
            createObject.transform.Find("NewBand").gameObject.SetActive(isNew);

            createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImageUrl,(Texture2D texture) => {
                createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture; 
            });
                
            // タイトル・サブタイトルの設定
            createObject.transform.Find("Story").GetComponent<UILabel>().text = storyName;
            createObject.transform.Find("Details").GetComponent<UILabel>().text = storyDto.Details;

            // Released stories get a read button bound to StartStory with their GstoryId. Locked
            // stories hide that button and show NoLabel, whose inner label repeats the details
            // text.
            if(storyDto.ReleaseFlag == FLAG_ON)
            {
                var eventDelegateGStoryId = new EventDelegate(this, "StartStory");
                eventDelegateGStoryId.parameters[0].value = storyDto.GstoryId;

                createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateGStoryId);
                createObject.transform.Find("ReadButton").gameObject.SetActive(true);

                createObject.transform.Find("NoLabel").gameObject.SetActive(false);

                // 「クリア済」を消して、詳細を表示する。
                createObject.transform.Find("Details").gameObject.SetActive(true);
            }
            else
            {
                createObject.transform.Find("NoLabel").GetComponent<UILabel>().text = Message.RoomMemoryPopupNoStoryLabel;
                createObject.transform.Find("NoLabel/Label").GetComponent<UILabel>().text = storyDto.Details;

                createObject.transform.Find("ReadButton").gameObject.SetActive(false);
                createObject.transform.Find("NoLabel").gameObject.SetActive(true);

                // 「クリア済」は消しておく。
                createObject.transform.Find("Details").gameObject.SetActive(false);
            }

            // Clear 有無に関係なくストーリーをタップすると、ストーリーステータスを表示する
            var eventDelegateItemDto = new EventDelegate(this, "OnStoryThumbnail");
            // The whole DTO is passed so that OnStoryThumbnail can read its item id and release
            // flag.
            eventDelegateItemDto.parameters[0].value = storyDto;
            createObject.transform.Find("Icon").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateItemDto);

            // 一度生成したことがあるか
            if (!isExistGridItem)
            {
                isExistGridItem = true;
            }

            createObject.SetActive(true);
        }
        
        // 空文字
        var emptyLabel = this.rewardStoryContainer.transform.Find("EmptyLabel").gameObject;
        // Hidden first so that a rebuild under another filter clears a message left from the
        // previous build.
        emptyLabel.SetActive(false);

        // 所持状態が「すべて」で、1件も存在しない場合
        if (storyList.Count <= 0 && this.nowFilterButton == FILTER.ALL)
        {
            // Under ALL, the label appears only when the DAO list itself is empty.
            emptyLabel.SetActive(true);
            emptyLabel.GetComponent<UILabel>().text = Message.MyRoomCharaStoryAddLater;
        }

        // 所持状態が「所持のみ」で、1件も存在しない場合
        if (this.nowFilterButton == FILTER.OWN && !isExistGridItem)
        {
            // Under OWN, the label appears when no entry was released. For example, five stories
            // that all have ReleaseFlag 0 produce no items and show this message.
            emptyLabel.gameObject.SetActive(true);
            emptyLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }

        // 作成元を非表示にする
        itemBaseObject.SetActive(false);

        // Gridの再編成
        gridTransform.GetComponent<UIGrid>().Reposition();

        // The counts come straight from the DAO and do not depend on the filter.
        this.possessionNumberLabel.text = MyRoomMemoryDao.RewardStoryReleaseCount + "/" + MyRoomMemoryDao.RewardStoryAllCount;

        // Set only after a complete build, so the next visit takes the revisit path.
        this.isCreatedRewardStory = true;
    }

    /// <summary>
    /// Builds the event story grid in the same way as the reward tab. It differs in three ways: it
    /// drops entries outside EVENT_STORY_GENRE_ID, it shows the gacha series title, and it derives
    /// adjusted counts.
    /// </summary>
    private void CreateEventStoryContainer()
    {
        this.possessionNumberLabel.gameObject.SetActive(true);
        
        // 再表示時
        if (this.isCreatedEventStory)
        {
            this.possessionNumberLabel.text = eventStoryReleaseCount.ToString() + "/" + eventStoryAllCount.ToString();
            return;
        }

        // 古いグリッドがあるなら削除する
        if (this.eventStoryContainer.transform.Find("Grid") != null)
        {
            UnityEngine.Object.Destroy(this.eventStoryContainer.transform.Find("Grid").gameObject);
        }

        // 新しいグリッドを作成
        Transform gridBaseTransform = this.eventStoryContainer.transform.Find("GridBase");
        gridBaseTransform.gameObject.SetActive(true); // コピー元はSetActiveはできるが、必ず非表示のなので、コピー先で表示されなかった。
        var gridTransform = UnityEngine.Object.Instantiate(gridBaseTransform, this.eventStoryContainer.transform);
        gridBaseTransform.gameObject.SetActive(false);
        gridTransform.localScale = new Vector3(1, 1, 1);
        gridTransform.localPosition = this.GRID_POSITION_EVENT_STORY;
        gridTransform.name = "Grid"; // Clone を外す

        // プレハブ取得
        GameObject itemBaseObject = gridTransform.Find("ItemBase").gameObject;

        /* 既読ボタン文章設定 */
        itemBaseObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;

        // アイテム追加
        bool isExistGridItem = false;
        // Counts of entries outside the target genre, subtracted from the DAO totals after the
        // loop.
        int excludedReleaseCount = 0;
        int excludedAllCount = 0;
        // 対象ジャンル以外のストーリーは生成せず、所持数・コンプ数から除外する
        foreach(var storyDto in MyRoomMemoryDao.EventStoryList)
        {
            var gstoryDto = MasterDao.MGstoryDao.GetDto(storyDto.GstoryId);
            // The exclusion runs before the filter check, so the counts are corrected under either
            // filter. An entry with no master record is not excluded here and reaches the null
            // check below.
            if(gstoryDto != null && gstoryDto.GenreId != EVENT_STORY_GENRE_ID)
            {
                excludedAllCount += 1;
                if(storyDto.ReleaseFlag == FLAG_ON)
                {
                    excludedReleaseCount += 1;
                }
                continue;
            }
            
            // 開放されているもの、開放されてないもので切り替える
            if (this.nowFilterButton == FILTER.OWN && storyDto.ReleaseFlag == FLAG_OFF)
            {
                continue;
            }

            if (gstoryDto == null)
            {
                return;
            }

            var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
            if (titleDto == null)
            {
                return;
            }
            string thumbnailImageUrl = gstoryDto.ImgUrl;
            string titleImageUrl = titleDto.ImgUrl;
            string storyName = gstoryDto.Name;

            var createObject = UnityEngine.Object.Instantiate(itemBaseObject, gridTransform);
            createObject.name = storyDto.SortNumber.ToString("00000");
            var lazyLoad = createObject.AddComponent<LazyLoadTexture>();
        
            /* ストーリーのサムネイル */
            lazyLoad.SetUrl(thumbnailImageUrl,(Texture2D texture) => {
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture; 
                createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
            });

            /* Newフラグ */
            bool isNew = storyDto.NewFlag == FLAG_ON;
            createObject.transform.Find("NewBand").gameObject.SetActive(isNew);

            createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImageUrl,(Texture2D texture) => {
                createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture; 
            });
                
            // タイトル・サブタイトルの設定
            createObject.transform.Find("Story").GetComponent<UILabel>().text = storyName;
            // The second label shows the gacha series title here, whereas the reward tab shows the
            // story details.
            createObject.transform.Find("Details").GetComponent<UILabel>().text = storyDto.GachaSeriesTitle;
            
            if(storyDto.ReleaseFlag == FLAG_ON)
            {
                var eventDelegateGStoryId = new EventDelegate(this, "StartStory");
                eventDelegateGStoryId.parameters[0].value = storyDto.GstoryId;

                createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateGStoryId);
                createObject.transform.Find("ReadButton").gameObject.SetActive(true);

                createObject.transform.Find("NoLabel").gameObject.SetActive(false);
            }
            else
            {
                // Locked entries show NoLabel with the text it already carries, since nothing is
                // assigned to it here.
                createObject.transform.Find("ReadButton").gameObject.SetActive(false);
                createObject.transform.Find("NoLabel").gameObject.SetActive(true);
            }

            // Clear 有無に関係なくストーリーをタップすると、ストーリーステータスを表示する
            var eventDelegateItemDto = new EventDelegate(this, "OnStoryThumbnail");
            eventDelegateItemDto.parameters[0].value = storyDto;
            createObject.transform.Find("Icon").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateItemDto);

            // 一度生成したことがあるか
            if (!isExistGridItem)
            {
                isExistGridItem = true;
            }

            createObject.SetActive(true);
        }
        
        var emptyLabel = this.eventStoryContainer.transform.Find("EmptyLabel").gameObject;
        // Unlike the reward tab, there is no empty message for the ALL filter here.
        emptyLabel.SetActive(false);

        // 所持状態が「所持のみ」で、1件も存在しない場合
        if (this.nowFilterButton == FILTER.OWN && !isExistGridItem)
        {
            emptyLabel.gameObject.SetActive(true);
            emptyLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }

        // 作成元を非表示にする
        itemBaseObject.SetActive(false);

        // Gridの再編成
        gridTransform.GetComponent<UIGrid>().Reposition();

        // Example: the DAO reports 10 released of 20, and three entries of another genre were
        // skipped, two of them released. The label then reads 8/18.
        eventStoryReleaseCount = MyRoomMemoryDao.EventStoryReleaseCount - excludedReleaseCount;
        eventStoryAllCount = MyRoomMemoryDao.EventStoryAllCount - excludedAllCount;
        this.possessionNumberLabel.text = eventStoryReleaseCount.ToString() + "/" +  eventStoryAllCount.ToString();

        this.isCreatedEventStory = true;
    }

    /// <summary>
    /// Builds the album grid from MyRoomMemoryDao.AlbumList, with tap handlers chosen by AlbumType.
    /// It pads the last row with filler cells.
    /// </summary>
    private void CreateAlbumContainer()
    {
        this.possessionNumberLabel.gameObject.SetActive(true);
        
        // 再表示時
        if (this.isCreatedAlbum)
        {
            this.possessionNumberLabel.text = MyRoomMemoryDao.AlbumReleaseCount + "/" + MyRoomMemoryDao.AlbumAllCount;
            return;
        }

        // 古いグリッドがあるなら削除する
        if (this.albumContainer.transform.Find("Grid") != null)
        {
            UnityEngine.Object.Destroy(this.albumContainer.transform.Find("Grid").gameObject);
        }

        // 新しいグリッドを作成
        Transform gridBaseTransform = this.albumContainer.transform.Find("GridBase");
        gridBaseTransform.gameObject.SetActive(true); // コピー元はSetActiveはできるが、必ず非表示のなので、コピー先で表示されなかった。
        var gridTransform = UnityEngine.Object.Instantiate(gridBaseTransform, this.albumContainer.transform);
        gridBaseTransform.gameObject.SetActive(false);
        gridTransform.localScale = new Vector3(1, 1, 1);
        gridTransform.localPosition = this.GRID_POSITION_ALBUM;
        gridTransform.name = "Grid"; // Clone を外す

        // プレハブ取得
        GameObject itemBaseObject = gridTransform.Find("ItemBase").gameObject;

        // アイテム追加
        int gridItemCount = 0;
        // gridItemCount counts the real items and later decides how many filler cells to add.
        foreach (var albumDto in MyRoomMemoryDao.AlbumList)
        {
            // 開放されているもの、開放されてないもので切り替える
            if (this.nowFilterButton == FILTER.OWN && albumDto.ReleaseFlag == FLAG_OFF)
            {
                // 開放されていない場合はスキップする
                continue;
            }

            // Under ALL, locked albums are still built, with NoImage in place of the icon and no
            // tap handler.
            GameObject createObject = UnityEngine.Object.Instantiate(itemBaseObject, gridTransform);
            createObject.name = albumDto.SortNumber.ToString("00000");

            /* お気に入りアルバム未開放 */
            if (albumDto.ReleaseFlag == FLAG_OFF)
            {
                createObject.transform.Find("Icon").gameObject.SetActive(false);
                createObject.transform.Find("NoImage").gameObject.SetActive(true);
            }
            /* お気に入りアルバム開放済 */
            else
            {
                // The thumbnail is fetched directly through CommonWebRequest rather than
                // LazyLoadTexture. The icon is switched on before the texture arrives.
                this.StartCoroutine(CommonWebRequest.Texture(albumDto.ThumbnailFileName,(Texture2D texture) =>
                {
                    createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture; 
                }));

                createObject.transform.Find("Icon").gameObject.SetActive(true);
                createObject.transform.Find("NoImage").gameObject.SetActive(false);

                // タイプ別ボタンイベント
                // 静止画ボタン(タイプ1)
                if (albumDto.AlbumType == ALBUM_TYPE_STILL)    
                {
                    // The handler receives the download file name and is attached to the item root
                    // rather than to a child button.
                    var eventDelegateDownloadFileName = new EventDelegate(this, "OnTapThumbnail");
                    eventDelegateDownloadFileName.parameters[0].value = albumDto.DownloadFileName;

                    createObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateDownloadFileName);
                }
                // ムービーボタン(タイプ2)
                if (albumDto.AlbumType == ALBUM_TYPE_MOVIE)  
                {
                    // Movie entries are routed to OnTapThumbnailMovie, which plays the file
                    // instead of opening the still-image popup.
                    var onTapThumbnailEvent = new EventDelegate(this, "OnTapThumbnailMovie");
                    onTapThumbnailEvent.parameters[0].value = albumDto.DownloadFileName;

                    createObject.GetComponent<UIEventTrigger>().onClick.Add(onTapThumbnailEvent);
                }
            }

            /* Newフラグ */
            bool isNew = albumDto.NewFlag == FLAG_ON;
            createObject.transform.Find("NewBand").gameObject.SetActive(isNew);
                
            // タイトルの表示
            createObject.transform.Find("Label").GetComponent<UILabel>().text = albumDto.Name;
                
            createObject.SetActive(true);
            // Incremented for every built item, whether locked or released.
            ++gridItemCount;
        }
        
        // 存在しない場合
        var emptyLabel = this.albumContainer.transform.Find("EmptyLabel").gameObject;
        emptyLabel.SetActive(false);

        // 所持状態が「所持のみ」のときのみ表示してよく、
        // 1件も存在しない場合
        if (this.nowFilterButton == FILTER.OWN && gridItemCount == 0)
        {
            emptyLabel.gameObject.SetActive(true);
            emptyLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }

        // グリッドの余りがある場合ダミースプライトを入れる
        var dummySprite = this.albumContainer.transform.Find("DummySprite").gameObject;
        // Fills the last row up to three cells with copies of DummySprite. For example, 7 items
        // gives 7 % 3 = 1, so 2 dummies make 9 cells, while 6 items adds none. The row width of
        // three is fixed here and not read from the grid.
        if(gridItemCount % 3 != 0)
        {
            for(var i = 0; i < (3 - gridItemCount % 3); i++) 
            {
                GameObject createObject = UnityEngine.Object.Instantiate(dummySprite, gridTransform);
                createObject.SetActive(true);
            }
        }
        
        // 作成元を非表示にする
        itemBaseObject.SetActive(false);

        // Gridの再編成
        gridTransform.GetComponent<UIGrid>().Reposition();

        // The counts come straight from the DAO and do not depend on the filter.
        this.possessionNumberLabel.text = MyRoomMemoryDao.AlbumReleaseCount + "/" + MyRoomMemoryDao.AlbumAllCount;

        this.isCreatedAlbum = true;
    }

    /// <summary>
    /// Rebuilds the message grid on every visit, because no created flag is checked here. All
    /// messages are listed whatever the filter.
    /// </summary>
    private void CreateMessageContainer()
    {
        /* 再生成防止 */
        if (transform.Find("ScrollPanel/MessageContainer/Grid") != null)
        {
            // The Find above starts from the popup root, but it reaches the same child of
            // messageContainer that is destroyed here.
            UnityEngine.Object.Destroy(this.messageContainer.transform.Find("Grid").gameObject);
        }

        // グリッド生成
        this.possessionNumberLabel.gameObject.SetActive(false);
        // The template clone below follows the same steps as the other Create methods.
        Transform gridBaseTransform = this.messageContainer.transform.Find("GridBase");
        gridBaseTransform.gameObject.SetActive(true); // コピー元はSetActiveはできるが、必ず非表示のなので、コピー先で表示されなかった。
        var gridTransform = UnityEngine.Object.Instantiate(gridBaseTransform, this.messageContainer.transform);
        gridBaseTransform.gameObject.SetActive(false);
        gridTransform.localScale = new Vector3(1, 1, 1);
        gridTransform.localPosition = this.GRID_POSITION_MESSAGE;
        gridTransform.name = "Grid"; // Clone を外す

        // プレハブ取得
        GameObject itemBaseObject = gridTransform.Find("ItemBase").gameObject;

        /* アイテム追加 */
        foreach (var messageDto in MyRoomMemoryDao.MessageList)
        {
            // The DTO's date and caption strings are shown as given.
            var createObject = UnityEngine.Object.Instantiate(itemBaseObject, gridTransform);
            createObject.name = messageDto.SortNumber.ToString("00000");

            /* Newフラグ */
            if (messageDto.UnplayedFlag == FLAG_ON)
            {
                // The NewBand is only switched on for unplayed messages; otherwise it keeps the
                // template's state.
                createObject.transform.Find("NewBand").gameObject.SetActive(true);
            }

            /* メッセージ文章設定 */
            // タイトルの表示
            createObject.transform.Find("DateLabel").GetComponent<UILabel>().text = messageDto.StartDate;
            createObject.transform.Find("TitleLabel").GetComponent<UILabel>().text = messageDto.Caption;

            // Binds MessageStartStory, which also reports the play to the server.
            EventDelegate eventDelegateGStoryId = new EventDelegate(this, "MessageStartStory");
            eventDelegateGStoryId.parameters[0].value = messageDto.GstoryId;

            createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateGStoryId);
            createObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;
            createObject.transform.Find("ReadButton").gameObject.SetActive(true);
        }

        // 作成元を非表示にする
        itemBaseObject.SetActive(false);
        this.isCreatedMessage = true;
    }
/* ------ グリッドアイテム押下メソッド ------ */
    // ストーリー押下
    public void OnStoryThumbnail(MemoryStoryDto dto) {
        // ストーリーステータスを表示する
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), null);
        // Opens the gacha item detail popup with the DTO's item id and release flag. It is reached
        // by tapping an icon in either story tab, whatever the release state.
        popup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopupTask(dto.GetItemId, dto.ReleaseFlag, false, "");
    }
    // 静止画ボタン押下
    public void OnTapThumbnail(string downloadFileName)
    {
        // Passes the still image's download file name to the download popup that is opened.
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
        popup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, true);
    }
    // ムービーボタン押下
    public void OnTapThumbnailMovie(string downloadFileName)
    {
        string path = downloadFileName;

        // An empty file name does nothing.
        if (path != "")
        {
            // Stores the current scene as the place to return to after the movie, using HomeScene
            // when no scene name is stored.
            SessionData.Set<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));

            var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), null);
            // The panel is opened through the popup manager and plays the file with the "room"
            // argument.
            popup.GetComponent<DownloadMoviePanel>().LocalMoviePlay(path, "room");
        }
    }

/* --------------- フィルター変更処理 ---------------- */
    // すべてのアイテム表示押下時ボタンメソッド
    public void OnAllButton()
    {
        // Both filter buttons go through OnFilterTabContents, which rebuilds the visible tab.
        this.OnFilterTabContents(FILTER.ALL);
    }
    
    // 所持状態アイテム表示押下時ボタンメソッド
    public void OnOwnButton()
    {
        this.OnFilterTabContents(FILTER.OWN);
    }

    private void OnFilterTabContents(FILTER filterType)
    {
        // 同じタブなら何もしない
        if (this.nowFilterButton == filterType)
        {
            // Pressing the active filter returns before taking the lock.
            return;
        }

        // A filter change still being animated blocks further presses.
        if(this.isFilterChanging)
        {
            return;
        }
        // Released at the end of ChangeTab.
        this.isFilterChanging = true;

        // The scroll is reset here because the first-display path of ChangeTab, used below, does
        // not reset it.
        this.scrollView.DisableSpring();
        this.scrollTransform.localPosition = new Vector3(this.scrollTransform.localPosition.x, SCROLL_POSITION_Y, this.scrollTransform.localPosition.z);
        this.scrollPanel.clipOffset = Vector2.zero;
        this.nowFilterButton = filterType;
        SetFilterButton(filterType);

        // Clearing all three flags means every story and album tab is rebuilt on its next visit,
        // not only the current one.
        this.isCreatedRewardStory = false;
        this.isCreatedEventStory = false;
        this.isCreatedAlbum = false;
        // メッセージは使用フィルタリングは現状なし

        this.isShowPopupFirst = true;
        // With isShowPopupFirst set, ChangeTab accepts the unchanged tab, rebuilds it and fades it
        // in without a fade-out.
        this.StartCoroutine(this.ChangeTab(this.nowSelectTab));
    }

    /// <summary>
    /// Colours both filter buttons and swaps their on/off sprites. The active button's label gets
    /// notSelectColor and the other button's label gets selectColor.
    /// </summary>
    private void SetFilterButton(FILTER filterButton)
    {
        // GetColor parses these HTML-style colour codes into Color values.
        Color selectColor = GetColor("#CE5296FF");
        Color notSelectColor = GetColor("#FFFFFF");

        // Both button backgrounds get the same tint; only the sprite names below mark which one is
        // active.
        this.allButtonTransform.GetComponent<UISprite>().color = selectColor;
        this.ownButtonTransform.GetComponent<UISprite>().color = selectColor;
        
        if(filterButton == FILTER.ALL)
        {
            this.allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            this.ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off2";

            this.allButtonTransform.Find("Label").GetComponent<UILabel>().color = notSelectColor;
            this.allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = notSelectColor;

            this.ownButtonTransform.Find("Label").GetComponent<UILabel>().color = selectColor;
            this.ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = selectColor;
        }
        else if (filterButton == FILTER.OWN)
        {
            this.allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off1";
            this.ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on2";

            this.allButtonTransform.Find("Label").GetComponent<UILabel>().color = selectColor;
            this.allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = selectColor;

            this.ownButtonTransform.Find("Label").GetComponent<UILabel>().color = notSelectColor;
            this.ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = notSelectColor;
        }
    }
/* --------------- ストーリー・チャットシーン遷移メソッド ----------------- */
    // ストーリーボタン押下時処理
    private void StartStory(int gstoryId)
    {
        // Closes the popup and stores the story id in the session for the story scene before
        // loading it.
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        this.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }
    /* ストーリーボタン押下時処理 ストーリー再生済みAPI */
    private void MessageStartStory(int gstoryId)
    {
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        this.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

        // Message plays always report this action type.
        this.action_type = COMPEL_MESSAGE_ACTION_TYPE_MEMORY_PLAY;

        IDictionary<string, object> args = new Dictionary<string, object>()
        {
            { "m_gstory_id", gstoryId },
            { "play_message_type", this.action_type }
        };
        // The server report is started after the scene load has begun, with the story id and
        // action type as form arguments.
        this.StartCoroutine(CommonWebRequest.Api("/api/post_compel_message_api.php", args, null, true, null));
    }
    /* ------------ ポップアップを閉じる ----------- */
    public void OnCloseButton()
    {
        // Closes this popup and then asks the room scene controller to show its tutorial intro
        // panel.
        CommonPopupManager.ClosePopup();

        // Looks up the scene controller at the moment the button is pressed.
        var sceneController = Component.FindObjectOfType<MyRoomSceneController>();
        sceneController.ShowTutorialIntroPanel();
    }

/* --------------- 色変更メソッド ---------------- */
    private Color GetColor(string colorCode)
    {
        // The success result of TryParseHtmlString is not checked; whatever it writes to color is
        // returned.
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// ALL lists every entry and OWN lists only released ones. ALL is the zero value, so it is the
    /// initial filter.
    /// </summary>
    public enum FILTER
    {
        ALL = 0,
        OWN = 1,
    }

    /// <summary>
    /// SECRET is the value ChangeTab maps to the event story container and tab. REWARD is the zero
    /// value and so the initial selection.
    /// </summary>
    public enum TAB
    {
        REWARD = 0,
        SECRET = 1,
        ALBUM = 2,
        MESSAGE = 3,
    }
}
