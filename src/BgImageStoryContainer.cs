/*
 * Builds one home-screen section that shows a background image with up to three story banners on
 * top of it. The banner entries come from one of two sources. When the section name is
 * "Recommend", they come from story ids stored under the preference key "RECCOMEND_DATA".
 * Otherwise they are the caller's list. Each entry must resolve to a story and its title in master
 * data. The first three that resolve are cloned from mStoryBannerBase by CreateBanner3. Clicks are
 * bound by method name through EventDelegate to ShowPopupStoryDetail and ShowPopupSeeMore, and
 * those open popups. SetHomeBanner stores contentHeaderLabel, which ShowPopupStoryDetail reads
 * later, so the setup must run before any click.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgImageStoryContainer:IHomeBanner
{
	[SerializeField] private GameObject mStoryBannerBase;

    private string contentHeaderLabel;

 

	void Start()
	{

    }

	void Update()
	{

	}

// #ひらがなものがたり追加対応
    public void SetHomeBanner(int layoutId, int layoutType,string displayLabel, string name, string bgImageUrl, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
	{
        // The banner table is found first because the recommend branch and the banner loop both
        // work inside it.
        var storyBanner = transform.Find("StoryBannerTable").gameObject;
        // The label is kept in a field because ShowPopupStoryDetail logs it as the route, and the
        // empty check further down also uses it to shrink the background.
        contentHeaderLabel = displayLabel;
        if (contentHeaderLabel != "") {
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = contentHeaderLabel;
        } else {
            transform.Find("ContentHeader").gameObject.SetActive(false);
        }

        // 1行目共通見出しアイコンを表示
        if (IconImageUrl != string.Empty) {
            // The icon slot gets a UITexture added at runtime, sized 22x22, and its existing
            // UISprite is disabled. The texture is assigned only when LazyLoadTexture calls back.
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Icon) => {
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        // The list built here is replaced by the caller's list in the non-recommend branch. Only
        // the recommend branch fills it.
        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
        //レコメンドかどうか
        if (name == "Recommend") {
            //あなたへのおすすめをプリファレンスから取得
            List<int> gstoryIdArray = new List<int>();
            gstoryIdArray = PrefsCustomData.Get("RECCOMEND_DATA");

            // With no stored ids, the BannerPanel is destroyed and an empty list is used instead,
            // so no banners are created and index stays 0. Unity defers Destroy to the end of the
            // frame, so the BannerBase lookup below still finds its child in this call.
            if (gstoryIdArray == null || gstoryIdArray.Count == 0) {
                Destroy(storyBanner.transform.Find("BannerPanel").gameObject);
                gstoryIdArray = new List<int>();
            }
            // Stored ids are shown in reverse order, for example a stored [5, 8, 2] produces
            // banners for 2, 8, then 5.
            gstoryIdArray.Reverse();
            //あなたへのおすすめ取得が成功の場合
            foreach (int gstoryId in gstoryIdArray) {
                // Each recommended id is wrapped in a DTO built from a dictionary. Only "gsid"
                // varies, and the other fields are fixed at zero.
                IDictionary<string, object> dict = new Dictionary<string, object>();
                dict["hlid"] = 0;
                dict["tid"] = 0;
                dict["gsid"] = gstoryId;
                dict["sort"] = 0;
                homeLayoutBannerList.Add(new MHomeLayoutBannerDto(dict));
            }
        } else {
            // The caller's list is used as is and may be null, which the check below handles by
            // logging and stopping.
            homeLayoutBannerList = bannerList;
        }

        if (homeLayoutBannerList == null) {
            Debug.LogError("homeLayoutBannerList is null");
            return;
        }

        int index = 0;
        int bannerShowCount = 3;
        // Entries whose story or title is missing are skipped without counting. Banners stop after
        // three, but the loop still walks the whole list. For example, with five entries where the
        // second has no title, banners come from the first, third and fourth.
        foreach (MHomeLayoutBannerDto homeLayoutBannerDto in homeLayoutBannerList)
        {
            var gstoryId = homeLayoutBannerDto.GstoryId;
            var gstoryDto =  MasterDao.MGstoryDao.GetDto(gstoryId);
            if (gstoryDto == null) {
                continue;
            }
            var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
            if (titleDto != null) {
                if (index < bannerShowCount) {
                    CreateBanner3(index, homeLayoutBannerDto, storyBanner);
                    index++;
                }
            }
		}

		// The BannerBase child is moved out of the grid onto this object and deactivated, so it no
		// longer sits among the created banners.
		var bannerBase = storyBanner.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
		bannerBase.transform.parent = transform;
		bannerBase.SetActive(false);
        // With no banners created, the section keeps no background image, no More button and no
        // anchors.
        if (index <= 0) {
            return;
        }

        var bgTextureObj = transform.Find("BgTexture").gameObject;
        // The compact background applies only with no header and at most three raw entries. It is
        // 142 high and moved 10 units down. The count includes entries skipped for missing master
        // data.
        if (contentHeaderLabel == "" && homeLayoutBannerList.Count <= bannerShowCount) {
            bgTextureObj.GetComponent<UITexture>().height = 142;
            float offsetY = bgTextureObj.transform.localPosition.y;
            bgTextureObj.transform.localPosition = new Vector3(0, offsetY - 10f, 0);
        }

        bgTextureObj.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bgImageUrl, (texture) => {
            bgTextureObj.GetComponent<UITexture>().mainTexture = texture;
        });

        //もっとよむボタン用 onClickイベントを作る
        var eventObject = transform.Find("MoreStory/Label").gameObject;
        // EventDelegate binds by method name. The four parameters must stay in the order and types
        // of ShowPopupSeeMore, or the binding breaks.
        var seeMoreEvent = new EventDelegate(this, "ShowPopupSeeMore");
        seeMoreEvent.parameters[0].value = layoutType;
        seeMoreEvent.parameters[1].value = layoutId;
        seeMoreEvent.parameters[2].value = homeLayoutBannerList;
        seeMoreEvent.parameters[3].value = popupId;
        eventObject.GetComponent<UIEventTrigger>().onClick.Add(seeMoreEvent);

        // The More button uses the raw list count. Four entries with one unresolvable still show
        // it, even though only three banners appear.
        if (homeLayoutBannerList.Count > bannerShowCount) {
            transform.Find("MoreStory").gameObject.SetActive(true);
        }

        // Both horizontal anchors point at the centre of the nearest parent UITable with no
        // offset. A UITable ancestor is therefore required.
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

    /// <summary>
    /// Repeats the story and title lookups made by the caller and returns early if either is
    /// missing. It then activates the BannerPanel, clones the template into the grid, and fills in
    /// the name, the new band, the click handler and the two lazily loaded images.
    /// </summary>
    private void CreateBanner3(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable)
    {
        var gstoryId = homeLayoutBannerDto.GstoryId;

        var gstoryDto =  MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null) {
            return;
        }
        var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
        if (titleDto == null) {
            return;
        }

        var titleId = gstoryDto.TitleId;
        var gstoryImageUrl = gstoryDto.ImgUrl;
        var titleBadgeImageUrl = titleDto.ImgUrl;
        var gstoryName = gstoryDto.Name;
        var titleBgColor = titleDto.BgColor1;
        var storyNameColor = GetColor("#0E143AFF"); //UI本体のハードコードを利用。ないと表示が崩れるため。
        bool newStoryFlag = gstoryDto.NewStoryFlag;

        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true); // 表示場所バナー

        var table = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
        var bunnerObject3 = Instantiate(mStoryBannerBase, table) as GameObject;
        // Clones are named from one, so index 0 gives "1".
        bunnerObject3.name = (index + 1).ToString();

        var itemBGColorLabel = bunnerObject3.transform.Find("Story").GetComponent<UILabel>();
        itemBGColorLabel.text = gstoryName;
        itemBGColorLabel.color = storyNameColor;
        itemBGColorLabel.effectColor = storyNameColor;

        bunnerObject3.transform.Find("NewBand").gameObject.SetActive(newStoryFlag);

        var eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
        eventDelegate.parameters[0].value = gstoryId;
        bunnerObject3.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // 画像セット
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(gstoryImageUrl, (texture) => {
            // The loading marker is hidden and the fade-in TweenAlpha is enabled only once the
            // story image has arrived.
            bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject3.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // バッチをセット
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(titleBadgeImageUrl, (texture) => {
            bunnerObject3.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        // ShowPopupStoryDetail reads this HomeLayoutBannerItem back from the clicked object.
        bunnerObject3.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyWithBackgroundLayoutType);
    }

    public void ShowPopupStoryDetail(int gstoryId)
    {
		// Runs from the banner's UIEventTrigger. UIEventTrigger.current must be the clicked
		// banner, so this is meant to be called only inside that trigger's callback.
		Debug.Log("CLICK.STORYID:" + gstoryId);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto ,UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        EventLogDao.SetStoryDetailRoute (contentHeaderLabel);

		var popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));
		popupObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}
// #ひらがなものがたり追加対応
    // もっと読むボタンを押した時の処理
    // もっとよむボタンを実装、押したらポップアップ出す
    public void ShowPopupSeeMore(int layoutType, int layoutId,IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);
        var popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"));
        // The last argument is passed as an empty string.
        popupObject.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId,"");
    }

	Color GetColor( string colorCode)
	{
		// The success flag of TryParseHtmlString is not used. Callers pass a fixed literal in
		// #RRGGBBAA form.
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
