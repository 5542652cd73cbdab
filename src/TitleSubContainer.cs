/*
 * Builds and runs an NGUI list of one title's sub-genre stories. Start reads the title id from
 * SessionData, loads the title's colours and story list from MasterDao, colours the fixed widgets,
 * then runs ShowGstory, builds the tag buttons and may show a tutorial. ShowGstory fades out and
 * destroys old rows, and CreateStory clones a template row for each story that passes the purchase
 * tab. Each row and its tag ids are stored in dictionaries keyed by the story's index in
 * mMGstoryDtoList. SearchTagStory uses those dictionaries, the selected tags and the search text
 * to move rows into or out of the grid, while sort, tab and popup callbacks rebuild the list or
 * update one row, so row names, indexes and dictionaries must stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using SolteDor;

public class TitleSubContainer : MonoBehaviour {
    /// <summary>
    /// Title master row whose colour fields colour the widgets here; if the lookup fails, Start
    /// returns before any colouring.
    /// </summary>
    private MTitleDto mMTitleDto;
    /// <summary>
    /// Stories of this title in the sub genre; their positions in this list are the indexes used as
    /// dictionary keys and passed to every tap handler.
    /// </summary>
    private IList<MGstoryDto> mMGstoryDtoList;

    private Transform mStoryGrid;
    private GameObject mStoryBase;
    private UIGrid mStoryGridClass;
    private TweenAlpha mStoryGridTween;
    private UIInput mSearchInput;
    private UILabel mNotFoundStoryLabel;
    private TweenRotation mSortArrowTween;
    private UILabel mAllStoryLabel;
    private UILabel mNotPurchaseStoryLabel;
    private UILabel mPurchaseStoryLabel;

    // タグId、優先度
    private IDictionary<int, int> mGstorysTagIdList = new Dictionary<int, int>();
    /// <summary>
    /// Tags the user has switched on; a story must carry every one of them to stay visible.
    /// </summary>
    private IList<int> mOnTagIdList = new List<int>();
    /// <summary>
    /// Maps a tag id to its cloned tag button, so OnTapTag can recolour the button bound to that
    /// id.
    /// </summary>
    private IDictionary<int, GameObject> mTagObjectList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps a story index to its row; only stories that passed the current tab have an entry, so
    /// keys can have gaps, e.g. 0, 2, 5.
    /// </summary>
    private IDictionary<int, GameObject> mGstoryObjectList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps a story index to that story's distinct tag ids, keyed the same way as
    /// mGstoryObjectList.
    /// </summary>
    private IDictionary<int, IList<int>> mGstoryTagList = new Dictionary<int, IList<int>>();
    /// <summary>
    /// True means release order; row names and the persisted sort entry are derived from it.
    /// </summary>
    private bool isSortAscending = true;
    /// <summary>
    /// Part of the persisted sort key, so the stored choice is separate from keys built with
    /// another tab value.
    /// </summary>
    private string Tab = "SUB";
    public enum TAB {
        ALL,
        NOT_PURCHASE,
        PURCHASE
    }

    /// <summary>
    /// Purchase filter read by ShowGstory and SearchTagStory and set by the OnTap*Story handlers.
    /// </summary>
    private TAB nowSelectTab = TAB.ALL;
    /// <summary>
    /// Name given to the tutorial instance so OnTutorialSpinOffClose can find it under the camera.
    /// </summary>
    private const string TUTORIAL_PREFAB_NAME = "TitleSpinOffTutorial";

    void Start() {

        // The stored value is the sort label text itself: if it equals NewStorySortLabel the list
        // starts in descending order, and any other value keeps release order.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab))) {
            if (VCPermanentData.GetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab)) == Message.NewStorySortLabel) {
                isSortAscending = false;
            }
        } else {
            // When there is no usable entry, release order is written as the default, so
            // OnSortButton and later visits find one.
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.ReleaseSortLabel);

        }

        int titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
        // A missing title id (0) is logged and replaced by 1 so the screen can still load.
        if (titleId == 0) {
            Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
            titleId = 1;
            Debug.LogError("今はとりあえずID1として動かします");
        }

        mStoryGrid = transform.Find("StoryGrid");
        // StoryBase is the row template that CreateStory clones.
        mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
        mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
        mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
        mSearchInput = transform.Find("SearchContainer/Input").GetComponent<UIInput>();
        mSortArrowTween = transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();

        // スケール警告を回避
        mStoryBase.transform.parent = transform;
        // Moved out of the grid and deactivated so the grid does not lay out the template as a
        // row; clones are created under mStoryGrid and activated one by one.
        mStoryBase.SetActive(false);

        mMTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        mMGstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitleGenre(titleId, (int) GENRE_TYPE.GSTORY.GENRE_TYPE_SUB);
        // With no title or no stories, nothing is coloured and no rows, tags or tutorial are
        // created.
        if (mMTitleDto == null || mMGstoryDtoList == null || mMGstoryDtoList.Count <= 0) {
            Debug.LogError("GSTORY IS EMPTY");
            return;
        }

        // 検索部の色反映
        transform.Find("SearchContainer/Icon").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

        var searchLabel = transform.Find("SearchContainer/Label").GetComponent<UILabel>();
        searchLabel.text = Message.StorySearch;
        searchLabel.color = mMTitleDto.TextColor1;

        transform.Find("SearchContainer/Input").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("SearchContainer/Input/Icon").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        transform.Find("SearchContainer/Input/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

        var searchInputLabel = transform.Find("SearchContainer/Input/Label").GetComponent<UILabel>();
        searchInputLabel.text = Message.SearchByName;
        searchInputLabel.color = mMTitleDto.TextColor1;
        searchInputLabel.alpha = 0.5f;
        var input = transform.Find("SearchContainer/Input").GetComponent<UIInput>();
        input.activeTextColor = mMTitleDto.TextColor1;
        input.caretColor = mMTitleDto.BgColor1;
        // caretColor and selectionColor must be fields, since assigning .a through a property
        // would not compile, so these lines set half transparency on the stored colours.
        input.caretColor.a = 0.5f;
        input.selectionColor = mMTitleDto.BgColor1;
        input.selectionColor.a = 0.5f;

        mAllStoryLabel = transform.Find("StoryRefine/All/Label").GetComponent<UILabel>();
        mNotPurchaseStoryLabel = transform.Find("StoryRefine/NotPurchase/Label").GetComponent<UILabel>();
        mPurchaseStoryLabel = transform.Find("StoryRefine/Purchase/Label").GetComponent<UILabel>();

        // The selected tab label uses BgColor4 and the others TextColor1; the OnTap*Story handlers
        // use the same scheme.
        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;

        mAllStoryLabel.text = Message.AllStoryButton;
        mNotPurchaseStoryLabel.text = Message.NotPurchaseStoryButton;
        mPurchaseStoryLabel.text = Message.PurchaseStoryButton;

        transform.Find("StoryRefine/All").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/NotPurchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/Purchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;

        transform.Find("StoryRefine/All/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/NotPurchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/Purchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;

        // Only the All underline is switched on, matching the initial TAB.ALL.
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);

        transform.Find("StoryHeader/SelectBox").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        transform.Find("StoryHeader/SelectBox/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        var sortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        // OnSortButton later compares this text to choose the next order, so the label and
        // isSortAscending must agree.
        if (isSortAscending) {
            sortLabel.text = Message.ReleaseSortLabel;
        } else {
            sortLabel.text = Message.NewStorySortLabel;
        }
        sortLabel.color = mMTitleDto.TextColor1;

        // The not-found message is the StoryGrid's own UILabel; it is cleared here and set later
        // by ShowGstory and SearchTagStory.
        mNotFoundStoryLabel = transform.Find("StoryGrid").GetComponent<UILabel>();
        mNotFoundStoryLabel.text = string.Empty;
        mNotFoundStoryLabel.color = mMTitleDto.TextColor1;

        // On this first run mGstoryObjectList is empty, so ShowGstory reaches no yield and
        // finishes inside StartCoroutine; that fills mGstorysTagIdList before CreateTag reads it
        // on the next line.
        StartCoroutine(this.ShowGstory());
        CreateTag();
        ShowSpinOffTutorial();
    }

    /// <summary>
    /// タグ作成.
    /// </summary>
    private void CreateTag() {
        var tagTable = transform.Find("TagContainer/TagTable");
        var tagBase = tagTable.Find("TagBase").gameObject;

        // The width is read once and is the row limit for the flow layout below.
        var windowWidth = tagTable.GetComponent<UIWidget>().width;
        UIWidget tagTableWidget = tagTable.GetComponent<UIWidget>();
        int posX = 0, posY = 0;
        // Tags are placed in order of their Sort value, lowest first, left to right with a 25-unit
        // gap, and wrap to a new row when the next label would pass the table width.
        foreach (var item in mGstorysTagIdList.OrderBy(x => x.Value)) { //どうせなら並び順に合わせる
            var createTag = Instantiate(tagBase, tagTable) as GameObject;
            createTag.name = item.Key.ToString();

            var bg = createTag.transform.Find("Background").gameObject;
            // NGUI binds the handler by method name, so OnTapTag must keep this name and a single
            // parameter, which receives the tag id.
            var onClick = new EventDelegate(this, "OnTapTag");
            onClick.parameters[0].value = item.Key;
            bg.GetComponent<UIEventTrigger>().onClick.Add(onClick);

            var label = createTag.GetComponent<UILabel>();
            label.text = MasterDao.MTagDao.GetDto(item.Key).Name;
            label.color = mMTitleDto.TextColor1;

            bg.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            createTag.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

            // Example with width 600 and labels 200 wide: the first tag goes at x 0 and the next
            // at 225; the third would end at 650, which is more than 600, so it moves to x 0 one
            // label height plus 25 lower, and the table grows by that amount.
            if(windowWidth < posX + label.width) {
                posX = 0;
                posY = posY - (label.height + 25);
                tagTableWidget.height = tagTableWidget.height + (label.height + 25);
            }
            createTag.transform.localPosition = new Vector3(posX, posY, 0F);
            posX = posX + label.width + 25;
            mTagObjectList.Add(item.Key, createTag);
        }
        // The template is removed after cloning, so tags are built once per Start.
        Destroy(tagBase);
    }

    /// <summary>
    /// Gストーリーを表示する.
    /// </summary>
    /// <returns>The gstory.</returns>
    private IEnumerator ShowGstory() {
        // The loading panel stays up during the rebuild and is hidden once the new rows are laid
        // out.
        CommonWebRequest.GetLoadingPanel().Visible(700);
        // When rows exist, each is scheduled for destruction just after the fade-out, and the
        // coroutine waits the same time, so old rows vanish while the grid is transparent.
        if (0 < mGstoryObjectList.Count) {
            foreach (var item in mGstoryObjectList) {
                Destroy(item.Value, mStoryGridTween.duration + 0.1F);
            }
            mStoryGridTween.from = 1F;
            mStoryGridTween.to = 0F;
            mStoryGridTween.ResetToBeginning();
            mStoryGridTween.PlayForward();
            yield return new WaitForSeconds(mStoryGridTween.duration + 0.1F);
        }

        // Must happen before CreateStory, whose Dictionary.Add calls would throw on indexes left
        // from the previous build.
        mGstoryTagList.Clear();
        mGstoryObjectList.Clear();

        int index = 0;
        bool appearFlag = false;
        // index advances for every story, including those the tab skips, so a story keeps the same
        // index in every tab; e.g. in PURCHASE with only stories 1 and 3 bought, the rows get
        // indexes 1 and 3.
        foreach (MGstoryDto dto in mMGstoryDtoList) {
            // Purchase state is queried again on each rebuild.
            bool purchaseFlag = UserDao.isGstoryPurchase(dto.GstoryId);
            if (this.nowSelectTab == TAB.NOT_PURCHASE) {
                if (!purchaseFlag) {
                    CreateStory(index, dto);
                    if (!appearFlag) {
                        appearFlag = true;
                    }
                }
            } else if (this.nowSelectTab == TAB.PURCHASE) {
                if (purchaseFlag) {
                    CreateStory(index, dto);
                    if (!appearFlag) {
                        appearFlag = true;
                    }
                }
            } else {
                CreateStory(index, dto);
                if (!appearFlag) {
                    appearFlag = true;
                }
            }
            index++;
        }

        // appearFlag is true once any row was created for the tab; SearchTagStory below sets this
        // label again from the current filters.
        if (!appearFlag) {
            mNotFoundStoryLabel.text = Message.NotExistStory;
        } else {
            mNotFoundStoryLabel.text = string.Empty;
        }

        // The first layout after a rebuild is immediate; only user-driven filtering animates.
        mStoryGridClass.animateSmoothly = false;
        mStoryGridClass.Reposition();
        // Reapplies the selected tags and the search text to the new rows, so filters survive tab
        // and sort changes.
        SearchTagStory(false);
        CommonWebRequest.GetLoadingPanel().Invisibul();
        mStoryGridTween.from = 0F;
        mStoryGridTween.to = 1F;
        mStoryGridTween.ResetToBeginning();
        mStoryGridTween.PlayForward();
    }

    /// <summary>
    /// Clones the template for one story, colours it, and sets its rating, detail, buttons and lazy
    /// image. It binds the row's events to index, its position in mMGstoryDtoList, and records the
    /// story's tags.
    /// </summary>
    private void CreateStory(int index, MGstoryDto dto) {
        var createObject = Instantiate(mStoryBase, mStoryGrid) as GameObject;
        // ソート無し対応 何処ソートしても降順(Unityのバグ）
        if (isSortAscending) {
            // Row names carry the order: index 2 becomes "002" in ascending order and "997" in
            // descending. UpdateGstoryPurchaseState rebuilds the same name to find a row, so both
            // formulas must change together.
            createObject.name = index.ToString("000");
        } else {
            createObject.name = (999 - index).ToString("000");
        }

        var bgSprite = createObject.GetComponent<UISprite>();
        // Stripe colour follows the list index, not the position on screen.
        if (index % 2 == 0) {
            bgSprite.color = mMTitleDto.BgColor2;
        } else {
            bgSprite.color = mMTitleDto.BgColor1;
        }
        var nameLabel = createObject.transform.Find("Name").GetComponent<UILabel>();
        nameLabel.text = dto.Name;
        nameLabel.color = mMTitleDto.TextColor1;
        createObject.transform.Find("Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor2;
        // ストーリータイプがスタンプラリーもしくは重要なお知らせの場合は、非表示
        if (dto.StoryType == 3 || dto.StoryType == 4) {
            createObject.transform.Find("Rating").gameObject.SetActive(false);
            createObject.transform.Find("RatingCount").gameObject.SetActive(false);
        } else {
            UIProgressBar rating = createObject.transform.Find("Rating").GetComponent < UIProgressBar>();
            // The average is divided by 5 to get the bar value; an average of 3.5 fills 0.7 of the
            // bar.
            rating.value = (float) (dto.RatingAverage) / 5F;
            rating.foregroundWidget.color = mMTitleDto.TextColor1;
            rating.backgroundWidget.color = mMTitleDto.TextColor1;

            UILabel ratingCount = createObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingCount.text = "(" + dto.RatingCount.ToString() + ")";
            ratingCount.color = mMTitleDto.TextColor1;
        }
        //概要文を表示する
        if (!string.IsNullOrEmpty(dto.Detail)) {
            var detailObject = createObject.transform.Find("Detail").gameObject;
            var detailLabel = detailObject.GetComponent<UILabel>();
            detailLabel.text = dto.Detail;
            detailLabel.color = mMTitleDto.TextColor2;
            var ribbonSpr = detailObject.transform.Find("Ribbon").GetComponent<UISprite>();
            ribbonSpr.color = mMTitleDto.BgColor4;
            detailObject.SetActive(true);
        }
        // Read and exchange buttons are set up only for story types other than 3 without the
        // play-limit flag; UpdateGstoryPurchaseState skips the same stories.
        if (dto.StoryType != 3 && dto.PlayLimitStoryFlag != 1) {
            bool pointSale = false;
            // pointSale is true when there is a pre-sale price or an active time sale, and it is
            // passed on to the exchange flow.
            if (dto.SaleBeforeExchangePoint > 0 || UserDao.isGstoryTimeSale(dto.GstoryId)) {
                pointSale = true;
            }
            var readObject = createObject.transform.Find("ReadButton").gameObject;
            var readLabel = readObject.transform.Find("Label").GetComponent<UILabel>();
            readLabel.color = mMTitleDto.TextColor1;
            readObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            readObject.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            EventDelegate readEvent = new EventDelegate(this, "OnReadStory");
            // Handlers receive the list index; OnExchangeStory also gets the story id and the sale
            // flag, in that parameter order.
            readEvent.parameters[0].value = index;
            readObject.GetComponent<UIEventTrigger>().onClick.Add(readEvent);

            var exchangeObject = createObject.transform.Find("ExchangeButton").gameObject;
            var exchangeLabel = exchangeObject.transform.Find("Label").GetComponent<UILabel>();
            exchangeLabel.color = mMTitleDto.TextColor1;
            exchangeObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            exchangeObject.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            EventDelegate exchangeEvent = new EventDelegate(this, "OnExchangeStory");
            exchangeEvent.parameters[0].value = index;
            exchangeEvent.parameters[1].value = dto.GstoryId;
            exchangeEvent.parameters[2].value = pointSale;
            exchangeObject.GetComponent<UIEventTrigger>().onClick.Add(exchangeEvent);

            // Purchase state decides which buttons the row starts with.
            bool purchaseFlag = UserDao.isGstoryPurchase(dto.GstoryId);
            // The read button appears when the story is bought or has a free chapter. Its label is
            // Read if bought or priced at 0 or less, AllFreeRead for AllStoryFreeFlag 1 or 2, and
            // TrialRead otherwise.
            if (purchaseFlag || dto.FreeChapterId != 0) {
                if (purchaseFlag || dto.ExchangePoint <= 0) {
                    readLabel.text = Message.Read;
                } else if (dto.AllStoryFreeFlag == 1) {
                    readLabel.text = Message.AllFreeRead;
                } else if (dto.AllStoryFreeFlag == 2) {
                    readLabel.text = Message.AllFreeRead;
                } else {
                    readLabel.text = Message.TrialRead;
                }
                readObject.SetActive(true);
            }
            // The exchange button is shown only for unbought stories with a positive point price.
            if (!purchaseFlag && dto.ExchangePoint > 0) {
                exchangeLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
                exchangeObject.SetActive(true);
                if (dto.SaleBeforeExchangePoint > 0) {
                    var saleObject = exchangeObject.transform.Find("SaleObject");
                    var saleBeforeLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                    var saleAfterLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                    var saleDiscountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                    // The discount is the pre-sale price minus the current price, e.g. 500 and 300
                    // give 200; the sale view replaces the plain label only when this is positive.
                    double discountPoint = dto.SaleBeforeExchangePoint - dto.ExchangePoint;
                    saleBeforeLabel.text = string.Format(Message.ExchangePointText, dto.SaleBeforeExchangePoint);
                    saleAfterLabel.text = string.Format(Message.SaleAfterPoint, dto.ExchangePoint);
                    saleDiscountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);
                    saleBeforeLabel.color = mMTitleDto.TextColor1;
                    saleAfterLabel.color = mMTitleDto.TextColor1;
                    saleObject.Find("LineSprite").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
                    if (discountPoint > 0) {
                        exchangeObject.transform.Find("Label").gameObject.SetActive(false);
                        saleObject.gameObject.SetActive(true);
                    }
                }
            }
        }

        // A tap on the whole row opens the detail popup. Drag start and end go to the
        // TitleSceneController on the object named Controller, which must exist in the scene.
        var onClick = new EventDelegate(this, "OnTapStory");
        onClick.parameters[0].value = index;
        var trigger = createObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(onClick);
        var titleSceneController = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();

        var dragStart = new EventDelegate(titleSceneController, "OnDragStart");
        trigger.onDragStart.Add(dragStart);

        var dragEnd = new EventDelegate(titleSceneController, "FricChangeTab");
        trigger.onDragEnd.Add(dragEnd);
        var lazyScript = createObject.AddComponent<LazyLoadTexture>();
        // When the image arrives, the callback hides the loading indicator, sets the texture at
        // alpha 0 and enables the icon's TweenAlpha to fade it in.
        lazyScript.SetUrl(dto.ImgUrl, (texture) => {
            //ローディングオブジェクトを隠す
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            var _tmpImage = createObject.transform.Find("Icon").GetComponent<UITexture>();
            _tmpImage.mainTexture = (Texture2D) texture;
            _tmpImage.alpha = 0.0F;
            createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        createObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);
        createObject.SetActive(true);

        // Tag ids are collected in two places: globally with their Sort value for CreateTag, and
        // per story without duplicates for SearchTagStory.
        IList<RGstoryTagDto> mRGstoryTagDtoList = MasterDao.RGstoryTagDao.GetDtoListGstory(dto.GstoryId);
        IList<int> gstoryTagList = new List<int>(mRGstoryTagDtoList.Count);

        foreach (RGstoryTagDto nDto in mRGstoryTagDtoList) {
            if (!mGstorysTagIdList.ContainsKey(nDto.TagId)) {
                mGstorysTagIdList.Add(nDto.TagId, MasterDao.MTagDao.GetDto(nDto.TagId).Sort);
            }
            if (!gstoryTagList.Contains(nDto.TagId)) {
                gstoryTagList.Add(nDto.TagId);
            }
        }
        // Both dictionaries are keyed by index; Add would throw if ShowGstory had not cleared
        // them.
        mGstoryTagList.Add(index, gstoryTagList);
        mGstoryObjectList.Add(index, createObject);
    }

    /// <summary>
    /// ストーリーをタップしたとき.
    /// </summary>
    /// <param name="index">Index.</param>
    public void OnTapStory(int index) {
        // Records this screen as the route into the detail view; closing the popup rebuilds the
        // whole list so rows reflect the current purchase state.
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_TITLE_SUB_CONTAINER);
        var mGstoryDto = mMGstoryDtoList[index];
        var popupPrefab = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
        var popup = CommonPopupManager.ShowPopup(popupPrefab, () => {
            StartCoroutine(this.ShowGstory());
        });
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(mGstoryDto.GstoryId);
    }

    /// <summary>
    /// 購入するクリック時の処理
    /// </summary>
    /// <param name="index">Index.</param>
    public void OnExchangeStory(int index, int storyId, bool saleFlag) {
        // The coupon lookup runs as a coroutine because it waits on a request.
        EventLogDao.SetExchageRoute(EventLogDao.ROUTE_TITLE_SUB_CONTAINER);
        StartCoroutine(CouponCheck(index, storyId, saleFlag));
    }

    /// <summary>
    /// 所有しているクーポンのストーリーIDチェック
    /// </summary>
    /// <param name="index">Index.</param>
    public IEnumerator CouponCheck(int index, int storyId, bool saleFlag ) {
        //所有クーポン表示処理
        GetCouponListDao.Reset();
        // Coupons are requested for this story id. After the request finishes, a non-empty list
        // opens the coupon popup; otherwise the plain exchange popup opens.
        Dictionary<string, object> condition = new Dictionary<string, object>();
        condition.Add("m_gstory_id", storyId);
        yield return StartCoroutine(GetCouponListDao.Using(condition));
        if (GetCouponListDao.GetCouponList.Count != 0) {
            int id = GetCouponListDao.MExchangeGetItemId;
            int type = 4;
            var popupPrefab = Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup");
            // Both popups refresh only this row on close, through UpdateGstoryPurchaseState,
            // instead of rebuilding the list.
            var popup = CommonPopupManager.ShowPopup(popupPrefab, () => {
                UpdateGstoryPurchaseState(index);
            });
            popup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(id, storyId, type, index, saleFlag);
        } else {
            SetPurchaseButton( index );
        }
    }

    /// <summary>
    /// 購入するボタンセット.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetPurchaseButton( int index) { 
        // Looks the story up by list index and opens the exchange popup for its id.
        var mGstoryDto = mMGstoryDtoList[index];
        var popupPrefab = Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup");
        var popup = CommonPopupManager.ShowPopup(popupPrefab, () => {
            UpdateGstoryPurchaseState(index);
        });
        popup.GetComponent<GstoryExchangePopup>().SetData(mGstoryDto.GstoryId);
    }

    /// <summary>
    /// Gストーリーのボタンの見た目を書き換える.
    /// </summary>
    /// <param name="index">Index.</param>
    private void UpdateGstoryPurchaseState(int index) {
        MGstoryDto mGstoryDto = mMGstoryDtoList[index];
        // Stories without buttons (type 3 or play-limited) have nothing to update; the same test
        // gates button setup in CreateStory.
        if (mGstoryDto.StoryType == 3 || mGstoryDto.PlayLimitStoryFlag == 1) {
            return;
        }

        //ストーリーIDを見て対象のオブジェクトを取得
        string storyObjecName = "";
        // Must match the naming in CreateStory, including the current sort direction, or Find will
        // not locate the row.
        if (isSortAscending) {
            storyObjecName = index.ToString("000");
        } else {
            storyObjecName = (999 - index).ToString("000");
        }
        var soryObject = mStoryGrid.Find(storyObjecName).gameObject;

        var readObject = soryObject.transform.Find("ReadButton").gameObject;
        var readLabel = readObject.transform.Find("Label").GetComponent<UILabel>();
        var exchangeObject = soryObject.transform.Find("ExchangeButton").gameObject;
        var exchangeLabel = exchangeObject.transform.Find("Label").GetComponent<UILabel>();

        // Purchase state is read again, so a story bought in a popup switches to Read and its
        // exchange button is hidden.
        bool purchaseFlag = UserDao.isGstoryPurchase(mGstoryDto.GstoryId);
        if (purchaseFlag || mGstoryDto.FreeChapterId != 0) {
            if (purchaseFlag || mGstoryDto.ExchangePoint <= 0) {
                readLabel.text = Message.Read;
            } else if (mGstoryDto.AllStoryFreeFlag == 1) {
                readLabel.text = Message.AllFreeRead;
            } else if (mGstoryDto.AllStoryFreeFlag == 2) {
                readLabel.text = Message.AllFreeRead;
            } else {
                readLabel.text = Message.TrialRead;
            }
            readObject.SetActive(true);
        }
        if (!purchaseFlag && mGstoryDto.ExchangePoint > 0) {
            exchangeLabel.text = string.Format(Message.ExchangePointText, mGstoryDto.ExchangePoint.ToString());
            exchangeObject.SetActive(true);
        } else {
            exchangeObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the story's continue point and chapter story type in the session through StoryHelper,
    /// then loads StoryScene.
    /// </summary>
    public void OnReadStory(int index) {
        var mGstoryDto = mMGstoryDtoList[index];

        var continueScenarioId = UserDao.GetGstoryContinueScenario(mGstoryDto.GstoryId);
        var chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(mGstoryDto.GstoryId);
        StoryHelper.SetContinueSession(mGstoryDto.GstoryId, continueScenarioId);
        StoryHelper.SetSpecialStorySession(mGstoryDto.StoryType, chapterStoryType);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// タグをタップしたとき.
    /// </summary>
    /// <param name="index">Index.</param>
    public void OnTapTag(int tagId) {
        // The tag is toggled: a selected tag swaps colours (BgColor3 text on a TextColor1
        // background), and the filter is reapplied with animation.
        var tag = mTagObjectList[tagId];
        if (mOnTagIdList.Contains(tagId)) {
            mOnTagIdList.Remove(tagId);
            tag.GetComponent<UILabel>().color = mMTitleDto.TextColor1;
            tag.transform.Find("Background").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        } else {
            mOnTagIdList.Add(tagId);
            tag.GetComponent<UILabel>().color = mMTitleDto.BgColor3;
            tag.transform.Find("Background").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        }

        SearchTagStory(true);
    }

    /// <summary>
    /// テキスト検索したとき.
    /// </summary>
    public void OnTextSearch() {
        // Reapplies all filters with the current input text, animating the layout.
        SearchTagStory(true);
    }

    /// <summary>
    /// タグで絞り込みを行う.
    /// </summary>
    private void SearchTagStory(bool animateSmoothly) {
        // Sets each row's visibility and grid membership; isSearchHit becomes true once any row is
        // kept.
        bool isSearchHit = false;
        string searchName = mSearchInput.value;
        if (0 < searchName.Length) {
            // Full-width spaces become ASCII spaces in both the query and the story names, so
            // either kind of space matches between them.
            searchName = searchName.Replace("　", " ");
        }
        // With no tag selected, only rows built for the current tab are checked, by walking the
        // row dictionary's keys.
        if (mOnTagIdList.Count <= 0) {
            foreach (int keyIndex in mGstoryObjectList.Keys) {
                GameObject gstoryObject = mGstoryObjectList[keyIndex];
                //名前検索
                if (0 < searchName.Length) {
                    bool isNameSearchHit = false;
                    MGstoryDto mGstoryDto = mMGstoryDtoList[keyIndex];
                    // A row matches if the story name or any of its tag names contains the query;
                    // string.IndexOf here is case-sensitive.
                    if (0 <= mGstoryDto.Name.Replace("　", " ").IndexOf(searchName)) {
                        isNameSearchHit = true;
                    } else {
                        IList<RGstoryTagDto> mRGstoryTagDtoList = MasterDao.RGstoryTagDao.GetDtoListGstory(mGstoryDto.GstoryId);
                        foreach (RGstoryTagDto rtDto in mRGstoryTagDtoList) {
                            if (0 <= MasterDao.MTagDao.GetDto(rtDto.TagId).Name.IndexOf(searchName)) {
                                isNameSearchHit = true;
                                break;
                            }
                        }
                    }
                    if (isNameSearchHit) {
                        gstoryObject.transform.parent = mStoryGrid;
                        gstoryObject.SetActive(true);
                        // 1つでも見つかったらヒット扱い
                        isSearchHit = true;
                    } else {
                        // A failing row is moved 854 units down, taken out of mStoryGrid and
                        // deactivated, so Reposition lays out only matching rows; a matching row
                        // is put back under the grid.
                        gstoryObject.transform.localPosition = new Vector3(gstoryObject.transform.localPosition.x, gstoryObject.transform.localPosition.y - 854, gstoryObject.transform.localPosition.z);
                        gstoryObject.transform.parent = transform;
                        gstoryObject.SetActive(false);
                    }
                } else {
                    gstoryObject.transform.parent = mStoryGrid;
                    gstoryObject.SetActive(true);
                    // 何も検索されていないときもヒット扱い
                    isSearchHit = true;
                }
            }
        } else {
            // With tags selected, every story is walked and searchCount tracks the list index.
            // Stories the tab excluded have no row or tag entry, so they are skipped and the
            // counter still advances.
            int searchCount = 0;
            foreach (MGstoryDto dto in mMGstoryDtoList) {
                bool purchaseFlag = UserDao.isGstoryPurchase(dto.GstoryId);
                if (nowSelectTab == TAB.NOT_PURCHASE && purchaseFlag != false) {
                    searchCount++;
                    continue;
                } else if (nowSelectTab == TAB.PURCHASE && purchaseFlag == false) {
                    searchCount++;
                    continue;
                }
                //タグの検索
                bool tagSearchHit = true;
                // Every selected tag must be present; e.g. with tags 4 and 7 selected, a story
                // tagged only 4 is hidden.
                IList<int> gstoryTagList = mGstoryTagList[searchCount];
                foreach (int item in mOnTagIdList) {
                    if (!gstoryTagList.Contains(item)) {
                        tagSearchHit = false;
                        break;
                    }
                }
                GameObject gstoryObject = mGstoryObjectList[searchCount];
                if (tagSearchHit) {
                    //名前検索
                    if (0 < searchName.Length) {
                        bool isNameSearchHit = false;
                        if (0 <= dto.Name.Replace("　", " ").IndexOf(searchName)) {
                            isNameSearchHit = true;
                        } else {
                            IList<RGstoryTagDto> mRGstoryTagDtoList = MasterDao.RGstoryTagDao.GetDtoListGstory(dto.GstoryId);
                            foreach (RGstoryTagDto rtDto in mRGstoryTagDtoList) {
                                if (0 <= MasterDao.MTagDao.GetDto(rtDto.TagId).Name.IndexOf(searchName)) {
                                    isNameSearchHit = true;
                                    break;
                                }
                            }
                        }
                        if (isNameSearchHit) {
                            gstoryObject.transform.parent = mStoryGrid;
                            gstoryObject.SetActive(true);
                            // 1つでも見つかったらヒット扱い
                            isSearchHit = true;
                        } else {
                            gstoryObject.transform.localPosition = new Vector3(gstoryObject.transform.localPosition.x, gstoryObject.transform.localPosition.y - 854, gstoryObject.transform.localPosition.z);
                            gstoryObject.transform.parent = transform;
                            gstoryObject.SetActive(false);
                        }
                    } else {
                        gstoryObject.transform.parent = mStoryGrid;
                        gstoryObject.SetActive(true);
                        // 何も検索されていないときもヒット扱い
                        isSearchHit = true;
                    }
                } else {
                    gstoryObject.transform.localPosition = new Vector3(gstoryObject.transform.localPosition.x, gstoryObject.transform.localPosition.y - 854, gstoryObject.transform.localPosition.z);
                    gstoryObject.transform.parent = transform;
                    gstoryObject.SetActive(false);
                }
                searchCount++;
            }
        }

        // Each filtering pass ends by setting the not-found label and running Reposition, animated
        // or immediate as requested.
        if (isSearchHit) {
            mNotFoundStoryLabel.text = string.Empty;
        } else {
            mNotFoundStoryLabel.text = Message.NotExistStory;
        }
        mStoryGridClass.animateSmoothly = animateSmoothly;
        mStoryGridClass.Reposition();
    }

    /// <summary>
    /// Flips the sort order. The new order is chosen from the current label text and saved under
    /// the same key Start reads; the arrow tween plays to match, and the list is rebuilt because
    /// the order is held in row names.
    /// </summary>
    public void OnSortButton() {
        var soryLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        if (soryLabel.text == Message.ReleaseSortLabel) {
            soryLabel.text = Message.NewStorySortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.NewStorySortLabel);
        } else {
            soryLabel.text = Message.ReleaseSortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.ReleaseSortLabel);

        }

        // isSortAscending must flip in step with the label; CreateStory reads it during the
        // rebuild below.
        if (isSortAscending) {
            mSortArrowTween.PlayReverse();
            isSortAscending = false;
        } else {
            mSortArrowTween.PlayForward();
            isSortAscending = true;
        }

        StartCoroutine(this.ShowGstory());
    }

    /// <summary>
    /// When UserDao reports the tutorial as due, this shows a mask over the tag area and adds the
    /// prefab under UIRoot/MainCamera, whose background tap closes it.
    /// </summary>
    private void ShowSpinOffTutorial() {
        if (UserDao.GetDtoTutorialDisplay(TutorialType.TitleSceneSpinOff, 0)) {
            transform.Find("TagContainer/TutorialMask").gameObject.SetActive(true);
            var tutorialObject = Instantiate((GameObject) Resources.Load("Prefabs/Panel/Tutorial/TitleSpinOffTutorial"));
            tutorialObject.name = TUTORIAL_PREFAB_NAME;
            // Assigning transform.parent keeps the world scale, so the local scale is reset to 1
            // afterwards.
            tutorialObject.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
            Vector3 scalev3 = tutorialObject.transform.localScale;
            scalev3 = new Vector3(1f, 1f, 1f);
            tutorialObject.transform.localScale = scalev3;

            //メッセージ設定
            var onClick = new EventDelegate(this, "OnTutorialSpinOffClose");
            tutorialObject.transform.Find("BackGround").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            tutorialObject.transform.Find("CaptionSprite/Label").GetComponent<UILabel>().text = Message.TutorialMessage7;

            // The tutorial update is sent when the tutorial opens, not when it closes.
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneSpinOff, true, 0));
        }
    }

    /// <summary>
    /// Hides the mask and destroys the tutorial instance, found by the name given in
    /// ShowSpinOffTutorial.
    /// </summary>
    public void OnTutorialSpinOffClose() {
        transform.Find("TagContainer/TutorialMask").gameObject.SetActive(false);
        Destroy(GameObject.Find("UIRoot/MainCamera").transform.Find(TUTORIAL_PREFAB_NAME).gameObject);
    }

    /// <summary>
    /// nowSelectTab is set before ShowGstory starts, because ShowGstory reads it when building
    /// rows; the highlight colour and underline then move to the chosen tab.
    /// </summary>
    public void OnTapAllStory() {
        nowSelectTab = TAB.ALL;
        StartCoroutine(this.ShowGstory());
        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);

    }

    /// <summary>
    /// Same flow as OnTapAllStory, showing unbought stories.
    /// </summary>
    public void OnTapNotPurchaseStory() {
        nowSelectTab = TAB.NOT_PURCHASE;
        StartCoroutine(this.ShowGstory());
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.BgColor4;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }

    /// <summary>
    /// Same flow as OnTapAllStory, showing bought stories.
    /// </summary>
    public void OnTapPurchaseStory() {
        nowSelectTab = TAB.PURCHASE;
        StartCoroutine(this.ShowGstory());
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(true);
    }
}
