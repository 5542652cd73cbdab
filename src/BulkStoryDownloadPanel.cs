/*
 * Downloads every script file of one story to local storage and shows progress while doing so.
 * StartStoryDownload starts the Using coroutine. Using asks the server for the story's script
 * list, then fetches the scripts one at a time into Story/{titleId}/{gstoryId} under the
 * persistent data path. After each file it updates the progress bar, the percentage label and the
 * count label. When the last file arrives, CompPopup records the story id in prefs and shows a
 * completion popup. OnTapCancel sets a flag that the loop checks before each file, and a failed
 * download or a bad path loads the scene stored in session data instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/**
 * 一括DLポップアップクラス
 */
public class BulkStoryDownloadPanel : MonoBehaviour
{
    /// <summary>
    /// Its fillAmount goes from 0 to 1 as downloadedCount / downloadRequestCount. That same value,
    /// formatted as a whole percentage, becomes the progressInfo text.
    /// </summary>
    [SerializeField]
    /** プログレスバー */
    private UITexture progressBar;
    [SerializeField]
    /** DL情報テキストラベル */
    private UILabel progressInfo;
    [SerializeField]
    /** DL数情報テキストラベル */
    private UILabel countInfo;
    /// <summary>
    /// Awake disables this panel, and it is enabled only inside the script-list response callback.
    /// </summary>
    [SerializeField]
    /** ダウンロード情報 */
    private UIPanel DownloadPanel;
    /** DL済みカウント */
    private float downloadedCount = 0f;
    /** DLリクエスト数 */
    private float downloadRequestCount;
    /** タッチキャンセルフラグ */
    private bool isCancell = false;

    /// <summary>
    /// Resets the bar and labels so the panel starts at zero before any download has been counted.
    /// </summary>
    private void Awake()
    {
        DownloadPanel.enabled = false;
        progressBar.fillAmount = 0f;
        progressInfo.text = Message.InitPercent;
        // Stays blank until the first file finishes and sets it to "n/total".
        countInfo.text = "";
    }

    /**
     * 一括DLを開始する
     */
    public void StartStoryDownload(int gstoryId, int titleId)
    {
        // 通知情報を送る
        var data = new Dictionary<string, object>();
        // Only gstory_id goes to the server; titleId is used just to build the local folder and to
        // look up the title's domain.
        data.Add("gstory_id", gstoryId);
        // The download runs as a coroutine, so this method returns at once.
        StartCoroutine(this.Using(data, gstoryId, titleId));
    }

    /**
    * ストーリーのスクリプト通信
    */
    public IEnumerator Using(Dictionary<string, object> sendDic, int gtoryId, int titleId)
    {
        // Starts empty, so a response without a usable script_list makes the loop below run zero
        // times and no completion popup appears.
        var scriptList = new Dictionary<string, object>();
        // 通信開始
        string responseData = "";
        // responseData is written only by the callback, so it stays "" if no response is
        // delivered. The check after the loop relies on this.
        var process = CommonWebRequest.Api(
            "/api/get_script_list_api.php",
            sendDic,
            (response) =>
            {
                // 通信中を表示
                DownloadPanel.enabled = true;
                // 通信を完了
                responseData = response;
                // 通信量が送られてきた時の処理
                var contents = ScriptEngine.MiniJson.Deserialize(response) as Dictionary<string, object>;
                // Both the key and a non-null value are required before the list replaces the
                // empty default.
                if (contents.ContainsKey("script_list") && contents["script_list"] != null)
                {
                    scriptList = contents["script_list"] as Dictionary<string, object>;
                }
            }
          );
        // Steps the request enumerator by hand, one step per frame. Any value it yields is passed
        // over by this loop rather than waited on by Unity.
        while (process.MoveNext())
        {
            yield return null;
        }

        //ストーリをダウンロードする
        //条件がそろっているか
        if (string.IsNullOrEmpty(responseData))
        {
            // An empty response is treated as a failure: the popup closes and nothing is
            // downloaded.
            CommonPopupManager.ClosePopup();
        }
        else
        {
            int count = 0;
            // Each value's string form is a script name. Files are fetched one after another in
            // dictionary order.
            foreach (var res in scriptList.Values)
            {
                // Cancellation is checked only between files; a download that has already started
                // runs to completion first.
                if (isCancell)
                {
                    // ポップアップを消す
                    CommonPopupManager.ClosePopup();
                    break;
                }

                // The title record supplies DomainName for the remote URL.
                MTitleDto mtitleDto = MasterDao.MTitleDao.GetDto(titleId);

                // The same name is used for the remote file and the local file.
                var scriptName = res.ToString();

                //ローカルに保存しに行く（同名ファイル存在する場合も上書き保存する）
                string url = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, mtitleDto.DomainName, gtoryId, scriptName);

                // Example: titleId 3, gstoryId 12 and script "ep01" give
                // {persistent}/Story/3/12/ep01.bytes. The URL is
                // {SRC_DOMAIN}contents/{domain}/gstory/12/scripts/ep01.bytes.
                string storyDir = string.Format("{0}/Story/{1}/{2}", SolteDor.VCPlugin.GetPersistentDataPath(), titleId, gtoryId);
                string fullPath = string.Format("{0}/{1}.bytes", storyDir, scriptName);
                // A script name such as "../x" would resolve outside storyDir. Any such name ends
                // the whole batch and loads the session scene.
                if (!IsInsideDirectory(storyDir, fullPath))
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    yield break;
                }
                // Yielding the nested coroutine makes each download finish before the next one
                // starts.
                yield return StartCoroutine(
                       CommonWebRequest.Download(url, fullPath, (result) =>
                       {
                           if (!result)
                           {
                               // The early return skips counting, so count can no longer reach the
                               // total and CompPopup is not started for this failure.
                               StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                               return;
                           }
                           // count is local to Using and captured by this closure. Example: after
                           // 2 of 8 files, fillAmount is 0.25, the label shows 25 percent and
                           // countInfo shows "2/8".
                           downloadedCount = ++count;
                           downloadRequestCount = scriptList.Count;
                           progressBar.fillAmount = downloadedCount / downloadRequestCount;
                           progressInfo.text = progressBar.fillAmount.ToString("P0");
                           countInfo.text = downloadedCount + "/" + downloadRequestCount;
                           // Reached only when every file so far has succeeded.
                           if (count == scriptList.Count)
                           {
                               StartCoroutine(CompPopup(gtoryId));
                           }
                       })
                   );
            }
        }
    }

    /**
     * パスがディレクトリ配下にあるか
     */
    private static bool IsInsideDirectory(string baseDir, string path)
    {
        // A trailing separator is appended so that a base of .../Story/3/12 does not match a
        // sibling such as .../Story/3/120/x.bytes.
        string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        // Ordinal comparison is case-sensitive, with no culture rules.
        return fullPath.StartsWith(fullBase, System.StringComparison.Ordinal);
    }

    /**
     * ストーリーダウンロード成功
     */
    public IEnumerator CompPopup(int gtoryId)
    {
        // Waits half a second before the completion popup.
        yield return new WaitForSeconds(0.5f);
        // 一括DLキャラIDを取得
        PrefsCustomData.Set("BULK_DOWNLOAD_DATA", gtoryId);
        // DL完了ポップアップを出す
        var popupMessage = Message.BulkDownloadComp;
        int buttonText = 20;
        System.Action onPushOk = () =>
        {
            // ポップアップを消す
            CommonPopupManager.ClosePopup();
        };
        CommonPopupManager.ShowSmallPopupMessage(
            popupMessage,
            onPushOk,
            buttonText,
            null,
            false,
            false,
            "[0e1438]"
        );
    }

    /**
     * キャンセルタップ処理
     */
    public void OnTapCancel()
    {
        // 既にキャンセル押下済みの場合は処理中止
        if (isCancell)
        {
            // Repeated taps do nothing; the flag is never cleared on this component.
            return;
        }
        // キャンセルフラグON
        isCancell = true;
    }
}
