// Stands in for the game's server, which is not rebuilt: a plain HTTP program on 127.0.0.1 answering the
// endpoints BarangayDataHandler calls, in the shapes it parses. It keeps the players (profile, game data,
// inventory, level progress) in memory, or in a JSON file when one is named; the shop and level lists are the
// game's own Resources JSON; the version it answers is its own setting.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    /// <summary>A player as the server keeps it.</summary>
    public sealed class PlayerRecord
    {
        public int PlayerId { get; set; }
        public string AuthToken { get; set; } = "";
        public string DeviceId { get; set; } = "";
        public string Version { get; set; } = "";
        public string Status { get; set; } = "active";
        /// <summary>The profile strings (first_name, ..., profile_photo).</summary>
        public Dictionary<string, string> Profile { get; set; } = new Dictionary<string, string>();
        /// <summary>The game data (stats, energy, purse, ball), empty until the game first posts it.</summary>
        public Dictionary<string, int> Game { get; set; } = new Dictionary<string, int>();
        public List<InventoryItem> Inventory { get; set; } = new List<InventoryItem>();
        /// <summary>Level progress by level name.</summary>
        public Dictionary<string, LevelProgress> Levels { get; set; } = new Dictionary<string, LevelProgress>();
    }

    public sealed class InventoryItem
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public int Quantity { get; set; }
    }

    public sealed class LevelProgress
    {
        public string LevelName { get; set; }
        public bool IsFirstPlay { get; set; }
        /// <summary>The level's Status name (Locked, Unlocked, OneStar...).</summary>
        public string Status { get; set; }
        public int TotalWin { get; set; }
        public int TotalLoss { get; set; }
        public int TotalMatch { get; set; }
    }

    public sealed class Server : IDisposable
    {
        private static readonly string[] ProfileKeys = { "first_name", "last_name", "nick_name", "email", "fb_id", "google_id", "apple_id", "profile_photo" };
        private static readonly string[] GameKeys = { "dribbling_stats", "shooting_stats", "dunking_stats", "defense_stats", "movement_speed", "energy", "max_energy", "cash", "pearls", "ball_equiped" };
        /// <summary>The ways to log in, in the order looked at.</summary>
        private static readonly string[] LoginKeys = { "player_id", "fb_id", "google_id", "apple_id", "email" };
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

        private readonly HttpListener listener = new HttpListener();
        private readonly string version;
        private readonly string dataFile;
        private readonly TextWriter log;
        private readonly string softShop, hardShop, levelList;
        private readonly Dictionary<int, string> shopNames, levelNames;
        private readonly List<InventoryItem> defaultInventory;
        private readonly Dictionary<int, PlayerRecord> players = new Dictionary<int, PlayerRecord>();

        /// <param name="dataFile">where the players are kept (loaded if it exists); null keeps them in memory</param>
        /// <param name="resources">the folder holding Shop/ and LevelData/; default the program's Resources</param>
        public Server(int port, string version, string dataFile = null, TextWriter log = null, string resources = null)
        {
            Port = port;
            this.version = version;
            this.dataFile = dataFile;
            this.log = log ?? TextWriter.Null;
            resources = resources ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            softShop = File.ReadAllText(Path.Combine(resources, "Shop", "ShopDataDefault.json"));
            hardShop = File.ReadAllText(Path.Combine(resources, "Shop", "HardShopDataDefault.json"));
            levelList = File.ReadAllText(Path.Combine(resources, "LevelData", "DefaultLevelData.json"));
            shopNames = Rows(softShop).ToDictionary(r => r.GetProperty("item_id").GetInt32(), r => r.GetProperty("item_name").GetString());
            levelNames = Rows(levelList).ToDictionary(r => r.GetProperty("level_id").GetInt32(), r => r.GetProperty("level_name").GetString());
            defaultInventory = Rows(File.ReadAllText(Path.Combine(resources, "Shop", "DefaultInventory.json")))
                .Select(r => new InventoryItem { ItemId = r.GetProperty("item_id").GetInt32(), ItemName = r.GetProperty("item_name").GetString(), Quantity = 1 }).ToList();
            if (dataFile != null && File.Exists(dataFile))
            {
                foreach (PlayerRecord player in JsonSerializer.Deserialize<List<PlayerRecord>>(File.ReadAllText(dataFile), Json))
                {
                    players[player.PlayerId] = player;
                }
            }
        }

        public int Port { get; }
        public string Address { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>A copy of the player the server keeps, or null.</summary>
        public PlayerRecord Find(int playerId)
        {
            lock (players)
            {
                return players.TryGetValue(playerId, out PlayerRecord player) ? JsonSerializer.Deserialize<PlayerRecord>(JsonSerializer.Serialize(player, Json), Json) : null;
            }
        }

        public int PlayerCount { get { lock (players) { return players.Count; } } }

        public void Start()
        {
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() { listener.Close(); }

        private static IEnumerable<JsonElement> Rows(string json)
        {
            return JsonDocument.Parse(json).RootElement.GetProperty("data").EnumerateArray().ToList();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                try { Handle(context); }
                catch (Exception e) { log.WriteLine(e); context.Response.Abort(); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = new NameValueCollection(request.QueryString);
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            int status = 200;
            string answer;
            lock (players)
            {
                answer = Answer((request.HttpMethod + " " + request.Url.AbsolutePath.TrimEnd('/')).TrimEnd(), fields, ref status);
            }
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            log.WriteLine("[server] {0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, status);
        }

        private static string Data(object data) { return JsonSerializer.Serialize(new { data }, Json); }

        private static string Error(ref int status, int code, string message)
        {
            status = code;
            return JsonSerializer.Serialize(new { error = message }, Json);
        }

        private static int Number(NameValueCollection fields, string key, int otherwise = 0)
        {
            return int.TryParse(fields[key], out int n) ? n : otherwise;
        }

        private string Answer(string route, NameValueCollection fields, ref int status)
        {
            switch (route)
            {
                case "GET": return Data("ok");  // the connection probe
                case "GET /api/v1/version": return Data(version);
                case "GET /api/v1/shop/soft": return softShop;
                case "GET /api/v1/shop/hard": return hardShop;
                case "GET /api/v1/level": return levelList;
                case "GET /api/v1/player/login": return Login(fields, ref status);
                case "POST /api/v1/player/register":
                    if (fields["player_id"] == null) { return Register(fields); }
                    break;
                case "GET /api/v1/player":
                case "GET /api/v1/player/game":
                case "GET /api/v1/player/level":
                case "GET /api/v1/inventory":
                case "POST /api/v1/player/game/update":
                case "POST /api/v1/player/level/update":
                case "POST /api/v1/inventory/update":
                    break;
                default: return Error(ref status, 404, "no such endpoint: " + route);
            }

            if (!players.TryGetValue(Number(fields, "player_id", -1), out PlayerRecord player))
            {
                return Error(ref status, 404, "no player " + fields["player_id"]);
            }
            switch (route)
            {
                case "GET /api/v1/player": return Data(player.Profile);
                case "GET /api/v1/player/game": return Data(player.Game);
                case "GET /api/v1/player/level": return Data(player.Levels.Values);
                case "GET /api/v1/inventory": return Data(player.Inventory);
                case "POST /api/v1/player/register":
                    foreach (string key in ProfileKeys.Concat(new[] { "version", "status" }).Where(k => fields[k] != null))
                    {
                        if (key == "version") { player.Version = fields[key]; }
                        else if (key == "status") { player.Status = fields[key]; }
                        else { player.Profile[key] = fields[key]; }
                    }
                    Save();
                    return Data(new { player.PlayerId });
                case "POST /api/v1/player/game/update":
                    foreach (string key in GameKeys.Where(k => int.TryParse(fields[k], out _)))
                    {
                        player.Game[key] = Number(fields, key);
                    }
                    Save();
                    return Data(player.Game);
                case "POST /api/v1/player/level/update":
                    if (!levelNames.TryGetValue(Number(fields, "level_id"), out string levelName))
                    {
                        return Error(ref status, 404, "no level " + fields["level_id"]);
                    }
                    LevelProgress level = new LevelProgress
                    {
                        LevelName = levelName,
                        IsFirstPlay = bool.TryParse(fields["is_first_play"], out bool first) && first,
                        Status = fields["status"] ?? "Locked",
                        TotalWin = Number(fields, "total_win"),
                        TotalLoss = Number(fields, "total_loss"),
                        TotalMatch = Number(fields, "total_match"),
                    };
                    player.Levels[levelName] = level;
                    Save();
                    return Data(level);
                default: // POST /api/v1/inventory/update
                    int itemId = Number(fields, "item_id");
                    if (!shopNames.TryGetValue(itemId, out string itemName))
                    {
                        return Error(ref status, 404, "no item " + fields["item_id"]);
                    }
                    InventoryItem item = player.Inventory.FirstOrDefault(i => i.ItemId == itemId);
                    if (item == null)
                    {
                        player.Inventory.Add(item = new InventoryItem { ItemId = itemId, ItemName = itemName });
                    }
                    item.Quantity += Number(fields, "quantity", 1);
                    Save();
                    return Data(player.Inventory);
            }
        }

        /// <summary>By player id, else by a sign-in id or email the profile holds; a new token each time.</summary>
        private string Login(NameValueCollection fields, ref int status)
        {
            string key = LoginKeys.FirstOrDefault(k => !string.IsNullOrEmpty(fields[k]));
            PlayerRecord player = key == null ? null
                : key == "player_id" ? players.GetValueOrDefault(Number(fields, key, -1))
                : players.Values.FirstOrDefault(p => p.Profile.GetValueOrDefault(key) == fields[key]);
            if (player == null)
            {
                return Error(ref status, 404, "no player to log in");
            }
            player.AuthToken = Guid.NewGuid().ToString("N");
            Save();
            return Data(new { player.PlayerId, player.AuthToken });
        }

        /// <summary>A new player with an empty profile, the default inventory, no game data and no level progress.</summary>
        private string Register(NameValueCollection fields)
        {
            PlayerRecord player = new PlayerRecord
            {
                PlayerId = players.Count == 0 ? 1 : players.Keys.Max() + 1,
                DeviceId = fields["device_id"] ?? "",
                Inventory = defaultInventory.Select(i => new InventoryItem { ItemId = i.ItemId, ItemName = i.ItemName, Quantity = i.Quantity }).ToList(),
            };
            foreach (string key in ProfileKeys) { player.Profile[key] = ""; }
            players[player.PlayerId] = player;
            Save();
            return Data(new { player.PlayerId });
        }

        private void Save()
        {
            if (dataFile != null)
            {
                File.WriteAllText(dataFile, JsonSerializer.Serialize(players.Values, Json));
            }
        }
    }
}
