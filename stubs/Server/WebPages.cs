// Stand-in for the game's web pages (/webview/*.php): a plain HTML page from data/webview/NAME.json, its title, its
// paragraphs ("text") and its in-app links written as unity-webview's "unity:" links, which the app's web view hands to
// the game. "{p}" in them stands for the request's parameter p (the title, campaign or figures the page is opened for).
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public partial class GameServer
{
    string WebPage(ReceivedRequest rec)
    {
        string name = rec.Path.Substring("/webview/".Length);
        name = name.Substring(0, name.Length - ".php".Length);
        ReceivedRequest asked = PageRequest(rec);
        JsonObject page = Lookup("webview/" + name, new Call(this, asked)) as JsonObject ?? new JsonObject();
        string title = WebUtility.HtmlEncode(Fill(page["title"]?.ToString() ?? name, asked));
        StringBuilder sb = new StringBuilder("<html><head><title>" + title + "</title></head><body><h1>" + title + "</h1>\n");
        foreach (JsonNode text in page["_score_row"] != null ? ScoreHistory(page, asked) : page["text"] as JsonArray ?? new JsonArray())
        {
            sb.Append("<p>" + WebUtility.HtmlEncode(Fill((string)text, asked)) + "</p>\n");
        }
        foreach (JsonNode link in page["links"] as JsonArray ?? new JsonArray())
        {
            sb.Append("<p><a id=\"" + WebUtility.HtmlEncode((string)link["id"]) + "\" href=\"unity:" + WebUtility.HtmlEncode(Fill((string)link["call"], asked)) + "\">"
                + WebUtility.HtmlEncode(Fill((string)link["text"], asked)) + "</a></p>\n");
        }
        return sb.Append("</body></html>\n").ToString().Replace("{BASE}/", BaseUrl).Replace("{BASE}", BaseUrl.TrimEnd('/'));
    }

    // The room score this user gained with the room character asked for (charaid), newest first, each line as the
    // page's _score_row writes it; the page's _none when there is none yet.
    JsonArray ScoreHistory(JsonObject page, ReceivedRequest asked)
    {
        JsonNode[] rows = new Call(this, asked).User.MyRoomScoreHistory.Where(h => h["chara_id"].ToString() == asked.Param("charaid"))
            .Select(h => (JsonNode)Regex.Replace((string)page["_score_row"], @"\{(\w+)\}", m => h[m.Groups[1].Value]?.ToString() ?? m.Value)).ToArray();
        return new JsonArray(rows.Length > 0 ? rows : new[] { page["_none"].DeepClone() });
    }

    // The page request as the page reads it. The app opens the pages of its own web host with its session keys added
    // (dlap_uid...) and each value encoded once (WebViewPopup.GetRequestParams), except a value already encoded; a value
    // that still stands for a number after that (an id or figure its caller had encoded, e.g. campaign_item's ca) is read
    // as the number.
    static ReceivedRequest PageRequest(ReceivedRequest rec)
    {
        bool ownHost = rec.Query.ContainsKey("dlap_uid");
        ReceivedRequest asked = new ReceivedRequest { Method = rec.Method, Path = rec.Path };
        foreach (var kv in rec.Query)
        {
            string v = kv.Value;
            if (ownHost && kv.Key != "dlap_uid" && v.Length > 0)
            {
                v = Decode(v) ?? v;
                string number = v.Length > 0 ? Decode(v) : null;
                if (number != null && double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    v = number;
                }
            }
            asked.Query[kv.Key] = v;
        }
        return asked;
    }

    static string Fill(string text, ReceivedRequest asked)
    {
        return Regex.Replace(text ?? "", @"\{(\w+)\}", m => m.Groups[1].Value != "BASE" && asked.Query.ContainsKey(m.Groups[1].Value) ? asked.Query[m.Groups[1].Value] : m.Value);
    }
}
