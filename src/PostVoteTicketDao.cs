/*
 * Posts to the vote-ticket endpoint in a coroutine and stores the returned ticket count, vote
 * status and group in static fields read through getters. Once isDone is set, later calls return
 * at once until Reset clears it. The values are zeroed at the start of each real call, so an
 * unfinished call leaves defaults. If parsing is interrupted, the coroutine moves to the error
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 投票状態確認、投票
/// </summary>
public class PostVoteTicketDao
{
    /// <summary>
    /// This field is public, so callers can read or set it directly as well as through Reset.
    /// </summary>
    public static bool isDone = false;

    private static int needTicket = 0;
    public static int NeedTicket { get { return needTicket; } }

    private static int voteStatus = 0;
    public static int VoteStatus { get { return voteStatus; } }

    private static int groupId = 0;
    public static int GroupId { get { return groupId; } }

    private static string groupName = "";
    public static string GroupName { get { return groupName; } }


    public static IEnumerator Using(Dictionary<string, System.Object> sendDic)
    {
        // A result already loaded is kept; call Reset first to fetch again.
        if (isDone) { yield break; }

        needTicket = 0;
        voteStatus = 0;
        groupId = 0;
        groupName = "";


        string responseData = "";

        var path = "/api/post_vote_ticket_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; });
        // An empty response exits without isDone and without the error scene, leaving all values
        // at the defaults set above.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
        // Each key is optional; a missing key keeps the default set above.
        try
        {
            if (rootJSON != null)
            {
                if (rootJSON.ContainsKey("need_ticket"))
                {
                    needTicket = Convert.ToInt32(rootJSON["need_ticket"]);
                }
                if (rootJSON.ContainsKey("vote_status"))
                {
                    voteStatus = Convert.ToInt32(rootJSON["vote_status"]);
                }
                if (rootJSON.ContainsKey("group_id"))
                {
                    groupId = Convert.ToInt32(rootJSON["group_id"]);
                }
                if (rootJSON.ContainsKey("group_name"))
                {
                    groupName = Convert.ToString(rootJSON["group_name"]);
                }
            }
            // This is also set when rootJSON is null, so a non-empty body that is not a JSON
            // object counts as done, with default values.
            isDone = true;

        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError(e.StackTrace);
        }

        // isDone is false here only after a caught KeyNotFoundException. In that case the error
        // scene is loaded and the coroutine waits one second.
        if (!isDone)
        {
            yield return CommonSceneManager.ErrorScene();
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Clears the loaded flag so that the next Using sends the request again.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
