/*
 * Builds one home-screen section of bundle banners from the full bundle master list. Exactly one
 * bundle selects the single "mono" layout and its own template, and sets bundleBannerFlag so that
 * CreateBanner also fills the caption. Any other count, or a missing list, uses the table layout.
 * At most two banners are cloned. Clicks are bound by method name to ShowPopupBundleDetail, which
 * opens a bundle's detail popup, and to ShowPopupBundleSeeMore for the More button. SetHomeBanner
 * must run before CreateBanner because it sets both the template field and the flag.
 */
using UnityEngine;

public class BundleContainer : IHomeBanner
{
	[SerializeField] private GameObject mStoryBannerBase;
	[SerializeField] private GameObject mStoryBannerMonoBase;

    /// <summary>
    /// Set only in the single-bundle case and read by CreateBanner to decide whether the caption
    /// text is written.
    /// </summary>
    private bool bundleBannerFlag;

    void Awake()
	{
	}

	void Update()
	{
	}

	public void SetHomeBanner( int layoutId, int popupId, string displayLabel, string IconImageUrl)
	{
        // A missing DAO yields a null list, which the table layout handles after the header setup.
        var masterBundleList = MasterDao.MBundleDao == null ? null : MasterDao.MBundleDao.GetDtoList();
        GameObject storyBanner;
        // With exactly one bundle, the mono template replaces mStoryBannerBase for the rest of
        // this object's life, so CreateBanner clones the mono banner.
        if (masterBundleList != null  && masterBundleList.Count == 1) {
            transform.Find("BundleBannerTable").gameObject.SetActive(false);
            storyBanner = transform.Find("BundleBannerMono").gameObject;
            mStoryBannerBase = mStoryBannerMonoBase;
            bundleBannerFlag = true;
        } else {
            transform.Find("BundleBannerMono").gameObject.SetActive(false);
            storyBanner = transform.Find("BundleBannerTable").gameObject;
        }

        if (displayLabel != "") {
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        } else {
            transform.Find("ContentHeader").gameObject.SetActive(false);
        }

        // 1行目共通見出しアイコンを表示
        if (IconImageUrl != string.Empty) {
            // The header icon becomes a runtime UITexture of 22x22, filled when LazyLoadTexture
            // calls back, and the original UISprite is disabled.
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Icon) => {
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        // The null check comes after the header setup, so the header label and icon are still
        // applied when there is no bundle data.
        if (masterBundleList == null) {
            Debug.LogError("bundleList is null");
            return;
        }

        int index = 0;
        // Only the first two bundles get banners. The loop keeps running but creates nothing more.
        int bannerShowCount = 2;
        foreach (MBundleDto mBundleDto in masterBundleList)
        {
            if (index < bannerShowCount) {
                CreateBanner(index, mBundleDto, storyBanner);
                index++;
            }
        }

        // The BannerBase child is moved onto this object and hidden, so it does not stay in the
        // grid with the clones.
        var bannerBase = storyBanner.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
		bannerBase.transform.parent = transform;
		bannerBase.SetActive(false);
        // With no banners, the More button and the anchors are never set up.
        if (index <= 0) {
            return;
        }

        var eventObject = transform.Find("MoreStory/Label").gameObject;
        // The parameter order, layoutId then popupId, must match ShowPopupBundleSeeMore.
        var seeMoreEvent = new EventDelegate(this, "ShowPopupBundleSeeMore");
        seeMoreEvent.parameters[0].value = layoutId;
        seeMoreEvent.parameters[1].value = popupId;
        eventObject.GetComponent<UIEventTrigger>().onClick.Add(seeMoreEvent);

        // In the mono layout the count is 1, so the More button never appears there.
        if (masterBundleList.Count > bannerShowCount) {
            transform.Find("MoreStory").gameObject.SetActive(true);
        }

        var uiWidget = transform.GetComponent<UIWidget>();
        uiWidget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.leftAnchor.relative = 0.5f;
        uiWidget.leftAnchor.absolute = 0;
        uiWidget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.rightAnchor.relative = 0.5f;
        uiWidget.rightAnchor.absolute = 0;
        uiWidget.ResetAnchors();
        uiWidget.UpdateAnchors();
	}

    private void CreateBanner(int index, MBundleDto mBundleDto, GameObject layoutTable)
    {
        var bundleId = mBundleDto.BundleId;
        var imageUrl = mBundleDto.ImgUrl;
        var mainTitle = mBundleDto.Name;
        var mainDescription = mBundleDto.Label;
        var description = mBundleDto.Caption;

		var table = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
		var bunnerObject3 = Instantiate(mStoryBannerBase, table) as GameObject;
        // Names are two-digit, so index 0 gives "01" and index 1 gives "02".
        bunnerObject3.name = (index + 1).ToString("00");

        bunnerObject3.transform.Find("Bundle").GetComponent<UILabel>().text = mainTitle;

        var captionLabel = bunnerObject3.transform.Find("CaptionLabel").GetComponent<UILabel>();
        // In the table layout the caption is not written, so the template's own caption text
        // remains.
        if (bundleBannerFlag) {
            captionLabel.text = description;
        }

        var displayLabel = bunnerObject3.transform.Find("DisplayLabel").gameObject;
        // The DisplayLabel badge appears only when the bundle's Label is non-empty.
        if (!string.IsNullOrEmpty(mainDescription)) {
            displayLabel.SetActive(true);
            displayLabel.transform.Find("Label").GetComponent<UILabel>().text = mainDescription;
        } else {
            displayLabel.SetActive(false);
        }

        var eventDelegate = new EventDelegate(this, "ShowPopupBundleDetail");
        eventDelegate.parameters[0].value = bundleId;
        bunnerObject3.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // 画像セット
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (texture) => {
            // The loading marker is hidden and the fade-in is started only when the image callback
            // fires.
            bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject3.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        var shadow = bunnerObject3.transform.Find("Shadow").gameObject;

        // ShowPopupBundleDetail reads this HomeLayoutBannerItem from the clicked object through
        // UIEventTrigger.current.
        bunnerObject3.AddComponent<HomeLayoutBannerItem>().Init(mBundleDto, this, HomeSceneController.E_HomeLayoutType.bundleLayoutType);
    }

	public void ShowPopupBundleDetail(int bundleId)
	{
		Debug.Log("CLICK.BUNDLEID:" + bundleId);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto ,UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		var popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"));
		popupObject.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
	}

    public void ShowPopupBundleSeeMore(int layoutId, int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutId:" + layoutId);
        var popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"));
        // The third argument is passed as null.
        popupObject.GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(layoutId ,popupId ,null);
    }
}
