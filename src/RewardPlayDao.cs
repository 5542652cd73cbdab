/*
 * Posts the given parameters to the reward-play endpoint in a coroutine; the response text is
 * received but neither parsed nor stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// リワードAPI
/// </summary>
public class RewardPlayDao
{
    public static IEnumerator PlayReward(Dictionary<string, System.Object> sendDic)
    {

        string responseData = "";

        var path = "/api/reward_play_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; });
        if (string.IsNullOrEmpty(responseData)) { yield break; }


    }


}
