// Stands in for unity-webview's WebViewObject: keeps the page address, margins and visibility and prints them; there is
// no browser: the page is fetched, its heading and paragraphs become children showing their text, and each of its
// in-app ("unity:") links a child a tap follows. Pages of the web host the game fixes (WebViewHost) are fetched from the
// address in the setting GAME_WEBVIEW_URL (default: the game server's), those of the game server from there.
using System;
using System.Text.RegularExpressions;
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
        string from = PageAddress(url);
        Debug.Log("[WebView] load " + url + (from != null && from != url ? " (from " + from.Substring(0, from.Length - url.Length + WebViewHost.Length) + ")" : ""));
        LoadPage(from);
    }

    static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>The web host whose pages the game opens by their path (WebViewPopup.GetWebViewUrl).</summary>
    public const string WebViewHost = "https://webview-host.example";

    static string ServerRoot()
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        return (string.IsNullOrEmpty(server) ? "http://127.0.0.1:8080" : server).TrimEnd('/');
    }

    // Where the page at URL is fetched from: a page of WebViewHost from GAME_WEBVIEW_URL (default: the game server), a
    // page of the game server as it is; null for any other site (there is no browser to show it).
    static string PageAddress(string url)
    {
        if (url.StartsWith(WebViewHost + "/", StringComparison.OrdinalIgnoreCase))
        {
            string root = Environment.GetEnvironmentVariable("GAME_WEBVIEW_URL");
            return (string.IsNullOrEmpty(root) ? ServerRoot() : root.TrimEnd('/')) + url.Substring(WebViewHost.Length);
        }
        return url.StartsWith(ServerRoot() + "/", StringComparison.OrdinalIgnoreCase) ? url : null;
    }

    // The page's heading and paragraphs become children showing their text ("Heading", "Text"), its in-app ("unity:")
    // links, which unity-webview hands to the callback, children named by their id, each taken with a tap.
    void LoadPage(string address)
    {
        foreach (Transform old in transform)
        {
            old.gameObject.SetActive(false);
            Destroy(old.gameObject);
        }
        if (address == null)
        {
            return;
        }
        string html;
        try
        {
            html = client.GetStringAsync(address).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            Debug.Log("[WebView] " + address + ": " + e.Message);
            if (onError != null) onError(e.Message);
            return;
        }
        foreach (Match m in Regex.Matches(html, "<(h1|p)>(.*?)</\\1>", RegexOptions.Singleline))
        {
            Match a = Regex.Match(m.Groups[2].Value, "<a id=\"([^\"]*)\" href=\"unity:([^\"]*)\">(.*?)</a>");
            GameObject part = new GameObject(a.Success ? System.Net.WebUtility.HtmlDecode(a.Groups[1].Value) : m.Groups[1].Value == "h1" ? "Heading" : "Text");
            part.transform.SetParent(transform);
            if (a.Success)
            {
                part.AddComponent<WebViewLink>().message = System.Net.WebUtility.HtmlDecode(a.Groups[2].Value);
            }
            string text = Regex.Replace(a.Success ? a.Groups[3].Value : m.Groups[2].Value, "<[^>]*>", "");
            part.AddComponent<UnityEngine.UI.Text>().text = System.Net.WebUtility.HtmlDecode(text);
        }
        if (onLoaded != null) onLoaded(Url);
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
        // A hidden native view shows nothing and takes no tap.
        gameObject.SetActive(v);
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
