/*
 * Builds a vertical list of daily-free banners, one banner and one indicator dot per DTO, cloned
 * from hidden templates inside BannerGrid and DotGrid. SetBanner is the entry point. It finds the
 * grids and templates and creates every banner through CreateBanner. It then fills the header,
 * moves the templates aside and hides them, stretches the bottom margin to the banner count, and
 * restarts the first dot's colour tween. Each banner loads its artwork and a confirm image
 * asynchronously, and a tap on either opens the daily-free popup through OnTapBanner.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DailyFreeContainer : IHomeBanner
{

    const float BANNER_CELL = 455;
    const float BANNER_SCROLL_INTERVAL = 5.5f;

    GameObject mBannerBase;
    GameObject mDotBase;

    Transform mBannerGrid;
    Transform mDotGrid;

    TweenPosition mBannerTween;

    int mNowIndex;
    int mBannerDotNum;                              // バナー及びインジケーターの総数

    float mBannerTweenTimer;                        // バナーの移動アニメーションの経過時間

    List<GameObject> mBannerList;                 // バナーのリスト
    float mScreenRate = 1f;                       // 画面の比率

    UIScrollView mParentScrollView;               // フィルタボタンのスクロールビュー
    bool mIsCheckScroll;
    float mTotalX;
    float mTotalY;
    bool mIsDrag;
    float mBeforeX;
    float mBeforeY;

    float mPrevGridPosX;

    void Start()
    {
    }

    void Update()
    {
    }

    void ShowFirstBanner()
    {
        // GetDotGridTween divides by mBannerDotNum, so this guard keeps the modulo from ever
        // running with zero banners.
        if (mBannerDotNum <= 0)
        {
            return;
        }

        // With mNowIndex at its default of 0 this targets the dot named "0"; ResetToBeginning
        // makes the tween replay from its start even if it already ran.
        TweenColor tweenColor = GetDotGridTween(mNowIndex);
        tweenColor.ResetToBeginning();
        tweenColor.PlayForward();
    }

    TweenColor GetDotGridTween(int index)
    {
        // Wraps any index, negatives included, into 0..count-1 so it matches a dot name given by
        // CreateBanner; with 3 dots, -1 maps to "2" and 4 maps to "1".
        int num = UnsignedMod(index, mBannerDotNum);
        TweenColor component = mDotGrid.Find(num.ToString()).GetComponent<TweenColor>();
        return component;
    }

    int UnsignedMod(int a, int b)
    {
        // Floor-based modulo whose result takes the sign of b, unlike %: a=-1, b=3 gives
        // floor(-0.33) = -1, so -1 - (-3) = 2, where -1 % 3 is -1.
        return a - (int)Mathf.Floor((float)a / (float)b) * b;
    }

    GameObject CreateBanner(int index, DailyFreeListDto bannerDto, NewDailyFreeInfoDto newBannerDto, bool createDotFlag)
    {
        // Named by its index, like the dot of the same index, which is how GetDotGridTween later
        // finds the dot.
        GameObject bunnerObject = GameObject.Instantiate(mBannerBase, mBannerGrid);

        bunnerObject.name = index.ToString();

        // タップ
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapBanner");
        // NGUI finds OnTapBanner on this object by the name string and passes parameter 0 as its
        // DailyFreeListDto argument, so the name and signature must match.
        eventDelegate.parameters[0].value = bannerDto;
        bunnerObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // A separate delegate on the TextureConfirm child makes tapping the confirm image open the
        // same popup.
        EventDelegate eventDelegateConfirm = new EventDelegate(this, "OnTapBanner");
        eventDelegateConfirm.parameters[0].value = bannerDto;
        bunnerObject.transform.Find("TextureConfirm").GetComponent<UIEventTrigger>().onClick.Add(eventDelegateConfirm);

        if (createDotFlag)
        {
            // ドット
            GameObject dotObject = GameObject.Instantiate(mDotBase, mDotGrid);
            dotObject.name = index.ToString();
        }

        // 背景画像
        StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
        {
            // Runs when the download finishes, possibly frames later: hides the loading indicator,
            // shows the texture and starts its fade-in.
            bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }));

        string url = HomeFreeLayoutDao.GetDailyFreeMeetImage(bannerDto.IsCharaUpdateFlag);
        // 逢った確認
        StartCoroutine(CommonWebRequest.Texture(url, (Texture2D texture) =>
        {
            bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().width = texture.width;
            bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().height = texture.height;

            // Places the image half its own height plus half the banner texture's height down,
            // with integer division; a 60-high image under a 300-high texture lands at -30 - 150 =
            // -180.
            bunnerObject.transform.Find("TextureConfirm").localPosition = new Vector3(0, -(texture.height / 2) - bunnerObject.transform.Find("Texture").GetComponent<UITexture>().height / 2, 0);

            bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("TextureConfirm").GetComponent<TweenAlpha>().enabled = true;
        }));

        //バナーのタップ状態設定
        bunnerObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.dailyFreeLayoutType);
        // Both the banner root and its confirm child carry a HomeLayoutBannerItem, because
        // OnTapBanner reads it from whichever trigger fired.
        bunnerObject.transform.Find("TextureConfirm").gameObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.dailyFreeLayoutType);

        return bunnerObject;
    }

    public void OnTapBanner(DailyFreeListDto bannerDto)
    {
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        // タップした唄のバナーが最初に聞くものかセッション情報に格納
        SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, HomeDao.IsFirstFrag[bannerDto.DailyFreeId]);

        // ポップアップを開く
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup"))
            .GetComponent<DailyFreePopup>().ShowDailyFreePopup(bannerDto.DailyFreeId);
    }

    public void SetBanner(
        string displayLabel,
        string IconImageUrl,
        NewDailyFreeInfoDto newDailyFreeDto,
        IList<DailyFreeListDto> dailyFreeListDto)
    {
        // Ratio of an 854-unit reference height to the real screen height; a 1708-pixel screen
        // gives 0.5.
        mScreenRate = 854f / Screen.height;

        mBannerGrid = this.transform.Find("BannerGrid");
        mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
        mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
        mDotGrid = this.transform.Find("DotGrid");
        mDotBase = mDotGrid.Find("DotBase").gameObject;

        // バナー
        IList<DailyFreeListDto> dailyFreeList = dailyFreeListDto;

        // A null list logs an error and an empty one returns silently; in both cases the header is
        // left unfilled.
        if (dailyFreeList == null)
        {
            Debug.LogError("dailyFreeList is null");
            return;
        }
        mBannerDotNum = dailyFreeList.Count;
        if (mBannerDotNum == 0)
        {
            return;
        }
        // 作成したバナーをリストに格納する
        this.mBannerList = new List<GameObject>();
        int index = 0;
        // デイリーフリー一覧
        for (var i = 0; i < mBannerDotNum; ++i)
        {
            // createDotFlag is true on every call here, so each banner gets a matching dot.
            this.mBannerList.Add(this.CreateBanner(index, dailyFreeList[i], newDailyFreeDto, true));
            index += 1;
        }
        mBannerDotNum = this.mBannerList.Count;

        // ヘッダー
        if (displayLabel != "")
        {
            this.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        }
        else
        {
            this.transform.Find("ContentHeader").gameObject.SetActive(false);
        }
        if (IconImageUrl != string.Empty)
        {
            // The icon gets a new UITexture fed by LazyLoadTexture at a fixed 22 by 22, and its
            // UISprite is disabled so only the loaded image shows.
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            // Iconの画像取得
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Icon) =>
            {
                this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        // NGUIの子にしない
        mBannerBase.transform.parent = this.transform;
        // Reparenting the templates out of the grids leaves only the numbered clones as grid
        // children.
        mDotBase.transform.parent = this.transform;

        // 非表示
        mBannerBase.SetActive(false);
        mDotBase.SetActive(false);

        if (dailyFreeList.Count > 1)
        {
            // 166 units down plus 206 per banner after the first; three banners give -166 - 412 =
            // -578. With one banner the prefab position stays.
            gameObject.transform.Find("Margin").localPosition = new Vector3(0, -166 - 206 * (dailyFreeList.Count - 1), 0);
        }
        // Runs after all dots exist, since the tween is looked up by dot name.
        ShowFirstBanner();
    }

    public void OnHelpButton()
    {
        // webviewのURLがnullならreturn
        if (HomeFreeLayoutDao.DailyFreeHelpUrl.Length <= 0)
        {
            return;
        }
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"))
            .GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.DailyFreeHelpUrl);
    }
}
