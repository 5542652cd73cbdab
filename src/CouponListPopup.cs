/*
 * Shows the player's coupon list with a sort pull-down and paging that adds more rows when the
 * scroll is held at its end. ShowCouponListPopup starts a coroutine that loads
 * CampaignTitleListDao, sorts the list by get date or end date, shows the first ten rows and
 * repositions the grid. Update watches the scroll bar in the dragStart state and, after it stays
 * at the end for more than twenty frames, readMore adds ten rows after a short delay;
 * SCROLL_STATUS moves through none, dragStart, displaying and displayFinish. Sorting again or
 * closing the detail popup clears the grid, resets the paging index and reloads. A stored "latest
 * get date" decides which rows show "NEW" and is updated whenever a coupon is opened or the list
 * closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using SolteDor;

public class CouponListPopup : MonoBehaviour
{
    /// <summary>
    /// Lets OnChangePullDown skip the first non-empty change notice and handle only later ones.
    /// </summary>
    private bool isOnChangeFirst = true;
    private IList<CouponListDto> couponList;

    private Transform grid;
    private Transform sortPullDownBase;
    /// <summary>
    /// Sort key read by SortList; its default value is GET_DATE until the pull-down changes it.
    /// </summary>
    private enum SORT
    {
        GET_DATE,
        END_DATE
    };
    private SORT selectSort;

    [SerializeField]
    Transform scrollPanel;
    private UIScrollView scrollView;
    private UIScrollBar scrollBar;
    /// <summary>
    /// Paging state: none waits for a drag, dragStart counts frames at the scroll end, displaying
    /// is set while rows are added, displayFinish blocks more loading until the next drag or stop.
    /// </summary>
    public enum SCROLL_STATUS
    {
        none = 0,
        dragStart,
        displaying,
        displayFinish,
    }

    /// <summary>
    /// Setting none also clears the frame counter, so each new drag starts counting from zero.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;

    private int _dragvalueCount = 0;
    /// <summary>
    /// Update calls readMore once the counter goes above this, i.e. on the 21st frame at the end
    /// during one drag.
    /// </summary>
    const int ScrollMoreReadDelay = 20;
    /// <summary>
    /// Index of the next coupon to show; it equals the number of rows created since the last reset.
    /// </summary>
    private int couponListIdx;
    const int couponListFirstDisplayCount = 10;
    const int couponListMoreDisplayCount = 10;

    void Awake()
    {
        grid = scrollPanel.transform.Find("CouponGrid") as Transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = this.transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>();
    }
    void Start()
    {
        // Scroll callbacks drive the paging state machine: drag start arms it and stop moving
        // releases a finished load.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();
    }
    void Update()
    {
        //スクロール終端沿いの「もっと読む」
        if (this.MoreStart == SCROLL_STATUS.dragStart)
        {
            // A scroll bar value of 1 or more means the view is at its far end; only frames spent
            // there are counted.
            if (this.scrollBar.value >= 1)
            {
                this._dragvalueCount++;
            }
        }
        if (this.MoreStart == SCROLL_STATUS.dragStart
            && this._dragvalueCount > ScrollMoreReadDelay)
        {
            this.readMore();
        }
    }

    public void ShowCouponListPopup()
    {
        // まず通信
        StartCoroutine(SetCouponData());

        // ソート用プルダウン
        this.sortPullDownBase = this.transform.Find("Sort/SortPullDown");
        SetSortPopupList();
        // The handler is added after the pull-down's initial item is set, and the coroutine above
        // runs alongside this setup.
        EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
    }

    private IEnumerator SetCouponData()
    {
        // Waits for the DAO to load before reading its coupon data.
        yield return StartCoroutine(CampaignTitleListDao.Using());
        this.couponList = new List<CouponListDto>();
        this.couponList = CampaignTitleListDao.CouponDataDic;

        // Sorts before creating rows so the first ten follow the chosen order.
        SortList();
        yield return StartCoroutine(SetCouponList());

        StartGrid();
        scrollView.ResetPosition();
    }

    public IEnumerator SetCouponList()
    {
        // With an empty list, the no-coupon label is shown and the sort pull-down hidden instead
        // of creating rows.
        if (this.couponList.Count > 0)
        {
            // Shows at most ten: with 4 coupons the loop runs 4 times, with 25 it runs 10 and
            // leaves couponListIdx at 10.
            int _c_couponListDisplayCount = couponListFirstDisplayCount;
            if (_c_couponListDisplayCount > this.couponList.Count)
            {
                _c_couponListDisplayCount = this.couponList.Count;
            }
            for (int i = 0; i < _c_couponListDisplayCount; i++)
            {
                var couponData = this.couponList[i];

                CreateCouponList(couponListIdx, couponData);
                couponListIdx++;
            }
        }
        else
        {
            var noDataLabel = this.transform.Find("NoCouponLabel");
            noDataLabel.GetComponent<UILabel>().text = Message.CouponNoDataLabel;
            noDataLabel.gameObject.SetActive(true);
            this.sortPullDownBase.gameObject.SetActive(false);
        }
        yield return null;
    }

    private void CreateCouponList(int index, CouponListDto couponData)
    {
        // Dto内容にエラーがある場合は生成しない
        if (couponData == null)
        {
            return;
        }

        var iconBase = scrollPanel.transform.Find("CouponBase").gameObject;
        var couponObject = Instantiate(iconBase, grid) as GameObject;

        // Rows are named one-based, e.g. index 0 becomes "1".
        couponObject.name = (index + 1).ToString();
        couponObject.transform.localScale = new Vector3(1f, 1f, 1f);

        couponObject.SetActive(true);

        // Only unexpired coupons get a tap handler; expired rows cannot open the detail popup.
        if (!couponData.ExpiredFlag)
        {//期限切れでない

            EventDelegate ED = new EventDelegate(this, "OnTapCoupon");
            ED.parameters[0].value = couponData.CouponGetItemId;
            ED.parameters[1].value = couponData.CouponType;
            int normal = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.NORMAL);
            // Coupon types 4, 5 and 6 open the detail popup in TICKET mode, all others in NORMAL
            // mode.
            if (couponData.CouponType == 4
                || couponData.CouponType == 5
                || couponData.CouponType == 6)
            {
                normal = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.TICKET);
            }
            ED.parameters[2].value = normal;
            couponObject.transform.Find("Coupon").Find("Button").gameObject.GetComponent<UIEventTrigger>().onClick.Add(ED);
        }

        // The image loads later; the callback hides the loading marker, sets the texture and
        // starts the fade-in.
        couponObject.AddComponent<LazyLoadTexture>().SetUrl(couponData.ImageUrl, (obj) =>
        {
            //ロード更新
            couponObject.transform.Find("Coupon/Texture/Loading").gameObject.SetActive(false);

            //画像設定
            couponObject.transform.Find("Coupon/Texture").GetComponent<UITexture>().mainTexture = obj;

            //表示切替
            couponObject.transform.Find("Coupon/Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        //Name
        couponObject.transform.Find("Coupon/Name").GetComponent<UILabel>().text = couponData.Name;

        //コンテンツ数
        couponObject.transform.Find("Coupon/Count/Number").GetComponent<UILabel>().text = couponData.Count.ToString();

        //使用期限
        DateTime StartDate = DateTime.Parse(couponData.StartDate, CultureInfo.InvariantCulture);
        DateTime EndDate = DateTime.Parse(couponData.EndDate, CultureInfo.InvariantCulture);
        UILabel UseLimit = couponObject.transform.Find("Coupon/UseLimit").GetComponent<UILabel>();
        // Expired coupons show the out-of-date text; otherwise year 9999 as end date means no
        // expiry and only the start date is shown.
        if (couponData.ExpiredFlag){
            UseLimit.text = Message.CouponUseLimitOut;
        }
        else if (EndDate.Year == 9999)
        {
            UseLimit.text = string.Format(Message.CouponUseLimitless, StartDate.Year, StartDate.Month, StartDate.Day);
        }
        else
        {
            UseLimit.text = string.Format(Message.CouponUseLimit, StartDate.Year, StartDate.Month, StartDate.Day, EndDate.Year, EndDate.Month, EndDate.Day);
        }

        //ゲトしたクーポンアイコンに"NEW"を付ける
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("COUPON_LATEST_GET_DATE"))
        {
            // "NEW" shows when the get date string compares after the stored stamp, checked as a
            // CompareTo result of exactly 1; with no stored stamp every row shows it.
            if (couponData.GetDate.CompareTo(VCPermanentData.GetData("COUPON_LATEST_GET_DATE")) == 1)
            {
                couponObject.transform.Find("Coupon/New").gameObject.SetActive(true);
            }
        }
        else
        {
            couponObject.transform.Find("Coupon/New").gameObject.SetActive(true);
        }

        // 期限切れチェック
        if (couponData.ExpiredFlag)
        {
            // Expired rows are covered by the mask as well as lacking a tap handler.
            couponObject.transform.Find("Coupon/Mask").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The close callback resets the DAO, clears rows, resets paging and reloads, so the list
    /// reflects any change made in the detail popup; opening a coupon also stamps the current time
    /// for the NEW check.
    /// </summary>
    public void OnTapCoupon(int couponGetItemId = 0, int type = 0, int mode = 0)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), () => {
            CampaignTitleListDao.Reset();
            this.ClearGrid();
            resetMoreDisplayCount();
            StartCoroutine(SetCouponData());
        }).GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(couponGetItemId, type, mode, true);

        // New表示はタップしたら消す処理にしていたが、タップしなくても未表示になるようにするので、開いた時点で、債を押しているので変更
        SetNewFlagDate();
    }

    void StartGrid()
    {
        // Lays out the grid's children again after rows are added.
        grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    void ClearGrid()
    {
        DestroyGridChildren(grid);
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so old rows can still be present while the
    /// reload starts.
    /// </summary>
    void DestroyGridChildren(Transform grid)
    {
        foreach (Transform child in grid)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    void SetNewFlagDate()
    {
        //最新取得日時保存
        System.DateTime date = DateTime.Now;
        // Saved as "yyyy-MM-dd HH:mm:ss" and later compared as a string with each coupon's get
        // date.
        string dateString = date.ToString("yyyy-MM-dd HH:mm:ss");
        VCPermanentData.SetData("COUPON_LATEST_GET_DATE", dateString);
    }

    void SetSortPopupList()
    {
        var pullDown = sortPullDownBase.GetComponent<UIPopupList>();
        pullDown.Clear();

        pullDown.AddItem(Message.CouponGetDateSelectLabel);
        pullDown.AddItem(Message.CouponNearOfEndSelectLabel);

        // The get-date entry is selected first, matching the GET_DATE default of selectSort.
        pullDown.Set(Message.CouponGetDateSelectLabel, true);
    }

    //ソートボタンのイベント
    public void OnChangePullDown()
    {
        // Empty values are ignored, then the first real change is skipped; later changes reset
        // paging, show the label, store the sort, clear the grid and reload.
        if (UIPopupList.current.value == "")
        {
            return;
        }

        if (isOnChangeFirst == true)
        {
            isOnChangeFirst = false;
            return;
        }

        // もっと読む系は初期化（並び替えしたら、その内容ですべてを読み込む）
        resetMoreDisplayCount();
        sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;

        // Any value other than the get-date label selects end-date sorting.
        if (UIPopupList.current.value == Message.CouponGetDateSelectLabel)
        {
            selectSort = SORT.GET_DATE;
        }
        else
        {
            selectSort = SORT.END_DATE;
        }
        ClearGrid();
        StartCoroutine(SetCouponData());
    }

    //クーポンデータのソート
    private void SortList()
    {
        // Sorting works on the list in place through List<T>.Sort with one of the two comparers.
        var list = this.couponList as List<CouponListDto>;
        switch (selectSort)
        {
            case SORT.GET_DATE:
                list.Sort(CompareGetDate);
                break;
            case SORT.END_DATE:
                list.Sort(CompareEndDate);
                break;
            default:
                list.Sort(CompareGetDate);
                break;
        }
        this.couponList = list;
    }

    /// <summary>
    /// Unexpired coupons come before expired ones; inside each group later get dates come first,
    /// and equal dates compare as 0.
    /// </summary>
    private static int CompareGetDate(CouponListDto a, CouponListDto b)
    {
        DateTime dA = DateTime.Parse(a.GetDate, CultureInfo.InvariantCulture);
        DateTime dB = DateTime.Parse(b.GetDate, CultureInfo.InvariantCulture);
        bool expiredA = a.ExpiredFlag;
        bool expiredB = b.ExpiredFlag;

        if (((dA < dB) && (expiredA == true) && (expiredB == true)) ||
            ((dA < dB) && (expiredA == false) && (expiredB == false)))
        {
            return 1;
        }
        else if (((dA > dB) && (expiredA == true) && (expiredB == true)) ||
                 ((dA > dB) && (expiredA == false) && (expiredB == false)))
        {
            return -1;
        }
        else if ((expiredA == true) && (expiredB == false))
        {
            return 1;
        }
        else if ((expiredA == false) && (expiredB == true))
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Unexpired coupons come before expired ones; inside each group earlier end dates come first,
    /// so the nearest expiry is on top.
    /// </summary>
    private static int CompareEndDate(CouponListDto a, CouponListDto b)
    {
        DateTime dA = DateTime.Parse(a.EndDate, CultureInfo.InvariantCulture);
        DateTime dB = DateTime.Parse(b.EndDate, CultureInfo.InvariantCulture);
        bool expiredA = a.ExpiredFlag;
        bool expiredB = b.ExpiredFlag;

        if (((dA > dB) && (expiredA == true) && (expiredB == true)) ||
            ((dA > dB) && (expiredA == false) && (expiredB == false)))
        {
            return 1;
        }
        else if (((dA < dB) && (expiredA == true) && (expiredB == true)) ||
                 ((dA < dB) && (expiredA == false) && (expiredB == false)))
        {
            return -1;
        }
        else if ((expiredA == true) && (expiredB == false))
        {
            return 1;
        }
        else if ((expiredA == false) && (expiredB == true))
        {
            return -1;
        }
        return 0;
    }

    //ドラッグ開始
    private void OnDragStarted()
    {
        // A finished load is released on the next drag; a drag while displaying or already
        // counting changes nothing.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }
        MoreStart = SCROLL_STATUS.dragStart;
    }

    //ドラッグによる移動を付け終わった
    private void OnStoppedMoving()
    {
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    private void readMore()
    {
        MoreStart = SCROLL_STATUS.displaying;

        // When every coupon is already shown, the state goes straight to displayFinish with no
        // loading panel.
        if (couponListIdx >= this.couponList.Count)
        {
            MoreStart = SCROLL_STATUS.displayFinish;
            return;
        }
        // The loading panel is shown and rows are added half a second later by readMoreCouponList.
        CommonWebRequest.GetLoadingPanel().Visible(700);
        Invoke("readMoreCouponList", 0.5f);
    }
    private void readMoreCouponList()
    {
        // Adds up to ten more: at index 10 with 25 coupons rows 10 to 19 are created, at 20 only
        // 20 to 24.
        int _c_couponListDisplayCount = couponListIdx + couponListMoreDisplayCount;
        if (_c_couponListDisplayCount > this.couponList.Count)
        {
            _c_couponListDisplayCount = this.couponList.Count;
        }
        for (int i = couponListIdx; i < _c_couponListDisplayCount; i++)
        {
            var couponData = this.couponList[i];

            CreateCouponList(couponListIdx, couponData);
            couponListIdx++;
        }

        StartGrid();
        // displayFinish stops another load until the next drag start or stop resets the state to
        // none.
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    //もっと読む系は何回か開かないと初期化されない不具合に対応用
    private void resetMoreDisplayCount()
    {
        // Paging restarts from the first coupon; callers clear the grid before reloading.
        couponListIdx = 0;
    }

    //クーポン一覧ポップアップを閉じる時に最新取得日時を保存＆BGM
    public void OnCloseButton()
    {
        // Closing stores the current time so coupons seen now are not marked NEW next time.
        SetNewFlagDate();
        CommonPopupManager.ClosePopup();
    }
}
