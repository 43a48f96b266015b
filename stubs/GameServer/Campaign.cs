// Stand-in for the game's server: the campaign (PVE). The chapters, maps and levels themselves are
// the client's game data; the server keeps, per player and campaign type (0 normal, 1 elite, 2
// time-limited), which maps are open, the keys collected on each and the record of each level
// played, under "pve": {"t<type>": {"maps": {"<mapId>": {...}}, "levels": {"<mapId>": {"<levelId>":
// {...}}}, "m_lid": last level marched on}}. Ids nest: map = chapter * 1000 + n, level = map * 1000 + n.
// It also keeps the campaign energy (seed "energy_data"/"elite_energy_data"), the alliance bosses
// of the campaign maps and the boards of the best players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class Campaign {
        // Plain figures (the client's own come from its game data): the keys that open the next
        // map, the first map, the energy a march costs, energy settings, the energy potions.
        public const int KeysPerMap = 3, FirstMap = 1001, MarchEnergy = 1;
        const int EnergyLimit = 30, EnergyInterval = 600, PotionsPerDay = 5, CommonPotion = 3200, CommonPotionsPerDay = 3;
        // What a dead alliance boss gives each player who fought it: one common energy potion.
        public const int BossRewardItem = CommonPotion;
        const int BossCooldownGems = 100, EliteBossCooldownGems = 103, KeyPriceGems = 50;
        // Key items (the ids the client names): master keys fill a map's keys, fragments add one.
        const int MasterKey = 382, KeyFragment = 381, EliteMasterKey = 384, EliteKeyFragment = 383;

        /// <summary>The campaign settings and full energy of a new player.</summary>
        [SeedPart]
        static void CampaignPart(JsonObject seed, JsonObject player) {
            seed["campaign_config"] ??= new JsonObject { ["pve_enable"] = 1, ["unlock_level"] = 1 };
            seed["elite_campaign_config"] ??= new JsonObject { ["elite_pve_enable"] = 1, ["elite_unlock_level"] = 1 };
            seed["elite_campaign_on"] ??= 1;
            seed["apResetCdGem"] ??= BossCooldownGems;
            seed["apEliteResetCdGem"] ??= EliteBossCooldownGems;
            seed["energy_config"] ??= EnergyConfig("");
            seed["elite_energy_config"] ??= EnergyConfig("elite_");
            seed["energy_data"] ??= new JsonObject { ["energy"] = EnergyLimit, ["today_use_times"] = 0, ["next_uptime"] = Now(), ["today_item_common_use_times"] = 0 };
            seed["elite_energy_data"] ??= seed["energy_data"].DeepClone();
        }

        static JsonObject EnergyConfig(string prefix) {
            var config = new JsonObject {
                [prefix + "base_limit"] = EnergyLimit, [prefix + "interval"] = EnergyInterval, [prefix + "item_use_limit"] = PotionsPerDay,
                [prefix + "item_common_limit"] = CommonPotionsPerDay, [prefix + "item_common"] = CommonPotion,
            };
            // The potion of the n-th refill of a day.
            for (int i = 1; i <= PotionsPerDay; i++)
                config["item_time" + i] = CommonPotion + i;
            return config;
        }

        /// <summary>The player's progress in a campaign type; a new one has the first map open.</summary>
        public static JsonObject Progress(JsonObject player, int type) {
            JsonObject pve = Obj(Obj(player, "pve"), "t" + type);
            if (pve["maps"] is not JsonObject maps) {
                pve["maps"] = maps = new JsonObject();
                if (type != 2)
                    maps[FirstMap.ToString()] = NewMap();
            }
            Obj(pve, "levels");
            pve["m_lid"] ??= 0;
            return pve;
        }

        static JsonObject NewMap() => new JsonObject { ["collected_keys"] = 0, ["unlocked_me"] = 1, ["activated"] = 0, ["map_unlocked"] = 0 };

        public static JsonObject OpenMap(JsonObject pve, int mapId) =>
            pve["maps"][mapId.ToString()] is JsonObject m && Num(m["unlocked_me"]) == 1 ? m : throw new Refusal(4003, "map " + mapId + " is not open");

        /// <summary>The energy data of a campaign type, first brought up to now: one energy comes back
        /// each interval up to the limit.</summary>
        public static JsonObject Energy(JsonObject seed, int type) {
            JsonObject data = Obj(seed, type == 1 ? "elite_energy_data" : "energy_data");
            JsonObject config = seed[type == 1 ? "elite_energy_config" : "energy_config"] as JsonObject;
            string prefix = type == 1 ? "elite_" : "";
            long limit = config != null ? Num(config[prefix + "base_limit"]) : EnergyLimit;
            long interval = Math.Max(1, config != null ? Num(config[prefix + "interval"]) : EnergyInterval);
            long now = Now(), energy = Num(data["energy"]), next = Num(data["next_uptime"]);
            if (energy < limit && now >= next) {
                long gained = 1 + (now - next) / interval;
                energy = Math.Min(limit, energy + gained);
                next += gained * interval;
            }
            if (energy >= limit)
                next = now;
            data["energy"] = energy;
            data["next_uptime"] = next;
            long day = now / 86400;
            if (Num(data["day"]) != day) {
                data["day"] = day;
                data["today_use_times"] = 0;
                data["today_item_common_use_times"] = 0;
            }
            return data;
        }

        [Php("pveHistory")]
        static JsonObject History(Request r) {
            JsonObject pve = Progress(Players.Require(r), r.Int("campaignType"));
            var chapters = new JsonObject();
            foreach (var map in pve["maps"].AsObject()) {
                int cid = int.Parse(map.Key) / 1000;
                Obj(chapters, cid.ToString())[map.Key] = map.Value.DeepClone();
            }
            var chain = new JsonObject();
            // Every chapter of the client's table, the locked ones too (a chapter's first map follows the last of the one before).
            foreach (var chapter in City.Rows(r.Int("campaignType") == 1 ? "elitecampaign" : "campaign")?["chapters"] as JsonObject ?? chapters) {
                int cid = int.Parse(chapter.Key);
                chain[chapter.Key] = new JsonObject { ["prev"] = cid - 1, ["next"] = cid + 1 };
            }
            return new JsonObject { ["data"] = new JsonObject { ["m_lid"] = Num(pve["m_lid"]) }, ["chapter_maps"] = chapters, ["chapter_chain"] = chain };
        }

        /// <summary>The levels played and keys collected in the maps of a chapter: level_data by map
        /// and level, map_data the maps' total scores, map_keys the keys of the chapter's last open map.</summary>
        static JsonObject ChapterHistory(JsonObject pve, int chapterId) {
            var levels = new JsonObject();
            var scores = new JsonObject();
            foreach (var map in pve["levels"].AsObject())
                if (int.Parse(map.Key) / 1000 == chapterId) {
                    levels[map.Key] = map.Value.DeepClone();
                    scores[map.Key] = new JsonObject { ["stt"] = MapScore(map.Value.AsObject()) };
                }
            var open = pve["maps"].AsObject().Where(m => int.Parse(m.Key) / 1000 == chapterId && Num(m.Value["unlocked_me"]) == 1).Select(m => int.Parse(m.Key)).ToList();
            var keys = new JsonObject { ["mid"] = 0, ["collected_keys"] = 0, ["activated"] = 0 };
            if (open.Count > 0) {
                int last = open.Max();
                JsonNode map = pve["maps"][last.ToString()];
                keys = new JsonObject { ["mid"] = last, ["collected_keys"] = Num(map["collected_keys"]), ["activated"] = Num(map["activated"]) };
            }
            return new JsonObject { ["chapterId"] = chapterId, ["level_data"] = levels, ["map_data"] = scores, ["map_keys"] = keys };
        }

        public static long MapScore(JsonObject levels) => levels.Sum(l => Num(l.Value["stt"]));

        [Php("pveChapterHistory")]
        static JsonObject ChapterHistory(Request r) =>
            ChapterHistory(Progress(Players.Require(r), r.Int("campaignType")), r.Int("chapterId"));

        /// <summary>A time-limited chapter, where the server's state holds one under
        /// "pvePeriods": {"&lt;id&gt;": {"endTime", "chapterInfo" (the chapter's game data)}}.</summary>
        [Php("pvePeriodChapter")]
        static JsonObject PeriodChapter(Request r) {
            JsonObject player = Players.Require(r);
            int id = r.Int("id");
            if (r.State["pvePeriods"]?[id.ToString()] is not JsonObject period || Num(period["endTime"]) < Now())
                throw new Refusal(NoSuchThing, "no time-limited chapter " + id);
            JsonObject info = period["chapterInfo"] as JsonObject ?? new JsonObject();
            int chapterId = (int)Num(info["attributes"]?["id"]);
            JsonObject pve = Progress(player, 2);
            // The chapter's first map is open to everyone while it runs.
            if (info["maps"] is JsonObject maps && maps.Count > 0) {
                string first = maps.Select(m => (int)Num(m.Value["attributes"]?["id"])).Min().ToString();
                if (pve["maps"][first] == null)
                    pve["maps"][first] = NewMap();
            }
            var mapOpen = new JsonObject();
            foreach (var map in pve["maps"].AsObject())
                if (int.Parse(map.Key) / 1000 == chapterId)
                    mapOpen[map.Key] = map.Value.DeepClone();
            return new JsonObject { ["chapterInfo"] = info.DeepClone(), ["history"] = ChapterHistory(pve, chapterId), ["mapOpen"] = mapOpen };
        }

        /// <summary>The level's row of the campaign type's table that the client ships (Resources/Data beside the program); null where there is none.</summary>
        public static JsonNode LevelRow(long levelId, int type) {
            string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Data", (type == 1 ? "elitecampaign" : "campaign") + ".txt");
            return System.IO.File.Exists(file) ? JsonNode.Parse(System.IO.File.ReadAllText(file))["data"]?["chapters"]?[(levelId / 1000000).ToString()]?
                ["maps"]?[(levelId / 1000).ToString()]?["levels"]?[levelId.ToString()] : null;
        }

        /// <summary>The enemy troops of a level: a plain number that grows with chapter, map and level
        /// (twice as many in the elite campaign).</summary>
        public static long EnemyCount(long levelId, int type) {
            long chapter = levelId / 1000000, map = levelId / 1000 % 1000, level = levelId % 1000;
            return (100 * chapter + 20 * map + 10 * level) * (type == 1 ? 2 : 1);
        }

        [Php("pveLevelEnemy")]
        static JsonObject LevelEnemy(Request r) {
            Players.Require(r);
            long levelId = r.Int("levelId");
            return new JsonObject { ["levelId"] = levelId, ["info"] = new JsonObject { ["r1"] = new JsonObject { ["u1"] = EnemyCount(levelId, r.Int("campaignType")) } } };
        }

        /// <summary>The record of a level, made where the player has none.</summary>
        public static JsonObject LevelRecord(JsonObject pve, long levelId, int type) {
            JsonObject map = Obj(pve["levels"].AsObject(), (levelId / 1000).ToString());
            if (map[levelId.ToString()] is not JsonObject rec) {
                map[levelId.ToString()] = rec = new JsonObject {
                    ["lid"] = levelId, ["wincnt"] = 0, ["status"] = 0, ["npc_life"] = EnemyCount(levelId, type),
                    ["st"] = 0, ["stt"] = 0, ["detail"] = Detail(0, 0, 0), ["detailt"] = Detail(0, 0, 0),
                };
            }
            return rec;
        }

        public static JsonObject Detail(long sent, long lost, long time) => new JsonObject { ["ua"] = sent, ["ud"] = lost, ["tm"] = time };

        /// <summary>Clears a level's scores and puts its enemy back to full.</summary>
        [Php("pveResetScore")]
        static JsonObject ResetScore(Request r) {
            JsonObject player = Players.Require(r);
            long levelId = long.TryParse(r["levelId"], out long l) ? l : 0;
            foreach (int type in new[] { 0, 1, 2 }) {
                JsonObject pve = Progress(player, type);
                if (pve["levels"][(levelId / 1000).ToString()]?[levelId.ToString()] is JsonObject rec) {
                    rec["st"] = 0;
                    rec["stt"] = 0;
                    rec["detail"] = Detail(0, 0, 0);
                    rec["detailt"] = Detail(0, 0, 0);
                    rec["status"] = 0;
                    rec["npc_life"] = EnemyCount(levelId, type);
                    return new JsonObject { ["levelId"] = levelId, ["data"] = rec.DeepClone() };
                }
            }
            throw new Refusal(NoSuchThing, "level " + levelId + " was never played");
        }

        /// <summary>Opens the map after mapId once mapId holds all its keys (a time-limited map's
        /// keys are its finished levels, and it gives no keys).</summary>
        [Php("pveUnlockMap")]
        static JsonObject UnlockMap(Request r) {
            JsonObject pve = Progress(Players.Require(r), r.Int("campaignType"));
            int mapId = r.Int("mapId");
            JsonObject map = OpenMap(pve, mapId);
            if (r.Int("isPeriod") == 0 && Num(map["collected_keys"]) < KeysPerMap)
                throw new Refusal(4004, "the map's keys are not all collected");
            map["map_unlocked"] = 1;
            // The next map of the client's table: the chapter's next one, else the next chapter's first.
            string next = (LevelRow((mapId + 1) * 1000L + 1, r.Int("campaignType")) != null ? mapId + 1 : (mapId / 1000 + 1) * 1000 + 1).ToString();
            if (pve["maps"][next] is not JsonObject nextMap)
                pve["maps"][next] = nextMap = NewMap();
            nextMap["unlocked_me"] = 1;
            // Its first level's record: the client takes a map it has no levels' history of for a locked one.
            LevelRecord(pve, long.Parse(next) * 1000 + 1, r.Int("campaignType"));
            return new JsonObject { ["mapId"] = int.Parse(next), ["map"] = nextMap.DeepClone() };
        }

        /// <summary>Keys for a map: a master key fills them, a fragment adds one, gems buy them all.
        /// mapId -1 means the player's last open map.</summary>
        [Php("pveUseKey")]
        static JsonObject UseKey(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            int type = r.Int("campaignType"), itemId = r.Int("itemId"), gems = r.Int("gems"), mapId = r.Int("mapId");
            JsonObject pve = Progress(player, type);
            if (mapId <= 0)
                mapId = pve["maps"].AsObject().Where(m => Num(m.Value["unlocked_me"]) == 1).Select(m => int.Parse(m.Key)).DefaultIfEmpty(0).Max();
            JsonObject map = OpenMap(pve, mapId);
            long keys = Num(map["collected_keys"]);
            if (keys >= KeysPerMap)
                throw new Refusal(4005, "the map's keys are all collected");
            int master = type == 1 ? EliteMasterKey : MasterKey, fragment = type == 1 ? EliteKeyFragment : KeyFragment;
            if (itemId == master) {
                TakeItems(seed, itemId, 1);
                keys = KeysPerMap;
            } else if (itemId == fragment) {
                TakeItems(seed, itemId, 1);
                keys++;
            } else if (itemId == -1 && gems > 0) {
                City.SpendGems(seed, Math.Max(gems, KeyPriceGems));
                keys = KeysPerMap;
            } else {
                throw new Refusal(13, "item " + itemId + " is no key");
            }
            map["collected_keys"] = keys;
            map["activated"] = 1;
            return new JsonObject { ["collected_keys"] = keys, ["currentMaxMapId"] = mapId };
        }

        /// <summary>An energy potion: used, or bought for the posted gems; energy fills up.</summary>
        [Php("pveEnergy")]
        static JsonObject AddEnergy(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int type = r.Int("campaignType"), iid = r.Int("iid");
            JsonObject data = Energy(seed, type);
            JsonObject config = seed[type == 1 ? "elite_energy_config" : "energy_config"] as JsonObject ?? EnergyConfig(type == 1 ? "elite_" : "");
            string prefix = type == 1 ? "elite_" : "";
            bool common = iid == Num(config[prefix + "item_common"]);
            if (common ? Num(data["today_item_common_use_times"]) >= Num(config[prefix + "item_common_limit"])
                       : Num(data["today_use_times"]) >= Num(config[prefix + "item_use_limit"]))
                throw new Refusal(NotAllowed, "no more refills today");
            if (!common && iid != Num(config[prefix + "item_time" + (Num(data["today_use_times"]) + 1)]))
                throw new Refusal(NoSuchThing, "item " + iid + " is not today's potion");
            UseItemOrGems(seed, iid, r.Int("gems"));
            data[common ? "today_item_common_use_times" : "today_use_times"] = Num(data[common ? "today_item_common_use_times" : "today_use_times"]) + 1;
            data["energy"] = Num(config[prefix + "base_limit"]);
            data["next_uptime"] = Now();
            return new JsonObject {
                ["energy"] = Num(data["energy"]), ["today_use_times"] = Num(data["today_use_times"]),
                ["today_item_common_use_times"] = Num(data["today_item_common_use_times"]), ["isWorldGem"] = false,
            };
        }

        /// <summary>The best players of the campaign by their score (all their levels' best scores, or
        /// one map's): "world" every player, "alliance" the players of allianceId, "league" the
        /// player's own neighbours on the world board.</summary>
        [Php("pveLeaderboard")]
        static JsonObject Leaderboard(Request r) {
            JsonObject me = Players.Require(r);
            int type = r.Int("campaignType"), mapId = r.Int("mapId"), page = r.Int("page"), size = Math.Max(1, r.Int("pageSize"));
            if (r["periodId"] != null) type = 2;
            string board = r["type"] ?? "world", alliance = r["allianceId"];
            var rows = new List<(JsonObject player, long score)>();
            foreach (var p in Players.All(r.State)) {
                if (p.Value is not JsonObject player) continue;
                JsonObject pve = player["pve"]?["t" + type] as JsonObject;
                long score = 0;
                if (pve?["levels"] is JsonObject levels)
                    score = levels.Where(m => mapId == 0 || m.Key == mapId.ToString()).Sum(m => MapScore(m.Value.AsObject()));
                if (board == "alliance" && Num(player["seed"]?["allianceDiplomacies"]?["allianceId"]).ToString() != (alliance ?? ""))
                    continue;
                rows.Add((player, score));
            }
            rows = rows.OrderByDescending(x => x.score).ThenBy(x => Num(x.player["tvuid"])).ToList();
            if (board == "league") {
                int mine = rows.FindIndex(x => x.player == me);
                int start = Math.Max(0, mine - size / 2);
                rows = rows.Skip(start).Take(size).ToList();
                page = 0;
            }
            var list = new JsonObject();
            int rank = page * size;
            foreach (var row in rows.Skip(page * size).Take(size)) {
                JsonObject seed = row.player["seed"] as JsonObject;
                list["a" + list.Count] = new JsonObject {
                    ["ord"] = ++rank, ["uid"] = Num(row.player["tvuid"]), ["score"] = row.score,
                    ["name"] = seed?["player"]?["name"]?.ToString() ?? "", ["aid"] = Num(seed?["allianceDiplomacies"]?["allianceId"]),
                    ["race"] = Num(seed?["player"]?["race"]),
                };
            }
            return new JsonObject { ["type"] = board, ["page"] = page, ["page_size"] = size, ["total_amount"] = rows.Count, ["rank_list"] = list };
        }

        // ---- alliance bosses ----

        /// <summary>The alliance bosses live in the server's state, by alliance and campaign type:
        /// "allianceBosses": {"&lt;allianceId&gt;": {"t&lt;type&gt;": {"&lt;mapId&gt;": {id, mapId, boss_type,
        /// hp, status (0 dead), alive_time (seconds left), ends (unix time it flees)}}}}. Players get a
        /// reward for each boss they fought once it dies, under "pve"/"bossRewards".</summary>
        public static JsonObject Bosses(Request r, JsonObject player, int type) {
            long aid = Num(Seed(player)["allianceDiplomacies"]?["allianceId"]);
            if (aid == 0)
                return new JsonObject();
            JsonObject bosses = Obj(Obj(Obj(r.State, "allianceBosses"), aid.ToString()), "t" + type);
            foreach (var boss in bosses)
                boss.Value["alive_time"] = Math.Max(0, Num(boss.Value["ends"]) - Now());
            return bosses;
        }

        static JsonObject BossCooldowns(JsonObject player) => Obj(Obj(player, "pve"), "bossCooldown");

        [Php("allianceBoss")]
        static JsonObject AllianceBoss(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            JsonObject rewards = Obj(Obj(player, "pve"), "bossRewards");
            JsonObject cooldown = BossCooldowns(player);
            switch (r["_ac"]) {
                case "bossList":
                    return new JsonObject {
                        ["data"] = Bosses(r, player, 0).DeepClone(), ["elitedata"] = Bosses(r, player, 1).DeepClone(),
                        ["activeAtkTime"] = Math.Max(0, Num(cooldown["t0"]) - Now()), ["activeAtkEliteTime"] = Math.Max(0, Num(cooldown["t1"]) - Now()),
                        ["rewardCount"] = Obj(rewards, "t0").Count + Obj(rewards, "t1").Count,
                    };
                case "rewardList":
                    return new JsonObject { ["data"] = Obj(rewards, "t0").DeepClone(), ["elitedata"] = Obj(rewards, "t1").DeepClone() };
                case "claimReward": {
                    var answer = new JsonObject();
                    foreach (string t in new[] { "t0", "t1" }) {
                        var items = new JsonObject();
                        foreach (var reward in Obj(rewards, t))
                            foreach (var item in reward.Value.AsObject()) {
                                items[item.Key] = Num(items[item.Key]) + Num(item.Value);
                                AddItems(seed, int.Parse(item.Key), Num(item.Value));
                            }
                        answer[t == "t0" ? "data" : "elitedata"] = items;
                        rewards[t] = new JsonObject();
                    }
                    return answer;
                }
                case "resetCD":
                case "eliteResetCD": {
                    string t = r["_ac"] == "resetCD" ? "t0" : "t1";
                    if (Num(cooldown[t]) <= Now())
                        throw new Refusal(NotAllowed, "no cooldown to clear");
                    City.SpendGems(seed, Num(seed[t == "t0" ? "apResetCdGem" : "apEliteResetCdGem"]));
                    cooldown[t] = 0;
                    return new JsonObject();
                }
            }
            throw new Refusal(NoSuchThing, "unknown action " + r["_ac"]);
        }
    }
}
