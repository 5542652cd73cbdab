/*
 * Runs a horizontally looping banner carousel with one indicator dot per banner, filled by
 * setBanner from records whose HomeLayoutId matches the given layout. setBanner has to run first:
 * it finds the child objects, creates banner and dot copies and sets mBannerDotNum, and Update
 * does nothing with the banners until that count exceeds one. Every frame Update either slides the
 * grid with the finger or counts toward an automatic advance. It also recycles cells from one edge
 * of the strip to the other so the loop never ends. Press and release callbacks on each banner
 * switch dragging on and off and lend the parent scroll view to the carousel or take it back. A
 * tap dispatches on the banner's action type to load a scene, open a popup or open a URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class AnnounceContainer : IHomeBanner
{
    /// <summary>
    /// Width of one banner cell in grid units; cell n sits at grid x = n * -420, the same literal
    /// PlayBannerMoveAnimation uses.
    /// </summary>
    private const float BANNER_CELL = 420f;

    /// <summary>
    /// Seconds the carousel stays idle before ShowNextBanner runs; OnReleaseBanner resets the timer
    /// so a full interval follows each drag.
    /// </summary>
    private const float BANNER_SCROLL_INTERVAL = 5.5f;

    private GameObject mBannerBase;
    private GameObject mDotBase;

    private Transform mBannerGrid;
    private Transform mDotGrid;

    private TweenPosition mBannerTween;

    /// <summary>
    /// Unbounded cell index of the current banner; it may be negative or exceed the banner count,
    /// and is reduced to a dot only through UnsignedMod.
    /// </summary>
    private int mNowIndex;
    /// <summary>
    /// Dot count, equal to the number of matching banners once setBanner finishes; zero makes the
    /// show and reposition methods return early.
    /// </summary>
    private int mBannerDotNum;

    private float mBannerTweenTimer;
    /// <summary>
    /// Factor that converts mouse pixel deltas into grid units; setBanner sets it from the screen
    /// height.
    /// </summary>
    private float mScreenRate = 1f;

    private List<GameObject> mBannerList;

    private UIScrollView mParentScrollView;

    /// <summary>
    /// True from a press until the gesture is classified as horizontal (carousel drag) or vertical
    /// (handed back to the parent scroll view).
    /// </summary>
    private bool mIsCheckScroll;
    private float mTotalX;
    private float mTotalY;

    private bool mIsDrag;
    private float mBeforeX;
    private float mBeforeY;

    /// <summary>
    /// Grid x from the previous frame, used to detect that the grid has come to rest.
    /// </summary>
    private float mPrevGridPosX;

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The delta is taken every frame, even without a drag, so mBeforeX always holds last
        // frame's x for RepositionBanner to compare against.
        var moveX = ((Input.mousePosition.x - mBeforeX) * mScreenRate);
        mBeforeX = Input.mousePosition.x;
        mTotalX += moveX;

        // Both axes accumulate from the press; whichever passes 10 units first decides the
        // gesture.
        if( mIsCheckScroll == true )
        {
            var moveY = ((Input.mousePosition.y - mBeforeY) * mScreenRate);
            mBeforeY = Input.mousePosition.y;
            mTotalY += moveY;

            if( 10f <= Mathf.Abs(mTotalX) )
            {
                // Horizontal won: stop checking and let the drag code below move the grid.
                mIsCheckScroll = false;
            }
            else
            {
                if( 10f <= Mathf.Abs(mTotalY) )
                {
                    // Vertical won: end the banner drag so the snap runs and the parent scroll
                    // view gets its scrolling back.
                    OnReleaseBanner();
                }
                // While the direction is undecided the grid is not moved.
                return;
            }
        }

        if( 1 < mBannerDotNum )
        {
            if( mIsDrag == true )
            {
                // Drag follows the finger directly; OnPressBanner disabled the tween so it cannot
                // fight this.
                mBannerGrid.localPosition = new Vector3( mBannerGrid.localPosition.x + moveX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z );
            }
            else
            {
                mBannerTweenTimer = mBannerTweenTimer + Time.deltaTime;
                if( BANNER_SCROLL_INTERVAL < mBannerTweenTimer )
                {
                    mBannerTweenTimer = 0;
                    // Auto-advance runs only while nothing is pressed.
                    ShowNextBanner();
                }
            }

            var posX = mBannerGrid.localPosition.x;
            // Recentring happens only when x did not change since last frame, i.e. no drag or
            // slide is moving the grid. 210000 is 500 cells of 420, so shifting by it leaves the
            // visible cell the same.
            if( mPrevGridPosX == posX )
            {
                if( 210000f < posX )
                {
                    mBannerGrid.localPosition = new Vector3( mBannerGrid.localPosition.x - 210000f, 0f, 0f );
                    // Count is the dot count, or twice it when two banners were duplicated, so
                    // Count * 500 is a multiple of the dot count and the highlighted dot does not
                    // change.
                    mNowIndex += mBannerList.Count * 500;
                }
                else if( posX < -210000f )
                {
                    mBannerGrid.localPosition = new Vector3( mBannerGrid.localPosition.x + 210000f, 0f, 0f );
                    mNowIndex -= mBannerList.Count * 500;
                }
            }
            mPrevGridPosX = posX;

            // Any cell more than half a strip width from centre jumps one strip width to the other
            // side. Example: four cells, width 1680; with posX = 10 a cell at 840 sits at 850 >
            // 840 and moves to -840.
            var width = BANNER_CELL * mBannerList.Count;
            for( int i = 0; i < mBannerList.Count; i++ )
            {
                var pos = mBannerList[i].transform.localPosition.x + posX;
                if( 0.5f * width < pos )
                {
                    mBannerList[i].transform.localPosition = new Vector3( mBannerList[i].transform.localPosition.x - width, 0f, 0f );
                }
                else if( pos < -0.5f * width )
                {
                    mBannerList[i].transform.localPosition = new Vector3( mBannerList[i].transform.localPosition.x + width, 0f, 0f );
                }
            }
        }
    }

    /// <summary>
    /// 最初のバナー表示
    /// </summary>
    private void ShowFirstBanner()
    {
        // Zero banners would leave no dots and make UnsignedMod divide by zero.
        if( mBannerDotNum <= 0 )
        {
            return;
        }

        // Highlights the dot for the starting index, which is 0 after setBanner.
        var dotTween = GetDotGridTween(mNowIndex);
        dotTween.ResetToBeginning();
        dotTween.PlayForward();
    }


    /// <summary>
    /// 次のバナーを表示
    /// </summary>
    private void ShowNextBanner()
    {
        if( mBannerDotNum <= 0 )
        {
            return;
        }

        // Next whole cell to the left of the current position; x = -840 gives floor(2) + 1 = 3,
        // and mid-slide x = -850 also gives 3.
        var nextIndex = (int)Mathf.Floor( -1f * mBannerGrid.localPosition.x / BANNER_CELL ) + 1;
        PlayBannerMoveAnimation( nextIndex, 0.5f );
    }

    /// <summary>
    /// バナーの表示位置を調整
    /// </summary>
    private void RepositionBanner()
    {
        if( mBannerDotNum <= 0 )
        {
            return;
        }

        // Snaps in the drag direction. A finger moving left (x below last frame's) uses 0.9, so
        // passing 10% of the next cell advances: x = -500 gives floor(0.9 + 1.19) = 2. Otherwise
        // 0.1 gives floor(1.29) = 1, falling back unless within 10% of the next cell.
        var offset = 0.1f;
        var posX = Input.mousePosition.x;
        if( mBeforeX > posX )
        {
            offset = 0.9f;
        }

        var nextIndex = (int)Mathf.Floor( offset - mBannerGrid.localPosition.x / BANNER_CELL );
        PlayBannerMoveAnimation( nextIndex, 0.2f );
    }

    /// <summary>
    /// バナーの移動アニメーションを再生
    /// </summary>
    /// <param name="nextIndex">遷移先のインデックス</param>
    /// <param name="animDuration">再生に掛かる時間</param>
    private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
    {
        // Same cell width as BANNER_CELL, so index 3 targets x = -1260.
        var xpos = nextIndex * -420;

        mBannerTween.duration = animDuration;
        // Starts from wherever the grid is now, so a half-finished drag or slide continues
        // smoothly.
        mBannerTween.from = mBannerGrid.localPosition;
        mBannerTween.to = new Vector3( xpos, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z );
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();

        var beforeTween = GetDotGridTween(mNowIndex);
        var nextTween = GetDotGridTween(nextIndex);
        // Two indices can map to the same dot (for example 0 and 3 with three dots); then the dot
        // is left lit.
        if (beforeTween != nextTween)
        {
            beforeTween.PlayReverse();
            nextTween.ResetToBeginning();
            nextTween.PlayForward();
        }

        // Kept so the next move knows which dot to fade out.
        mNowIndex = nextIndex;
    }


    /// <summary>
    /// GetDotGridTween
    /// </summary>
    private TweenColor GetDotGridTween( int index )
    {
        // Dots are named "0" to count-1 by CreateBanner, so the wrapped index is also the child's
        // name.
        var wrapIndex = UnsignedMod( index, mBannerDotNum );
        return mDotGrid.Find( wrapIndex.ToString() ).GetComponent<TweenColor>();
    }

    /// <summary>
    /// 符号を含まない剰余演算
    /// </summary>
    private int UnsignedMod( int a, int b )
    {
        // Floor division keeps the result in 0..b-1 for negative a: a = -1, b = 3 gives -1 - (-1 *
        // 3) = 2. Every caller has already returned when the dot count is zero.
        return a - (int)Mathf.Floor( (float)a / b ) * b;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// 生成物を作る
    /// </summary>
    /// <returns>The banner.</returns>
    /// <param name="index">Index.</param>
    /// <param name="bannerDto">Banner data.</param>
    /// <param name="createDotFlag">生成フラグ</param>
    private GameObject CreateBanner( int index, MAnnounceBannerDto bannerDto, bool createDotFlag  )
    {
        // The copy's name is its position in creation order.
        var bunnerObject = Instantiate( mBannerBase, mBannerGrid ) as GameObject;
        bunnerObject.name = index.ToString();

        // The five parameters are filled in the same order as the OnTapBanner signature, binding
        // this banner's record to the tap handler.
        var onTap = new EventDelegate( this, "OnTapBanner" );
        onTap.parameters[0].value = bannerDto.ActionType;
        onTap.parameters[1].value = bannerDto.ActionData;
        onTap.parameters[2].value = bannerDto.AbtestId;
        onTap.parameters[3].value = bannerDto.ImgFileNameForCount;
        onTap.parameters[4].value = bannerDto.ImgUrl;
        var trigger = bunnerObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add( onTap );

        var onPress = new EventDelegate( this, "OnPressBanner" );
        trigger.onPress.Add( onPress );

        var onRelease = new EventDelegate( this, "OnReleaseBanner" );
        trigger.onRelease.Add( onRelease );

        // Duplicate copies pass false, so only the first copy of each banner gets a dot.
        if( createDotFlag == true )
        {
            var dotObject = Instantiate( mDotBase, mDotGrid ) as GameObject;
            dotObject.name = index.ToString();
        }

        // The image loads asynchronously; until the callback runs, the "Loading" child stays
        // visible, and the TweenAlpha it enables fades the image in.
        StartCoroutine( CommonWebRequest.Texture( bannerDto.ImgUrl, (Texture2D texture) => {
            bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        } ) );
        
        // OnTapBanner reads this component back from the clicked object.
        bunnerObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.bannerLayoutType);

        return bunnerObject;
    }

    /// <summary>
    /// banner touch event
    /// </summary>
    /// <param name="action_type">action type</param>
    /// <param name="action_data">action data</param>
    public void OnTapBanner( int action_type, string action_data, int abtest_id, string img_name, string imageUrl )
    {
        // Route and image URL are logged before any navigation happens.
        EventLogDao.SetBannerRoute(EventLogDao.ROUTE_ANNOUNCE_CONTAINER);
        EventLogDao.SetBannerImageUrl(imageUrl);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        // An A/B test id of 0 means there is nothing to log for the test.
        if (abtest_id != 0)
        {
            SendTabBannerInfo(abtest_id, img_name);
        }

        // Type 1 names a scene, 2 a story chapter, 3 a title, 4 a story popup, 5 an external URL,
        // 6 an in-app web view, 7 a layout for the see-more popup, 8 a gacha event; any other
        // value does nothing.
        switch (action_type)
        {
            case 1:
                switch (action_data)
                {
                    //ホーム
                    case "HomeScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                        break;
                    //マイページ
                    case "MyPageScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                        break;
                    //本棚
                    case "BookshelfScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                        break;
                    //題名一覧
                    case "TitleListScene":
                        // This action name loads the SearchTop scene.
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                        break;
                    //小説×声優総選挙トップ
                    case "VoteHomeScene":
                        // Each vote scene clears and then sets the vote id and name from the
                        // current vote event before loading.
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);

                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                        break;
                    //小説×声優総選挙オフィス
                    case "VoteOfficeScene":
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);

                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                        break;
                    //小説×声優総選挙ランキング
                    case "VoteRankingScene":
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);

                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                        break;
                    //マイルーム
                    case "MyRoomScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                        break;
                    //ガチャイベント一覧画面
                    case "GachaEventListScene":
                        SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                        break;
                    default:
                        break;
                }
                break;
            case 2:
                // int.Parse throws on non-numeric action_data here and in types 3, 4 and 8.
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
            case 3:
                SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                break;
            case 4:
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
                GameObject storyDetailPopupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));
                storyDetailPopupObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
                break;
            case 5:
                MessagePopup.Format fmt = new MessagePopup.Format();
                // Asks for confirmation first; only Yes opens the URL in the external browser.
                fmt.SetButton (Message.Yes, () => {
                    CommonPopupManager.ClosePopup();
                    Application.OpenURL(action_data);
                }, Message.No, () => {
                    CommonPopupManager.ClosePopup();
                });
                CommonPopupManager.ShowSmallPopupMessage (Message.ExternalBrowserMessage, null, 20 , fmt);
                break;
            case 6:
                GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
                webViewPopup.GetComponent<WebViewPopup>().SetUrl(action_data);
                break;
            case 7:  
                // If the layout is already held by HomeDao the popup opens at once; otherwise it
                // is requested first.
                if(HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)) != null){
                    // This local list shadows the field of the same name.
                    IList<MHomeLayoutBannerDto> mBannerList = new List<MHomeLayoutBannerDto>();
                    int layout_type = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).HomeLayoutType;
                    int popup_id = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).PopupId;

                    mBannerList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(action_data));
                        
                    GameObject seeMorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"));
                    seeMorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layout_type, System.Convert.ToInt32(action_data), mBannerList, popup_id);
                }else{
                    // Request for an unknown layout, made with layout_type 2 and popup_id 0; mode
                    // 1 opens the popup once the request finishes.
                    Dictionary<string, object>send_dic = new Dictionary<string, object>();
                    send_dic.Add("layout_id",System.Convert.ToInt32(action_data));  
                    send_dic.Add("layout_type",2);  
                    send_dic.Add("popup_id",0);

                    StartCoroutine(StartSeemoreInfoTask(send_dic, 1));
                }  

                break;
            case 8:
                SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                break;
            default:
                break;
        }
    }

   /// <summary>
    /// 各レイアウト表示要求
    /// </summary>
    /// <returns>The seemore info task.</returns>
    /// <param name="sendDic">Send dic.</param>
    ///  <param name="type">1:ホーム画面からのシーンシフト 2:ポップアップからのシーンシフト</param>
    public IEnumerator StartSeemoreInfoTask(Dictionary<string, object>sendDic,int type ){
        // Waits for the request before reading HomeDao, so mode 1 reads the layout the request
        // returned.
        yield return StartCoroutine(SeemoreInfoDao.Using(sendDic));

        switch(type){
            case 1:
                    IList<MHomeLayoutBannerDto> mBannerList = new List<MHomeLayoutBannerDto>();
                    int layout_type = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(sendDic["layout_id"])).HomeLayoutType;
                    int popup_id = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(sendDic["layout_id"])).PopupId;

                    mBannerList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(sendDic["layout_id"]));
                    
                    GameObject seeMorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"));
                    seeMorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layout_type, System.Convert.ToInt32(sendDic["layout_id"]), mBannerList, popup_id);
                break;
                           
            // Mode 2 makes the request but shows nothing afterwards.
            case 2:     
            break;

            default:
                break;
        }



   }

    /// <summary>
    /// banner press event
    /// </summary>
    public void OnPressBanner()
    {
        mIsDrag = true;
        // Starts the direction check with fresh totals measured from the press point.
        mIsCheckScroll = true;
        mTotalX = 0;
        mTotalY = 0;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;
        // Stops any running slide so the drag owns the grid position.
        mBannerTween.enabled = false;

        // Detaches the container and every banner from the parent scroll view so horizontal drags
        // do not also scroll the page; the parent is saved for OnReleaseBanner.
        var dragScrollView = GetComponent<UIDragScrollView>();
        mParentScrollView = dragScrollView.scrollView;
        dragScrollView.scrollView = null;

        foreach( var banner in mBannerList )
        {
            var bannerDragScrollView = banner.GetComponent<UIDragScrollView>();
            if( bannerDragScrollView != null )
            {
                bannerDragScrollView.scrollView = null;
            }
        }
    }

    /// <summary>
    /// banner release event
    /// </summary>
    public void OnReleaseBanner()
    {
        mIsDrag = false;
        mIsCheckScroll = false;
        // Restarts the auto-advance interval after any interaction.
        mBannerTweenTimer = 0;

        // Snaps to a cell before the parent scroll view is restored.
        RepositionBanner();

        var dragScrollView = GetComponent<UIDragScrollView>();
        // Reattaches the scroll view saved in OnPressBanner; calling release twice simply
        // reattaches it again.
        dragScrollView.scrollView = mParentScrollView;

        foreach( var banner in mBannerList )
        {
            var bannerDragScrollView = banner.GetComponent<UIDragScrollView>();
            if( bannerDragScrollView != null )
            {
                bannerDragScrollView.scrollView = mParentScrollView;
            }
        }
    }

    /// <summary>
    /// バナー画像を設定
    /// </summary>
    /// <param name="home_layout_id">Home layout id</param>
    /// <param name="bannerList">Banner list</param>
    public void setBanner( int home_layout_id, IList<MAnnounceBannerDto> bannerList )
    {
        // Any exception ends setup silently, leaving whatever state had been reached.
        try
        {
            // Screen height 1708 gives 0.5, so a 20 pixel mouse move slides the grid 10 units.
            mScreenRate = 854f / Screen.height;

            mBannerGrid = this.transform.Find("BannerGrid");
            mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
            mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
            mDotGrid = this.transform.Find("DotGrid");
            mDotBase = mDotGrid.Find("DotBase").gameObject;

            var mAdBannerList = bannerList;
            if (mAdBannerList == null)
            {
                Debug.LogError("MAdBannerList is null");
                return;
            }

            // Temporarily holds the full record count so the loops can walk every record; it is
            // replaced by the matching count below.
            mBannerDotNum = mAdBannerList.Count;
            if( mBannerDotNum == 0 )
            {
                return;
            }
            mBannerList = new List<GameObject>();
                int arynum = 0;
            for( int i = 0; i < mBannerDotNum; i++ )
            {
                // Only records for this layout become banners, numbered 0, 1, 2 in order of
                // appearance.
                if (home_layout_id == mAdBannerList[i].HomeLayoutId)
                {
                    mBannerList.Add(CreateBanner(arynum, mAdBannerList[i], true));
                    arynum++;
                }
            }
            
            var dotNum = arynum;
            arynum = 0;
            // With exactly two banners the strip would be 840 wide and recycle at ±420; adding
            // copies without dots gives four cells to cycle through.
            if( dotNum == 2 )
            {
                for( int i = 0; i < mBannerDotNum; i++ )
                {
                    if (home_layout_id == mAdBannerList[i].HomeLayoutId)
                    {
                        mBannerList.Add(CreateBanner(arynum + 2, mAdBannerList[i], false));
                    }
                }
            }

            var widget = this.transform.GetComponent<UIWidget>();
                // Stretches the container across the background widget's full width.
                var target = GameObject.Find( "UIRoot/MainCamera/BackgroundPanel/Background" ).GetComponent<UIWidget>().transform;
            widget.leftAnchor.target = target;
            widget.leftAnchor.relative = 0f;
            widget.leftAnchor.absolute = 0;
            widget.rightAnchor.target = target;
            widget.rightAnchor.relative = 1f;
            widget.rightAnchor.absolute = 0;
            widget.ResetAnchors();
            widget.UpdateAnchors();

            // From here on the count means matching banners, which may be 0 even when the list was
            // not empty.
            mBannerDotNum = dotNum;

            // Templates leave the grids and are hidden, so only the created copies stay in them.
            mBannerBase.transform.parent = this.transform;
            mDotBase.transform.parent = this.transform;

            mBannerBase.SetActive(false);
            mDotBase.SetActive(false);

            // Lights the dot for index 0.
            ShowFirstBanner();
        }
        catch{
            
        }
    }
    
	private void SendTabBannerInfo( int abtest_id, string img_name ){
		string url = "";
		// Users are split into two log groups by UID parity.
		if( IsOddDlapUid() ){
			url = string.Format ( Message.TapABtestHomeAnnounceBanner , "another" , abtest_id, img_name);
		} else {
			url = string.Format ( Message.TapABtestHomeAnnounceBanner , "normal" , abtest_id, img_name);
		}

		// Sends the tap as an ABTEST log post without waiting for it.
		StartCoroutine (LogCallDao.DoLogCallPostAPI( url , LogCallDao.LOG_TYPE.ABTEST ) );
	}

	//UIDが奇数かどうかを判定
	private bool IsOddDlapUid(){
		bool res = false;
		// The stored UID is decoded and parsed as an integer; a value that does not parse throws
		// here.
		if (System.Convert.ToInt32 (EncryptUtility.Decode (VCPermanentData.GetData (VCPermanentData.KEY.UID))) % 2 != 0) {
			res = true;
		}
		return res;
	}
}
