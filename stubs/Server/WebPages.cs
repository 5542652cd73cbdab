// Stand-in for the game's web pages (/webview/*.php): a plain HTML page from data/webview/NAME.json, its in-app
// links written as unity-webview's "unity:" links, which the app's web view hands to the game.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

public partial class GameServer
{
    string WebPage(ReceivedRequest rec)
    {
        string name = rec.Path.Substring("/webview/".Length);
        name = name.Substring(0, name.Length - ".php".Length);
        JsonObject page = Lookup("webview/" + name, new Call(this, rec)) as JsonObject ?? new JsonObject();
        string title = WebUtility.HtmlEncode(page["title"]?.ToString() ?? name);
        StringBuilder sb = new StringBuilder("<html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>\n");
        foreach (JsonNode link in page["links"] as JsonArray ?? new JsonArray())
        {
            sb.Append("<p><a id=\"" + WebUtility.HtmlEncode((string)link["id"]) + "\" href=\"unity:" + WebUtility.HtmlEncode((string)link["call"]) + "\">"
                + WebUtility.HtmlEncode((string)link["text"]) + "</a></p>\n");
        }
        return sb.Append("</body></html>\n").ToString().Replace("{BASE}/", BaseUrl).Replace("{BASE}", BaseUrl.TrimEnd('/'));
    }
}
