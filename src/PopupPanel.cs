using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one panel every popup is shown under (see CommonPopupManager). Open popups form a stack:
/// Show puts a new popup on top, Close removes the top one and then runs its close callback.
/// Once a close callback has shown a popup, that popup is the one to see: the other closes of the
/// same callback chain (e.g. the caller closing its own popup again) leave the stack as it is.
/// A popup that another covers fades out, and comes back once it is on top again.
/// </summary>
public class PopupPanel : MonoBehaviour
{
    /// <summary>
    /// Draw depth of the panel, above the scene's own panels.
    /// </summary>
    private const int PANEL_DEPTH = 1000;

    /// <summary>
    /// How long a closed popup stays before it is destroyed (its close animation), and how long a
    /// covered popup takes to fade out or back, in seconds.
    /// </summary>
    private const float CLOSE_SECONDS = 0.25f;

    /// <summary>
    /// An open popup and the callback run when it is closed.
    /// </summary>
    private class PopupData
    {
        public GameObject popup;
        public Action close;
        public TweenAlpha fade;
        public bool covered;
    }

    private List<PopupData> popupList = new List<PopupData>();

    /// <summary>
    /// How many close callbacks are running, and whether one of them has shown a popup.
    /// </summary>
    private int closeDepth;
    private bool shownByClose;

    void Awake()
    {
        gameObject.name = "PopupPanel";
        // Popups are drawn by the scene's UI camera, so the panel sits under it.
        transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        gameObject.AddComponent<UIPanel>().depth = PANEL_DEPTH;
    }

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    /// <param name="prefab">ポップアップのプレハブ</param>
    /// <param name="close">閉じた時のコールバック（null可）</param>
    /// <returns>生成したポップアップ</returns>
    public GameObject Show(GameObject prefab, Action close)
    {
        GameObject popup = NGUITools.AddChild(gameObject, prefab);
        PopupData data = new PopupData();
        data.popup = popup;
        data.close = close;
        popupList.Add(data);
        shownByClose |= closeDepth > 0;
        Cover();
        return popup;
    }

    /// <summary>
    /// 一番上のポップアップを閉じる
    /// </summary>
    public void Close()
    {
        if (popupList.Count == 0 || shownByClose)
        {
            return;
        }
        // The popup leaves the stack before its callback runs, so a callback that closes or
        // shows popups works on the ones below it.
        // The popup is destroyed once its close animation time has passed, so a scene change its
        // own coroutine starts right after closing (e.g. a story start) still runs to the load.
        PopupData data = popupList[popupList.Count - 1];
        popupList.RemoveAt(popupList.Count - 1);
        // It fades out over that time, so what follows its alpha (the web view drawn over the UI) hides with it.
        Fade(data, true);
        Destroy(data.popup, CLOSE_SECONDS);
        if (data.close != null)
        {
            closeDepth++;
            try
            {
                data.close();
            }
            finally
            {
                closeDepth--;
                shownByClose &= closeDepth > 0;
            }
        }
        Cover();
    }

    /// <summary>
    /// Fades out each popup that another covers, and brings back the one on top.
    /// </summary>
    private void Cover()
    {
        for (int i = 0; i < popupList.Count; i++)
        {
            bool covered = i < popupList.Count - 1;
            if (popupList[i].covered != covered)
            {
                Fade(popupList[i], covered);
            }
        }
    }

    /// <summary>
    /// Fades the popup out, or back from where its fade has got to.
    /// </summary>
    private void Fade(PopupData data, bool outward)
    {
        if (data.fade == null)
        {
            data.fade = data.popup.AddComponent<TweenAlpha>();
            data.fade.from = 1f;
            data.fade.to = 0f;
            data.fade.duration = CLOSE_SECONDS;
        }
        data.covered = outward;
        data.fade.Play(outward);
    }
}
