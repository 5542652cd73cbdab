/*
 * Lets the player pick a coupon from ScriptEngineController.CouponInfoList to lower a heart cost,
 * then confirms and sends the choice. SetLayout must be called first: it keeps the heart cost,
 * builds one row per coupon and wires the decide and cancel buttons. Tapping a row stores that
 * coupon's id, name and discount points and highlights only that row. Deciding shows the cost
 * after the discount and, on Yes, closes the popups and starts the script engine's answer request
 * with the saved choice index and coupon id; cancelling asks the script engine to show its choices
 * again before closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;

//課金ポップアップ
public class CouponLCListPopup : MonoBehaviour
{
    /// <summary>
    /// Must contain a "CouponBase" child whose "ItemBase" child is the row template.
    /// </summary>
    [SerializeField]
    Transform couponPanel;

    /// <summary>
    /// Awake assigns this depth to the UIPanel on the parent object, so the parent must carry a
    /// UIPanel.
    /// </summary>
    int parentDepth = 1020;

    //クーポンGridの座標位置
    readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 80, 0);

    /// <summary>
    /// Heart cost before any discount, given to SetLayout and used for the confirmation message.
    /// </summary>
    private int heartNumber;
    private IList<LCCouponInfoDto> couponList;
    /// <summary>
    /// Zero means nothing selected; OnTapSelectButton treats a coupon with MGetItemId 0 the same
    /// way.
    /// </summary>
    private int selectCouponId;
    private int selectCouponDiscountPt;
    private string selectCouponName = "";

    void Awake()
    {
        //メッセージのローカライズ
        transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.CouponGuideMessage;
        transform.parent.gameObject.GetComponent<UIPanel>().depth = parentDepth;
    }

    public void SetLayout(int heart_number)
    {
        this.heartNumber = heart_number;
        // Rows are indexed against this list again in OnTapSelectCoupon, so its order must stay
        // the same while the popup is open.
        this.couponList = ScriptEngineController.CouponInfoList;
        CreateList();
        SetButton();
    }

    public void CreateList()
    {
        var grid = couponPanel.transform.Find("CouponBase");
        grid.gameObject.SetActive(true);
        // The template is active only while it is copied, so the clone is visible and the original
        // stays hidden.
        var gridComponent = UnityEngine.Object.Instantiate(grid, couponPanel.transform) as Transform;
        grid.gameObject.SetActive(false);
        gridComponent.localScale = new Vector3(1f, 1f, 1f);
        gridComponent.localPosition = GRID_POSITION_COUPON_LIST;
        gridComponent.name = "Grid";
        var baseIcon = gridComponent.Find("ItemBase").gameObject;
        int i = 0;
        foreach (var coupon in couponList)
        {
            var creatObject = Instantiate(baseIcon, gridComponent);
            // Rows are named by zero-padded index, e.g. "0002" for the third coupon, which is how
            // a tap finds its coupon.
            creatObject.name = i.ToString("0000");
            // Image loading is deferred; the callback hides the loading marker, sets the texture
            // and starts the fade-in tween.
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(coupon.ImageUrl, (obj) =>
            {
                //ロード更新
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);

                //画像設定
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = obj;

                //表示切替
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });

            //アイコンをタップしたらクーポン詳細を表示する
            EventDelegate EDIcon = new EventDelegate(this, "OnTapIcon");
            // Binds this coupon as the argument so the icon shows that coupon's detail popup.
            EDIcon.parameters[0].value = coupon;
            creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>().onClick.Add(EDIcon);

            //クーポン名
            creatObject.transform.Find("Name").GetComponent<UILabel>().text = coupon.Name;

            //所持数
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, coupon.Count);

            //使用期限
            DateTime StartDate = DateTime.Parse(coupon.StartDate, CultureInfo.InvariantCulture);
            DateTime EndDate = DateTime.Parse(coupon.EndDate, CultureInfo.InvariantCulture);
            // Year 9999 as end date is shown as no expiry, with only the start date.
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
            // The row itself is passed so the handler can read its index back from its name.
            EDSelect.parameters[0].value = creatObject;
            creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>().onClick.Add(EDSelect);

            i++;
        }
        // Hides the ItemBase template inside the clone so only coupon rows remain visible.
        baseIcon.SetActive(false);
    }

    //アイコンタップ
    public void OnTapIcon(LCCouponInfoDto dto)
    {
        //利用クーポンのみ詳細を見れる仕様
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null)
            .GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType
            , Convert.ToInt32(CouponDetailPopup.POPUP_MODE.MINI), false);
    }

    //HP獲得時の利用クーポン選択
    public void OnTapSelectCoupon(GameObject creatObject)
    {
        int couponIdx = Convert.ToInt32(creatObject.name);
        // "0002" parses to 2, selecting that entry of ScriptEngineController.CouponInfoList.
        LCCouponInfoDto coupon = ScriptEngineController.CouponInfoList[couponIdx];
        this.selectCouponId = coupon.MGetItemId;
        this.selectCouponName = coupon.Name;
        this.selectCouponDiscountPt = coupon.DiscountPoint;
        // Rows without a "Frame" child are skipped; the tapped row shows its frame and hides its
        // "Sprite", all other rows hide the frame and show the sprite.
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
    void SetButton()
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
        int couponId = 0;

        //選択済みの場合は値を取得
        if (this.selectCouponId != 0)
        {
            couponId = this.selectCouponId;
        }

        //クーポンが何も選択されていないとき処理
        if (couponId == 0)
        {
            // With no selection, a small notice with one Yes button is shown and the list stays
            // open.
            var yesButton = new MessagePopup.Format();
            yesButton.SetButton(Message.Yes, () => { CommonPopupManager.ClosePopup(); });
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, yesButton);
            return;
        }

        // Cost after discount, clamped at zero: 5 hearts with 3 discount points gives 2, with 8
        // points gives 0.
        int resultHeartNumber = (this.heartNumber - this.selectCouponDiscountPt) > 0 ? (this.heartNumber - this.selectCouponDiscountPt) : 0;

        var noButton = new MessagePopup.Format();
        // Yes closes the confirmation and this list, then starts the answer request with the
        // choice index saved in session data and the coupon id, and deletes that session key; No
        // only closes the confirmation.
        noButton.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            ClosePopup();
            //作った課金ポップアップに結果を投げる
            StartCoroutine(ScriptEngineController.Singleton().UsingchoiceAnswerApi(SessionData.Get<int>(SessionDataKey.SELECT_PAY_CHOICED_INDEX), couponId));
            //セッションデータ削除
            SessionData.Delete(SessionDataKey.SELECT_PAY_CHOICED_INDEX);
        },
            Message.No, () => { CommonPopupManager.ClosePopup(); });
        // The message shows the coupon name, the discounted cost and the player's current hearts
        // from UserDao.Heart.
        CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.CouponUseCheckMessage, this.selectCouponName, resultHeartNumber, UserDao.Heart), null, 20, noButton);
    }

    //選択キャンセル押下時処理
    public void OnTapCloseButton()
    {
        //キャンセルしたなら選択肢を再表示
        ScriptEngineController.Singleton().ReDisplaySelector();
        // Cancelling first asks the script engine to show its choices again, then closes this
        // popup.
        ClosePopup();
    }

    public void ClosePopup()
    {
        CommonPopupManager.ClosePopup();
    }
}
