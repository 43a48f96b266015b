// Stand-in for the game's server: the player's gear (arms), kept beside the seed in the player's
// state under "gear": which knight wears each arm, locks, sales, stones, feeding arms to each other,
// strengthening, the gear box and the jewels in the arms' sockets.
//
// An arm, as the gear list answers it ("arms": {"<uniqId>": arm}):
//   uniqId, gdsId (its kind in the game's gear data), knightId (0: not worn), starLevel, exp, toExp
//   (the experience of the next star), skillLevel (from 1), lock (1 locked), stones {"a<i>": stone item of
//   skill slot i}, sockets {"slot1".."slot4": 0 locked, 20000000 open and empty, else the jewel item}.
// The gear list also answers the client's thresholds (rareNotice, levelTip, rareTotal) and the gear
// box ("storage": level, building (the blacksmith's slots), slots); the seed carries the box too
// ("gearStorage").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class Gear {
        // Plain figures (the client's own come from its game data): the rarity from which a sale
        // asks for a typed code, the experience of the first star, the gold of a sold arm per
        // step of its rarity's triangle, the jewel sockets of an arm, the jewels one of the next level takes, the box.
        const int RareNotice = 4, StarExp = 100, SellGoldPerRare = 100, Sockets = 4, JewelsPerCombine = 3;
        // Feeding an arm of this many stars or more, or of this total rarity (its own and its
        // skills'), asks the player first.
        const int LevelTip = 3, RareTotal = 12;
        const int BoxBaseSlots = 50, BoxSlotsPerLevel = 5, BoxMaxLevel = 10, BoxLevelGems = 100;
        const int SocketLocked = 0, SocketEmpty = 20000000, Rune = 4101, Drill = 4102;

        static JsonObject State(JsonObject player) {
            JsonObject gear = Obj(player, "gear");
            Obj(gear, "arms");
            gear["boxLevel"] ??= 0;
            return gear;
        }

        static JsonObject Arms(JsonObject player) => State(player)["arms"].AsObject();

        static JsonObject Arm(JsonObject player, int uniqId) =>
            Arms(player)[uniqId.ToString()] as JsonObject ?? throw new Refusal(NoSuchThing, "no arm " + uniqId);

        /// <summary>A new arm of the kind gdsId for the player; the way gear enters the state.</summary>
        public static JsonObject AddArm(JsonObject player, int gdsId) {
            int uid = NextId(player, "arm");
            var sockets = new JsonObject();
            for (int i = 1; i <= Sockets; i++)
                sockets["slot" + i] = i == 1 ? SocketEmpty : SocketLocked;
            var arm = new JsonObject {
                ["uniqId"] = uid, ["gdsId"] = gdsId, ["knightId"] = 0, ["starLevel"] = 0, ["exp"] = 0, ["toExp"] = StarExp,
                ["skillLevel"] = 1, ["lock"] = 0, ["stones"] = new JsonObject(), ["sockets"] = sockets,
            };
            Arms(player)[uid.ToString()] = arm;
            return arm;
        }

        /// <summary>Refuses arms handed in for an exchange's gear piece unless they are enough of the
        /// player's own arms of the kind, neither locked nor worn.</summary>
        public static void CheckHandIn(JsonObject player, int gdsId, IEnumerable<int> uids, long need) {
            List<int> ids = uids.Distinct().ToList();
            if (ids.Count < need)
                throw new Refusal(NotEnoughItems, "not enough arms of kind " + gdsId);
            foreach (int id in ids) {
                JsonObject arm = Arm(player, id);
                if (Num(arm["gdsId"]) != gdsId || Num(arm["lock"]) != 0 || Num(arm["knightId"]) != 0)
                    throw new Refusal(NotAllowed, "arm " + id + " cannot be handed in");
            }
        }

        /// <summary>The arms handed in leave the player.</summary>
        public static void HandIn(JsonObject player, IEnumerable<int> uids) {
            foreach (int id in uids)
                Arms(player).Remove(id.ToString());
        }

        [Php("knightGearList")]
        static JsonObject GearList(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject gear = State(player);
            var jewels = new JsonObject();
            foreach (var arm in Arms(player))
                jewels[arm.Key] = arm.Value["sockets"].DeepClone();
            return new JsonObject {
                ["fte"] = player["fte"]?["branches"]?["1"] != null ? 1 : 0,
                ["rareNotice"] = RareNotice,
                ["levelTip"] = LevelTip,
                ["rareTotal"] = RareTotal,
                ["arms"] = Arms(player).DeepClone(),
                ["storage"] = Storage(gear),
                ["jewels"] = jewels,
            };
        }

        /// <summary>The knight wears the listed arms and no others.</summary>
        [Php("knightGearSave")]
        static JsonObject Save(Request r) {
            JsonObject player = Players.Require(r);
            int kid = r.Int("kid");
            Knight(Seed(player), r.Int("cid"), kid);
            List<JsonObject> worn = IdList(r["arms"]).Where(id => id != 0).Select(id => Arm(player, id)).ToList();
            foreach (var arm in Arms(player))
                if (Num(arm.Value["knightId"]) == kid)
                    arm.Value["knightId"] = 0;
            foreach (JsonObject arm in worn)
                arm["knightId"] = kid;
            return new JsonObject { ["knightId"] = kid, ["arms"] = List(worn.Select(a => (JsonNode)Num(a["uniqId"]))) };
        }

        /// <summary>The stones of the arm's skill slots, in slot order.</summary>
        [Php("knightGearMount")]
        static JsonObject Mount(Request r) {
            JsonObject arm = Arm(Players.Require(r), r.Int("uniqId"));
            arm["stones"] = List(IdList(r["stones"]).Select(id => (JsonNode)id));
            return new JsonObject { ["uniqId"] = Num(arm["uniqId"]), ["stones"] = arm["stones"].DeepClone() };
        }

        /// <summary>The listed arms are fed to the arm uniqId: each gives StarExp and the experience it
        /// had; the arm's experience is all it was ever fed, and star s takes StarExp * s more than
        /// the star before (100 in all for the first, 300 for the second): toExp.</summary>
        [Php("knightGearUnlockSkill")]
        static JsonObject Feed(Request r) {
            JsonObject player = Players.Require(r);
            int uid = r.Int("uniqId");
            JsonObject arm = Arm(player, uid);
            List<int> ids = IdList(r["ids"]).Distinct().ToList();
            if (ids.Count == 0)
                throw new Refusal(NoSuchThing, "no arms to feed");
            foreach (int id in ids) {
                JsonObject food = Arm(player, id);
                if (id == uid || Num(food["lock"]) != 0 || Num(food["knightId"]) != 0)
                    throw new Refusal(NotAllowed, "arm " + id + " is locked or worn");
            }
            long exp = Num(arm["exp"]), star = Num(arm["starLevel"]), toExp;
            foreach (int id in ids) {
                exp += StarExp + Num(Arms(player)[id.ToString()]["exp"]);
                Arms(player).Remove(id.ToString());
            }
            while (exp >= (toExp = StarExp * (star + 1) * (star + 2) / 2))
                star++;
            arm["exp"] = exp;
            arm["starLevel"] = star;
            arm["toExp"] = toExp;
            return new JsonObject { ["uniqId"] = uid, ["currentExp"] = exp, ["currentLevel"] = star, ["toExp"] = toExp, ["consumed"] = List(ids.Select(i => (JsonNode)i)) };
        }

        [Php("gearLock")]
        static JsonObject Lock(Request r) {
            JsonObject arm = Arm(Players.Require(r), r.Int("uniqId"));
            arm["lock"] = r.Int("lock") != 0 ? 1 : 0;
            return new JsonObject { ["uniqId"] = Num(arm["uniqId"]), ["lock"] = Num(arm["lock"]) };
        }

        /// <summary>Sells arms that are neither locked nor worn; the gold goes to the city.</summary>
        static long Sell(JsonObject player, int cityId, IEnumerable<int> ids) {
            List<int> list = ids.ToList();
            long gold = 0;
            foreach (int id in list) {
                JsonObject arm = Arm(player, id);
                if (Num(arm["lock"]) != 0 || Num(arm["knightId"]) != 0)
                    throw new Refusal(NotAllowed, "arm " + id + " is locked or worn");
                long rare = Math.Min(Rare(Num(arm["gdsId"])), 10);
                gold += SellGoldPerRare * rare * (rare + 1) / 2;
            }
            foreach (int id in list)
                Arms(player).Remove(id.ToString());
            AddGold(Seed(player), cityId, gold);
            return gold;
        }

        /// <summary>The rarity of the kind gdsId in the client's gear table (gear.csv's "rare"); 0 where it has none.</summary>
        static long Rare(long gdsId) => long.Parse(City.CsvRow("gear", gdsId)?[2] ?? "0");

        [Php("gearSell")]
        static JsonObject SellOne(Request r) {
            JsonObject player = Players.Require(r);
            return new JsonObject { ["gold"] = Sell(player, City(r, Seed(player)), new[] { r.Int("uniqId") }) };
        }

        [Php("gearSellBatch")]
        static JsonObject SellBatch(Request r) {
            JsonObject player = Players.Require(r);
            return new JsonObject { ["golds"] = Sell(player, City(r, Seed(player)), IdList(r["uniqIds"]).Distinct()) };
        }

        /// <summary>The row of the gear level-up table (the client's gearLevelUp: {"data": {"&lt;gdsId&gt;":
        /// {"&lt;level&gt;": row}}}) for raising the arm from its level; null where there is no such row.</summary>
        static JsonObject LevelUpRow(long gdsId, long level) => GameServer.City.Rows("gearLevelUp")?[gdsId.ToString()]?[level.ToString()] as JsonObject;

        /// <summary>Raises the arm's strengthen level from fromLv. With a row of the level-up table, the
        /// try takes baseNum of baseItem and succeeds with the chance baseRate, plus the chosen hammer's
        /// showRate (one hammer, itemId, taken when the player has one; all in 1/10000). Without one, the
        /// hammer is taken and the try succeeds up to level 3, then half the time. The answer's
        /// costItemId/costItemCnt are the base material taken (the client takes the hammer itself).</summary>
        [Php("gearStrengthen")]
        static JsonObject Strengthen(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            JsonObject arm = Arm(player, r.Int("enUniqId"));
            int itemId = r.Int("itemId");
            long level = Num(arm["skillLevel"]);
            if (r["fromLv"] != null && r.Int("fromLv") != level)
                throw new Refusal(NotAllowed, "the arm's skill is at level " + level);
            JsonObject row = LevelUpRow(Num(arm["gdsId"]), level);
            bool success;
            long baseItem = 0, baseNum = 0;
            if (row != null) {
                baseItem = Num(row["baseItem"]);
                baseNum = Num(row["baseNum"]);
                if (baseNum > 0)
                    TakeItems(seed, (int)baseItem, baseNum);
                long rate = Num(row["baseRate"]);
                if (itemId > 0 && Items(seed, itemId) > 0) {
                    TakeItems(seed, itemId, 1);
                    for (int i = 1; i <= 5; i++)
                        if (Num(row["item_" + i]?["id"]) == itemId)
                            rate += Num(row["item_" + i]["showRate"]);
                }
                success = Random.Shared.Next(10000) < rate;
            } else {
                TakeItems(seed, itemId, 1);
                success = level < 3 || Random.Shared.Next(2) == 0;
            }
            if (success)
                arm["skillLevel"] = ++level;
            return new JsonObject { ["currentLevel"] = level, ["costItemId"] = baseItem, ["costItemCnt"] = baseNum, ["costGems"] = 0 };
        }

        static long BoxSlots(JsonObject gear) => BoxBaseSlots + BoxSlotsPerLevel * Num(gear["boxLevel"]);

        /// <summary>The gear box as the client reads it: its level, the blacksmith's slots and all slots.</summary>
        static JsonObject Storage(JsonObject gear) =>
            new JsonObject { ["level"] = Num(gear["boxLevel"]), ["building"] = BoxBaseSlots, ["slots"] = BoxSlots(gear) };

        /// <summary>A new player's gear box in the seed.</summary>
        [SeedPart]
        static void GearPart(JsonObject seed, JsonObject player) {
            seed["gearStorage"] = Storage(State(player));
        }

        /// <summary>The gear box: "info" its level and the shop items that buy each level, "upgrade"
        /// one more level for BoxLevelGems gems.</summary>
        [Php("gearBox")]
        static JsonObject Box(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject gear = State(player);
            switch (r["_ac"]) {
                case "info":
                    return new JsonObject { ["data"] = new JsonObject {
                        ["level"] = Num(gear["boxLevel"]), ["maxlevel"] = BoxMaxLevel,
                        ["items"] = List(Enumerable.Range(0, BoxMaxLevel + 1).Select(i => (JsonNode)(3400 + i))),
                        ["building"] = BoxBaseSlots,
                        ["slots"] = BoxSlots(gear),
                    } };
                case "upgrade":
                    if (Num(gear["boxLevel"]) >= BoxMaxLevel)
                        throw new Refusal(NotAllowed, "the gear box is at its largest");
                    City.SpendGems(Seed(player), BoxLevelGems);
                    gear["boxLevel"] = Num(gear["boxLevel"]) + 1;
                    Seed(player)["gearStorage"] = Storage(gear);
                    return new JsonObject { ["level"] = Num(gear["boxLevel"]), ["slots"] = BoxSlots(gear) };
            }
            throw new Refusal(NoSuchThing, "unknown action " + r["_ac"]);
        }

        /// <summary>The rows of the jewel table (the client's jgds: {"data": {"&lt;id&gt;": {itemId, typeId, level,
        /// combine_cnt, rune_cnt, ...}}}).</summary>
        static IEnumerable<JsonObject> JewelRows() =>
            (GameServer.City.Rows("jgds") as JsonObject ?? new JsonObject()).Select(p => p.Value as JsonObject).Where(j => j != null);

        static JsonObject JewelRow(int type, int level) =>
            JewelRows().FirstOrDefault(j => Num(j["typeId"]) == type && Num(j["level"]) == level);

        /// <summary>A jewel's item id from its kind and level: the jewel table's, else the server's own
        /// numbering.</summary>
        static int JewelId(int type, int level) => JewelRow(type, level) is JsonObject row ? (int)Num(row["itemId"]) : 4000000 + type * 100 + level;

        /// <summary>The jewels of a level that one of the next takes (the table's combine_cnt).</summary>
        static long CombineCount(int type, int level) => JewelRow(type, level) is JsonObject row && Num(row["combine_cnt"]) > 0 ? Num(row["combine_cnt"]) : JewelsPerCombine;

        /// <summary>The runes taking the jewel out of a socket costs (the table's rune_cnt, else one).</summary>
        static long RemoveRunes(long jewelId) =>
            JewelRows().FirstOrDefault(j => Num(j["itemId"]) == jewelId) is JsonObject row && Num(row["rune_cnt"]) > 0 ? Num(row["rune_cnt"]) : 1;

        /// <summary>The drills opening socket slot (1 to 4) costs (the client's gearSysUnlock: unlockdrills, one a socket, "0-1-2-3"; else one).</summary>
        static int UnlockDrills(int slot) =>
            GameServer.City.Rows("gearSysUnlock")?["unlockdrills"]?.GetValue<string>().Split('-') is string[] d && d.Length >= slot ? int.Parse(d[slot - 1]) : 1;

        /// <summary>Jewels: "combine" num jewels of level lv+1 from JewelsPerCombine of level lv each,
        /// "mosaic" a jewel into an open socket, "unmosaic" it back out (for a rune, or gems), "drill"
        /// a locked socket open (for a drill, or gems), "list" the sockets of every arm.</summary>
        [Php("gearJewel")]
        static JsonObject Jewel(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            switch (r["_ac"]) {
                case "list": {
                    var data = new JsonObject();
                    foreach (var arm in Arms(player))
                        data[arm.Key] = arm.Value["sockets"].DeepClone();
                    return new JsonObject { ["data"] = data };
                }
                case "combine": {
                    int type = r.Int("typeId"), lv = r.Int("lv"), num = r.Int("num");
                    if (num <= 0)
                        throw new Refusal(NoSuchThing, "nothing to combine");
                    int use = JewelId(type, lv), made = JewelId(type, lv + 1);
                    long per = CombineCount(type, lv);
                    TakeItems(seed, use, num * per);
                    AddItems(seed, made, num);
                    return new JsonObject { ["data"] = new JsonObject { ["itemId"] = made, ["num"] = num, ["useItem"] = use, ["useNum"] = num * per } };
                }
                case "mosaic": {
                    JsonObject sockets = Arm(player, r.Int("gearId"))["sockets"].AsObject();
                    string slot = "slot" + r.Int("slot");
                    if (Num(sockets[slot]) != SocketEmpty)
                        throw new Refusal(NotAllowed, slot + " is not open and empty");
                    int itemId = r.Int("itemId");
                    TakeItems(seed, itemId, 1);
                    sockets[slot] = itemId;
                    return new JsonObject { ["data"] = new JsonObject { ["itemId"] = itemId } };
                }
                case "unmosaic": {
                    JsonObject sockets = Arm(player, r.Int("gearId"))["sockets"].AsObject();
                    string slot = "slot" + r.Int("slot");
                    long jewel = Num(sockets[slot]);
                    if (jewel == SocketEmpty || jewel == SocketLocked)
                        throw new Refusal(NoSuchThing, slot + " holds no jewel");
                    int gems = r.Int("gem");
                    long runes = gems > 0 ? 0 : RemoveRunes(jewel);
                    if (gems > 0) City.SpendGems(seed, gems); else TakeItems(seed, Rune, runes);
                    sockets[slot] = SocketEmpty;
                    AddItems(seed, (int)jewel, 1);
                    return new JsonObject { ["data"] = new JsonObject { ["itemId"] = jewel, ["rune_consume"] = runes, ["gem"] = gems } };
                }
                case "drill": {
                    JsonObject sockets = Arm(player, r.Int("gearId"))["sockets"].AsObject();
                    string slot = "slot" + r.Int("slot");
                    if (sockets[slot] == null || Num(sockets[slot]) != SocketLocked)
                        throw new Refusal(NotAllowed, slot + " is open already");
                    int gems = r.Int("gem"), drills = gems > 0 ? 0 : UnlockDrills(r.Int("slot"));
                    if (gems > 0) City.SpendGems(seed, gems); else TakeItems(seed, Drill, drills);
                    sockets[slot] = SocketEmpty;
                    return new JsonObject { ["data"] = new JsonObject { ["drill_consume"] = drills, ["gem"] = gems } };
                }
            }
            throw new Refusal(NoSuchThing, "unknown action " + r["_ac"]);
        }
    }
}
