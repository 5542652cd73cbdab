// Stand-in for the game server's user records: one account's balances and choices, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public class UserState
{
    public readonly int Id;
    public readonly string Uid;
    public string InstallToken;
    public string SecretKey;
    public int FreePoint;
    public int ChargePoint;
    public int FreeHeart;
    public int ChargeHeart;
    public string LastName = "";
    public string FirstName = "";
    public string Nickname = "";
    public int Birthday;
    public string Introduction = "";
    public int ProfileImageId;
    public int ProfilePrivateFlag;
    public HashSet<int> PlayedGstories = new HashSet<int>();       // stories with a chapter played to its end
    public HashSet<int> ReadChapters = new HashSet<int>();         // chapters played to their end
    // the missions this user cleared, as the clear tab lists them (get_clear_challenge_list_api's rows), newest first;
    // challenge_status 1 (new) until the clear tab has listed it, then 2
    public List<JsonObject> ChallengeClears = new List<JsonObject>();
    public Dictionary<int, int> ChallengeCounts = new Dictionary<int, int>();   // missions counted by an event (the data's _count): id -> count
    public bool PrologueTitlePage;   // the prologue just finished: the next screen is the title page the first run shows
    public List<int> PurchasedGstories = new List<int>();
    public Dictionary<string, int> TitleFavorites = new Dictionary<string, int>();
    public Dictionary<string, int> GstoryFavorites = new Dictionary<string, int>();
    public List<int[]> Tutorials = new List<int[]>();           // display_flag, title_id, tutorial_id
    public List<int[]> VoteTutorials = new List<int[]>();       // m_vote_id, tutorial_type
    // push type, title id, ignore flag; a new user gets all notices, general news, membership, the free daily story
    // and new choices on, and Harbor Street's title news; the end of a break off (My Room asks for it)
    public List<int[]> PushNotices = new List<int[]> { new[] { 1, 0, 0 }, new[] { 2, 0, 0 }, new[] { 3, 1, 0 }, new[] { 4, 0, 0 }, new[] { 5, 0, 0 }, new[] { 6, 0, 1 }, new[] { 7, 0, 0 } };
    public List<int> NewsPopups = new List<int>();       // news notices (npid) not yet opened; post_notification_api clears them
    public string PrivateCode;
    public string Password;
    public string MailAddress = "";
    public HashSet<string> GrantedOrders = new HashSet<string>();
    public List<string> Subscriptions = new List<string>();
    public int SubscriptionMonths;       // old plan (subscribe_item type 1)
    public int NewSubscriptionMonths;    // new plan (type 2)
    public DateTime SubscriptionSince, NewSubscriptionSince;   // the day each plan's membership began
    public int VoteTickets;
    public List<int> VotedCharas = new List<int>();     // vote chara ids, the latest vote first
    public int MemberStoryTickets;
    public const int RouletteSpinsADay = 3;
    public int RouletteRemaining = RouletteSpinsADay;
    public string RouletteDay;           // the day of RouletteRemaining: on the next, the day's spins come back
    public List<JsonObject> Gifts;       // the gift box (stock_receive_api), from the data file on first use
    public List<JsonObject> PendingRewards = new List<JsonObject>();   // coupons got, sent as get_reward_data at the next launch (user_api)
    public int DailyFreeExchanges;
    public HashSet<int> TimeSalePopups = new HashSet<int>();     // stories whose sale has popped up for this user (user_time_sale_popup_flag_change_api)
    public Dictionary<int, int> GachaPlays = new Dictionary<int, int>();
    public Dictionary<int, List<int>> GachaPrizes = new Dictionary<int, List<int>>();   // series -> the prizes drawn (indexes into its list)
    public HashSet<int> ReleasedGachas = new HashSet<int>();      // back-number gacha series opened with points
    // coupons (m_get_item_id -> count) received from the gift box and used; a coupon list's count in the data is what a
    // new user holds
    public Dictionary<int, int> CouponsGot = new Dictionary<int, int>();
    public Dictionary<int, int> CouponsUsed = new Dictionary<int, int>();
    public HashSet<int> ReleasedCharas = new HashSet<int>();
    public int MyRoomKeys = 1;
    public int MyRoomCharaId;
    public Dictionary<int, int[]> MyRoomProgress = new Dictionary<int, int[]>();   // room chara id -> level, score, touches before the break
    public Dictionary<int, DateTime> MyRoomBreakEnds = new Dictionary<int, DateTime>();   // room chara id -> when its break ends
    public HashSet<int> MyRoomVisited = new HashSet<int>();
    public Dictionary<string, List<int>> MyRoomCloset = new Dictionary<string, List<int>>();   // "chara/type" -> the closet ids in use
    public Dictionary<int, List<int>> MyRoomCompelDone = new Dictionary<int, List<int>>();  // room chara id -> compel messages played or skipped
    public int CoffeeCount = 3;
    public string MyRoomVideoDay;        // the day of MyRoomVideos
    public int MyRoomVideos;             // reward videos watched in My Room that day (use_type 2)
    public bool DebugUser;               // a developer's account: the debug button API works on it
    public List<JsonObject> PointHistory = new List<JsonObject>();
    public List<JsonObject> HeartHistory = new List<JsonObject>();
    public List<JsonObject> TicketHistory = new List<JsonObject>();         // reading tickets used (type 1 bought, 2 free), newest first
    public List<JsonObject> SubscriptionHistory = new List<JsonObject>();   // the months of membership paid, newest first
    public Dictionary<string, int> TitleContinue = new Dictionary<string, int>();      // title id -> scenario id
    public Dictionary<string, int> GstoryContinue = new Dictionary<string, int>();     // gstory id -> scenario id
    public Dictionary<string, int> ContinueStoryType = new Dictionary<string, int>();  // that scenario id -> its chapter's story type (5 chat, 6 comic)
    public bool Deleted;
    public string LastLoginBonusDay;
    public int LoginCount;
    public int SeriesLogins;             // logins since the stamp-card series (beginner, comeback) started for this user
    public JsonObject HomeBonusReply;    // the bonus part of the home reply that granted the day's bonus, until Home moves on
    public List<int[]> UncountedBonuses = new List<int[]>();   // the day's beginner (0), comeback (1) and login (2) bonuses {kind, point, heart} the client has not counted into its balance yet
    public int LatestGstory;
    public int LatestTitle;
    public Dictionary<string, int> TitleContinueGstory = new Dictionary<string, int>();
    // unlimited_ticket_info while a reading ticket is held: m_unlimited_ticket_id, ticket_use_status (1 in use,
    // 2 time over), limit_time, now_time, limit_time_interval (hours), ticket_name; null when none
    public JsonObject UnlimitedTicket;
    public JsonObject UsedBeginnerTicket;    // used_beginner_ticket_data while a beginner ticket runs (same fields, m_get_item_id for the ticket id)
    public Dictionary<int, int> BestStories = new Dictionary<int, int>();   // gstory id -> the rank (1-3) this user gave it as a best story
    public Dictionary<int, DateTime> PlayLimited = new Dictionary<int, DateTime>();   // story -> when its wait started for this user (story_detail's _play_limit_info: the end of its first chapter)
    public List<JsonObject> MyRoomScoreHistory = new List<JsonObject>();   // the room score gained (chara_id, what for, score, date), newest first
    public HashSet<int> ReleasedScenarios = new HashSet<int>();  // chapters opened early by paying the play limit or by an ad watched for them

    readonly JsonObject defaults;

    public UserState(int id, string uid, JsonObject defaults)
    {
        Id = id;
        Uid = uid;
        this.defaults = defaults;
        InstallToken = Guid.NewGuid().ToString("N");
        SecretKey = Guid.NewGuid().ToString("N");
        FreePoint = Int(defaults, "free_point");
        ChargePoint = Int(defaults, "charge_point");
        FreeHeart = Int(defaults, "heart");
        ChargeHeart = Int(defaults, "charge_heart");
        LastName = Str(defaults, "last_name");
        FirstName = Str(defaults, "first_name");
        Nickname = Str(defaults, "nickname");
        Birthday = Int(defaults, "birthday");
        VoteTickets = 0;
        MemberStoryTickets = Int(defaults, "member_story_ticket");
        // the starting balance as the first history rows (type 0 added, data 0 free)
        if (FreePoint > 0) PointHistory.Add(new JsonObject { ["type"] = 0, ["data"] = 0, ["free_point"] = FreePoint, ["charge_point"] = 0, ["date"] = GameServer.Now(), ["name"] = "Welcome gift" });
        if (FreeHeart > 0) HeartHistory.Add(new JsonObject { ["type"] = 0, ["data"] = 0, ["heart_number"] = FreeHeart, ["charge_heart"] = 0, ["date"] = GameServer.Now(), ["name"] = "Welcome gift" });
    }

    static int Int(JsonObject o, string k)
    {
        return o[k] != null ? (int)o[k].GetValue<double>() : 0;
    }

    static string Str(JsonObject o, string k)
    {
        return o[k] != null ? o[k].ToString() : "";
    }

    public int Points { get { return FreePoint + ChargePoint; } }
    public int Hearts { get { return FreeHeart + ChargeHeart; } }

    /// <summary>Spends points, free ones first; false when the balance is short.</summary>
    public bool SpendPoints(int n, string what)
    {
        if (n > Points) return false;
        int free = Math.Min(FreePoint, n);
        FreePoint -= free;
        ChargePoint -= n - free;
        // history rows: type 0 added / 1 used, data 0 free / 1 purchased, amounts positive, name = what for
        PointHistory.Insert(0, new JsonObject { ["type"] = 1, ["data"] = 0, ["free_point"] = free, ["charge_point"] = n - free, ["date"] = GameServer.Now(), ["name"] = what });
        return true;
    }

    /// <summary>Spends hearts, free ones first; false when the balance is short.</summary>
    public bool SpendHearts(int n, string what)
    {
        if (n > Hearts) return false;
        int free = Math.Min(FreeHeart, n);
        FreeHeart -= free;
        ChargeHeart -= n - free;
        HeartHistory.Insert(0, new JsonObject { ["type"] = 1, ["data"] = 0, ["heart_number"] = free, ["charge_heart"] = n - free, ["date"] = GameServer.Now(), ["name"] = what });
        return true;
    }

    /// <summary>A membership of the old plan or the new (NEWPLAN) from today, unless this user is already a member of it.</summary>
    public void Join(bool newPlan)
    {
        if ((newPlan ? NewSubscriptionMonths : SubscriptionMonths) > 0) return;
        if (newPlan) { NewSubscriptionMonths = 1; NewSubscriptionSince = DateTime.Now; }
        else { SubscriptionMonths = 1; SubscriptionSince = DateTime.Now; }
    }

    /// <summary>Adds free points and hearts, each with its history row (type 0 added, data 0 free) named for what gave it.</summary>
    public void AddFree(int point, int heart, string what)
    {
        FreePoint += point;
        FreeHeart += heart;
        if (point > 0) PointHistory.Insert(0, new JsonObject { ["type"] = 0, ["data"] = 0, ["free_point"] = point, ["charge_point"] = 0, ["date"] = GameServer.Now(), ["name"] = what });
        if (heart > 0) HeartHistory.Insert(0, new JsonObject { ["type"] = 0, ["data"] = 0, ["heart_number"] = heart, ["charge_heart"] = 0, ["date"] = GameServer.Now(), ["name"] = what });
    }

    /// <summary>The roulette spins left today: a new day gives the day's spins again.</summary>
    public int RouletteLeft()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (RouletteDay != today)
        {
            RouletteDay = today;
            RouletteRemaining = RouletteSpinsADay;
        }
        return RouletteRemaining;
    }

    /// <summary>A reading ticket of HOURS from now (status 1, in use), as the shop's unlimited tickets give.</summary>
    public void GiveUnlimitedTicket(int ticketId, string name, int hours)
    {
        DateTime now = DateTime.Now;
        UnlimitedTicket = new JsonObject
        {
            ["m_unlimited_ticket_id"] = ticketId, ["ticket_use_status"] = 1, ["ticket_name"] = name, ["limit_time_interval"] = hours,
            ["limit_time"] = now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss"), ["now_time"] = now.ToString("yyyy-MM-dd HH:mm:ss")
        };
        AddTicketHistory(1, name, hours);
    }

    /// <summary>A row of the tickets used (get_unlimited_ticket_history_api): type 1 bought, 2 free.</summary>
    public void AddTicketHistory(int type, string name, int hours)
    {
        TicketHistory.Insert(0, new JsonObject { ["type"] = type, ["use_date"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm"), ["name"] = name, ["limit_time_interval"] = hours });
    }

    // A ticket as a reply gives it: now_time is the time of the reply (the header counts the time left down from it).
    static JsonObject TicketReply(JsonObject ticket)
    {
        if (ticket == null) return null;
        JsonObject r = (JsonObject)ticket.DeepClone();
        r.Remove("_reported");
        r.Remove("_home");
        r.Remove("_mypage");
        r["now_time"] = GameServer.Now();
        return r;
    }

    // Calls the client makes only after Home's start has told the user of a ticket that ran out (the calls before that,
    // Home's start-up, the logs of its bonus cards and the next launch after Home was left during them, must still carry
    // it): the next screens, and the log of a tap (Home logs its first tab just after it tells).
    static readonly string[] AfterHomeCalls = { "/api/story_detail_api.php", "/api/get_unlimited_ticket_story_list_api.php", "/api/get_mypage_api.php" };

    /// <summary>
    /// Before a call: a ticket that ran out is dropped once the user has been told of it, by Home (a Home start that
    /// carried it, then a tap or one of AfterHomeCalls), by a story detail (which tells before it asks) or by My Page
    /// (which tells as its reply comes).
    /// </summary>
    public void ForgetToldTickets(string path, string action)
    {
        bool afterHome = Array.IndexOf(AfterHomeCalls, path) >= 0 || (path == "/api/event_log_api.php" && (action == "button_tap" || action == "banner_tap"));
        Func<JsonObject, bool> told = t => t != null && ((t["_home"] != null && afterHome) || (t["_reported"] != null && path == "/api/story_detail_api.php") || t["_mypage"] != null);
        if (told(UnlimitedTicket)) UnlimitedTicket = null;
        if (told(UsedBeginnerTicket)) UsedBeginnerTicket = null;
    }

    /// <summary>
    /// Before a call: the client's log of a closed beginner card says it has counted that card; the log of the closed
    /// login bonus, which it shows after the comeback cards, or a new start, that it has counted them all.
    /// </summary>
    public void CountShownBonuses(string path, string action, string popup)
    {
        bool closed = path == "/api/event_log_api.php" && action == "tutorial";
        if (path == "/api/user_api.php" || (closed && popup == "LoginBonusPopup")) UncountedBonuses.Clear();
        else if (closed && popup == "BeginnerLoginBonusPopup") UncountedBonuses.Remove(UncountedBonuses.FirstOrDefault(b => b[0] == 0));
    }

    public void SetTutorial(int titleId, int tutorialId, int displayFlag)
    {
        Tutorials.RemoveAll(t => t[1] == titleId && t[2] == tutorialId);
        Tutorials.Add(new[] { displayFlag, titleId, tutorialId });
    }

    // Adds the entries to the object under key in d (made when d has none).
    static void AddEntries(JsonObject d, string key, IEnumerable<KeyValuePair<string, int>> entries)
    {
        JsonObject o = d[key] as JsonObject ?? new JsonObject();
        foreach (var kv in entries)
        {
            o[kv.Key] = kv.Value;
        }
        d[key] = o;
    }

    /// <summary>common_user_data (PROTOCOL.md §3) as this user stands now.</summary>
    public JsonObject CommonUserData(GameServer server, string path)
    {
        JsonObject d = (JsonObject)defaults.DeepClone();
        d["last_name"] = LastName;
        d["first_name"] = FirstName;
        d["nickname"] = Nickname;
        d["birthday"] = Birthday;
        // The client counts the day's bonuses up from the balance before them.
        d["free_point"] = FreePoint - UncountedBonuses.Sum(b => b[1]);
        d["charge_point"] = ChargePoint;
        d["heart"] = FreeHeart - UncountedBonuses.Sum(b => b[2]);
        d["charge_heart"] = ChargeHeart;
        d["now_datetime"] = GameServer.Now();
        d["u_tutorial"] = new JsonArray(Tutorials.Select(t => (JsonNode)new JsonObject { ["display_flag"] = t[0], ["title_id"] = t[1], ["tutorial_id"] = t[2] }).ToArray());
        if (VoteTutorials.Count > 0)
        {
            d["u_vote_tutorial"] = new JsonArray(VoteTutorials.Select(t => (JsonNode)new JsonObject { ["m_vote_id"] = t[0], ["tutorial_type"] = t[1] }).ToArray());
        }
        if (PushNotices.Count > 0)
        {
            d["u_push_notice_list"] = new JsonArray(PushNotices.Select(t => (JsonNode)new JsonObject { ["m_push_notice_type_id"] = t[0], ["title_id"] = t[1], ["ignore_push_flag"] = t[2] }).ToArray());
        }
        JsonArray purchased = d["purchase_gstory_list"] as JsonArray ?? new JsonArray();
        foreach (int g in PurchasedGstories)
        {
            purchased.Add(g);
        }
        d["purchase_gstory_list"] = purchased;
        // A story bought is no longer on sale.
        if (d["time_sale_list"] is JsonArray sales)
        {
            foreach (JsonNode sale in sales.Where(x => PurchasedGstories.Contains((int)x["gstory_id"])).ToList())
            {
                sales.Remove(sale);
            }
        }
        AddEntries(d, "title_favorite_list", TitleFavorites.Where(x => x.Value == 1));
        AddEntries(d, "title_continue", TitleContinue);
        AddEntries(d, "title_continue_gstory", TitleContinueGstory);
        AddEntries(d, "gstory_continue", GstoryContinue);
        // The chapter to continue with is played in its own mode: chat and comic chapters by their story type.
        AddEntries(d, "gstory_continue_chapter_story_type", GstoryContinue.Where(x => ContinueStoryType.ContainsKey(x.Value.ToString())).Select(kv => new KeyValuePair<string, int>(kv.Key, ContinueStoryType[kv.Value.ToString()])));
        // A title's continue entry has both its story types (the title page reads them for every title read on):
        // the chapter's own (0 when a plain chapter), and the kind of story (0: a story of the title, no special one).
        JsonObject tct = d["title_continue_chapter_story_type"] as JsonObject ?? new JsonObject();
        JsonObject tst = d["title_continue_story_type"] as JsonObject ?? new JsonObject();
        foreach (var kv in TitleContinue)
        {
            int type;
            tct[kv.Key] = ContinueStoryType.TryGetValue(kv.Value.ToString(), out type) ? type : 0;
            tst[kv.Key] = 0;
        }
        d["title_continue_chapter_story_type"] = tct;
        d["title_continue_story_type"] = tst;
        JsonArray subs = d["enable_subscription"] as JsonArray ?? new JsonArray();
        foreach (string s in Subscriptions)
        {
            subs.Add(s);
        }
        d["enable_subscription"] = subs;
        d["subscription_continued_months"] = SubscriptionMonths;
        d["new_subscription_continued_months"] = NewSubscriptionMonths;
        d["roulette_remaining_count"] = RouletteLeft();
        d["member_story_ticket"] = MemberStoryTickets;
        // A reading ticket (or beginner ticket) past its limit_time has run out (status 2): the client tells the user
        // at Home's start. It is reported until the user has been told (ForgetToldTickets); then null, as for no ticket.
        foreach (JsonObject ticket in new[] { UnlimitedTicket, UsedBeginnerTicket })
        {
            if (ticket != null && (int)ticket["ticket_use_status"] == 1 && ticket["limit_time"] != null
                && DateTime.Parse(ticket["limit_time"].ToString(), System.Globalization.CultureInfo.InvariantCulture) <= DateTime.Now)
            {
                ticket["ticket_use_status"] = 2;
            }
            if (ticket != null && (int)ticket["ticket_use_status"] == 2)
            {
                // A log's reply comes after the screen that sent it has read the ticket: it tells a story detail nothing.
                if (path != "/api/log_call_api.php" && path != "/api/event_log_api.php") ticket["_reported"] = true;
                if (path == "/api/home_common_api.php") ticket["_home"] = true;
                if (path == "/api/get_mypage_api.php") ticket["_mypage"] = true;
            }
        }
        d["unlimited_ticket_info"] = TicketReply(UnlimitedTicket);
        d["used_beginner_ticket_data"] = TicketReply(UsedBeginnerTicket);
        d["password_regist_flag"] = !string.IsNullOrEmpty(Password);
        return d;
    }
}
