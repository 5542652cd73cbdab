/*
 * Builds a home-screen block of story banners and keeps its captions filled in. SetHomeBanner sets
 * up the header, adds row prefabs of two slots each, and fills the slots through CreateBanner and
 * SetLayout. Story ids that have no caption yet go into a static set. SetHomeBanner sends that set
 * to HomeCaptionDao. Update then polls each row until every caption label it can find shows text.
 * The methods share the layout type, the caption mode and the row count, which SetHomeBanner sets
 * before it builds the banners.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class Story2BaseContainer : IHomeBanner {
    /// <summary>
    /// Row prefab. Each copy must hold Item1 and Item2 children, a UIGrid and a BoxCollider,
    /// because SetHomeBanner and CreateBanner look these up.
    /// </summary>
    [SerializeField] private GameObject mStoryBannerGrid;
    /// <summary>
    /// Layout type from SetHomeBanner. SetLayout reads it so that type 17 shows no story detail
    /// text.
    /// </summary>
    private int homeLayoutType = 0;
    /// <summary>
    /// Set for layout types 14 and 17. When it is false, SetLayout removes the rating and caption
    /// parts of each slot.
    /// </summary>
    private bool isCaption = false;
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Number of rows created. Update waits until this is non-zero.
    /// </summary>
    private int baneerCount = 0;
    private UILabel storyLabel;
    /// <summary>
    /// Set from SetHomeBanner. SetStoryDetailRouteEvent also uses it as the route name.
    /// </summary>
    private string headerLabel="";
    /// <summary>
    /// Static, so it is shared by every instance. SetHomeBanner requests and clears it, and SetLayout fills it
    /// with ids of stories that have no caption yet.
    /// </summary>
    private static HashSet<int> gstoryHashList = new HashSet<int>();
    /// <summary>
    /// Cleared again whenever a caption is still empty, so Update keeps polling.
    /// </summary>
    private bool isCompNewList = false;

    // Use this for initialization
    void Awake() {
    }
    void Start () {
        }

    // Update is called once per frame
    private void Update()
    {
        // Checks every slot once per frame, but only while some caption is still missing.
        if (baneerCount != 0 && !isCompNewList)
        {
            isCompNewList = true;
            for (int i = 1; i <= baneerCount; i++)
            {
                for (int j = 1; j < 3; j++)
                {
                    // Row names come from SetHomeBanner, so row 1 slot 2 is
                    // "StoryBannerTable/StoryTable/01/Item2/CaptionLabel".
                    var parentContent = transform.Find("StoryBannerTable/StoryTable/" + i.ToString("00") + "/Item" + j.ToString() + "/CaptionLabel");
                    if (parentContent == null)
                        continue;
                    UILabel storyLabel = parentContent.GetComponent<UILabel>();
                    // A slot with no caption mode lost its UILabel in SetLayout, so it is skipped.
                    // An unfilled slot has no GstoryKeepClass and is skipped too.
                    if (storyLabel == null || parentContent.GetComponent<GstoryKeepClass>() == null)
                        continue;
                    var caption = HomeDao.GetStoryCaption(parentContent.GetComponent<GstoryKeepClass>().GstoryId);
                    storyLabel.text = caption;
                    // An empty result means the caption has not arrived yet, so the next frame
                    // tries again.
                    if (string.IsNullOrEmpty(storyLabel.text))
                    {
                        isCompNewList = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine. It needs a non-empty bannerList, or it logs an error and stops after the header
    /// is set up.
    /// </summary>
    public IEnumerator SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList) {
        homeLayoutType = layoutType;
        var layoutTable = transform.Find("StoryBannerTable").gameObject;
        headerLabel=displayLabel;
        if(headerLabel != "")
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = headerLabel;
        else
            transform.Find("ContentHeader").gameObject.SetActive(false);
        if(IconImageUrl != string.Empty) {
            // Swaps the icon's UISprite for a 22x22 UITexture, which the downloaded image fills
            // once it loads.
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) => {
                transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }
        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
        homeLayoutBannerList = bannerList;
        if (homeLayoutBannerList == null || homeLayoutBannerList.Count == 0) {
            Debug.LogError("homeLayoutBannerList is null");
            yield break;
        }

        int tableTemplateCount = 0;
        var storyTable = layoutTable.transform.Find("StoryTable");
        var seeMoreButton = storyTable.transform.Find("MoreStory").gameObject;

        // Rows are capped at maxStory/2. Types 13 and 14 show at most 6 stories and turn on the
        // see-more button when the list is longer.
        int maxStory = 20;
        if(layoutType == 13 || layoutType == 14){
            maxStory = 6;
            if(homeLayoutBannerList.Count > maxStory)
                seeMoreButton.SetActive(true);
        }

        if (layoutType == 14 ||layoutType == 17) {
            isCaption = true;
        }
        // The first row is created before the loop, so there is one even if every item is skipped.
        var parent = Instantiate(mStoryBannerGrid, storyTable);
        parent.name = (tableTemplateCount + 1).ToString("00");
        tableTemplateCount += 1;
        // True while the current row still has a free slot. The callback from CreateBanner keeps
        // it up to date.
        bool isCreate = true;
        foreach (var item in homeLayoutBannerList) {
            var gstoryDto = MasterDao.MGstoryDao.GetDto(item.GstoryId);
            // Stories or titles missing from master data are skipped before any row is added for
            // them.
            if (gstoryDto == null)
                continue;
            var title = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
            if (title == null)
                continue;
            // Example with maxStory 6: items 1–2 fill row 01, and item 3 adds row 02. At item 7
            // there are already 3 rows, so no row is added. CreateBanner finds row 03 full and
            // that item is not shown.
            if (!isCreate && tableTemplateCount + 1 <= maxStory/2) {
                parent = Instantiate(mStoryBannerGrid, storyTable);
                parent.name = (tableTemplateCount + 1).ToString("00");
                tableTemplateCount += 1;
            }
            CreateBanner(parent, item, isFull => {
                if (isFull) {
                    isCreate = false;
                }
                else {
                    isCreate = true;
                }
            });
        }
        // Update uses this count to walk rows "01" up to the last one.
        baneerCount = tableTemplateCount;

        // Only the last row can be partly filled. If a slot there is inactive, the row's collider
        // center is moved.
        foreach(Transform child in parent.GetComponent<UIGrid>().GetChildList()) {
            if(!child.gameObject.activeSelf) {
                parent.GetComponent<BoxCollider>().center = new Vector3(-125, -40, 5);
            }
        }

        // Waits one frame so that the Destroy calls made in SetLayout, which Unity applies at the
        // end of the frame, are done before the table is laid out.
        yield return null;

        storyTable.GetComponent<UITable>().Reposition();

        // The parameters are filled by index in the same order as the ShowPopupSeeMore arguments.
        var eventDelegate1 = new EventDelegate(this, "ShowPopupSeeMore");
        eventDelegate1.parameters[0].value = layoutType;
        eventDelegate1.parameters[1].value = layoutId;
        eventDelegate1.parameters[2].value = homeLayoutBannerList;
        eventDelegate1.parameters[3].value = popupId; ;
        eventDelegate1.parameters[4].value = headerLabel;
        seeMoreButton.transform.Find("label").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate1);
        var widget = transform.GetComponent<UIWidget>();
        // Both edges are anchored to the horizontal center of the parent UITable with no offset.
        widget.leftAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;
        widget.rightAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;
        widget.ResetAnchors();
        widget.UpdateAnchors();

        // The ids are copied and the set is cleared before the request. Ids added later by other
        // containers then go into a new batch.
        if (gstoryHashList.Count != 0) {
            List<int> gstoryList = gstoryHashList.ToList();
            gstoryHashList.Clear();
            Dictionary<string, object> jsonResponseObject = new Dictionary<string, object>();
            jsonResponseObject.Add("gstory_id", gstoryList);
            StartCoroutine(HomeCaptionDao.Using(jsonResponseObject));
        }
    }
    /// <summary>
    /// Fills the first inactive slot of the row. The callback gets false after Item1 is filled and
    /// true after Item2 is filled or when the row was already full.
    /// </summary>
    void CreateBanner(GameObject bannerParent, MHomeLayoutBannerDto homeLayoutBannerDto, System.Action<bool> isFull) {
        var item1Parent = bannerParent.transform.Find("Item1").gameObject;
        var item2Parent = bannerParent.transform.Find("Item2").gameObject;
        if (!item1Parent.activeSelf) {
            item1Parent.SetActive(true);
            SetLayout(item1Parent, homeLayoutBannerDto);
            isFull(false);
            return;
        }
        if (!item2Parent.activeSelf) {
            item2Parent.SetActive(true);
            SetLayout(item2Parent, homeLayoutBannerDto);
            isFull(true);
            return;
        }
        isFull(true);
    }
    /// <summary>
    /// Fills one slot from master data. It returns early, leaving the slot active but unset, if the
    /// story or its title is missing.
    /// </summary>
    void SetLayout(GameObject thumnail, MHomeLayoutBannerDto homeLayoutBannerDto) {
        int gstoryId = homeLayoutBannerDto.GstoryId;
        int rewardFlag = homeLayoutBannerDto.RewardFlag;

        var gstory = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstory == null)
            return;
        var title = MasterDao.MTitleDao.GetDto(gstory.TitleId);
        if (title == null)
            return;
        int titleId = gstory.TitleId;
        string storyImgUrl = gstory.ImgUrl;
        string titleUrl = title.ImgUrl;
        string storyName = gstory.Name;
        string storyDetail = gstory.Detail;
        string caption = HomeDao.GetStoryCaption(gstoryId);
        string displayLabel = homeLayoutBannerDto.EndDate;
        double ratingAvarage = gstory.RatingAverage;
        int commentCount = gstory.RatingCount;
        Color backGourndColorCode = title.BgColor1;
        var color = GetColor("#0E143AFF");
        bool newFlag = gstory.NewStoryFlag;

        var storyTitle = thumnail.transform.Find("Story").GetComponent<UILabel>();
        storyTitle.text = storyName;
        storyTitle.color = color;
        storyTitle.effectColor = color;

        var captionTitle = thumnail.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionTitle.text = caption;
        captionTitle.color = GetColor("#9B9B9BFF");
        captionTitle.effectColor= GetColor("#9B9B9BFF");
        // Update finds this component to know which story's caption to fetch.
        thumnail.transform.Find("CaptionLabel").gameObject.AddComponent<GstoryKeepClass>().GstoryId = gstoryId;
        if (string.IsNullOrEmpty(caption) && gstoryId != 0)
            gstoryHashList.Add(gstoryId);

        var displayParent = thumnail.transform.Find("DisplayLabel").gameObject;
        
        // Priority: an end date formatted with Message.FreeStoryEndTime, then the story detail
        // (except for layout type 17), otherwise the label is hidden.
        if (!string.IsNullOrEmpty(displayLabel)) {
            DateTime sampleDate1 = DateTime.Parse(displayLabel, CultureInfo.InvariantCulture);
            displayParent.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.FreeStoryEndTime, sampleDate1.Month, sampleDate1.Day, sampleDate1.Hour, sampleDate1.Minute);
        } else if (!string.IsNullOrEmpty(storyDetail) && homeLayoutType != 17) {
            displayParent.transform.Find("Label").GetComponent<UILabel>().text = storyDetail;
        } else {
            displayParent.SetActive(false);
        }

        var rewardLabel = thumnail.transform.Find("RewardLabel").gameObject;
        if (rewardFlag == 1) {
            rewardLabel.SetActive(true);
        } else {
            rewardLabel.SetActive(false);
        }

        // Story types 1, 3 and 4 show no rating.
        if (gstory.StoryType == 1 || gstory.StoryType == 3 || gstory.StoryType == 4) {
            thumnail.transform.Find("Rating").gameObject.SetActive(false);
            thumnail.transform.Find("RatingCount").gameObject.SetActive(false);
        } else {
            // The average is on a 0–5 scale. For example, 3.5 gives a bar value of 0.7.
            thumnail.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)ratingAvarage / 5;
            // Moving Background out from under Rating means it is not hidden or destroyed together
            // with Rating. It also becomes a direct child that the no-caption branch below can
            // find.
            thumnail.transform.Find("Rating/Background").parent = thumnail.transform;
            thumnail.transform.Find("RatingCount").GetComponent<UILabel>().text = "(" + commentCount.ToString() + ")";
        }
        thumnail.transform.Find("NewBand").gameObject.SetActive(newFlag);
        var eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
        eventDelegate.parameters[0].value = gstoryId;
        thumnail.transform.Find("EventTrigger").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // Separate LazyLoadTexture components load the story image and the title logo. Loading is
        // hidden only when the story image arrives.
        thumnail.AddComponent<LazyLoadTexture>().SetUrl(storyImgUrl, (Texture2D texture) => {
            thumnail.transform.Find("Loading").gameObject.SetActive(false);
            thumnail.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            thumnail.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;

            
        });

        thumnail.AddComponent<LazyLoadTexture>().SetUrl(titleUrl, (Texture2D texture) => {
            thumnail.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        if (!isCaption) {
            Destroy(thumnail.transform.Find("Rating").gameObject);
            Destroy(thumnail.transform.Find("RatingCount").gameObject);
            // Only the UILabel component is removed, not its object. Update relies on that missing
            // label to skip this slot.
            Destroy(captionTitle);
            Transform background = thumnail.transform.Find("Background");
            if (background != null) {
                Destroy(thumnail.transform.Find("Background").gameObject);
            }
        }

        // ShowPopupStoryDetail reads this component back from the clicked object through
        // UIEventTrigger.current.
        thumnail.transform.Find("EventTrigger").gameObject.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }
    /// <summary>
    /// Called by name through the EventDelegate added in SetLayout, which passes the story id as
    /// its only parameter.
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId) {
        Debug.Log("CLICK.STORYID;" + gstoryId);
        HomeSceneController.Singleton().CallTapJoy(this._homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        SetStoryDetailRouteEvent();
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup")).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }
    public void SetStoryDetailRouteEvent(){
        // Route priority: the free tab first, then this block's header text, then the default
        // container route.
        if(HomeSceneController.nowSelectTab == HomeSceneController.TAB.FREE)
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_FREE_STORY_CONTAINER);
        else if(this.headerLabel != "")
            EventLogDao.SetStoryDetailRoute(this.headerLabel);
        else
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_2_BASE_CONTAINER);
    }
    /// <summary>
    /// Called by name from the see-more button with the values stored in SetHomeBanner.
    /// </summary>
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId, string label) {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup")).GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId,label);
    }

    /// <summary>
    /// The success result of TryParseHtmlString is ignored. The codes passed here are fixed hex
    /// strings with an alpha value.
    /// </summary>
    Color GetColor(string colorCode) {
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
