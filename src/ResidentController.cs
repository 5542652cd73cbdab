/*
 * Lives across scene loads and handles app-wide events. The Escape key opens a quit confirmation
 * popup that the isQuitProcess flag keeps from opening twice. On pause it schedules four local
 * push reminders and on resume it cancels them. In portrait, resuming after more than an hour
 * reloads the top scene, a shorter pause refreshes unlimited-ticket tasks, and either way Google
 * Play Points purchases are checked. Purchased items are settled one at a time, with isBuyProcess
 * making the checking coroutine wait until each item's result callback clears it. Open
 * notification setting popups save their pending choices on resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

public class ResidentController : MonoBehaviour
{
    /// <summary>
    /// Realtime timestamp taken on a portrait pause, compared on resume against the one-hour
    /// threshold.
    /// </summary>
    private float pauseStartTime;
    /// <summary>
    /// Set while the quit popup is open; cleared by the No button or by the popup's own callback,
    /// so Escape can open it again.
    /// </summary>
    private bool isQuitProcess = false;
    /// <summary>
    /// True while one Play Points item is being processed; CheckPlayPointsPurchased polls it before
    /// moving to the next item.
    /// </summary>
    private bool isBuyProcess;

    void Awake()
    {
        // Sceneを跨いでもGameObjectが消えないようにする
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Localization.language = "Japanese";
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //終了ポップアップを表示する処理
            OnQuit();
        }
    }

    private void OnQuit()
    {

        // 二重起動チェック
        if (isQuitProcess) return;
        isQuitProcess = true;

        //ストーリー表示中の場合は消してからメッセージ出す
        bool isStoryReview = false;
        GameObject storyReviewPanel = null;
        // The panel is hidden only if it was active, and isStoryReview records this so that only
        // the No button restores it.
        if (GameObject.Find("StoryReviewPanel") != null)
        {
            storyReviewPanel = GameObject.Find("StoryReviewPanel");
            if (storyReviewPanel.activeSelf)
            {
                isStoryReview = true;
                storyReviewPanel.SetActive(false);
            }
        }

        //終了ポップアップ表示
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, delegate () { //アプリ終了
            Application.Quit();
        }, Message.No, delegate () { //ポップアップ消し
            //共通ポップアップ破棄
            CommonPopupManager.ClosePopup();
            //二重起動フラグ初期化
            isQuitProcess = false;

            //ストーリー表示中の場合は再表示
            if (isStoryReview)
            {
                storyReviewPanel.SetActive(true);
                isStoryReview = false;
            }

        });

        // This delegate also clears isQuitProcess, so the guard is released through the popup
        // manager's callback and not only through the No button.
        CommonPopupManager.ShowSmallPopupMessage(Message.AppricationQuit, delegate () {
            //二重起動フラグ初期化
            isQuitProcess = false;
        }
        , 20, format, false, false);

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // プッシュ通知の予約（プッシュ通知送信を拒否している場合は何もしない）
            if (UserDao.pushFlag(PushEnum.FLAG_GACHA))
            {
                // Seconds until the next 19:07 local time: parsing a bare time gives today's date,
                // so at 20:00 the difference is -3180 s, and adding 86400 gives 83220 s, which is
                // tomorrow's 19:07.
                var deltaT = DateTime.Parse("19:07", CultureInfo.InvariantCulture) - DateTime.Now;
                int fireTime = (int)deltaT.TotalSeconds;
                if (fireTime < 0)
                {
                    fireTime = 86400 + fireTime;
                }

                // The offsets 432000, 864000, 1296000 and 1728000 seconds are 5, 10, 15 and 20
                // days after that time; ids 1 to 4 match the cancellations made on resume.
                LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, fireTime + 432000, 1);
                LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, fireTime + 864000, 2);
                LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, fireTime + 1296000, 3);
                LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, fireTime + 1728000, 4);
            }
        }

        else
        {
            // プッシュ通知の解除
            LocalPushHelper.CancelLocalPush(1);
            LocalPushHelper.CancelLocalPush(2);
            LocalPushHelper.CancelLocalPush(3);
            LocalPushHelper.CancelLocalPush(4);
        }

        // 以降の処理はポートレート以外の場合はスルー
        if (Screen.orientation != ScreenOrientation.Portrait)
        {
            // Returning here skips the pause timestamp, the hour check, the task refresh, the Play
            // Points check and the notification popup handling below for any orientation other
            // than portrait.
            return;
        }

        if (pauseStatus)
        {
            // Read back on resume, where a gap above 3600 seconds counts as one hour away.
            pauseStartTime = Time.realtimeSinceStartup;
        }
        else 
        {
            //１時間以上経過していればトップ画面に遷移させる。
            if (Time.realtimeSinceStartup - pauseStartTime > 3600f)
            {
                // A longer absence reloads the top scene and skips the ticket task refresh.
                // Otherwise, because && binds before ||, ShowTask runs when either ticket record
                // exists with TicketUseStatus 1. The Play Points check runs in both cases.
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
            }
            else
            {
                //タスクチェック
                if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1 || UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1)
                {
                    //無制限チケット課題表示
                    StartCoroutine(ShowTask());
                }
            }

            // Google Play 購入ポイントチェック
            StartCoroutine(checkPlayPoints());
        }

        //ゲーム設定ポップアップ
        if(GameObject.Find("NotificationSettingPopup(Clone)")!= null)
        {
            // This runs on pause and on resume but acts only on resume. When a MyRoomNoticePopup
            // is also open, its registration parameters and save path replace those of the
            // settings popup.
            GameObject GameSettingObj = GameObject.Find("NotificationSettingPopup(Clone)");
            var IsMyRoomNoticePopup = false;
            GameObject MyRoomNoticePopupObj = null ;
            if(GameObject.Find("MyRoomNoticePopup(Clone)")!=null)
            {
                MyRoomNoticePopupObj = GameObject.Find("MyRoomNoticePopup(Clone)");
                IsMyRoomNoticePopup = true ;
            }
            // アプリがフォアグラウンドへ行ったタイミング
            if (!pauseStatus)
            {
                var IDic = GameSettingObj.GetComponent<NotificationSettingPopup>().GetRegistParamDic();
                if(IsMyRoomNoticePopup)
                {
                    IDic = MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().GetRegistParamDic();
                }
                // A null dictionary skips the save; otherwise its type, titleId and flag entries
                // are converted to int and passed on.
                if(IDic!=null)
                {
                    // 登録処理をしていなかったら問題の状態を設定する
                    int chkFlag = Convert.ToInt32(IDic["type"]);
                    int TitleId = Convert.ToInt32(IDic["titleId"]);
                    int chk     = Convert.ToInt32(IDic["flag"]);

                    //プッシュ通知
                    if(!IsMyRoomNoticePopup)
                    {
                    // The settings popup saves only when DeviceInfo.PushNotificationSettings is
                    // true, while the MyRoom path always saves and then calls SetLayout(false).
                    if (DeviceInfo.PushNotificationSettings)
                    {
                            StartCoroutine(GameSettingObj.GetComponent<NotificationSettingPopup>().SetPushNoticeDataandLayout(TitleId,chkFlag,chk));
                    }
                    }
                    else
                    {
                        StartCoroutine(MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().StartSetPushNoticeData(chkFlag, chk,delegate() {
                            MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().SetLayout(false);
                        }));
                    }
                }
                // Separately, when the device setting is off but the gacha push flag is on, the
                // settings popup's ShowPopuptask starts, even if a MyRoom popup was found.
                if((!DeviceInfo.PushNotificationSettings)&&UserDao.pushFlag(PushEnum.FLAG_GACHA))//フラグが立っていた場合
                {
                    StartCoroutine(GameSettingObj.GetComponent<NotificationSettingPopup>().ShowPopuptask());
                }
            }
        }
    }

    IEnumerator ShowTask()
    {
        // The header is refreshed only after the ticket API call has finished, and only if a
        // HeaderFooterPanel exists in the scene.
        yield return StartCoroutine(CheckUnlimitedTime());

        //課題更新
        if (GameObject.Find("HeaderFooterPanel") != null)
        {
            GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
        }
    }

    /// <summary>
    /// 無制限チケット残り時間取得処理
    /// </summary>
    public static IEnumerator CheckUnlimitedTime()
    {
        //課題更新チェック（APIで取得）
        IEnumerator process = CommonWebRequest.Api("/api/get_unlimited_ticket_update_api.php", null, null, true);
        // Steps the request enumerator by hand and waits one frame per step; values it yields are
        // dropped rather than waited on.
        while (process.MoveNext())
        {
            yield return null;
        }
    }

    #region GooglePlayPoints
    private IEnumerator checkPlayPoints()
    {
        // トップ画面の場合はトップ画面のコントローラーでポイント商品の購入チェックを行う
        if (SceneManager.GetActiveScene().name == SceneName.TopScene.ToString())
        {
            GameObject topController = GameObject.Find("Controller");
            if (topController != null)
            {
                yield return StartCoroutine(topController.GetComponent<TopSceneController>().GetPlayPointsInfo());
                yield return StartCoroutine(topController.GetComponent<TopSceneController>().CheckPlayPointsPurchased());
                yield break;
            }
        }
        
        yield return StartCoroutine(GetPlayPointsInfo());
        yield return StartCoroutine(CheckPlayPointsPurchased());

    }

    /// <summary>
    /// GoogleストアにProductIdの情報を取りに行く
    /// </summary>
    public IEnumerator GetPlayPointsInfo()
    {
        //プロダクトID一覧を作成する
        List<string> productIdList = new List<string>();
        // A null ItemList makes this a no-op. Ids are requested in chunks of at most 19, so 45 ids
        // give requests of 19, 19 and 7.
        if (GooglePlayPointsDao.ItemList != null)
        {
            foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList)
            {
                productIdList.Add((string)item["product_id"]);
            }

            //GetProduct実行(19個ずつに分割して実行する)
            while (productIdList.Count > 0)
            {
                //先頭から19個のアイテムを切り出す
                IList checkIdList = new List<string>(productIdList.GetRange(0, Math.Min(19, productIdList.Count)));
                //切り出した要素分削除
                productIdList.RemoveRange(0, checkIdList.Count);
                //チェック
                yield return StartCoroutine(VCPurchase.Instance.GetProducts(checkIdList, true, delegate (int pluginResult, Dictionary<string, object> products) {
                    // A pluginResult of -1 is treated as success here and in the other callbacks.
                    // Ids already in MProductMap are kept, so the first product data fetched for
                    // an id wins.
                    if (-1 == pluginResult)
                    {
                        foreach (KeyValuePair<string, object> pair in products)
                        {
                            if (!GooglePlayPointsDao.MProductMap.ContainsKey(pair.Key))
                            {
                                GooglePlayPointsDao.MProductMap.Add(pair.Key, pair.Value);
                            }
                        }
                    }
                }));
            }
        }

    }

    /// <summary>
    /// Googleストアに購入したかの確認を行う
    /// </summary>
    public IEnumerator CheckPlayPointsPurchased()
    {
        // The popup flag is reset before every check; only a NORMAL purchase result in
        // CheckPurchaseResult sets it back to true.
        SessionData.Set(SessionDataKey.GOOGLE_PLAY_POINTS_POPUP, false);

        if (GooglePlayPointsDao.ItemList != null)
        {
            //プロダクトID一覧を作成する
            List<string> checkList = new List<string>();
            foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList)
            {
                checkList.Add((string)item["product_id"]);
            }

            //購入チェック
            List<string> purchasedList = new List<string>();
            // Only ids the plugin marks true are collected, and any other plugin result leaves
            // purchasedList empty, so nothing is processed.
            yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(checkList, false, delegate (int pluginResult, Dictionary<string, object> purchased) {
                if (-1 == pluginResult)
                {
                    foreach (string productId in checkList)
                    {
                        if ((bool)purchased[productId])
                        {
                            //購入済
                            purchasedList.Add(productId);
                        }
                    }
                }
            }));

            //購入済みアイテムがあればポイント処理を行う
            if (0 < purchasedList.Count)
            {
                // Items are settled strictly one at a time: getPlayPointsItem sets isBuyProcess,
                // and this loop waits frame by frame until the result callback clears it.
                foreach (string productId in purchasedList)
                {
                    getPlayPointsItem(productId);
                    //購入処理中は完了まで待つ
                    while (isBuyProcess)
                    {
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// １アイテム分のポイント処理を行う
    /// </summary>
    /// <param name="productId"></param>
    public void getPlayPointsItem(string productId)
    {
        // Set before any early return; an id absent from ItemList clears it at once, so the
        // waiting loop moves on.
        isBuyProcess = true;

        //対象商品の情報を商品一覧から取得
        bool exists = false;
        string priceStr;
        foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList)
        {
            if (productId.Equals((string)item["product_id"]))
            {

                int price = Convert.ToInt32(item["price"]);
                exists = true;
                break;
            }
        }
        if (!exists)
        {
            isBuyProcess = false;
            return;
        }
        // The pf_price value comes from the store data that GetPlayPointsInfo fills, not from
        // ItemList.
        priceStr = GetPrice(productId);

        //APIパラメータ設定
        Dictionary<string, object> pfParam = new Dictionary<string, object>();
        pfParam.Add("pf_price", priceStr);

        //ポイント処理開始
        StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, pfParam, delegate (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse)
        {
            //購入結果
            CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, true, false, false, delegate (bool retry)
            {
                // A retry calls this method again with isBuyProcess still true, so the waiting
                // loop stays blocked until an attempt ends without a retry.
                if (retry)
                {
                    getPlayPointsItem(productId);
                }
                else
                {
                    isBuyProcess = false;
                }
            });

        }));
    }

    /// <summary>
    /// プロダクトから価格を取得
    /// </summary>
    private string GetPrice(string productId)
    {
        string priceStr;
        // With no map or no entry for the id, the result is Message.ShopPriceNo. A value that is
        // not a dictionary, or that has no string price, throws inside the try and gives
        // ShopPriceExc.
        if (GooglePlayPointsDao.MProductMap != null)
        {
            if (GooglePlayPointsDao.MProductMap.ContainsKey(productId))
            {
                try
                {
                    Dictionary<string, object> product = GooglePlayPointsDao.MProductMap[productId] as Dictionary<string, object>;
                    priceStr = (string)product["price"];
                }
                catch (Exception)
                {
                    priceStr = Message.ShopPriceExc;
                }
            }
            else
            {
                return Message.ShopPriceNo;
            }
        }
        else
        {
            return Message.ShopPriceNo;
        }
        return priceStr;
    }

    /// <summary>
    /// 決済結果参照
    /// </summary>
    private void CheckPurchaseResult(string productId, int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse, bool isPoint, bool isHeart, bool isUnlimitedTicket, Action<bool> callback)
    {
        //ポイント処理失敗
        if (-1 != pluginResult)
        {
            callback(false);
            return;
        }

        // NORMAL and SUB_NORMAL both apply the returned user data, but only NORMAL marks the
        // points popup for display.
        if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult)
        {
            UserDao.CheckCommonUserData(apiResponse.data);

            SessionData.Set(SessionDataKey.GOOGLE_PLAY_POINTS_POPUP, true);
        }

        else if (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == apiResult)
        {
            UserDao.CheckCommonUserData(apiResponse.data);
        }

        else
        {
            //エラー報告
            if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult)
            {
                // Core errors go through the shared error handler, whose retry choice is passed
                // on; the early return keeps callback(false) below from also running.
                CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, delegate (bool retry)
                {
                    callback(retry);
                }, 0);
                return;
            }

            // レシートエラー
            if (VCPurchase.PURCHASE_API_RESULT.ERROR_RECEIPT == apiResult)
            {
                // A receipt error shows a popup that loads the top scene when closed, and still
                // reports no retry; any other error result only reports no retry.
                CommonPopupManager.ShowSmallPopupMessage(Message.ApiErrorUnknown, delegate ()
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                }, 20);
            }

        }

        callback(false);
    }
    #endregion

}
