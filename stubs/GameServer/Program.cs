// Stand-in for the game server: HTTP gateway, TCP connector, users, economy, ads and purchase routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player { public long chips; public int level = 1; public long exp; public long vip; public double spent; }

    public class AwardTimeStamps
    {
        public string lastDailyAwardTimeStamp, lastHourlyAwardTimeStamp, lastStoreAwardTimeStamp, lastRatingAwardTimeStamp;
    }

    /// <summary>A user as the client's User model reads it; the ignored fields stay on the server.</summary>
    public class User
    {
        public int id;
        public string createdDateTime;
        public Player player = new Player();
        public AwardTimeStamps awardTimeStamps = new AwardTimeStamps();
        [JsonIgnore] public string facebookId = "";
    }

    public static class Program
    {
        public static readonly object Lock = new object();  // guards every piece of state below and in Game
        public static Random Rng = new Random();
        public static JObject Economy;                      // economy.json as read
        static readonly Dictionary<string, User> usersByKey = new Dictionary<string, User>();
        static readonly Dictionary<string, User> usersByToken = new Dictionary<string, User>();
        static readonly HashSet<string> transactions = new HashSet<string>();
        static int nextUserId = 1;

        public static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"); }
        public static long Cfg(string key) { return (long)Economy["server"][key]; }

        public static int Main(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine("usage: GameServer <httpPort> <connectorPort> [seed]"); return 2; }
            int httpPort = int.Parse(args[0]), connectorPort = int.Parse(args[1]);
            string seed = args.Length > 2 ? args[2] : Environment.GetEnvironmentVariable("GAMESERVER_SEED");
            if (!string.IsNullOrEmpty(seed)) Rng = new Random(int.Parse(seed));
            string period = Environment.GetEnvironmentVariable("GAMESERVER_TOURNAMENT_SECONDS");
            if (!string.IsNullOrEmpty(period)) Game.TournamentSeconds = double.Parse(period, System.Globalization.CultureInfo.InvariantCulture);
            string progressive = Environment.GetEnvironmentVariable("GAMESERVER_PROGRESSIVE_CHANCE");
            if (!string.IsNullOrEmpty(progressive)) Game.ProgressiveChance = double.Parse(progressive, System.Globalization.CultureInfo.InvariantCulture);
            string goal = Environment.GetEnvironmentVariable("GAMESERVER_CHALLENGE_GOAL");
            if (!string.IsNullOrEmpty(goal)) Game.ChallengeGoal = long.Parse(goal);
            Economy = JObject.Parse(File.ReadAllText(FindEconomy()));

            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            var tcp = new TcpListener(IPAddress.Loopback, connectorPort);
            tcp.Start();
            Console.WriteLine("GameServer listening http=" + httpPort + " connector=" + connectorPort);
            Console.Out.Flush();
            new Thread(() => ServeHttp(http, connectorPort)) { IsBackground = true }.Start();
            while (true)
            {
                var client = tcp.AcceptTcpClient();
                new Thread(() => ServeConnection(client)) { IsBackground = true }.Start();
            }
        }

        static string FindEconomy()
        {
            foreach (var dir in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.Combine(Directory.GetCurrentDirectory(), "stubs", "GameServer") })
                if (File.Exists(Path.Combine(dir, "economy.json"))) return Path.Combine(dir, "economy.json");
            throw new FileNotFoundException("economy.json");
        }

        static void ServeHttp(HttpListener http, int connectorPort)
        {
            while (true)
            {
                var ctx = http.GetContext();
                try { Answer(ctx, connectorPort); } catch (Exception e) { Console.Error.WriteLine("gateway: " + e.Message); }
            }
        }

        static void Answer(HttpListenerContext ctx, int connectorPort)
        {
            string body; int status = 200;
            if (ctx.Request.Url.AbsolutePath == "/gateway")
                body = JsonConvert.SerializeObject(new { code = 200, host = "127.0.0.1", port = connectorPort });
            else { status = 404; body = "{\"code\":404}"; }
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static bool ReadExactly(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length) { int n = s.Read(buf, got, buf.Length - got); if (n <= 0) return false; got += n; }
            return true;
        }

        static int BigEndian(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }

        /// <summary>One connection: length-prefixed frames in, [request id][JSON] frames out.</summary>
        static void ServeConnection(TcpClient client)
        {
            User user = null;
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = new byte[4];
                    while (ReadExactly(stream, head))
                    {
                        var frame = new byte[BigEndian(head, 0)];
                        if (!ReadExactly(stream, frame)) break;
                        // The frame is UTF-8 text whose first characters carry the header bytes as their codes.
                        string body = Encoding.UTF8.GetString(frame);
                        int id = (body[0] << 24) | (body[1] << 16) | (body[2] << 8) | body[3], routeLen = body[4];
                        string route = body.Substring(5, routeLen);
                        string text = body.Substring(5 + routeLen);
                        JObject reply;
                        try
                        {
                            var msg = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                            lock (Lock) reply = Handle(route, msg, ref user);
                        }
                        catch (Exception e) { reply = new JObject { ["code"] = 500, ["error"] = e.Message }; }
                        var json = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                        var output = new byte[8 + json.Length];
                        WriteBigEndian(output, 0, 4 + json.Length);
                        WriteBigEndian(output, 4, id);
                        Buffer.BlockCopy(json, 0, output, 8, json.Length);
                        stream.Write(output, 0, output.Length);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static void WriteBigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        public static JObject Ok(object fields = null)
        {
            var o = fields == null ? new JObject() : JObject.FromObject(fields);
            o.AddFirst(new JProperty("code", 200));
            return o;
        }

        public static JObject Fail(int code, string error = null)
        {
            var o = new JObject { ["code"] = code };
            if (error != null) o["error"] = error;
            return o;
        }

        static JObject Handle(string route, JObject msg, ref User user)
        {
            switch (route)
            {
                case "connector.entryHandler.login": user = Login(msg); return LoginReply(user);
                case "connector.entryHandler.tokenLogin":
                    if (!usersByToken.TryGetValue((string)msg["token"] ?? "", out var known)) return Fail(1001, "token invalid");
                    user = known; return LoginReply(user);
                case "slot.economyHandler.getEconomy":
                    return Ok(new { version = Economy["version"], economy = Economy["economy"], slotEconomy = Economy["slotEconomy"] });
            }
            if (user == null) return Fail(500, "not logged in");
            switch (route)
            {
                case "slot.slotHandler.spin": return Game.Spin(user, msg);
                case "slot.slotHandler.getProgressiveBonus": return Game.ProgressiveBonus((string)msg["slotId"]);
                case "slot.slotHandler.getChallenge": return Ok(new { result = Game.Challenge(user, (string)msg["slotId"]) });
                case "user.tournamentHandler.startPeriod": return Game.StartPeriod(user, msg);
                case "user.tournamentHandler.currentRankById": return Game.CurrentRank(user, (string)msg["tournamentId"]);
                case "user.tournamentHandler.completedRank": return Game.CompletedRank(user, (string)msg["tournamentId"]);
                case "user.awardHandler.getUserAdsAward":
                    user.player.chips += Cfg("adsAwardChips");
                    return Ok(new { awardChips = Cfg("adsAwardChips"), user });
                case "user.purchaseHandler.pbwPurchase": return Purchase(user, msg, "pbwWheel");
                case "user.purchaseHandler.bigWinPurchase": return Purchase(user, msg, "bigWinWheel");
            }
            return Fail(500, "unknown route " + route);
        }

        static User Login(JObject msg)
        {
            string fb = (string)msg["facebookId"] ?? "", device = (string)msg["deviceId"] ?? "";
            string key = fb != "" ? "fb:" + fb : device != "" ? "device:" + device : "guest:" + nextUserId;
            if (!usersByKey.TryGetValue(key, out var user))
            {
                string now = Now();
                user = new User { id = nextUserId++, createdDateTime = now, facebookId = fb };
                user.player.chips = Cfg("startChips");
                user.awardTimeStamps = new AwardTimeStamps { lastDailyAwardTimeStamp = now, lastHourlyAwardTimeStamp = now, lastStoreAwardTimeStamp = now, lastRatingAwardTimeStamp = now };
                usersByKey[key] = user;
            }
            return user;
        }

        static JObject LoginReply(User user)
        {
            string token = Guid.NewGuid().ToString("N");
            usersByToken[token] = user;
            return Ok(new { user, token });
        }

        /// <summary>
        /// Any non-empty receipt is valid; its transaction id may be used once. A slice of the
        /// economy's wheel multiplies the good's chips, on the big-win wheel the win it was offered for.
        /// </summary>
        static JObject Purchase(User user, JObject msg, string wheel)
        {
            JToken receipt = msg["receipt"];
            if (receipt != null && receipt.Type == JTokenType.String && ((string)receipt).TrimStart().StartsWith("{"))
                receipt = JObject.Parse((string)receipt);
            string tx = (receipt as JObject)?.Value<string>("TransactionID") ?? receipt?.ToString();
            if (string.IsNullOrEmpty(tx)) return Fail(6002, "UNABLE_TO_VALIDATE_PURCHASE");
            string goodId = (string)msg["goodId"] ?? "";
            var good = Economy["server"]["goods"].FirstOrDefault(g => string.Equals((string)g["id"], goodId, StringComparison.OrdinalIgnoreCase));
            if (good == null) return Fail(6004, "UNABLE_TO_MAP_ECONOMY_FROM_PURCHASE");
            if (!transactions.Add(tx)) return Fail(6003, "TRANSACTION_EXIST");
            double price = (double)good["price"];
            var slices = (JArray)Economy["economy"][wheel]["wheel"];
            JToken slice = slices[Rng.Next(slices.Count)];
            long chips = (wheel == "bigWinWheel" ? (long)msg["winChips"] : (long)good["chips"]) * (int)slice["multiplier"];
            user.player.chips += chips;
            user.player.spent += price;
            user.player.vip += (long)good["vipPoint"];
            var item = new { id = (string)good["id"], chips, price, vipPoint = (long)good["vipPoint"] };
            return Ok(new { result = new { slice, spent = price, chips }, item, user });
        }
    }
}
