// Stands in for unity-webview's WebViewObject: keeps the page address, margins and visibility and prints them; there is
// no browser: the page is fetched and each of its in-app ("unity:") links becomes a child object a tap follows.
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
        LoadLinks(url);
    }

    static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(20) };

    // The page's in-app links ("unity:" links, which unity-webview hands to the callback) become children named by
    // their id, each taken with a tap. Only pages of the game server (the setting GAME_SERVER_URL) are fetched.
    void LoadLinks(string url)
    {
        foreach (WebViewLink old in GetComponentsInChildren<WebViewLink>(true))
        {
            Destroy(old.gameObject);
        }
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(server) || !url.StartsWith(server.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        string html;
        try
        {
            html = client.GetStringAsync(url).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            Debug.Log("[WebView] " + url + ": " + e.Message);
            if (onError != null) onError(e.Message);
            return;
        }
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(html, "<a id=\"([^\"]*)\" href=\"unity:([^\"]*)\">"))
        {
            GameObject link = new GameObject(System.Net.WebUtility.HtmlDecode(m.Groups[1].Value));
            link.transform.SetParent(transform);
            link.AddComponent<WebViewLink>().message = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
        }
        if (onLoaded != null) onLoaded(url);
    }

    // A tap on an in-app link of the page.
    internal void Follow(string message)
    {
        Debug.Log("[WebView] link " + message);
        if (onMessage != null) onMessage(message);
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

// An in-app link of the page a WebViewObject shows.
public class WebViewLink : MonoBehaviour
{
    public string message;

    void OnClick()
    {
        WebViewObject page = transform.parent != null ? transform.parent.GetComponent<WebViewObject>() : null;
        if (page != null && page.Visible)
        {
            page.Follow(message);
        }
    }
}
