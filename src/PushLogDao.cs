/*
 * Sends a push-log record for a reserve id and wake-up type, throttled so that a call within one
 * second of the last one sent is dropped without sending anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PushLogDao
{
    //プッシュログAPIを叩く間隔
    private const float PUSH_LOG_CALL_INTERVAL = 1.0f;

    static float lastPushLogCallTime = 0;
    public static IEnumerator DoPushLogCallPostAPI(string reserveId, string wakeupType)
    {
        float now = Time.realtimeSinceStartup;
        // A stored time of 0 means no call has been sent yet. For example, a call at 5.0 s is
        // sent, one at 5.6 s is skipped, and one at 6.2 s is sent because 1.2 > 1.0.
        if (lastPushLogCallTime == 0 || now - lastPushLogCallTime > PushLogDao.PUSH_LOG_CALL_INTERVAL)
        {
            // 通信間隔的に問題なくなったので、今の値を記録しておく
            lastPushLogCallTime = now;
            var sendDic = new Dictionary<string, System.Object>();
            sendDic.Add("reserve_id", reserveId);
            sendDic.Add("wakeup_type", wakeupType);

            // The asynchronous request is used, and no response is read here.
            yield return CommonWebRequest.AsynchronousAPI("/api/push_log_call_api.php", sendDic);
        }
    }
}
