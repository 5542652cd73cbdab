/*
 * Builds one horizontal row of story banners on the home screen and wires each banner's buttons to
 * reading, exchanging, detail and "see more" flows. SetHomeBanner sets up the header, then hands
 * off to one of three fill methods chosen by layout type. Each fill method clones the serialized
 * banner template once per story through CreateBanner or CreateScenarioChoiceBanner, destroys the
 * template, and asks the server for any captions it lacks. Update then polls each frame and copies
 * cached captions into the banners until every probed caption is non-empty. Click handlers are
 * NGUI EventDelegates bound by method name, so their parameter lists must match the target method
 * signatures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class StoryListContainer : IHomeBanner
{
    /// <summary>
    /// Template banner that every create call clones under the grid. It is destroyed once a fill
    /// method finishes, so only one fill method can build banners per container.
    /// </summary>
    [SerializeField]
    private GameObject mStoryBannerBase;

    /// <summary>
    /// Zero until a fill method runs, then the banner count plus one. A non-zero value is what lets
    /// Update start filling captions.
    /// </summary>
    private int baneerCount = 0;
    /// <summary>
    /// Never assigned or read here; captions are reached through each banner's CaptionLabel child.
    /// </summary>
    private UILabel storyLabel;
    /// <summary>
    /// Set to true once a caption pass finds no empty caption. It is reset to false when any
    /// caption is still empty, so Update keeps retrying on later frames.
    /// </summary>
    private bool isCompNewList = false;

    void Awake()
    {

    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Runs nothing until a fill method has set the count. It stops for good after a pass where
        // every banner that was found had a caption.
        if (this.baneerCount != 0 && !this.isCompNewList)
        {
            // Set to true before the loop, then cleared inside it if any caption is still missing,
            // so one empty caption forces another pass on the next frame.
            this.isCompNewList = true;
            // Probes names 0000 up to the count minus one. The count is the banner total plus one,
            // so the final probe and any skipped name find no object and are passed over.
            for (int i = 0; i < this.baneerCount; i++)
            {
                // The banner name is the zero-padded index from the create methods, so index 12 is
                // looked up as "0012".
                Transform labelObj = transform.Find("StoryBannerTable/StoryPanel/StoryGrid/" + i.ToString("0000") + "/CaptionLabel");
                if (labelObj != null)
                {
                    UILabel captionLabel = labelObj.GetComponent<UILabel>();
                    // The story id comes from the GstoryKeepClass the create methods attached to
                    // this same label. The caption is read again from the HomeDao cache, which the
                    // caption request started after setup may have filled by now.
                    string caption = HomeDao.GetStoryCaption(labelObj.GetComponent<GstoryKeepClass>().GstoryId);
                    captionLabel.text = caption;
                    if (string.IsNullOrEmpty(captionLabel.text))
                    {
                        this.isCompNewList = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// バナーを実装する。
    /// </summary>
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList, IList<MHomeLayoutBannerDto> scenarioChoiceList = null)
    {
        // Every lookup below uses a fixed child path inside the prefab, so renaming a child in the
        // prefab breaks this method.
        GameObject layoutTable = transform.Find("StoryBannerTable").gameObject;
        var layoutLabel = layoutTable.transform.Find("ContentHeader/Label");

        // header
        headerLabel = displayLabel;
        // An empty header text hides the whole header and moves the table up to y 43 to close the
        // gap. The text is kept in headerLabel either way for the route logging methods.
        if(headerLabel != "")
        {
            layoutLabel.GetComponent<UILabel>().text = headerLabel;
        }
        else
        {
            layoutTable.transform.Find("ContentHeader").gameObject.SetActive(false);
            layoutTable.transform.localPosition = new Vector3(0,43,0);
        }

        // A header icon is shown only when a URL is given. A UITexture is added first so that the
        // texture callback and the size settings below can find it.
        if (IconImageUrl != string.Empty)
        {
            layoutTable.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            // The texture arrives asynchronously. The callback finds the icon again by path and
            // assigns the texture when the download finishes.
            layoutTable.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) => {
                layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });

            layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            layoutTable.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            layoutTable.transform.Find("ContentsHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
        homeLayoutBannerList = bannerList;


        // Keeps only the banners that belong to this layout id, in list order. This is the id list
        // for the "see more" and default layouts; layout type 18 uses the unfiltered list instead.
        List<int> gstoryIdList = new List<int>();
        
        // この画面に対してのバナーが存在しているかの確認
        foreach (var layoutBanner in homeLayoutBannerList)
        {
            if (layoutBanner.HomeLayoutId == layoutId)
            {
                gstoryIdList.Add(layoutBanner.GstoryId);
            }

        }


        //もっと見るを読み込んだ時
        if (layoutType == 15)//もっと見る
        {

            // Layout type 15 hides the header's own MoreStory link and uses the Z_MoreStory entry
            // inside the grid instead.
            layoutTable.transform.Find("ContentHeader/MoreStory").gameObject.SetActive(false);
            GameObject bt = transform.Find("StoryBannerTable/StoryPanel/StoryGrid/Z_MoreStory/label").gameObject;
            // NGUI resolves "ShowPopupSeeMore" by name. The four parameter slots below must stay
            // in the same order and type as that method's arguments.
            EventDelegate clickmore = new EventDelegate(this, "ShowPopupSeeMore");
            clickmore.parameters[0].value = ((int)layoutType);
            clickmore.parameters[1].value = ((int)layoutId);
            clickmore.parameters[2].value = (IList<MHomeLayoutBannerDto>)homeLayoutBannerList;
            clickmore.parameters[3].value = ((int)popupId);
            bt.GetComponent<UIEventTrigger>().onClick.Add(clickmore);

            // Matches the three-banner cap in SetHomeBannerStory.
            int MorePopupL = 3;

            // Compares the full list passed in, not the filtered id list. For example, five
            // banners give 5 > 3, so the "see more" entry is shown.
            if (homeLayoutBannerList.Count > MorePopupL)
            {
                transform.Find("StoryBannerTable/StoryPanel/StoryGrid/Z_MoreStory").gameObject.SetActive(true);
            }

           

            // The scenario choice list is passed through, and the fill method reads its Count
            // without a null check, so this layout needs a non-null list.
            SetHomeBannerStory(gstoryIdList, scenarioChoiceList);
        }else if (layoutType == 18)
        {
            // Layout 18 builds from the whole banner list, so each entry's ScenarioChoiceDto is
            // used directly rather than matched by id.
            SetHomeBannerScenarioChoice(homeLayoutBannerList);
        }
        else
        {
            // Every layout type other than 15 and 18 falls through to the new story fill, which
            // also reads scenarioChoiceList.Count.
            SetHomeBannerNewStory(gstoryIdList, scenarioChoiceList);
        }


        // This runs after the fill, whichever layout was chosen.
        var widget = transform.GetComponent<UIWidget>();
        // Both edges are anchored at relative 0.5 of the nearest parent UITable's transform, with
        // no pixel offset.
        widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;
        widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;
        // Resetting and then updating applies the new anchors right away, instead of waiting for
        // NGUI's next anchor pass.
        widget.ResetAnchors();
        widget.UpdateAnchors();
    }

    /// <summary>
    /// バナーを実装する。
    /// </summary>
    public void SetHomeBannerNewStory(List<int> gstoryList, IList<MHomeLayoutBannerDto> scenarioChoiceList)
    {
        // The caption request set is static and so shared by all containers. Replacing it here
        // drops ids that an earlier fill collected but did not send.
        gstoryHashList = new HashSet<int>();
        GameObject layoutTable = transform.Find("StoryBannerTable").gameObject;
        GameObject layoutGrid = layoutTable.transform.Find("StoryPanel/StoryGrid").gameObject;

        // newタブは表示しないようにする。
        layoutTable.transform.Find("ContentHeader").gameObject.SetActive(false);
        // Shifts the whole container up 21.5 units to take the space of the header hidden just
        // above.
        this.transform.localPosition = new Vector3(
            this.transform.localPosition.x, this.transform.localPosition.y + 21.5f, this.transform.localPosition.z);

        // The index advances only when a banner is actually created. Names therefore stay
        // contiguous (0000, 0001, …), because stories with missing master data are skipped before
        // any create call.
        int index = 0;
        foreach (int gstoryId in gstoryList)
        {
            // These two checks repeat the ones inside the create methods. Here they keep the index
            // from advancing for a story that would produce no banner.
            MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
            if (gstoryDto == null)
            {
                continue;
            }
            var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
            if (titleDto == null)
            {
                continue;
            }

            bool playLimitFlag = false;
            // A scenario choice banner is used only when choice data exists and the story is not
            // in the user's purchased list. Purchased stories always get the normal banner.
            if (scenarioChoiceList.Count > 0 && !UserDao.PurchaseGstoryList.Contains(gstoryId))
            {
                foreach (var scenarioChoiceDto in scenarioChoiceList)
                {
                    // The first choice entry whose id matches wins. The flag then stops the normal
                    // banner from also being created for this story.
                    if (gstoryId == scenarioChoiceDto.GstoryId)
                    {
                        CreateScenarioChoiceBanner(index, gstoryId, layoutGrid, scenarioChoiceDto.ScenarioChoiceDto);
                        index++;
                        playLimitFlag = true;
                        break;
                    }
                }
            }

            if (!playLimitFlag)
            {
                CreateBanner(index, gstoryId, layoutGrid);
                index++;
            }

        }
        // Plus one, so the count is non-zero even when no banner was made. This still starts
        // Update, which then finds nothing and stops.
        this.baneerCount = index + 1;
        // Unity's Destroy takes effect at the end of the frame, so every clone made above has
        // already been copied from the template.
        GameObject.Destroy(this.mStoryBannerBase);
        // Lays the new children out in the grid now, rather than on the grid's own schedule.
        layoutGrid.GetComponent<UIGrid>().Reposition();

        // Only stories whose caption was empty at creation are requested. The coroutine runs on
        // its own, and Update picks up the cached captions once they arrive.
        if (gstoryHashList.Count != 0)
        {
            List<int> gstoryIdList = gstoryHashList.ToList<int>();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("gstory_id", gstoryIdList);
            StartCoroutine(HomeCaptionDao.Using(param));
        }
    }

    /// <summary>
    /// バナーを実装する。
    /// </summary>
    public void SetHomeBannerStory(List<int> gstoryList, IList<MHomeLayoutBannerDto> scenarioChoiceList)
    {
        // Same shared-set reset as in SetHomeBannerNewStory. This layout keeps the header and does
        // not move the container.
        gstoryHashList = new HashSet<int>();
        GameObject layoutGrid = transform.Find("StoryBannerTable/StoryPanel/StoryGrid").gameObject;

        // 最大表示件数
        int maxLayout = 3;

        // Unlike the new story fill, there is no master data check here. A story with no master
        // data still advances the index, leaving a missing banner name that Update skips.
        int index = 0;
        foreach (int gstoryId in gstoryList)
        {
            bool playLimitFlag = false;
            // Stories after the third are still iterated but do nothing. The "see more" popup is
            // the way to reach them.
            if (index < maxLayout)
            {
                if (scenarioChoiceList.Count > 0 && !UserDao.PurchaseGstoryList.Contains(gstoryId))
                {
                    foreach (var scenarioChoiceDto in scenarioChoiceList)
                    {
                        if (gstoryId == scenarioChoiceDto.GstoryId)
                        {
                            CreateScenarioChoiceBanner(index, gstoryId, layoutGrid, scenarioChoiceDto.ScenarioChoiceDto);
                            index++;

                            playLimitFlag = true;
                            break;
                        }
                    }
                }

                if (!playLimitFlag)
                {
                    CreateBanner(index, gstoryId, layoutGrid);
                    index++;
                }
                
            }
        }

        // Same ending as the new story fill: the count is armed for Update, the template is
        // destroyed, the grid is laid out, and missing captions are requested.
        this.baneerCount = index + 1;
        GameObject.Destroy(this.mStoryBannerBase);
        layoutGrid.GetComponent<UIGrid>().Reposition();

        if (gstoryHashList.Count != 0)
        {
            List<int> gstoryIdList = gstoryHashList.ToList<int>();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("gstory_id", gstoryIdList);
            StartCoroutine(HomeCaptionDao.Using(param));
        }
    }

    /// <summary>
    /// バナーを実装する。
    /// </summary>
    public void SetHomeBannerScenarioChoice(IList<MHomeLayoutBannerDto> bannerList)
    {
        // Same shared-set reset. Layout 18 renders up to twenty entries straight from the banner
        // list, without filtering by layout id.
        gstoryHashList = new HashSet<int>();
        GameObject layoutGrid = transform.Find("StoryBannerTable/StoryPanel/StoryGrid").gameObject;

        // 最大表示件数
        int maxLayout = 20;

        int index = 0;
        foreach (MHomeLayoutBannerDto banner in bannerList)
        {
            if (index < maxLayout)
            {
                // Unpurchased stories get the choice banner with the entry's own
                // ScenarioChoiceDto. Purchased ones fall back to the normal read or exchange
                // banner.
                if(!UserDao.PurchaseGstoryList.Contains(banner.GstoryId))
                {
                    CreateScenarioChoiceBanner(index, banner.GstoryId, layoutGrid, banner.ScenarioChoiceDto);
                }
                else
                {
                    CreateBanner(index, banner.GstoryId, layoutGrid);
                }

                // The index advances for every entry under the cap, even if the create call
                // returns early on missing master data.
                index++;
            }
        }

        // Same ending as the other fill methods.
        this.baneerCount = index + 1;
        GameObject.Destroy(this.mStoryBannerBase);
        layoutGrid.GetComponent<UIGrid>().Reposition();

        if (gstoryHashList.Count != 0)
        {
            List<int> gstoryIdList = gstoryHashList.ToList<int>();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("gstory_id", gstoryIdList);
            StartCoroutine(HomeCaptionDao.Using(param));
        }
    }

    /// <summary>
    /// Clones the template for one story and sets its texts, images, rating, read or exchange
    /// buttons, and detail tap. Missing story or title master data returns before anything is
    /// created.
    /// </summary>
    private void CreateBanner(int index, int gstoryId, GameObject grid)
    {
        // A null story or title record means no banner is created and no caption is requested for
        // this story.
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null)
        {
            return;
        }
        var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
        if (titleDto == null)
        {
            return;
        }



        var titleId = gstoryDto.TitleId;
        var storyBannerUrl = gstoryDto.ImgUrl;
        var titleBannerUrl = titleDto.ImgUrl;
        var titleName = titleDto.Name;
        var storyName = gstoryDto.Name;
        var detail = gstoryDto.Detail;
        var caption = HomeDao.GetStoryCaption(gstoryId);
        var titleBgColor = titleDto.BgColor1;
        var titleFontColor = titleDto.TextColor1;
        var nowSaleFlag = gstoryDto.NewStoryFlag;
        var rating = gstoryDto.RatingAverage;
        var ratingCount = gstoryDto.RatingCount;


        // Banner
        GameObject StoryBanner = GameObject.Instantiate(this.mStoryBannerBase, grid.transform) as GameObject;
        // The zero-padded name is how Update finds this banner again. For example, index 3 becomes
        // "0003".
        StoryBanner.name = index.ToString("0000");


        // Displaylabel
        GameObject displayLabelObj = StoryBanner.transform.Find("DisplayLabel").gameObject;
        // The detail ribbon is shown only when the story has detail text; otherwise the whole
        // DisplayLabel object is hidden.
        if( !string.IsNullOrEmpty(detail))
        {
            // Detail
            displayLabelObj.transform.Find("Label").GetComponent<UILabel>().text = detail;
        }
        else
        {
            displayLabelObj.SetActive(false);
        }
        
        // StoryName
        StoryBanner.transform.Find("Story").GetComponent<UILabel>().text = storyName;
        //　NewLabel
        StoryBanner.transform.Find("NewBand").gameObject.SetActive(nowSaleFlag);

        // StoryBgImage
        StoryBanner.AddComponent<LazyLoadTexture>().SetUrl(storyBannerUrl, (Texture2D texture) =>
            {
                // Runs after the download. It hides the loading indicator, shows the image and
                // enables TweenAlpha to play the fade-in.
                StoryBanner.transform.Find("Loading").gameObject.SetActive(false);
                StoryBanner.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                StoryBanner.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
            });

        // titleIcon
        StoryBanner.AddComponent<LazyLoadTexture>().SetUrl(titleBannerUrl, (Texture2D texture) =>
        {
            StoryBanner.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        // CaptionLabel
        UILabel captionLabel = StoryBanner.transform.Find("CaptionLabel").GetComponent<UILabel>();
        // May be empty at this point. Empty captions are queued below and filled later by Update.
        captionLabel.text = caption;
        // Text and effect colour are both set from the same grey code through GetColor.
        captionLabel.color = GetColor("#9B9B9BFF");
        captionLabel.effectColor = GetColor("#9B9B9BFF");
        // Stores the story id on the caption label, so Update can look the caption up again
        // without rebuilding the banner.
        StoryBanner.transform.Find("CaptionLabel").gameObject.AddComponent<GstoryKeepClass>().GstoryId = gstoryId;

        // Id 0 is never queued, so an unset story id does not trigger a caption request.
        if (string.IsNullOrEmpty(caption) && gstoryId != 0)
        {
            gstoryHashList.Add(gstoryId);
        }

        // Rating
        if (gstoryDto.StoryType == 1 || gstoryDto.StoryType == 3 || gstoryDto.StoryType == 4)
        {
            // 小劇場は何もしない
            StoryBanner.transform.Find("Rating").gameObject.SetActive(false);
            // Story types 1, 3 and 4 have no rating display at all, neither stars nor count.
            StoryBanner.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            // The rating average is mapped onto a 0 to 1 bar. For example, an average of 3.5 gives
            // 3.5 / 5 = 0.7.
            StoryBanner.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)rating / 5f;
            // Takes the Background child out from under Rating and puts it directly under the
            // banner root.
            StoryBanner.transform.Find("Rating/Background").parent = StoryBanner.transform;
            // Shows the count in brackets. For example, 12 ratings give "(12)".
            StoryBanner.transform.Find("RatingCount").GetComponent<UILabel>().text = "(" + ratingCount + ")";
        }

        bool bPurchase = UserDao.isGstoryPurchase(gstoryId);

        GameObject exchangeButton = StoryBanner.transform.Find("ExchangeButton").gameObject;
        // The read button appears for purchased stories and for stories with a free chapter. For
        // an unpurchased story that also costs points, the exchange block below shows the exchange
        // button again, so both buttons are visible.
        if (bPurchase || gstoryDto.FreeChapterId != 0)
        {
            // Button

            GameObject readButton = StoryBanner.transform.Find("ReadButton").gameObject;
            UILabel Label = readButton.transform.Find("Label").GetComponent<UILabel>();
            // Read wins for purchased or zero-cost stories. Otherwise AllStoryFreeFlag 1 or 2 both
            // give the all-free label, and anything else gives the trial label.
            if (bPurchase || 0 >= gstoryDto.ExchangePoint)
            {
                Label.text = Message.Read;
            }
            else if (gstoryDto.AllStoryFreeFlag == 1)
            {
                Label.text = Message.AllFreeRead;
            }
            else if (gstoryDto.AllStoryFreeFlag == 2)
            {
                Label.text = Message.AllFreeRead;
            }
            else
            {
                Label.text = Message.TrialRead;
            }
            // The parameters are bound by position to OnReadStory(index, gstoryId).
            EventDelegate readstory = new EventDelegate(this, "OnReadStory");
            readstory.parameters[0].value = ((int)index);
            readstory.parameters[1].value = ((int)gstoryId);
            readButton.GetComponent<UIEventTrigger>().onClick.Add(readstory);

            readButton.SetActive(true);
            exchangeButton.SetActive(false);
        }

        // Runs independently of the read button block. Any unpurchased story with a positive point
        // cost gets an exchange button, whatever its free chapter setting.
        if (!bPurchase && 0 < gstoryDto.ExchangePoint)
        {
            exchangeButton = StoryBanner.transform.Find("ExchangeButton").gameObject;
            // The plain price label. It stays visible unless one of the sale branches below finds
            // a positive discount.
            exchangeButton.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, gstoryDto.ExchangePoint.ToString());

            // Passed to the exchange handler and on to the coupon popup. It is true whenever
            // either sale branch is taken, even if the discount works out to zero.
            bool saleFlag = false;

            // 先行販売
            if (0 < gstoryDto.SaleBeforeExchangePoint)
            {
                UILabel beforePointLabel = exchangeButton.transform.Find("SaleObject").Find("BeforePointLabel").GetComponent<UILabel>();
                UILabel afterPointLabel = exchangeButton.transform.Find("SaleObject").Find("AfterPointLabel").GetComponent<UILabel>();
                UILabel discountLabel = exchangeButton.transform.Find("SaleObject").Find("DiscountLabel").GetComponent<UILabel>();
                // Despite its name, this holds the point discount. For example, a pre-sale price
                // of 300 with a current price of 200 gives 100.
                double remainingDays = gstoryDto.SaleBeforeExchangePoint - gstoryDto.ExchangePoint;

                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryDto.SaleBeforeExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, gstoryDto.ExchangePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, remainingDays);

                // The sale layout replaces the plain label only when the discount is positive.
                if (0 < remainingDays)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    exchangeButton.transform.Find("SaleObject").gameObject.SetActive(true);
                }
                saleFlag = true;
            }
            // タイムセール
            else if (UserDao.isGstoryTimeSale(gstoryId))
            {
                // The time sale price comes from user data, not master data. The discount is
                // measured from BaseExchangePoint.
                int timeSalePoint = UserDao.GetTimeSalePoint(gstoryId);

                UILabel beforePointLabel = exchangeButton.transform.Find("SaleObject").Find("BeforePointLabel").GetComponent<UILabel>();
                UILabel afterPointLabel = exchangeButton.transform.Find("SaleObject").Find("AfterPointLabel").GetComponent<UILabel>();
                UILabel discountLabel = exchangeButton.transform.Find("SaleObject").Find("DiscountLabel").GetComponent<UILabel>();
                // For example, a base price of 500 and a time sale price of 350 give a discount of
                // 150.
                double remainingDays = gstoryDto.BaseExchangePoint - timeSalePoint;

                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryDto.BaseExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, timeSalePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, remainingDays);

                if (0 < remainingDays)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    exchangeButton.transform.Find("SaleObject").gameObject.SetActive(true);
                }
                saleFlag = true;
            }

            // The parameters are bound by position to OnExchangeStory(index, gstoryId, saleFlag).
            EventDelegate exchangeStory = new EventDelegate(this, "OnExchangeStory");
            exchangeStory.parameters[0].value = ((int)index);
            exchangeStory.parameters[1].value = ((int)gstoryId);
            exchangeStory.parameters[2].value = ((bool)saleFlag);
            exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(exchangeStory);

            exchangeButton.SetActive(true);
        }

        // Remaining
        StoryBanner.transform.Find("Remaining").gameObject.SetActive(false);

        // ExchangePopup
        EventDelegate showDetailPopup = new EventDelegate(this, "ShowPopupStoryDetail");
        // The parameters are bound by position to ShowPopupStoryDetail(index, gstoryId).
        showDetailPopup.parameters[0].value = ((int)index);
        showDetailPopup.parameters[1].value = ((int)gstoryId);
        StoryBanner.GetComponent<UIEventTrigger>().onClick.Add(showDetailPopup);


        // Logging data for this banner. hlid is fixed at 2 here, not taken from the layout id.
        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add("hlid", 2);
        map.Add("tid", titleId);
        map.Add("gsid", gstoryId);
        MHomeLayoutBannerDto timelogJsonMap = new MHomeLayoutBannerDto(map);


        // The HomeLayoutBannerItem added here is what ShowPopupStoryDetail later reads from the
        // tapped object.
        StoryBanner.AddComponent<HomeLayoutBannerItem>().Init(timelogJsonMap, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }

    /// <summary>
    /// Builds a banner for a story whose chapters unlock on a timer. The shared parts match
    /// CreateBanner, and the buttons become "read first" and "read next chapter" driven by the
    /// choice data.
    /// </summary>
    private void CreateScenarioChoiceBanner(int index, int gstoryId, GameObject grid, ScenarioChoiceStoryDto scenarioChoiceDto)
    {
        // These two values are compared with the choice data below. Either one matching means no
        // timed next chapter is set up.
        string SCSTR = "0000-00-00 00:00:00";
        int SCINT = 0;

        // Missing story or title master data returns before anything is created, as in
        // CreateBanner.
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null)
        {
            return;
        }
        var titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
        if (titleDto == null)
        {
            return;
        }



        var titleId = gstoryDto.TitleId;
        var storyBannerUrl = gstoryDto.ImgUrl;
        var titleBannerUrl = titleDto.ImgUrl;
        var titleName = titleDto.Name;
        var storyName = gstoryDto.Name;
        var detail = gstoryDto.Detail;
        var caption = HomeDao.GetStoryCaption(gstoryId);
        var titleBgColor = titleDto.BgColor1;
        var titleFontColor = titleDto.TextColor1;
        var nowSaleFlag = gstoryDto.NewStoryFlag;
        var rating = gstoryDto.RatingAverage;
        var ratingCount = gstoryDto.RatingCount;


        // The server's current time is used, not the device clock, so the countdown is computed
        // from two server-supplied strings.
        var nowTime = scenarioChoiceDto.NowTime;
        var nextReleaseTime = scenarioChoiceDto.NextReleaseTime;
        var firstScenarioId = scenarioChoiceDto.FirstScenarioId;
        var nextScenarioId = scenarioChoiceDto.NextScenarioId;
        var nextChapterId = scenarioChoiceDto.NextChapterId;
        var chapterName = scenarioChoiceDto.ChapterName;

        // Banner
        GameObject StoryBanner = GameObject.Instantiate(this.mStoryBannerBase, grid.transform) as GameObject;
        // Named by zero-padded index, so Update can find its caption like the normal banners.
        StoryBanner.name = index.ToString("0000");


        // Displaylabel
        GameObject displayLabelObj = StoryBanner.transform.Find("DisplayLabel").gameObject;
        if (!string.IsNullOrEmpty(detail))
        {
            // Detail
            displayLabelObj.transform.Find("Label").GetComponent<UILabel>().text = detail;
        }
        else
        {
            displayLabelObj.SetActive(false);
        }

        // StoryName
        StoryBanner.transform.Find("Story").GetComponent<UILabel>().text = storyName;
        //　NewLabel
        StoryBanner.transform.Find("NewBand").gameObject.SetActive(nowSaleFlag);

        // StoryBgImage
        StoryBanner.AddComponent<LazyLoadTexture>().SetUrl(storyBannerUrl, (Texture2D texture) =>
        {
            StoryBanner.transform.Find("Loading").gameObject.SetActive(false);
            StoryBanner.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            StoryBanner.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        // titleIcon
        StoryBanner.AddComponent<LazyLoadTexture>().SetUrl(titleBannerUrl, (Texture2D texture) =>
        {
            StoryBanner.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        // CaptionLabel
        UILabel captionLabel = StoryBanner.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = caption;
        captionLabel.color = GetColor("#9B9B9BFF");
        captionLabel.effectColor = GetColor("#9B9B9BFF");
        StoryBanner.transform.Find("CaptionLabel").gameObject.AddComponent<GstoryKeepClass>().GstoryId = gstoryId;

        // Empty captions are queued for the shared request, exactly as in CreateBanner.
        if (string.IsNullOrEmpty(caption) && gstoryId != 0)
        {
            gstoryHashList.Add(gstoryId);
        }

        // Rating
        if (gstoryDto.StoryType == 1 || gstoryDto.StoryType == 3 || gstoryDto.StoryType == 4)
        {
            // 小劇場は何もしない
            StoryBanner.transform.Find("Rating").gameObject.SetActive(false);
            StoryBanner.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            // Same 0 to 1 mapping as CreateBanner; for example, 4.0 / 5 = 0.8.
            StoryBanner.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)rating / 5f;
            StoryBanner.transform.Find("Rating/Background").parent = StoryBanner.transform;
            StoryBanner.transform.Find("RatingCount").GetComponent<UILabel>().text = "(" + ratingCount + ")";
        }

        // ExchangePopup
        EventDelegate showDetailPopup = new EventDelegate(this, "ShowPopupStoryDetail");
        showDetailPopup.parameters[0].value = ((int)index);
        showDetailPopup.parameters[1].value = ((int)gstoryId);
        StoryBanner.GetComponent<UIEventTrigger>().onClick.Add(showDetailPopup);

        // The template's read and exchange buttons are reused here as the "read first" and "read
        // next" buttons.
        GameObject freeButton = StoryBanner.transform.Find("ReadButton").gameObject;
        GameObject nextButton = StoryBanner.transform.Find("ExchangeButton").gameObject;

        freeButton.transform.Find("Label").GetComponent<UILabel>().text = Message.ReadFirst;
        freeButton.SetActive(true);
        // The next button label is filled even when the button is hidden below.
        nextButton.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ReadChapter, chapterName);

        // With no timed next chapter, "read first" starts the first scenario directly and both the
        // next button and the countdown are hidden.
        if (nextReleaseTime == SCSTR || nextChapterId == SCINT)
        {
            SetStoryEvent(freeButton, firstScenarioId, gstoryId);
            nextButton.SetActive(false);
            StoryBanner.transform.Find("Remaining").gameObject.SetActive(false);
        }
        else
        {
            // When a timed chapter exists, "read first" goes through a confirmation that resets
            // the timed release before playing.
            SetPlayLimitFirstStoryEvent(freeButton, firstScenarioId, gstoryId);

            GameObject remainingLabel = StoryBanner.transform.Find("Remaining").gameObject;
            // DateTime.Parse throws FormatException if either string cannot be read, which would
            // stop this banner's setup partway.
            var nextReleaseDateTime = System.DateTime.Parse(nextReleaseTime, CultureInfo.InvariantCulture);
            var nowDateTime = System.DateTime.Parse(nowTime, CultureInfo.InvariantCulture);

            // A release time already reached lets the next button start the next scenario at once.
            if (nextReleaseDateTime <= nowDateTime)
            {
                remainingLabel.GetComponent<UILabel>().text = Message.FreeStoryRemainingNow;
                SetStoryEvent(nextButton, nextScenarioId, gstoryId);
            }
            else
            {
                var timeSpan = nextReleaseDateTime - nowDateTime;
                // Whole days are folded into hours. For example, 1 day 3 hours 20 minutes gives 27
                // hours, and only the hour text is shown.
                var remainingHour = timeSpan.Hours + timeSpan.Days * 24;
                var remainingMinutes = timeSpan.Minutes;
                var remainingtime = "";
                if (remainingHour > 0)
                {
                    remainingtime = string.Format(Message.FreeStoryRemainingHour, remainingHour);
                }
                else if (remainingHour <= 0 && remainingMinutes > 0)
                {
                    remainingtime = string.Format(Message.FreeStoryRemainingMinutes, remainingMinutes);
                }
                else if (remainingMinutes <= 0)
                {
                    remainingtime = string.Format(Message.FreeStoryRemainingMinutes, 1);
                }

                remainingLabel.GetComponent<UILabel>().text = remainingtime;

                UIEventTrigger nextButtonEvent = nextButton.GetComponent<UIEventTrigger>();
                // Before release, the next button's click is routed through
                // TimeLimitReleaseConfirm with the chapter id, instead of starting a story.
                TimeLimitReleaseConfirm.Singleton().SetCallTrigger(nextButtonEvent, nextChapterId);
            }

            nextButton.SetActive(true);

        }


        // Logging data for this banner, with hlid fixed at 2 as in CreateBanner.
        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add("hlid", 2);
        map.Add("tid", titleId);
        map.Add("gsid", gstoryId);
        MHomeLayoutBannerDto timelogJsonMap = new MHomeLayoutBannerDto(map);

        StoryBanner.AddComponent<HomeLayoutBannerItem>().Init(timelogJsonMap, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);

    }

    /// <summary>
    /// Bound to a tap on the banner body. UIEventTrigger.current is only set while NGUI dispatches
    /// that click.
    /// </summary>
    public void ShowPopupStoryDetail(int index, int gstoryId)
    {
        // Reads the HomeLayoutBannerItem from the object whose trigger fired. That is the banner
        // root where the create methods attached it.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        // The route is recorded before the popup opens.
        SetStoryDetailRouteEvent();
        GameObject StoryDetailPopup = Resources.Load("Prefabs/Popup/StoryDetailPopup") as GameObject;
        GameObject createdPopup = CommonPopupManager.ShowPopup(StoryDetailPopup, null);
        createdPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /// <summary>
    /// Logs which entry point opened the detail popup. A non-empty header is used as the route
    /// name.
    /// </summary>
    public void SetStoryDetailRouteEvent()
    {
        if (headerLabel != "")
        {
            EventLogDao.SetStoryDetailRoute(headerLabel);
        }
        else
        {
            // With no header, the route comes from the selected home tab. Any tab other than free,
            // new or feature logs nothing.
            if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.FREE)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_FREE_TAB);
            }
            else if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.NEW)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_NEW_TAB);
            }
            else if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.FEATURE)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_FEATURE_TAB);
            }
        }
    }

    /// <summary>
    /// Binds a click to StartStory, with the parameters in StartStory's own order (scenario,
    /// story).
    /// </summary>
    private void SetStoryEvent(GameObject obj, int scenarioId, int gstoryId)
    {

        EventDelegate story = new EventDelegate(this, "StartStory");
        story.parameters[0].value = ((int)scenarioId);
        story.parameters[1].value = ((int)gstoryId);
        obj.GetComponent<UIEventTrigger>().onClick.Add(story);
    }

    /// <summary>
    /// Same binding as SetStoryEvent, but the click first shows a confirmation through
    /// StartPlayLimitFirstStory.
    /// </summary>
    private void SetPlayLimitFirstStoryEvent(GameObject obj, int scenarioId, int gstoryId)
    {

        EventDelegate playLimitFirstStory = new EventDelegate(this, "StartPlayLimitFirstStory");
        playLimitFirstStory.parameters[0].value = ((int)scenarioId);
        playLimitFirstStory.parameters[1].value = ((int)gstoryId);
        obj.GetComponent<UIEventTrigger>().onClick.Add(playLimitFirstStory);
    }

    /// <summary>
    /// Starts a given scenario directly. The session keys are written before the scene load starts
    /// so the story scene can read them.
    /// </summary>
    private void StartStory(int scenarioId, int gstoryId)
    {
        var gstoryData = MasterDao.MGstoryDao.GetDto(gstoryId);
        // A missing story record counts as special type 0.
        var specialStoryType = gstoryData != null ? gstoryData.StoryType : 0;
        var chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        // Novel play mode is set only when the novel table exists and lists this story. Otherwise
        // the play mode key is left as it was.
        if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId))
        {
            SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
        }

        StoryHelper.SetSpecialStorySession(specialStoryType, chapterStoryType);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// Asks for confirmation before replaying the first scenario of a timed story. Only "Yes"
    /// resets the timed release and loads the story.
    /// </summary>
    private void StartPlayLimitFirstStory(int scenarioId, int gstoryId)
    {
        MessagePopup.Format popupFormat = new MessagePopup.Format();
        popupFormat.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("gstory_id", gstoryId);
            // The reset request and the scene load below are started as separate coroutines, and
            // neither waits for the other.
            StartCoroutine(TimeReleaseResetDao.Using(param));

            SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
            if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId))
            {
                SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
            }
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        // The number 20 is passed to the popup helper as given.
        CommonPopupManager.ShowSmallPopupMessage(Message.FirstRemind, null, 20, popupFormat);
    }


    /// <summary>
    /// Bound to the grid's "see more" entry in SetHomeBanner. It receives the unfiltered banner
    /// list captured there.
    /// </summary>
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);

        GameObject SeeMorePopup = Resources.Load("Prefabs/Popup/SeeMorePopup") as GameObject;
        GameObject createdPopup = CommonPopupManager.ShowPopup(SeeMorePopup, null);

        SeeMorePopup popup = createdPopup.GetComponent<SeeMorePopup>();
        // The final argument is an empty string.
        popup.ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, "");
    }

    public void OnPressBanner(GameObject dragScrollObj)
    {
    }

    public void OnReleaseBanner(GameObject dragScrollObj)
    {
    }

    /// <summary>
    /// Resumes the user's saved progress. The scenario id comes from UserDao, not from the banner.
    /// </summary>
    public void OnReadStory(int index, int gstoryId)
    {
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        int gstoryScenarioId = UserDao.GetGstoryContinueScenario(gstoryId);
        var specialStoryType = gstoryDto != null ? gstoryDto.StoryType : 0;
        var chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);

        // Both session helpers run before the scene load begins.
        StoryHelper.SetContinueSession(gstoryId, gstoryScenarioId);
        StoryHelper.SetSpecialStorySession(specialStoryType, chapterStoryType);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }


    /// <summary>
    /// Bound to the exchange button. The route is logged before the coupon check starts.
    /// </summary>
    public void OnExchangeStory(int index, int gstoryId, bool saleFlag)
    {
        SetExchangeRouteEvent();
        StartCoroutine(CouponCheck(index, gstoryId, saleFlag));
    }

    /// <summary>
    /// Same route choice as SetStoryDetailRouteEvent, but it writes the exchange route.
    /// </summary>
    public void SetExchangeRouteEvent()
    {
        if (headerLabel != "")
        {
            EventLogDao.SetExchageRoute(headerLabel);
        }
        else
        {
            if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.FREE)
            {
                EventLogDao.SetExchageRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_FREE_TAB);
            }
            else if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.NEW)
            {
                EventLogDao.SetExchageRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_NEW_TAB);
            }
            else if (HomeSceneController.nowSelectTab == HomeSceneController.TAB.FEATURE)
            {
                EventLogDao.SetExchageRoute(EventLogDao.ROUTE_STORY_LIST_CONTAINER_FEATURE_TAB);
            }
        }
    }

    /// <summary>
    /// Fetches the coupons usable for this story and then picks which exchange popup to show. The
    /// DAO is reset first, so a list left over from an earlier call is not counted.
    /// </summary>
    public IEnumerator CouponCheck(int index, int gstoryId, bool saleFlag)
    {
        GetCouponListDao.Reset();

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("m_gstory_id", gstoryId);
        // Waits for the server response before the count is checked.
        yield return StartCoroutine(GetCouponListDao.Using(param));

        // Any coupon opens the coupon-aware popup, which also gets the sale flag. With none, the
        // plain exchange popup opens.
        if (0 < GetCouponListDao.GetCouponList.Count)
        {
            var gstoryExchangeCouponPopup = Resources.Load("Prefabs/Popup/GstoryExchangeCouponPopup") as GameObject;
            GameObject createdPopup = CommonPopupManager.ShowPopup(gstoryExchangeCouponPopup, null);

            int exchangeItemId = GetCouponListDao.MExchangeGetItemId;
            int couponItemId = 3;
            // couponItemId is passed as the fixed value 3.
            createdPopup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(exchangeItemId, gstoryId, couponItemId, index, saleFlag);
        }
        else
        {
            SetExchange(index, gstoryId);
            yield break;
        }
    }

    /// <summary>
    /// Opens the plain exchange popup for one story. The index argument is not used.
    /// </summary>
    public void SetExchange(int index, int gstoryId)
    {
        GameObject gstoryExchangePopup = Resources.Load("Prefabs/Popup/GstoryExchangePopup") as GameObject;
        GameObject createdPopup = CommonPopupManager.ShowPopup(gstoryExchangePopup, null);

        createdPopup.GetComponent<GstoryExchangePopup>().SetData(gstoryId);
    }

    /// <summary>
    /// Parses an HTML colour code such as "#9B9B9BFF", which is the same grey at full alpha. The
    /// success flag from TryParseHtmlString is ignored.
    /// </summary>
    private UnityEngine.Color GetColor(string colorCode)
    {
        var color = new UnityEngine.Color();
        UnityEngine.ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// Set by SetHomeBanner. It stays empty when the header text is empty, and the route methods
    /// then fall back to the selected tab.
    /// </summary>
    private string headerLabel = "";
    /// <summary>
    /// Static, so all instances share it. Each fill method replaces it, and the create methods add
    /// the ids of stories whose caption was empty.
    /// </summary>
    private static HashSet<int> gstoryHashList = new HashSet<int>();
}
