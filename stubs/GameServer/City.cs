// Stand-in for the game's server: the city and its economy. A player's cities live in the seed
// the client reads at start ("buildings", "resources", "citystats", the queues...); the handlers
// here change that seed as the client's requests mean, so that the next seed the client reads
// shows the same city. The costs, requirements and times of builds, research and training, and the
// quests' objectives and rewards, it takes from the rows of the tables that the client ships, as the
// client does (the client charges the same costs in its copy of the seed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class City {
        // Refusals of the city's requests (the client shows "Error.err_<code>" or the message).
        public const int NoCity = 7001, NotEnoughItems = 7002, NotEnoughGems = 7003, QueueBusy = 7004,
            NoSuchBuilding = 7005, NothingToSpeedUp = 7006, NotEnoughUnits = 7007, NotSold = 7008,
            BadValue = 7009, NotYet = 7010, NoSuchEvent = 7011, NotEnoughResources = 7012, Locked = 7013, Unfinished = 7014;
        // Codes the client itself tests: a name equal to the old one, a name not allowed, and a
        // quest reward already claimed (LevelUp.claim treats 1701 as claimed).
        public const int SameName = 50, NameNotAllowed = 51, AlreadyClaimed = 1701;

        // SpeedUp.PLAYER_ACTION_* of the queues the client speeds up.
        const int QConstruct = 1, QResearch = 3, QTrain = 4, QFortify = 9, QMarch = 10, QScout = 11, QScan = 12;
        // The hourglass items and their minutes (SpeedUp.hourGlassIds / hourGlassTimes).
        static readonly int[] HourGlassIds = { 1, 2, 3, 4, 5, 6, 7, 97, 98, 99 };
        static readonly int[] HourGlassMinutes = { 1, 15, 60, 150, 480, 900, 1440, 4320, 10080, 144000 };
        // Research.TECH_IDS.
        static readonly int[] TechIds = { 1, 2, 3, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 };
        // The quests of the tutorial (FTEConstant.Data), shown to a new player.
        static readonly int[] FirstQuests = { 1111, 1051, 6010, 2011 };
        const int TrainSlots = 6, DestroyItem = 9, TrainSpeedItem = 36;
        // The helps of the alliance a build or a research takes (the stand-in's figure).
        const int MaxHelps = 10;
        // The player level each further city asks for (CityQueue reads "cityRequireLevel"; the
        // stand-in's figures): cities 2 to 4 and the lake town (99).
        static readonly (int order, int level)[] CityRequireLevels = { (2, 10), (3, 20), (4, 30), (99, 35) };

        // ---- JSON and time helpers ----

        public static long Now => Server.Now;

        /// <summary>A number of the state, written as a number or as text.</summary>
        public static long Num(JsonNode node) {
            if (node == null) return 0;
            switch (node.GetValueKind()) {
                case JsonValueKind.Number: return (long)double.Parse(node.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
                case JsonValueKind.String: return double.TryParse(node.GetValue<string>(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (long)d : 0;
                case JsonValueKind.True: return 1;
                default: return 0;
            }
        }

        public static string Text(JsonNode node) =>
            node == null ? "" : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

        /// <summary>The object under the key, made empty where there is none.</summary>
        public static JsonObject Obj(JsonObject parent, string key) {
            if (parent[key] is not JsonObject o)
                parent[key] = o = new JsonObject();
            return o;
        }

        /// <summary>A list the way the client reads it: an object keyed "a0", "a1"...</summary>
        public static JsonObject Arr(params JsonNode[] items) {
            var o = new JsonObject();
            for (int i = 0; i < items.Length; i++)
                o["a" + i] = items[i];
            return o;
        }

        public static JsonNode Copy(JsonNode node) => node?.DeepClone();

        // ---- the player, the city, items and gems ----

        public static JsonObject SeedOf(Request r) =>
            Players.Require(r)["seed"] as JsonObject ?? throw new Refusal(NoCity, "the player has no city");

        /// <summary>The request's city ("cid"), brought up to the present first.</summary>
        public static int CityOf(Request r, JsonObject seed, string field = "cid") {
            int cid = r.Int(field);
            if (seed["buildings"]?["city" + cid] is not JsonObject)
                throw new Refusal(NoCity, "no city " + cid);
            Settle(r.Player, seed, cid);
            return cid;
        }

        public static IEnumerable<int> CityIds(JsonObject seed) =>
            (seed["cities"] as JsonObject ?? new JsonObject()).Select(c => (int)Num(c.Value?["a0"]));

        public static JsonObject CityEntry(JsonObject seed, int cid) =>
            (seed["cities"] as JsonObject ?? new JsonObject()).Select(c => c.Value as JsonObject).FirstOrDefault(c => c != null && Num(c["a0"]) == cid)
            ?? throw new Refusal(NoCity, "no city " + cid);

        public static long ItemCount(JsonObject seed, int itemId) => Num(seed["items"]?["i" + itemId]);

        public static void AddItem(JsonObject seed, int itemId, long count) {
            Obj(seed, "items")["i" + itemId] = ItemCount(seed, itemId) + count;
            Obj(seed, "items_order")["i" + itemId] = Now.ToString();
        }

        /// <summary>Takes count of the item, or refuses where the player has fewer.</summary>
        public static void TakeItem(JsonObject seed, int itemId, long count) {
            long have = ItemCount(seed, itemId);
            if (count <= 0 || have < count)
                throw new Refusal(NotEnoughItems, "not enough of item " + itemId);
            KnightsSeed.AddItems(seed, itemId, -count);
        }

        public static long Gems(JsonObject seed) => Num(seed["player"]?["gems"]) + Num(seed["player"]?["worldGems"]);

        /// <summary>Spends gems as the client does (Payment.CalGems): world gems first, then gems.</summary>
        public static void SpendGems(JsonObject seed, long cost) {
            if (cost < 0 || Gems(seed) < cost)
                throw new Refusal(NotEnoughGems, "not enough gems");
            JsonObject player = Obj(seed, "player");
            long world = Num(player["worldGems"]), gems = Num(player["gems"]);
            if (cost > world) { gems -= cost - world; world = 0; } else world -= cost;
            SetGems(seed, gems, world);
        }

        public static void SetGems(JsonObject seed, long gems, long world) {
            JsonObject player = Obj(seed, "player");
            player["gems"] = gems.ToString();
            player["worldGems"] = world.ToString();
            player["totalGems"] = gems + world;
        }

        /// <summary>Adds to a resource of the city the way Resource.addToSeed does: 0 is gold, 5 the population, others are kept times 3600.</summary>
        public static void AddResource(JsonObject seed, int cid, int type, long amount) {
            JsonObject stats = Obj(Obj(seed, "citystats"), "city" + cid);
            if (type == 0)
                Obj(stats, "gold")["a0"] = Num(stats["gold"]?["a0"]) + amount;
            else if (type == 5)
                Obj(stats, "pop")["a0"] = Num(stats["pop"]?["a0"]) + amount;
            else {
                JsonObject rec = Obj(Obj(Obj(seed, "resources"), "city" + cid), "rec" + type);
                rec["a0"] = Num(rec["a0"]) + amount * 3600;
            }
        }

        /// <summary>
        /// The city's production as the client's UpdateSeed.update_seed reads it ("updateSeed"). The
        /// stocks (gold, population, resources) go along only from a request whose change the client
        /// does not make itself (stocks): the costs of its tables it charges in its own copy too.
        /// </summary>
        public static JsonObject UpdateSeed(JsonObject seed, int cid, bool stocks = false) {
            JsonObject stats = Obj(Obj(seed, "citystats"), "city" + cid), pop = Obj(stats, "pop"), gold = Obj(stats, "gold");
            var production = new JsonObject {
                ["populationCap"] = Num(pop["a1"]), ["laborPopulation"] = Num(pop["a3"]),
                ["happiness"] = Text(pop["a2"]), ["extraHappiness"] = Text(pop["a4"]),
                ["happiness_1"] = Text(pop["a5"]), ["happiness_2"] = Text(pop["a6"]),
                ["taxRate"] = Num(gold["a1"]),
            };
            if (stocks) {
                production["population"] = Num(pop["a0"]);
                production["gold"] = Num(gold["a0"]);
            }
            foreach (var rec in Obj(Obj(seed, "resources"), "city" + cid)) {
                string j = rec.Key.Substring("rec".Length);
                if (stocks) production["resource" + j + "x3600"] = Num(rec.Value?["a0"]);
                production["resource" + j + "Capx3600"] = Num(rec.Value?["a1"]);
                production["resource" + j + "Productivity"] = Num(rec.Value?["a2"]);
                production["resource" + j + "Upkeep"] = Num(rec.Value?["a3"]);
            }
            return new JsonObject { ["city"] = new JsonObject { [cid.ToString()] = new JsonObject { ["production"] = production } } };
        }

        // ---- a new city ----

        /// <summary>The city's parts of a new player's seed; the cities list (seed["cities"]) must be there already.</summary>
        [SeedPart]
        public static void CityParts(JsonObject seed, JsonObject player) {
            foreach (int cid in CityIds(seed).ToList())
                FillCity(seed, cid);
            // The old tutorial's first step, where every new player begins (FTELocalServer.fillSeedByStep):
            // the academy in slot 2 and a farm in slot 100; the step claims the academy's quest at once.
            int first = CityIds(seed).First();
            Buildings(seed, first)["pos2"] = Arr("11", "1", "2", NextBuildingId(seed));
            Buildings(seed, first)["pos100"] = Arr("1", "1", "100", NextBuildingId(seed));
            FieldRates(seed, first);
            JsonObject tech = Obj(seed, "tech");
            foreach (int t in TechIds)
                tech["tch" + t] = 0;
            seed["items"] = new JsonObject { ["i1"] = 5, ["i2"] = 2, ["i111"] = 1, ["i121"] = 1, ["i131"] = 1, ["i141"] = 1, ["i599"] = 1, ["i922"] = 1, ["i923"] = 1 };
            seed["items_order"] = new JsonObject();
            seed["quests"] = new JsonObject();
            seed["questdisplayorder"] = Arr(FirstQuests.Select(q => (JsonNode)q).ToArray());
            seed["questrecommendationorder"] = Arr(FirstQuests.Select(q => (JsonNode)q).ToArray());
            var bonus = new JsonObject();
            for (int r = 0; r <= 7; r++)
                bonus["bC1" + r + "00"] = new JsonObject { ["bT1" + r + "01"] = 0 };
            bonus["bC2600"] = new JsonObject { ["bT2601"] = "0" };
            bonus["bC2700"] = new JsonObject { ["bT2701"] = "0" };
            bonus["bC3200"] = new JsonObject { ["bT3201"] = "0", ["bT3202"] = "0" };
            bonus["bC4000"] = new JsonObject { ["bT4001"] = "0", ["bT4002"] = "0", ["bT4003"] = "0" };
            seed["bonus"] = bonus;
            seed["playerEffects"] = new JsonObject();
            seed["shop_params"] = new JsonObject {
                ["buy_upgrade_rate_building"] = "1", ["buy_upgrade_rate_research"] = "1", ["buy_speedup_rate_march"] = "1",
                ["buy_speedup_rate_training"] = "1", ["buy_speedup_rate_fortify"] = "1", ["buy_speedup_rate_scout"] = "1",
            };
            seed["popInstantPurchase"] = 0;
            var requireLevels = new JsonObject();
            foreach (var (order, level) in CityRequireLevels)
                requireLevels["city" + order] = level;
            seed["cityRequireLevel"] = requireLevels;
            Items.SeedParts(seed, player);
            Events.SeedParts(seed, player);
        }

        /// <summary>A fresh castle for the city: the castle and the wall at level 1, starting resources, empty queues.</summary>
        public static void FillCity(JsonObject seed, int cid) {
            string c = "city" + cid;
            Obj(seed, "buildings")[c] = new JsonObject {
                ["pos0"] = Arr("0", "1", "0", NextBuildingId(seed)),
                ["pos1"] = Arr("19", "1", "1", NextBuildingId(seed) + 1),
            };
            var resources = new JsonObject();
            for (int r = 1; r <= 7; r++)
                resources["rec" + r] = Arr(r <= 4 ? 5000L * 3600 : 0, 100000L * 3600, r <= 4 ? 100 : 0, 0);
            Obj(seed, "resources")[c] = resources;
            Obj(seed, "citystats")[c] = new JsonObject {
                ["pop"] = Arr(50, 200, "100", 0, "100", "0", "0"),
                ["gold"] = Arr(1000, 20),
                ["gate"] = "0",
            };
            Obj(seed, "queue_con")[c] = new JsonObject();
            Obj(seed, "queue_tch")[c] = new JsonObject();
            Obj(seed, "units")[c] = new JsonObject();
            Obj(seed, "fortifications")[c] = new JsonObject();
            var train = new JsonObject();
            var fortify = new JsonObject();
            for (int s = 1; s <= TrainSlots; s++) {
                train["t" + s] = EmptySlot(s);
                fortify["f" + s] = EmptySlot(s);
            }
            Obj(seed, "training_queue")["c" + cid] = train;
            Obj(seed, "fortify_queue")["c" + cid] = fortify;
            Obj(seed, "wilderness")[c] = new JsonObject();
            Obj(seed, "antiscouting")[c] = 0;
            // No march, no scouting, no knight and no posts held yet (the client reads them for each city).
            Obj(Obj(seed, "outgoing_marches"), "c" + cid);
            Obj(seed, "scouting")[c] = Marches.NoScouting();
            Obj(Obj(seed, "knights"), c);
            Obj(seed, "leaders")[c] = new JsonObject { ["resourcefulnessKnightId"] = "0", ["politicsKnightId"] = "0", ["combatKnightId"] = "0", ["intelligenceKnightId"] = "0" };
            Events.FillCity(seed, cid);
        }

        static JsonObject EmptySlot(int id) => new JsonObject {
            ["id"] = id, ["type"] = 0, ["quant"] = 0, ["eta"] = 0, ["ticker"] = 0, ["needed"] = 0, ["progress"] = 0, ["status"] = 0, ["canCancel"] = 0,
        };

        static long NextBuildingId(JsonObject seed) =>
            1 + (seed["buildings"] as JsonObject ?? new JsonObject()).SelectMany(city => (city.Value as JsonObject ?? new JsonObject()).Select(b => Num(b.Value?["a3"]))).DefaultIfEmpty(0).Max();

        // ---- time passing: production and finished queues ----

        /// <summary>Brings the city up to now: resources and gold grow by their hourly rates, finished builds, research and training land.</summary>
        public static void Settle(JsonObject player, JsonObject seed, int cid) {
            long now = Now;
            JsonObject clocks = Obj(player, "cityClock");
            long last = clocks[cid.ToString()] == null ? now : Num(clocks[cid.ToString()]);
            clocks[cid.ToString()] = now;
            long dt = Math.Max(0, now - last);
            // Stocks are kept times 3600, so an hourly rate times the seconds is the gain.
            foreach (var rec in Obj(Obj(seed, "resources"), "city" + cid)) {
                if (rec.Value is not JsonObject r) continue;
                long amount = Num(r["a0"]), cap = Num(r["a1"]), grown = amount + (Num(r["a2"]) - Num(r["a3"])) * dt;
                r["a0"] = Math.Max(0, amount >= cap ? Math.Min(amount, grown) : Math.Min(cap, grown));
            }
            JsonObject stats = Obj(Obj(seed, "citystats"), "city" + cid);
            JsonObject gold = Obj(stats, "gold");
            // Tax is population times rate / 100 an hour; the part short of a whole gold waits for the next time.
            long taxed = Num(clocks["g" + cid]) + Num(stats["pop"]?["a0"]) * Num(gold["a1"]) * dt;
            gold["a0"] = Num(gold["a0"]) + taxed / 360000;
            clocks["g" + cid] = taxed % 360000;

            JsonObject buildings = Obj(Obj(seed, "buildings"), "city" + cid);
            JsonObject cons = Obj(Obj(seed, "queue_con"), "city" + cid);
            foreach (var q in cons.ToList()) {
                if (q.Value is not JsonObject e || Num(e["a4"]) > now) continue;
                string pos = "pos" + Num(e["a9"]);
                if (Num(e["a1"]) <= 0) buildings.Remove(pos);
                else if (buildings[pos] is JsonObject b) b["a1"] = Num(e["a1"]).ToString();
                cons.Remove(q.Key);
                FieldRates(seed, cid);
            }
            JsonObject tch = Obj(Obj(seed, "queue_tch"), "city" + cid);
            foreach (var q in tch.ToList()) {
                if (q.Value is not JsonObject e || Num(e["a3"]) > now) continue;
                Obj(seed, "tech")["tch" + Num(e["a0"])] = Num(e["a1"]).ToString();
                tch.Remove(q.Key);
            }
            LandTroops(Obj(Obj(seed, "training_queue"), "c" + cid), Obj(Obj(seed, "units"), "city" + cid), "unt", now);
            LandTroops(Obj(Obj(seed, "fortify_queue"), "c" + cid), Obj(Obj(seed, "fortifications"), "city" + cid), "fort", now);
        }

        /// <summary>The fields (farm, sawmill, quarry, mine: types 1 to 4) set their resource's rate: the city's
        /// 100 an hour and 100 more for each level of its fields.</summary>
        static void FieldRates(JsonObject seed, int cid) {
            for (int t = 1; t <= 4; t++)
                Obj(Obj(Obj(seed, "resources"), "city" + cid), "rec" + t)["a2"] =
                    100 + 100 * Buildings(seed, cid).Where(f => Num(f.Value?["a0"]) == t).Sum(f => Num(f.Value["a1"]));
        }

        /// <summary>The city's troops as the client reads them (city_unit_count, updateCityUnits): u&lt;unit&gt; = count.</summary>
        public static JsonObject UnitCount(JsonObject units) {
            var count = new JsonObject();
            foreach (var u in units)
                if (u.Key.StartsWith("unt"))
                    count["u" + u.Key.Substring(3)] = Num(u.Value);
            return count;
        }

        static void LandTroops(JsonObject slots, JsonObject owned, string prefix, long now) {
            foreach (var s in slots) {
                if (s.Value is not JsonObject slot || Num(slot["quant"]) <= 0 || Num(slot["eta"]) > now) continue;
                string key = prefix + Num(slot["type"]);
                owned[key] = Num(owned[key]) + Num(slot["quant"]);
                slot["quant"] = 0;
            }
        }

        // ---- times: the client's own, from the rows of the tables that it ships ----

        /// <summary>The "data" of a table that the client ships (Resources/Data beside the program); null where there is none.</summary>
        internal static JsonNode Rows(string name) {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Data", name + ".txt");
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))["data"] : null;
        }

        /// <summary>The rows of a CSV table that the client ships (Resources/Data/name.csv), each its columns, the header first.</summary>
        internal static IEnumerable<string[]> CsvRows(string name) =>
            File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", name + ".csv")).Select(l => l.Split(','));

        /// <summary>The columns of the row of id in a CSV table that the client ships; null where there is none.</summary>
        internal static string[] CsvRow(string name, long id) => CsvRows(name).FirstOrDefault(c => c[0] == id.ToString());

        static string Race(Request r) => "_" + Num(r.Player?["race"]);

        // The times as the client works them out for a player without research, knights, alliance or god
        // buffs that shorten them. A build (Building.getBuildTimeForLevel): the level's row (c.a6); none: 0.
        static long BuildSeconds(Request r, int type, long level) => Num(BuildingRow(r, type, level)?["c"]?["a6"]);

        static JsonNode BuildingRow(Request r, int type, long level) => Rows("building" + Race(r))?["b" + type]?["l" + level];

        // The first level of these technologies has its own time (Research.getResearchAloneTime).
        static readonly Dictionary<int, long> FirstResearchSeconds = new() { [1] = 30, [2] = 40, [3] = 50, [4] = 60, [6] = 30, [18] = 70 };

        /// <summary>A research: the technology's row (c.a10), doubled for each level after the first.</summary>
        static long ResearchSeconds(int tid, long level) => level == 1 && FirstResearchSeconds.TryGetValue(tid, out long first) ? first
            : Num(Rows("gamedata")?["research"]?["t" + tid]?["c"]?["a10"]) << (int)(level - 1);

        /// <summary>Training (Barracks.trainTime, Walls.trainTime): the row's time (c.a6) for each; a unit's over the
        /// command centres' training (their levels and 9 each, over 10) times 1 + a tenth of its own building's level.</summary>
        static long TrainSeconds(Request r, JsonObject seed, int cid, bool walls, int type, long quant) {
            long time = Num(TroopRow(r, walls, type)?["c"]?["a6"]) * quant;
            var built = Buildings(seed, cid).Select(b => (type: Num(b.Value?["a0"]), level: Num(b.Value?["a1"]))).Where(b => b.level > 0).ToList();
            float training = built.Where(b => b.type == 13).Sum(b => b.level + 9) / 10f;
            if (walls || training == 0) return walls ? time : 1;
            int home = type is 7 or 8 or 16 ? 17 : type is >= 9 and <= 12 or 15 ? 16 : type < 100 ? 15 : 0;
            long homeLevel = built.Where(b => b.type == home).Select(b => b.level).DefaultIfEmpty(0).Max();
            return (long)Math.Max(1, Math.Ceiling(1f * time / (training * (1 + homeLevel * 0.1f))));
        }

        // ---- costs and requirements: the client's own checks, from the same rows ----

        /// <summary>What the city holds of a cost's kind: gold (0), a resource (1 to 4), the idle people (5: beyond the labour).</summary>
        static long Stock(JsonObject seed, int cid, int type) {
            JsonObject stats = Obj(Obj(seed, "citystats"), "city" + cid);
            return type == 0 ? Num(stats["gold"]?["a0"]) : type == 5 ? Num(stats["pop"]?["a0"]) - Num(stats["pop"]?["a3"])
                : Num(seed["resources"]?["city" + cid]?["rec" + type]?["a0"]) / 3600;
        }

        /// <summary>Takes a row's costs (c: a0 gold, a1 to a4 resources, a5 people; the kinds 0 to last) times mul from
        /// the city, or refuses where it holds less of one; take false checks only.</summary>
        static void Charge(JsonObject seed, int cid, JsonNode costs, long mul, int last, bool take = true) {
            for (int t = 0; t <= last; t++)
                if (Num(costs?["a" + t]) * mul > Stock(seed, cid, t))
                    throw new Refusal(NotEnoughResources, "not enough of resource " + t);
            for (int t = 0; take && t <= last; t++)
                AddResource(seed, cid, t, -Num(costs?["a" + t]) * mul);
        }

        /// <summary>A cancel gives back half of the costs of kinds 0 to 4 (rounded down), as the client does.</summary>
        static void Refund(JsonObject seed, int cid, JsonNode costs, long mul) {
            for (int t = 0; t <= 4; t++)
                AddResource(seed, cid, t, Num(costs?["a" + t]) * mul / 2);
        }

        internal static long MaxLevel(JsonObject seed, int cid, int type) =>
            Buildings(seed, cid).Where(b => Num(b.Value?["a0"]) == type).Select(b => Num(b.Value["a1"])).DefaultIfEmpty(0).Max();

        /// <summary>Refuses what a building's or a troop's requirements (r) lock: r11 the player's level, r1_X the
        /// level of building X in the city, r2_X that of technology X.</summary>
        static void Unlock(JsonObject seed, int cid, JsonNode reqs) {
            foreach (var (key, value) in reqs as JsonObject ?? new JsonObject()) {
                long own = key == "r11" ? Num(seed["player"]?["title"]) : key.StartsWith("r1_") ? MaxLevel(seed, cid, int.Parse(key.Substring(3)))
                    : key.StartsWith("r2_") ? TechLevel(seed, int.Parse(key.Substring(3))) : Num(value);
                if (own < Num(value)) throw new Refusal(Locked, key + " asks for level " + Num(value));
            }
        }

        /// <summary>The same for a technology's level lv (Utility.checkreq): r11.p2 the player's level, r1.bX building X,
        /// r2.tX technology X, each a level (a0 1) or an offset (from the player's level, from lv); the academy at lv at least.</summary>
        static void UnlockResearch(JsonObject seed, int cid, JsonNode reqs, long lv) {
            static long Need(JsonNode q, long from) => Num(q?["a0"]) == 1 ? Num(q["a1"]) : from + Num(q?["a1"]);
            long title = Num(seed["player"]?["title"]);
            if (reqs?["r11"]?["p2"] is JsonNode p2 && title < Need(p2, title)) throw new Refusal(Locked, "the player's level is too low");
            foreach (var (b, q) in reqs?["r1"] as JsonObject ?? new JsonObject())
                if (MaxLevel(seed, cid, int.Parse(b.Substring(1))) < (b == "b11" ? Math.Max(Need(q, lv), lv) : Need(q, lv)))
                    throw new Refusal(Locked, "building " + b + " is too low");
            foreach (var (t, q) in reqs?["r2"] as JsonObject ?? new JsonObject())
                if (TechLevel(seed, int.Parse(t.Substring(1))) < Need(q, lv)) throw new Refusal(Locked, "technology " + t + " is too low");
        }

        // ---- buildings ----

        static JsonObject Buildings(JsonObject seed, int cid) => Obj(Obj(seed, "buildings"), "city" + cid);
        static JsonObject BuildQueue(JsonObject seed, int cid) => Obj(Obj(seed, "queue_con"), "city" + cid);

        static JsonObject Times(long start, long needed, int maxHelps = 0) => new JsonObject {
            ["reqmicrotime"] = start, ["resmicrotime"] = start, ["timeNeeded"] = needed, ["help_cur"] = 0, ["help_max"] = maxHelps,
        };

        /// <summary>The building at the slot, or the refusal where it is not the one the request names.</summary>
        static JsonObject BuildingAt(JsonObject seed, int cid, int pos, long level, int type) {
            if (Buildings(seed, cid)["pos" + pos] is not JsonObject b || Num(b["a1"]) != level || Num(b["a0"]) != type)
                throw new Refusal(NoSuchBuilding, "no building of type " + type + " at level " + level + " in slot " + pos);
            return b;
        }

        /// <summary>Starts a build of the slot to level lv (a new building where lv is 1).</summary>
        [Php("construct")]
        static JsonObject Construct(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), pos = r.Int("pos"), lv = r.Int("lv"), type = r.Int("type");
            if (BuildQueue(seed, cid).Count > 0)
                throw new Refusal(QueueBusy, "the city is already building");
            // As Building.buildAction: the level's requirements met, its costs of kinds 0 to 4 taken.
            JsonNode row = BuildingRow(r, type, lv) ?? throw new Refusal(BadValue, "no level " + lv + " of building " + type);
            Unlock(seed, cid, row["r"]);
            Charge(seed, cid, row["c"], 1, 4, false);
            long bid = NewOrExisting(seed, cid, pos, lv, type);
            Charge(seed, cid, row["c"], 1, 4);
            long now = Now, needed = BuildSeconds(r, type, lv);
            BuildQueue(seed, cid)["a0"] = Arr(type, lv, bid, now, now + needed, needed, needed, 0, MaxHelps, pos, lv - 1);
            JsonObject answer = Times(now, needed, MaxHelps);
            answer["buildingId"] = bid;
            return answer;
        }

        /// <summary>The id of the building the build raises: an existing one a level below, or a new one in an empty slot.</summary>
        static long NewOrExisting(JsonObject seed, int cid, int pos, int lv, int type) {
            if (lv < 1) throw new Refusal(BadValue, "bad level " + lv);
            if (lv > 1)
                return Num(BuildingAt(seed, cid, pos, lv - 1, type)["a3"]);
            if (Buildings(seed, cid)["pos" + pos] is JsonObject old && Num(old["a1"]) > 0)
                throw new Refusal(NoSuchBuilding, "slot " + pos + " is taken");
            long bid = NextBuildingId(seed);
            Buildings(seed, cid)["pos" + pos] = Arr(type.ToString(), "0", pos.ToString(), bid);
            return bid;
        }

        /// <summary>Builds the level at once for the gems the client priced it at.</summary>
        [Php("instantBuild")]
        static JsonObject InstantBuild(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), pos = r.Int("pos"), lv = r.Int("lv"), type = r.Int("type");
            var queued = BuildQueue(seed, cid)["a0"];
            if (queued != null && Num(queued["a9"]) == pos)
                throw new Refusal(QueueBusy, "slot " + pos + " is being built");
            long gems = r.Int("gems");
            if (Gems(seed) < gems) throw new Refusal(NotEnoughGems, "not enough gems");
            // The gems pay the time and what the city lacks (Building.purchaseBuild takes no resources).
            Unlock(seed, cid, (BuildingRow(r, type, lv) ?? throw new Refusal(BadValue, "no level " + lv + " of building " + type))["r"]);
            long bid = NewOrExisting(seed, cid, pos, lv, type);
            SpendGems(seed, gems);
            Buildings(seed, cid)["pos" + pos]["a1"] = lv.ToString();
            FieldRates(seed, cid);
            return new JsonObject { ["buildingId"] = bid, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>Takes the building down to level lv (0 removes it), over half the time of the level.</summary>
        [Php("delete")]
        static JsonObject Delete(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), pos = r.Int("pos"), lv = r.Int("lv"), type = r.Int("type");
            if (BuildQueue(seed, cid).Count > 0)
                throw new Refusal(QueueBusy, "the city is already building");
            long bid = Num(BuildingAt(seed, cid, pos, lv + 1, type)["a3"]);
            long now = Now, needed = Math.Max(1, BuildSeconds(r, type, lv + 1) / 2);
            BuildQueue(seed, cid)["a0"] = Arr(type, lv, bid, now, now + needed, needed, needed, 0, 0, pos, lv + 1);
            JsonObject answer = Times(now, needed);
            answer["buildingId"] = bid;
            return answer;
        }

        /// <summary>Stops the build in the slot; a building that had no level yet goes away.</summary>
        [Php("cancelBuild")]
        static JsonObject CancelBuild(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), pos = r.Int("pos");
            JsonObject queue = BuildQueue(seed, cid);
            var entry = queue.FirstOrDefault(q => Num(q.Value?["a9"]) == pos);
            if (entry.Value == null)
                throw new Refusal(NothingToSpeedUp, "nothing is being built in slot " + pos);
            queue.Remove(entry.Key);
            // As Building.cancelAction: half the cost of an upgrade back; none for a new building or a take-down.
            if (Buildings(seed, cid)["pos" + pos] is JsonObject b && Num(b["a1"]) > 0 && Num(entry.Value["a1"]) > Num(b["a1"]))
                Refund(seed, cid, BuildingRow(r, (int)Num(b["a0"]), Num(entry.Value["a1"]))?["c"], 1);
            if (Buildings(seed, cid)["pos" + pos] is JsonObject n && Num(n["a1"]) == 0)
                Buildings(seed, cid).Remove("pos" + pos);
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>Destroys a building at once, for one of item 9 (Building.destructAction).</summary>
        [Php("destruct")]
        static JsonObject Destruct(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), pos = r.Int("pos");
            if (Buildings(seed, cid)["pos" + pos] is not JsonObject b || Num(b["a3"]) != r.Int("bid"))
                throw new Refusal(NoSuchBuilding, "no building " + r["bid"] + " in slot " + pos);
            if (BuildQueue(seed, cid).Any(q => Num(q.Value?["a9"]) == pos))
                throw new Refusal(QueueBusy, "slot " + pos + " is being built");
            TakeItem(seed, DestroyItem, 1);
            Buildings(seed, cid).Remove("pos" + pos);
            return new JsonObject();
        }

        // ---- research ----

        static long TechLevel(JsonObject seed, int tid) => Num(seed["tech"]?["tch" + tid]);

        static JsonNode TechRow(int tid) => Rows("gamedata")?["research"]?["t" + tid] ?? throw new Refusal(BadValue, "no technology " + tid);

        [Php("research")]
        static JsonObject StartResearch(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), lv = r.Int("lv"), tid = r.Int("tid");
            JsonObject queue = Obj(Obj(seed, "queue_tch"), "city" + cid);
            if (queue.Count > 0)
                throw new Refusal(QueueBusy, "the city is already researching");
            if (lv < 1 || TechLevel(seed, tid) != lv - 1)
                throw new Refusal(BadValue, "technology " + tid + " is not at level " + (lv - 1));
            // As Research.upgrade: the row's requirements, its costs of kinds 0 to 4 doubled for each level after the first.
            JsonNode row = TechRow(tid);
            UnlockResearch(seed, cid, row["r"], lv);
            Charge(seed, cid, row["c"], 1L << (lv - 1), 4);
            long now = Now, needed = ResearchSeconds(tid, lv);
            queue["a0"] = Arr(tid, lv, now, now + needed, 0, needed, "", 0, MaxHelps);
            JsonObject answer = Times(now, needed, MaxHelps);
            answer["techId"] = tid;
            return answer;
        }

        [Php("instantResearch")]
        static JsonObject InstantResearch(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), lv = r.Int("lv"), tid = r.Int("tid");
            if (lv < 1 || TechLevel(seed, tid) != lv - 1)
                throw new Refusal(BadValue, "technology " + tid + " is not at level " + (lv - 1));
            if (Obj(Obj(seed, "queue_tch"), "city" + cid)["a0"] is JsonObject q && Num(q["a0"]) == tid)
                throw new Refusal(QueueBusy, "technology " + tid + " is being researched");
            JsonNode row = TechRow(tid);
            UnlockResearch(seed, cid, row["r"], lv);
            SpendGems(seed, r.Int("gems"));
            // Research.purchaseResearch takes the costs too: what the city lacks the gems paid.
            for (int t = 0; t <= 4; t++)
                AddResource(seed, cid, t, -Math.Min(Num(row["c"]?["a" + t]) << (lv - 1), Stock(seed, cid, t)));
            Obj(seed, "tech")["tch" + tid] = lv.ToString();
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        // ---- troops and defenses ----

        static JsonNode TroopRow(Request r, bool walls, int type) => Rows("troop" + Race(r))?[walls ? "fort" : "unit"]?[(walls ? "f" : "u") + type];

        static JsonObject Slots(JsonObject seed, int cid, bool walls) =>
            Obj(Obj(seed, walls ? "fortify_queue" : "training_queue"), "c" + cid);

        static JsonObject Slot(JsonObject seed, int cid, bool walls, int slot) =>
            Slots(seed, cid, walls)[(walls ? "f" : "t") + slot] as JsonObject ?? throw new Refusal(NoSuchBuilding, "no queue slot " + slot);

        /// <summary>Starts training in the slot; it begins when the slots before it end. Item 36 (Barracks.TRAIN_SPEED_ITEM) trains in 70% of the time.</summary>
        static JsonObject Train(Request r, bool walls) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), type = r.Int("type"), quant = r.Int("quant"), iid = r.Int("iid");
            JsonObject slot = Slot(seed, cid, walls, r.Int("slot"));
            long now = Now;
            if (Num(slot["eta"]) > now)
                throw new Refusal(QueueBusy, "queue slot " + r["slot"] + " is busy");
            if (type <= 0 || quant <= 0)
                throw new Refusal(BadValue, "nothing to train");
            // As the barracks and the wall: the troop's requirements, a barracks for each training under way, the
            // row's costs of kinds 0 to 5 for each.
            JsonNode row = TroopRow(r, walls, type) ?? throw new Refusal(BadValue, "no troop " + type);
            Unlock(seed, cid, row["r"]);
            if (!walls && Buildings(seed, cid).Count(b => Num(b.Value?["a0"]) == 13 && Num(b.Value["a1"]) > 0) <= Slots(seed, cid, false).Count(s => Num(s.Value?["eta"]) > now))
                throw new Refusal(QueueBusy, "no barracks is free");
            Charge(seed, cid, row["c"], quant, 5, false);
            long needed = TrainSeconds(r, seed, cid, walls, type, quant);
            if (iid == TrainSpeedItem) {
                TakeItem(seed, iid, 1);
                needed = needed * 7 / 10;
            }
            Charge(seed, cid, row["c"], quant, 5);
            long start = Math.Max(now, Slots(seed, cid, walls).Select(s => Num(s.Value?["eta"])).DefaultIfEmpty(0).Max());
            slot["type"] = type; slot["quant"] = quant; slot["ticker"] = start; slot["eta"] = start + needed;
            slot["needed"] = needed; slot["progress"] = 0; slot["status"] = 1; slot["canCancel"] = 1;
            var answer = new JsonObject {
                ["initTS"] = start, ["timeNeeded"] = needed, ["ticksNeeded"] = needed, ["status"] = 1, ["canCancel"] = 1,
                [walls ? "fortifyId" : "trainingId"] = Num(slot["id"]), ["might"] = Num(seed["player"]?["might"]),
                ["updateSeed"] = UpdateSeed(seed, cid),
            };
            return answer;
        }

        /// <summary>Cancels the slot's training; the slots after it move earlier by the time it would still have taken.</summary>
        static JsonObject Untrain(Request r, bool walls) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            JsonObject slot = Slot(seed, cid, walls, r.Int("slot"));
            long now = Now, eta = Num(slot["eta"]);
            if (eta <= now || Num(slot["quant"]) <= 0)
                throw new Refusal(NothingToSpeedUp, "queue slot " + r["slot"] + " is not training");
            Refund(seed, cid, TroopRow(r, walls, (int)Num(slot["type"]))?["c"], Num(slot["quant"]));
            long freed = eta - Math.Max(now, Num(slot["ticker"]));
            foreach (var s in Slots(seed, cid, walls))
                if (s.Value is JsonObject other && other != slot && Num(other["ticker"]) >= eta) {
                    other["ticker"] = Num(other["ticker"]) - freed;
                    other["eta"] = Num(other["eta"]) - freed;
                }
            slot["quant"] = 0; slot["eta"] = now - 10; slot["status"] = now - 10;
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid), ["might"] = Num(seed["player"]?["might"]) };
        }

        [Php("trainUnit")] static JsonObject TrainUnit(Request r) => Train(r, false);
        [Php("trainDefense")] static JsonObject TrainDefense(Request r) => Train(r, true);
        [Php("removeTraining")] static JsonObject RemoveTraining(Request r) => Untrain(r, false);
        [Php("removeFortifications")] static JsonObject RemoveFortifications(Request r) => Untrain(r, true);

        [Php("dismissUnits")]
        static JsonObject DismissUnits(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), quant = r.Int("quant");
            JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
            string key = "unt" + r.Int("type");
            if (quant <= 0 || Num(units[key]) < quant)
                throw new Refusal(NotEnoughUnits, "not enough units of type " + r["type"]);
            units[key] = Num(units[key]) - quant;
            return new JsonObject();
        }

        // ---- speed-ups ----

        /// <summary>The queue's entry that ends when, or the refusal where nothing of it is running.</summary>
        static long SpeedUpQueue(Request r, JsonObject seed, int cid, int kind, long seconds) {
            long now = Now;
            switch (kind) {
                case QConstruct:
                case QResearch: {
                    JsonObject e = Obj(Obj(seed, kind == QConstruct ? "queue_con" : "queue_tch"), "city" + cid)["a0"] as JsonObject;
                    string start = kind == QConstruct ? "a3" : "a2", end = kind == QConstruct ? "a4" : "a3";
                    if (e == null || Num(e[end]) <= now) throw new Refusal(NothingToSpeedUp, "nothing to speed up");
                    long cut = Math.Min(seconds, Num(e[end]) - now);
                    e[start] = Num(e[start]) - cut;
                    e[end] = Num(e[end]) - cut;
                    long eta = Num(e[end]);
                    Settle(r.Player, seed, cid);
                    return eta;
                }
                case QTrain:
                case QFortify: {
                    JsonObject slots = Slots(seed, cid, kind == QFortify);
                    var running = slots.Select(s => s.Value as JsonObject).Where(s => s != null && Num(s["eta"]) > now && Num(s["quant"]) > 0).ToList();
                    var current = running.OrderBy(s => Num(s["eta"])).FirstOrDefault();
                    if (r["target"] != null && r.Int("target") > 0)
                        current = running.FirstOrDefault(s => Num(s["id"]) == r.Int("target"));
                    if (current == null) throw new Refusal(NothingToSpeedUp, "nothing to speed up");
                    // As Barracks.Queue.SpeedUp: every waiting slot moves earlier with it.
                    long cut = Math.Min(seconds, Num(current["eta"]) - now);
                    foreach (var s in running) {
                        s["ticker"] = Num(s["ticker"]) - cut;
                        s["eta"] = Num(s["eta"]) - cut;
                    }
                    long eta = Num(current["eta"]);
                    Settle(r.Player, seed, cid);
                    return eta;
                }
                case QMarch: {
                    // The march as the march requests keep it in "outgoing_marches": it speeds the leg still under way.
                    JsonObject m = seed["outgoing_marches"]?["c" + cid]?["m" + r.Int("target")] as JsonObject
                        ?? throw new Refusal(NothingToSpeedUp, "no march " + r["target"]);
                    string leg = Num(m["destinationUnixTime"]) > now ? "destinationUnixTime" : "returnUnixTime";
                    if (Num(m[leg]) <= now) throw new Refusal(NothingToSpeedUp, "the march is back");
                    long eta = Math.Max(now, Num(m[leg]) - seconds);
                    long cut = Num(m[leg]) - eta;
                    m[leg] = eta.ToString();
                    if (leg == "destinationUnixTime") m["returnUnixTime"] = (Num(m["returnUnixTime"]) - cut).ToString();
                    return eta;
                }
                default: {
                    // A scan's cool-down (Events.ScanTiles) or the scout under way (kept by the scout request under player["scout"]).
                    JsonObject timer = (kind == QScan ? r.Player["mineScan"] : r.Player["scout"]) as JsonObject;
                    string end = kind == QScan ? "unfreezeTS" : "endTime";
                    if (timer == null || Num(timer[end]) <= now) throw new Refusal(NothingToSpeedUp, "nothing to speed up");
                    long eta = Math.Max(now, Num(timer[end]) - seconds);
                    timer[end] = eta;
                    return eta;
                }
            }
        }

        /// <summary>An hourglass on a queue: the queue ends that many minutes sooner.</summary>
        [Php("constructionApplySpeedUp")]
        [Php("speedupResearch")]
        [Php("trainingApplySpeedUp")]
        [Php("fortifyingApplySpeedUp")]
        [Php("marchApplySpeedUp")]
        [Php("scoutApplySpeedUp")]
        [Php("scanApplySpeedUp")]
        static JsonObject ApplySpeedUp(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), iid = r.Int("iid");
            int glass = Array.IndexOf(HourGlassIds, iid);
            if (glass < 0) throw new Refusal(NotSold, "item " + iid + " is no speed-up");
            int kind = r.Name switch {
                "constructionApplySpeedUp" => QConstruct, "speedupResearch" => QResearch, "trainingApplySpeedUp" => QTrain,
                "fortifyingApplySpeedUp" => QFortify, "marchApplySpeedUp" => QMarch, "scoutApplySpeedUp" => QScout, _ => QScan,
            };
            if (ItemCount(seed, iid) < 1) throw new Refusal(NotEnoughItems, "no item " + iid);
            long eta = SpeedUpQueue(r, seed, cid, kind, HourGlassMinutes[glass] * 60L);
            TakeItem(seed, iid, 1);
            return new JsonObject { ["neweta"] = eta, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>Gems finish the queue of the type at once; the price is the one the client computed.</summary>
        [Php("speedupUseGems")]
        static JsonObject SpeedUpUseGems(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            long gems = r.Int("gems");
            if (Gems(seed) < gems) throw new Refusal(NotEnoughGems, "not enough gems");
            long eta = SpeedUpQueue(r, seed, cid, r.Int("type"), long.MaxValue / 4);
            SpendGems(seed, gems);
            return new JsonObject { ["neweta"] = eta, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        // ---- the castle ----

        static JsonObject Pop(JsonObject seed, int cid) => Obj(Obj(Obj(seed, "citystats"), "city" + cid), "pop");

        static void AddHappiness(JsonObject seed, int cid, long points) {
            JsonObject pop = Pop(seed, cid);
            pop["a2"] = Math.Clamp(Num(pop["a2"]) + points, 0, 100).ToString();
        }

        /// <summary>0 makes the city secular, 1 a shrine: the city's gate.</summary>
        [Php("sanctuaryChange")]
        static JsonObject SanctuaryChange(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), type = r.Int("type");
            if (type != 0 && type != 1) throw new Refusal(BadValue, "bad sanctuary type " + type);
            Obj(Obj(seed, "citystats"), "city" + cid)["gate"] = type.ToString();
            return new JsonObject { ["gate"] = type.ToString(), ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>A levy: one gold per citizen, for 10 points of happiness.</summary>
        [Php("raiseGoldModal")]
        static JsonObject RaiseGold(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            AddResource(seed, cid, 0, Num(Pop(seed, cid)["a0"]));
            AddHappiness(seed, cid, -10);
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid, true) };
        }

        [Php("changeTaxModal")]
        static JsonObject ChangeTax(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), rate = r.Int("rate");
            if (rate < 0 || rate > 100) throw new Refusal(BadValue, "bad tax rate " + rate);
            Obj(Obj(Obj(seed, "citystats"), "city" + cid), "gold")["a1"] = rate;
            return new JsonObject { ["taxRate"] = rate, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>Type 2 (a feast) raises happiness by 10, type 3 (a chariot race) by 20.</summary>
        [Php("increaseHappinessModal")]
        [Php("chariotRaceModal")]
        static JsonObject RaiseHappiness(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            AddHappiness(seed, cid, r.Int("type") == 3 ? 20 : 10);
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>The wild tiles the city holds, as kept in the seed's "wilderness".</summary>
        [Php("cityWilds")]
        static JsonObject CityWilds(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            return new JsonObject { ["wilderness"] = Copy(Obj(Obj(seed, "wilderness"), "city" + cid)) };
        }

        [Php("cityActionAbandon")]
        static JsonObject AbandonWild(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            JsonObject wilds = Obj(Obj(seed, "wilderness"), "city" + cid);
            var tile = wilds.FirstOrDefault(t => Num(t.Value?["tileId"]) == r.Int("tid")
                || (Num(t.Value?["xCoord"]) == r.Int("x") && Num(t.Value?["yCoord"]) == r.Int("y")));
            if (tile.Value == null) throw new Refusal(NoSuchBuilding, "the city holds no tile " + r["tid"]);
            wilds.Remove(tile.Key);
            return new JsonObject { ["tileId"] = r.Int("tid"), ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        // ---- quests and new cities ----

        /// <summary>
        /// Gives a finished quest's reward and marks it claimed, from the client's quest table (gamedata's
        /// questlist, as Quests reads it): unlocked (its level and its prerequisites claimed) and its objective
        /// met in the quest's city ("qcid"), the reward to the current city. A quest the table lacks (the level's
        /// rewards) is marked claimed alone.
        /// </summary>
        [Php("quest")]
        [Php("claimLevelUp")]
        static JsonObject ClaimQuest(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), qid = r.Int("qid");
            JsonObject quests = Obj(seed, "quests");
            if (Num(quests["q" + qid]) == 1) throw new Refusal(AlreadyClaimed, "quest " + qid + " already claimed");
            if (Rows("gamedata")?["questlist"]?["q" + qid] is JsonObject quest) {
                int qcid = r.Int("qcid") > 0 ? CityOf(r, seed, "qcid") : cid;
                bool open = Num(seed["player"]?["title"]) >= Num(quest["levelreq"]) && Text(quest["prerequisite"]).Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .All(p => Num(quests["q" + p]) == 1 || p is "9999" or "99999" && quests["q" + p] != null);
                if (!open || !Met(seed, qcid, quest["objective"])) throw new Refusal(Unfinished, "quest " + qid + " is not finished");
                GiveReward(seed, cid, quest["reward"]);
            }
            quests["q" + qid] = "1";
            return new JsonObject { ["questId"] = qid, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>The objective (a0 its kind, a1 what, a2 how many) as Quests.checkObjective counts it: 1 a building's
        /// level, 2 a technology's, 3 troops, 4 defences, 5 and 9 a stock; the stand-in takes the other kinds as met.</summary>
        static bool Met(JsonObject seed, int cid, JsonNode objective) {
            int what = (int)Num(objective?["a1"]);
            long count = Num(objective?["a0"]) switch {
                1 => MaxLevel(seed, cid, what), 2 => TechLevel(seed, what),
                3 => Num(seed["units"]?["city" + cid]?["unt" + what]), 4 => Num(seed["fortifications"]?["city" + cid]?["fort" + what]),
                5 or 9 => Stock(seed, cid, what), _ => long.MaxValue,
            };
            return count >= Num(objective?["a2"]);
        }

        /// <summary>A quest's reward as Quests.giveRewards gives it: a0 resources by kind, a1 troops and a2 items
        /// (each a0 the id, a1 the count), a3 gems (a0), might (a1) and the player's level (a2).</summary>
        static void GiveReward(JsonObject seed, int cid, JsonNode reward) {
            foreach (var (kind, count) in reward?["a0"] as JsonObject ?? new JsonObject())
                AddResource(seed, cid, int.Parse(kind.Substring(1)), Math.Max(0, Num(count)));
            JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
            foreach (var (_, u) in reward?["a1"] as JsonObject ?? new JsonObject())
                if (Num(u?["a0"]) > 0 && Num(u["a1"]) > 0) units["unt" + Num(u["a0"])] = Num(units["unt" + Num(u["a0"])]) + Num(u["a1"]);
            foreach (var (_, i) in reward?["a2"] as JsonObject ?? new JsonObject())
                if (Num(i?["a0"]) > 0 && Num(i["a1"]) > 0) AddItem(seed, (int)Num(i["a0"]), Num(i["a1"]));
            JsonNode special = reward?["a3"];
            JsonObject player = Obj(seed, "player");
            if (Num(special?["a0"]) > 0) SetGems(seed, Num(player["gems"]) + Num(special["a0"]), Num(player["worldGems"]));
            if (Num(special?["a1"]) > 0) player["might"] = Num(player["might"]) + Num(special["a1"]);
            if (Num(special?["a2"]) > 0) player["title"] = Num(special["a2"]);
        }

        /// <summary>A new city on a plain (type 50) of the player's wilderness, which it leaves (MapData's numbering: tile = (x-1) + 800*(y-1)).</summary>
        [Php("buildCity")]
        static JsonObject BuildCity(Request r) {
            JsonObject seed = SeedOf(r);
            CityOf(r, seed);
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0) throw new Refusal(NameNotAllowed, "name not allowed");
            int order = r.Int("order");
            JsonObject cities = Obj(seed, "cities");
            if (cities.Any(c => Num(c.Value?["a6"]) == order)) throw new Refusal(BadValue, "the player has a city " + order);
            if (Num(seed["player"]?["title"]) < Num(seed["cityRequireLevel"]?["city" + order]))
                throw new Refusal(NotYet, "city " + order + " asks for level " + Num(seed["cityRequireLevel"]?["city" + order]));
            int tile = r.Int("tid");
            JsonObject wilds = Obj(seed, "wilderness").Select(w => w.Value as JsonObject).FirstOrDefault(w => Num(w?["t" + tile]?["tileType"]) == 50);
            if (wilds?.Remove("t" + tile) != true) throw new Refusal(BadValue, "the player holds no plain " + tile);
            int cid = CityIds(seed).DefaultIfEmpty(0).Max() + 1;
            cities["a" + cities.Count] = Arr(cid, name, tile % 800 + 1, tile / 800 + 1, 0, "", order);
            FillCity(seed, cid);
            return new JsonObject { ["cityId"] = cid };
        }
    }
}
