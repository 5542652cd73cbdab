/*
 * Builds and drives a scrollable "see more" popup with NGUI, listing stories, titles or bundles as
 * rows cloned from template objects. Awake caches the scroll table, its three sections and their
 * grids, and detaches each row template. One of the three Show methods then fills the header and
 * clones a row per entry. Each row is named by its list index, and the index maps record which
 * story or bundle each row holds. Click handlers open detail, exchange or coupon popups, or change
 * scene. On popup close the matching rows are refreshed from purchase state, and scroll position
 * is passed between scene loads through SessionData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SeeMorePopup : MonoBehaviour
{

    /// <summary>
    /// Maps a story row's index, which is also its GameObject name under mStoryGrid, to its gstory
    /// id. The close callback of the story detail popup walks it to refresh every purchased row.
    /// Dictionary.Add throws on a repeated key, so each index can be filled only once per instance.
    /// </summary>
    private Dictionary<int, int> mIndexToGstory = new Dictionary<int, int>();
    /// <summary>
    /// Maps a bundle row's index, which is also its name under mBundleGrid, to its bundle id. The
    /// bundle popups' close callbacks walk it to hide exchange buttons.
    /// </summary>
    private Dictionary<int, int> mIndexToBundle = new Dictionary<int, int>();

     [SerializeField]GameObject[] containers;

    private Transform contentsTable;
    private GameObject mContentHeader = null;
    private GameObject mHeaderLabel = null;
    private GameObject mHeaderImg = null;
    private Transform mStory;
    private Transform mTitle;
    private Transform mBundle;
    private Transform mStoryGrid;
    private GameObject mStoryBase;
    private Transform mTitleGrid;
    private GameObject mTitleBase;
    private Transform mBundleGrid;
    private GameObject mBundleBase;
    /// <summary>
    /// Number of entries handed to the last ShowSeeMorePopup call, counting entries whose layout
    /// type or data produced no row. Only ShowSeeMorePopup sets it. Any non-zero value starts the
    /// caption polling in Update.
    /// </summary>
    private int baneerCount = 0;

    private UILabel storyLabel;
    /// <summary>
    /// Static, so it is shared by every instance of this component. It collects gstory ids whose
    /// caption was empty when the row was built, so they can be requested in one batch.
    /// ShowSeeMorePopup and ShowSeeMoreFeaturePopup replace it before building rows.
    /// </summary>
    static HashSet<int> gstoryHashList = new HashSet<int>();

    /// <summary>
    /// Set once Update finds a non-empty caption on every story row it can locate. Until then it
    /// stays false and polling continues.
    /// </summary>
    private bool isCompNewList = false;

    void Awake()
    {
        // Every child of the table is deactivated here, including the header texture, header label
        // and all three sections. Nothing shows until a Show method turns on the parts it fills.
        contentsTable = transform.Find("ScrollPanel/Table").transform;

        foreach (Transform transform in contentsTable)
        {
            transform.gameObject.SetActive(false);
        }
        // The content header label sits outside the scroll table. Its text is reused later as a
        // suffix for the exchange and detail route logs.
        mContentHeader = transform.Find("ContentHeader/Label").gameObject;
        mHeaderImg = contentsTable.transform.Find("Texture").gameObject;
        mHeaderLabel = contentsTable.transform.Find("Label").gameObject;

        mStory = contentsTable.transform.Find("Story");
        mTitle = contentsTable.transform.Find("Title");
        mBundle = contentsTable.transform.Find("Bundle");

        mStoryGrid = mStory.transform.Find("StoryGrid");
        mTitleGrid = mTitle.transform.Find("TitleGrid");
        mBundleGrid = mBundle.transform.Find("BundleGrid");
        mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
        mTitleBase = mTitleGrid.Find("TitleBase").gameObject;
        mBundleBase = mBundleGrid.Find("BundleBase").gameObject;

        // The templates are moved out of their grids to the popup root. Grid Reposition and the
        // index-name Find calls then only see clones. Clones made from these inactive templates
        // start inactive, so every Create method activates its row as its last step.
        mStoryBase.transform.parent = transform;
        mTitleBase.transform.parent = transform;
        mBundleBase.transform.parent = transform;

        mStoryBase.SetActive(false);
        mTitleBase.SetActive(false);
        mBundleBase.SetActive(false);

    }

    /// <summary>
    /// Polls each frame until story captions that were empty at build time have arrived, presumably
    /// through the HomeCaptionDao request started in ShowSeeMorePopup. Example: with three rows, if
    /// row 1's caption is still empty, isCompNewList drops back to false and all three rows are
    /// rewritten on the next frame.
    /// </summary>
    void Update()
    {
        if( baneerCount != 0 && !isCompNewList )
        {
            isCompNewList = true;
            for(int i=0; i<baneerCount; i++){
                // Indices whose row was never created return null and are skipped. Indices from a
                // layout type that builds title rows are skipped the same way.
                var noveltextTransform = mStoryGrid.Find( i.ToString() + "/CaptionLabel" );
                if( noveltextTransform != null ){
                    var novelText = noveltextTransform.GetComponent<UILabel>();
                    // The id comes from the GstoryKeepClass that CreateBanner3 attached to the
                    // caption label.
                    var caption = HomeDao.GetStoryCaption( noveltextTransform.GetComponent<GstoryKeepClass>().GstoryId );
                    novelText.text = caption;
                    if(string.IsNullOrEmpty(novelText.text)){
                        isCompNewList = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Order matters here. The header is set first, then one row per banner, then the grids and
    /// table are repositioned, then caption fetching and polling start. Scroll position is restored
    /// last, because the layout must exist before an offset is applied. When the list is empty, the
    /// method returns after the repositioning, so no captions are requested and no scroll state or
    /// pending detail popup is consumed.
    /// </summary>
    public void ShowSeeMorePopup(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId, string label = "")
    {
        // A fresh set, so ids from an earlier popup are not requested again.
        gstoryHashList = new HashSet<int>();

        var headerData = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);

        // ヘッダー(タイトル&テキスト)を生成（ヘッダー画像はバナー／マンガ／小説それぞれ保持）

        if (HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId) != null && HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel != "")
        {
            // A non-empty display label from the layout master wins. Otherwise the label argument
            // is used. With neither, the header is hidden and the scroll panel is enlarged to take
            // its place.
            mContentHeader.GetComponent<UILabel>().text = HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel;
        }
        else if(label != "")
        {
            mContentHeader.GetComponent<UILabel>().text = label;
        }
        else
        {
            // Hiding the header moves the scroll panel to y 40, sets its clip height to 720 and
            // sets its clip offset to (0, -26). The x centre and width are kept.
            transform.Find("ContentHeader").gameObject.SetActive(false);
            transform.Find("ScrollPanel").transform.localPosition = new Vector3(0, 40, 0);
            var obj = transform.Find("ScrollPanel").transform;
            var panel = obj.GetComponent<UIPanel>();
            panel.clipRange = new Vector4(panel.clipRange.x,0f,panel.clipRange.z,720f);
            panel.clipOffset = new Vector2(0f,-26f);
        }



        // 全件取得でPOPUP_IDが取得できない場合はRegulation
        if( headerData != null ){
            var headerLabel = headerData.Label;
            var headerUrl = headerData.ImgUrl;

            if (!string.IsNullOrEmpty(headerLabel))
            {

                // Add return char to CaptionLabel
                headerLabel = headerLabel.Replace("　", "\n");
                // Full-width spaces become line breaks. The bracketed hex prefix is an NGUI colour
                // tag applied to the whole label.
                mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + headerLabel;
                mHeaderLabel.SetActive(true);

            }

            if (headerUrl.Length > 0)
            {
                // The texture is shown with alpha 0 and its TweenAlpha is then enabled, so the
                // image fades in once it arrives. The Loading child is hidden at the same time.
                mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerUrl, (Texture2D texture) => {
                    mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);
                    var icon = mHeaderImg.GetComponent<UITexture>();
                    icon.mainTexture = texture;
                    icon.alpha = 0;
                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
                });
                mHeaderImg.SetActive(true);            }
        }

        // ヘッダー(タイトル&テキスト)を生成終
        
        int index = 0;
        
        foreach (var homeLayoutBannerDto in homeLayoutBannerList)
        {

            // Layout types 2, 4, 13, 14, 15, 17 and 18 build story rows, and type 1 builds title
            // rows. Any other type builds nothing for the entry, but index still advances. Row
            // names can therefore have gaps.
            switch (layoutType)
            {
                case 2:
                case 13:
                case 14:
                case 15:
                case 4:
                case 17:
                case 18:
                    mStory.gameObject.SetActive(true);
                    CreateBanner3(index, homeLayoutBannerDto.GstoryId);
                    break;
                case 1:
                    mTitle.gameObject.SetActive(true);
                    CreateBanner2(index, homeLayoutBannerDto);
                    break;

            }

            index++;
        }

        // The grids are repositioned before the table, so the table measures the sections at their
        // final heights.
        mStoryGrid.GetComponent<UIGrid>().Reposition();
        mTitleGrid.GetComponent<UIGrid>().Reposition();
        contentsTable.GetComponent<UITable>().Reposition();

        if(index <= 0){
            return;
        }

        // Example: a list of 5 banners gives baneerCount 5. Update then checks rows "0" to "4".
        baneerCount = index;

        if(gstoryHashList.Count != 0)
        {
            List<int> gstorylist = gstoryHashList.ToList();
            Dictionary<string, object> queries = new Dictionary<string, object>();
            queries.Add("gstory_id", gstorylist);
            // Only ids whose captions were empty are sent, as one list under "gstory_id".
            StartCoroutine(HomeCaptionDao.Using(queries));
        }

        // スクロールバー調整
        if( SessionData.Get<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, 0) > 0 ||
            SessionData.Get<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, 0) > 0 )
        {
            var localPosY = SessionData.Get<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, 0);
            var offsetY = SessionData.Get<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, 0);

            transform.Find("ScrollPanel").localPosition = new Vector3(transform.Find("ScrollPanel").localPosition.x, localPosY, transform.Find("ScrollPanel").localPosition.z);
            transform.Find("ScrollPanel").GetComponent<UIPanel>().clipOffset = new Vector2(transform.Find("ScrollPanel").GetComponent<UIPanel>().clipOffset.x, offsetY);

            SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, 0);
            SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, 0);
        }
        // スクロールバー調整終

        if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
        {
            // The flag is cleared before the detail popup opens, so it is consumed only once.
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            ShowPopupStoryDetail(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
        }

    }

    // 同じ作品の試し読み一覧クリック時
    public void ShowSeeMoreBundlPopup(int layoutId, int popupId, IList<MBundleGetItemDto> sameBundleList)
    {
        // ヘッダー(タイトル&テキスト)を生成（ヘッダー画像はバナー／マンガ／小説それぞれ保持）
        var headerData = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);

        if( HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId) != null && HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel != "")
        {
            mContentHeader.GetComponent<UILabel>().text = HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel;
        }
        else
        {
            transform.Find("ContentHeader").gameObject.SetActive(false);
            transform.Find("ScrollPanel").transform.localPosition = new Vector3(0, 40, 0);
            var obj = transform.Find("ScrollPanel").transform;
            var panel = obj.GetComponent<UIPanel>();
            panel.clipRange = new Vector4(panel.clipRange.x,0f,panel.clipRange.z,720f);
            panel.clipOffset = new Vector2(0f,-26f);
        }


        // The master list is read only when sameBundleList is null.
        var bundleList = MasterDao.MBundleDao != null ? MasterDao.MBundleDao.GetDtoList() : null;

        // 全件取得でPOPUP_IDが取得できない場合はRegulationのみで初期化されて返却されてくる
        if( headerData != null ){
            var label = headerData.Label;
            var headerUrl = headerData.ImgUrl;

            if (!string.IsNullOrEmpty(label))
            {

                // Add return char to CaptionLabel
                label = label.Replace("　", "\n");
                mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + label;
                mHeaderLabel.SetActive(true);

            }

            if (headerUrl.Length > 0)
            {
                mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerUrl, (Texture2D texture) => {
                    mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);
                    var icon = mHeaderImg.GetComponent<UITexture>();
                    icon.mainTexture = texture;
                    icon.alpha = 0;
                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
                });
                mHeaderImg.SetActive(true);
            }
        }
        // ヘッダー(タイトル&テキスト)を生成終

        int index = 0;
        if (sameBundleList == null)
        {
            // CreateBanner returns without a row when the bundle master is missing. The index is
            // still used up, so row names stay equal to list positions.
            foreach (MBundleDto bundle in bundleList)
            {
                mBundle.gameObject.SetActive(true);
                CreateBanner(index, bundle.BundleId);
                index++;
            }
        } else {

            foreach (MBundleGetItemDto bundle in sameBundleList)
            {
                mBundle.gameObject.SetActive(true);
                CreateBanner(index, bundle.BundleId);
                index++;
            }
        }

        mBundleGrid.GetComponent<UIGrid>().Reposition();
        contentsTable.GetComponent<UITable>().Reposition();
    }

    // featureList対応
    public void ShowSeeMoreFeaturePopup(IList<MFeatureListDto> featureList, string label, int popupId)
    {
        gstoryHashList = new HashSet<int>();

        // Only the label argument decides whether the header stays. The layout master is not
        // consulted here.
        if (label != "")
        {
            mContentHeader.GetComponent<UILabel>().text = label;
        }
        else
        {
            transform.Find("ContentHeader").gameObject.SetActive(false);
            transform.Find("ScrollPanel").transform.localPosition = new Vector3(0, 40, 0);
            var obj = transform.Find("ScrollPanel").transform;
            var panel = obj.GetComponent<UIPanel>();
            panel.clipRange = new Vector4(panel.clipRange.x, 0f, panel.clipRange.z, 720f);
            panel.clipOffset = new Vector2(0f, -26f);
        }

        var headerData = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);

        // 全件取得でPOPUP_IDが取得できない場合はRegulation
        if (headerData != null)
        {
            var headerLabel = headerData.Label;
            var headerUrl = headerData.ImgUrl;

            if (!string.IsNullOrEmpty(headerLabel))
            {

                // Add return char to CaptionLabel
                headerLabel = headerLabel.Replace("　", "\n");
                mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + headerLabel;
                mHeaderLabel.SetActive(true);

            }

            if (headerUrl.Length > 0)
            {
                mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerUrl, (Texture2D texture) => {
                    mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);
                    var icon = mHeaderImg.GetComponent<UITexture>();
                    icon.mainTexture = texture;
                    icon.alpha = 0;
                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
                });
                mHeaderImg.SetActive(true);
            }
        }

        // ヘッダー(タイトル&テキスト)を生成終

        int index = 0;

        foreach (var featureData in featureList)
        {
            mStory.gameObject.SetActive(true);
            CreateBanner3(index, int.Parse(featureData.ActionData));

            index++;
        }

        mStoryGrid.GetComponent<UIGrid>().Reposition();
        // The title grid is repositioned as well, even though this method only adds story rows.
        mTitleGrid.GetComponent<UIGrid>().Reposition();
        contentsTable.GetComponent<UITable>().Reposition();

        if (gstoryHashList.Count != 0)
        {
            List<int> gstorylist = gstoryHashList.ToList();
            Dictionary<string, object> queries = new Dictionary<string, object>();
            queries.Add("gstory_id", gstorylist);
            StartCoroutine(HomeCaptionDao.Using(queries));
        }

    }

    /// <summary>
    /// Builds one story row. Missing gstory or title data returns before anything is cloned. Such
    /// an index then has no row and no map entry. The row can show a read button, an exchange
    /// button, both or neither, depending on purchase state, free chapter, play limit flag and
    /// exchange points.
    /// </summary>
    void CreateBanner3(int index, int gId)
    {
        // バナーの値設定
        var gstoryId = gId;

        var gstoryData = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryData == null)
        {
            return;
        }

        var titleId = gstoryData.TitleId;
        var titleData = MasterDao.MTitleDao.GetDto(titleId);
        if (titleData == null)
        {
            return;
        }

        string url = gstoryData.ImgUrl;
        string name = titleData.Name;
        string story = gstoryData.Name;
        string displayText = gstoryData.Detail;
        string caption = HomeDao.GetStoryCaption(gstoryId);

        Color bgColor = titleData.BgColor1;
        Color textColor = titleData.TextColor1;
        bool newFlag = gstoryData.NewStoryFlag;
        double ratingAverage = gstoryData.RatingAverage;
        int ratingCount = gstoryData.RatingCount;

        // 次に生成すべきものをTableとしてプルアップ
        var obj = Instantiate(mStoryBase, mStoryGrid);
        obj.name = index.ToString();
        this.mIndexToGstory.Add(index, gstoryId);

        // ストーリー詳細をポップアップ
        EventDelegate ed = new EventDelegate(this, "ShowPopupStoryDetail");
        // NGUI's EventDelegate binds the method by name. The parameter slots are filled in the
        // order of the target method's arguments.
        ed.parameters[0].value = gstoryId;
        obj.GetComponent<UIEventTrigger>().onClick.Add(ed);

        obj.AddComponent<LazyLoadTexture>().SetUrl(url, (Texture2D texture) => {
            obj.transform.Find("Loading").gameObject.SetActive(false);
            var icon = obj.transform.Find("Icon").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0;
            obj.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        obj.transform.Find("Story").GetComponent<UILabel>().text = story;

        var titleLabel = obj.transform.Find("TitleLabel").GetComponent<UILabel>();
        titleLabel.text = name;
        titleLabel.color = textColor;

        obj.transform.Find("Shadow").gameObject.GetComponent<UISprite>().color = bgColor;
        obj.transform.Find("NewBand").gameObject.SetActive(newFlag);

        UILabel captionlabel = obj.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionlabel.text = caption;
        captionlabel.color = GetColor("#9B9B9BFF");
        captionlabel.effectColor = GetColor("#9B9B9BFF");
        // Stores the id on the caption label itself, so Update can look up the caption again
        // without the index map.
        obj.transform.Find("CaptionLabel").gameObject.AddComponent<GstoryKeepClass>().GstoryId = gstoryId;
        // An id of 0 is never queued for fetching, even with an empty caption.
        if(string.IsNullOrEmpty(caption) && gstoryId != 0)
        {
            gstoryHashList.Add(gstoryId);
        }


        // 配信方法によってはレーティングを表示しない
        if (gstoryData.StoryType == 1 || gstoryData.StoryType == 3 || gstoryData.StoryType == 4)
        {
            obj.transform.Find("Rating").gameObject.SetActive(false);
            obj.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            // The average is scaled into 0 to 1. For example, 4.0 gives 0.8 and 2.5 gives 0.5.
            obj.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)ratingAverage / 5f;

            // The background is moved out from under Rating to the row root. It is then no longer
            // a child of the progress bar object.
            obj.transform.Find("Rating/Background").parent = obj.transform;

            obj.transform.Find("RatingCount").GetComponent<UILabel>().text = "(" + ratingCount.ToString() + ")";
        }


        bool isPurchased = UserDao.isGstoryPurchase(gstoryId);

        // 購入済み、または無料ストーリーの場合は読むボタン表示
        if (isPurchased || gstoryData.FreeChapterId != 0)
        {
            if (gstoryData.PlayLimitStoryFlag == 0)
            {
                var readButton = obj.transform.Find("ReadButton").gameObject;
                UILabel readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
                // The label is picked in order: purchased or no exchange cost gives "read". Then
                // AllStoryFreeFlag 1 or 2 gives the all-free text. Anything else gives the trial
                // text.
                if (isPurchased || gstoryData.ExchangePoint <= 0)
                {
                    readLabel.text = Message.Read;
                }
                else if (gstoryData.AllStoryFreeFlag == 1)
                {
                    readLabel.text = Message.AllFreeRead;
                }
                else if (gstoryData.AllStoryFreeFlag == 2)
                {
                    readLabel.text = Message.AllFreeRead;
                }
                else
                {
                    readLabel.text = Message.TrialRead;
                }

                EventDelegate ed3 = new EventDelegate(this, "OnReadStory");
                ed3.parameters[0].value = index;
                ed3.parameters[1].value = gstoryId;
                readButton.GetComponent<UIEventTrigger>().onClick.Add(ed3);
                readButton.SetActive(true);
            }
        }

        // 購入されていない場合は交換ボタン表示
        if (!isPurchased && 0 < gstoryData.ExchangePoint && gstoryData.PlayLimitStoryFlag == 0)
        {
            //グストリ交換処理
            var exchangeButton = obj.transform.Find("ExchangeButton").gameObject;
            UILabel rentalPointLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
            bool saleFlag = false;
            // saleFlag is passed to the exchange handler. It is true for a master sale price or a
            // per-user time sale.
            if (gstoryData.SaleBeforeExchangePoint > 0 || UserDao.isGstoryTimeSale(gstoryId))
            {
                saleFlag = true;
            }
            rentalPointLabel.text = string.Format(Message.ExchangePointText, gstoryData.ExchangePoint.ToString());

            EventDelegate ed2 = new EventDelegate(this, "OnExchangeStory");
            ed2.parameters[0].value = index;
            ed2.parameters[1].value = gstoryId;
            ed2.parameters[2].value = saleFlag;
            exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(ed2);

            exchangeButton.SetActive(true);

            //セール中の場合は表示変更
            if (gstoryData.SaleBeforeExchangePoint > 0)
            {
                var sale_object = exchangeButton.transform.Find("SaleObject");
                UILabel beforePointLabel = sale_object.Find("BeforePointLabel").GetComponent<UILabel>();
                UILabel afterPointLabel = sale_object.Find("AfterPointLabel").GetComponent<UILabel>();
                UILabel discountLabel = sale_object.Find("DiscountLabel").GetComponent<UILabel>();
                // Example: 300 points before and 200 now give a discount of 100. The sale panel
                // replaces the plain label only when the difference is above zero.
                double saleDiscountPoint = gstoryData.SaleBeforeExchangePoint - gstoryData.ExchangePoint;
                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryData.SaleBeforeExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, gstoryData.ExchangePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, saleDiscountPoint);

                if (saleDiscountPoint > 0)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    sale_object.gameObject.SetActive(true);
                }
            }
            else if (UserDao.isGstoryTimeSale(gstoryId))
            {
                int timeSalePoint = UserDao.GetTimeSalePoint(gstoryId);
                var sale_object = exchangeButton.transform.Find("SaleObject");
                UILabel beforePointLabel = sale_object.Find("BeforePointLabel").GetComponent<UILabel>();
                UILabel afterPointLabel = sale_object.Find("AfterPointLabel").GetComponent<UILabel>();
                UILabel discountLabel = sale_object.Find("DiscountLabel").GetComponent<UILabel>();
                // For a time sale, the discount is the base cost minus the user's time-sale price,
                // not the master sale price.
                double saleDiscountPoint = gstoryData.BaseExchangePoint - timeSalePoint;
                beforePointLabel.text = string.Format(Message.ExchangePointText, gstoryData.BaseExchangePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, timeSalePoint);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, saleDiscountPoint);

                if (saleDiscountPoint > 0)
                {
                    exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                    sale_object.gameObject.SetActive(true);
                }
            }
        }

        // バナーリンク時表示ダイアログ
        var displayLabel = obj.transform.Find("DisplayLabel").gameObject;

        if(!string.IsNullOrEmpty(displayText)) {
            displayLabel.transform.Find("Label").GetComponent<UILabel>().text = displayText;
        } else {
            // Rows with no detail text hide the band altogether.
            displayLabel.SetActive(false);
        }

        obj.SetActive(true);
    }

    // タイトル生成関数【横置き】
    void CreateBanner2(int index, MHomeLayoutBannerDto homeLayoutBannerDto)
    {
        // バナーの値設定
        var titleId = homeLayoutBannerDto.TitleId;
        string urlA = MasterDao.MTitleDao.GetDto(titleId).IntroImgUrl;
        string urlB = MasterDao.MTitleDao.GetDto(titleId).ImgUrl;
        string displayText = MasterDao.MTitleDao.GetDto(titleId).Caption;

        // 次に生成すべきものをTableとしてプルアップ
        var obj = Instantiate(mTitleBase, mTitleGrid);
        obj.name = index.ToString();
        EventDelegate ed = new EventDelegate(this, "ShowPopupTitleDetail");
        ed.parameters[0].value = titleId;
        obj.GetComponent<UIEventTrigger>().onClick.Add(ed);

        obj.AddComponent<LazyLoadTexture>().SetUrl(urlA, (Texture2D texture) => {
            obj.transform.Find("Loading").gameObject.SetActive(false);
            var icon = obj.transform.Find("Icon").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0;
            obj.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        // A second LazyLoadTexture is added to the same row for the logo. Unlike the icon, the
        // logo has no fade-in.
        obj.AddComponent<LazyLoadTexture>().SetUrl(urlB, (Texture2D texture) => {
            obj.transform.Find("TitleLogo/Loading").gameObject.SetActive(false);
            obj.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        obj.transform.Find("Caption/CaptionLabel").GetComponent<UILabel>().text = "[0e1438]" + displayText;

        obj.transform.Find("PrologueButton/Label").GetComponent<UILabel>().text = Message.PrologueLabel;
        EventDelegate ed2 = new EventDelegate(this, "OnTapPrologue");
        ed2.parameters[0].value = titleId;
        obj.transform.Find("PrologueButton").GetComponent<UIEventTrigger>().onClick.Add(ed2);

        GameObject adSprite = obj.transform.Find("AdSprite").gameObject;

        // The introduction label DTO supplies the band's text, text colour and background colour.
        if (MasterDao.MTitleIntroductionLabelDao.GetDto(titleId) != null)
        {
            var adText = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).Label;
            var bgColor = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).BgColor;
            var textColor = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).TextColor;

            adSprite.transform.Find("Label").GetComponent<UILabel>().text = adText;
            adSprite.transform.Find("Label").GetComponent<UILabel>().color = textColor;

            adSprite.GetComponent<UISprite>().color = bgColor;
        }
        else
        {
            adSprite.SetActive(false);
        }

        obj.SetActive(true);
    }

    // 試し読み｜バナー生成
    void CreateBanner(int index, int bId)
    {
        // バナーの値設定
        var bundleId = bId;

        // Either a missing bundle master or a missing bundle returns before cloning. That index
        // then has no row and no entry in mIndexToBundle.
        MBundleDao bundleDao = MasterDao.MBundleDao;
        if (bundleDao == null)
        {
            return;
        }

        MBundleDto bundleData = bundleDao.GetDto(bundleId);
        if (bundleData == null)
        {
            return;
        }

        string bundleName = bundleData.Name;
        string url = bundleData.ImgUrl;
        string caption = bundleData.Caption;
        string labelText = bundleData.Label;

        // 次に生成すべきものをTableとしてプルアップ
        var obj = Instantiate(mBundleBase, mBundleGrid);
        obj.name = index.ToString();
        // Recorded so the bundle popups' close callbacks can find this row again by name.
        this.mIndexToBundle.Add(index, bundleId);

        // 試し読み詳細をポップアップ
        EventDelegate ed = new EventDelegate(this, "ShowPopupBundleDetail");
        ed.parameters[0].value = bundleId;
        obj.GetComponent<UIEventTrigger>().onClick.Add(ed);

        obj.AddComponent<LazyLoadTexture>().SetUrl(url, (Texture2D texture) => {
            obj.transform.Find("Loading").gameObject.SetActive(false);
            var icon = obj.transform.Find("Icon").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0;
            obj.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        obj.transform.Find("Caption/CaptionLabel").GetComponent<UILabel>().text = "[0e1438]" + caption;
        obj.transform.Find("Bundle").GetComponent<UILabel>().text = "[0e1438]" + bundleName;

        var shadow = obj.transform.Find("Shadow").gameObject;

        // バナーは交換ボタン非表示。遷移先で交換可能
        var exchangeButton = obj.transform.Find("ExchangeButton").gameObject;
        UILabel messageLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
        exchangeButton.SetActive(false);
        messageLabel.text = Message.BundleListDetail;
        EventDelegate ed2 = new EventDelegate(this, "ShowPopupBundleDetail");
        ed2.parameters[0].value = bundleId;
        exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(ed2);

        var displayLabel = obj.transform.Find("DisplayLabel").gameObject;

        if(!string.IsNullOrEmpty(labelText)) {
            // Unlike the story row, the band is activated explicitly when text exists.
            displayLabel.SetActive(true);
            displayLabel.transform.Find("Label").GetComponent<UILabel>().text = labelText;
        } else {
            displayLabel.SetActive(false);
        }

        obj.SetActive(true);
    }

    // クーポン交換ポップアップ
    public void OnExchangeStory(int index, int gstoryId, bool saleFlag)
    {
        // 交換経路ログを保持する
        EventLogDao.SetExchageRoute(EventLogDao.ROUTE_SEE_MORE_POPUP + mContentHeader.GetComponent<UILabel>().text);

        StartCoroutine(CouponCheck(index, gstoryId, saleFlag));

    }

    /// <summary>
    /// Coroutine that asks the server for coupons for this story, then opens either the coupon
    /// popup or the plain exchange popup. Both popups refresh the row through SetPurchaseButton
    /// when they close.
    /// </summary>
    public IEnumerator CouponCheck(int index, int gstoryId, bool saleFlag)
    {
        // The coupon DAO is cleared first, so a list from an earlier story cannot be read.
        GetCouponListDao.Reset();

        Dictionary<string, object> queries = new Dictionary<string, object>();
        queries.Add("m_gstory_id", gstoryId);
        // Waits for the request to finish before the list is read.
        yield return StartCoroutine(GetCouponListDao.Using(queries));

        if (GetCouponListDao.GetCouponList.Count != 0){
            // exchangeGparaStatus is fixed at 2 and passed unchanged to the coupon popup.
            int m_titleid, exchangeGparaStatus = 2;

            m_titleid = GetCouponListDao.MExchangeGetItemId;

            var gstoryExchangeCouponPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"), () => {
                // Runs when the coupon popup closes. The story row is updated only if the purchase
                // has gone through by then.
                SetPurchaseButton(index, gstoryId);
            }).GetComponent<GstoryExchangeCouponPopup>();

            gstoryExchangeCouponPopup.SetLayout(m_titleid, gstoryId, exchangeGparaStatus,index,saleFlag);
        }else{
            SetPurchase(index, gstoryId);
        }
    }

    // 通常ポップアップ
    public void SetPurchase(int index, int gstoryId)
    {
        var exchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => {
            SetPurchaseButton(index, gstoryId);
        }).GetComponent<GstoryExchangePopup>();

        exchangePopup.SetData(gstoryId);
    }

    /// <summary>
    /// Refreshes one story row after a possible purchase. It finds the row by its index name under
    /// mStoryGrid, hides the exchange button, and shows a "read" button if the story has no play
    /// limit. Nothing changes while the story is still unpurchased.
    /// </summary>
    public void SetPurchaseButton(int index, int gstoryId)
    {
        if (UserDao.isGstoryPurchase(gstoryId))
        {
            string indexString = "";
            indexString = index.ToString();

            var obj = mStoryGrid.Find(indexString).gameObject;
            obj.transform.Find("ExchangeButton").gameObject.SetActive(false);

            if (MasterDao.MGstoryDao.GetDto(gstoryId).PlayLimitStoryFlag == 0)
            {
                obj.transform.Find("ReadButton").gameObject.SetActive(true);
                obj.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.Read;
            }
        }
    }

    // バンドルポイントボタン処理
    public void OnBundlePointButton(int bundleId)
    {
        // Runs as a coroutine because the exchange item id must first be fetched from the server.
        StartCoroutine(ShowBundleExchangePopup(bundleId));
    }

    /// <summary>
    /// Posts the bundle id and waits for the reply. An empty reply ends the coroutine without
    /// opening a popup. Otherwise the "m_bundle_id" field of the reply JSON is used as the exchange
    /// item id.
    /// </summary>
    IEnumerator ShowBundleExchangePopup(int bundleId)
    {
        // 通信して、ポップアップを開ける交換商品IDをもらって、交換ポップアップを開く
        Dictionary<string, object> queries = new Dictionary<string, object>();
        queries.Add("m_bundle_id", bundleId);
        string responseData = "";
        yield return CommonWebRequest.Api("/api/get_exchange_item_id_api.php", queries, (string response) => {
                responseData = response;
            });

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var jsonData = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        var itemId = System.Convert.ToInt32(jsonData["m_bundle_id"]);

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => {
            // On close, any bundle row that contains a purchased story has its exchange button
            // hidden. All bundles in mIndexToBundle are checked, not only the one exchanged.
            foreach (KeyValuePair<int, int> kvp1 in mIndexToBundle)
            {
                foreach (MBundleGetItemDto dto2 in (MasterDao.MBundleGetItemDao != null ? MasterDao.MBundleGetItemDao.GetDtoList(kvp1.Value) : null))
                {
                    if (UserDao.isGstoryPurchase(dto2.GstoryId))
                    {
                        string indexString = "";
                        indexString = kvp1.Key.ToString();

                        var obj = mBundleGrid.Find(indexString).gameObject;
                        obj.transform.Find("ExchangeButton").gameObject.SetActive(false);
                    }
                }
            }

        }).GetComponent<ExchangePopup>().ShowPopupExchangeItem(itemId);
    }

    // ストーリー「作品をよむ」クリック時
    public void OnReadStory(int index, int gstoryId)
    {

        // スクロールバーの位置を取得してセッションに保存
        var localPosY = transform.Find("ScrollPanel").localPosition.y;
        var offsetY = transform.Find("ScrollPanel").GetComponent<UIPanel>().clipOffset.y;

        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, localPosY);
        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, offsetY);

        if( SessionData.Get<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0) == 1 )
        {
            SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_STORY_START_FLAG, 1);
        }

        int continueScenarioId = UserDao.GetGstoryContinueScenario(gstoryId);

        // Only one of the two keys is written: a positive continue scenario id, or the gstory id.
        if (0 < continueScenarioId)
        {
            SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, continueScenarioId);
        } else{
            SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        }

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    // ストーリー読むスタート
    void StartStory(int scenarioId)
    {

        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    // 制限あり初回ストーリー「最初から読む」クリック時の再表示
    void StartPlayLimitFirstStory(int scenarioId, int gstoryId)
    {

        var format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () => {
            CommonPopupManager.ClosePopup();

            Dictionary<string, object> queries = new Dictionary<string, object>();
            queries.Add("gstory_id", gstoryId);
            StartCoroutine(TimeReleaseResetDao.Using(queries));

            SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        },
            Message.No, () => {
                CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.FirstRemind, null, 20, format);

    }

    // ストーリー詳細をポップアップ
    public void ShowPopupStoryDetail(int gstoryId)
    {
        // 詳細経路ログを保持する
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_SEE_MORE_POPUP + mContentHeader.GetComponent<UILabel>().text);

        // Also the EventDelegate target set up in CreateBanner3, and called again from
        // ShowSeeMorePopup when STORY_DETAIL_POPUP_FLAG is set.
        Debug.Log("CLICK.STORY:" + gstoryId);

        // スクロールバーの位置を取得してセッションに保存
        var localPosY = transform.Find("ScrollPanel").localPosition.y;
        var offsetY = transform.Find("ScrollPanel").GetComponent<UIPanel>().clipOffset.y;

        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, localPosY);
        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, offsetY);

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () => {
            foreach (KeyValuePair<int, int> kvp1 in this.mIndexToGstory)
            {
                if (UserDao.isGstoryPurchase(kvp1.Value))
                {
                    string indexString = "";
                    indexString = kvp1.Key.ToString();

                    var obj = mStoryGrid.Find(indexString).gameObject;
                    obj.transform.Find("ExchangeButton").gameObject.SetActive(false);

                    if (MasterDao.MGstoryDao.GetDto(kvp1.Value).PlayLimitStoryFlag == 0)
                    {
                        obj.transform.Find("ReadButton").gameObject.SetActive(true);
                        obj.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.Read;
                    }
                }
            }
        }).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    // タイトル画面へ遷移
    public void ShowPopupTitleDetail(int titleId)
    {
        Debug.Log("CLICK.TITLE:" + titleId);
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    // 試し読み詳細をポップアップ
    public void ShowPopupBundleDetail(int bundleId)
    {
        Debug.Log("CLICK.BUNDLEID:" + bundleId);

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () => {

            foreach (KeyValuePair<int, int> kvp1 in this.mIndexToBundle)
            {
                // Each mapped bundle's item list is scanned. Any purchased story in it hides the
                // exchange button of that row.
                foreach (MBundleGetItemDto dto2 in (MasterDao.MBundleGetItemDao != null ? MasterDao.MBundleGetItemDao.GetDtoList(kvp1.Value) : null))
                {

                    if (UserDao.isGstoryPurchase(dto2.GstoryId))
                    {
                        string indexString = "";
                        indexString = kvp1.Key.ToString();

                        var obj = mBundleGrid.Find(indexString).gameObject;
                        obj.transform.Find("ExchangeButton").gameObject.SetActive(false);
                    }
                }
            }

        }).GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    // ロゴ画像「序章へ」クリック時
    private void OnTapPrologue(int titleId)
    {
        foreach (MTitleLayoutDto titleLayoutDto in MasterDao.MTitlePageDao.GetDtoListTitle(titleId))
        {
            if (titleLayoutDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
            {
                SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, System.Convert.ToInt32(titleLayoutDto.File));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
            }
        }
    }

    // POPUPを閉じる
    public void OnCloseButton()
    {
        // POPUPについて全て初期化
        SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0);
        SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_LAYOUT_ID, 0);
        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_LOCAL_POS_Y, 0);
        SessionData.Set<float>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_SCROLL_OFFSET_Y, 0);
        CommonPopupManager.ClosePopup();

    }
    /// <summary>
    /// Parses an HTML-style colour code. "#RRGGBBAA" form includes alpha. The success flag from
    /// TryParseHtmlString is not checked, so the out value is returned either way.
    /// </summary>
    private Color GetColor(string colorCode)
    {
        ColorUtility.TryParseHtmlString(colorCode, out Color color);
        return color;
    }

}
