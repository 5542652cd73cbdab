/*
 * Requests the home caption list through the asynchronous API call and passes the caption_list
 * object to HomeDao. This is the same setter FeatureTabDao uses for home_caption_list. No flag or
 * other state is kept here, so each call sends a request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using SolteDor;

/// <summary>
/// キャプションリスト取得で使用
/// </summary>
public class HomeCaptionDao
{
    /// <summary>
    /// 同期通信コルーチン
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<String, Object> sendDic)
    {
        String responseData = "";

        IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/home_caption_api.php", sendDic, null, (String response) =>
        {
            responseData = response;
        });

        while (process.MoveNext()) { yield return null; }

        // Any result that is not an object leaves dic null, and nothing is passed to HomeDao.
        IDictionary<String, Object> dic = MiniJson.Deserialize(responseData) as Dictionary<String, Object>;

        try
        {
            if (dic != null && dic.ContainsKey("caption_list") && dic["caption_list"] != null)
            {
                // caption_list
                IDictionary<String, Object> caption_list = dic["caption_list"] as Dictionary<String, Object>;
                if (caption_list != null)
                {
                    HomeDao.SetGstoryCaptionList(caption_list);
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }

    }
}
