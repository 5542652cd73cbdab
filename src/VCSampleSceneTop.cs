/*
 * Runs the startup sequence of a sample title scene as one coroutine. It starts background music,
 * runs the wake-up task, downloads asset bundles while showing progress, fetches a banner and its
 * image, and loads the main sample scene five seconds later. Each step yields on a nested
 * coroutine, so the steps run strictly in order. The banner field is filled during that sequence
 * and read by the click handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolteDor;

public class VCSampleSceneTop : MonoBehaviour
{
    public Text title;
    public Text message;
    public Image image;

    /// <summary>
    /// Holds the first banner returned by GetBanner, or null if none came back; OnClickBanner does
    /// nothing while it is null.
    /// </summary>
    private TALSARIXLinkBanner banner;

    void Start()
    {
        this.title.text = Application.loadedLevelName;
        StartCoroutine(this.SampleWakeUpTask());
    }

    IEnumerator SampleWakeUpTask()
    {
        VCSoundUtility.Play("sample.mp3", VCSoundUtility.SoundType.BGM);

        // VC共通処理 WakeUp(起動処理)
        this.message.text = "WAKE UP";
        yield return StartCoroutine(VCWakeUp.StartTask((result, data, errorInfo) => Debug.Log("[VCSampleSceneTop]User Register: " + result)));

        // VC共通処理 Download(アセットダウンロード)
        this.message.text = "DOWNLOAD";
        // ここで指定したバンドルのダウンロードが完了するまで処理を待ちます。
        // ダウンロード処理が終了した際のイベントを登録することで、プログレス処理を出力することが可能です。
        var dlcHandler = new VCDownloadUtility.VCDownloadApiHandler(new List<int>() { 0 });
        // The download call is repeated until a progress report carries a result other than
        // Downloading; a call that reports nothing leaves isFinish false and starts another round.
        var isFinish = false;
        while (!isFinish)
        {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync((VCDownloadUtility.VCDownloadApiHandler.ProgressInfo info) =>
            {
                // The percentage is floored and the file index is one-based: a progress of 0.456
                // with downloadedCount 2 of 5 shows "45 3/5".
                this.message.text = string.Format("DOWNLOAD  {0} {1}/{2}", Mathf.Floor(info.downloadFileProgress * 100f), info.downloadedCount + 1, info.downloadRequestCount);
                if (info.result != VCDownloadUtility.VCDownloadApiHandler.Result.Downloading)
                {
                    isFinish = true;
                }
            }));
        }

        // Vリンク取得
        banner = null;
        // Only the first banner is kept, and a null or empty list leaves banner null, so the image
        // step is skipped.
        yield return StartCoroutine(TALSARIXLinkUtility.GetBanner(null, (responseBanner) =>
        {
            if (responseBanner != null && responseBanner.Count > 0)
            {
                banner = responseBanner[0];
            }
        }));
        // 画像があればロード
        if (banner != null)
        {
            yield return StartCoroutine(banner.GetTexture((texture) =>
            {
                if (null != texture)
                {
                    // The sprite spans the whole texture with its pivot at the bottom-left, and
                    // the image is resized to the texture's pixel dimensions.
                    this.image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    this.image.rectTransform.sizeDelta = new Vector2((float)texture.width, (float)texture.height);
                }
            }));
        }

        // サンプルなのでゲーム画面に遷移しておきます
        yield return new WaitForSeconds(5.0f);
        Application.LoadLevel("VCSampleSceneMain");
    }

    public void OnClickBanner()
    {
        if (banner != null)
        {
            banner.Click();
        }
    }
}
