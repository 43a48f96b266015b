// Stand-in for the game's server: the player's knights (experience items, legendary upgrade, city
// posts), their skills and skill library, and their mounts. Knights live in the seed as the
// client reads them ("knights", "leaders"); skills, the skill library and mounts, which the client
// asks for by request, live beside the seed in the player's state.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class Knights {
        // The knights of a new city: their name ids (the client shows "Generals.city<order>_GenName<name>").
        static readonly string[] StartNames = { "101", "102", "103", "104" };

        // A knight's energy: each post assignment spends one.
        const int StartEnergy = 5, MaxKnightLevel = 100;

        // The most of a skill's upgrade scroll a player may hold (the client's "upper"): a plain figure.
        const int MaxScrolls = 99;

        // Experience of the experience items (the figures the client's GetMaxLevel uses).
        static readonly (int item, long exp)[] ExpItems = { (361, 1000), (362, 10000), (363, 50000), (364, 100000), (365, 150000) };

        // The city posts, as the client numbers them, and the leader key of each.
        static readonly (int pos, string key)[] Posts = {
            (11, "resourcefulnessKnightId"), (12, "politicsKnightId"), (13, "combatKnightId"), (14, "intelligenceKnightId") };

        /// <summary>A new player's knights and empty posts in each city, and the skill settings.</summary>
        [SeedPart]
        static void KnightsPart(JsonObject seed, JsonObject player) {
            foreach (int cid in CityIds(seed)) {
                JsonObject knights = CityKnights(seed, cid);
                if (knights.Count == 0)
                    foreach (string name in StartNames)
                        NewKnight(player, seed, cid, name);
                JsonObject leaders = Obj(Obj(seed, "leaders"), "city" + cid);
                foreach (var post in Posts)
                    leaders[post.key] ??= "0";
            }
            // The highest knight level (the client offers experience items below it): a plain figure.
            seed["knightMaxLevel"] ??= MaxKnightLevel;
            // The souls a troop turns into (the client shows it beside the troops it can convert).
            seed["troopSoul"] ??= TroopSouls;
            // Skill slot i opens at knight level skillSlot["a<i-1>"] (the client counts slots from 0); "upper" caps skill items:
            // the upgrade scrolls of the client's knight skill table (its scrolls column, from-to:item:count;...).
            seed["knightSkillInfo"] ??= new JsonObject {
                ["config"] = new JsonObject {
                    ["switch"] = 1,
                    ["upper"] = new JsonObject(GameServer.City.CsvRows("knightSkillCSV").Skip(1).SelectMany(c => c[8].Split(';')).Select(s => s.Split(':')[1]).Distinct().ToDictionary(i => i, i => (JsonNode)MaxScrolls)),
                    ["skillSlot"] = new JsonObject { ["a0"] = 1, ["a1"] = 10, ["a2"] = 20, ["a3"] = 30, ["a4"] = 40 },
                },
            };
        }

        public static JsonObject NewKnight(JsonObject player, JsonObject seed, int cityId, string name) {
            int kid = NextId(player, "knight");
            var knight = new JsonObject {
                ["knightId"] = kid, ["cityId"] = cityId, ["knightName"] = name, ["knightLevel"] = 1, ["experience"] = 0,
                ["knightStatus"] = 1, ["knightEnergy"] = StartEnergy, ["isLock"] = 0, ["star"] = 0,
            };
            CityKnights(seed, cityId)["knt" + kid] = knight;
            return knight;
        }

        /// <summary>An experience item on a knight: the item is used, or bought for the posted gems.</summary>
        [Php("generalExpBoost")]
        static JsonObject ExpBoost(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int iid = r.Int("iid");
            JsonObject knight = Knight(seed, r.Int("cid"), r.Int("kid"));
            long exp = ExpItems.FirstOrDefault(e => e.item == iid).exp;
            if (exp == 0)
                throw new Refusal(NoSuchThing, "item " + iid + " gives no experience");
            UseItemOrGems(seed, iid, r.Int("gems"));
            AddKnightExp(seed, knight, exp);
            return new JsonObject { ["experience"] = Num(knight["experience"]), ["newlevel"] = Num(knight["knightLevel"]), ["isWorldGem"] = false };
        }

        /// <summary>A legendary item on a knight: the seed's legendaryUpgradeItems
        /// ("race_cityOrder_name": {"&lt;item&gt;": new name}) names the knights it fits and their new name;
        /// the knight gets one more star.</summary>
        [Php("upgradeGeneral")]
        static JsonObject UpgradeGeneral(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int iid = r.Int("iid"), cid = r.Int("cid");
            JsonObject knight = Knight(seed, cid, r.Int("kid"));
            string name = (string)knight["knightName"]?.ToString();
            int order = CityOrder(seed, (int)Num(knight["cityId"]));
            JsonNode newName = null;
            if (seed["legendaryUpgradeItems"] is JsonObject table)
                foreach (var entry in table) {
                    string[] parts = entry.Key.Split('_');
                    if (parts.Length == 3 && parts[2] == name && (order == 0 || parts[1] == order.ToString()) && entry.Value is JsonObject items && items.ContainsKey(iid.ToString()))
                        newName = items[iid.ToString()];
                }
            if (newName == null)
                throw new Refusal(NotAllowed, "item " + iid + " does not fit knight " + name);
            TakeItems(seed, iid, 1);
            string upgraded = newName.ToString();
            knight["knightName"] = upgraded == "0" || upgraded == string.Empty ? name : upgraded;
            knight["star"] = Num(knight["star"]) + 1;
            return new JsonObject { ["newName"] = knight["knightName"].ToString(), ["newStar"] = Num(knight["star"]) };
        }

        /// <summary>Puts a knight in a city post (11 urban, 12 construction, 13 praetorian, 14
        /// academic), for one energy; a knight in another post leaves it.</summary>
        [Php("generalAssignJob")]
        static JsonObject AssignJob(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int cid = r.Int("cid"), kid = r.Int("kid"), pos = r.Int("pos");
            JsonObject knight = Knight(seed, cid, kid);
            string key = Posts.FirstOrDefault(p => p.pos == pos).key ?? throw new Refusal(NoSuchThing, "no post " + pos);
            if (Num(knight["knightEnergy"]) <= 0)
                throw new Refusal(NoEnergy, "the knight has no energy left");
            if (Num(knight["knightStatus"]) != 1)
                throw new Refusal(NotAllowed, "the knight is away");
            JsonObject leaders = Obj(Obj(seed, "leaders"), "city" + cid);
            foreach (var post in Posts)
                if (Num(leaders[post.key]) == kid)
                    leaders[post.key] = "0";
            leaders[key] = kid.ToString();
            knight["knightEnergy"] = Num(knight["knightEnergy"]) - 1;
            return new JsonObject { ["updateSeed"] = LeadersUpdate(seed, cid) };
        }

        /// <summary>Takes a knight out of its city post.</summary>
        [Php("unassignKnight")]
        static JsonObject Unassign(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int cid = r.Int("cid"), kid = r.Int("kid");
            JsonObject leaders = Obj(Obj(seed, "leaders"), "city" + cid);
            bool found = false;
            foreach (var post in Posts)
                if (Num(leaders[post.key]) == kid) {
                    leaders[post.key] = "0";
                    found = true;
                }
            if (!found)
                throw new Refusal(NoSuchThing, "knight " + kid + " holds no post");
            return new JsonObject { ["updateSeed"] = LeadersUpdate(seed, cid) };
        }

        static JsonObject LeadersUpdate(JsonObject seed, int cid) =>
            new JsonObject { ["leaders"] = new JsonObject { ["city" + cid] = Obj(Obj(seed, "leaders"), "city" + cid).DeepClone() } };

        // ---- skills ----

        const int SlotCount = 5, FreeLearnsPerDay = 3, LearnItem = 3001;

        /// <summary>The knight's skill slots: "slot&lt;i&gt;" the skill type (0 empty, -1 locked until the
        /// knight's level reaches the seed's skillSlot figure), "slot&lt;i&gt;Level".</summary>
        static JsonObject KnightSkills(JsonObject player, JsonObject seed, JsonObject knight) {
            JsonObject all = Obj(player, "knightSkills");
            string kid = Num(knight["knightId"]).ToString();
            JsonObject slots = Obj(all, kid);
            JsonObject unlock = seed["knightSkillInfo"]?["config"]?["skillSlot"] as JsonObject;
            for (int i = 1; i <= SlotCount; i++) {
                bool open = Num(knight["knightLevel"]) >= Num(unlock?["a" + (i - 1)]);
                if (slots["slot" + i] == null || (open && Num(slots["slot" + i]) == -1)) {
                    slots["slot" + i] = open ? 0 : -1;
                    slots["slot" + i + "Level"] = 0;
                }
            }
            return slots;
        }

        /// <summary>The free learns of today: total and used.</summary>
        static JsonObject FreeLearn(JsonObject player) {
            JsonObject free = Obj(player, "skillFreeLearn");
            long day = Now() / 86400;
            if (Num(free["day"]) != day) {
                free["day"] = day;
                free["learned"] = 0;
            }
            return free;
        }

        [Php("knightSkill")]
        static JsonObject KnightSkill(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            switch (r["_ac"]) {
                case "skillInfo": {
                    int cid = City(r, seed, "cityId");
                    var skills = new JsonObject();
                    foreach (var k in CityKnights(seed, cid))
                        if (k.Value is JsonObject knight)
                            skills[Num(knight["knightId"]).ToString()] = KnightSkills(player, seed, knight).DeepClone();
                    JsonObject free = FreeLearn(player);
                    return new JsonObject { ["data"] = new JsonObject {
                        ["skill"] = skills,
                        ["freeLearn"] = new JsonObject { ["total"] = FreeLearnsPerDay, ["learned"] = Num(free["learned"]), ["itemId"] = LearnItem },
                    } };
                }
                case "learnSkill": {
                    JsonObject knight = Knight(seed, 0, r.Int("knightId"));
                    JsonObject slots = KnightSkills(player, seed, knight);
                    int slot = r.Int("slot");
                    if (slot < 1 || slot > SlotCount || Num(slots["slot" + slot]) == -1)
                        throw new Refusal(NotAllowed, "slot " + slot + " is not open");
                    switch (r["type"]) {
                        case "free":
                            JsonObject free = FreeLearn(player);
                            if (Num(free["learned"]) >= FreeLearnsPerDay)
                                throw new Refusal(NotAllowed, "no free learn left today");
                            free["learned"] = Num(free["learned"]) + 1;
                            break;
                        case "item":
                            TakeItems(seed, LearnItem, 1);
                            break;
                        case "book":
                            TakeItems(seed, r.Int("itemId"), 1);
                            break;
                        default:
                            throw new Refusal(NotAllowed, "no way to learn");
                    }
                    int skill = RandomSkill(player);
                    if (r["type"] == "book") {
                        slots["slot" + slot] = skill;
                        slots["slot" + slot + "Level"] = 1;
                    } else {
                        // Kept until the player confirms or rejects it.
                        Obj(player, "pendingSkills")[Num(knight["knightId"]).ToString()] = new JsonObject { ["slot"] = slot, ["skill"] = skill };
                    }
                    return new JsonObject { ["data"] = new JsonObject { ["skill"] = skill } };
                }
                case "confirmSkill": {
                    JsonObject knight = Knight(seed, 0, r.Int("knightId"));
                    string kid = Num(knight["knightId"]).ToString();
                    JsonObject pending = Obj(player, "pendingSkills");
                    if (pending[kid] is not JsonObject learnt)
                        throw new Refusal(NoSuchThing, "no skill waits for knight " + kid);
                    pending.Remove(kid);
                    if (r.Int("status") == 1) {
                        JsonObject slots = KnightSkills(player, seed, knight);
                        slots["slot" + Num(learnt["slot"])] = Num(learnt["skill"]);
                        slots["slot" + Num(learnt["slot"]) + "Level"] = 1;
                    }
                    return new JsonObject();
                }
                case "checkForget":
                    // Forgetting gives nothing back (the items spent on a skill are the client's
                    // figures): an empty list of "<itemId>": count.
                    return new JsonObject { ["data"] = new JsonObject() };
                case "forgetSkill": {
                    JsonObject knight = Knight(seed, 0, r.Int("knightId"));
                    JsonObject slots = KnightSkills(player, seed, knight);
                    int slot = r.Int("slot");
                    if (Num(slots["slot" + slot]) <= 0)
                        throw new Refusal(NoSuchThing, "no skill in slot " + slot);
                    slots["slot" + slot] = 0;
                    slots["slot" + slot + "Level"] = 0;
                    return new JsonObject { ["data"] = new JsonObject() };
                }
                case "upgradeSkill": {
                    JsonObject knight = Knight(seed, 0, r.Int("knightId"));
                    JsonObject slots = KnightSkills(player, seed, knight);
                    int slot = r.Int("slot");
                    if (Num(slots["slot" + slot]) <= 0)
                        throw new Refusal(NoSuchThing, "no skill in slot " + slot);
                    var scroll = SkillScroll(Num(slots["slot" + slot]), Num(slots["slot" + slot + "Level"]))
                        ?? throw new Refusal(NotAllowed, "the skill in slot " + slot + " is at its top level");
                    TakeItems(seed, scroll.item, scroll.count);
                    slots["slot" + slot + "Level"] = Num(slots["slot" + slot + "Level"]) + 1;
                    return new JsonObject { ["data"] = new JsonObject { ["slot"] = slot, ["level"] = Num(slots["slot" + slot + "Level"]) } };
                }
            }
            throw new Refusal(NoSuchThing, "unknown action " + r["_ac"]);
        }

        /// <summary>The scrolls that raise a skill type from its level, from the client's knight skill table
        /// (knightSkillCSV's scrolls: "1-2:3101:1;2-3:3101:2", from-to:item:count); null at the top level.</summary>
        static (int item, int count)? SkillScroll(long type, long level) {
            string[] row = GameServer.City.CsvRow("knightSkillCSV", type);
            string[] step = row?[8].Split(';').Select(s => s.Split(':')).FirstOrDefault(s => s[0] == level + "-" + (level + 1));
            return step == null ? null : (int.Parse(step[1]), int.Parse(step[2]));
        }

        /// <summary>A skill type from the player's unlocked library skills, else from the types of the client's knight skill table (1 to 3).</summary>
        static int RandomSkill(JsonObject player) {
            int[] unlocked = SkillLib(player)["unlockSkills"].AsObject().Select(p => (int)Num(p.Value)).ToArray();
            return unlocked.Length > 0 ? unlocked[Random.Shared.Next(unlocked.Length)] : Random.Shared.Next(1, 4);
        }

        // ---- skill library ----

        // The library points of a new player.
        const int StartLibraryPoints = 10;

        static JsonObject SkillLib(JsonObject player) {
            JsonObject lib = Obj(player, "skillLibrary");
            lib["point"] ??= StartLibraryPoints;
            lib["unlockSkills"] ??= new JsonObject();
            return lib;
        }

        [Php("knightSkillList")]
        static JsonObject SkillList(Request r) {
            JsonObject lib = SkillLib(Players.Require(r));
            return new JsonObject { ["data"] = new JsonObject { ["unlockSkills"] = lib["unlockSkills"].DeepClone(), ["point"] = Num(lib["point"]), ["fte"] = new JsonObject() } };
        }

        /// <summary>Unlocks a skill type for the points the client's library data prices it at.</summary>
        [Php("knightSkillUnlock")]
        static JsonObject SkillUnlock(Request r) {
            JsonObject lib = SkillLib(Players.Require(r));
            int type = r.Int("skillType"), cost = r.Int("point");
            JsonObject unlocked = lib["unlockSkills"].AsObject();
            if (unlocked.Any(p => Num(p.Value) == type))
                throw new Refusal(NotAllowed, "skill " + type + " is unlocked already");
            if (Num(lib["point"]) < cost)
                throw new Refusal(NotAllowed, "not enough points");
            lib["point"] = Num(lib["point"]) - cost;
            unlocked["a" + unlocked.Count] = type;
            return new JsonObject { ["skillType"] = type, ["isUnlock"] = 1, ["unlockPoint"] = cost, ["totalPoint"] = Num(lib["point"]) };
        }

        // ---- mounts ----

        // Plain figures: how long a fed mount stays full, the experience of
        // a mount experience item, a level's experience, the souls a sold mount or a troop gives.
        const int FullSeconds = 86400, ItemExp = 100, LevelExp = 100, SellSouls = 50, TroopSouls = 1;

        static JsonObject Mounts(JsonObject player) {
            JsonObject m = Obj(player, "mounts");
            m["souls"] ??= 0;
            Obj(m, "list");
            return m;
        }

        static JsonObject Mount(JsonObject player, int uid) =>
            Mounts(player)["list"][uid.ToString()] as JsonObject ?? throw new Refusal(NoSuchThing, "no mount " + uid);

        [Php("knightMounts")]
        static JsonObject MountList(Request r) {
            JsonObject m = Mounts(Players.Require(r));
            return new JsonObject { ["souls"] = Num(m["souls"]), ["mountList"] = m["list"].DeepClone() };
        }

        /// <summary>A mount item becomes a mount of that type ("mountTypeId" is the item id).</summary>
        [Php("mountAdd")]
        static JsonObject MountAdd(Request r) {
            JsonObject player = Players.Require(r);
            int itemId = r.Int("itemId");
            TakeItems(Seed(player), itemId, 1);
            int uid = NextId(player, "mount");
            Mounts(player)["list"][uid.ToString()] = new JsonObject {
                ["mountId"] = uid, ["mountTypeId"] = itemId, ["lv"] = 1, ["exp"] = 0, ["knightId"] = 0,
                ["energyTime"] = new JsonObject { ["a0"] = Now() + FullSeconds },
            };
            return new JsonObject { ["mountList"] = Mounts(player)["list"].DeepClone() };
        }

        /// <summary>A knight rides the mount; a mount the knight rode before is left in the stable.</summary>
        [Php("mountEquip")]
        static JsonObject MountEquip(Request r) {
            JsonObject player = Players.Require(r);
            int kid = r.Int("knightId");
            Knight(Seed(player), 0, kid);
            JsonObject mount = Mount(player, r.Int("mountUniqueId"));
            foreach (var other in Mounts(player)["list"].AsObject())
                if (Num(other.Value["knightId"]) == kid)
                    other.Value["knightId"] = 0;
            mount["knightId"] = kid;
            return new JsonObject { ["mount"] = mount.DeepClone() };
        }

        [Php("mountUnequip")]
        static JsonObject MountUnequip(Request r) {
            JsonObject mount = Mount(Players.Require(r), r.Int("mountUniqueId"));
            if (Num(mount["knightId"]) != r.Int("knightId"))
                throw new Refusal(NotAllowed, "the knight does not ride this mount");
            mount["knightId"] = 0;
            return new JsonObject { ["mount"] = mount.DeepClone() };
        }

        /// <summary>The mount's row of the client's mount table (MountGDSCSV: its type's, at its level).</summary>
        static string[] MountRow(JsonObject mount) =>
            GameServer.City.CsvRows("MountGDSCSV").First(c => c[0] == Num(mount["mountTypeId"]).ToString() && c[7] == Num(mount["lv"]).ToString());

        /// <summary>The souls a feed costs, as the client shows it (MountItem.GetFullDegree, MountManager.GetFeedMountCost):
        /// the hunger (100 less the fullness from the mount's end times and its row's downtime and stages' rates) times the row's feed, rounded up.</summary>
        static int FeedCost(JsonObject mount) {
            string[] row = MountRow(mount);
            long now = Now();
            var ends = (mount["energyTime"] as JsonObject ?? new JsonObject()).Select(p => Num(p.Value)).OrderBy(t => t).ToList();
            while (ends.Count < 3)
                ends.Insert(0, 0);
            // The stages' floors are the client's MountContants (80, 50); the rows' rates are their columns 19 to 21.
            int stage = ends.FindIndex(t => now <= t && t > 0), full = 0;
            if (stage >= 0 && stage < 3)
                full = new[] { 80, 50, 0 }[stage] + (int)MathF.Ceiling((ends[stage] - now) / float.Parse(row[18]) * float.Parse(row[19 + stage]));
            return (int)MathF.Ceiling((100 - Math.Clamp(full, 0, 100)) / 100f * int.Parse(row[17]));
        }

        /// <summary>Feeding costs what the client shows, gives as much experience while the level has a threshold
        /// (the row's exp), and keeps the mount full for a day from now.</summary>
        static void Feed(JsonObject m, JsonObject mount) {
            int cost = FeedCost(mount);
            if (Num(m["souls"]) < cost)
                throw new Refusal(NotEnoughItems, "not enough souls");
            m["souls"] = Num(m["souls"]) - cost;
            if (int.Parse(MountRow(mount)[16]) > 0)
                AddExp(mount, cost);
            mount["energyTime"] = new JsonObject { ["a0"] = Now() + FullSeconds };
        }

        [Php("mountFeed")]
        static JsonObject MountFeed(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject mount = Mount(player, r.Int("mountUniqueId"));
            Feed(Mounts(player), mount);
            return new JsonObject { ["souls"] = Num(Mounts(player)["souls"]), ["mount"] = mount.DeepClone() };
        }

        /// <summary>Feeds every mount that is no longer full, as far as the souls go.</summary>
        [Php("mountFeedAll")]
        static JsonObject MountFeedAll(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject m = Mounts(player);
            var hungry = m["list"].AsObject().Select(p => p.Value.AsObject()).Where(x => FeedCost(x) > 0).ToList();
            if (hungry.Count == 0)
                throw new Refusal(NotAllowed, "no mount is hungry");
            foreach (JsonObject mount in hungry)
                if (Num(m["souls"]) >= FeedCost(mount))
                    Feed(m, mount);
            return new JsonObject { ["souls"] = Num(m["souls"]), ["mountList"] = m["list"].DeepClone() };
        }

        [Php("mountRemove")]
        static JsonObject MountRemove(Request r) {
            JsonObject player = Players.Require(r);
            int uid = r.Int("mountUniqueId");
            JsonObject mount = Mount(player, uid);
            if (Num(mount["knightId"]) != 0)
                throw new Refusal(NotAllowed, "a knight rides this mount");
            JsonObject m = Mounts(player);
            m["list"].AsObject().Remove(uid.ToString());
            m["souls"] = Num(m["souls"]) + SellSouls;
            return new JsonObject { ["souls"] = Num(m["souls"]) };
        }

        /// <summary>An experience item on a mount.</summary>
        [Php("mountUpgrade")]
        static JsonObject MountUpgrade(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject mount = Mount(player, r.Int("mountUniqueId"));
            TakeItems(Seed(player), r.Int("itemId"), 1);
            AddExp(mount, ItemExp);
            return new JsonObject { ["mount"] = mount.DeepClone() };
        }

        /// <summary>Experience on a mount; each LevelExp times its level raises its level.</summary>
        static void AddExp(JsonObject mount, long add) {
            long exp = Num(mount["exp"]) + add, lv = Num(mount["lv"]);
            for (; exp >= LevelExp * lv; lv++)
                exp -= LevelExp * lv;
            mount["exp"] = exp;
            mount["lv"] = lv;
        }

        /// <summary>Troops of the city (u&lt;unit&gt; = count) turned into souls.</summary>
        [Php("soulsChange")]
        static JsonObject SoulsChange(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            int cid = City(r, seed);
            JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
            var sold = r.Form.Where(f => f.Key.Length > 1 && f.Key[0] == 'u' && f.Key.Skip(1).All(char.IsDigit))
                .Select(f => (unit: f.Key.Substring(1), count: long.TryParse(f.Value, out long c) ? c : 0)).Where(s => s.count > 0).ToList();
            if (sold.Count == 0)
                throw new Refusal(NoSuchThing, "no troops named");
            foreach (var s in sold)
                if (Num(units["unt" + s.unit]) < s.count)
                    throw new Refusal(NotEnoughItems, "not enough troops of unit " + s.unit);
            JsonObject m = Mounts(player);
            foreach (var s in sold) {
                units["unt" + s.unit] = Num(units["unt" + s.unit]) - s.count;
                m["souls"] = Num(m["souls"]) + s.count * TroopSouls;
            }
            return new JsonObject { ["souls"] = Num(m["souls"]), ["errCode"] = 0, ["city_unit_count"] = new JsonObject { ["c" + cid] = GameServer.City.UnitCount(units) } };
        }
    }
}
