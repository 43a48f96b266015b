// Stand-in for the game's server: accounts, start-up, settings, reports and payments. Not the real
// server: a plain program of its own that answers these posts from the request and the state.
//
// A player (one tvuid, found by the posted tvuid or by the device's mobileid) plays in one world at
// a time: "worldid", "race" and "seed" are those of the world the player is in; the seeds of the
// other worlds the player has a role in wait under "worlds". The state's "worlds" are the
// server's worlds (the first one is made when the state has none). What an operator sets up is
// read from the state's "settings" (nothing there means none): "helpUrls" ({"1": FAQ, "2":
// contact, "3": forum}), "rateUrl", "loadingTips", "otaCdnUrl" and "otas", "itemsGoldSell" and
// "itemsCastarSell", "broadcasts" ({id: popup}), "promoCodes" ({code: chest}), "registerRewards",
// "signUpCalendar" ({"chestsList", "dailyreward"}), "mergePlans" ({planId: {"starttime",
// "targetWorld", "sourceWorlds"}}), "gcLeaderboards" ({boardId: "might" or "title"}),
// "paymentPackages" (their product ids begin with "paymentPrefix"), "blueLightSetting" and
// "fteRewards" ({branch: {"items"}}).
// The game-data tables that downloadGds.php serves are the files of the folder gds/ beside the
// program: "<table>.json" (or "<table>_<raceId>.json" for one race) holding {"ver":..,"data":..}.
// Purchases are never paid: the stand-in cannot check a purchase with a store and refuses to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class Account {
        // Refusals of these requests (the client shows "Error.err_<code>" or the message).
        public const int NoSeed = 6001, WrongLogin = 6002, EmailTaken = 6003, HasAccount = 6004, BadValue = 6005,
            NoSuchPlayer = 6006, NoSuchWorld = 6007, NoSuchCode = 6008, CodeUsed = 6009, NoSuchTable = 6010,
            NotVerified = 6011, NoSuchOffer = 6012, NoCalendar = 6014, AlreadySigned = 6015,
            CannotClaim = 6016, NoSuchPlan = 6017, NoSuchMessage = 6018, NoSuchReplay = 6019;

        const int FirstWorld = 1, LeaderboardPageSize = 20, ReportsKept = 200;

        // The fields every post carries (UnityNet.Post), left out of the reports.
        static readonly HashSet<string> AuthFields = new HashSet<string> {
            "mobileid", "platformid", "gver", "vcs", "tvuid", "worldid", "privetor_id", "gcuid", "naid",
        };

        // The tables that the sign-in names ("check_all_gds"). The map ("3dmap") is not a table of
        // this format (the client reads its bytes), so the server offers none and the client keeps
        // its own.
        static readonly string[] GdsTables = {
            "string", "data", "campaign", "elitecampaign", "troop", "building", "mysteryChest", "gear", "gearSkill",
            "gearEnhance", "gearItemChest", "sysConfig", "allianceBoss", "jewel", "otherString", "thirdString",
            "knightSkill", "mount",
        };

        // ---- helpers ----

        static long Now => Server.Now;

        /// <summary>A number of the state, kept as a number, a numeric text or a bool; 0 for anything else.</summary>
        static long Num(JsonNode node) {
            if (node is not JsonValue v) return 0;
            switch (v.GetValueKind()) {
                case JsonValueKind.Number:
                case JsonValueKind.String:
                    string text = v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (long)d : 0;
                case JsonValueKind.True: return 1;
                default: return 0;
            }
        }

        static string Text(JsonNode node) =>
            node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

        /// <summary>The object under the key, made empty where there is none.</summary>
        static JsonObject Obj(JsonObject parent, string key) {
            if (parent[key] is not JsonObject o)
                parent[key] = o = new JsonObject();
            return o;
        }

        static JsonNode Copy(JsonNode node) => node?.DeepClone();

        static long KeyNum(string key) => long.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n) ? n : 0;

        static JsonObject Settings(Request r) => r.State["settings"] as JsonObject ?? new JsonObject();

        static JsonObject SeedOf(JsonObject player) =>
            player["seed"] as JsonObject ?? throw new Refusal(NoSeed, "the player has no role in a world yet");

        static IEnumerable<JsonObject> AllPlayers(JsonObject state) =>
            Players.All(state).Select(p => p.Value as JsonObject).Where(p => p != null);

        static JsonObject PlayerById(JsonObject state, long tvuid) => Players.All(state)[tvuid.ToString()] as JsonObject;

        static string NameOf(JsonObject player, JsonObject seed) => Text(seed?["player"]?["name"]) ?? Seed.DefaultName(player);

        static void AddItem(JsonObject seed, int itemId, long count) {
            JsonObject items = Obj(seed, "items");
            items["i" + itemId] = Num(items["i" + itemId]) + count;
        }

        /// <summary>The ids of a list of items {"i&lt;id&gt;": count}, each as many times as its count; the items go to the seed.</summary>
        static JsonObject GiveItems(JsonObject seed, JsonObject items) {
            var ids = new List<JsonNode>();
            foreach (var item in items ?? new JsonObject()) {
                int id = int.Parse(item.Key.Substring(1), CultureInfo.InvariantCulture);
                long count = Num(item.Value);
                AddItem(seed, id, count);
                for (long i = 0; i < count; i++)
                    ids.Add(id);
            }
            return Seed.Arr(ids.ToArray());
        }

        /// <summary>Gems and items of a reward ({"gems", "items", "chests"}) to the seed.</summary>
        static void GiveRewards(JsonObject seed, JsonObject rewards) {
            JsonObject player = Obj(seed, "player");
            long gems = Num(player["gems"]) + Num(rewards["gems"]);
            player["gems"] = gems.ToString();
            player["totalGems"] = gems + Num(player["worldGems"]);
            GiveItems(seed, rewards["items"] as JsonObject);
            GiveItems(seed, rewards["chests"] as JsonObject);
        }

        // ---- worlds ----

        /// <summary>The server's worlds by id; the first one is made where there is none.</summary>
        static JsonObject Worlds(JsonObject state) {
            JsonObject worlds = Obj(state, "worlds");
            if (worlds.Count == 0)
                worlds[FirstWorld.ToString()] = new JsonObject {
                    ["worldId"] = FirstWorld, ["worldName"] = "World " + FirstWorld,
                    ["createDate"] = Server.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["isTestWorld"] = false,
                };
            return worlds;
        }

        /// <summary>The player's seed in the world, or null where the player has no role there.</summary>
        static JsonObject SeedIn(JsonObject player, long world) =>
            Num(player["worldid"]) == world ? player["seed"] as JsonObject : player["worlds"]?[world.ToString()]?["seed"] as JsonObject;

        /// <summary>
        /// Moves the player into the world: the seed of the world left waits under "worlds"; the
        /// player's seed there comes back, or a new one is made with the race given (true).
        /// </summary>
        static bool EnterWorld(JsonObject state, JsonObject player, int world, int race) {
            JsonObject worldInfo = Worlds(state)[world.ToString()] as JsonObject ?? throw new Refusal(NoSuchWorld, "no world " + world);
            int current = (int)Num(player["worldid"]);
            if (current == world && player["seed"] is JsonObject)
                return false;
            JsonObject parked = Obj(player, "worlds");
            if (player["seed"] is JsonObject left) {
                player.Remove("seed");
                parked[current.ToString()] = new JsonObject { ["race"] = Num(player["race"]), ["seed"] = left };
            }
            player["worldid"] = world;
            if (parked[world.ToString()] is JsonObject back) {
                parked.Remove(world.ToString());
                player["race"] = Num(back["race"]);
                JsonNode seed = back["seed"];
                back.Remove("seed");
                player["seed"] = seed;
                return false;
            }
            player["race"] = race > 0 ? race : 1;
            JsonObject fresh = Seed.New(player);
            Obj(fresh, "player")["inTestWorld"] = worldInfo["isTestWorld"]?.GetValue<bool>() ?? false;
            player["seed"] = fresh;
            return true;
        }

        // ---- game-data tables ----

        /// <summary>The file of the table, for the race where there is one of the race; null where the server has none.</summary>
        static string GdsFile(string table, long raceId) {
            if (!GdsTables.Contains(table))
                return null;
            string byRace = raceId > 0 ? Server.GdsFile(table + "_" + raceId) : null;
            return byRace ?? Server.GdsFile(table);
        }

        static int GdsVersion(string table, long raceId) {
            string file = GdsFile(table, raceId);
            return file == null ? -1 : (int)Num(JsonNode.Parse(File.ReadAllText(file))["ver"]);
        }

        static string GdsMd5(string table) {
            string file = GdsFile(table, 0);
            return file == null ? string.Empty : Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
        }

        /// <summary>A table of the server (downloadGds.php): {"ver", "data"} of its file.</summary>
        [Php("downloadGds")]
        static JsonObject DownloadGds(Request r) {
            string file = GdsFile(r["gds"] ?? string.Empty, r.Int("raceId"))
                ?? throw new Refusal(NoSuchTable, "the server has no table " + r["gds"]);
            JsonObject table = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            return new JsonObject { ["ver"] = Copy(table["ver"]), ["data"] = Copy(table["data"]) };
        }

        // ---- start-up ----

        [Php("serverTime")]
        static JsonObject ServerTime(Request r) => new JsonObject {
            ["restime"] = Now,
            // The stand-in's answers are not compressed.
            ["enable_gzip"] = 0,
            ["irateurl"] = Copy(Settings(r)["rateUrl"]),
        };

        [Php("warmStart")]
        static JsonObject WarmStart(Request r) => new JsonObject { ["restime"] = Now };

        /// <summary>Whether the device's player has a role in a world, so a race (checkRaceStatus.php).</summary>
        [Php("checkRaceStatus")]
        static JsonObject CheckRaceStatus(Request r) {
            JsonObject player = r.Player;
            bool registered = player?["seed"] is JsonObject;
            return new JsonObject {
                ["isRegRace"] = registered,
                ["race"] = registered ? Num(player["race"]) : 0,
                ["mobileid"] = Text(player?["mobileid"]) ?? r["mobileid"],
            };
        }

        /// <summary>
        /// Signs the player in (signup.php): the device's player, or the one bound to the Game Center
        /// id posted (which binds to the sender where no one has it), made where there is none, in
        /// the world posted ("targetWorld"; -1: the player's world, the first for a new player).
        /// </summary>
        [Php("signup")]
        static JsonObject Signup(Request r) {
            if (r.Int("targetWorld") > 0 && Worlds(r.State)[r.Int("targetWorld").ToString()] == null)
                throw new Refusal(NoSuchWorld, "no world " + r["targetWorld"]);
            JsonObject player = r.Player;
            string gcId = r["gcPlayerId"];
            JsonObject gcOwner = string.IsNullOrEmpty(gcId) ? null : AllPlayers(r.State).FirstOrDefault(p => Text(p["gcuid"]) == gcId);
            if (gcOwner != null)
                player = gcOwner;
            bool newUser = player == null;
            if (newUser)
                player = Players.Create(r.State, r["mobileid"]);
            if (!string.IsNullOrEmpty(gcId) && gcOwner == null) {
                player["gcuid"] = gcId;
                player["gcAlias"] = r["gcAlias"];
            }
            int world = r.Int("targetWorld");
            if (world <= 0)
                world = (int)Num(player["worldid"]);
            if (world <= 0)
                world = FirstWorld;
            newUser |= EnterWorld(r.State, player, world, r.Int("race"));
            player["lastSignup"] = Now;
            long race = Num(player["race"]);
            var md5 = new JsonObject();
            foreach (string table in new[] { "gear", "gearSkill", "gearItemChest", "campaign", "elitecampaign", "allianceBoss", "knightSkill", "mount" })
                md5[table] = GdsMd5(table);
            // The client pairs the "gearUpgrade" md5 with the "gearEnhance" table.
            md5["gearUpgrade"] = GdsMd5("gearEnhance");
            var versions = new JsonObject();
            foreach (string table in GdsTables)
                versions[table] = GdsVersion(table, table == "string" ? race : table == "otherString" ? (race == 1 ? 2 : 1) : table == "thirdString" ? 3 : 0);
            versions["3dmap"] = -1;
            string mobileId = Text(player["mobileid"]);
            return new JsonObject {
                ["tvuid"] = Num(player["tvuid"]),
                ["worldid"] = Seed.Arr(world),
                ["race"] = race,
                ["newuser"] = newUser,
                // The id the client hands to its ad tracker.
                ["nanigid"] = Num(player["tvuid"]).ToString(),
                ["loadingTips"] = Text(Settings(r)["loadingTips"]) ?? string.Empty,
                ["mobileid"] = mobileId,
                ["clientData"] = new JsonObject { ["mobileid"] = mobileId },
                ["check_md5_gds"] = md5,
                ["check_all_gds"] = versions,
                // The chat socket, where this server runs one.
                ["socket"] = Server.SocketPort > 0 ? new JsonObject { ["chat"] = new JsonObject { ["switch"] = "1", ["host"] = "127.0.0.1", ["port"] = Server.SocketPort } } : null,
            };
        }

        /// <summary>Brings the player's marches and cities up to now.</summary>
        static void Settle(JsonObject player, JsonObject state) {
            Marches.Settle(player, state);
            foreach (var city in SeedOf(player)["cities"] as JsonObject ?? new JsonObject())
                City.Settle(player, SeedOf(player), (int)Num(city.Value?["a0"]));
        }

        /// <summary>The plain pages of the seed's links ("staticUrl"), by their path under the server's address.</summary>
        public static readonly Dictionary<string, string> Pages = new Dictionary<string, string> {
            ["privacy"] = "Privacy Policy\n\nThis stand-in server keeps each player's state in its state file and sends it nowhere.\n",
            ["terms"] = "Terms of Service\n\nThis stand-in server is for trying the game's client; nothing in it is paid for.\n",
        };

        /// <summary>The player's seed and the server time (getSeed.php); "broadcast" is the newest broadcast's id,
        /// "staticUrl" the links of the privacy policy and the terms of service, pages at the server's address.
        /// Its alliance part follows the alliances as the state holds them (an operator may have put the player in one).</summary>
        [Php("getSeed")]
        static JsonObject GetSeed(Request r) {
            Settle(Players.Require(r), r.State);
            Marches.TakeNews(Players.Require(r));
            AllianceClass.Sync(r.State, Players.Require(r));
            (Players.Require(r)["bookmarks"] as JsonObject)?.Remove("listed"); // a new start holds no bookmark list yet
            JsonObject seed = (JsonObject)Copy(SeedOf(Players.Require(r)));
            Events.SetGeEvent(r.State, Players.Require(r), seed);
            if (Settings(r)["broadcasts"] is JsonObject broadcasts && broadcasts.Count > 0)
                seed["broadcast"] = broadcasts.Max(b => KeyNum(b.Key));
            seed["staticUrl"] = new JsonObject { ["privacyPolicy"] = r.Root + "privacy", ["servicTerms"] = r.Root + "terms" };
            return new JsonObject { ["restime"] = Now, ["seed"] = seed };
        }

        /// <summary>
        /// What the client merges into its seed (updateSeed.php): the server time, each city's stocks
        /// and people ("updateSeed"), the xp, the gems ("private_update"), the troops ("updateCityUnits"), the
        /// marches' news ("updateMarch"), and the parts of the seed that the client takes whole from the answer.
        /// </summary>
        [Php("updateSeed")]
        static JsonObject UpdateSeed(Request r) {
            Settle(Players.Require(r), r.State);
            JsonObject seed = SeedOf(Players.Require(r));
            var cities = new JsonObject();
            var units = new JsonObject();
            foreach (var city in seed["cities"] as JsonObject ?? new JsonObject()) {
                string cid = Num(city.Value?["a0"]).ToString();
                JsonNode stats = seed["citystats"]?["city" + cid];
                var production = new JsonObject();
                if (stats?["pop"] is JsonObject pop) {
                    production["population"] = Num(pop["a0"]);
                    production["populationCap"] = Num(pop["a1"]);
                    production["happiness"] = Copy(pop["a2"]);
                    production["laborPopulation"] = Num(pop["a3"]);
                    production["extraHappiness"] = Copy(pop["a4"]);
                    production["happiness_1"] = Copy(pop["a5"]);
                    production["happiness_2"] = Copy(pop["a6"]);
                }
                if (stats?["gold"] is JsonObject gold) {
                    production["gold"] = Num(gold["a0"]);
                    production["taxRate"] = Num(gold["a1"]);
                }
                foreach (var rec in seed["resources"]?["city" + cid] as JsonObject ?? new JsonObject()) {
                    string j = rec.Key.Substring("rec".Length);
                    production["resource" + j + "x3600"] = Num(rec.Value?["a0"]);
                    production["resource" + j + "Capx3600"] = Num(rec.Value?["a1"]);
                    production["resource" + j + "Productivity"] = Num(rec.Value?["a2"]);
                    production["resource" + j + "Upkeep"] = Num(rec.Value?["a3"]);
                }
                cities[cid] = new JsonObject { ["production"] = production };
                units["c" + cid] = City.UnitCount(seed["units"]?["city" + cid] as JsonObject ?? new JsonObject());
            }
            var answer = new JsonObject {
                ["resmicrotime"] = Now,
                ["artifactSets"] = new JsonObject { ["completed"] = new JsonObject() },
                ["shopUpgraded"] = false,
                ["updateSeed"] = new JsonObject { ["city"] = cities, ["xp"] = Copy(seed["xp"]) },
                ["private_update"] = new JsonObject { ["gems"] = Num(seed["player"]?["gems"]), ["worldGems"] = Num(seed["player"]?["worldGems"]) },
                ["updateCityUnits"] = units,
            };
            if (Marches.TakeNews(Players.Require(r)) is JsonNode news)
                answer["updateMarch"] = news;
            // The help that members gave on the player's buildings and research since it last heard:
            // with the chat on the socket (the client polls no chat, whose helpObj brings it), here.
            if (Server.SocketPort > 0 && Players.Require(r)["helpReceived"] is JsonObject help) {
                answer["updateHelpConstruct"] = Helps(help, "b_");
                answer["updateHelpResearch"] = Helps(help, "t_");
                Players.Require(r).Remove("helpReceived");
            }
            foreach (string key in new[] { "activity", "blueLight", "memoryGame", "cityBuff", "gloryValue", "servermerge", "fortifications", "queue_atkinc", "players" })
                if (seed[key] != null)
                    answer[key] = Copy(seed[key]);
            Events.SetGeEvent(r.State, Players.Require(r), answer);
            return answer;
        }

        /// <summary>The helps of one kind ("b_" buildings, "t_" research) by city, as helpObj holds them.</summary>
        static JsonObject Helps(JsonObject help, string kind) {
            var helps = new JsonObject();
            foreach (var city in help) {
                var items = new JsonObject();
                foreach (var item in (JsonObject)city.Value)
                    if (item.Key.StartsWith(kind))
                        items[item.Key] = item.Value.DeepClone();
                helps[city.Key] = items;
            }
            return helps;
        }

        /// <summary>The asset bundles the server offers (checkAssetBundles.php): where they are and their versions.</summary>
        [Php("checkAssetBundles")]
        static JsonObject CheckAssetBundles(Request r) => new JsonObject {
            ["cdnUrl"] = Copy(Settings(r)["otaCdnUrl"]),
            ["otas"] = Copy(Settings(r)["otas"]) ?? new JsonObject(),
        };

        /// <summary>The prices at which items sell (sellItemGds.php): the player's seed's, else the settings'.</summary>
        [Php("sellItemGds")]
        static JsonObject SellItemGds(Request r) {
            JsonObject seed = SeedOf(Players.Require(r));
            return new JsonObject {
                ["items_gold_sell"] = Copy(seed["items_gold_sell"] ?? Settings(r)["itemsGoldSell"]) ?? new JsonObject(),
                ["items_castar_sell"] = Copy(seed["items_castar_sell"] ?? Settings(r)["itemsCastarSell"]) ?? new JsonObject(),
            };
        }

        // ---- accounts ----

        static string Hash(string password) => Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(password ?? string.Empty)));

        static JsonObject AccountAnswer(JsonObject player) {
            JsonObject account = (JsonObject)player["account"];
            return new JsonObject {
                ["naid"] = Copy(account["naid"]),
                ["privetor_id"] = Copy(account["privetorId"]),
                ["access_token"] = Copy(account["accessToken"]),
            };
        }

        /// <summary>Logs in to the account of the e-mail (login.php): the account's ids, its player and its world.</summary>
        [Php("login")]
        static JsonObject Login(Request r) {
            string email = (r["email"] ?? string.Empty).Trim();
            JsonObject player = AllPlayers(r.State).FirstOrDefault(p => string.Equals(Text(p["account"]?["email"]), email, StringComparison.OrdinalIgnoreCase));
            if (player == null || Text(player["account"]["password"]) != Hash(r["password"]))
                throw new Refusal(WrongLogin, "wrong e-mail or password");
            player["account"]["accessToken"] = Guid.NewGuid().ToString("N");
            JsonObject answer = AccountAnswer(player);
            answer["tvuid"] = Num(player["tvuid"]);
            answer["lastServerId"] = Num(player["worldid"]);
            answer["clientData"] = new JsonObject { ["mobileid"] = Text(player["mobileid"]) };
            return answer;
        }

        /// <summary>Makes an account (a Privetor id) of the e-mail for the player (register.php), with the rewards of registering.</summary>
        [Php("register")]
        static JsonObject Register(Request r) {
            JsonObject player = Players.Require(r);
            string email = (r["email"] ?? string.Empty).Trim();
            if (email.Length == 0 || string.IsNullOrEmpty(r["password"]))
                throw new Refusal(BadValue, "an e-mail and a password are needed");
            if (player["account"] != null)
                throw new Refusal(HasAccount, "the player has an account already");
            if (AllPlayers(r.State).Any(p => string.Equals(Text(p["account"]?["email"]), email, StringComparison.OrdinalIgnoreCase)))
                throw new Refusal(EmailTaken, "the e-mail has an account already");
            long privetorId = Num(r.State["nextPrivetorId"]) + 1;
            r.State["nextPrivetorId"] = privetorId;
            player["account"] = new JsonObject {
                ["email"] = email, ["password"] = Hash(r["password"]), ["privetorId"] = privetorId,
                ["naid"] = "n" + privetorId, ["accessToken"] = Guid.NewGuid().ToString("N"),
            };
            var rewards = Copy(Settings(r)["registerRewards"]) as JsonObject ?? new JsonObject();
            rewards["gems"] = Num(rewards["gems"]);
            foreach (string key in new[] { "items", "chests" })
                if (rewards[key] is not JsonObject)
                    rewards[key] = new JsonObject();
            GiveRewards(SeedOf(player), rewards);
            JsonObject answer = AccountAnswer(player);
            answer["rewards"] = rewards;
            return answer;
        }

        /// <summary>Makes a WB id for the player (registerWBID.php): it goes into the seed's "wb_account".</summary>
        [Php("registerWBID")]
        static JsonObject RegisterWBID(Request r) {
            JsonObject seed = SeedOf(Players.Require(r));
            string email = (r["email"] ?? string.Empty).Trim();
            if (email.Length == 0 || string.IsNullOrEmpty(r["password"]) || r["password"] != r["password2"])
                throw new Refusal(BadValue, "an e-mail and the same password twice are needed");
            if (seed["wb_account"] != null)
                throw new Refusal(HasAccount, "the player has a WB id already");
            long wbid = Num(r.State["nextWbid"]) + 1;
            r.State["nextWbid"] = wbid;
            seed["wb_account"] = new JsonObject {
                ["wbid"] = wbid, ["email"] = email, ["firstName"] = r["firstName"], ["lastName"] = r["lastName"], ["country"] = r["country"],
                ["password"] = Hash(r["password"]),
            };
            JsonObject shown = (JsonObject)Copy(seed["wb_account"]);
            shown.Remove("password");
            return new JsonObject { ["wb_account"] = shown };
        }

        /// <summary>The player the Game Center id is bound to, if any, and whether the device has a player of its own (checkGameCenterIdStatus.php).</summary>
        [Php("checkGameCenterIdStatus")]
        static JsonObject CheckGameCenterIdStatus(Request r) {
            string gcId = r["gcPlayerId"];
            JsonObject owner = string.IsNullOrEmpty(gcId) ? null : AllPlayers(r.State).FirstOrDefault(p => Text(p["gcuid"]) == gcId);
            string mobileId = r["mobileid"];
            return new JsonObject {
                ["exists"] = owner != null,
                ["tvuid"] = owner == null ? 0 : Num(owner["tvuid"]),
                ["guestexists"] = AllPlayers(r.State).Any(p => Text(p["mobileid"]) == mobileId && p["gcuid"] == null),
            };
        }

        // ---- settings ----

        [Php("updateContentPushSetting")]
        static JsonObject UpdateContentPushSetting(Request r) {
            SeedOf(Players.Require(r))["push"] = new JsonObject {
                ["city_set"] = r.Int("city_set"), ["march_set"] = r.Int("march_set"), ["mail_set"] = r.Int("mail_set"),
            };
            return new JsonObject();
        }

        [Php("pushToken")]
        static JsonObject PushToken(Request r) {
            Players.Require(r)["pushType"] = r.Int("pushType");
            return new JsonObject();
        }

        /// <summary>Sets the player's setting "s" + id of the seed's "playerSettings" (changeUserSetting.php).</summary>
        [Php("changeUserSetting")]
        static JsonObject ChangeUserSetting(Request r) {
            if (!int.TryParse(r["settingId"], out int id) || !int.TryParse(r["value"], out int value))
                throw new Refusal(BadValue, "a setting id and a number are needed");
            Obj(SeedOf(Players.Require(r)), "playerSettings")["s" + id] = value;
            return new JsonObject();
        }

        static JsonObject UserList(JsonObject users, string idField) =>
            Seed.Arr(users.Select(u => (JsonNode)new JsonObject { [idField] = KeyNum(u.Key), ["displayName"] = Copy(u.Value) }).ToArray());

        /// <summary>The message with the id among the messages the server keeps (its sender is "fromUserId").</summary>
        static JsonObject FindMessage(JsonNode node, string messageId) {
            if (node is JsonObject o) {
                if (Text(o["messageId"]) == messageId && o["fromUserId"] != null)
                    return o;
                foreach (var child in o) {
                    JsonObject found = FindMessage(child.Value, messageId);
                    if (found != null) return found;
                }
            } else if (node is JsonArray a) {
                foreach (JsonNode child in a) {
                    JsonObject found = FindMessage(child, messageId);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>An action on a message (action.php): "blockUser" blocks the message's sender.</summary>
        [Php("action")]
        static JsonObject MessageAction(Request r) {
            JsonObject player = Players.Require(r);
            if (r["_ac"] != "blockUser")
                throw new Refusal(BadValue, "unknown action " + r["_ac"]);
            JsonObject message = FindMessage(r.State, r["messageId"] ?? string.Empty)
                ?? throw new Refusal(NoSuchMessage, "no message " + r["messageId"]);
            long sender = Num(message["fromUserId"]);
            JsonObject senderPlayer = PlayerById(r.State, sender);
            Obj(player, "blocked")[sender.ToString()] = Text(message["displayName"])
                ?? (senderPlayer == null ? string.Empty : NameOf(senderPlayer, senderPlayer["seed"] as JsonObject));
            return new JsonObject();
        }

        [Php("blockUserList")]
        static JsonObject BlockUserList(Request r) => new JsonObject { ["list"] = UserList(Obj(Players.Require(r), "blocked"), "blockedUserId") };

        [Php("unblockUser")]
        static JsonObject UnblockUser(Request r) {
            JsonObject blocked = Obj(Players.Require(r), "blocked");
            foreach (string id in (r["userIds"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
                blocked.Remove(id.Trim());
            return new JsonObject();
        }

        /// <summary>Ignores ("ignore" 1) or stops ignoring (0) a player (ignoreUser.php).</summary>
        [Php("ignoreUser")]
        static JsonObject IgnoreUser(Request r) {
            JsonObject ignored = Obj(Players.Require(r), "ignored");
            string id = r.Int("userId").ToString();
            if (r.Int("ignore") == 0) {
                ignored.Remove(id);
                return new JsonObject();
            }
            JsonObject other = PlayerById(r.State, r.Int("userId")) ?? throw new Refusal(NoSuchPlayer, "no player " + id);
            ignored[id] = NameOf(other, other["seed"] as JsonObject);
            return new JsonObject();
        }

        [Php("ignoreUserList")]
        static JsonObject IgnoreUserList(Request r) => new JsonObject { ["list"] = UserList(Obj(Players.Require(r), "ignored"), "ignoredUserId") };

        // ---- what the server tells ----

        /// <summary>The server's broadcasts (popupMessage.php): the newest id and all of them by id.</summary>
        [Php("popupMessage")]
        static JsonObject PopupMessage(Request r) {
            JsonObject broadcasts = Settings(r)["broadcasts"] as JsonObject ?? new JsonObject();
            return new JsonObject {
                ["messageId"] = broadcasts.Count == 0 ? 0 : broadcasts.Max(b => KeyNum(b.Key)),
                ["message"] = Copy(broadcasts),
            };
        }

        /// <summary>A player's profile (getUserInfo.php).</summary>
        [Php("getUserInfo")]
        static JsonObject GetUserInfo(Request r) {
            JsonObject other = PlayerById(r.State, r.Int("userId"));
            JsonObject seed = other?["seed"] as JsonObject ?? throw new Refusal(NoSuchPlayer, "no player " + r["userId"]);
            JsonNode p = seed["player"];
            var info = new JsonObject {
                ["userId"] = Num(other["tvuid"]), ["name"] = NameOf(other, seed), ["race"] = Num(other["race"]),
                ["allianceId"] = Num(p?["allianceId"]), ["allianceName"] = Copy(p?["allianceName"]),
                ["might"] = Num(p?["might"]), ["title"] = Num(p?["title"]),
            };
            if (seed["gloryValue"] != null)
                info["glory"] = Copy(seed["gloryValue"]);
            return new JsonObject { ["userInfo"] = Seed.Arr(info) };
        }

        /// <summary>The address of the help page of the type (getHelp.php); none where the server has none.</summary>
        [Php("getHelp")]
        static JsonObject GetHelp(Request r) => new JsonObject { ["url"] = Copy(Settings(r)["helpUrls"]?[r.Int("type").ToString()]) };

        /// <summary>Redeems a promotion code once (redeem.php): its chest's items go to the player.</summary>
        [Php("redeem")]
        static JsonObject Redeem(Request r) {
            JsonObject player = Players.Require(r);
            string code = (r["code"] ?? string.Empty).Trim();
            JsonObject chest = Settings(r)["promoCodes"]?[code] as JsonObject ?? throw new Refusal(NoSuchCode, "no code " + code);
            JsonObject used = Obj(player, "redeemed");
            if (used[code] != null)
                throw new Refusal(CodeUsed, "the code was redeemed already");
            used[code] = Now;
            GiveItems(SeedOf(player), chest["items"] as JsonObject);
            return new JsonObject {
                ["chestId"] = Num(chest["chestId"]), ["title"] = Copy(chest["title"]), ["intr"] = Copy(chest["intr"]),
                ["items"] = Copy(chest["items"]) ?? new JsonObject(), ["price"] = Copy(chest["price"]),
            };
        }

        /// <summary>
        /// A tutorial step or branch finished (fte.php): kept with the player; a branch's rewards
        /// (the settings' "fteRewards") go to the player the first time.
        /// </summary>
        [Php("fte")]
        static JsonObject Fte(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject fte = Obj(player, "fte");
            if (r["branch"] == null) {
                Obj(fte, "steps")[r.Int("step").ToString()] = r["act"];
                return new JsonObject();
            }
            string branch = r.Int("branch").ToString();
            JsonObject branches = Obj(fte, "branches");
            var answer = new JsonObject { ["succ"] = branches[branch] == null };
            if (branches[branch] == null && Settings(r)["fteRewards"]?[branch]?["items"] is JsonObject items) {
                GiveItems(SeedOf(player), items);
                answer["items"] = Copy(items);
            }
            branches[branch] = r["act"];
            return answer;
        }

        // ---- the sign-in calendar ----

        static JsonObject CalendarConfig(Request r) => Settings(r)["signUpCalendar"] as JsonObject;

        /// <summary>What the player signed in the month: "signed" days and "claimed" chests.</summary>
        static JsonObject PlayerMonth(JsonObject player, DateTime day) => Obj(Obj(player, "signUpCalendar"), day.ToString("yyyy-MM", CultureInfo.InvariantCulture));

        /// <summary>The entry of a list keyed by a one-letter prefix and a number ("d7", "c15").</summary>
        static JsonObject ByNumber(JsonNode list, int number) =>
            (list as JsonObject ?? new JsonObject()).Where(e => e.Key.Length > 1 && e.Key.Substring(1) == number.ToString()).Select(e => e.Value as JsonObject).FirstOrDefault();

        /// <summary>The month's calendar (signupConfig.php), or status false where the server has none.</summary>
        [Php("signupConfig")]
        static JsonObject SignupConfig(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject config = CalendarConfig(r);
            if (config == null)
                return new JsonObject { ["status"] = false };
            DateTime today = Server.UtcNow.Date;
            JsonObject month = PlayerMonth(player, today);
            int days = DateTime.DaysInMonth(today.Year, today.Month);
            var daysDetail = new JsonObject();
            for (int d = 1; d <= days; d++)
                daysDetail[d.ToString()] = new JsonObject { ["userSign"] = month["signed"]?[d.ToString()] != null ? 1 : 0, ["autoSign"] = 0 };
            return new JsonObject {
                ["status"] = true,
                ["signUpCalendar"] = new JsonObject {
                    ["firstDayWeek"] = (int)new DateTime(today.Year, today.Month, 1).DayOfWeek,
                    ["DaysTotal"] = days, ["day"] = today.Day, ["month"] = today.Month, ["year"] = today.Year,
                    ["signData"] = new JsonObject { ["daysDetail"] = daysDetail, ["claimChestDetail"] = Copy(month["claimed"]) ?? new JsonObject() },
                    ["chestsList"] = Copy(config["chestsList"]) ?? new JsonObject(),
                    ["dailyreward"] = Copy(config["dailyreward"]) ?? new JsonObject(),
                    ["calendarTime"] = Now,
                },
            };
        }

        /// <summary>Signs today (userCheckIn.php): the day's reward goes to the player, its item ids to the client.</summary>
        [Php("userCheckIn")]
        static JsonObject UserCheckIn(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject config = CalendarConfig(r) ?? throw new Refusal(NoCalendar, "no sign-in calendar");
            DateTime today = Server.UtcNow.Date;
            JsonObject signed = Obj(PlayerMonth(player, today), "signed");
            if (signed[today.Day.ToString()] != null)
                throw new Refusal(AlreadySigned, "signed today already");
            signed[today.Day.ToString()] = Now;
            JsonObject ids = GiveItems(SeedOf(player), ByNumber(config["dailyreward"], today.Day));
            return new JsonObject { ["signUpInfo"] = new JsonObject { ["dailyrewardDetail"] = new JsonObject { [today.Day.ToString()] = ids } } };
        }

        /// <summary>Claims the chest for that many signed days (claimSignupRewards.php) once the player signed them.</summary>
        [Php("claimSignupRewards")]
        static JsonObject ClaimSignupRewards(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject config = CalendarConfig(r) ?? throw new Refusal(NoCalendar, "no sign-in calendar");
            int days = r.Int("rewardDays");
            JsonObject chest = ByNumber(config["chestsList"], days) ?? throw new Refusal(CannotClaim, "no chest for " + days + " days");
            JsonObject month = PlayerMonth(player, Server.UtcNow.Date);
            JsonObject claimed = Obj(month, "claimed");
            if (Obj(month, "signed").Count < days || claimed.Any(c => Num(c.Value) == days))
                throw new Refusal(CannotClaim, "the chest cannot be claimed");
            claimed["a" + claimed.Count] = days;
            return new JsonObject { ["itemIds"] = GiveItems(SeedOf(player), chest) };
        }

        // ---- worlds ----

        /// <summary>The server's worlds and the player's role in each (getNewWorldsInfo.php).</summary>
        [Php("getNewWorldsInfo")]
        static JsonObject GetNewWorldsInfo(Request r) {
            JsonObject player = Players.Require(r);
            var list = new List<JsonNode>();
            foreach (var w in Worlds(r.State).OrderBy(w => Num(w.Value?["worldId"]))) {
                long id = Num(w.Value["worldId"]);
                JsonObject seed = SeedIn(player, id);
                long race = Num(player["worldid"]) == id ? Num(player["race"]) : Num(player["worlds"]?[id.ToString()]?["race"]);
                list.Add(new JsonObject {
                    ["worldId"] = id, ["worldName"] = Copy(w.Value["worldName"]), ["createDate"] = Copy(w.Value["createDate"]),
                    ["isTestWorld"] = w.Value["isTestWorld"]?.GetValue<bool>() ?? false,
                    ["registered"] = seed != null,
                    ["population"] = Population(r.State, id),
                    ["playerName"] = seed == null ? null : NameOf(player, seed),
                    ["playerMight"] = Num(seed?["player"]?["might"]),
                    ["playerLevel"] = Num(seed?["player"]?["title"]),
                    ["playerRace"] = race,
                });
            }
            return new JsonObject { ["worlds"] = Seed.Arr(list.ToArray()) };
        }

        /// <summary>How full a world is, as the client shows it: 0 low, 1 medium, 2 high (under 100, under 1000, more players).</summary>
        static int Population(JsonObject state, long world) {
            int count = AllPlayers(state).Count(p => SeedIn(p, world) != null);
            return count < 100 ? 0 : count < 1000 ? 1 : 2;
        }

        static JsonObject WorldName(JsonObject state, long world) => new JsonObject {
            ["serverId"] = world, ["serverName"] = Copy(Worlds(state)[world.ToString()]?["worldName"]) ?? ("World " + world),
        };

        /// <summary>The planned merges (worldMergeData.php): each with the player's roles in its source worlds and the player's choice.</summary>
        [Php("worldMergeData")]
        static JsonObject WorldMergeData(Request r) {
            JsonObject player = Players.Require(r);
            var plans = new List<JsonNode>();
            foreach (var plan in Settings(r)["mergePlans"] as JsonObject ?? new JsonObject()) {
                var sources = new List<JsonNode>();
                var all = new List<JsonNode>();
                foreach (var source in plan.Value?["sourceWorlds"] as JsonObject ?? new JsonObject()) {
                    long world = Num(source.Value);
                    all.Add(WorldName(r.State, world));
                    JsonObject seed = SeedIn(player, world);
                    if (seed == null) continue;
                    JsonObject entry = WorldName(r.State, world);
                    entry["level"] = Num(seed["player"]?["title"]);
                    entry["might"] = Num(seed["player"]?["might"]);
                    entry["cityCount"] = (seed["cities"] as JsonObject)?.Count ?? 0;
                    entry["allianceName"] = Copy(seed["player"]?["allianceName"]);
                    entry["displayName"] = NameOf(player, seed);
                    sources.Add(entry);
                }
                plans.Add(new JsonObject {
                    ["planId"] = KeyNum(plan.Key),
                    ["starttime"] = Num(plan.Value?["starttime"]),
                    ["choice"] = Num(player["mergeChoices"]?[plan.Key]),
                    ["targetServer"] = WorldName(r.State, Num(plan.Value?["targetWorld"])),
                    ["sourceServer"] = Seed.Arr(sources.ToArray()),
                    ["allServer"] = Seed.Arr(all.ToArray()),
                });
            }
            return new JsonObject { ["mergeplan"] = Seed.Arr(plans.ToArray()) };
        }

        /// <summary>Chooses which of the player's worlds goes into the merge's target world (changeSourceWorld.php).</summary>
        [Php("changeSourceWorld")]
        static JsonObject ChangeSourceWorld(Request r) {
            JsonObject player = Players.Require(r);
            int target = r.Int("targetWorld"), source = r.Int("sourceWorld");
            var plan = (Settings(r)["mergePlans"] as JsonObject ?? new JsonObject())
                .FirstOrDefault(p => Num(p.Value?["targetWorld"]) == target && (p.Value?["sourceWorlds"] as JsonObject ?? new JsonObject()).Any(s => Num(s.Value) == source));
            if (plan.Key == null || SeedIn(player, source) == null)
                throw new Refusal(NoSuchPlan, "no merge of world " + source + " into world " + target + " for the player");
            Obj(player, "mergeChoices")[plan.Key] = source;
            return new JsonObject();
        }

        // ---- rankings ----

        /// <summary>The value a leaderboard type ranks: might, glory, or the seed's count of that name (0 where it has none).</summary>
        static long RankValue(JsonObject seed, string type) =>
            type == "glory" ? Num(seed["gloryValue"]) : Num(seed["player"]?[type ?? "might"]);

        /// <summary>
        /// A page of the leaderboard of the player's world (leaderboardInfo.php), mode 2 searching
        /// the names for the keyword. The stand-in keeps no history, so every date range ranks the
        /// present values.
        /// </summary>
        [Php("leaderboardInfo")]
        static JsonObject LeaderboardInfo(Request r) {
            JsonObject me = Players.Require(r);
            long world = Num(me["worldid"]);
            string type = string.IsNullOrEmpty(r["type"]) ? "might" : r["type"];
            var ranked = AllPlayers(r.State).Where(p => Num(p["worldid"]) == world && p["seed"] is JsonObject)
                .OrderByDescending(p => RankValue((JsonObject)p["seed"], type)).ThenBy(p => Num(p["tvuid"])).ToList();
            string keyword = r["keyword"] ?? string.Empty;
            var shown = r.Int("mode") == 2
                ? ranked.Where(p => NameOf(p, (JsonObject)p["seed"]).Contains(keyword, StringComparison.OrdinalIgnoreCase)).ToList()
                : ranked;
            JsonObject Entry(JsonObject p) {
                var seed = (JsonObject)p["seed"];
                long value = RankValue(seed, type);
                return new JsonObject {
                    ["userId"] = Num(p["tvuid"]), ["displayName"] = NameOf(p, seed), ["race"] = Num(p["race"]),
                    ["rank"] = ranked.IndexOf(p) + 1, ["might"] = value, ["glory"] = value,
                    ["allianceId"] = Num(seed["player"]?["allianceId"]), ["allianceName"] = Copy(seed["player"]?["allianceName"]) ?? string.Empty,
                    ["gloryIcon"] = Text(seed["gloryIcon"]) ?? string.Empty,
                };
            }
            var page = shown.Skip(r.Int("page") * LeaderboardPageSize).Take(LeaderboardPageSize).Select(p => (JsonNode)Entry((JsonObject)p));
            // The player's own row ("self"); no glory season runs (its "endTime" is past).
            return new JsonObject {
                ["totalPlayer"] = shown.Count, ["pageSize"] = LeaderboardPageSize,
                ["leaderboard"] = Seed.Arr(page.ToArray()), ["lastUpdate"] = Now,
                ["self"] = Entry(me), ["endTime"] = 0,
            };
        }

        /// <summary>The player's scores for the Game Center boards the settings name (gameCenterLeaderBoardData.php).</summary>
        [Php("gameCenterLeaderBoardData")]
        static JsonObject GameCenterLeaderBoardData(Request r) {
            JsonObject seed = SeedOf(Players.Require(r));
            var boards = new JsonObject();
            foreach (var board in Settings(r)["gcLeaderboards"] as JsonObject ?? new JsonObject())
                boards[board.Key] = Num(seed["player"]?[Text(board.Value)]);
            return new JsonObject { ["gc_leaderboard"] = boards };
        }

        [Php("syncAchievementStatus")]
        static JsonObject SyncAchievementStatus(Request r) {
            Obj(Players.Require(r), "achievements")[r["achievementId"] ?? string.Empty] = r.Int("status");
            return new JsonObject();
        }

        // ---- reports ----

        /// <summary>
        /// A report of the client (errors, loading and session times, BI events, the install
        /// notification, the player's report of a bug): kept with the last ones in the state's "clientReports" (its "reports" are
        /// the march reports, Mail.cs) and written out.
        /// </summary>
        [Php("reportError"), Php("reportPaymentError"), Php("reportPrefStatus"), Php("loginSuccess"), Php("sessionTime"),
         Php("sendBI"), Php("allianceInvitationClickBI"), Php("noticeBI"), Php("paymentBI"), Php("paymentDetailBI"),
         Php("preLoadBI"), Php("privetorBI"), Php("pushBI"), Php("raterBI"), Php("installNotify"), Php("reportBug")]
        static JsonObject Report(Request r) {
            var fields = new JsonObject();
            foreach (var field in r.Form.Where(f => !AuthFields.Contains(f.Key)))
                fields[field.Key] = field.Value;
            if (r.State["clientReports"] is not JsonArray reports)
                r.State["clientReports"] = reports = new JsonArray();
            reports.Add(new JsonObject { ["name"] = r.Name, ["tvuid"] = Num(r.Player?["tvuid"]), ["time"] = Now, ["fields"] = fields });
            while (reports.Count > ReportsKept)
                reports.RemoveAt(0);
            Console.WriteLine("report " + r.Name + ": " + fields.ToJsonString());
            return new JsonObject();
        }

        // ---- replays ----

        /// <summary>The replay of a battle (getAnimation.php): {"data": ...} of the state's "replays" by its id.</summary>
        [Php("getAnimation")]
        static JsonObject GetAnimation(Request r) {
            JsonNode replay = r.State["replays"]?[r["anid"] ?? string.Empty] ?? throw new Refusal(NoSuchReplay, "no replay " + r["anid"]);
            return new JsonObject { ["data"] = Copy(replay) };
        }

        // ---- payments ----

        /// <summary>The packages the server sells (paymentList.php) and whether the player's payments are blocked.</summary>
        [Php("paymentList")]
        static JsonObject PaymentList(Request r) => new JsonObject {
            ["packageData"] = new JsonObject { ["packages"] = Copy(Settings(r)["paymentPackages"]) ?? new JsonObject(), ["prefix"] = Text(Settings(r)["paymentPrefix"]) ?? "" },
            ["blocked"] = Num(Players.Require(r)["paymentBlocked"]) != 0,
        };

        /// <summary>A store purchase to verify: the stand-in cannot check one with a store, so none is paid.</summary>
        [Php("amazonVerifyProduct"), Php("googlePlayBuyProduct")]
        static JsonObject VerifyPurchase(Request r) {
            Players.Require(r);
            throw new Refusal(NotVerified, "the purchase cannot be verified: no store here");
        }

        /// <summary>The player's paid Amazon orders (amazonOrderList.php): none is ever paid here.</summary>
        [Php("amazonOrderList")]
        static JsonObject AmazonOrderList(Request r) => new JsonObject { ["data"] = Copy(Players.Require(r)["orders"]) ?? new JsonObject() };

        /// <summary>The levels of the blue light bonus (blueLightDetail.php): the player's progress is the gems paid for, none here.</summary>
        [Php("blueLightDetail")]
        static JsonObject BlueLightDetail(Request r) {
            JsonObject player = Players.Require(r);
            var levels = new List<JsonNode>();
            foreach (var level in Settings(r)["blueLightSetting"] as JsonObject ?? new JsonObject())
                levels.Add(new JsonObject {
                    ["lv"] = Num(level.Value?["lv"]), ["max"] = Num(level.Value?["max"]), ["chestId"] = Num(level.Value?["chestId"]),
                    ["cur"] = Num(player["paidGems"]), ["claimed"] = player["blueLightClaimed"]?[Num(level.Value?["lv"]).ToString()] != null,
                });
            return new JsonObject { ["blueLightSetting"] = Seed.Arr(levels.ToArray()) };
        }

        static JsonObject Offer(JsonObject seed, string offerId) {
            JsonObject offer = seed["activity"]?["t3"]?["offer"] as JsonObject;
            if (offer == null || Text(offer["offerId"]) != offerId)
                throw new Refusal(NoSuchOffer, "no offer " + offerId);
            return offer;
        }

        /// <summary>Buys a chest of the player's mystery offer with gems (buyMysteryOfferItem.php): one less left, the chest to the player.</summary>
        [Php("buyMysteryOfferItem")]
        static JsonObject BuyMysteryOfferItem(Request r) {
            JsonObject seed = SeedOf(Players.Require(r));
            JsonObject offer = Offer(seed, r["offerId"]);
            JsonObject box = (offer["box"] as JsonObject ?? new JsonObject()).Select(b => b.Value as JsonObject)
                .FirstOrDefault(b => b != null && Text(b["chestId"]) == r["chestId"]) ?? throw new Refusal(NoSuchOffer, "no chest " + r["chestId"] + " in the offer");
            if (box["limit"] != null && Num(box["limit"]) <= 0)
                throw new Refusal(NoSuchOffer, "the chest is sold out");
            City.SpendGems(seed, Num(box["price"]));
            if (box["limit"] != null)
                box["limit"] = Num(box["limit"]) - 1;
            AddItem(seed, r.Int("chestId"), 1);
            return new JsonObject { ["activity"] = Copy(seed["activity"]) };
        }

        /// <summary>Closes the player's freebie offer (closeFreebieOffer.php).</summary>
        [Php("closeFreebieOffer")]
        static JsonObject CloseFreebieOffer(Request r) {
            JsonObject seed = SeedOf(Players.Require(r));
            Offer(seed, r["offerId"]);
            ((JsonObject)seed["activity"]).Remove("t3");
            return new JsonObject();
        }
    }
}
