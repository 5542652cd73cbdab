/*
 * Confirms a change of subscription bonus type. ShowPopup fills in the fixed texts, turns the
 * before and after type codes into labels, and binds the Yes button to OnTapChange with the
 * selection id. A tap waits for SubscriptionSelectDao.Using to finish. It then shows a small
 * message whose OK button closes two popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopSubscriptionChangeConfirmPopup : MonoBehaviour
{
    private int mMonthTotalPayment = 0;
    private int mMonthPaymentLimit = 0;

    public void ShowPopup(int subscriptionSelectId, int beforeSelectBonusType, int afterSelectBonusType)
    {
        // テキストセット
        transform.Find("Label1").GetComponent<UILabel>().text = Message.ShopSubscriptionChangeConfirmLabel1;
        transform.Find("Label2").GetComponent<UILabel>().text = Message.ShopSubscriptionChangeConfirmLabel2;
        transform.Find("Label3").GetComponent<UILabel>().text = Message.ShopSubscriptionChangeConfirmLabel3;
        transform.Find("YesButton/Label").GetComponent<UILabel>().text = Message.Yes;
        transform.Find("NoButton/Label").GetComponent<UILabel>().text = Message.No;

        string beforeText = "";
        string afterText = "";

        // Code 1 maps to the point text and 2 to the half text. Any other value, including 0 or 3,
        // maps to the heart text; the after type below uses the same mapping.
        if (beforeSelectBonusType == 1)
        {
            beforeText = Message.ShopSubscriptionConfirmTypePoint;
        }
        else if (beforeSelectBonusType == 2)
        {
            beforeText = Message.ShopSubscriptionConfirmTypeHalf;
        }
        else
        {
            beforeText = Message.ShopSubscriptionConfirmTypeHeart;
        }

        if (afterSelectBonusType == 1)
        {
            afterText = Message.ShopSubscriptionConfirmTypePoint;
        }
        else if (afterSelectBonusType == 2)
        {
            afterText = Message.ShopSubscriptionConfirmTypeHalf;
        }
        else
        {
            afterText = Message.ShopSubscriptionConfirmTypeHeart;
        }

        transform.Find("SelectItem1").GetComponent<UILabel>().text = beforeText;
        transform.Find("SelectItem2").GetComponent<UILabel>().text = afterText;

        //変更ボタンにメソッドを登録
        var yesEventDelegate = new EventDelegate(this, "OnTapChange");
        yesEventDelegate.parameters[0].value = subscriptionSelectId;
        transform.Find("YesButton").GetComponent<UIButton>().onClick.Add(yesEventDelegate);
    }

    /// <summary>
    /// 変更ボタンタップ
    /// </summary>
    public void OnTapChange(int subscriptionSelectId)
    {
        //変更API送信
        StartCoroutine(SendSubscriptionSelectTask(subscriptionSelectId));
    }

    /// <summary>
    /// 変更ボタンタップ非同期処理
    /// </summary>
    private IEnumerator SendSubscriptionSelectTask(int subscriptionSelectId)
    {
        // The completion message is shown only after the Using coroutine has run to its end.
        yield return StartCoroutine(SubscriptionSelectDao.Using(subscriptionSelectId));

        //メッセージポップアップ
        // 変更完了メッセージ
        var param = new MessagePopup.Format();
        param.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();   // 詳細画面
            CommonPopupManager.ClosePopup();   // Subscription選択肢画面
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscriptionMessageSmallLabel, null, 20, param, false, false, "[0e1438]");
    }

    /// <summary>
    /// Closeボタンタップ
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
