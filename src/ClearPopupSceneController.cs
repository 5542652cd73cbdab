/*
 * Runs the chain of popups shown after a story is cleared, then returns to the scene saved in
 * SessionData. Check runs first: after any achievement popups it shows ticket-expiry messages, the
 * beginner-ticket popup, or goes straight to ShowPopup. ShowPopup checks SessionData flags in a
 * fixed order of priority and shows the first popup that is due, clearing its flag. Each popup's
 * close callback starts ShowPopup again, so the flags are used up one pass at a time until none is
 * left and the saved scene, by default HomeScene, is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearPopupSceneController : MonoBehaviour
{
    /// <summary>
    /// Prevents a second ticket-expiry popup in the same scene: set when Check or ShowPopup shows
    /// it.
    /// </summary>
    private bool isFinishUnlimitedTicket = false;
 
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    void Awake()
    {
        // Logs the scene load to analytics, then starts the popup chain.
        FirebaseAnalyticsManager.AnalyticsLoadScene(SceneManager.GetActiveScene().name);
        StartCoroutine(Check());
    }

    public IEnumerator Check()
    {
        //実績解除のチェック
        yield return StartCoroutine(ChallengeClearManager.ShowPopup());
        
        // && binds tighter than ||, so this reads (unlimited ticket status is 2) or (used beginner
        // ticket status is 2).
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2 ||
            UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 2)
        {
            isFinishUnlimitedTicket = true;
            ShowFinishUnlimitedTicketPopup();
            yield break;
        }
        else if(UserDao.BeginnerTicketData != null)
        {
            // The beginner-ticket popup's close callback starts ShowPopup, so the flag chain
            // follows it.
            ShowBeginnerTicketUsePopup();
        }
        else
        {
            StartCoroutine(ShowPopup());
        }
    }

    /// <summary>
    /// ポップアップの表示
    /// </summary>
    public IEnumerator ShowPopup()
    {
        bool isClose = true;

        // The store review request is the only step that doesn't end the pass: its flag is
        // cleared, the request is awaited, and the checks carry on.
        if (SessionData.Get<int>(SessionDataKey.STORE_REVIEW_POPUP_FLAG, FLAG_OFF) == FLAG_ON) {
            SessionData.Set<int>(SessionDataKey.STORE_REVIEW_POPUP_FLAG, FLAG_OFF);
            yield return StartCoroutine(StoreReviewManager.RequestReview());
        }

        // 途中再生
        if (SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_PLAY_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            // All seven flags that ClearPopupSession covers are cleared before this popup. When it
            // closes, the next pass sees only the play-limit and serial-story flags.
            ClearPopupSession();
            isClose = false;

            SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_PLAY_POPUP_FLAG, FLAG_OFF);
            ShowNextChapterPlayPopup();
            yield break;
        }

        // プレイ制限
        if (SessionData.Get<int>(SessionDataKey.PLAY_LIMIT_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            // The play-limit flag isn't cleared here. The other flags are cleared and control
            // passes to TimeReleasePopupController, which has no callback into this chain, so this
            // coroutine never loads the scene itself.
            TimeReleasePopupController.Singleton().SetOption(true);
            ClearPopupSession();
            TimeReleasePopupController.Singleton().IsRequestRelease = false;
            TimeReleasePopupController.Singleton().ShowPopup();
            yield break;
        }

        // レビュー
        if (SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;

            SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF);
            ShowReview();
            yield break;
        }

        // 次の話を購入
        if (SessionData.Get<int>(SessionDataKey.SERIAL_STORY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;

            ClearPopupSession();
            SessionData.Set<int>(SessionDataKey.SERIAL_STORY_FLAG, FLAG_OFF);
            ShowNextStoryPurchase();
            yield break;
        }

        // 次の話
        if (SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;

            SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF);
            // For a non-paying user, the free bookshelf flag is raised before the free
            // recommendation is shown. When that popup closes, the next pass reaches the
            // FREE_GSTORY check and shows ShowFreeGstoryRecommend, unless a higher flag comes
            // first.
            if (PersonalConfig.checkPaymentUser())
            {
                ShowNextStoryReccomend();
            }
            else {
                SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_ON);
                ShowNextStoryFreeRecommend();
            }
            yield break;
        }

        // 本棚
        if (SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;

            SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF);
            ShowGstory();
            yield break;
        }

        // TOP
        if (SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;
            SessionData.Set<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF);
            ShowRecommend();
            yield break;
        }

        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2 ||
            UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 2)
        {
            // Checked again because tickets can still expire after Check. The guard keeps it to
            // one expiry popup per scene instance.
            if (!isFinishUnlimitedTicket)
            {
                isClose = false;
                isFinishUnlimitedTicket = true;
                ShowFinishUnlimitedTicketPopup();
                yield break;
            }
        }

        // FREE本棚
        if (SessionData.Get<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isClose = false;
            
            SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF);
            ShowFreeGstoryRecommend();
            yield break;
        }

        if (isClose)
        {
            // With no popup left, the remaining flags are cleared and the beginner ticket data is
            // dropped before going back to the saved scene, or HomeScene if none is saved.
            ClearPopupSession();
            UserDao.BeginnerTicketData = null;
            StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
        }
    }

    // ポップアップのセッションを削除
    public static void ClearPopupSession(){
        // Clears the flags for store review, review, bookshelf, top recommendation, next story,
        // free bookshelf and next-chapter play. PLAY_LIMIT_POPUP_FLAG and SERIAL_STORY_FLAG are
        // left alone.
        SessionData.Set<int>(SessionDataKey.STORE_REVIEW_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_PLAY_POPUP_FLAG, FLAG_OFF);
    }

    private void ShowReview()
    {
        // Each of these helpers opens the StoryClearPopup prefab in its own mode and gives it a
        // close callback that starts the next ShowPopup pass.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(4);
    }

    private void ShowRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(3);
    }

    private void ShowNext()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(1);
    }

    private void ShowGstory()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(2);
    }

    private void ShowNextChapterPlayPopup()
    {
        //ビギナー中にかつ、エピソード1をクリアした場合に通るかつ8話もプレイした場合はこの処理を通る
        if (MasterDao.FunctionDao.isEnableBeginnerImprovement() && MasterDao.FunctionDao.isEnableBeginnerImprovementEpsode1Clear())
        {
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
            popup.GetComponent<StoryClearPopup>().ShowClearPopup(9);
        }
        else
        {
            StartCoroutine(ShowPopup());
        }
    }

    private void ShowNextStoryReccomend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(5);
    }

    private void ShowNextStoryFreeRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(6);
    }

    private void ShowFreeGstoryRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(7);
    }

    private void ShowNextStoryPurchase()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => StartCoroutine(ShowPopup()));
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(8);
    }

    private void ShowFinishUnlimitedTicketPopup()
    {
        // If the unlimited ticket and the used beginner ticket are both set, both messages are
        // shown. Neither path returns to ShowPopup, so both end in a scene load.
        if (UserDao.UnlimitedTicketInfo != null)
        {
            // The interval is shown as whole hours with at least two digits: 5 becomes "05:00:00"
            // and 24 becomes "24:00:00".
            var time_text = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            var message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, time_text, UserDao.UnlimitedTicketInfo.TicketName);

            var button_format = new MessagePopup.Format();
            // The more-read button leaves for the saved scene with the shop tab set to unlimited
            // tickets and the finish effect flagged. The finish button shows the closing message
            // instead.
            button_format.SetButton(Message.MoreRead, () => // すずの本おかわり
            {
                //ショップへ
                SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);

                //終了演出再生
                SessionData.Set<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 1);

                StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
            }
            , Message.Finish, () => ShowFinishUnlimitedTicketMessagePopup()); //概要にもどる

            CommonPopupManager.ShowSmallPopupMessage(
                            message,
                            null,
                            20,
                            button_format
                        );
        }
        
        if (UserDao.UsedBeginnerTicketData != null)
        {
            // 無料すずの本が終了した場合
            var time_text = string.Format("{0:D2}:00:00", UserDao.UsedBeginnerTicketData.LimitTimeInterval);
            var message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, time_text, UserDao.UsedBeginnerTicketData.TicketName);

            var button_format = new MessagePopup.Format();
            // The beginner ticket has only an OK button, which leads to the same closing message.
            button_format.SetButton(Message.OK, () => // 概要にもどる
            {
                ShowFinishUnlimitedTicketMessagePopup();
            });

            CommonPopupManager.ShowSmallPopupMessage(
                            message,
                            null,
                            20,
                            button_format
                        );
        }
    }

    private void ShowFinishUnlimitedTicketMessagePopup()
    {
        var button_format = new MessagePopup.Format();
        // OK here is the only way out of the closing message: it loads the saved scene, or
        // HomeScene.
        button_format.SetButton(Message.OK, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
        });

        CommonPopupManager.ShowSmallPopupMessage(
                        Message.UnlimitedTicketFinishMessage,
                        null,
                        20,
                        button_format
                    );
    }

    private void ShowBeginnerTicketUsePopup()
    {
        var popup = Resources.Load<GameObject>("Prefabs/Popup/BeginnerTicketUsePopup");

        // Closing this popup starts ShowPopup, so the flag chain still runs after the
        // beginner-ticket popup.
        GameObject dialog_object = CommonPopupManager.ShowPopup(popup, () => StartCoroutine(ShowPopup()));

        dialog_object.GetComponent<BeginnerTicketUsePopup>().ShowPopup(BeginnerTicketUsePopup.POPUP_MODE.HORIZONTAL, 0);
    }
}
