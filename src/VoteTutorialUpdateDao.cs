/*
 * Sends a vote id and a tutorial type to the server in one request and stores the returned
 * update_result as UpdateStatus. The tutorial type enum is sent as its integer value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteTutorialUpdateDao
{
    private static bool isDone = false;
    private static int updateStatus = 0;
    public static int UpdateStatus
    {
        get
        {
            return updateStatus;
        }
    }

    public static IEnumerator Using(int voteId, VoteTutorialType votetutorialId)
    {
        // Cleared at the start and set at the end, so it is true only after a response has been
        // parsed. It is not read anywhere in this class.
        isDone = false;

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", voteId);
        sendDic.Add("tutorial_type", (int)votetutorialId);

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/tutorial_vote_regist_api.php",
                                                   sendDic,
                                                   (string response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        IDictionary<string, object> datas = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // update_result must exist, or the indexer throws KeyNotFoundException. A null value
        // converts to 0.
        updateStatus = Convert.ToInt32(datas["update_result"]);

        isDone = true;
    }
}
