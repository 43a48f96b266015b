// Stand-in for the game's server: items and the shop. Each use takes the item from the player's
// "items" in the seed and does what the item is for (a boost's expiry, resources, gems, troops, a
// chest's contents...); the shop sells the items of its list for gems, the castar shop for castar,
// and items sell for castar or gold. Amounts and durations that the game keeps in its data tables
// are plain ones here, written below.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.City;

namespace GameServer {
    public static class Items {
        static readonly Random Dice = new Random();

        // The shop: item and gem price, as the client's tutorial shop lists them (FTELocalServer, showShop.php), and a
        // knight skill's learn and upgrade scrolls (3001 and 3101, plain prices).
        static readonly (int id, int price)[] Shop = {
            (599, 5), (401, 100), (911, 30), (912, 90), (351, 50), (355, 100), (922, 90), (923, 10), (9, 9),
            (1, 1), (2, 5), (3, 10), (4, 20), (5, 50), (6, 80), (7, 120), (361, 8), (362, 30), (363, 100),
            (262, 60), (261, 10), (272, 60), (901, 30), (1025, 10), (1035, 10), (1015, 10), (1045, 10), (1005, 10),
            (1026, 55), (1036, 55), (1016, 55), (1046, 55), (1006, 55), (1027, 95), (1037, 95), (1017, 95), (1047, 95), (1007, 95),
            (121, 8), (122, 50), (131, 8), (132, 50), (111, 8), (112, 50), (141, 8), (142, 50), (101, 45), (102, 280),
            (10003, 350), (10004, 225), (10011, 450), (10009, 400), (10008, 120), (10010, 270), (10001, 305), (10002, 325), (3001, 50), (3101, 20),
        };
        // What a chest holds: the items the tutorial's chest gives (FTELocalServer, itemChest.php), and a forge stone
        // (3801, the arms' enhance material), which the client's gearItemChestList finds in the shop's chests.
        static readonly (int id, int count)[] ChestContents = { (1, 2), (2, 1), (111, 1), (121, 1), (131, 1), (141, 1), (922, 1), (923, 1), (3801, 1) };
        // What a random chest (501-503) may hold: speed-ups and the smallest resource items.
        static readonly int[] RandomChestItems = { 1, 2, 3, 4, 1005, 1015, 1025, 1035, 1045 };
        // The second item of each boost pair (ItemIds) lasts a week, the others a day.
        static readonly int[] WeekBoosts = { 102, 112, 122, 132, 142, 262, 264, 269, 272, 274, 279 };
        const int Day = 86400, FountainPack = 942, FountainWater = 941, HypnotizeItem = 355;

        public static void SeedParts(JsonObject seed, JsonObject player) {
            seed["castar"] = new JsonObject {
                ["castarValue"] = 0, ["cap"] = 10000, ["protectTime"] = "0", ["refreshTime"] = 0, ["refreshPrice"] = 10, ["castarSwitch"] = 1,
            };
            seed["castar_items"] = new JsonObject { ["2121"] = 100, ["2122"] = 500, ["2123"] = 1000, ["2124"] = 5000, ["2125"] = 10000 };
            // Items sell for one castar per gem of their shop price; resource items sell for gold.
            var castarSell = new JsonObject();
            var goldSell = new JsonObject();
            foreach (var (id, price) in Shop)
                if (id > 1000 && id < 1078) goldSell["i" + id] = ResourceAmount(id) / 10;
                else castarSell["i" + id] = price;
            seed["items_castar_sell"] = castarSell;
            seed["items_gold_sell"] = goldSell;
            var pearls = new JsonObject();
            for (int id = 1071; id <= 1077; id++)
                pearls[id.ToString()] = 1000 * (id - 1070);
            seed["pearl_items"] = pearls;
        }

        static JsonObject Player(JsonObject seed) => Obj(seed, "player");

        /// <summary>Food, lumber... of a resource item 10xy: type x (0 gold, 1 food, 2 lumber, 3 stone, 4 iron), size y.</summary>
        static long ResourceAmount(int itemId) {
            int size = itemId % 10;
            return size <= 4 ? 1000L * Math.Max(1, size) : size == 5 ? 10000 : size == 6 ? 50000 : 100000;
        }

        // ---- boosts ----

        /// <summary>The seed key a boost item sets, as MyItems writes it: "bonus/bCxxxx/bTxxxx" or "playerEffects/name".</summary>
        static string BoostKey(int itemId) {
            if (itemId == 101 || itemId == 102) return "bonus/bC1000/bT1001";
            if (itemId == 111 || itemId == 112) return "bonus/bC1100/bT1101";
            if (itemId == 121 || itemId == 122) return "bonus/bC1200/bT1201";
            if (itemId == 131 || itemId == 132) return "bonus/bC1300/bT1301";
            if (itemId == 141 || itemId == 142) return "bonus/bC1400/bT1401";
            switch (itemId) {
                case 261: case 262: return "bonus/bC2600/bT2601";
                case 271: case 272: return "bonus/bC2700/bT2701";
                case 281: return "playerEffects/atkStackUpExpire";
                case 291: return "playerEffects/atkStackUpPercent";
                case 301: return "playerEffects/defStackUpExpire";
                case 311: return "playerEffects/defStackUpPercent";
                case 263: case 264: return "playerEffects/atkExpirePer50";
                case 268: case 269: return "playerEffects/deatkExpirePer50";
                case 273: case 274: return "playerEffects/defExpirePer50";
                case 278: case 279: return "playerEffects/dedefExpirePer50";
                case 282: return "playerEffects/atkStackUpExpirePer200";
                case 283: return "playerEffects/deatkStackUpExpirePer100";
                case 284: return "playerEffects/deatkStackUpExpirePer200";
                case 292: return "playerEffects/deatkStackUpPercent";
                case 302: return "playerEffects/defStackUpExpirePer200";
                case 303: return "playerEffects/dedefStackUpExpirePer100";
                case 304: return "playerEffects/dedefStackUpExpirePer200";
                case 312: return "playerEffects/dedefStackUpPercent";
            }
            if (itemId >= 1511 && itemId <= 1515) return "bonus/bC3200/bT3201";
            if (itemId >= 1521 && itemId <= 1525) return "bonus/bC3200/bT3202";
            if (itemId >= 2011 && itemId <= 2013) return "bonus/bC4000/bT4001";
            if (itemId >= 2014 && itemId <= 2016) return "bonus/bC4000/bT4002";
            if (itemId >= 2017 && itemId <= 2019) return "bonus/bC4000/bT4003";
            if (itemId >= 951 && itemId <= 954) return "castar/protectTime";
            return null;
        }

        /// <summary>Uses a boost: its time starts now, or runs on from a boost of the same kind still running.</summary>
        static long Boost(JsonObject seed, int itemId) {
            string key = BoostKey(itemId) ?? throw new Refusal(NotSold, "item " + itemId + " is no boost");
            TakeItem(seed, itemId, 1);
            string[] path = key.Split('/');
            JsonObject parent = seed;
            for (int i = 0; i < path.Length - 1; i++)
                parent = Obj(parent, path[i]);
            long expire = Math.Max(Now, Num(parent[path[^1]])) + (WeekBoosts.Contains(itemId) ? 7 * Day : Day);
            parent[path[^1]] = expire.ToString();
            return expire;
        }

        [Php("boostProduction")]
        [Php("boostCombat")]
        static JsonObject BoostItem(Request r) {
            JsonObject seed = SeedOf(r);
            long expire = Boost(seed, r.Int("iid"));
            var answer = new JsonObject { ["expire"] = expire };
            if (r["cid"] != null && seed["buildings"]?["city" + r.Int("cid")] != null)
                answer["updateSeed"] = UpdateSeed(seed, CityOf(r, seed));
            return answer;
        }

        /// <summary>A debuff on the enemy: the client copies the answer's "playerEffects".</summary>
        [Php("boostCombatDebuff")]
        static JsonObject BoostCombatDebuff(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            if (BoostKey(iid)?.StartsWith("playerEffects/") != true) throw new Refusal(NotSold, "item " + iid + " is no debuff");
            long expire = Boost(seed, iid);
            return new JsonObject { ["expire"] = expire, ["playerEffects"] = Copy(Obj(seed, "playerEffects")) };
        }

        // ---- items that give something ----

        static JsonObject Counts(IEnumerable<(int id, long count)> items) {
            var o = new JsonObject();
            foreach (var (id, count) in items)
                o["i" + id] = Num(o["i" + id]) + count;
            return o;
        }

        static void AddAll(JsonObject seed, JsonObject counts) {
            foreach (var c in counts)
                AddItem(seed, int.Parse(c.Key.TrimStart('i')), Num(c.Value));
        }

        [Php("useRandomChest")]
        static JsonObject UseRandomChest(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            if (iid < 501 || iid > 503) throw new Refusal(NotSold, "item " + iid + " is no random chest");
            TakeItem(seed, iid, 1);
            // The bigger the chest (501, 502, 503), the more draws.
            JsonObject medals = Counts(Enumerable.Range(0, iid - 499).Select(_ => (RandomChestItems[Dice.Next(RandomChestItems.Length)], 1L)));
            AddAll(seed, medals);
            return new JsonObject { ["medals"] = medals };
        }

        static JsonObject OpenChests(JsonObject seed, int iid, long count) {
            TakeItem(seed, iid, count);
            JsonObject items = iid == FountainPack
                ? Counts(new[] { (FountainWater, 5L * count) })
                : Counts(ChestContents.Select(c => (c.id, c.count * count)));
            AddAll(seed, items);
            return items;
        }

        [Php("itemChest")]
        static JsonObject UseItemChest(Request r) {
            JsonObject seed = SeedOf(r);
            return new JsonObject { ["items"] = OpenChests(seed, r.Int("iid"), 1) };
        }

        /// <summary>Opens as many of the chests as the player has, up to the count asked.</summary>
        [Php("bulkUseItemChest")]
        static JsonObject BulkUseItemChest(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            long batch = Math.Min(r.Int("count"), ItemCount(seed, iid));
            var answer = new JsonObject { ["items"] = OpenChests(seed, iid, batch), ["batchCount"] = batch };
            if (batch < r.Int("count")) answer["msg_code"] = NotEnoughItems;
            return answer;
        }

        [Php("useResourceItem")]
        static JsonObject UseResourceItem(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), iid = r.Int("iid"), count = r.Int("count");
            if (iid <= 1000 || iid >= 1078) throw new Refusal(NotSold, "item " + iid + " is no resource item");
            TakeItem(seed, iid, count);
            int type = (iid - 1000) / 10;
            long amount = count * (type == 7 ? Num(seed["pearl_items"]?[iid.ToString()]) : ResourceAmount(iid));
            if (type == 7) {
                // Pearls fill the food of rec7 up to its cap (MyItems.CheckUserPearlItems).
                JsonObject rec = Obj(Obj(Obj(seed, "resources"), "city" + cid), "rec7");
                amount = Math.Max(0, Math.Min(amount, (Num(rec["a1"]) - Num(rec["a0"])) / 3600));
            }
            AddResource(seed, cid, type, amount);
            return new JsonObject { ["rtype"] = type, ["amt"] = amount, ["updateSeed"] = UpdateSeed(seed, cid, true) };
        }

        /// <summary>Gem items 4301-4303 give 100, 500, 1000 gems; 4311-4313 as many world gems.</summary>
        static long GemsOf(int iid, int first) => new long[] { 100, 500, 1000 }[iid - first];

        [Php("useItem2AddGems")]
        static JsonObject UseItemAddGems(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            if (iid < 4301 || iid > 4303) throw new Refusal(NotSold, "item " + iid + " gives no gems");
            TakeItem(seed, iid, 1);
            long gems = GemsOf(iid, 4301);
            SetGems(seed, Num(Player(seed)["gems"]) + gems, Num(Player(seed)["worldGems"]));
            return new JsonObject { ["gems"] = gems };
        }

        [Php("useItemAddWorldGems")]
        static JsonObject UseItemAddWorldGems(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            if (iid < 4311 || iid > 4313) throw new Refusal(NotSold, "item " + iid + " gives no world gems");
            TakeItem(seed, iid, 1);
            long gems = GemsOf(iid, 4311);
            SetGems(seed, Num(Player(seed)["gems"]), Num(Player(seed)["worldGems"]) + gems);
            return new JsonObject { ["worldGems"] = gems };
        }

        /// <summary>Castar items (2121-2125) add the value "castar_items" gives them, up to the cap.</summary>
        [Php("useItemAddCastar")]
        static JsonObject UseItemAddCastar(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            long value = Num(seed["castar_items"]?[iid.ToString()]);
            if (value <= 0) throw new Refusal(NotSold, "item " + iid + " gives no castar");
            JsonObject castar = Obj(seed, "castar");
            if (Num(castar["castarValue"]) >= Num(castar["cap"])) throw new Refusal(BadValue, "the castar is full");
            TakeItem(seed, iid, 1);
            castar["castarValue"] = Math.Min(Num(castar["cap"]), Num(castar["castarValue"]) + value);
            return new JsonObject { ["castar"] = new JsonObject { ["castarValue"] = Num(castar["castarValue"]) } };
        }

        /// <summary>Troop items 5TTNN give NN*10 (at least 10) units of type TT; types 50-100 are defenses.</summary>
        [Php("useTroopItem")]
        static JsonObject UseTroopItem(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), iid = r.Int("iid"), count = r.Int("count");
            if (iid < 50000 || iid >= 60000) throw new Refusal(NotSold, "item " + iid + " is no troop item");
            TakeItem(seed, iid, count);
            int type = (iid - 50000) / 100;
            bool wall = type >= 50 && type <= 100;
            JsonObject owned = Obj(Obj(seed, wall ? "fortifications" : "units"), "city" + cid);
            string key = (wall ? "fort" : "unt") + type;
            owned[key] = Num(owned[key]) + count * Math.Max(1, iid % 100) * 10L;
            return new JsonObject { ["troopType"] = type, ["amount"] = Num(owned[key]), ["might"] = Num(Player(seed)["might"]) };
        }

        /// <summary>Volunteers (521-524) bring 100 to 400 units of the first kind (unt1).</summary>
        [Php("volunteer")]
        static JsonObject Volunteer(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), iid = r.Int("iid");
            if (iid < 521 || iid > 524) throw new Refusal(NotSold, "item " + iid + " brings no volunteers");
            TakeItem(seed, iid, 1);
            JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
            long gained = (iid - 520) * 100;
            units["unt1"] = Num(units["unt1"]) + gained;
            return new JsonObject { ["unitsGained"] = new JsonObject { ["unt1"] = gained }, ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>Item 351 fills the city's population up to its cap.</summary>
        [Php("fertilizePeople")]
        static JsonObject FertilizePeople(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            TakeItem(seed, r.Int("iid"), 1);
            JsonObject pop = Obj(Obj(Obj(seed, "citystats"), "city" + cid), "pop");
            pop["a0"] = Math.Max(Num(pop["a0"]), Num(pop["a1"]));
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid, true) };
        }

        /// <summary>Item 355 makes the city fully happy.</summary>
        [Php("hypnotize")]
        static JsonObject Hypnotize(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            TakeItem(seed, HypnotizeItem, 1);
            Obj(Obj(Obj(seed, "citystats"), "city" + cid), "pop")["a2"] = "100";
            return new JsonObject { ["updateSeed"] = UpdateSeed(seed, cid) };
        }

        /// <summary>A peace dove: truce for a day (901), three days (903) or a week (904).</summary>
        [Php("usePeaceDove")]
        static JsonObject UsePeaceDove(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            long days = iid == 901 ? 1 : iid == 903 ? 3 : iid == 904 ? 7 : throw new Refusal(NotSold, "item " + iid + " is no peace dove");
            TakeItem(seed, iid, 1);
            long until = Math.Max(Now, Num(Player(seed)["truceExpireUnixTime"])) + days * Day;
            Player(seed)["truceExpireUnixTime"] = until;
            Player(seed)["warStatus"] = 3;
            return new JsonObject { ["truceExpireUnixTime"] = until };
        }

        static JsonObject MoveCity(Request r, JsonObject seed, int x, int y, int province) {
            int cid = CityOf(r, seed);
            if (x < 1 || x > 800 || y < 1 || y > 800) throw new Refusal(BadValue, "no place " + x + "," + y);
            // Any player's city (the mover's other cities and the other players') holds its tile.
            JsonObject moving = CityEntry(seed, cid);
            if (Players.All(r.State).SelectMany(p => p.Value?["seed"]?["cities"] as JsonObject ?? new JsonObject())
                    .Any(c => c.Value is JsonObject city && city != moving && Num(city["a2"]) == x && Num(city["a3"]) == y))
                throw new Refusal(BadValue, "a city stands at " + x + "," + y);
            TakeItem(seed, r.Int("iid"), 1);
            JsonObject city = CityEntry(seed, cid);
            city["a2"] = x;
            city["a3"] = y;
            if (province > 0) city["a4"] = province;
            return new JsonObject { ["x"] = x, ["y"] = y };
        }

        [Php("relocate")]
        static JsonObject Relocate(Request r) => MoveCity(r, SeedOf(r), r.Int("x"), r.Int("y"), 0);

        /// <summary>A random place in the province (the map's 4 x 4 provinces of 200 x 200 tiles, as WorldMap numbers them).</summary>
        [Php("radomRelocate")]
        static JsonObject RandomRelocate(Request r) {
            int province = r.Int("pid"), p = Math.Clamp(province - 1, 0, 15);
            return MoveCity(r, SeedOf(r), p % 4 * 200 + Dice.Next(1, 201), p / 4 * 200 + Dice.Next(1, 201), province);
        }

        static string CheckedName(Request r) {
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0 || name.Length > 20) throw new Refusal(NameNotAllowed, "name not allowed");
            return name;
        }

        [Php("rnameCity")]
        static JsonObject RenameCity(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            string name = CheckedName(r);
            JsonObject city = CityEntry(seed, cid);
            if (Text(city["a1"]) == name) throw new Refusal(SameName, "the city has that name");
            TakeItem(seed, r.Int("iid"), 1);
            city["a1"] = name;
            return new JsonObject { ["name"] = name };
        }

        /// <summary>The player's name, in the seed's "player" and where its "players" table shows it ("u&lt;tvuid&gt;"."n").</summary>
        [Php("changeName")]
        static JsonObject ChangeName(Request r) {
            JsonObject seed = SeedOf(r);
            string name = CheckedName(r);
            JsonObject me = Obj(Obj(seed, "players"), "u" + Num(r.Player["tvuid"]));
            if (Text(me["n"]) == name) throw new Refusal(SameName, "the player has that name");
            TakeItem(seed, r.Int("iid"), 1);
            me["n"] = name;
            Player(seed)["name"] = name;
            r.Player["name"] = name;
            return new JsonObject { ["name"] = name };
        }

        [Php("useGloryItem")]
        [Php("useSRMap")]
        static JsonObject UseOnce(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid");
            if (r.Name == "useGloryItem" && iid != 1501 && iid != 1502 || r.Name == "useSRMap" && iid != 3201 && iid != 3202)
                throw new Refusal(NotSold, "item " + iid + " is not for " + r.Name);
            TakeItem(seed, iid, 1);
            // Glory items add to the player's glory; a map (3201, 3202) is spent on its use.
            if (r.Name == "useGloryItem")
                Player(seed)["glory"] = Num(Player(seed)["glory"]) + (iid == 1501 ? 100 : 1000);
            return new JsonObject();
        }

        /// <summary>Knowledge crystals: 100 skill points each, kept with the player.</summary>
        [Php("useKnowledgeCrystal")]
        static JsonObject UseKnowledgeCrystal(Request r) {
            JsonObject seed = SeedOf(r);
            int count = r.Int("count");
            TakeItem(seed, r.Int("iid"), count);
            long points = 100L * count;
            r.Player["knowledgePoints"] = Num(r.Player["knowledgePoints"]) + points;
            return new JsonObject { ["data"] = new JsonObject { ["incPoint"] = points, ["point"] = Num(r.Player["knowledgePoints"]) } };
        }

        /// <summary>A building-level item finishes the build under way in the city.</summary>
        [Php("buildLevelUp")]
        static JsonObject BuildLevelUp(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            if (Obj(Obj(seed, "queue_con"), "city" + cid)["a0"] is not JsonObject e)
                throw new Refusal(NothingToSpeedUp, "nothing is being built");
            TakeItem(seed, r.Int("iid"), 1);
            long orig = Num(e["a10"]);
            e["a4"] = Now;
            Settle(r.Player, seed, cid);
            return new JsonObject {
                ["info"] = new JsonObject {
                    ["buildingId"] = Num(e["a2"]), ["buildingPosition"] = Num(e["a9"]), ["buildingType"] = Num(e["a0"]),
                    ["buildingLevel"] = Num(e["a1"]), ["origbuildingLevel"] = orig,
                },
                ["updateseed"] = false,
            };
        }

        /// <summary>A new knight for the city, made like the city's other knights.</summary>
        [Php("addGeneral")]
        static JsonObject AddGeneral(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            TakeItem(seed, r.Int("iid"), 1);
            JsonObject knights = Obj(Obj(seed, "knights"), "city" + cid);
            long id = 1 + (seed["knights"] as JsonObject).SelectMany(c => (c.Value as JsonObject ?? new JsonObject()).Select(k => Num(k.Value?["knightId"]))).DefaultIfEmpty(0).Max();
            var knight = knights.Select(k => k.Value).OfType<JsonObject>().FirstOrDefault()?.DeepClone() as JsonObject ?? new JsonObject();
            knight["knightId"] = id; knight["knightName"] = "Knight " + id; knight["cityId"] = cid; knight["knightLevel"] = 1;
            knight["experience"] = "0"; knight["knightStatus"] = "1"; knight["isLock"] = 0;
            knights["knt" + id] = knight;
            return new JsonObject { ["id"] = id, ["info"] = Copy(knight) };
        }

        /// <summary>Unlocks the city's first locked knight.</summary>
        [Php("unlockGeneral")]
        static JsonObject UnlockGeneral(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            JsonObject knight = (seed["knights"]?["city" + cid] as JsonObject ?? new JsonObject()).Select(k => k.Value).OfType<JsonObject>()
                .FirstOrDefault(k => Num(k["isLock"]) == 1) ?? throw new Refusal(NoSuchBuilding, "no locked knight in the city");
            TakeItem(seed, r.Int("iid"), 1);
            knight["isLock"] = 0;
            return new JsonObject { ["knightId"] = Num(knight["knightId"]) };
        }

        // ---- the shop ----

        static JsonObject ShopOrder() => Arr(Shop.Select(s => (JsonNode)new JsonObject { ["itemId"] = s.id, ["origPrice"] = s.price }).ToArray());

        /// <summary>The castar shop: six items of the shop at ten castar per gem of price, a few of each.</summary>
        static JsonObject CastarShop(JsonObject player, bool refresh) {
            if (player["castarShop"] is JsonObject list && !refresh) return list;
            var picks = Shop.OrderBy(_ => Dice.Next()).Take(6).ToArray();
            list = Arr(picks.Select((s, i) => (JsonNode)new JsonObject {
                ["itemId"] = s.id, ["origPrice"] = s.price * 10, ["amount"] = Dice.Next(1, 6), ["index"] = i,
            }).ToArray());
            player["castarShop"] = list;
            return list;
        }

        [Php("showShop")]
        static JsonObject ShowShop(Request r) {
            JsonObject seed = SeedOf(r);
            return new JsonObject {
                ["data"] = new JsonObject {
                    ["focusTab"] = 0, ["shopOrder"] = ShopOrder(), ["featuredOrder"] = new JsonObject(), ["featureInfo"] = new JsonObject(),
                    ["inventory"] = Copy(Obj(seed, "items")), ["gems"] = Gems(seed).ToString(), ["castarShop"] = Copy(CastarShop(r.Player, false)),
                },
            };
        }

        [Php("buyInventory")]
        static JsonObject BuyInventory(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid"), count = r.Int("count");
            var item = Shop.FirstOrDefault(s => s.id == iid);
            if (item.id == 0 || count <= 0) throw new Refusal(NotSold, "the shop does not sell item " + iid);
            SpendGems(seed, (long)item.price * count);
            AddItem(seed, iid, count);
            return new JsonObject { ["itemId"] = iid, ["count"] = count, ["gems"] = (long)item.price * count };
        }

        [Php("buyCastarInventory")]
        static JsonObject BuyCastarInventory(Request r) {
            JsonObject seed = SeedOf(r);
            int iid = r.Int("iid"), count = r.Int("count");
            JsonObject shop = CastarShop(r.Player, false);
            JsonObject entry = shop["a" + r.Int("index")] as JsonObject;
            if (entry == null || Num(entry["itemId"]) != iid || count <= 0 || Num(entry["amount"]) < count)
                throw new Refusal(NotSold, "the castar shop has not so many of item " + iid);
            JsonObject castar = Obj(seed, "castar");
            long cost = Num(entry["origPrice"]) * count;
            if (Num(castar["castarValue"]) < cost) throw new Refusal(NotEnoughGems, "not enough castar");
            castar["castarValue"] = Num(castar["castarValue"]) - cost;
            entry["amount"] = Num(entry["amount"]) - count;
            AddItem(seed, iid, count);
            return new JsonObject {
                ["castar"] = new JsonObject { ["castarValue"] = Num(castar["castarValue"]) },
                ["update_items"] = new JsonObject { [iid.ToString()] = count },
                ["castarShop"] = Copy(shop),
            };
        }

        /// <summary>A new castar shop: free once the refresh time has come, else for the refresh price in gems. The next is free in six hours.</summary>
        [Php("refreshCastarShopItems")]
        static JsonObject RefreshCastarShop(Request r) {
            JsonObject seed = SeedOf(r);
            JsonObject castar = Obj(seed, "castar");
            long now = Now;
            if (Num(castar["refreshTime"]) > now) SpendGems(seed, Num(castar["refreshPrice"]));
            castar["refreshTime"] = now + 6 * 3600;
            return new JsonObject {
                ["castarShop"] = Copy(CastarShop(r.Player, true)),
                ["castar"] = new JsonObject { ["refreshPrice"] = Num(castar["refreshPrice"]), ["refreshTime"] = Num(castar["refreshTime"]) },
            };
        }

        /// <summary>Sells "id,count;..." for the castar and gold the seed's sell tables give each item.</summary>
        [Php("sellItems")]
        static JsonObject SellItems(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            var sold = new List<(int id, int count)>();
            foreach (string part in (r["items"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)) {
                string[] f = part.Split(',');
                if (f.Length != 2 || !int.TryParse(f[0], out int id) || !int.TryParse(f[1], out int count) || count <= 0)
                    throw new Refusal(BadValue, "bad sale " + part);
                sold.Add((id, count));
            }
            if (sold.Count == 0) throw new Refusal(BadValue, "nothing to sell");
            foreach (var group in sold.GroupBy(s => s.id))
                if (ItemCount(seed, group.Key) < group.Sum(s => s.count)) throw new Refusal(NotEnoughItems, "not enough of item " + group.Key);
            JsonObject castar = Obj(seed, "castar");
            var counts = new JsonObject();
            long gold = 0;
            foreach (var (id, count) in sold) {
                TakeItem(seed, id, count);
                castar["castarValue"] = Num(castar["castarValue"]) + count * Num(seed["items_castar_sell"]?["i" + id]);
                gold += count * Num(seed["items_gold_sell"]?["i" + id]);
                counts[id.ToString()] = ItemCount(seed, id);
            }
            castar["castarValue"] = Math.Min(Num(castar["castarValue"]), Num(castar["cap"]));
            AddResource(seed, cid, 0, gold);
            return new JsonObject {
                ["update_items"] = counts, ["castar"] = new JsonObject { ["castarValue"] = Num(castar["castarValue"]) },
                ["updateSeed"] = UpdateSeed(seed, cid, true),
            };
        }
    }
}
