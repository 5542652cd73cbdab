// Stand-in for the game server's developer button API (DebugPanel: /test/debug_button_api.php, DebugPanelRe:
// /api/debug_button_api.php): it works on the caller's own record.
using System.Text.Json.Nodes;

public partial class GameServer
{
    /// <summary>Points or hearts one tap of the add buttons grants.</summary>
    public const int DebugGrant = 500;

    /// <summary>Every account counts as a debug user (a developers' server; --debug-users).</summary>
    public bool EveryoneDebug;

    void RegisterDebugHandlers()
    {
        handlers["/test/debug_button_api.php"] = DebugButton;
        handlers["/api/debug_button_api.php"] = DebugButton;
    }

    /// <summary>
    /// debug_type 0 the panel's facts, 1 add points, 2 add hearts, 3 become a monthly member, 4 stop being one,
    /// 5 the gacha list (with gacha_id: every prize of that gacha given). Only a debug user's record is changed;
    /// is_debug tells the panel whether the caller is one.
    /// </summary>
    JsonNode DebugButton(Call c)
    {
        UserState u = c.User;
        JsonObject r = Lookup("api/debug_button_api", c) as JsonObject ?? new JsonObject();
        bool debug = u.DebugUser || EveryoneDebug;
        r["is_debug"] = debug;
        if (!debug)
        {
            return r;
        }
        switch (c.Int("debug_type"))
        {
            case 1:
                u.AddFree(DebugGrant, 0, "Debug grant");
                break;
            case 2:
                u.AddFree(0, DebugGrant, "Debug grant");
                break;
            case 3:
                u.Join(false);
                break;
            case 4:
                u.SubscriptionMonths = 0;
                u.NewSubscriptionMonths = 0;
                break;
            case 5:
                int gacha = c.Int("gacha_id");
                if (gacha != 0)
                {
                    JsonObject top = Entries("api/gacha_top_api")[gacha.ToString()] as JsonObject;
                    int count = top?["gacha_get_status"]?["max_get_count"] != null ? (int)top["gacha_get_status"]["max_get_count"] : 0;
                    u.GachaPlays[gacha] = count;
                }
                JsonObject list = new JsonObject();
                foreach (JsonNode g in (DataFile("api/gacha_list_api") as JsonObject)?["active_gacha_list"] as JsonArray ?? new JsonArray())
                {
                    list[g["m_gacha_id"].ToString()] = new JsonObject { ["title"] = g["title"]?.DeepClone() };
                }
                r["gacha_list"] = list;
                break;
        }
        return r;
    }
}
