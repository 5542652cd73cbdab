/*
 * Loads the tutorial title list, keyed by title id, and from the same reply schedules local push
 * notifications and stores a beginner flag. Using clears all state only after the request returns,
 * then walks the top-level keys. Any exception leaves isDone false and sends the player to the
 * error scene. pushNoticeBeginnerSetFlag ties the branches together: once a beginner push is
 * reserved, the guarded local_push and local_push_heart branches are skipped. Which push wins
 * therefore depends on the enumeration order of the parsed reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

/// <summary>
/// Derives from MonoBehaviour, but all shown members are static.
/// </summary>
public class TutorialTitleListDao : MonoBehaviour
{

    private static bool isDone = false;
    private static Dictionary<int, TutorialTitleListDto> tutorialTitleList;
    private static bool pushNoticeBeginnerSetFlag = false;

    /// <summary>
    /// Returns null before the first Using, and afterwards a dictionary that may be empty.
    /// </summary>
    public static Dictionary<int, TutorialTitleListDto> GetTutorialTitleList()
    {
        if (tutorialTitleList != null)
        {
            return tutorialTitleList;
        }
        return null;
    }

    /// <summary>
    /// Counts only entries whose flag is exactly 1; flags 1, 0, 1 give 2. Returns 0 before any
    /// load.
    /// </summary>
    public static int GetDisplayTitleCount()
    {
        int displayCount = 0;
        if (tutorialTitleList != null)
        {
            foreach (KeyValuePair<int, TutorialTitleListDto> listValue in tutorialTitleList)
            {
                if (listValue.Value.DisplayFlag == 1)
                {
                    displayCount += 1;
                }
            }
        }
        return displayCount;
    }


    /*******************************************************************************
     *
     *              API関連
     *
     *******************************************************************************/

    public static IEnumerator Using()
    {
        string responseData = "";
        // The request carries no parameters.
        IDictionary<string, object> parameters = new Dictionary<string, object>();

        yield return CommonWebRequest.Api(
                                         "/api/get_tutorial_title_list_api.php",
                                         parameters,
                                         response => responseData = response,
                                         true
                                        );
        // Reset runs after the request rather than before, so the old list stays readable while
        // waiting.
        Reset();

        // If parsing does not produce a dictionary, the foreach below throws, and the catch leads
        // to the error scene.
        IDictionary<string, object> DicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            foreach (KeyValuePair<string, object> row in DicData)
            {
                if (row.Key == "tutorial_title_list" && row.Value != null)
                {
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    foreach (KeyValuePair<string, object> infoData in DicInfoList)
                    {
                        var DicInfoData = infoData.Value as IDictionary<string, object>;
                        // Dictionary.Add throws on a duplicate m_title_id, which aborts the whole
                        // load into the error path.
                        tutorialTitleList.Add(Convert.ToInt32(DicInfoData["m_title_id"]), new TutorialTitleListDto(DicInfoData));
                    }
                }
                else if (row.Key == "local_push" && row.Value != null && !pushNoticeBeginnerSetFlag)
                {
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        // The id is 80 plus the item id, so item 3 gives 83. Item 1 gives 81, the
                        // same id that the heart branches below use.
                        int pushId = 80 + Convert.ToInt32(DicInfoList["limited_item_id"]);
                        // The reservation and the flag both need UserDao.pushFlag(0). When it is
                        // false the flag stays false, so a later guarded branch can still reserve.
                        if (UserDao.pushFlag(0))
                        {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, Convert.ToInt32(DicInfoList["push_time"]), pushId);
                            pushNoticeBeginnerSetFlag = true;
                        }
                    }
                }
                else if (row.Key == "local_push_another" && row.Value != null)
                {
                    // Unlike local_push, this branch does not check pushNoticeBeginnerSetFlag, so
                    // it can reserve even after another beginner push, and it still sets the flag.
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        int pushId = 80 + Convert.ToInt32(DicInfoList["limited_item_id"]);
                        if (UserDao.pushFlag(0))
                        {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItemAnother, Convert.ToInt32(DicInfoList["push_time"]), pushId);
                            pushNoticeBeginnerSetFlag = true;
                        }
                    }
                }
                else if (row.Key == "local_push_heart_another_jp" && row.Value != null)
                {
                    // This branch is not guarded by pushNoticeBeginnerSetFlag either.
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        int pushId = 80 + Convert.ToInt32(DicInfoList["limited_item_id"]);
                        if (UserDao.pushFlag(0))
                        {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerHeartAnother, Convert.ToInt32(DicInfoList["push_time"]), pushId);
                            pushNoticeBeginnerSetFlag = true;
                        }
                    }
                }
                else if (row.Key == "beginner_flag" && row.Value != null)
                {
                    // Stored as text under LIMITED_ITEM_BEGINNER, so 1 becomes "1".
                    int beginner_flag = Convert.ToInt32(row.Value);
                    VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", beginner_flag.ToString());
                }
                //ここからは通常ハート
                else if (row.Key == "local_push_heart" && row.Value != null && !pushNoticeBeginnerSetFlag)
                {
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        // A fixed id, not derived from an item id as in the branches above.
                        int pushId = 81;
                        if (UserDao.pushFlag(0))
                        {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, Convert.ToInt32(DicInfoList["push_time"]), pushId);
                            pushNoticeBeginnerSetFlag = true;
                        }
                    }
                }
                else if (row.Key == "local_push_heart_another" && row.Value != null && !pushNoticeBeginnerSetFlag)
                {
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        int pushId = 81;
                        if (UserDao.pushFlag(0))
                        {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItemAnother, Convert.ToInt32(DicInfoList["push_time"]), pushId);
                            pushNoticeBeginnerSetFlag = true;
                        }
                    }
                }
                else if (row.Key == "local_push_beginner_ticket" && row.Value != null && MasterDao.FunctionDao.isEnableBeginnerReading())
                {
                    // Runs only while beginner reading is enabled in FunctionDao, and never
                    // touches pushNoticeBeginnerSetFlag.
                    var DicInfoList = row.Value as IDictionary<string, object>;
                    if (DicInfoList != null)
                    {
                        foreach (KeyValuePair<string, object> innerRow in DicInfoList)
                        {
                            if (innerRow.Key == "beginner_ticket_push" && innerRow.Value != null)
                            {
                                var PushDict = innerRow.Value as IDictionary<string, object>;
                                if (PushDict != null)
                                {
                                    // The next-push branch uses a base of 400000000, so item 12
                                    // gives 300000012 here and 400000012 there. The two kinds stay
                                    // in separate ranges while item ids are below 100000000.
                                    int pushId = 300000000 + Convert.ToInt32(PushDict["m_get_item_id"]);
                                    if (UserDao.pushFlag(0))
                                    {
                                        LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerTicket, Convert.ToInt32(PushDict["push_time"]), pushId);
                                    }
                                }
                            }
                            else if (innerRow.Key == "beginner_ticket_next_push" && innerRow.Value != null)
                            {
                                var PushDict = innerRow.Value as IDictionary<string, object>;
                                if (PushDict != null)
                                {
                                    int pushId = 400000000 + Convert.ToInt32(PushDict["m_get_item_id"]);
                                    if (UserDao.pushFlag(0))
                                    {
                                        LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerTicketNext, Convert.ToInt32(PushDict["push_time"]), pushId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when the whole loop finishes without throwing.
            isDone = true;
        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }
        //失敗したら、エラー画面に遷移
        if (!isDone)
        {
            // After the error scene call, waits one second before the coroutine ends and returns
            // to its caller.
            yield return CommonSceneManager.ErrorScene();
            yield return new WaitForSeconds(1);
        }
    }

    private static void Reset()
    {
        // A new dictionary, so a dictionary returned earlier by GetTutorialTitleList keeps the old
        // entries.
        tutorialTitleList = new Dictionary<int, TutorialTitleListDto>();
        pushNoticeBeginnerSetFlag = false;
        isDone = false;
    }

}
