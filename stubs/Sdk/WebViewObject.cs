// Stands in for unity-webview's WebViewObject: keeps the page address, margins and visibility and prints them; there is no browser.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onMessage;
    Action<string> onError;
    Action<string> onHttpError;
    Action<string> onLoaded;
    Action<string> onStarted;

    public string Url { get; private set; }

    public bool Visible { get; private set; }

    public int MarginLeft { get; private set; }

    public int MarginTop { get; private set; }

    public int MarginRight { get; private set; }

    public int MarginBottom { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
    {
        onMessage = cb;
        onError = err;
        onHttpError = httpErr;
        onLoaded = ld;
        onStarted = started;
    }

    public void LoadURL(string url)
    {
        Url = url;
        Debug.Log("[WebView] load " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left;
        MarginTop = top;
        MarginRight = right;
        MarginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        Visible = v;
        Debug.Log("[WebView] " + (v ? "show " : "hide ") + Url);
    }
}
