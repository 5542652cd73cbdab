/*
 * Runs a looping, swipeable strip of small announcement banners with one indicator dot per banner.
 * setBanner builds a banner and a dot for each entry whose HomeLayoutId matches, copying child
 * templates found by name; with exactly two matches the banners are created a second time without
 * dots. Each frame, Update either follows the finger during a drag or advances to the next banner
 * after 5.5 seconds. It also moves any banner that drifts more than half a strip width away to the
 * other side, so the strip scrolls without end. OnPressBanner and OnReleaseBanner switch between
 * dragging and snapping and detach the parent scroll view while the finger is down. Taps go to
 * OnTapBanner, which logs the route and dispatches on the banner's action type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmallAnnounceContainer : IHomeBanner
{
    private GameObject mBannerBase;

    private GameObject mDotBase;

    private Transform mBannerGrid;

    private Transform mDotGrid;

    private TweenPosition mBannerTween;

    /// <summary>
    /// Index of the current cell. It can be any integer, including a negative one, and is reduced
    /// modulo the dot count only when a dot is picked.
    /// </summary>
    private int mNowIndex;

    /// <summary>
    /// Holds the incoming list length during setBanner and the number of created dots afterwards; a
    /// value above 1 enables dragging, auto-advance and wrapping.
    /// </summary>
    private int mBannerDotNum;

    /// <summary>
    /// Seconds since the last automatic move or release; it is reset on release and on each
    /// auto-advance.
    /// </summary>
    private float mBannerTweenTimer;

    /// <summary>
    /// Width of one banner cell in grid units; the movement and index maths below write this value
    /// as the literal 480.
    /// </summary>
    private const float BANNER_CELL = 480f;

    private const float BANNER_SCROLL_INTERVAL = 5.5f;

    private List<GameObject> mBannerList;

    private UIScrollView mParentScrollView;

    /// <summary>
    /// Converts screen pixels to UI units. setBanner sets it to 854 divided by the screen height,
    /// so on a 1708-pixel-high screen a 20-pixel move becomes 10 units.
    /// </summary>
    private float mScreenRate = 1f;

    /// <summary>
    /// True from press until Update classifies the gesture as horizontal or vertical.
    /// </summary>
    private bool mIsCheckScroll;

    /// <summary>
    /// Horizontal movement in UI units accumulated since the last press.
    /// </summary>
    private float mTotalX;

    private float mTotalY;

    /// <summary>
    /// 二つ以上のバナーがある場合
    /// タッチによりスワイプ状態にあるか
    /// </summary>
    private bool mIsDrag;

    // 最後の位置を保存するフィールド
    private float mBeforeX;

    // 最後の位置を保存するフィールド
    private float mBeforeY;

    // バナー位置リセット用
    private float mPrevGridPosX;

    private void Start()
    {
    }

    private void Update()
    {
        // The pointer delta is taken every frame, pressed or not, so mBeforeX always holds the
        // previous frame's pointer x.
        float num = (Input.mousePosition.x - mBeforeX) * mScreenRate;
        mBeforeX = Input.mousePosition.x;
        mTotalX += num;
        // While checking, the gesture counts as horizontal once the total x reaches 10 units. If
        // the total y reaches 10 first, the gesture is treated as a vertical scroll and the banner
        // is released so the parent can scroll. Until either happens, the rest of Update is
        // skipped.
        if (mIsCheckScroll)
        {
            float num2 = (Input.mousePosition.y - mBeforeY) * mScreenRate;
            mBeforeY = Input.mousePosition.y;
            mTotalY += num2;
            if (10f <= Mathf.Abs(mTotalX))
            {
                mIsCheckScroll = false;
            }
            else
            {
                bool flag = 10f <= Mathf.Abs(mTotalY);
                if (flag)
                {
                    OnReleaseBanner();
                    return;
                }

                return;
            }
        }

        // With one banner or none, the strip never moves, auto-advances or wraps.
        bool flag2 = 1 < mBannerDotNum;
        if (flag2)
        {
            // タッチによりスワイプ状態にあるなら、
            if (mIsDrag)
            {
                // 動かす
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + num, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
            }
            else
            {
                // 自動でバナーを切り替える
                mBannerTweenTimer += Time.deltaTime;
                // 5.5 seconds is the same value as BANNER_SCROLL_INTERVAL.
                bool flag5 = 5.5f < mBannerTweenTimer;
                if (flag5)
                {
                    mBannerTweenTimer = 0f;
                    ShowNextBanner();
                }
            }

            // バナー位置リセットを行う
            float x = mBannerGrid.localPosition.x;
            // The grid is recentred only when it has not moved since the last frame, so a running
            // tween or drag is never shifted mid-motion.
            bool flag6 = this.mPrevGridPosX == x;
            if (flag6)
            {
                // Beyond 500 cells (240000 units), the grid jumps back by that distance. mNowIndex
                // changes by the banner count times 500, a multiple of that count, so its
                // remainder modulo the count is unchanged.
                if (x > 480f * 500f)
                {
                    this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x - 480f * 500f, 0f, 0f);
                    this.mNowIndex += this.mBannerList.Count * 500;
                }
                else if (x < -480f * 500f)
                {
                    this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x + 480f * 500f, 0f, 0f);
                    this.mNowIndex -= this.mBannerList.Count * 500;
                }
            }

            this.mPrevGridPosX = x;

            // バナーの表示位置も変換する.
            float bannerWidth = 480f * this.mBannerList.Count;
            // Each banner is kept within half a strip width of the grid origin by moving it a full
            // strip width. Example: 3 banners give a 1440-wide strip; a banner whose position plus
            // grid x is 800 exceeds 720 and moves 1440 to the left.
            foreach (GameObject banner in this.mBannerList)
            {
                float bannerPosX = banner.transform.localPosition.x + x;
                if (bannerPosX > 0.5f * bannerWidth)
                {
                    banner.transform.localPosition = new Vector3(banner.transform.localPosition.x - bannerWidth, 0f, 0f);
                }
                else if (bannerPosX < -0.5f * bannerWidth)
                {
                    banner.transform.localPosition = new Vector3(banner.transform.localPosition.x + bannerWidth, 0f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Starts the colour tween of the dot for mNowIndex so that dot shows as selected; with no dots
    /// nothing happens.
    /// </summary>
    private void ShowFirstBanner()
    {
        bool flag = this.mBannerDotNum <= 0;
        if (!flag)
        {
            TweenColor dotGridTween = this.GetDotGridTween(this.mNowIndex);
            dotGridTween.ResetToBeginning();
            dotGridTween.PlayForward();
        }
    }

    /// <summary>
    /// 次のバナーを表示する
    /// </summary>
    private void ShowNextBanner()
    {
        if (this.mBannerDotNum <= 0)
        {
            return;
        }

        // 表示移動量からインデックス変更判定を行う.
        int nextIndex = (int)Mathf.Floor((float)(-1f * this.mBannerGrid.localPosition.x / 480f)) + 1;
        // The target is one cell past the floored cell the grid shows. Grid x -960 gives
        // floor(2)+1 = 3 and a 0.5 s tween to -1440; grid x -700 gives floor(1.46)+1 = 2.
        this.PlayBannerMoveAnimation(nextIndex, 0.5f);
    }

    /// <summary>
    /// 尚テレポート用の位置調整なし
    /// バナーは横幅480px 固定で動く
    /// </summary>
    private void RepositionBanner()
    {
        if (this.mBannerDotNum <= 0)
        {
            return;
        }

        // 直近のドラッグ移動距離から、左右どちらに振られたかを判断
        float num = 0.1f;
        // Compares the stored pointer x with the current one. A leftward move uses 0.9, so
        // rounding favours the next cell; otherwise 0.1 favours the previous cell.
        float x = Input.mousePosition.x;
        bool flag = this.mBeforeX > x;
        if (flag)
        {
            num = 0.9f;
        }

        int nextIndex = (int)Mathf.Floor(num - this.mBannerGrid.localPosition.x / 480f);
        // Example: grid x -700 is 1.46 cells. A leftward move gives floor(2.36) = 2 and a 0.2 s
        // snap to -960; a rightward move gives floor(1.56) = 1 and a snap to -480.
        this.PlayBannerMoveAnimation(nextIndex, 0.2f);
    }

    /// <summary>
    /// バナーの移動アニメーションを開始する
    /// </summary>
    private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
    {
        // Cell n sits at x = -480n. The tween starts from the grid's current position, which may
        // be mid-drag.
        int nextX = nextIndex * -480;
        this.mBannerTween.duration = animDuration;
        this.mBannerTween.from = this.mBannerGrid.localPosition;
        this.mBannerTween.to = new Vector3(nextX, this.mBannerGrid.localPosition.y, this.mBannerGrid.localPosition.z);
        this.mBannerTween.ResetToBeginning();
        this.mBannerTween.PlayForward();

        TweenColor tweenColor1 = this.GetDotGridTween(this.mNowIndex);
        TweenColor tweenColor2 = this.GetDotGridTween(nextIndex);
        // When both indices map to the same dot, as with a move of a whole multiple of the dot
        // count, the dot tweens are left alone.
        if (tweenColor1 != tweenColor2)
        {
            tweenColor1.PlayReverse();
            tweenColor2.ResetToBeginning();
            tweenColor2.PlayForward();
        }

        // mNowIndex is stored unreduced; GetDotGridTween reduces it when picking a dot.
        this.mNowIndex = nextIndex;
    }

    private TweenColor GetDotGridTween(int index)
    {
        // Dots are named by their index, so the reduced index is looked up as a child name.
        var fix = UnsignedMod(index, this.mBannerDotNum);
        return this.mDotGrid.Find(fix.ToString()).GetComponent<TweenColor>();
    }

    private int UnsignedMod(int a, int b)
    {
        // Floor division keeps the result in 0..b-1 even for a negative a, unlike %. Example:
        // UnsignedMod(-1, 3) = -1 - (-1)*3 = 2.
        return a - (int)Mathf.Floor((float)a / (float)b) * b;
    }

    private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto, bool createDotFlag)
    {
        // Each banner is a copy of the BannerBase template placed under mBannerGrid and named by
        // its index.
        GameObject bunnerObject = UnityEngine.Object.Instantiate<GameObject>(this.mBannerBase, this.mBannerGrid);
        bunnerObject.name = index.ToString();
        // The three parameters are bound by position to OnTapBanner's action type, action data and
        // image URL.
        var evtBanner = new EventDelegate(this, "OnTapBanner");
        evtBanner.parameters[0].value = bannerDto.ActionType;
        evtBanner.parameters[1].value = bannerDto.ActionData;
        evtBanner.parameters[2].value = bannerDto.ImgUrl;
        var triggerBanner = bunnerObject.GetComponent<UIEventTrigger>();
        triggerBanner.onClick.Add(evtBanner);

        // The press and release hooks drive the drag handling in OnPressBanner and
        // OnReleaseBanner.
        var evtPress = new EventDelegate(this, "OnPressBanner");
        triggerBanner.onPress.Add(evtPress);
        var evtRelease = new EventDelegate(this, "OnReleaseBanner");
        triggerBanner.onRelease.Add(evtRelease);

        if (createDotFlag)
        {
            GameObject tempDot = UnityEngine.Object.Instantiate<GameObject>(this.mDotBase, this.mDotGrid);
            tempDot.name = index.ToString();
        }

        // バナー画像ダウンロード開始
        StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, delegate (Texture2D texture)
        {
            // The loading indicator is hidden and the texture fades in only when the download
            // callback runs.
            bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }));

        // バナー広告情報更新用のコンポーネント追加
        bunnerObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.smallBannerLayoutType);

        return bunnerObject;
    }

    public void OnTapBanner(int action_type, string action_data, string imageUrl)
    {
        // The route and image URL are logged before dispatch, for every action type, including
        // those that do nothing.
        EventLogDao.SetBannerRoute(EventLogDao.ROUTE_SMALL_ANNOUNCE_CONTAINER);

        EventLogDao.SetBannerImageUrl(imageUrl);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        // Action types: 1 loads a scene named by action_data; 2 and 3 store a numeric id from
        // action_data and open the story or title scene; 4 opens the story detail popup; 5 asks
        // before opening an external browser; 6 opens a web view. Types 7, 8 and any other value
        // do nothing.
        switch (action_type)
        {
            case 1:
                string text = action_data;
                switch (text)
                {
                    case "TitleListScene":
                        {
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                            break;
                        }
                    case "VoteOfficeScene":
                        // Each vote scene clears the stored vote id and name, then stores those of
                        // the current vote event before loading.
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                        SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                        break;

                        case "VoteHomeScene":
                            SessionData.Delete(SessionDataKey.VOTE_ID);
                            SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                            SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                            SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                            break;
                        
                        case "VoteRankingScene":
                            SessionData.Delete(SessionDataKey.VOTE_ID);
                            SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                            SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                            SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                            break;

                    case "HomeScene":
                        {
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                            break;
                        }
                    case "MyRoomScene":
                        {
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                            break;
                        }
                    case "MyPageScene":
                        {
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                            break;
                        }
                    // 本棚シーンへの遷移
                    case "BookshelfScene":
                        {
                            StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                            break;
                        }
                    case "GachaEventListScene":
                        {
                            // ガシャページはないため何もしない
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                break;
            case 2:
                // int.Parse throws FormatException if action_data is not a whole number, and then
                // no scene load starts.
                SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
             case 3:
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                break;
            case 4:
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
                break;
            case 5:
                //外部ブラウザ遷移
                {
                    var format = new MessagePopup.Format();
                    // The URL opens only after Yes; both buttons close the popup.
                    format.SetButton(Message.Yes, () =>
                    {
                        CommonPopupManager.ClosePopup();
                        Application.OpenURL(action_data);
                    }, Message.No, () =>
                    {
                        CommonPopupManager.ClosePopup();
                    });
                    CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format: format);
                }
                break;
            case 7:
            case 8:
                break;
            case 6:
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(action_data);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// 小バナーを押したとき
    /// </summary>
    public void OnPressBanner()
    {
        mIsDrag = true;
        mIsCheckScroll = true;
        mTotalX = 0f;
        mTotalY = 0f;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;

        // Stopping the tween lets Update move the grid directly with the finger.
        mBannerTween.enabled = false;

        // ScrollView経由でクリックできるようTrigger取得、操作停止
        var dragScroll = GetComponent<UIDragScrollView>();
        // The parent scroll view is saved and detached from this object and from each banner, so
        // the list does not scroll while a banner is dragged. OnReleaseBanner restores it from
        // mParentScrollView.
        mParentScrollView = dragScroll.scrollView;
        dragScroll.scrollView = null;

        //操作停止
        foreach (var banner in mBannerList)
        {
            var triggerBanner = banner.GetComponent<UIDragScrollView>();
            if (triggerBanner != null)
            {
                triggerBanner.scrollView = null;
            }
        }
    }

    /// <summary>
    /// 小バナーを離したとき
    /// </summary>
    public void OnReleaseBanner()
    {
        mIsDrag = false;
        mIsCheckScroll = false;
        mBannerTweenTimer = 0f;
        // Snaps the grid to a whole cell before scroll dragging is reattached. Update also calls
        // this method when it detects a vertical gesture.
        RepositionBanner();

        // Dragger操作再開
        var dragScroll = GetComponent<UIDragScrollView>();
        dragScroll.scrollView = mParentScrollView;

        foreach (var banner in mBannerList)
        {
            var triggerBanner = banner.GetComponent<UIDragScrollView>();
            if (triggerBanner != null)
            {
                triggerBanner.scrollView = mParentScrollView;
            }
        }
        // Scrollview経由でのクリック停止解除
    }

    /// <summary>
    /// バナーのセット
    /// </summary>
    /// <param name="home_layout_id"> ホーム面レイアウトID</param>
    /// <param name="bannerList"> バナー情報</param>
    public void setBanner(int home_layout_id, IList<MAnnounceBannerDto> bannerList)
    {
        int newHeight = (int)Screen.height;
        // Example: on an 854-pixel-high screen the rate is 1, so pointer pixels equal UI units.
        this.mScreenRate = 854f / (float)newHeight;

        // The grids and templates are found by child name, so the object must contain
        // BannerGrid/BannerBase and DotGrid/DotBase.
        this.mBannerGrid = base.transform.Find("BannerGrid");
        this.mBannerTween = this.mBannerGrid.GetComponent<TweenPosition>();
        this.mBannerBase = this.mBannerGrid.Find("BannerBase").gameObject;
        this.mDotGrid = base.transform.Find("DotGrid");
        this.mDotBase = this.mDotGrid.Find("DotBase").gameObject;

        IList<MAnnounceBannerDto> mAdBannerList = bannerList;
        // A null list is logged and leaves the strip empty. An empty list also returns early,
        // before mBannerList is created.
        if (mAdBannerList == null)
        {
            Debug.LogError("MAdBannerList is null");
            return;
        }

        var temp = mAdBannerList.Count;
        this.mBannerDotNum = temp;

        if (this.mBannerDotNum == 0)
        {
            return;
        }

        this.mBannerList = new List<GameObject>();

        int num = 0;
        for (int i = 0; i < this.mBannerDotNum; i++)
        {
            // Banner and dot names count only matching entries, so they run 0, 1, 2 and so on,
            // whatever their positions in the incoming list.
            if (mAdBannerList[i].HomeLayoutId == home_layout_id)
            {
                //バナーとドットのバナーを作る
                this.mBannerList.Add(this.CreateBanner(num, mAdBannerList[i], true));
                num++;
            }
        }

        int dotNum = num;
        num = 0;
        // When exactly two banners match, they are created again
        // without dots, so the strip has extra cells to wrap through.
        if (dotNum == 2)
        {
            for (int i = 0; i < this.mBannerDotNum; i++)
            {
                //2つの時は前後にバナーを足す
                if (mAdBannerList[i].HomeLayoutId == home_layout_id)
                {
                    this.mBannerList.Add(this.CreateBanner(num + 2, mAdBannerList[i], false));
                }
            }
        }

        // From here mBannerDotNum is the number of created dots, not the incoming list
        // length.
        this.mBannerDotNum = dotNum;

        // The templates are moved out of the grids and hidden, so they are neither shown nor left
        // inside the grids.
        this.mBannerBase.transform.parent = base.transform;
        this.mDotBase.transform.parent = base.transform;
        this.mBannerBase.SetActive(false);
        this.mDotBase.SetActive(false);

        // mNowIndex is still at its current value (0 on a fresh object), so that dot is
        // highlighted first.
        ShowFirstBanner();

        // configure anchors
        var widget = this.transform.GetComponent<UIWidget>();

        // Both horizontal edges are anchored to the horizontal centre of the nearest parent
        // UITable, with no offset.
        widget.leftAnchor.target = base.gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;

        widget.rightAnchor.target = base.gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;

        // force update anchors
        widget.ResetAnchors();
        // The anchors are reset and updated immediately, so the new targets apply at once.
        widget.UpdateAnchors();
    }
}
