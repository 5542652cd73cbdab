/*
 * Runs an item-exchange popup. ShowPopupExchangeItem stores the item ID and an optional count. A
 * coroutine then fetches the item name, point cost and already-exchanged state from the server,
 * and SetDisplay picks a display mode and shows one of three containers, turning off the other
 * two. Pressing exchange either sends the exchange request or, when points are short, opens the
 * shop. The request's response sets COMPLETE or FAILED and calls SetDisplay again, and the shop
 * calls it again when it closes. A coupon ID read during the fetch is passed on to the exchange
 * request, and vote tickets awarded by the exchange are shown when the popup is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

/// <summary>
/// 交換ポップアップ クラス
/// </summary>
public class ExchangePopup : MonoBehaviour
{
    /// <summary>
    /// 表示モード
    /// </summary>
    public enum DISPLAY_MODE
    {
        // 通常
        NORMAL,

        // ポイント不足
        SHORT,

        // 交換完了
        COMPLETE,

        // 失敗
        FAILED,

        // 交換済み
        EXCHANGED,

        // 無料ストーリー
        FREESTORY
    }

    // 交換用コンテナ
    private Transform mExchangeContainer;

    // メッセージ用コンテナ
    private Transform mMessageContainer;

    // 無料ストーリー用コンテナ
    private Transform mMessageFreeStoryContainer;

    // 交換ボタンオブジェクト
    private Transform mExchangeButton;

    // 交換アイテム名
    private string mItemName = "";

    // チケットアイテム名
    private string mTicketName = "";

    // パラメータ用キー（交換アイテムID）
    private const string PARAM_KEY_NAME = "m_exchange_item_id";

    // パラメータ用キー(取得させるアイテムID)
    private const string PARAM_KEY_COUPON = "coupon_m_get_item_id";

    // メッセージ
    private static Dictionary<DISPLAY_MODE, string> MESSAGE = new Dictionary<DISPLAY_MODE, string>()
    {
        {DISPLAY_MODE.COMPLETE, Message.ExchangeComplete},
        {DISPLAY_MODE.FAILED, Message.ExchangeFailed},
        {DISPLAY_MODE.EXCHANGED, Message.ExchangeExchanged},
        {DISPLAY_MODE.SHORT, Message.ExchangeShort},
    };

    // 表示モード
    private DISPLAY_MODE mDisplayMode;

    // アイテムID
    private int mExchangeItemId;

    // 交換条件
    private int mExchangePoint;

    // 交換上限
    private int mExchangeCount;

    // ポイント所持数
    private int mTotalPoint;

    // 作品購入済みフラグ
    private bool mExchangeFlag;

    // チケット取得枚数
    private int mTicketNumber;

    // クーポン使用アイテムのフラグ
    private bool couponFlag = false;

    // クーポン使用アイテムのID
    private string mCouponGetItemId = "";

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    void Awake()
    {
        // Later code reuses these cached transforms for every display change, so these child paths
        // must match the prefab.
        mExchangeContainer = transform.Find("ExchangeContainer");
        mMessageContainer = transform.Find("MessageContainer");
        mExchangeButton = mExchangeContainer.Find("ExchangeButton");
        mMessageFreeStoryContainer = transform.Find("MessageFreeStoryContainer");

        // ItemPointLabel gets the short-points caption here, but the NORMAL/SHORT branch of
        // SetDisplay overwrites it with the item caption, as it does OwnPointLabel.
        mExchangeContainer.Find("ItemPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelShort;
        mExchangeContainer.Find("OwnPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelOwn;
        mExchangeContainer.Find("DiffPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelDiff;
        mExchangeButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        mExchangeContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
        mMessageContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
        mMessageFreeStoryContainer.Find("OkButton/Label").GetComponent<UILabel>().text = Message.Yes;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// ポップアップを表示します。
    /// </summary>
    /// <param name="exchangeItemId">アイテムID</param>
    /// <param name="exchangeCount">交換上限</param>
    public void ShowPopupExchangeItem(int exchangeItemId, int exchangeCount = 0)
    {
        // The count is used by both the info request and the exchange request; with the default 0,
        // neither request sends exchange_count.
        mExchangeItemId = exchangeItemId;
        mExchangeCount = exchangeCount;
        // SetDisplay does not run until the item information has arrived.
        StartCoroutine(ShowTask());
    }

    /// <summary>
    /// 表示処理
    /// </summary>
    private IEnumerator ShowTask()
    {
        // Waiting on the nested coroutine ensures mItemName, mExchangePoint and mExchangeFlag are
        // filled before SetDisplay reads them.
        yield return StartCoroutine(GetExchangeItemInfo());
        SetDisplay();
    }

    /// <summary>
    /// アイテム情報を取得
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator GetExchangeItemInfo()
    {
        string responseData = "";

        IDictionary<string, object> param = new Dictionary<string, object>();
        // The item ID is always sent, exchange_count only when positive, and the coupon's item ID
        // only when one is stored under SELECT_COUPON_ITEM_ID.
        param.Add(PARAM_KEY_NAME, mExchangeItemId);

        if (mExchangeCount > 0)
        {
            param.Add("exchange_count", mExchangeCount);
        }

        // クーポンを使用しているかチェック
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("SELECT_COUPON_ITEM_ID"))
        {
            //クーポンを使っている場合は取得させるアイテムID
            mCouponGetItemId = VCPermanentData.GetData("SELECT_COUPON_ITEM_ID");
            // The coupon ID is also kept in mCouponGetItemId so that Exchange sends the same
            // coupon.
            param.Add(PARAM_KEY_COUPON, mCouponGetItemId);
        }

        // The callback only copies the response text; parsing waits until the request enumerator
        // is exhausted.
        IEnumerator process = CommonWebRequest.Api("/api/get_exchange_item_api.php", param, (response) =>
        {
            responseData = response;
        }, true);
        // The request enumerator is stepped by hand, one MoveNext per frame, and whatever it
        // yields is discarded rather than waited on.
        while (process.MoveNext())
        {
            yield return null;
        }
        // The response must be a JSON object with item_name, exchange_point and is_exchange.
        // exchange_point goes through Convert.ToInt32 because MiniJson returns numbers as long or
        // double.
        IDictionary<string, object> dict = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        mItemName = (string)dict["item_name"];
        mExchangePoint = Convert.ToInt32(dict["exchange_point"]);
        mExchangeFlag = (bool)dict["is_exchange"];
    }

    /// <summary>
    /// 表示を設定します。
    /// </summary>
    private void SetDisplay()
    {
        // Points are re-read from UserDao on every call, so a call made after a shop purchase sees
        // the new total.
        mTotalPoint = UserDao.TotalPoint;

        // The field starts as NORMAL, the enum's first value, so the first call always evaluates.
        // Only NORMAL and SHORT are evaluated again; once EXCHANGED, FREESTORY, COMPLETE or FAILED
        // is set, later calls keep that mode.
        if (mDisplayMode == DISPLAY_MODE.NORMAL || mDisplayMode == DISPLAY_MODE.SHORT)
        {
            // Already exchanged wins, then short points, then normal. Example: cost 80, total 50,
            // not exchanged gives SHORT, or FREESTORY if the user has at least one subscription
            // month and the session free-story flag is 1; total 120 gives NORMAL.
            if (mExchangeFlag)
            {
                mDisplayMode = DISPLAY_MODE.EXCHANGED;
            }
            else if (mTotalPoint < mExchangePoint)
            {
                if (0 < UserDao.SubscriptionContinuedMonths && SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG) == 1)
                {
                    mDisplayMode = DISPLAY_MODE.FREESTORY;
                }
                else
                {
                    mDisplayMode = DISPLAY_MODE.SHORT;
                }
            }
            else
            {
                mDisplayMode = DISPLAY_MODE.NORMAL;
            }
        }

        switch (mDisplayMode)
        {
            case DISPLAY_MODE.COMPLETE:
                if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG) == 1)
                {
                    // クリアポップアップ上でアイテムを交換した場合、
                    // クリアポップアップ上でもアイテムを交換したフラグをつける
                    SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 1);
                }
                mExchangeContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                // The complete message is formatted with the total read at the start of this call.
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(MESSAGE[mDisplayMode], mTotalPoint.ToString());
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                // After a completed exchange in the home scene, the home tab is reset.
                if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
                {
                    HomeSceneController.Singleton().ResetHomeTab();
                }
                break;
            case DISPLAY_MODE.FAILED:
            case DISPLAY_MODE.EXCHANGED:
                mExchangeContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                // MESSAGE has entries only for COMPLETE, FAILED, EXCHANGED and SHORT, and every
                // lookup in this method is reached only in one of those modes.
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = MESSAGE[mDisplayMode];
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                break;
            // FREESTORY shows only the free-story container, with fixed text that does not depend
            // on the item.
            case DISPLAY_MODE.FREESTORY:
                mExchangeContainer.gameObject.SetActive(false);
                mMessageContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextFreePopupMessage;
                mMessageFreeStoryContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageFreeStoryContainer.gameObject);
                mMessageFreeStoryContainer.gameObject.SetActive(true);
                break;
            default:
                // The default branch covers NORMAL and SHORT: the exchange container shows the
                // cost, the user's points and what would remain after the exchange.
                mMessageContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                
                string message;
                // SHORT shows the shortage message instead of the item text; OnExchangeButton
                // reads the same mode to send the user to the shop.
                if (mDisplayMode == DISPLAY_MODE.SHORT)
                {
                    message = MESSAGE[mDisplayMode];
                }
                else
                {
                    message = string.Format(Message.ExchangeItemText, mItemName);
                }
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = message;

                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                mExchangeContainer.Find("ItemPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelItem;
                mExchangeContainer.Find("OwnPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelOwn;
                mExchangeContainer.Find("ItemPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mExchangePoint);
                mExchangeContainer.Find("OwnPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mTotalPoint);
                // The remainder is clamped at zero: total 50 and cost 80 give 0 rather than -30,
                // while total 120 and cost 80 give 40.
                mExchangeContainer.Find("DiffPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, Math.Max(0, mTotalPoint - mExchangePoint));
                SetTweenVisible(mExchangeContainer.gameObject);
                mExchangeContainer.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 閉じるボタン押下時の処理
    /// </summary>
    public void OnCloseButton()
    {
        // mTicketNumber is set only from an exchange response containing get_vote_ticket. When it
        // is positive, the ticket popup appears first and this popup closes through the callback
        // passed to it.
        if (mTicketNumber > 0)
        {
            OpenGetVoteTickePopup(() => {
                CommonPopupManager.ClosePopup();
            });
        }
        else
        {
            CommonPopupManager.ClosePopup();
        }
    }

    /// <summary>
    /// 無料ストーリーを開く確認ボタン押下時の処理
    /// </summary>
    public void OnOkStoryButton()
    {
        // Copies the stored free scenario ID into the story scenario key, then clears both
        // free-story session values so SetDisplay's FREESTORY condition fails on later
        // evaluations.
        CommonPopupManager.ClosePopup();
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID));
        SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, 0);
        SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, 0);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// 交換ボタン押下時の処理
    /// </summary>
    public void OnExchangeButton()
    {
        // Depends on the mode chosen by the last SetDisplay; every other mode sends the exchange.
        if (mDisplayMode == DISPLAY_MODE.SHORT)
        {
            // ポイント不足時はアイテム交換ポップアップ→ショップ画面のポイント追加ポップアップに遷移
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);

            var popupPath = "Prefabs/Popup/Shop/ShopPopup";
            // The clear-popup scene uses the smaller shop prefab.
            if (SceneName.ClearPopupScene.ToString() == SceneManager.GetActiveScene().name)
            {
                popupPath = "Prefabs/Popup/Shop/ShopSmallPopup";
            }
            // When the shop closes, SetDisplay runs again with the refreshed point total, so
            // enough purchased points turn SHORT into NORMAL.
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>(popupPath), () =>
            {
                SetDisplay();
            });
        }
        else
        {
            Exchange();
        }
    }

    /// <summary>
    /// 交換
    /// </summary>
    private void Exchange()
    {
        IDictionary<string, object> param = new Dictionary<string, object>();
        param.Add(PARAM_KEY_NAME, mExchangeItemId);
        // The push setting is sent as the string "1" or "0".
        param.Add("push_notification_setting_flag", DeviceInfo.PushNotificationSettings ? 1.ToString() : 0.ToString());

        if (mExchangeCount > 0)
        {
            param.Add("exchange_count", mExchangeCount);
        }

        //クーポンを使用している場合は取得アイテムを含める
        if (mCouponGetItemId != "")
        {
            // The coupon item ID is sent only when GetExchangeItemInfo stored one; couponFlag then
            // makes the event log record a coupon exchange rather than a point exchange.
            param.Add(PARAM_KEY_COUPON, mCouponGetItemId);
            couponFlag = true;//イベントログに入れる用のフラグ
        }

        // The request runs as its own coroutine, so Exchange returns before the response arrives;
        // the display changes only inside this callback.
        StartCoroutine(CommonWebRequest.Api("/api/post_exchange_item_api.php", param, (response) =>
        {
            IDictionary<string, object> dict = MiniJson.Deserialize(response) as Dictionary<string, object>;
            // exchange_result chooses COMPLETE or FAILED. On success, a tap-route log is sent only
            // when TAPLOG_BUY_ROUTE is non-zero, and an exchange event is always logged.
            if ((bool)dict["exchange_result"])
            {
                mDisplayMode = DISPLAY_MODE.COMPLETE;

                //タップルートあり場合はログを送信
                if (SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE) != 0)
                {
                    StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapBuyRouteExchangePoint, SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE), mExchangeItemId, mExchangePoint), LogCallDao.LOG_TYPE.TAPLOG, 1f));
                }

                if (couponFlag)//クーポンを使っていた！
                {
                    StartCoroutine(EventLogDao.SendExchangeEvent(mExchangeItemId, mExchangePoint, mItemName, EventLogDao.EXCHANGE_TYPE.coupon));
                }
                else
                {
                    StartCoroutine(EventLogDao.SendExchangeEvent(mExchangeItemId, mExchangePoint, mItemName, EventLogDao.EXCHANGE_TYPE.point));
                }
            }
            else
            {
                mDisplayMode = DISPLAY_MODE.FAILED;
            }

            //チケットを取得した場合
            if (dict.ContainsKey("get_vote_ticket"))
            {
                // The ticket name and count are stored whether or not the exchange succeeded, for
                // OnCloseButton to use.
                IDictionary<string, object> dictionary = dict["get_vote_ticket"] as Dictionary<string, object>;
                mTicketName = (string)dictionary["ticket_name"];
                mTicketNumber = Convert.ToInt32(dictionary["ticket_number"]);
            }
            // Redraws with the new mode; SetDisplay keeps COMPLETE and FAILED as they are.
            SetDisplay();
        }, true));

        //クーポンがキャンセルされても使用したものとしてアイテムを取得したら
        //選択クーポンをリセットする
        mCouponGetItemId = "";
    }

    /// <summary>
    /// 透明から表示する処理を設定します。
    /// </summary>
    /// <param name="gameObject">ゲームオブジェクト</param>
    private void SetTweenVisible(GameObject gameObject)
    {
        // Each call adds a new TweenAlpha that fades from 0 to 1 over 0.3 seconds once;
        // ResetToBeginning puts it at alpha 0 before it plays forward.
        TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0;
        tween.to = 1;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// チケット取得ポップアップを開きます
    /// </summary>
    private void OpenGetVoteTickePopup(Action callback)
    {
        // The shown text joins the acquired-ticket line, formatted with the ticket name and count,
        // with the confirmation question.
        var message = string.Format(Message.VoteTicketAcquiredLabel, mTicketName, mTicketNumber.ToString());
        var questionLable = Message.VoteTicketComfirmMessage;

        var format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            // In the vote home scene, UpdateTicketFlag is set before the message closes.
            if (SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString())
            {
                VoteHomeDao.UpdateTicketFlag = true;
            }
            CommonPopupManager.ClosePopup();
        });

        // The caller's callback goes along with the message; OnCloseButton passes one that closes
        // this exchange popup.
        CommonPopupManager.ShowSmallPopupMessage(message + questionLable, callback, 20, format, false, false, "[0e1438]");
    }
}
