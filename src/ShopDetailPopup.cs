/*
 * Fills a shop detail popup with the user's point and heart balances, split into total, charged
 * and free, plus when free amounts expire. Awake finds each label by a fixed child path and writes
 * the UserDao values once, so the popup does not refresh if balances change while it is open. An
 * expiry label is only written when its date string is non-empty and parses; otherwise it keeps
 * its prefab text.
 */
using UnityEngine;
using System;
using static MasterDao;

public class ShopDetailPopup : MonoBehaviour
{

    private UILabel pointLabel; //所持ポイント
    private UILabel chargePointLabel; //所持ポイント(課金)
    private UILabel freePointLabel; //所持ポイント(無料)
    private UILabel invalidPointLabel; //所持ポイント期限日

    private UILabel heartLabel; //ハート
    private UILabel chargeHeartLabel; //ハート(課金)
    private UILabel freeHeartLabel; //ハート(無料)
    private UILabel invalidHeartLabel; //所持ハート期限日

    /// <summary>
    /// Two-digit year with unpadded month and day.
    /// </summary>
    private const string dateFormat = "yy/M/d";

    // Use this for initialization
    void Awake()
    {

        // A wrong path makes Find return null, and GetComponent on it then throws.
        pointLabel = transform.Find("Point/RemainLabel/Point").GetComponent<UILabel>();
        chargePointLabel = transform.Find("Point/ChargeLabel/ChargePoint").GetComponent<UILabel>();
        freePointLabel = transform.Find("Point/FreeLabel/FreePoint").GetComponent<UILabel>();
        invalidPointLabel = transform.Find("Point/InvalidLabel/InvalidPoint").GetComponent<UILabel>();

        heartLabel = transform.Find("Heart/RemainLabel/Heart").GetComponent<UILabel>();
        chargeHeartLabel = transform.Find("Heart/ChargeLabel/ChargeHeart").GetComponent<UILabel>();
        freeHeartLabel = transform.Find("Heart/FreeLabel/FreeHeart").GetComponent<UILabel>();
        invalidHeartLabel = transform.Find("Heart/InvalidLabel/InvalidHeart").GetComponent<UILabel>();

        //所持ポイント
        pointLabel.text = string.Format(Message.ShopPt, UserDao.TotalPoint);
        chargePointLabel.text = string.Format(Message.ShopPt, UserDao.ChargePoint);
        freePointLabel.text = string.Format(Message.ShopPt, UserDao.FreePoint);
        DateTime invalidPointDates;
        // A failed parse leaves invalidPointLabel unchanged instead of showing a default date.
        if (!string.IsNullOrEmpty(UserDao.FreePointInvalidDate) && DateTime.TryParse(UserDao.FreePointInvalidDate, out invalidPointDates))
        {
            // The expiring count is first formatted with ShopPt, then placed inside ShopInvalid
            // next to the date.
            invalidPointLabel.text = string.Format(Message.ShopInvalid, invalidPointDates.ToString(dateFormat), string.Format(Message.ShopPt, UserDao.FreePointInvalidCount));
        }

        //ハート
        heartLabel.text = UserDao.Heart + Message.HeartUnit;
        chargeHeartLabel.text = UserDao.ChargeHeart + Message.HeartUnit;
        freeHeartLabel.text = UserDao.FreeHeart + Message.HeartUnit;

        DateTime invalidHeartDates;
        if (!string.IsNullOrEmpty(UserDao.FreeHeartInvalidDate) && DateTime.TryParse(UserDao.FreeHeartInvalidDate, out invalidHeartDates))
        {
            // Same rule as points: the label is only set for a parsable date.
            invalidHeartLabel.text = string.Format(Message.ShopInvalid, invalidHeartDates.ToString(dateFormat), UserDao.FreeHeartInvalidCount + Message.HeartUnit);
        }
    }

    // Update is called once per frame
    public void Update()
    {
    }

    public void OnCloseButton()
    {
        // Closing goes through the shared popup manager.
        CommonPopupManager.ClosePopup();
    }
}
