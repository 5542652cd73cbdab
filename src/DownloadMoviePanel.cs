/*
 * Plays a title's movie from a local cache, downloading it first when it is missing.
 * LocalMoviePlay stores the local file path in session data, then either loads MovieScene at once
 * or clears other titles' cache folders and starts DownloadMovie. DownloadMovie steps the download
 * frame by frame, hides the loading panel while a small message popup is present, and loads
 * MovieScene after a short pause if no error was reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SolteDor;

public class DownloadMoviePanel : MonoBehaviour
{

    private LoadingPanel loadingPanel;
    /** ダウンロードのエラーハンドリング用 */
    private bool isDlError = false;

    private void Awake()
    {
        // Requires a child named Loading that has a LoadingPanel component.
        loadingPanel = transform.Find("Loading").GetComponent<LoadingPanel>();
    }


    /**
     * ローカルにある動画を再生する場合はそれを選択する
     */
    public void LocalMoviePlay(string movieUrl, string titleId)
    {
        string cacheFullPath = SolteDor.VCPlugin.GetPersistentDataPath() + "/movie";
        string baseDir = cacheFullPath + "/" + titleId;
        // mp4のパスを取得
        string fileName = Path.GetFileName(movieUrl);
        string localFullPath = baseDir + "/" + fileName;
        string sessionMovieUrl = localFullPath;
        // The session holds the local path before the file exists, so MovieScene plays the cached
        // copy once the download completes.
        SessionData.Set(SessionDataKey.MOVIE_URL, sessionMovieUrl);

        // ディレクトリがなければ作る
        if (!Directory.Exists(cacheFullPath))
        {
            // Only the cache root is created here; the title folder is created further down.
            Directory.CreateDirectory(cacheFullPath);
        }

        // ローカルに動画がある場合処理を行わない
        if (File.Exists(localFullPath))
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MovieScene));
            return;
        }

        // titleIdのディレクトリがなければ作る
        if (!Directory.Exists(baseDir))
        {
            // 他のキャッシュディレクトリを削除する
            foreach (string path in System.IO.Directory.GetFileSystemEntries(cacheFullPath))
            {

                // Only subfolders are deleted, recursively; files directly in the movie root stay.
                // Example: with movie/5 cached, opening title 7 deletes movie/5 and creates
                // movie/7.
                if ((System.IO.File.GetAttributes(path) & FileAttributes.Directory)
                    == FileAttributes.Directory)
                {
                    System.IO.Directory.Delete(path, true);
                }
            }
            Directory.CreateDirectory(baseDir);
        }

        // 動画をダウンロードオブジェクト開始
        loadingPanel.Visible(700);
        // The downloaded file goes straight to the path already stored in the session.
        StartCoroutine(DownloadMovie(movieUrl, localFullPath));

    }

    /**
    * 動画のダウンロード
    */
    public IEnumerator DownloadMovie(string movieUrl, string fullPath)
    {
        // 動画をダウンロード
        isDlError = false;
        var downloadProcess = CommonWebRequest.Download(movieUrl, fullPath, (result) =>
        {
            if (!result)
            {
                // On failure the flag blocks the scene load and any open popup is closed.
                isDlError = true;
                CommonPopupManager.ClosePopup();
            }
        }, true);
        // Each manual step is followed by a frame yield, and the loading panel's visibility is
        // rechecked every frame.
        while (downloadProcess.MoveNext())
        {
            // POPUPの表示中は読込みパネルを表示させない
            if ((bool)transform.parent.Find("MessageSmallPopup(Clone)"))
            {
                // Hidden while a cloned MessageSmallPopup exists under the parent, and shown again
                // once that popup is gone.
                loadingPanel.Invisibul();
            }
            else if (loadingPanel.gameObject.activeSelf == false)
            {
                loadingPanel.Visible(700);
            }

            yield return null;
        }
        // Waits half a second after the download ends before checking the error flag.
        yield return new WaitForSeconds(0.5f);

        if (!isDlError)
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MovieScene));
        }
    }

}
