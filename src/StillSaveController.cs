using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the still at StillUrl to the device's picture folder and reports the result to Callback.
/// </summary>
public class StillSaveController : MonoBehaviour
{
    /// <summary>
    /// 保存する画像のURL
    /// </summary>
    public string StillUrl;

    /// <summary>
    /// 保存結果（true: 成功）
    /// </summary>
    public Action<bool> Callback;

    /// <summary>
    /// 保存ボタン
    /// </summary>
    public void OnSaveButton()
    {
        // A local time prefix keeps repeated saves of one image from sharing a file name.
        string path = new ResourceStill().LocalDir + "/" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Path.GetFileName(StillUrl);

        StartCoroutine(CommonWebRequest.Download(StillUrl, path, (result) =>
        {
            if (result)
            {
                new ResourceStill().MediaScan(path);
            }
            if (Callback != null)
            {
                Callback(result);
            }
        }, true));
    }
}
