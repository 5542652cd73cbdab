using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryContainer : IHomeBanner
{
    [SerializeField] private GameObject mStoryBannerBase;
    private float mScreenRate = 1.0f;

    private bool mIsDrag = false; // ドラッグ中フラグ

    private float mBeforeX; // 1フレーム前の入力位置(X座標)
    private float mBeforeY;

    private UIScrollView mParentScrollView;


    private bool mIsCheckScroll = false;

    private float mTotalX;
    private float mTotalY;

    private GameObject currentScrollObj = null;
    private Transform bGrid;
    private float mStartX;
    private float mEndX;

    private TweenPosition mBannerTween;


    private const float BANNER_CELL = 160;
    private const float BANNER_SCROLL_INTERVAL = 5.5f;


    private float tapStartX;

    private const int MaxDisplayCount = 6;

    private string headerLabel = "";

    private void Awake()
    {
        // 端末縦幅の基準解像度の差(854)を求める
        mScreenRate = 854f / Screen.height;
        // 親スクロールビューの取得
        mParentScrollView = GameObject.Find("UIRoot/MainCamera/ScrollPanel").GetComponent<UIScrollView>();
    }

    private void Update()
    {
        if (currentScrollObj == null)
        {
            return;
        }

        // マウスの位置から、画面の解像度の差を考慮して距離を求める。
        float deltaX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
        mBeforeX = Input.mousePosition.x;
        mTotalX += deltaX;

        if (mIsCheckScroll)
        {
            // 横にスワイプしているか判定
            float deltaY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
            mBeforeY = Input.mousePosition.y;
            mTotalY += deltaY;

            if (Mathf.Abs(mTotalX) >= 10f)
            {
                mIsCheckScroll = false;
            }
            else if (Mathf.Abs(mTotalY) >= 10f)
            {
                mIsDrag = false;
                mIsCheckScroll = false;
                OnReleaseBanner(currentScrollObj);
                return;
            }
            else
            {
                return;
            }
        }


        if (mIsDrag == true)
        {
            mParentScrollView.enabled = false;
            if (bGrid.localPosition.x >= mEndX && bGrid.localPosition.x <= mStartX)
            {
                bGrid.localPosition = new Vector3(bGrid.localPosition.x + deltaX, bGrid.localPosition.y, bGrid.localPosition.z);
            }
        }
    }

    // ディスプレイ更新処理
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl , IList<MHomeLayoutBannerDto> bannerList)
    {
        GameObject StoryBannerTable = transform.Find("StoryBannerTable").gameObject;


        headerLabel = displayLabel;
        if (headerLabel != "")
        {
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = headerLabel;
        }
        else
        {
            transform.Find("ContentHeader").gameObject.SetActive(false);
        }
        if (IconImageUrl != string.Empty)
        {
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>(); ;
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) =>
            {
                transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        
        // オススメ取得
        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
        if (name == "Recommend")
        {
            List<int> RECCOMEND_DATA = new List<int>();
            RECCOMEND_DATA = PrefsCustomData.Get("RECCOMEND_DATA");
            if (RECCOMEND_DATA == null || RECCOMEND_DATA.Count == 0)
            {
                Destroy(mStoryBannerBase);
                Destroy(StoryBannerTable.transform.Find("BannerPanel").gameObject);
                return;
            }
            RECCOMEND_DATA.Reverse();
            foreach (int i in RECCOMEND_DATA)
            {
                var homeLayoutBannerDto = new Dictionary<string, object> {
                    {"hlid", 0},
                    {"tid", 0},
                    {"gsid", i},
                    {"sort", 0}
                };
                homeLayoutBannerList.Add(new MHomeLayoutBannerDto(homeLayoutBannerDto));
            }
        }
        else
        {
            homeLayoutBannerList = bannerList;
        }
        
        if (homeLayoutBannerList == null)
        {
            Debug.LogError("homeLayoutBannerList is null");
            return;
        }

        int createBannerCount = 0;
        int layoutBannerMaxSize = 3;
        bool isCenter = false;
        if (homeLayoutBannerList.Count <= layoutBannerMaxSize)
        {
            isCenter = true;
        }
#if UNITY_WEBGL
        layoutBannerMaxSize = MaxDisplayCount;
#endif

        foreach (MHomeLayoutBannerDto homeLayoutBannerDto in homeLayoutBannerList)
        {
            if (MasterDao.MGstoryDao.GetDto(homeLayoutBannerDto.GstoryId) == null)
            {
                continue;
            }

            if (MasterDao.MTitleDao.GetDto(MasterDao.MGstoryDao.GetDto(homeLayoutBannerDto.GstoryId).TitleId) == null)
            {
                continue;
            }

            if (createBannerCount >= MaxDisplayCount)
            {
                break;
            }

            CreateBanner3(createBannerCount, homeLayoutBannerDto, StoryBannerTable, isCenter);
            createBannerCount++;
        }

        GameObject baseObject3 = StoryBannerTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
        baseObject3.transform.parent = this.transform;
        baseObject3.SetActive(false);

        if (createBannerCount <= 0)
        {
            return;
        }

        GameObject Label = transform.Find("MoreStory/Label").gameObject;
        EventDelegate EventDeltMoreStory = new EventDelegate(this, "ShowPopupSeeMore");
        EventDeltMoreStory.parameters[0].value = layoutType;
        EventDeltMoreStory.parameters[1].value = layoutId;
        EventDeltMoreStory.parameters[2].value = homeLayoutBannerList;
        EventDeltMoreStory.parameters[3].value = popupId;

        Label.GetComponent<UIEventTrigger>().onClick.Add(EventDeltMoreStory);

        if (homeLayoutBannerList.Count > layoutBannerMaxSize)
        {
            transform.Find("MoreStory").gameObject.SetActive(true);
        }

        var uiwidget = this.transform.GetComponent<UIWidget>();
        uiwidget.leftAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        uiwidget.leftAnchor.relative = 0.5f;
        uiwidget.leftAnchor.absolute = 0;
        uiwidget.rightAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        uiwidget.rightAnchor.relative = 0.5f;
        uiwidget.rightAnchor.absolute = 0;
        uiwidget.ResetAnchors();
        uiwidget.UpdateAnchors();
    }

    private void CreateBanner3(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable, bool isCenter)
    {
        int gStoryId = homeLayoutBannerDto.GstoryId;
        int TitleId = MasterDao.MGstoryDao.GetDto(gStoryId).TitleId;
        string storyImgUrl = MasterDao.MGstoryDao.GetDto(gStoryId).ImgUrl;
        string titleImgUrl = MasterDao.MTitleDao.GetDto(TitleId).ImgUrl;
        string storyName = MasterDao.MGstoryDao.GetDto(gStoryId).Name;
        Color color = MasterDao.MTitleDao.GetDto(TitleId).BgColor1;
        Color nametextcolor = GetColor("#0E143AFF");  //文字色
        bool isNew = MasterDao.MGstoryDao.GetDto(gStoryId).NewStoryFlag;

        // バナー表示
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        Transform gridTransform = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
        if (isCenter)
        {
            gridTransform.localPosition = Vector3.zero;
            gridTransform.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Center;
        }
        GameObject bunnerObject3 = Instantiate(mStoryBannerBase, gridTransform);
        bunnerObject3.name = (index + 1).ToString("00");

        // story名
        var storyLabel = bunnerObject3.transform.Find("Story").GetComponent<UILabel>();
        storyLabel.text = storyName;
        storyLabel.color = nametextcolor;
        storyLabel.effectColor = nametextcolor;

        // NEWフラグ表示
        bunnerObject3.transform.Find("NewBand").gameObject.SetActive(isNew);

        // イベンドトリガー設定
        EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
        eventDelegate.parameters[0].value = gStoryId;
        UIEventTrigger uiEventTrigger = bunnerObject3.GetComponent<UIEventTrigger>();
        uiEventTrigger.onClick.Add(eventDelegate);

        if (!isCenter)
        {
            // ドラック終了イベント追加
            EventDelegate eventPressDelegate = new EventDelegate(this, "OnPressBanner");
            eventPressDelegate.parameters[0].value = layoutTable.transform.Find("BannerPanel/BannerGridPanel").gameObject;
            uiEventTrigger.onPress.Add(eventPressDelegate);

            EventDelegate eventReleaseDelegate = new EventDelegate(this, "OnReleaseBanner");
            eventReleaseDelegate.parameters[0].value = layoutTable.transform.Find("BannerPanel/BannerGridPanel").gameObject;
            uiEventTrigger.onRelease.Add(eventReleaseDelegate);
        }

        // 画像DLして反映
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(storyImgUrl, (Texture2D texture) =>
        {
            bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject3.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl, (Texture2D texture) =>
        {
            bunnerObject3.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });
        bunnerObject3.transform.Find("Shadow").gameObject.GetComponent<UISprite>().color = color;

        // バナータップ時の演出データを持たせておく
        bunnerObject3.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }

    // ストーリー詳細表示 from タップ
    public void ShowPopupStoryDetail(int gstoryId)
    {
        Debug.Log("CLICK.STORYID:" + gstoryId);

        // タップジョイ
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        EventLogDao.SetStoryDetailRoute(headerLabel);

        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    // SeeMoreのPOPUP表示
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);

        // SeeMoreポップアップを表示するためのフラグ
        SessionData.Set(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 1);
        SessionData.Set(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, layoutId);

        SeeMorePopup popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null).GetComponent<SeeMorePopup>();
        popup.ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, "");
    }

    public void OnPressBanner(GameObject dragScrollObj)
    {
        Transform gridTransform = dragScrollObj.transform.Find("BannerGrid");

        currentScrollObj = dragScrollObj;
        bGrid = currentScrollObj.transform.Find("BannerGrid");
        mBannerTween = bGrid.GetComponent<TweenPosition>();

        mIsDrag = true;
        mIsCheckScroll = true;
        mTotalX = 0f;
        mTotalY = 0f;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;

        tapStartX = Input.mousePosition.x;

        mParentScrollView = dragScrollObj.GetComponent<UIDragScrollView>().scrollView;
        dragScrollObj.GetComponent<UIDragScrollView>().scrollView = null;
        foreach (Transform childTransform in gridTransform)
        {
            UIDragScrollView childScript = childTransform.GetComponent<UIDragScrollView>();
            childScript.scrollView = mParentScrollView;
        }



        mStartX = -BANNER_CELL - 6.5f;

        if (gridTransform.childCount > 3)
        {
            mEndX = (gridTransform.childCount - 2) * gridTransform.GetComponent<UIGrid>().cellWidth * -1;
        }
        else
        {
            mEndX = mStartX;
        }

        if (gridTransform.childCount <= 3)
        {
            mIsDrag = false;
        }
    }



    public void OnReleaseBanner(GameObject dragScrollObj)
    {
        if (dragScrollObj == null)
        {
            return;
        }

        currentScrollObj = dragScrollObj;
        bGrid = currentScrollObj.transform.Find("BannerGrid");

        int baseIndex = Mathf.FloorToInt(bGrid.localPosition.x / -152f);
        float scrollPositionX = 0;

        if (tapStartX < Input.mousePosition.x)
        {
            scrollPositionX = -BANNER_CELL - 6 + 152 * (baseIndex - 1) * -1;
        }
        else
        {
            scrollPositionX = -BANNER_CELL - 6 + 152 * baseIndex * -1;
        }

        if (scrollPositionX < mEndX)
        {
            scrollPositionX = mEndX;
        }
        else if (scrollPositionX > mStartX)
        {
            scrollPositionX = mStartX;
        }

        dragScrollObj.GetComponent<UIDragScrollView>().scrollView = mParentScrollView;
        foreach (Transform childTransform in dragScrollObj.transform.Find("BannerGrid"))
        {
            UIDragScrollView childScript = childTransform.GetComponent<UIDragScrollView>();
            childScript.scrollView = mParentScrollView;
            childScript.scrollView.enabled = true;
        }

        if (Mathf.Abs(tapStartX - Input.mousePosition.x) > 10)
        {
            PlayBannerMoveAnimation(scrollPositionX, 0.2f);
        }
        else
        {
            mParentScrollView.enabled = true;
        }
        mIsDrag = false;
        mIsCheckScroll = false;
    }

    private void PlayBannerMoveAnimation(float toPositionX, float animDuration)
    {
        mBannerTween.duration = animDuration;
        mBannerTween.from = bGrid.localPosition;
        mBannerTween.to = new Vector3(toPositionX, bGrid.localPosition.y, bGrid.localPosition.z);
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();

        currentScrollObj = null;
        bGrid = null;
    }

    // 色付け用の外部関数
    Color GetColor(string colorCode)
    {
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

}
