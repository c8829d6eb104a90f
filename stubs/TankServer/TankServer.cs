// A plain stand-in of the game server, which can't be had here: players live in memory, starting from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class TankServer
{
    static readonly string[] ROLE_KEYS = { "nickName", "avatar", "coin", "cash", "lastSpRecover", "dailyOLRewardTime", "sp", "recSpCount",
        "tankID", "stage", "endlessMaxLevel", "friendPoint", "firstReward", "totalReward", "guideStep",
        "_tanks", "_wingmans", "_equips", "_props", "_supplys" };
    // parts of the body each method needs: method~playerID~sessionID~args (login: login~account~password)
    static readonly Dictionary<string, int> PARTS = new Dictionary<string, int> {
        { "login", 3 }, { "role_getInfo", 3 }, { "pay_getInfo", 3 }, { "notice_get", 3 }, { "friend_list", 3 },
        { "endlessRank_getInfo", 3 }, { "achievement_getInfo", 3 }, { "achievement_getReward", 4 }, { "360Query", 4 } };
    static readonly JsonSerializerOptions JSON_OPTIONS = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    JsonObject m_data;
    Dictionary<string, JsonObject> m_players = new Dictionary<string, JsonObject>();
    Dictionary<string, string> m_accounts = new Dictionary<string, string>();
    Dictionary<string, int> m_paid = new Dictionary<string, int>();
    HttpListener m_listener;
    object m_lock = new object();

    public string MinVersion { get; set; }
    public List<string> QueriedOrders { get; } = new List<string>();

    public TankServer(string dataFile)
    {
        m_data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
        MinVersion = (string)m_data["minVersion"] ?? "1.0.0";
    }

    public JsonObject GetPlayer(string playerID)
    {
        lock (m_lock)
            return m_players.TryGetValue(playerID, out JsonObject player) ? player : null;
    }

    public void MarkPaid(string orderID, int cash)
    {
        lock (m_lock)
            m_paid[orderID] = cash;
    }

    #region HTTP
    public void Start(int port)
    {
        m_listener = new HttpListener();
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        new Thread(Serve) { IsBackground = true, Name = "TankServer" }.Start(m_listener);
    }

    public void Stop()
    {
        if (m_listener != null)
            m_listener.Close();
        m_listener = null;
    }

    void Serve(object state)
    {
        HttpListener listener = (HttpListener)state;
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; } // closed by Stop
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject reply;
                try { reply = Handle(body, context.Request.Headers["version"]); }
                catch (Exception e) { Console.Error.WriteLine(e); reply = Global(1, null); }
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JSON_OPTIONS));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) { Console.Error.WriteLine(e.Message); }
        }
    }
    #endregion

    #region Protocol
    JsonObject Handle(string body, string version)
    {
        lock (m_lock)
        {
            if (version != null && CompareVersion(version, MinVersion) < 0)
            {
                JsonObject update = Global(4, "A new version is out, please update.");
                update["url"] = (string)m_data["updateUrl"];
                return update;
            }
            string[] parts = body.Split('~');
            if (body.Length == 0)
                return Global(1, null);
            if (!PARTS.TryGetValue(parts[0], out int need))
                return Global(2, "Unknown method: " + parts[0]);
            if (parts.Length < need || parts[1].Length == 0)
                return Global(1, null);
            if (parts[0] == "login")
                return Login(parts[1], parts[2]);
            if (!m_players.TryGetValue(parts[1], out JsonObject player) || (string)player["sessionID"] != parts[2])
                return Global(1, null);

            JsonObject reply = new JsonObject();
            switch (parts[0])
            {
                case "role_getInfo":
                    reply["configs"] = m_data["configs"].DeepClone();
                    foreach (string key in ROLE_KEYS)
                        reply[key] = player[key]?.DeepClone();
                    break;
                case "pay_getInfo":
                    reply["jumpType"] = player["jumpType"]?.DeepClone();
                    break;
                case "notice_get":
                    reply["list"] = m_data["notices"].DeepClone();
                    break;
                case "friend_list":
                    reply["friendList"] = m_data["friends"].DeepClone();
                    break;
                case "endlessRank_getInfo":
                    return EndlessRank((int)player["endlessMaxLevel"]);
                case "achievement_getInfo":
                    reply["quest"] = QuestStates(player["_quests"].AsArray());
                    reply["achievement"] = QuestStates(player["_achievements"].AsArray());
                    break;
                case "achievement_getReward":
                    return GetReward(player, parts[3]);
                case "360Query":
                    QueriedOrders.Add(parts[3]);
                    if (!m_paid.TryGetValue(parts[3], out int cash))
                        return Code(0);
                    player["cash"] = cash;
                    reply = Code(1);
                    reply["nowCash"] = cash;
                    break;
            }
            return reply;
        }
    }

    JsonObject Login(string account, string password)
    {
        if (m_accounts.TryGetValue(account, out string playerID))
        {
            if ((string)m_players[playerID]["password"] != password)
                return Global(2, "Wrong password.");
        }
        else
        {
            playerID = (10001 + m_players.Count).ToString();
            JsonObject player = m_data["newPlayer"].DeepClone().AsObject();
            player["account"] = account;
            player["password"] = password;
            player["_quests"] = m_data["quests"].DeepClone();
            player["_achievements"] = m_data["achievements"].DeepClone();
            m_players[playerID] = player;
            m_accounts[account] = playerID;
        }
        string sessionID = Guid.NewGuid().ToString("N");
        m_players[playerID]["sessionID"] = sessionID;
        return new JsonObject { ["playerID"] = playerID, ["sessionID"] = sessionID };
    }

    JsonObject EndlessRank(int level)
    {
        if (level == 0)
            return Code(1);
        List<JsonNode> board = m_data["endlessRank"].AsArray().OrderByDescending(r => (int)r["endlessMaxLevel"]).ToList();
        JsonArray list = new JsonArray();
        for (int i = 0; i < board.Count; i++)
        {
            JsonObject row = board[i].DeepClone().AsObject();
            row["rank"] = i + 1;
            list.Add(row);
        }
        JsonObject reply = Code(0);
        reply["list"] = list;
        reply["rank"] = 1 + board.Count(r => (int)r["endlessMaxLevel"] > level);
        reply["endlessMaxLevel"] = level;
        return reply;
    }

    static JsonArray QuestStates(JsonArray quests)
    {
        JsonArray states = new JsonArray();
        foreach (JsonNode q in quests)
            states.Add(new JsonObject { ["questID"] = q["questID"].DeepClone(), ["progress"] = q["progress"].DeepClone(),
                ["param"] = q["param"].DeepClone(), ["reward"] = q["reward"].DeepClone() });
        return states;
    }

    JsonObject GetReward(JsonObject player, string questID)
    {
        JsonNode quest = player["_quests"].AsArray().Concat(player["_achievements"].AsArray())
            .FirstOrDefault(q => q["questID"].ToString() == questID);
        if (quest == null || (int)quest["progress"] < (int)quest["param"])
            return Code(2);
        if ((bool)quest["reward"])
            return Code(1);
        quest["reward"] = true;
        JsonArray income = quest["income"].DeepClone().AsArray();
        foreach (JsonNode line in income)
            Grant(player, line);
        JsonObject reply = Code(0);
        reply["income"] = income;
        return reply;
    }

    static void Grant(JsonObject player, JsonNode line)
    {
        int num = (int)line["nNum"];
        switch ((int)line["nType"])
        {
            case 1: player["coin"] = (int)player["coin"] + num; break;
            case 2: player["cash"] = (int)player["cash"] + num; break;
            case 3:
                JsonArray props = player["_props"].AsArray();
                JsonNode prop = props.FirstOrDefault(p => (int)p["propID"] == (int)line["nID"]);
                if (prop == null)
                    props.Add(new JsonObject { ["propID"] = (int)line["nID"], ["num"] = num });
                else
                    prop["num"] = (int)prop["num"] + num;
                break;
        }
    }

    static JsonObject Code(int code) { return new JsonObject { ["code"] = code }; }

    static JsonObject Global(int code, string msg)
    {
        JsonObject reply = new JsonObject { ["_global_code"] = code };
        if (msg != null)
            reply["msg"] = msg;
        return reply;
    }

    // dotted versions compared part by part as numbers ("1.0.21" > "1.0.9"); missing parts count as 0
    static int CompareVersion(string a, string b)
    {
        string[] pa = a.Trim().Split('.'), pb = b.Trim().Split('.');
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            int x = 0, y = 0;
            if (i < pa.Length) int.TryParse(pa[i], out x);
            if (i < pb.Length) int.TryParse(pb[i], out y);
            if (x != y)
                return x.CompareTo(y);
        }
        return 0;
    }
    #endregion

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        TankServer server = new TankServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
        server.Start(port);
        Console.WriteLine("Tank server stand-in on http://127.0.0.1:" + port + "/ (Enter to stop)");
        if (Console.ReadLine() == null)
            Thread.Sleep(Timeout.Infinite); // stdin closed: run until killed
        server.Stop();
    }
}
