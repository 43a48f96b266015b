// Part of the stand-in for the game's server (not the real server): the alliances, kept in the
// state beside the players, and the alliance's own requests (buffs, rankings, help requests, the
// shop, points, information, glory board, name, description, join requirements, help on a
// member's building or research).
//
// state["alliances"]["<allianceId>"] = {
//   "allianceId", "name", "description", "level", "matchLevel", "matchMight", "glory", "gloryIcon",
//   "acp" (points the alliance has gathered), "aep" (points it may spend),
//   "members": { "<tvuid>": { "officerType" (1 chairman, 2 vice chairman, 3-5 officers, 6 member),
//                             "nd", "gd" (net and gross amounts of resources sent to members) } },
//   "buffs": { "t1": { "cLevel", "bTS", "eTS" }, ... },
//   "castle", "siege" (see AllianceWar.cs) }
// A player's own alliance points are player["alliancePoints"] = { "pcp" (gathered), "pep" (may
// spend), "paymentPoint" (unclaimed), "mbpay_ap" (claimed), "ownpay_ap" }. The client reads the
// membership from the seed (player.allianceId, player.officerType, allianceDiplomacies,
// allianceBuff, allianceNames), which Sync keeps in step with the alliance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class Alliances {
        public const int NoAlliance = 132;
        public const int NotEnoughPoints = 9101;
        public const int NotAllowed = 9102;
        public const int MaxLevel = 9103;
        public const int Unknown = 9104;
        public const int Changed = 9105;
        public const int NoSuchPlayer = 9106;
        public const int RequirementNotMet = 9107;
        public const int NoSuchCity = 9108;
        public const int ShopClosed = 9109;
        public const int NoSuchAlliance = 9110;
        public const int NameNotAllowed = 9111;
        public const int NameTaken = 9112;
        public const int NotInYourAlliance = 9113;
        public const int AlreadyHelped = 9115;
        public const int HelpFull = 9116;
        public const int NothingToHelp = 9117;

        public static long Now => Server.Now;

        // ---- values of the state and of the form, which the client sends as text ----

        public static long Long(JsonNode node) {
            if (node is not JsonValue v)
                return 0;
            string s = v.TryGetValue(out string text) ? text : v.ToJsonString();
            if (long.TryParse(s, out long l)) return l;
            if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return (long)d;
            return s == "true" ? 1 : 0;
        }

        public static int Int(JsonNode node) => (int)Long(node);

        public static string Str(JsonNode node) =>
            node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString().Trim('"')) : null;

        public static long Long(Request r, string field) => long.TryParse(r[field], out long v) ? v : 0;

        public static JsonObject Obj(JsonObject parent, string key) {
            if (parent[key] is not JsonObject o)
                parent[key] = o = new JsonObject();
            return o;
        }

        // The next id of a counter kept in the state, from 1.
        public static int NextId(JsonObject holder, string key = "nextId") {
            int id = Int(holder[key]) + 1;
            holder[key] = id;
            return id;
        }

        // ---- players, as the client reads them from their seeds ----

        public static int Id(JsonObject player) => Int(player["tvuid"]);

        public static JsonObject Seed(JsonObject player) => Obj(player, "seed");

        public static JsonObject Player(JsonObject state, int tvuid) => Players.All(state)[tvuid.ToString()] as JsonObject;

        public static JsonObject ByName(JsonObject state, string name) =>
            Players.All(state).Select(p => p.Value as JsonObject).FirstOrDefault(p => p != null && string.Equals(Name(p), name?.Trim(), StringComparison.OrdinalIgnoreCase));

        // The name the client shows for a player: seed.players["u<id>"].n, as GameMain reads its own.
        public static string Name(JsonObject player) =>
            Str(player["seed"]?["players"]?["u" + Id(player)]?["n"]) ?? Str(player["seed"]?["player"]?["name"]) ?? "Player" + Id(player);

        public static int Race(JsonObject player) => Int(player["seed"]?["players"]?["u" + Id(player)]?["r"]);

        public static long Might(JsonObject player) => Long(player["seed"]?["player"]?["might"]);

        public static int Level(JsonObject player) => Int(player["seed"]?["player"]?["title"]);

        // A city of the player's seed: seed.cities entries hold the id, name, x and y at a0..a3.
        public static JsonObject City(JsonObject player, int cityId) =>
            (player["seed"]?["cities"] as JsonObject)?.Select(c => c.Value as JsonObject).FirstOrDefault(c => c != null && Int(c["a0"]) == cityId);

        public static long ItemCount(JsonObject player, int itemId) => Long(player["seed"]?["items"]?["i" + itemId]);

        public static void AddItem(JsonObject player, int itemId, long count) {
            JsonObject items = Obj(Seed(player), "items");
            items["i" + itemId] = Long(items["i" + itemId]) + count;
        }

        public static JsonObject Points(JsonObject player) {
            JsonObject p = Obj(player, "alliancePoints");
            foreach (string k in new[] { "pcp", "pep", "paymentPoint", "mbpay_ap", "ownpay_ap" })
                p[k] ??= 0;
            return p;
        }

        // ---- alliances ----

        public static JsonObject All(JsonObject state) => Obj(state, "alliances");

        public static JsonObject Get(JsonObject state, int allianceId) => All(state)[allianceId.ToString()] as JsonObject;

        public static int AllianceId(JsonObject alliance) => Int(alliance["allianceId"]);

        public static JsonObject Members(JsonObject alliance) => Obj(alliance, "members");

        public static JsonObject Of(JsonObject state, JsonObject player) =>
            All(state).Select(a => a.Value as JsonObject).FirstOrDefault(a => a != null && Members(a)[Id(player).ToString()] != null);

        public static JsonObject Member(JsonObject alliance, JsonObject player) => Members(alliance)[Id(player).ToString()] as JsonObject;

        public static int OfficerType(JsonObject alliance, JsonObject player) => Int(Member(alliance, player)?["officerType"]);

        // The chairman and vice chairman manage the alliance.
        public static bool IsAdmin(JsonObject alliance, JsonObject player) {
            int t = OfficerType(alliance, player);
            return t == 1 || t == 2;
        }

        // The sender's alliance, or the refusal the client reads as "no alliance".
        public static JsonObject Require(Request r) =>
            Of(r.State, Players.Require(r)) ?? throw new Refusal(NoAlliance, "not in an alliance");

        public static IEnumerable<JsonObject> MemberPlayers(JsonObject state, JsonObject alliance) =>
            Members(alliance).Select(m => Player(state, int.Parse(m.Key))).Where(p => p != null);

        public static JsonObject Chairman(JsonObject state, JsonObject alliance) =>
            MemberPlayers(state, alliance).FirstOrDefault(p => OfficerType(alliance, p) == 1);

        public static long AllianceMight(JsonObject state, JsonObject alliance) => MemberPlayers(state, alliance).Sum(Might);

        // The alliance's place among all alliances by might, from 1.
        public static int Ranking(JsonObject state, JsonObject alliance) {
            long might = AllianceMight(state, alliance);
            return 1 + All(state).Select(a => a.Value as JsonObject).Count(a => a != null && AllianceMight(state, a) > might);
        }

        // Writes the player's membership into the seed, as the client reads it at start.
        public static void Sync(JsonObject state, JsonObject player) {
            JsonObject alliance = Of(state, player);
            JsonObject seed = Seed(player);
            JsonObject seedPlayer = Obj(seed, "player");
            seedPlayer["allianceId"] = alliance == null ? 0 : AllianceId(alliance);
            seedPlayer["officerType"] = alliance == null ? 0 : OfficerType(alliance, player);
            // The seed holds the diplomacy of the player's alliance only while the player has one.
            if (alliance == null)
                seed.Remove("allianceDiplomacies");
            else {
                JsonObject dip = Obj(seed, "allianceDiplomacies");
                dip["allianceId"] = AllianceId(alliance);
                foreach (string k in new[] { "friendly", "hostile", "friendlyToThem", "friendlyToYou" })
                    Obj(dip, k);
            }
            if (alliance == null)
                seed.Remove("allianceBuff");
            else
                seed["allianceBuff"] = new JsonObject { ["bonus"] = Buffs(alliance) };
            var names = new JsonObject();
            foreach (JsonObject a in All(state).Select(a => a.Value as JsonObject).Where(a => a != null))
                names["a" + AllianceId(a)] = Str(a["name"]);
            seed["allianceNames"] = names;
        }

        public static void SyncMembers(JsonObject state, JsonObject alliance) {
            foreach (JsonObject p in MemberPlayers(state, alliance))
                Sync(state, p);
        }

        // A new player belongs to no alliance (no allianceDiplomacies) and has no mail.
        [SeedPart]
        public static void AllianceSeed(JsonObject seed, JsonObject player) {
            JsonObject seedPlayer = Obj(seed, "player");
            seedPlayer["allianceId"] = 0;
            seedPlayer["officerType"] = 0;
            seed["allianceNames"] = new JsonObject();
            seed["newMailCount"] = 0;
            seed["newReportCount"] = 0;
        }

        // ---- buffs ----

        // The buffs an alliance can raise. The client names t1 (training speed), t2 (the shop),
        // t3 (building speed), t5 (resource production) and t7 (protection, for a time); the
        // levels, effects and costs are the stand-in's own plain figures.
        class BuffDef {
            public int Type, Cate, Sort, MaxLevel, Step, AllianceLevel;
            public bool Temp;
            public string Needs;   // another buff and its level, e.g. "t1:1"
            public long Cost(int level) => 100L * (level + 1);
            public long EnableCost(int level) => 50L * level;
            public long Duration(int level) => 3600L * level;
        }

        static readonly Dictionary<string, BuffDef> BuffDefs = new Dictionary<string, BuffDef> {
            ["t1"] = new BuffDef { Type = 1, Cate = 1, Sort = 1, MaxLevel = 10, Step = 2 },
            ["t2"] = new BuffDef { Type = 2, Cate = 2, Sort = 1, MaxLevel = 1, Step = 1 },
            ["t3"] = new BuffDef { Type = 3, Cate = 1, Sort = 2, MaxLevel = 10, Step = 2, Needs = "t1:1" },
            ["t5"] = new BuffDef { Type = 5, Cate = 3, Sort = 1, MaxLevel = 10, Step = 2, AllianceLevel = 2 },
            ["t7"] = new BuffDef { Type = 7, Cate = 4, Sort = 1, MaxLevel = 5, Step = 1, Temp = true },
        };

        static int BuffLevel(JsonObject alliance, string key) => Int(alliance["buffs"]?[key]?["cLevel"]);

        static JsonObject Buff(JsonObject alliance, string key) {
            BuffDef def = BuffDefs[key];
            JsonObject st = alliance["buffs"]?[key] as JsonObject;
            int level = Int(st?["cLevel"]);
            var deps = new JsonObject { ["aLevel"] = def.AllianceLevel };
            if (def.Needs != null)
                deps["bTypes"] = new JsonObject { [def.Needs.Split(':')[0]] = int.Parse(def.Needs.Split(':')[1]) };
            var buff = new JsonObject {
                ["type"] = def.Type, ["cate"] = def.Cate, ["sort"] = def.Sort, ["tLevel"] = def.MaxLevel, ["cLevel"] = level,
                ["cEffect"] = level * def.Step, ["nEffect"] = Math.Min(level + 1, def.MaxLevel) * def.Step,
                ["cEffects"] = level * def.Step + ",%", ["nEffects"] = Math.Min(level + 1, def.MaxLevel) * def.Step + ",%",
                ["upgradeCost"] = def.Cost(level), ["deps"] = deps,
                ["bTS"] = Long(st?["bTS"]), ["eTS"] = Long(st?["eTS"]),
            };
            if (def.Temp)
                buff["enableCost"] = def.EnableCost(level);
            return buff;
        }

        static JsonObject Buffs(JsonObject alliance) {
            var permanent = new JsonObject();
            var temporary = new JsonObject();
            foreach (var def in BuffDefs)
                (def.Value.Temp ? temporary : permanent)[def.Key] = Buff(alliance, def.Key);
            return new JsonObject { ["permanent"] = permanent, ["temporary"] = temporary };
        }

        // "_ac" upgrade or enable, "t" the buff's type, "uap" the cost the client expects, "clevel"
        // its level on the client. The server charges its own cost.
        [Php("allianceBuff")]
        static JsonObject AllianceBuff(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Require(r);
            if (!IsAdmin(alliance, player))
                throw new Refusal(NotAllowed, "only the chairman and vice chairman manage buffs");
            string key = "t" + r.Int("t");
            if (!BuffDefs.TryGetValue(key, out BuffDef def))
                throw new Refusal(Unknown, "no such buff");
            JsonObject st = Obj(Obj(alliance, "buffs"), key);
            int level = Int(st["cLevel"]);
            if (r.Int("clevel") != level)
                throw new Refusal(Changed, "the buff has changed; reopen it");
            bool active = def.Temp && Long(st["eTS"]) > Now;
            long aep = Long(alliance["aep"]);
            if (r["_ac"] == "upgrade") {
                if (level >= def.MaxLevel)
                    throw new Refusal(MaxLevel, "the buff is at its highest level");
                if (active)
                    throw new Refusal(RequirementNotMet, "the buff cannot be upgraded while it is active");
                if (Int(alliance["level"]) < def.AllianceLevel
                    || def.Needs != null && BuffLevel(alliance, def.Needs.Split(':')[0]) < int.Parse(def.Needs.Split(':')[1]))
                    throw new Refusal(RequirementNotMet, "the requirements of the buff are not met");
                if (aep < def.Cost(level))
                    throw new Refusal(NotEnoughPoints, "not enough alliance points");
                alliance["aep"] = aep - def.Cost(level);
                st["cLevel"] = level + 1;
            } else if (r["_ac"] == "enable") {
                if (!def.Temp)
                    throw new Refusal(Unknown, "the buff is not one to activate");
                if (level <= 0 || active)
                    throw new Refusal(RequirementNotMet, level <= 0 ? "the buff has no level yet" : "the buff is already active");
                if (aep < def.EnableCost(level))
                    throw new Refusal(NotEnoughPoints, "not enough alliance points");
                alliance["aep"] = aep - def.EnableCost(level);
                st["bTS"] = Now;
                st["eTS"] = Now + def.Duration(level);
            } else
                throw new Refusal(Unknown, "unknown action");
            SyncMembers(r.State, alliance);
            return new JsonObject { ["data"] = new JsonObject { ["buffRs"] = Buff(alliance, key), ["aep"] = Long(alliance["aep"]) } };
        }

        // ---- rankings ----

        const int PageSize = 10;

        static JsonObject RankPage(Request r, Func<JsonObject, JsonObject, long> order, Func<JsonObject, JsonObject, JsonObject> row) {
            JsonObject alliance = Require(r);
            var members = MemberPlayers(r.State, alliance).OrderByDescending(p => order(p, Member(alliance, p))).ThenBy(Id).ToList();
            int total = (members.Count + PageSize - 1) / PageSize;
            int page = Math.Max(1, Math.Min(r.Int("page"), total));
            var ranks = new JsonArray();
            for (int i = (page - 1) * PageSize; i < Math.Min(members.Count, page * PageSize); i++) {
                JsonObject entry = row(members[i], Member(alliance, members[i]));
                entry["uid"] = Id(members[i]);
                entry["name"] = Name(members[i]);
                entry["ot"] = OfficerType(alliance, members[i]);
                entry["rank"] = i + 1;
                ranks.Add(entry);
            }
            return new JsonObject { ["page"] = page, ["total"] = total, ["ranks"] = ranks };
        }

        // The members by the points they gathered for the alliance, with the points they own.
        [Php("allianceDonateRank")]
        static JsonObject AllianceDonateRank(Request r) =>
            RankPage(r, (p, m) => Long(Points(p)["pcp"]), (p, m) => new JsonObject { ["point"] = Long(Points(p)["pcp"]), ["realPoint"] = Long(Points(p)["pep"]) });

        // The members by the resources they sent to other members, net and gross.
        [Php("resourceSendRank")]
        static JsonObject ResourceSendRank(Request r) =>
            RankPage(r, (p, m) => Long(m["nd"]), (p, m) => new JsonObject { ["nd"] = Long(m["nd"]), ["gd"] = Long(m["gd"]) });

        // ---- help requests, which the members read on the help channel of the chat ----

        static JsonObject HelpRequest(Request r, int requestType) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Require(r);
            JsonObject city = City(player, r.Int("cid")) ?? throw new Refusal(NoSuchCity, "no such city");
            var line = new JsonObject {
                ["channel"] = ChatRoom.HelpChannel, ["allianceId"] = AllianceId(alliance),
                ["fromUserId"] = Id(player).ToString(), ["fromUserName"] = Name(player),
                ["fromCityId"] = r.Int("cid").ToString(), ["fromCityName"] = Str(city["a1"]) ?? "",
                ["fromCityXCoord"] = Str(city["a2"]) ?? "0", ["fromCityYCoord"] = Str(city["a3"]) ?? "0",
                ["requestType"] = requestType.ToString(), ["requestTime"] = Now.ToString(),
            };
            foreach (string k in new[] { "gold", "resource1", "resource2", "resource3", "resource4", "resource7" })
                line[k] = Long(r, k).ToString();
            return new JsonObject { ["requestId"] = ChatRoom.Add(r.State, line) };
        }

        // "cid" and the amounts "gold", "resource1".."resource4", "resource7".
        [Php("allianceResourceRequest")]
        static JsonObject AllianceResourceRequest(Request r) {
            if (new[] { "gold", "resource1", "resource2", "resource3", "resource4", "resource7" }.All(k => Long(r, k) <= 0))
                throw new Refusal(1408, "no resource asked for");
            return HelpRequest(r, 1);
        }

        [Php("allianceReinforceRequest")]
        static JsonObject AllianceReinforceRequest(Request r) => HelpRequest(r, 0);

        // ---- the shop, open once the t2 buff has a level; prices in the player's alliance points ----

        static readonly Dictionary<int, long> ShopPrices = new Dictionary<int, long> {
            [924] = 500,   // renames the alliance
            [4001] = 20,   // marble, which builds up the alliance's castle
        };

        // The list changes every hour; restTime is what is left of it.
        const long ShopPeriod = 3600;

        [Php("allianceShop")]
        static JsonObject AllianceShop(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Require(r);
            if (BuffLevel(alliance, "t2") <= 0)
                throw new Refusal(ShopClosed, "the alliance shop is not open");
            if (r["_ac"] == "list") {
                var data = new JsonObject();
                foreach (var p in ShopPrices)
                    data[p.Key.ToString()] = p.Value;
                return new JsonObject { ["order"] = string.Join(",", ShopPrices.Keys), ["data"] = data, ["restTime"] = ShopPeriod - Now % ShopPeriod };
            }
            if (r["_ac"] != "buy")
                throw new Refusal(Unknown, "unknown action");
            int itemId = r.Int("itemId");
            if (!ShopPrices.TryGetValue(itemId, out long price))
                throw new Refusal(Unknown, "the shop does not sell this item");
            JsonObject points = Points(player);
            if (Long(points["pep"]) < price)
                throw new Refusal(NotEnoughPoints, "not enough alliance points");
            points["pep"] = Long(points["pep"]) - price;
            AddItem(player, itemId, 1);
            return new JsonObject();
        }

        // Moves the player's unclaimed points into the points the player may spend.
        [Php("claimAlliancePoint")]
        static JsonObject ClaimAlliancePoint(Request r) {
            JsonObject points = Points(Players.Require(r));
            long unclaimed = Long(points["paymentPoint"]);
            points["mbpay_ap"] = Long(points["mbpay_ap"]) + unclaimed;
            points["pep"] = Long(points["pep"]) + unclaimed;
            points["paymentPoint"] = 0;
            return new JsonObject();
        }

        // ---- information ----

        [Php("getAllianceInfo")]
        static JsonObject GetAllianceInfo(Request r) {
            Players.Require(r);
            JsonObject alliance = Get(r.State, r.Int("allianceId")) ?? throw new Refusal(NoSuchAlliance, "no such alliance");
            JsonObject chairman = Chairman(r.State, alliance);
            return new JsonObject {
                ["allianceInfo"] = new JsonObject {
                    ["allianceId"] = AllianceId(alliance), ["allianceName"] = Str(alliance["name"]),
                    ["leaderName"] = chairman == null ? "" : Name(chairman), ["number"] = Members(alliance).Count.ToString(),
                    ["ranking"] = Ranking(r.State, alliance).ToString(), ["might"] = AllianceMight(r.State, alliance).ToString(),
                    ["descript"] = Str(alliance["description"]) ?? "", ["level"] = Int(alliance["level"]),
                    ["mightLimit"] = Long(alliance["matchMight"]), ["levelLimit"] = Int(alliance["matchLevel"]),
                }
            };
        }

        static JsonObject GloryRow(JsonObject state, JsonObject alliance, int rank) {
            JsonObject chairman = Chairman(state, alliance);
            return new JsonObject {
                ["allianceId"] = AllianceId(alliance), ["allianceName"] = Str(alliance["name"]), ["name"] = Str(alliance["name"]),
                ["displayName"] = chairman == null ? "" : Name(chairman), ["leaderName"] = chairman == null ? "" : Name(chairman),
                ["glory"] = Long(alliance["glory"]), ["gloryIcon"] = Str(alliance["gloryIcon"]) ?? "",
                ["rank"] = rank, ["ranking"] = rank, ["membersCount"] = Members(alliance).Count,
                ["might"] = AllianceMight(state, alliance), ["level"] = Int(alliance["level"]),
            };
        }

        // The alliances by glory, "search" narrowing them by name; the season ends each Monday.
        [Php("allianceGlory")]
        static JsonObject AllianceGlory(Request r) {
            JsonObject player = Players.Require(r);
            var ranked = All(r.State).Select(a => a.Value as JsonObject).Where(a => a != null)
                .OrderByDescending(a => Long(a["glory"])).ThenBy(AllianceId).ToList();
            string search = r["search"] ?? "";
            var shown = ranked.Where(a => (Str(a["name"]) ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)).ToList();
            int pages = Math.Max(1, (shown.Count + PageSize - 1) / PageSize);
            int page = Math.Max(1, Math.Min(r.Int("page"), pages));
            var board = new JsonArray();
            foreach (JsonObject a in shown.Skip((page - 1) * PageSize).Take(PageSize))
                board.Add(GloryRow(r.State, a, ranked.IndexOf(a) + 1));
            DateTime today = Server.UtcNow.Date;
            int days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
            long seasonEnd = new DateTimeOffset(today.AddDays(days == 0 ? 7 : days), TimeSpan.Zero).ToUnixTimeSeconds();
            var answer = new JsonObject { ["leaderboard"] = board, ["currentPage"] = page, ["noOfPages"] = pages, ["endTime"] = seasonEnd };
            JsonObject own = Of(r.State, player);
            if (own != null)
                answer["self"] = GloryRow(r.State, own, ranked.IndexOf(own) + 1);
            return answer;
        }

        // ---- the alliance's settings ----

        // The sender's alliance, where the sender is its chairman, who alone changes its settings.
        static JsonObject Managed(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Require(r);
            if (r["allianceId"] != null && r.Int("allianceId") != AllianceId(alliance))
                throw new Refusal(NotInYourAlliance, "not your alliance");
            if (OfficerType(alliance, player) != 1)
                throw new Refusal(NotAllowed, "only the chairman changes the settings of the alliance");
            return alliance;
        }

        // The chairman renames the alliance; the rename item (924) is used up where the player holds one.
        [Php("editAllianceName")]
        static JsonObject EditAllianceName(Request r) {
            JsonObject alliance = Managed(r);
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0)
                throw new Refusal(NameNotAllowed, "the name is empty");
            if (All(r.State).Select(a => a.Value as JsonObject).Any(a => a != alliance && string.Equals(Str(a?["name"]), name, StringComparison.OrdinalIgnoreCase)))
                throw new Refusal(NameTaken, "another alliance has this name");
            JsonObject player = Players.Require(r);
            if (ItemCount(player, 924) > 0)
                AddItem(player, 924, -1);
            alliance["name"] = name;
            foreach (JsonObject p in Players.All(r.State).Select(p => p.Value as JsonObject).Where(p => p?["seed"]?["allianceNames"] != null))
                Seed(p)["allianceNames"]["a" + AllianceId(alliance)] = name;
            return new JsonObject();
        }

        [Php("updateAllianceDes")]
        static JsonObject UpdateAllianceDes(Request r) {
            Managed(r)["description"] = r["description"] ?? "";
            return new JsonObject();
        }

        // The level and might a player needs to join; 0 for none.
        [Php("updateAllianceMatch")]
        static JsonObject UpdateAllianceMatch(Request r) {
            JsonObject alliance = Managed(r);
            alliance["matchLevel"] = Math.Max(0, r.Int("matchLevel"));
            alliance["matchMight"] = Math.Max(0, Long(r, "matchMight"));
            return new JsonObject();
        }

        // ---- help on a member's building ("type" 1) or research ("type" 2) ----

        // The member's queue in the seed: queue_con["city<id>"] entries hold the building type, level,
        // building id, start and end at a0..a4; queue_tch["city<id>"] entries the research id, level,
        // start and end at a0..a3; both hold the helps had and allowed at a7 and a8.
        const long HelpSeconds = 60;   // each help takes a minute off the time left (the stand-in's figure)
        const int DefaultMaxHelps = 10;

        [Php("giveHelp")]
        static JsonObject GiveHelp(Request r) {
            JsonObject helper = Players.Require(r);
            JsonObject alliance = Require(r);
            JsonObject inviter = Player(r.State, r.Int("inviterId")) ?? throw new Refusal(NoSuchPlayer, "no such player");
            if (Member(alliance, inviter) == null)
                throw new Refusal(NotInYourAlliance, "the player is not in your alliance");
            if (inviter == helper)
                throw new Refusal(NotAllowed, "you cannot help yourself");
            bool building = r.Int("type") == 1;
            int cityId = r.Int("cityId"), dataId = r.Int("dataId");
            JsonObject queue = Seed(inviter)[building ? "queue_con" : "queue_tch"]?["city" + cityId] as JsonObject;
            JsonObject entry = queue?.Select(q => q.Value as JsonObject)
                .FirstOrDefault(q => q != null && Int(q[building ? "a2" : "a0"]) == dataId && Long(q[building ? "a4" : "a3"]) > Now);
            if (entry == null)
                throw new Refusal(NothingToHelp, "nothing left to help with");
            string key = string.Join(":", Id(inviter), cityId, building ? "b" : "t", dataId, r.Int("dataLv"));
            JsonArray helpers = Obj(alliance, "helps")[key] as JsonArray ?? (JsonArray)(Obj(alliance, "helps")[key] = new JsonArray());
            if (helpers.Any(h => Int(h) == Id(helper)))
                throw new Refusal(AlreadyHelped, "you already helped with this");
            int max = entry["a8"] == null ? DefaultMaxHelps : Int(entry["a8"]);
            int cur = Int(entry["a7"]);
            if (cur >= max)
                throw new Refusal(HelpFull, "no more help is taken");
            string startKey = building ? "a3" : "a2", endKey = building ? "a4" : "a3";
            long end = Math.Max(Now, Long(entry[endKey]) - HelpSeconds);
            entry[endKey] = end;
            entry["a7"] = cur + 1;
            entry["a8"] = max;
            helpers.Add(Id(helper));
            // The member hears of it with the next chat poll (helpObj), or seed refresh while its chat is on the socket.
            JsonObject received = Obj(Obj(inviter, "helpReceived"), "city" + cityId);
            string itemKey = (building ? "b_" : "t_") + dataId;
            JsonArray list = received[itemKey] as JsonArray ?? (JsonArray)(received[itemKey] = new JsonArray());
            list.Add(new JsonObject {
                [building ? "bid" : "tid"] = dataId, ["helperName"] = Name(helper), ["help_cur"] = cur + 1, ["help_max"] = max,
                ["beginTime"] = Long(entry[startKey]), ["endTime"] = end,
            });
            return new JsonObject();
        }
    }
}
