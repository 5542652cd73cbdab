/*
 * Builds a looping, horizontally scrolling banner strip with page dots from the announce banner
 * records for the title ID held in session data. Start loads and orders the records, clones one
 * banner cell per record (two cells per record when there are exactly two), one dot per record,
 * and starts a texture download for each cell. Update either follows the pointer while a banner is
 * pressed or advances one cell every few seconds, then wraps individual cells so the strip never
 * runs out. Each cell's press, release and click events call back into this component to start
 * dragging, snap to a cell, or run the record's action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleAnnounceContainer : MonoBehaviour {
    /// <summary>
    /// Must stay equal to the literal 420 in PlayBannerMoveAnimation, since both describe the same
    /// cell width.
    /// </summary>
    private const float BANNER_CELL = 420;                       // 1つのバナーの表示域

    private const float BANNER_SCROLL_INTERVAL = 5.5f;           // スクロールの間隔（秒）
    
    private GameObject      mBannerBase;
    private GameObject      mDotBase;

    private Transform       mBannerGrid;
    private Transform       mDotGrid;

    private TweenPosition   mBannerTween;                        // バナーの動きを制御するTween
    /// <summary>
    /// Never wrapped, so it can grow past the banner count or go negative; every dot lookup goes
    /// through UnsignedMod.
    /// </summary>
    private int             mNowIndex;                           // 現在表示されているバナーのインデックス
    /// <summary>
    /// Count of ordered records, which is also the dot count; mBannerList holds twice as many cells
    /// when this is 2.
    /// </summary>
    private int             mBannerDotNum;
    /// <summary>
    /// Seconds since the last auto-scroll or release; zeroed by both.
    /// </summary>
    private float           mBannerTweenTimer;                   // スクロール用のカウント：0

    private Transform                 mFirstBanner;                        // 最初のバナー
    private Transform                 mLastBanner;                         // 最後のバナー
    /// <summary>
    /// With two records the list holds four cells named 0 to 3, giving a neighbour on each side of
    /// the visible cell.
    /// </summary>
    private List<GameObject>          mBannerList;                         // バナーリスト  ※「ぬるっ」という動きを実現するために同じ要素を2つ用意する
    private UIScrollView              mParentScrollView;

    private bool    mIsCheckScroll;
    private bool    mIsDrag;
    /// <summary>
    /// Screen-pixel x of the pointer, refreshed every drag frame; RepositionBanner compares it with
    /// the release position to get the last movement direction.
    /// </summary>
    private float   mBeforeX;
    private float   mBeforeY;
    private float   mScreenRate = 1.0f;                      // 画面解像度
    /// <summary>
    /// Grid x from the previous frame; Update only recentres the grid when this equals the current
    /// x, i.e. when no tween or drag moved it.
    /// </summary>
    private float   mPrevGridPosX;
    private IList<MTitleAnnounceBannerDto> mMTitleAnnounceDtoList;

    void Start () {
        // Pointer deltas in pixels are multiplied by this to become local units; a 1708-pixel-tall
        // screen gives 0.5, so a 100-pixel drag moves the grid 50 units.
        mScreenRate = (float)854 / (float)Screen.height;

        mBannerGrid    = this.transform.Find("BannerGrid");
        mBannerTween   = mBannerGrid.GetComponent<TweenPosition>();

        mBannerBase    = mBannerGrid.Find("BannerBase").gameObject;
        mDotGrid       = this.transform.Find("DotGrid");
        mDotBase       = mDotGrid.Find("DotBase").gameObject;

        IList<MTitleAnnounceBannerDto> announceList = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
        // Leaving here keeps mBannerDotNum at 0, so Update and the Show methods do nothing.
        if (announceList == null) {
            return;
        }

        mMTitleAnnounceDtoList =  BannerSort(announceList);
        mBannerDotNum = mMTitleAnnounceDtoList.Count;

        if (mBannerDotNum == 0) {
            return;
        }

        mBannerList = new List<GameObject>();
        for (int i=0; i<mBannerDotNum; i++) {
            mBannerList.Add(CreateBanner(i, mMTitleAnnounceDtoList[i].ImgUrl, true));
        } 
        // The copies get names 2 and 3 and no dots; taps on them map back through index %
        // mBannerDotNum.
        if (mBannerDotNum == 2) {
            for (int i=0; i<mBannerDotNum; i++) {
                mBannerList.Add(CreateBanner(i + 2, mMTitleAnnounceDtoList[i].ImgUrl, false));
            }
        }
        // The templates are moved out of the grid before Reposition so only the created cells are
        // laid out.
        mBannerBase.transform.parent = this.transform;
        mDotBase.transform.parent = this.transform;
        mBannerBase.SetActive(false);
        mDotBase.SetActive(false);

        mBannerGrid.GetComponent<UIGrid>().Reposition();

        ShowFirstBanner();
    }
    
    /// <summary>
    /// Puts the record with TutorialId 1 first when the tutorial is flagged for display, at least
    /// six days have passed since it was shown and the title isn't purchased; otherwise it goes
    /// last. For [T, B, C] that gives [T, B, C] or [B, C, T]. Only the last TutorialId 1 record is
    /// kept, and if every record is a tutorial one and it goes last, the result is empty.
    /// </summary>
    IList<MTitleAnnounceBannerDto> BannerSort(IList<MTitleAnnounceBannerDto> announceBannerList) {
        if (announceBannerList.Count == 1) {
            return announceBannerList;
        }

        IList<MTitleAnnounceBannerDto> rtnList  = new List<MTitleAnnounceBannerDto>(announceBannerList.Count);

        IList<MTitleAnnounceBannerDto> normalList = new List<MTitleAnnounceBannerDto>(announceBannerList.Count);

        MTitleAnnounceBannerDto tutorialBannerDto = null;

        bool isSeveralBanner = false;

        if (UserDao.GetDtoTutorialDisplay(TutorialType.TitleSceneBanner, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1))) {

            //チュートリアルを表示する為にチュートリアル更新
            if (UserDao.GetShowTutorialTitleDate(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)).AddDays(6) <= System.DateTime.Today && UserDao.isTitlePurchase(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)) == false){
                isSeveralBanner = true;
            }
            
            if(isSeveralBanner == false){
                // The tutorial record is updated only when the tutorial banner is placed last.
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneBanner, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
            }

        }
        
        bool isTutorialData = false;

        foreach (MTitleAnnounceBannerDto announceBanner in announceBannerList) {
            if (announceBanner.TutorialId == 1) {
                isTutorialData = true;
                tutorialBannerDto =  announceBanner;
            } else {
                normalList.Add(announceBanner);
            }
        }

        if (isTutorialData) {
            if(isSeveralBanner){
                rtnList.Add(tutorialBannerDto);
            }
            for (int i=0; i< normalList.Count; i++) {
                rtnList.Add(normalList[i]);
                if(!isSeveralBanner && (normalList.Count - 1) ==  i){
                    rtnList.Add(tutorialBannerDto);
                }
            }
        } else {
            rtnList = normalList;
        }

        return rtnList;
    }
    
    void Update () {
        // A single banner never scrolls or wraps.
        if (mBannerDotNum <= 1) {
            return;
        }

        if (mIsDrag) {
            // ドラッグ中
            float localDistanceX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
            mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + localDistanceX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
            mBeforeX = Input.mousePosition.x;

        } else {
            // タップしていない場合は一定間隔で次のバナーへスクロールする
            this.mBannerTweenTimer = this.mBannerTweenTimer + Time.deltaTime;
            // Runs only while not dragging, so holding a banner pauses auto-scroll.
            if (BANNER_SCROLL_INTERVAL < this.mBannerTweenTimer) {
                this.mBannerTweenTimer = 0.0f;
                ShowNextBanner();
            }

        }

        float gridPosX = mBannerGrid.localPosition.x;
        if (mPrevGridPosX == gridPosX) {
            // Once the grid has settled more than 500 cells (210000 units) from the origin, it is
            // shifted 500 cells back toward zero.
            if (gridPosX > (BANNER_CELL * 500)) {
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - (BANNER_CELL * 500), 0.0f, 0.0f);
                mNowIndex = mNowIndex + mBannerList.Count * 500;
            } else if (gridPosX < -(BANNER_CELL * 500)) {
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + (BANNER_CELL * 500), 0.0f, 0.0f);
                mNowIndex = mNowIndex - mBannerList.Count * 500;
            }
        }
        mPrevGridPosX = gridPosX;
        
        // Strip length; any cell whose on-screen x passes half of it is moved a full strip to the
        // other side. With three cells (1260) and grid x -1200, the cell at 420 sits at -780,
        // below -630, so it moves to 1680 and shows at 480.
        float rearrangement = BANNER_CELL * mBannerList.Count;
        foreach (GameObject banner in mBannerList) {
            float newX = banner.transform.localPosition.x + gridPosX;
            if (newX > 0.5f * rearrangement) {
                banner.transform.localPosition = new Vector3(banner.transform.localPosition.x - rearrangement, 0, 0);
            } else if (newX < -0.5f * rearrangement) {
                banner.transform.localPosition = new Vector3(banner.transform.localPosition.x + rearrangement, 0, 0);
            }
        }
    }

    /** <summary>最初のバナー選択時に呼び出される</summary> */
    void ShowFirstBanner() {
        if (mBannerDotNum <= 0) {
            return;
        }
        // With mNowIndex still 0, this highlights dot 0.
        TweenColor nextTween    = GetDotGridTween(mNowIndex);
        nextTween.ResetToBeginning();
        nextTween.PlayForward();
    }

    /** <summary>次のリボン表示する為に操作する・呼び出し側からタイマーで呼び出される。</summary> */
    void ShowNextBanner() {
        if (mBannerDotNum <= 0) {
            return;
        }
        // Derived from the grid position, not mNowIndex, so a call mid-tween still lands on a
        // whole cell: x = -900 gives floor(2.14) + 1 = 3.
        int nextIndex       = (int)Mathf.Floor(-1 * mBannerGrid.localPosition.x / BANNER_CELL) + 1;

        PlayBannerMoveAnimation(nextIndex, 0.5f);
    }

    /** <summary>再配置の為にリボン表示を操作する</summary> */
    void RepositionBanner() {
        if (mBannerDotNum <= 0) {
            return;
        }

        // A bias of 0.1 or 0.9 before flooring means a drag of more than a tenth of a cell (42
        // units) in either direction changes the cell, and a plain tap stays put.
        float mX = 0.1f;
        
        float nowScreenPosX = Input.mousePosition.x;

        // Equal positions count as a rightward move.
        if(mBeforeX > nowScreenPosX){
            mX = 0.9f;
        }
    
        // Starting at cell 1 (x = -420): dragging left to -470 gives floor(0.9 + 1.119) = 2;
        // dragging right to -370 gives floor(0.1 + 0.881) = 0.
        int nextIndex       = (int)Mathf.Floor(mX - mBannerGrid.localPosition.x / BANNER_CELL);

        PlayBannerMoveAnimation(nextIndex, 0.2f);
    }

    void PlayBannerMoveAnimation(int nextIndex, float animDuration) {
        // Target x is always a whole cell, so the grid settles on cell boundaries; y and z are
        // kept.
        int moveDistance            = nextIndex * -420;
        this.mBannerTween.duration  = animDuration;
        this.mBannerTween.from      = mBannerGrid.localPosition;
        this.mBannerTween.to        = new Vector3(moveDistance, this.mBannerGrid.localPosition.y, this.mBannerGrid.localPosition.z);
        this.mBannerTween.ResetToBeginning();
        this.mBannerTween.PlayForward();

        // 次に表示するDotを拡大アニメーションさせる
        TweenColor beforeTween  = GetDotGridTween(mNowIndex);
        TweenColor nextTween    = GetDotGridTween(nextIndex);
        // Cells that share a dot, such as 0 and 2 with two records, leave the highlighted dot
        // alone.
        if (beforeTween != nextTween) {
            beforeTween.PlayReverse();
            nextTween.ResetToBeginning();
            nextTween.PlayForward();
        }

        // Must run after the dot lookup above, which still needs the old index.
        mNowIndex   = nextIndex;
    }

    TweenColor GetDotGridTween(int index) {
        // Dots are found by the names given in CreateBanner.
        int mod     = UnsignedMod(index, mBannerDotNum);
        return mDotGrid.Find(mod.ToString()).GetComponent<TweenColor>();
    }

    int UnsignedMod(int a, int b) {
        // Floor-based, so negative indexes wrap upward: -1 with 3 gives -1 - (-1 × 3) = 2. Callers
        // ensure b is not zero.
        return a - (int)Mathf.Floor((float)a / (float)b) * b;
    }

    GameObject CreateBanner(int index, string imagePath, bool createDotFlag) {
        GameObject bunnerObject = Instantiate(mBannerBase, mBannerGrid);
        bunnerObject.name = index.ToString();

        if (index == 0) {
            mFirstBanner = bunnerObject.transform;
        } else {
            mLastBanner = bunnerObject.transform;
        }

        // The cell's index is passed to OnTapBanner as its parameter.
        EventDelegate ed = new EventDelegate (this, "OnTapBanner");
        ed.parameters [0].value = index;
        UIEventTrigger eventTrigger = bunnerObject.GetComponent<UIEventTrigger> ();
        eventTrigger.onClick.Add (ed);

        // Press and release drive dragging and snapping for every cell, duplicates included.
        EventDelegate start = new EventDelegate (this, "OnPressBanner");
        eventTrigger.onPress.Add (start);
        EventDelegate end = new EventDelegate (this, "OnReleaseBanner");
        eventTrigger.onRelease.Add (end);

        if (createDotFlag) {
            Instantiate(mDotBase, mDotGrid).name = index.ToString();
        }

        StartCoroutine(
            CommonWebRequest.Texture(
                imagePath,
                (texture) => {
                    // When the download finishes, the loading indicator is hidden and the texture
                    // fades in via its TweenAlpha.
                    bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
                    bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                    bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                },
                0,
                0
            )
        );

        return bunnerObject;
    }
    public void OnTapBanner(int index) {
        // Maps duplicate cells back to their record: cell 3 with two records gives record 1.
        MTitleAnnounceBannerDto announceBanner = mMTitleAnnounceDtoList[index % mBannerDotNum];
        
        EventLogDao.SetBannerRoute(EventLogDao.ROUTE_TITLE_ANNOUNCE_CONTAINER);
        EventLogDao.SetBannerImageUrl(announceBanner.ImgUrl);
                
        if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.SCENE) {
            // Names not listed do nothing; "TitleListScene" opens the SearchTop scene.
            switch (announceBanner.ActionData) {
                case "HomeScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                    break;
                case "MyPageScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                    break;
                case "BookshelfScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                    break;
                case "TitleListScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                    break;
            }
                
        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.STORY_PLAY) {
            int scenarioId = System.Convert.ToInt32(announceBanner.ActionData);
            // Only positive scenario IDs are stored and played.
            if (0 < scenarioId) {
                SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
            }

        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.TITLE_PAGE) {
            // Replaces the title ID that Start and BannerSort read from session data; int.Parse
            // throws on non-numeric data.
            SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(announceBanner.ActionData));
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));

        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.GSTORY_POPUP) {
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
            int gstoryId = int.Parse(announceBanner.ActionData);
            ShowPopupStoryDetail(gstoryId);

        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.WEB_BROWSER) {
            Application.OpenURL(announceBanner.ActionData);

        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.WEB_VIEW) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(announceBanner.ActionData);

        } else if (announceBanner.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.CAMPAIGN_PAGE) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignListPopup") , () => {}).GetComponent<CampaignListPopup>().ShowCampaignListPopup();
            //会員登録ポップアップ用キャンペーン追加
            if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(SolteDor.VCPermanentData.GetData("NEW_DISPLAY_CAMPAIGN")) == 1) {
                SolteDor.VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
            }
        }
    }

    public void ShowPopupStoryDetail(int gstoryId){
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /** <summary>ドラッグ開始時に呼び出される</summary> */
    public void OnPressBanner() {
        mIsDrag      = true;
        mBeforeX     = Input.mousePosition.x;
        mBeforeY     = Input.mousePosition.y;
        // Stops any running grid tween so it doesn't overwrite the drag offsets Update applies.
        mBannerTween.enabled    = false;
    }

    /** <summary>ドラッグ終了・タップ終了時に呼び出される</summary> */
    public void OnReleaseBanner() {
        mIsDrag              = false;
        // Gives a full 5.5 seconds after release before the next auto-scroll.
        mBannerTweenTimer    = 0.0f;
        // Runs while mBeforeX still holds the last drag-frame position, which sets the snap
        // direction.
        RepositionBanner();
    }
}
