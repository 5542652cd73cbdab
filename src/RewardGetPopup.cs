/*
 * Presents a reward the user has received and wires the check button to the matching detail view.
 * showPopup and showBirthdayPopup format the detail text and attach a click delegate that carries
 * the dto. Coupon rewards open CouponDetailPopup, and campaign rewards open a web view for the
 * campaign. Awake must run before either method, since both write to the labels it caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardGetPopup : MonoBehaviour
{
    private UILabel detailLabel;
    private UILabel checkButtonLabel;
    private UILabel cancelButtonLabel;

    private string SPRITE_BEGINNER_TICKET = "unlimited_beginner_ticket";

    void Awake()
    {
        this.detailLabel = this.transform.Find("DetailLabel").GetComponent<UILabel>();
        this.checkButtonLabel = this.transform.Find("CheckButton/Label").GetComponent<UILabel>();
        this.cancelButtonLabel = this.transform.Find("CancelButton/Label").GetComponent<UILabel>();
        this.checkButtonLabel.text = Message.ConfirmNow;
        this.cancelButtonLabel.text = Message.Close;
    }

    void Start()
    {
    }

    public IEnumerator showPopup(GetRewardInfoDto dto)
    {
        // Coupon types 4, 5 and 6 get the beginner-ticket header icon; OnCheckButtonCoupon uses
        // the same three types to choose ticket mode.
        if (dto.CouponType == 4 || dto.CouponType == 5 || dto.CouponType == 6)
        {
            this.transform.Find("HeaderIcon").GetComponent<UISprite>().spriteName = this.SPRITE_BEGINNER_TICKET;
        }

        // CouponGetDetailText receives the condition type, coupon name and count as format
        // arguments 0, 1 and 2.
        this.detailLabel.text = String.Format(Message.CouponGetDetailText, dto.ConditionType, dto.CouponName, dto.Count);
        // A non-zero coupon type takes precedence. A campaign handler is attached only when
        // CouponType is 0, and when both values are 0 the check button gets no handler.
        if (dto.CouponType != 0)
        {
            EventDelegate delegates = new EventDelegate(this, "OnCheckButtonCoupon");
            delegates.parameters[0].value = dto;
            this.transform.Find("CheckButton").GetComponent<UIEventTrigger>().onClick.Add(delegates);
        }
        else if (dto.CampaignId != 0)
        {
            // The campaign handler is attached only after this load finishes, so taps before then
            // do nothing.
            yield return StartCoroutine(CampaignTitleListDao.Using());

            EventDelegate delegates2 = new EventDelegate(this, "OnCheckButtonCampaign");
            delegates2.parameters[0].value = dto;
            this.transform.Find("CheckButton").GetComponent<UIEventTrigger>().onClick.Add(delegates2);
        }
    }

    public void showBirthdayPopup(BirthdayCouponListDto dto)
    {
        this.detailLabel.text = String.Format(Message.CouponGetDetailText, dto.ConditionType, dto.CouponName, dto.Count);
        EventDelegate delegates = new EventDelegate(this, "OnCheckButtonCoupon");
        delegates.parameters[0].value = dto;
        this.transform.Find("CheckButton").GetComponent<UIEventTrigger>().onClick.Add(delegates);
    }

    public void OnCheckButtonCampaign(GetRewardInfoDto dto)
    {
        // The campaign id goes through EncryptUtility.Encode and is sent as the "ca" query value.
        string url = String.Format("/webview/campaign_item.php?ca={0}", EncryptUtility.Encode(dto.CampaignId.ToString()));
        WebViewPopup webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>();
        webViewPopup.SetUrl(url);
    }

    public void OnCheckButtonCoupon(GetRewardInfoDto dto)
    {
        // When the detail popup closes with CouponDetailPopup.noCouponFlag set, this popup closes
        // too.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), () =>
        {
            //ノンクーポンの場合
            if(CouponDetailPopup.noCouponFlag == true){
                OnCloseButton();
            }
        });
        // Later checks override earlier ones. Type 5 alone gives TICKET, but any non-zero
        // CampaignId gives NORMAL; for example, type 5 with campaign 3 opens in NORMAL mode.
        int popupMode = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.MINI);
        if (dto.CouponType == 4 || dto.CouponType == 5 || dto.CouponType == 6)
        {
            popupMode = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.TICKET);
        }
        if (dto.CampaignId != 0)
        {
            popupMode = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.NORMAL);
        }
        popup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, popupMode, false);
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
