/*
 * Fills a home-screen section with title banners. SetHomeBanner sets the header label and icon and
 * clones up to two banners into the grid through CreateBanner2. It then hides the grid's template,
 * wires the SEE MORE label to ShowPopupSeeMore with the full list, and anchors the section's width
 * to the parent UITable. Each banner lazily loads its intro image and logo. Clicking a banner
 * stores the title ID and loads TitleScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleContainer : IHomeBanner
{
    /// <summary>
    /// Prefab cloned once for each banner in CreateBanner2.
    /// </summary>
    [SerializeField]
    private GameObject mTitleBannerBase;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    //----------外部から呼ばれるメソッド---------------------
    /**
     * Homeのお知らせバナー
     */
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name,
                                    int popupId,
                                    string IconImageUrl,
                                    IList<MHomeLayoutBannerDto> bannerList)
    {
        GameObject layoutTable = transform.Find("TitleBannerTable").gameObject;

        // ラベル
        if (displayLabel != "")
        {
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        }
        else
        {
            // An empty label hides the whole header, including the icon set up below.
            transform.Find("ContentHeader").gameObject.SetActive(false);
        }
        // アイコン
        if (IconImageUrl != string.Empty)
        {
            // UITexture and LazyLoadTexture are added at runtime. The download callback assigns
            // the texture once it arrives, the size is fixed at 22×22, and the placeholder sprite
            // is turned off.
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>()
                .SetUrl(IconImageUrl, (Texture2D Icon) =>
                {
                    transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
                });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;

        }

        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
        homeLayoutBannerList = bannerList;

        // A null list logs an error and returns after the header is set, before the template is
        // hidden.
        if (homeLayoutBannerList == null)
        {
            Debug.LogError("homeLayoutBannerList is null");
            return;
        }

        int i = 0;
        int MAX = 2;
        // The loop walks the whole list but builds only the first MAX entries. With five entries,
        // i ends at 2. A banner skipped because its title is missing still counts.
        foreach (MHomeLayoutBannerDto homeLayoutBannerDto in homeLayoutBannerList)
        {
            if (i < MAX)
            {
                CreateBanner2(i, homeLayoutBannerDto, layoutTable);
                i++;
            }
        }

        // The template BannerBase is moved out of the grid and disabled, so it no longer sits
        // among the banner clones.
        GameObject baseObj = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
        baseObj.transform.parent = transform;
        baseObj.SetActive(false);

        //何もコンテンツが無かった時、SEE MOREボタンも削除
        if (i <= 0)
        {
            // With no banners, the SEE MORE wiring and width anchoring are skipped.
            return;
        }

        GameObject seeMoreText = transform.Find("MoreStory/Label").gameObject;
        EventDelegate ed = new EventDelegate(this, "ShowPopupSeeMore");
        // Parameters are set by position and must match the order of ShowPopupSeeMore's
        // parameters. The whole list is passed, not only the banners shown.
        ed.parameters[0].value = (int)layoutType;
        ed.parameters[1].value = (int)layoutId;
        ed.parameters[2].value = (IList<MHomeLayoutBannerDto>)homeLayoutBannerList;
        ed.parameters[3].value = popupId;
        seeMoreText.GetComponent<UIEventTrigger>().onClick.Add(ed);
        // The click handler is attached in any case, but MoreStory is shown only past MAX. Three
        // entries show it; two do not.
        if (homeLayoutBannerList.Count > MAX)
        {
            transform.Find("MoreStory").gameObject.SetActive(true);
        }

        //このタイトルの横幅の設定
        UIWidget widget = transform.GetComponent<UIWidget>();
        // Both edges are anchored to the parent UITable at relative 0.5 with no offset.
        // ResetAnchors and UpdateAnchors apply the new targets at once.
        widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;
        widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;
        widget.ResetAnchors();
        widget.UpdateAnchors();


    }

    //----------バナー毎にコンテンツを生成する----------------
    /**
     * コンテンツデータを基に、Home画面にバナーを描画する
     */
    private void CreateBanner2(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable)
    {

        int titleId = (int)homeLayoutBannerDto.TitleId;

        MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(titleId);

        // A title ID with no master record produces no banner.
        if (mTitleDto == null)
        {
            return;
        }

        //ファイル名
        string IntroImgUrl = mTitleDto.IntroImgUrl;
        string ImgUrl = mTitleDto.ImgUrl;

        Transform bannerGridTransform =
            layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");

        GameObject bunnerObject2 =
            Instantiate(mTitleBannerBase, bannerGridTransform) as GameObject;

        // Clones are named by their 1-based position: index 0 becomes "1".
        bunnerObject2.name = (index + 1).ToString();

        //レイアウト1
        GameObject AdSpriteObj = bunnerObject2.transform.Find("AdSprite").gameObject;

        MTitleIntroductionLabelDto mTitleIntroductionLabelDto =
            MasterDao.MTitleIntroductionLabelDao.GetDto(titleId);
        // Without an intro-label record, the AdSprite badge is hidden. With one, its text and
        // background color come from the record.
        if (mTitleIntroductionLabelDto != null)
        {
            AdSpriteObj
                .transform.Find("Label").GetComponent<UILabel>().text =
                mTitleIntroductionLabelDto.Label;

            AdSpriteObj
                .transform.Find("Label").GetComponent<UILabel>().color =
                GetColor("#0E143AFF");

            AdSpriteObj
                .transform.Find("Label").GetComponent<UILabel>().effectColor =
                GetColor("#0E143AFF");

            AdSpriteObj
                .GetComponent<UISprite>().color =
                mTitleIntroductionLabelDto.BgColor;
        }
        else
        {
            AdSpriteObj.SetActive(false);
        }

        //クリック設定
        EventDelegate ed = new EventDelegate(this, "ShowPopupTitleDetail");
        // The title ID is bound as ShowPopupTitleDetail's only parameter.
        ed.parameters[0].value = (int)titleId;
        bunnerObject2.GetComponent<UIEventTrigger>().onClick.Add(ed);

        //画像差し替え
        bunnerObject2.AddComponent<LazyLoadTexture>()
                    .SetUrl(IntroImgUrl, (Texture2D texture) =>
                    {
                        // When the intro image arrives, the loading indicator is hidden, the
                        // texture is set and its TweenAlpha is enabled.
                        bunnerObject2.transform.Find("Loading").gameObject.SetActive(false);

                        bunnerObject2.transform.Find("Texture").GetComponent<UITexture>().mainTexture
                        = texture;

                        bunnerObject2.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                    });

        // A second LazyLoadTexture on the same object loads the logo. A HomeLayoutBannerItem is
        // then added so the click handler can read the banner's data.
        bunnerObject2.AddComponent<LazyLoadTexture>()
                    .SetUrl(ImgUrl, (Texture2D texture) =>
                    {
                        bunnerObject2.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture
                            = texture;
                    });

        //HomeLayoutDtoをセット
        bunnerObject2.AddComponent<HomeLayoutBannerItem>().
            Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.titleLayoutType);

    }
    //クリックされた時呼ばれる
    public void ShowPopupTitleDetail(int titleId)
    {
        Debug.Log("CLICK.TITLEID:" + titleId.ToString());

        // The HomeLayoutBannerItem is read from whichever banner fired the current UIEventTrigger,
        // which is the component added in CreateBanner2.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto,
            UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>()
            );

        //IDを保持しておく
        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));   // タイトル画面へ
    }

    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList,int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType.ToString());
        GameObject seeMorePopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);

        SeeMorePopup popupComponent = seeMorePopup.GetComponent<SeeMorePopup>();
        // The full banner list and popup ID are forwarded to the see-more popup unchanged.
        popupComponent.ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, "");
    }

    /// <summary>
    /// HTMLカラーコードをUnityColor変換
    /// </summary>
    /// <param name="colorCode">HTMLカラーコード</param>
    /// <returns></returns>
    private Color GetColor(string colorCode)
    {
        Color color;
        // The result of TryParseHtmlString is ignored. "#0E143AFF" parses to RGBA bytes 0x0E,
        // 0x14, 0x3A and 0xFF, each divided by 255.
        ColorUtility.TryParseHtmlString(colorCode, out color);

        return color;
    }

}
