/*
 * Builds a shop popup that lets the player pick one of three subscription variants (point, half or
 * heart) for a single product. ShowPopup fills the fixed labels, hides all three icons, then walks
 * a list of dictionaries and reveals and configures the icon whose variant matches each entry's
 * type, skipping entries whose type matches none. SetSelectButton wires each revealed icon's Tap
 * button to OnSelectItem, with the product id, select id and type stored in the delegate's
 * parameters. OnSelectItem opens the confirm popup and forwards the price text saved by ShowPopup,
 * so ShowPopup has to run before any tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopSubscriptionSelectPopup : MonoBehaviour
{
    /// <summary>
    /// The integer values are what ShowPopup compares against each entry's "type" field.
    /// </summary>
    public enum SubscriptionSelectType
    {
        Point = 1,
        Half = 2,
        Heart = 3,
    }

    /// <summary>
    /// Set by ShowPopup and read only by OnSelectItem, which forwards it to the confirm popup; it
    /// is empty when the caller passes no price.
    /// </summary>
    private string priceText;
    private const string SubscriptionIconPoint = "shop_subscription_new_icon_point";
    private const string SubscriptionIconHalf = "shop_subscription_new_icon_half";
    private const string SubscriptionIconHeart = "shop_subscription_new_icon_heart";

    /// <summary>
    /// Only LandscapeLeft changes the layout; every other orientation keeps the prefab's sizes.
    /// ResetPosition runs after the clip region and offset change so the scroll view settles
    /// against the new bounds.
    /// </summary>
    private void Awake()
    {
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            this.transform.GetComponent<UIWidget>().height = 360;
            this.transform.Find("Background").GetComponent<UISprite>().height = 360;
            this.transform.Find("Scroll").localPosition = new Vector3(0, -83, 0);
            this.transform.Find("Scroll").GetComponent<UIPanel>().clipOffset = new Vector2(0, 64);
            this.transform.Find("Scroll").GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 460, 320);
            this.transform.Find("Header").transform.localPosition = new Vector3(0, 159, 0);
            this.transform.Find("CloseButton").localPosition = new Vector3(0, -210, 0);
            this.transform.Find("Scroll").GetComponent<UIScrollView>().ResetPosition();
        }
    }

    public void ShowPopup(string productId, IList subscriptionSelectInfo, string argPriceText = "")
    {
        priceText = argPriceText;

        this.transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectHead;
        this.transform.Find("Scroll/Title").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectTitle;
        this.transform.Find("Scroll/Info").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectInfo;
        this.transform.Find("Scroll/Caution").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectCaution;

        // All three icons start hidden, so only variants that appear in the list become visible.
        GameObject IconPoint = this.transform.Find("Scroll/IconPoint").gameObject;
        GameObject IconHalf = this.transform.Find("Scroll/IconHalf").gameObject;
        GameObject IconHeart = this.transform.Find("Scroll/IconHeart").gameObject;
        IconPoint.SetActive(false);
        IconHalf.SetActive(false);
        IconHeart.SetActive(false);

        // Sprite names come from the constants above rather than from the list entries.
        IconPoint.GetComponent<UISprite>().spriteName = SubscriptionIconPoint;
        IconHalf.GetComponent<UISprite>().spriteName = SubscriptionIconHalf;
        IconHeart.GetComponent<UISprite>().spriteName = SubscriptionIconHeart;

        // A null or empty list leaves every icon hidden, so only the header, title, info and
        // caution texts are shown.
        if (subscriptionSelectInfo != null && subscriptionSelectInfo.Count > 0)
        {
            // The foreach casts each element to Dictionary<string, object>, so an element of any
            // other type throws InvalidCastException.
            foreach (Dictionary<string, object> info in subscriptionSelectInfo)
            {
                // Each missing key reads as 0, so an entry without "type" matches no variant and
                // is ignored. Convert.ToInt32 accepts boxed integers of other widths and numeric
                // strings, such as a long 2 or "2".
                int selectId = info.ContainsKey("subscription_select_id") ? Convert.ToInt32(info["subscription_select_id"]) : 0;
                int type = info.ContainsKey("type") ? Convert.ToInt32(info["type"]) : 0;
                int chargePoint = info.ContainsKey("charge_point") ? Convert.ToInt32(info["charge_point"]) : 0;
                int freePoint = info.ContainsKey("free_point") ? Convert.ToInt32(info["free_point"]) : 0;
                int bonusPoint = info.ContainsKey("bonus_point") ? Convert.ToInt32(info["bonus_point"]) : 0;
                int chargeHeart = info.ContainsKey("charge_heart") ? Convert.ToInt32(info["charge_heart"]) : 0;
                int freeHeart = info.ContainsKey("free_heart") ? Convert.ToInt32(info["free_heart"]) : 0;
                int bonusHeart = info.ContainsKey("bonus_heart") ? Convert.ToInt32(info["bonus_heart"]) : 0;
                string displayName = "";

                // Each total is the sum of its charge, free and bonus parts, for example 100 + 20
                // + 30 = 150 points.
                int point = chargePoint + freePoint + bonusPoint;
                int heart = chargeHeart + freeHeart + bonusHeart;

                if (type == (int)SubscriptionSelectType.Point)
                {
                    IconPoint.transform.Find("Balloon/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectItemPointInfo;
                    IconPoint.transform.Find("Balloon/Label").GetComponent<UILabel>().color = PortalConfig.COLOR_PURPLE;
                    IconPoint.transform.Find("Balloon/Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_PURPLE;
                    displayName = string.Format(Message.ShopSubscriptionSelectItemPoint, point);
                    SetSelectButton(IconPoint, productId, selectId, type, displayName);
                }
                else if (type == (int)SubscriptionSelectType.Half)
                {
                    IconHalf.transform.Find("Balloon/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectItemHalfInfo;
                    IconHalf.transform.Find("Balloon/Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
                    IconHalf.transform.Find("Balloon/Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_WHITE;
                    // The half variant is the only one that formats both totals, with the point
                    // total first and the heart total second.
                    displayName = string.Format(Message.ShopSubscriptionSelectItemHalf, point, heart);
                    SetSelectButton(IconHalf, productId, selectId, type, displayName);
                }
                else if (type == (int)SubscriptionSelectType.Heart)
                {
                    IconHeart.transform.Find("Balloon/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectItemHeartInfo;
                    IconHeart.transform.Find("Balloon/Label").GetComponent<UILabel>().color = PortalConfig.COLOR_PURPLE;
                    IconHeart.transform.Find("Balloon/Label").GetComponent<UILabel>().effectColor = PortalConfig.COLOR_PURPLE;
                    displayName = string.Format(Message.ShopSubscriptionSelectItemHeart, heart);
                    SetSelectButton(IconHeart, productId, selectId, type, displayName);
                }
            }
        }
    }

    private void SetSelectButton(
        GameObject iconObject,
        string productId,
        int subscriptionSelectId,
        int subscriptionSelectType,
        string displayName)
    {
        iconObject.SetActive(true);

        // NGUI binds the delegate to OnSelectItem by name, and its parameters array follows that
        // method's signature, so indices 0 to 2 must stay in the order product id, select id,
        // type.
        EventDelegate eventDelegate = new EventDelegate(this, "OnSelectItem");
        eventDelegate.parameters[0].value = productId;
        eventDelegate.parameters[1].value = subscriptionSelectId;
        eventDelegate.parameters[2].value = subscriptionSelectType;
        // Add appends to the button's onClick list rather than replacing it.
        iconObject.transform.Find("Tap").GetComponent<UIButton>().onClick.Add(eventDelegate);
        iconObject.transform.Find("Tap/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectItemTap;
        iconObject.transform.Find("Item").GetComponent<UILabel>().text = displayName;
    }

    /// <summary>
    /// Receives the three values stored in the button's delegate, loads the confirm prefab from
    /// Resources, shows it through CommonPopupManager and passes it the saved price text.
    /// </summary>
    public void OnSelectItem(string productId, int subscriptionSelectId, int subscriptionSelectType)
    {
        GameObject popup = Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSubscriptionConfirmPopup");
        GameObject confirmPopup = CommonPopupManager.ShowPopup(popup, null);
        ShopSubscriptionConfirmPopup viewCtrl = confirmPopup.GetComponent<ShopSubscriptionConfirmPopup>();
        viewCtrl.ShowPopup(productId, subscriptionSelectId, subscriptionSelectType, priceText);
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
