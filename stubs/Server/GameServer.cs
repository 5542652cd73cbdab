// Stand-in for the game's server: HTTP on loopback answering the client's API paths from data/ and serving content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;

/// <summary>One request as the server received it (for tests).</summary>
public class ReceivedRequest
{
    public string Method;
    public string Path;
    public Dictionary<string, string> Form = new Dictionary<string, string>();
    public Dictionary<string, string> Query = new Dictionary<string, string>();

    public string Param(string name)
    {
        string v;
        if (Form.TryGetValue(name, out v)) return v;
        if (Query.TryGetValue(name, out v)) return v;
        return null;
    }

    public override string ToString()
    {
        return Method + " " + Path + " " + string.Join("&", Form.Select(p => p.Key + "=" + p.Value));
    }
}

/// <summary>An API error answered as error_status/error_message (PROTOCOL.md §1.3).</summary>
internal class ApiErrorException : Exception
{
    public int Code;

    public ApiErrorException(int code, string message) : base(message)
    {
        Code = code;
    }
}

/// <summary>
/// The game server stand-in. Every *.php path answers {"result":true,"error_status":0,"error_message":"","data":{...}}
/// where data is the path's JSON file (data/api/x.json for /api/x.php, data/x.json for /x.php), or the answer of a
/// computed handler, merged with the common parts (config_data, common_user_data, last_base_time_u, renew_data_flag;
/// common_master_data on top_api). In data files "{BASE}" stands for this server's base URL, "{NOW}" for the current
/// time and "{TOMORROW}" for next midnight. Anything else is content: story scripts, DLC files, blank images and sounds.
/// </summary>
public partial class GameServer : IDisposable
{
    public readonly int Port;
    public readonly string DataDir;
    public readonly string BaseUrl;
    public TextWriter Log = Console.Out;

    /// <summary>Every request received, in order (lock it while reading from another thread).</summary>
    public readonly List<ReceivedRequest> Received = new List<ReceivedRequest>();

    /// <summary>Users by the uid the client sends (dlap_uid = Encode(numeric id)).</summary>
    public readonly Dictionary<string, UserState> Users = new Dictionary<string, UserState>();

    /// <summary>Fixed at start-up; echoed by the client as last_renew_data_time.</summary>
    public readonly int LastBaseTime;

    readonly Dictionary<string, JsonNode> files = new Dictionary<string, JsonNode>();
    readonly Dictionary<string, byte[]> scripts = new Dictionary<string, byte[]>();
    readonly Dictionary<string, XDocument> storyXml = new Dictionary<string, XDocument>();   // the scripts' XML, read for the choices' prices
    readonly Dictionary<string, Func<Call, JsonNode>> handlers = new Dictionary<string, Func<Call, JsonNode>>();
    readonly object sync = new object();
    HttpListener listener;
    Thread thread;
    int nextUserId = 1000;

    public GameServer(int port, string dataDir = null)
    {
        Port = port;
        DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
        BaseUrl = "http://127.0.0.1:" + port + "/";
        LastBaseTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        RegisterHandlers();
    }

    /// <summary>A loopback port free right now (for tests).</summary>
    public static int FreePort()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Start()
    {
        LoadData();
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        thread = new Thread(Loop);
        thread.IsBackground = true;
        thread.Name = "GameServer";
        thread.Start();
    }

    public void Stop()
    {
        if (listener != null)
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            listener = null;
        }
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>The requests received on a path so far.</summary>
    public List<ReceivedRequest> ReceivedOn(string path)
    {
        lock (Received)
        {
            return Received.Where(r => r.Path == path).ToList();
        }
    }

    /// <summary>The user registered under this client uid, or null.</summary>
    public UserState FindUser(string uid)
    {
        lock (sync)
        {
            UserState u;
            return uid != null && Users.TryGetValue(uid, out u) ? u : null;
        }
    }

    // ---------------------------------------------------------------- data

    void LoadData()
    {
        files.Clear();
        scripts.Clear();
        storyXml.Clear();
        if (!Directory.Exists(DataDir))
        {
            throw new DirectoryNotFoundException("server data folder not found: " + DataDir);
        }
        foreach (string file in Directory.GetFiles(DataDir, "*.json", SearchOption.AllDirectories))
        {
            string key = Path.GetRelativePath(DataDir, file).Replace('\\', '/');
            key = key.Substring(0, key.Length - ".json".Length);
            try
            {
                files[key] = JsonNode.Parse(File.ReadAllText(file), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            }
            catch (JsonException e)
            {
                throw new InvalidDataException("bad JSON in " + file + ": " + e.Message, e);
            }
        }
        string storyDir = Path.Combine(DataDir, "stories");
        if (Directory.Exists(storyDir))
        {
            foreach (string file in Directory.GetFiles(storyDir, "*.xml"))
            {
                string id = Path.GetFileNameWithoutExtension(file);
                string xml = File.ReadAllText(file);
                scripts[id] = ScriptPackage.Build(id, xml);
                storyXml[id] = XDocument.Parse(xml);
            }
        }
        BuildDlcList();
    }

    /// <summary>A copy of data/KEY.json, or null.</summary>
    public JsonNode DataFile(string key)
    {
        JsonNode n;
        return files.TryGetValue(key, out n) && n != null ? n.DeepClone() : null;
    }

    /// <summary>
    /// data/KEY.json as the answer to this call. A file of the form {"_by":"param" or ["p1","p2"], "_entries":{id:{...}},
    /// "_common":{...}, "_default":"id"} answers the entry named by the first request parameter that has one (the
    /// title, story, item... asked for), laid over _common. With "_match":["p1",...] instead, the first entry whose
    /// field p1 equals the request parameter p1 (then p2...) is answered.
    /// </summary>
    JsonNode Lookup(string key, Call call)
    {
        JsonNode node = DataFile(key);
        JsonObject obj = node as JsonObject;
        if (obj == null || (!obj.ContainsKey("_by") && !obj.ContainsKey("_match")))
        {
            return node;
        }
        JsonObject entries = obj["_entries"] as JsonObject ?? new JsonObject();
        JsonNode found = null;
        foreach (string name in Names(obj["_by"]))
        {
            string v = call.Param(name);
            if (v != null && entries.ContainsKey(v.Trim()))
            {
                found = entries[v.Trim()];
                break;
            }
        }
        // "_match": ["p1","p2"]: the first entry whose field p1 equals the request's p1, else p2...
        foreach (string name in Names(obj["_match"]))
        {
            if (found != null) break;
            string v = call.Param(name);
            if (string.IsNullOrEmpty(v) || v == "0") continue;
            found = entries.Select(e => e.Value).FirstOrDefault(e => e is JsonObject eo && eo[name] != null && eo[name].ToString() == v.Trim());
        }
        if (found == null && obj["_default"] != null)
        {
            found = entries[obj["_default"].ToString()];
        }
        JsonObject result = obj["_common"] is JsonObject common ? (JsonObject)common.DeepClone() : new JsonObject();
        if (found is JsonObject fo)
        {
            Merge(result, (JsonObject)fo.DeepClone());
        }
        else if (found != null)
        {
            return found.DeepClone();
        }
        return result;
    }

    static List<string> Names(JsonNode n)
    {
        List<string> names = new List<string>();
        if (n is JsonArray arr)
        {
            names.AddRange(arr.Select(x => (string)x));
        }
        else if (n != null)
        {
            names.Add((string)n);
        }
        return names;
    }

    /// <summary>Entries of a keyed file (its _entries, or the file itself).</summary>
    JsonObject Entries(string key)
    {
        JsonObject o = DataFile(key) as JsonObject;
        if (o == null) return new JsonObject();
        return o.ContainsKey("_entries") ? (JsonObject)o["_entries"] : o;
    }

    static void Merge(JsonObject into, JsonObject from)
    {
        foreach (var kv in from.ToList())
        {
            from.Remove(kv.Key);
            into[kv.Key] = kv.Value;
        }
    }

    // ---------------------------------------------------------------- HTTP

    void Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                HttpListener l = listener;
                if (l == null) return;
                ctx = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(ctx);
            }
            catch (Exception e)
            {
                WriteLog("ERROR " + ctx.Request.Url.AbsolutePath + " " + e);
                try
                {
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }
    }

    void WriteLog(string line)
    {
        TextWriter w = Log;
        if (w != null)
        {
            lock (w)
            {
                w.WriteLine("[server] " + line);
                w.Flush();
            }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        ReceivedRequest rec = new ReceivedRequest();
        rec.Method = req.HttpMethod;
        rec.Path = req.Url.AbsolutePath;
        ParseQuery(req.Url.Query, rec.Query);
        if (req.HasEntityBody)
        {
            string body;
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = r.ReadToEnd();
            }
            ParseQuery(body, rec.Form);
        }
        lock (Received)
        {
            Received.Add(rec);
        }

        byte[] bytes;
        string type;
        int status = 200;
        if (rec.Path.StartsWith("/webview/", StringComparison.Ordinal) && rec.Path.EndsWith(".php", StringComparison.Ordinal))
        {
            bytes = Encoding.UTF8.GetBytes(WebPage(rec));
            type = "text/html; charset=utf-8";
        }
        else if (rec.Path.EndsWith(".php", StringComparison.Ordinal))
        {
            bytes = Encoding.UTF8.GetBytes(rec.Path.StartsWith("/lead/") ? LeadLinks(rec) : Api(rec));
            type = "application/json; charset=utf-8";
        }
        else
        {
            bytes = Content(rec.Path, out type);
            if (bytes == null)
            {
                status = 404;
                bytes = new byte[0];
                type = "text/plain";
            }
        }
        WriteLog(rec.Method + " " + rec.Path + (rec.Form.Count > 0 ? " " + string.Join("&", rec.Form.Select(p => p.Key + "=" + Short(p.Value))) : "") + " -> " + status + " " + bytes.Length + "b");
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    static string Short(string s)
    {
        return s.Length > 60 ? s.Substring(0, 60) + "…" : s;
    }

    static void ParseQuery(string text, Dictionary<string, string> into)
    {
        if (string.IsNullOrEmpty(text)) return;
        if (text.StartsWith("?")) text = text.Substring(1);
        foreach (string part in text.Split('&'))
        {
            if (part.Length == 0) continue;
            int eq = part.IndexOf('=');
            string k = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
            string v = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
            into[k] = v;
        }
    }

    string Api(ReceivedRequest rec)
    {
        JsonObject envelope = new JsonObject();
        lock (sync)
        {
            Call call = new Call(this, rec);
            JsonNode payload;
            try
            {
                CheckForcedError(call);
                FindUser(call.Param("dlap_uid"))?.ForgetToldTickets(rec.Path, call.Param("action"));
                FindUser(call.Param("dlap_uid"))?.CountShownBonuses(rec.Path, call.Param("action"), call.Param("popup"));
                Func<Call, JsonNode> h;
                if (handlers.TryGetValue(rec.Path, out h))
                {
                    payload = h(call);
                }
                else
                {
                    payload = Lookup(rec.Path.TrimStart('/').Substring(0, rec.Path.Length - 1 - ".php".Length), call);
                }
                if (payload == null)
                {
                    payload = new JsonObject();
                }
                if (payload is JsonObject po && (rec.Path.StartsWith("/api/") || rec.Path == "/purchase_aos_api.php"))
                {
                    if (TakeForced(forcedRenews, rec.Path) != null)
                    {
                        po["renew_data_flag"] = true;
                    }
                    AddCommon(call, po);
                }
                envelope["result"] = true;
                envelope["error_status"] = 0;
                envelope["error_message"] = "";
                envelope["data"] = payload;
                UserState caller = FindUser(call.Param("dlap_uid"));
                if (caller != null && (rec.Path == "/api/home_recommend_api.php" || rec.Path == "/api/user_api.php"))
                {
                    // Home has taken its start-up data (it asks for recommendations next), or the app started again.
                    caller.HomeBonusReply = null;
                }
            }
            catch (ApiErrorException e)
            {
                envelope["result"] = false;
                envelope["error_status"] = e.Code;
                envelope["error_message"] = e.Message;
                envelope["data"] = new JsonObject();
            }
        }
        return envelope.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping })
            .Replace("{BASE}/", BaseUrl).Replace("{BASE}", BaseUrl.TrimEnd('/'))
            .Replace("{NOW}", Now()).Replace("{TOMORROW}", DateTime.Now.Date.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"));
    }

    // ---------------------------------------------------------------- forced errors

    /// <summary>An answer forced on a path for its next calls.</summary>
    class Forced
    {
        public int Code;
        public int Times;
        public string Message;
    }

    readonly Dictionary<string, Forced> forcedErrors = new Dictionary<string, Forced>();
    readonly Dictionary<string, Forced> forcedRenews = new Dictionary<string, Forced>();

    /// <summary>
    /// The next TIMES calls on PATH answer error_status CODE (code 0 clears it): 7000 maintenance, 7001 partial
    /// maintenance, 8000 forced update, 1003 transferred, 1004 account deleted (the caller's account is then deleted
    /// until it is restored), any other an API error. The message defaults to a plain one for maintenance.
    /// </summary>
    public void ForceError(string path, int code, int times = 1, string message = null)
    {
        lock (sync)
        {
            forcedErrors.Remove(path);
            if (code != 0 && times > 0)
            {
                forcedErrors[path] = new Forced { Code = code, Times = times, Message = message };
            }
        }
    }

    /// <summary>The next TIMES replies on PATH (an /api/ path) carry renew_data_flag true.</summary>
    public void ForceRenew(string path, int times = 1)
    {
        lock (sync)
        {
            forcedRenews.Remove(path);
            if (times > 0)
            {
                forcedRenews[path] = new Forced { Times = times };
            }
        }
    }

    static Forced TakeForced(Dictionary<string, Forced> forced, string path)
    {
        Forced f;
        if (!forced.TryGetValue(path, out f))
        {
            return null;
        }
        if (--f.Times <= 0)
        {
            forced.Remove(path);
        }
        return f;
    }

    /// <summary>Throws the error forced on this call's path, 1004 for a deleted account's game API calls, or 1003 for another device's token.</summary>
    void CheckForcedError(Call call)
    {
        Forced f = TakeForced(forcedErrors, call.Path);
        if (f != null)
        {
            if (f.Code == 1004)
            {
                call.User.Deleted = true;
            }
            string message = f.Message;
            if (message == null)
            {
                message = f.Code == 7000 ? "The server is under maintenance. Please try again in a moment."
                    : f.Code == 7001 ? "This part of the app is under maintenance. Please try again later."
                    : "";
            }
            throw new ApiErrorException(f.Code, message);
        }
        UserState u = FindUser(call.Param("dlap_uid"));
        if (u != null && u.Deleted && call.Path.StartsWith("/api/") && call.Path != "/api/get_user_restore_info_api.php" && call.Path != "/api/user_restore_api.php")
        {
            throw new ApiErrorException(1004, "");
        }
        // An install token that is not the user's current one comes from a device the account has moved away from
        // (user_transfer_api renews it): 1003.
        string token = call.Param("install_token");
        if (u != null && !string.IsNullOrEmpty(token) && token != u.InstallToken)
        {
            throw new ApiErrorException(1003, "");
        }
    }

    /// <summary>m_function_l_id -> enable_flag laid over common_master_data's on top_api (a feature turned off or on).</summary>
    public readonly Dictionary<int, int> FunctionFlags = new Dictionary<int, int>();

    /// <summary>The parts every game API reply carries (PROTOCOL.md §3).</summary>
    void AddCommon(Call call, JsonObject payload)
    {
        if (call.Path == "/api/top_api.php")
        {
            JsonObject master = DataFile("common/common_master_data") as JsonObject ?? new JsonObject();
            lock (FunctionFlags)
            {
                foreach (JsonNode f in master["m_function_l"] as JsonArray ?? new JsonArray())
                {
                    int flag;
                    if (FunctionFlags.TryGetValue((int)f["m_function_l_id"], out flag)) f["enable_flag"] = flag;
                }
            }
            payload["common_master_data"] = master;
        }
        JsonObject config = DataFile("common/config_data") as JsonObject ?? new JsonObject();
        JsonObject other = config["other"] as JsonObject;
        if (other == null)
        {
            other = new JsonObject();
            config["other"] = other;
        }
        other["src_domain"] = BaseUrl;
        if (payload["config_data"] is JsonObject own)
        {
            Merge(config, own);
        }
        payload["config_data"] = config;

        JsonObject user = call.User.CommonUserData(this, call.Path);
        // The chapter each title's reading goes on from, by name (Home's "continue" panel shows it).
        JsonObject continueNames = new JsonObject();
        foreach (var kv in call.User.TitleContinue)
        {
            JsonObject e = Entries("api/get_script_api")[kv.Value.ToString()] as JsonObject;
            JsonNode name = e != null ? StoryNames(e)["chapter_name"] : null;
            if (name != null) continueNames[kv.Key] = name.DeepClone();
        }
        user["title_continue_name"] = continueNames;
        // The profile (names, nickname, birthday) comes with the loads of the user's data and with the calls that
        // save it: the profile form writes UserDao ahead of the confirmed save and reads it back for the save itself.
        if (call.Path != "/api/user_api.php" && call.Path != "/api/top_api.php" && call.Path != "/api/home_common_api.php"
            && call.Path != "/api/post_profile_api.php" && call.Path != "/api/profile_edit_api.php")
        {
            foreach (string k in new[] { "last_name", "first_name", "nickname", "birthday" })
            {
                user.Remove(k);
            }
        }
        if (payload["common_user_data"] is JsonObject ownUser)
        {
            Merge(user, ownUser);
        }
        payload["common_user_data"] = user;
        if (call.Path == "/api/story_end_next_detail_api.php")
        {
            // StoryEndNextDetailDao reads every top-level value as an object: no scalars here.
            return;
        }
        if (!payload.ContainsKey("renew_data_flag"))
        {
            payload["renew_data_flag"] = false;
        }
        payload["last_base_time_u"] = LastBaseTime;
    }

    // ---------------------------------------------------------------- users

    internal UserState UserFor(string uid, string installToken)
    {
        if (string.IsNullOrEmpty(uid))
        {
            uid = "anonymous";
        }
        UserState u;
        if (!Users.TryGetValue(uid, out u))
        {
            // An uid this server did not issue (e.g. after a restart) gets a fresh account under that uid, with the
            // install token its device sends.
            u = NewUser(uid);
            if (!string.IsNullOrEmpty(installToken))
            {
                u.InstallToken = installToken;
            }
        }
        return u;
    }

    internal UserState NewUser(string uid = null)
    {
        int id;
        if (uid == null)
        {
            id = ++nextUserId;
            uid = Encode(id.ToString());
        }
        else if (int.TryParse(Decode(uid), out id))
        {
            // keep the id the client's uid encodes when it decodes to a number; new ids go on past it
            nextUserId = Math.Max(nextUserId, id);
        }
        else
        {
            id = ++nextUserId;
        }
        UserState u = new UserState(id, uid, DataFile("common/common_user_data") as JsonObject ?? new JsonObject());
        Users[uid] = u;
        return u;
    }

    /// <summary>EncryptUtility's rule: lowercase hex of the UTF-8 bytes.</summary>
    public static string Encode(string s)
    {
        return Convert.ToHexString(Encoding.UTF8.GetBytes(s)).ToLowerInvariant();
    }

    public static string Decode(string hex)
    {
        try
        {
            return Encoding.UTF8.GetString(Convert.FromHexString(hex));
        }
        catch (FormatException)
        {
            return null;
        }
    }

    public static string Now()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public static int UnixNow()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>One API call: the request, its user, and helpers to read parameters.</summary>
    public class Call
    {
        public readonly GameServer Server;
        public readonly ReceivedRequest Request;
        public readonly string Path;
        UserState user;

        public Call(GameServer server, ReceivedRequest request)
        {
            Server = server;
            Request = request;
            Path = request.Path;
        }

        public UserState User
        {
            get
            {
                if (user == null)
                {
                    user = Server.UserFor(Param("dlap_uid") ?? Param("uid"), Param("install_token"));
                }
                return user;
            }
        }

        public string Param(string name)
        {
            return Request.Param(name);
        }

        public int Int(string name, int def = 0)
        {
            string v = Param(name);
            double d;
            if (v != null && double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                return (int)d;
            }
            return def;
        }

        /// <summary>A list parameter: JSON text ("[1,2]") or comma separated.</summary>
        public List<string> List(string name)
        {
            string v = Param(name);
            List<string> list = new List<string>();
            if (string.IsNullOrEmpty(v)) return list;
            v = v.Trim();
            if (v.StartsWith("["))
            {
                try
                {
                    foreach (JsonNode n in JsonNode.Parse(v).AsArray())
                    {
                        if (n != null) list.Add(n.ToString());
                    }
                    return list;
                }
                catch (JsonException) { }
            }
            list.AddRange(v.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0));
            return list;
        }
    }
}
