// Stand-in for the link-banner service (TALSARIXLinkUtility's get_so_lead_link.php): a plain JSON list of
// banners from data/lead/, without the game API's envelope.
public partial class GameServer
{
    string LeadLinks(ReceivedRequest rec)
    {
        string key = rec.Path.TrimStart('/');
        key = key.Substring(0, key.Length - ".php".Length);
        System.Text.Json.Nodes.JsonNode list = DataFile(key) ?? new System.Text.Json.Nodes.JsonArray();
        return list.ToJsonString().Replace("{BASE}/", BaseUrl).Replace("{BASE}", BaseUrl.TrimEnd('/'));
    }
}
