/*
 * Shows the gacha coupons held in GachaEventTopDao.GachaCouponList as a selectable list and passes
 * the chosen one on to the gacha exchange popup. SetLayout must be called first: it stores the
 * list and the gacha series and type, then builds one row per coupon and wires the decide and
 * cancel buttons. Tapping a row's tap field records that coupon's id, name and count in three
 * fields and highlights only that row. The decide button reads those fields and either warns that
 * nothing is chosen or opens the exchange popup with them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;

//課金ポップアップ
public class CouponGachaListPopup : MonoBehaviour
{
    /// <summary>
    /// Must contain a "CouponBase" child whose "ItemBase" child is the row template; CreateList
    /// clones both from here.
    /// </summary>
    [SerializeField]
    Transform couponPanel;

    //クーポンGridの座標位置
    readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 200, 0);

    /// <summary>
    /// Zero means no coupon has been chosen yet, so a coupon whose MGetItemId is 0 is treated as
    /// unchosen by OnTapSelectButton.
    /// </summary>
    private int nowSelectCoupon = 0;
    private string nowSelectCouponName = "";
    private int nowSelectCouponCount = 0;

    private IList<GachaCouponDto> couponList;
    private int gachaSeriesId;
    private int gachaType;

    // Update is called once per frame
    void Update()
    {
    }

        void Awake()
    {
        //メッセージのローカライズ
        transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.CouponGuideMessage;
    }

	public void SetLayout(int selectGachaSeriesId, int selectGachaType)
    {
        // The list is read when SetLayout runs, but OnTapSelectCoupon indexes the DAO list again,
        // so rows map to coupons only while that list keeps the same order.
        this.couponList = GachaEventTopDao.GachaCouponList;
        this.gachaSeriesId = selectGachaSeriesId;
        this.gachaType = selectGachaType;
        CreateList();
        SetBasicAction();
    }

    public void CreateList()
    {
        var grid = couponPanel.transform.Find("CouponBase");
        grid.gameObject.SetActive(true);
		// The template is switched on just for the copy so the clone starts active, then hidden
		// again so only the clone shows.
		var gridComponent = UnityEngine.Object.Instantiate(grid, couponPanel.transform) as Transform;
        grid.gameObject.SetActive(false);
        gridComponent.localScale = new Vector3(1f, 1f, 1f);
        gridComponent.localPosition = GRID_POSITION_COUPON_LIST;
        gridComponent.name = "Grid";
        // The ItemBase inside the clone, not the original, is the per-coupon template; it is
        // hidden after the loop so only the created rows remain.
        var baseIcon = gridComponent.Find("ItemBase").gameObject;
        int i = 0;
        foreach (var coupon in couponList)
        {
            var creatObject = Instantiate(baseIcon, gridComponent) as GameObject;
            // The row's name carries its list index, zero-padded to four digits, e.g. the fourth
            // coupon becomes "0003", which OnTapSelectCoupon parses back to 3.
            creatObject.name = i.ToString("0000");
            // The picture loads later; when it arrives the loading indicator is hidden, the
            // texture set and the fade-in tween started.
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(coupon.ImageUrl, (obj) =>
            {
            //ロード更新
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);

                //画像設定
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = obj;

                //表示切替
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
            // The coupon itself is bound as the handler argument, so the icon opens the detail
            // popup for that coupon.
            EventDelegate EDIcon = new EventDelegate(this, "OnTapIcon");
            EDIcon.parameters[0].value = coupon;
            creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>().onClick.Add(EDIcon);

            //クーポン名
            creatObject.transform.Find("Name").GetComponent<UILabel>().text = coupon.Name;

            //所持数
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, coupon.Count);

            //使用期限
            DateTime StartDate = DateTime.Parse(coupon.StartDate, CultureInfo.InvariantCulture);
            DateTime EndDate = DateTime.Parse(coupon.EndDate, CultureInfo.InvariantCulture);
            // An end date in year 9999 counts as no expiry, so only the start date is shown;
            // otherwise both start and end dates are formatted.
            if (EndDate.Year == 9999)
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate 
                    , StartDate.Year, StartDate.Month, StartDate.Day);
            }
            else
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate
                    , StartDate.Year, StartDate.Month, StartDate.Day, EndDate.Year, EndDate.Month, EndDate.Day);
            }

            //タップ時：利用するクーポンIDを保持
            EventDelegate EDSelect = new EventDelegate(this, "OnTapSelectCoupon");
            // The row object, not the coupon, is passed; the handler recovers the coupon through
            // the row's index name.
            EDSelect.parameters[0].value = creatObject;
            creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>().onClick.Add(EDSelect);

            i++;
        }
        baseIcon.SetActive(false);
    }

    //アイコンタップ
    public void OnTapIcon(GachaCouponDto dto)
    {
        //利用クーポンのみ詳細を見れる仕様
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null)
            .GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType
            , Convert.ToInt32(CouponDetailPopup.POPUP_MODE.MINI), false);
    }

    //HP獲得時の利用クーポン選択
    public void OnTapSelectCoupon(GameObject creatObject)
    {
        // Convert.ToInt32("0003") gives 3, the position in GachaEventTopDao.GachaCouponList that
        // the row was built from.
        int couponIdx = Convert.ToInt32(creatObject.name);
        GachaCouponDto coupon = GachaEventTopDao.GachaCouponList[couponIdx];
        this.nowSelectCoupon = coupon.MGetItemId;
        this.nowSelectCouponName = coupon.Name;
        this.nowSelectCouponCount = coupon.Count;
        // Walks every sibling row; children without a "Frame" are skipped, the tapped row gets its
        // frame shown and its "Sprite" hidden, and every other row the reverse.
        foreach (Transform item in creatObject.transform.parent)
        {
            if (item.Find("Frame") == null)
            {
                continue;
            }
            if (item.name == creatObject.name)
            {
                SwicthSelectIcon(item.gameObject, true);
                item.Find("Sprite").gameObject.SetActive(false);
                continue;
            }
            SwicthSelectIcon(item.gameObject, false);
            item.Find("Sprite").gameObject.SetActive(true);
        }
    }

    //アイコン選択切替
    void SwicthSelectIcon(GameObject item, bool selectFlag)
    {
        item.transform.Find("Frame").gameObject.SetActive(selectFlag);
    }

    //基本アクション
    void SetBasicAction()
    {
        //ボタングループ
        GameObject selectButton = this.transform.Find("SelectButton").gameObject;
        GameObject cancelButton = this.transform.Find("CancelButton").gameObject;

        //ラベルにメッセージ挿入
        selectButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponDecide;
        cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponCancel;

        //タップ時イベント
        EventDelegate EDSelect = new EventDelegate(this, "OnTapSelectButton");
        selectButton.GetComponent<UIEventTrigger>().onClick.Add(EDSelect);
        EventDelegate EDCancel = new EventDelegate(this, "OnTapCloseButton");
        cancelButton.GetComponent<UIEventTrigger>().onClick.Add(EDCancel);
    }

    //決定タップ
    public void OnTapSelectButton()
    {
        int resultCouponId = 0;
        string resultCouponName = "";
        int resultCouponCount = 0;

        // Copies the stored choice only when one was made; a zero id leads to the not-selected
        // message.
        if (this.nowSelectCoupon != 0)
        {
            resultCouponId = this.nowSelectCoupon;
            resultCouponName = this.nowSelectCouponName;
            resultCouponCount = this.nowSelectCouponCount;
        }

        if (resultCouponId == 0)
        {
            // The single Yes button just closes the warning, leaving this list open for another
            // choice.
            var yesButton = new MessagePopup.Format();
            yesButton.SetButton(Message.Yes, () => { CommonPopupManager.ClosePopup(); });
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, yesButton);

            //戻る
            return;
        }

        // Opens the exchange popup with the stored series and type, the constant 1, and the chosen
        // coupon's id, name and count.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null)
            .GetComponent<GachaPlayExchangePopup>().ShowCouponUsePopup(this.gachaSeriesId, this.gachaType, 1, resultCouponId
            , resultCouponName, resultCouponCount);
    }

    //選択キャンセル押下時処理
    public void OnTapCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
