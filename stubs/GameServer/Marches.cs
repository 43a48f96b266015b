// Stand-in for the game's server: marches (to the map, the campaign, alliance bosses, the world
// boss, allies), scouting, recalling troops, wild tiles, and the world boss event's cheers, extra
// attacks and message board. Marches live in the seed as the client reads them:
// "outgoing_marches": {"c<cityId>": {"m<marchId>": {marchId, marchType, marchStatus (1 going, 2 at
// the target, 8 coming back, 0 done), knightId, fromCityId, toXCoord, toYCoord, marchUnixTime,
// destinationUnixTime, returnUnixTime, unit<k>Count, unit<k>Return, ...}}}. A march's troops come
// back to the city once its return time has passed (Settle).
//
// The march form (the march menu's; named here since the menu posts its own): cid, kid, type,
// xcoord, ycoord, u<unit> (troops), gold, r1..r4 (resources), tid (target tile), levelId (campaign
// level), eventId (world boss event), force ("1": reinforce past the ally's limit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class Marches {
        // Plain figures: seconds per tile of a march and of a scout, the shortest of each, the time
        // of a campaign march, reinforcements an ally takes, an alliance boss attack's cooldown, a wild
        // tile's defenders a level, the world boss's free attacks a day, the gems of a cheer and of an
        // extra attack, the wheel's slots.
        const int SecondsPerTile = 10, MinMarch = 30, ScoutSecondsPerTile = 3, MinScout = 30, CampaignMarch = 30;
        const int ReinforceLimit = 5, BossCooldown = 3600, DefendersPerLevel = 20;
        internal const int WorldBossFreeAttacks = 3, CheerGems = 20, ChanceGems = 50, WheelSlots = 8;

        /// <summary>An empty march list and no scouting in each city of a new player, no marches coming in.</summary>
        [SeedPart]
        static void MarchesPart(JsonObject seed, JsonObject player) {
            Obj(seed, "queue_atkinc");
            foreach (int cid in CityIds(seed)) {
                Obj(Obj(seed, "outgoing_marches"), "c" + cid);
                Obj(seed, "scouting")["city" + cid] ??= NoScouting();
            }
        }

        /// <summary>Ends the marches whose return time has passed: troops back to the city, the
        /// knight free again. A march that arrives to stay, or an attack that fights on arrival
        /// (Fight), leaves the news for the client's next seed update (News). A scout at its place reports (Scouted).
        /// First the senders of the marches that come at the player's cities and are due settle theirs (not those coming at them).</summary>
        public static void Settle(JsonObject player, JsonObject state, bool senders = true) {
            JsonObject seed = Seed(player);
            long now = Now();
            foreach (var m in Obj(seed, "queue_atkinc").ToList())
                if (senders && Num(m.Value?["marchStatus"]) == 1 && Num(m.Value["arrivalTime"]) <= now && Alliances.Player(state, (int)Num(m.Value["fromPlayerId"])) is JsonObject from)
                    Settle(from, state, false);
            foreach (var city in Obj(seed, "outgoing_marches").ToList()) {
                if (city.Value is not JsonObject marches) continue;
                int cid = int.Parse(city.Key.Substring(1));
                foreach (var m in marches.ToList()) {
                    if (m.Value is not JsonObject march || Num(march["marchStatus"]) == 2) continue;
                    long back = Num(march["returnUnixTime"]);
                    // A march that stays (a reinforcement, or returnUnixTime 0) is at its target once it arrives.
                    bool stays = back == 0 || Num(march["marchType"]) == 2;
                    if (stays && Num(march["marchStatus"]) == 1 && Num(march["destinationUnixTime"]) <= now) {
                        march["marchStatus"] = 2;
                        News(player, cid, march)["marchStatus"] = 2;
                        if (Incoming(state, march) is JsonObject incoming)
                            incoming["marchStatus"] = 2;
                    }
                    if (Num(march["marchType"]) == 4 && Num(march["marchStatus"]) == 1 && Num(march["destinationUnixTime"]) <= now) {
                        Leave(state, march);
                        Fight(state, player, cid, march);
                    }
                    if (Num(march["marchStatus"]) == 2) continue;
                    if ((stays && Num(march["marchStatus"]) == 1) || back == 0 || back > now) continue;
                    JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
                    foreach (var f in march.ToList())
                        if (f.Key.StartsWith("unit") && f.Key.EndsWith("Return")) {
                            string unit = f.Key.Substring(4, f.Key.Length - 10);
                            units["unt" + unit] = Num(units["unt" + unit]) + Num(f.Value);
                        }
                    SetKnightStatus(seed, cid, (int)Num(march["knightId"]), 1);
                    // A campaign or world boss march ends on the client when it hears status 0 (its troops back).
                    if (Num(march["marchType"]) is 10 or 16 or 17)
                        News(player, cid, march)["marchStatus"] = 0;
                    marches.Remove(m.Key);
                }
            }
            foreach (var s in Obj(seed, "scouting").ToList())
                if (s.Value is JsonObject scout && Num(scout["scoutingUnixtime"]) > 0 && Num(scout["scoutingUnixtime"]) <= now)
                    Scouted(state, player, int.Parse(s.Key.Substring(4)), scout);
        }

        /// <summary>What the client is told of the march at its next seed update ("updateMarch": {"c&lt;cid&gt;":
        /// {"m&lt;mid&gt;": ...}}), kept under the player till then.</summary>
        static JsonObject News(JsonObject player, int cid, JsonObject march) =>
            Obj(Obj(Obj(player, "marchNews"), "c" + cid), "m" + Num(march["marchId"]));

        /// <summary>An attack or a reinforcement sent at a player's city stands in that player's incoming marches
        /// ("queue_atkinc": {"m&lt;marchId&gt;": ...}, as the watchtower, the embassy and the alliance war read them; an
        /// attack's "score" is the city's watchtower level, which shows more of it) till it fights or is recalled
        /// (Leave); the seed's "players" names the sender.</summary>
        static void Coming(JsonObject state, JsonObject player, int cid, JsonObject march, JsonObject tile) {
            if (Num(march["marchType"]) is not (2 or 4) || Num(tile["tileType"]) != WorldMap.CityType || Num(tile["tileUserId"]) == 0) return;
            JsonObject seed = Seed(player), to = Seed(Alliances.Player(state, (int)Num(tile["tileUserId"])));
            JsonObject knight = CityKnights(seed, cid)["knt" + Num(march["knightId"])] as JsonObject;
            var (x, y) = CityPosition(seed, cid);
            long uid = Num(player["tvuid"]), toCid = Num(tile["tileCityId"]);
            var entry = new JsonObject {
                ["marchId"] = Num(march["marchId"]), ["marchType"] = Num(march["marchType"]), ["marchStatus"] = 1, ["fromPlayerId"] = uid, ["pid"] = uid,
                ["fromCityId"] = cid, ["fromXCoord"] = x.ToString(), ["fromYCoord"] = y.ToString(), ["fromCityOrder"] = CityOrder(seed, cid),
                ["fromRace"] = Num(player["race"]), ["race"] = Num(player["race"]), ["aid"] = Num(seed["player"]?["allianceId"]),
                ["toCityId"] = toCid, ["toTileX"] = Num(tile["xCoord"]), ["toTileY"] = Num(tile["yCoord"]), ["toTileType"] = WorldMap.CityType,
                ["arrivalTime"] = Num(march["destinationUnixTime"]), ["cnt"] = Troops(march), ["unts"] = new JsonObject(),
                ["knightName"] = knight?["knightName"]?.ToString() ?? "", ["knightStar"] = Num(knight?["star"]), ["knightLevel"] = Num(knight?["knightLevel"]),
            };
            foreach (var f in march.Where(f => f.Key.StartsWith("unit") && f.Key.EndsWith("Count")).ToList()) {
                entry[f.Key] = Num(f.Value);
                entry["unts"]["u" + f.Key.Substring(4, f.Key.Length - 9)] = Num(f.Value).ToString();
            }
            if (Num(march["marchType"]) == 4)
                entry["score"] = City.MaxLevel(to, (int)toCid, 14);
            Obj(to, "queue_atkinc")["m" + Num(march["marchId"])] = entry;
            Obj(to, "players")["u" + uid] = seed["players"]?["u" + uid]?.DeepClone();
        }

        /// <summary>The march as its target's incoming marches hold it (Coming), or null.</summary>
        static JsonObject Incoming(JsonObject state, JsonObject march) =>
            Players.All(state).Select(p => p.Value?["seed"]?["queue_atkinc"]?["m" + Num(march["marchId"])]).OfType<JsonObject>().FirstOrDefault();

        /// <summary>The march leaves its target's incoming marches.</summary>
        static void Leave(JsonObject state, JsonObject march) =>
            (Incoming(state, march)?.Parent as JsonObject)?.Remove("m" + Num(march["marchId"]));

        /// <summary>The news of the marches since the last seed update, taken.</summary>
        public static JsonNode TakeNews(JsonObject player) {
            JsonNode news = player["marchNews"];
            player.Remove("marchNews");
            return news;
        }

        /// <summary>An attack that arrives on a tile no player holds (wild land, a barbarian camp) or on a
        /// player's city: its defenders (DefendersPerLevel of unit 1 a level, or the city's troops, whose losses
        /// come off the city) against the troops, each side losing half the smaller count, spread over its units.
        /// Won, a wild tile joins the city's wilderness and the troops stay on it (till recalled);
        /// else they turn home. Either way the survivors, and the report of both players.</summary>
        static void Fight(JsonObject state, JsonObject player, int cid, JsonObject march) {
            long x = Num(march["toXCoord"]), y = Num(march["toYCoord"]);
            JsonObject tile = WorldMap.TileAt(state, x, y), seed = Seed(player);
            JsonObject holder = Alliances.Player(state, (int)Num(tile["tileUserId"]));
            if (holder != null && Num(tile["tileType"]) != WorldMap.CityType) return;
            long level = Num(tile["tileLevel"]), sent = Troops(march);
            JsonObject guard = Guard(holder, tile);
            long defenders = guard.Where(u => u.Key.StartsWith("unt")).Sum(u => Num(u.Value));
            long left = sent - Math.Min(sent, defenders) / 2, stand = defenders - Math.Min(sent, defenders) / 2;
            var fallen = new JsonObject();
            foreach (var u in guard.Where(u => u.Key.StartsWith("unt")).ToList()) {
                long after = Num(u.Value) * stand / Math.Max(1, defenders);
                fallen["u" + u.Key.Substring(3)] = new JsonObject { ["a0"] = Num(u.Value), ["a1"] = after };
                guard[u.Key] = after;
            }
            var survivors = new JsonObject();
            foreach (var f in march.Where(f => f.Key.StartsWith("unit") && f.Key.EndsWith("Count")).ToList()) {
                string unit = f.Key.Substring(4, f.Key.Length - 9);
                march["unit" + unit + "Return"] = sent == 0 ? 0 : Num(f.Value) * left / sent;
                survivors["u" + unit] = new JsonObject { ["a0"] = Num(f.Value), ["a1"] = Num(march["unit" + unit + "Return"]) };
            }
            JsonObject news = News(player, cid, march);
            news["fght"] = new JsonObject { ["s0"] = new JsonObject { ["r" + Num(holder?["race"])] = fallen },
                ["s1"] = new JsonObject { ["r" + Num(player["race"])] = survivors } };
            bool won = sent > defenders;
            if (won && Num(tile["tileType"]) != WorldMap.CityType) {
                Obj(Obj(seed, "wilderness"), "city" + cid)["t" + Num(tile["tileId"])] = new JsonObject {
                    ["tileId"] = Num(tile["tileId"]), ["xCoord"] = x, ["yCoord"] = y, ["tileType"] = Num(tile["tileType"]), ["tileLevel"] = level,
                };
                march["marchStatus"] = 2;
                news["conquered"] = 1;
            } else {
                march["marchStatus"] = 8;
                news["marchStatus"] = 8;
            }
            Report(state, player, cid, 4, tile, new JsonObject { ["winner"] = won ? 1 : 0, ["fght"] = news["fght"].DeepClone() });
        }

        /// <summary>A tile's defenders: DefendersPerLevel of unit 1 a level where no player holds it, else its holder's city's troops.</summary>
        static JsonObject Guard(JsonObject holder, JsonObject tile) => holder == null ? new JsonObject { ["unt1"] = DefendersPerLevel * Num(tile["tileLevel"]) }
            : Obj(Obj(Seed(holder), "units"), "city" + Num(tile["tileCityId"]));

        /// <summary>The report of the city's march (or scout) of a type to a tile, its holder the other side.</summary>
        static void Report(JsonObject state, JsonObject player, int cid, int type, JsonObject tile, JsonObject box) {
            JsonObject seed = Seed(player);
            var (cx, cy) = CityPosition(seed, cid);
            Mail.Report(state, new JsonObject {
                ["marchType"] = type, ["marchTypeState"] = 1, ["side0PlayerId"] = Num(tile["tileUserId"]), ["side1PlayerId"] = Num(player["tvuid"]),
                ["side0CityId"] = Num(tile["tileCityId"]), ["side1CityId"] = cid, ["side0AllianceId"] = Num(tile["tileAllianceId"]), ["side1AllianceId"] = Num(seed["player"]?["allianceId"]),
                ["side0XCoord"] = Num(tile["xCoord"]), ["side0YCoord"] = Num(tile["yCoord"]), ["side1XCoord"] = cx, ["side1YCoord"] = cy,
                ["side0TileType"] = Num(tile["tileType"]), ["side0TileLevel"] = Num(tile["tileLevel"]), ["boxContent"] = box,
            });
        }

        /// <summary>A scout at its place: the report of what it saw (a tile no player holds or a player's city, its
        /// defenders as Fight reads them, under their holder's race; its score the scouting research's level), and the city's scouting done.</summary>
        static void Scouted(JsonObject state, JsonObject player, int cid, JsonObject scout) {
            JsonObject seed = Seed(player), tile = WorldMap.TileAt(state, Num(scout["xCoord"]), Num(scout["yCoord"]));
            JsonObject holder = Alliances.Player(state, (int)Num(tile["tileUserId"]));
            var seen = new JsonObject { ["success"] = 1, ["score"] = Num(seed["tech"]?["tch6"]) };
            if (holder == null || Num(tile["tileType"]) == WorldMap.CityType)
                seen["unts"] = new JsonObject { ["r" + Num(holder?["race"])] = new JsonObject(Guard(holder, tile).Where(u => u.Key.StartsWith("unt"))
                    .Select(u => KeyValuePair.Create("u" + u.Key.Substring(3), (JsonNode)Num(u.Value)))) };
            Report(state, player, cid, 3, tile, seen);
            Obj(seed, "scouting")["city" + cid] = NoScouting();
        }

        /// <summary>A city's scouting when no scout is out.</summary>
        internal static JsonObject NoScouting() => new JsonObject { ["scoutingUnixtime"] = 0, ["scoutingDuration"] = 0, ["xCoord"] = "0", ["yCoord"] = "0" };

        static void SetKnightStatus(JsonObject seed, int cid, int kid, int status) {
            if (kid > 0 && CityKnights(seed, cid)["knt" + kid] is JsonObject k)
                k["knightStatus"] = status;
        }

        /// <summary>The city's map position (seed "cities": {"aN": {"a0": id, "a2": x, "a3": y}}).</summary>
        static (long x, long y) CityPosition(JsonObject seed, int cid) {
            if (seed["cities"] is JsonObject cities)
                foreach (var c in cities)
                    if (Num(c.Value?["a0"]) == cid)
                        return (Num(c.Value["a2"]), Num(c.Value["a3"]));
            return (0, 0);
        }

        static long TravelTime(JsonObject seed, int cid, long x, long y, int perTile, int min) {
            var (cx, cy) = CityPosition(seed, cid);
            return Math.Max(min, (long)Math.Ceiling(Math.Sqrt((cx - x) * (cx - x) + (cy - y) * (cy - y)) * perTile));
        }

        /// <summary>Starts a march from the form: the knight (if named) leaves, the troops, gold and
        /// resources leave the city; refuses where the city lacks them.</summary>
        static JsonObject Start(Request r, JsonObject player, int type, long toX, long toY, long travel, bool needTroops = true) {
            Settle(player, r.State);
            JsonObject seed = Seed(player);
            int cid = City(r, seed), kid = r.Int("kid");
            if (kid > 0) {
                JsonObject knight = Knight(seed, cid, kid);
                if (Num(knight["knightStatus"]) != 1)
                    throw new Refusal(NotAllowed, "knight " + kid + " is away");
                if (Obj(Obj(seed, "leaders"), "city" + cid).Any(l => Num(l.Value) == kid))
                    throw new Refusal(NotAllowed, "knight " + kid + " holds a city post");
            }
            JsonObject units = Obj(Obj(seed, "units"), "city" + cid);
            var troops = r.Form.Where(f => f.Key.Length > 1 && f.Key[0] == 'u' && f.Key.Skip(1).All(char.IsDigit))
                .Select(f => (unit: f.Key.Substring(1), count: long.TryParse(f.Value, out long c) ? c : 0)).Where(t => t.count > 0).ToList();
            if (needTroops && troops.Count == 0)
                throw new Refusal(NoSuchThing, "no troops in the march");
            foreach (var t in troops)
                if (Num(units["unt" + t.unit]) < t.count)
                    throw new Refusal(NotEnoughItems, "not enough troops of unit " + t.unit);
            long gold = r.Int("gold");
            JsonObject cityGold = Obj(Obj(Obj(seed, "citystats"), "city" + cid), "gold");
            if (gold > Num(cityGold["a0"]))
                throw new Refusal(NotEnoughItems, "not enough gold");
            // Resources are kept x3600 in the seed.
            for (int i = 1; i <= 4; i++)
                if ((long)r.Int("r" + i) * 3600 > Num(seed["resources"]?["city" + cid]?["rec" + i]?["a0"]))
                    throw new Refusal(NotEnoughItems, "not enough of resource " + i);
            foreach (var t in troops)
                units["unt" + t.unit] = Num(units["unt" + t.unit]) - t.count;
            if (gold > 0)
                cityGold["a0"] = Num(cityGold["a0"]) - gold;
            for (int i = 1; i <= 4; i++)
                if (r.Int("r" + i) > 0) {
                    JsonObject rec = Obj(Obj(Obj(seed, "resources"), "city" + cid), "rec" + i);
                    rec["a0"] = Num(rec["a0"]) - (long)r.Int("r" + i) * 3600;
                }
            SetKnightStatus(seed, cid, kid, 10);
            long now = Now();
            // March ids are the server's, one series for all players (a city's incoming marches are keyed by them).
            int mid = NextId(r.State, "march");
            var march = new JsonObject {
                ["marchId"] = mid, ["marchType"] = type, ["marchStatus"] = 1, ["knightId"] = kid, ["fromCityId"] = cid,
                ["toXCoord"] = toX, ["toYCoord"] = toY, ["marchUnixTime"] = now, ["destinationUnixTime"] = now + travel,
                ["returnUnixTime"] = now + 2 * travel, ["gold"] = gold,
            };
            if (r["tid"] != null)
                march["toTileId"] = r.Int("tid");
            for (int i = 1; i <= 4; i++)
                march["resource" + i] = r.Int("r" + i);
            foreach (var t in troops) {
                march["unit" + t.unit + "Count"] = t.count;
                march["unit" + t.unit + "Return"] = t.count;
            }
            Obj(Obj(seed, "outgoing_marches"), "c" + cid)["m" + mid] = march;
            return march;
        }

        static long Troops(JsonObject march) => march.Where(f => f.Key.StartsWith("unit") && f.Key.EndsWith("Count")).Sum(f => Num(f.Value));

        static JsonObject Answer(JsonObject march) => new JsonObject {
            ["marchId"] = Num(march["marchId"]), ["initTS"] = Num(march["marchUnixTime"]), ["eta"] = Num(march["destinationUnixTime"]),
            ["march"] = march.DeepClone(),
        };

        /// <summary>A march to a tile of the map, which it names (toTileId, toTileType, toTileLevel).</summary>
        static JsonObject MapMarch(Request r, int type) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            long x = r.Int("xcoord"), y = r.Int("ycoord");
            JsonObject march = Start(r, player, type, x, y, TravelTime(seed, City(r, seed), x, y, SecondsPerTile, MinMarch));
            JsonObject tile = WorldMap.TileAt(r.State, x, y);
            march["toTileId"] = Num(tile["tileId"]);
            march["toTileType"] = Num(tile["tileType"]);
            march["toTileLevel"] = Num(tile["tileLevel"]);
            Coming(r.State, player, City(r, seed), march, tile);
            return march;
        }

        /// <summary>A march on the map (transport, reinforce, attack, reassign...): it goes and comes
        /// back with its troops; an attack fights wild land or a player's city on arrival (Fight),
        /// a player's wild tile's fight belongs to its owner.</summary>
        [Php("march")]
        static JsonObject March(Request r) => Answer(MapMarch(r, r.Int("type")));

        [Php("alliancePersonalAttack")]
        static JsonObject PersonalAttack(Request r) => Answer(MapMarch(r, r["type"] != null ? r.Int("type") : 4));

        /// <summary>Troops that stay at an ally's city until recalled; past ReinforceLimit marches
        /// there, the answer asks to confirm (isReinforcedOverload) unless force is "1".</summary>
        [Php("allianceReinforce")]
        static JsonObject Reinforce(Request r) {
            long x = r.Int("xcoord"), y = r.Int("ycoord");
            int there = 0;
            foreach (var p in Players.All(r.State))
                foreach (var city in Obj(Seed(p.Value.AsObject()), "outgoing_marches"))
                    if (city.Value is JsonObject ms)
                        there += ms.Count(m => Num(m.Value["toXCoord"]) == x && Num(m.Value["toYCoord"]) == y && Num(m.Value["marchStatus"]) != 0 && Num(m.Value["marchType"]) == 2);
            if (there >= ReinforceLimit && r["force"] != "1")
                return new JsonObject { ["isReinforcedOverload"] = 1 };
            // Reinforcements stay until recalled (Settle); the return time gives the client the way back's length.
            return Answer(MapMarch(r, 2));
        }

        /// <summary>A march on a campaign level: it costs energy, the battle is fought at once (the
        /// troops against the level's enemy) and the answer's updateMarch is the report the client
        /// shows when the march ends; the troops come back after the march time.</summary>
        [Php("pveMarch")]
        static JsonObject PveMarch(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            int type = r.Int("campaignType");
            long lid = long.TryParse(r["levelId"], out long l) ? l : 0;
            int mapId = (int)(lid / 1000), chapterId = mapId / 1000;
            JsonObject pve = Campaign.Progress(player, type);
            JsonObject map = Campaign.OpenMap(pve, mapId);
            JsonObject energy = Campaign.Energy(seed, type);
            if (Num(energy["energy"]) < Campaign.MarchEnergy)
                throw new Refusal(NoEnergy, "no campaign energy left");
            if (r.Int("kid") <= 0)
                throw new Refusal(NoSuchThing, "a campaign march needs a knight");
            JsonObject march = Start(r, player, type == 1 ? 17 : 10, chapterId, mapId, CampaignMarch);
            energy["energy"] = Num(energy["energy"]) - Campaign.MarchEnergy;
            if (Num(energy["next_uptime"]) <= Now())
                energy["next_uptime"] = Now() + Num(seed[type == 1 ? "elite_energy_config" : "energy_config"]?[(type == 1 ? "elite_" : "") + "interval"]);
            march["levelId"] = lid;
            march["chapterId"] = chapterId;
            march["mapId"] = mapId;
            pve["m_lid"] = lid;

            // The battle: the troops against what is left of the level's enemy.
            JsonObject rec = Campaign.LevelRecord(pve, lid, type);
            long sent = Troops(march), life = Num(rec["status"]) == 0 ? Campaign.EnemyCount(lid, type) : Num(rec["npc_life"]);
            bool won = sent >= life;
            long lost = won ? life / 2 : sent / 2;
            long left = sent - lost;
            foreach (var f in march.Where(f => f.Key.StartsWith("unit") && f.Key.EndsWith("Count")).ToList()) {
                string unit = f.Key.Substring(4, f.Key.Length - 9);
                march["unit" + unit + "Return"] = sent == 0 ? 0 : Num(f.Value) * left / sent;
            }
            bool firstWin = won && Num(rec["wincnt"]) == 0;
            rec["status"] = won ? 0 : 1;
            rec["npc_life"] = won ? Campaign.EnemyCount(lid, type) : life - sent;
            long score = won ? Math.Max(0, 10 * Campaign.EnemyCount(lid, type) - lost) : 0;
            rec["st"] = score;
            rec["detail"] = Campaign.Detail(sent, lost, CampaignMarch);
            if (score > Num(rec["stt"])) {
                rec["stt"] = score;
                rec["detailt"] = Campaign.Detail(sent, lost, CampaignMarch);
            }
            if (won)
                rec["wincnt"] = Num(rec["wincnt"]) + 1;
            int keyDropped = firstWin && Num(map["collected_keys"]) < Campaign.KeysPerMap ? 1 : 0;
            map["collected_keys"] = Num(map["collected_keys"]) + keyDropped;
            if (keyDropped > 0)
                map["activated"] = 1;
            // The last level of the chapter's last map won (the client's table): the next chapter opens, its first map
            // locked till this map's keys open it.
            long nextChapter = ((chapterId + 1) * 1000 + 1) * 1000L + 1;
            if (won && Campaign.LevelRow(lid + 1, type) == null && Campaign.LevelRow((mapId + 1) * 1000L + 1, type) == null && Campaign.LevelRow(nextChapter, type) != null)
                pve["maps"][(nextChapter / 1000).ToString()] ??= new JsonObject { ["collected_keys"] = 0, ["unlocked_me"] = 0, ["activated"] = 0, ["map_unlocked"] = 0 };
            // A win's reward (the level's row): gold and resources to the city, in the report as the client reads it.
            var reward = new JsonObject();
            if (won && Campaign.LevelRow(lid, type)?["reward"] is JsonObject row) {
                string[] kinds = { "gold", "food", "wood", "stone", "ore" };
                for (int i = 0; i < kinds.Length; i++) {
                    City.AddResource(seed, (int)Num(march["fromCityId"]), i, Num(row[kinds[i]]));
                    reward[i == 0 ? "gold" : "r" + i] = Num(row[kinds[i]]);
                }
            }
            long xp = won ? Campaign.EnemyCount(lid, type) / 10 : 0;
            JsonObject knight = Knight(seed, (int)Num(march["fromCityId"]), r.Int("kid"));
            if (xp > 0)
                AddKnightExp(seed, knight, xp);
            var report = new JsonObject {
                ["marchId"] = Num(march["marchId"]), ["marchType"] = Num(march["marchType"]), ["lid"] = lid, ["winner"] = won ? 1 : 0, ["xp"] = xp, ["resource"] = reward,
                ["finishResult"] = new JsonObject { ["key_dropped"] = keyDropped, ["activated"] = Num(map["activated"]), ["map_unlocked"] = Num(map["map_unlocked"]) },
                ["levelHistory"] = rec.DeepClone(),
                ["mapHistory"] = new JsonObject { ["stt"] = Campaign.MapScore(pve["levels"][mapId.ToString()].AsObject()) },
            };
            JsonObject answer = Answer(march);
            answer["updateMarch"] = report;
            return answer;
        }

        /// <summary>A march on the alliance boss of a campaign map (levelId is the map's boss level):
        /// the troops take that much life off it; a dead boss rewards everyone who fought it. Each
        /// attack starts a cooldown.</summary>
        [Php("allianceBossMarch")]
        static JsonObject AllianceBossMarch(Request r) {
            JsonObject player = Players.Require(r);
            int type = r.Int("campaignType");
            long lid = long.TryParse(r["levelId"], out long l) ? l : 0;
            int mapId = (int)(lid / 1000);
            JsonObject cooldown = Obj(Obj(player, "pve"), "bossCooldown");
            if (Num(cooldown["t" + type]) > Now())
                throw new Refusal(NotAllowed, "the alliance boss cannot be attacked again yet");
            JsonObject bosses = Campaign.Bosses(r, player, type);
            if (bosses[mapId.ToString()] is not JsonObject boss || Num(boss["status"]) == 0 || Num(boss["alive_time"]) <= 0)
                throw new Refusal(NoSuchThing, "no alliance boss on map " + mapId);
            JsonObject march = Start(r, player, 11, mapId / 1000, mapId, CampaignMarch);
            march["levelId"] = lid;
            long damage = Math.Min(Num(boss["hp"]), Troops(march));
            boss["hp"] = Num(boss["hp"]) - damage;
            JsonObject fighters = Obj(boss, "fighters");
            fighters[Num(player["tvuid"]).ToString()] = Num(fighters[Num(player["tvuid"]).ToString()]) + damage;
            if (Num(boss["hp"]) <= 0) {
                boss["status"] = 0;
                foreach (var f in fighters) {
                    JsonObject fighter = Players.All(r.State)[f.Key] as JsonObject;
                    if (fighter != null)
                        Obj(Obj(Obj(fighter, "pve"), "bossRewards"), "t" + type)[Num(boss["id"]).ToString()] = new JsonObject { [Campaign.BossRewardItem.ToString()] = 1 };
                }
            }
            cooldown["t" + type] = Now() + BossCooldown;
            march["fght"] = new JsonObject { ["damage"] = damage, ["hp"] = Num(boss["hp"]), ["bossId"] = Num(boss["id"]) };
            JsonObject answer = Answer(march);
            answer["updateMarch"] = new JsonObject { ["c" + Num(march["fromCityId"])] = new JsonObject { ["m" + Num(march["marchId"])] = march.DeepClone() } };
            return answer;
        }

        // ---- world boss ----

        /// <summary>The player's part in a world boss event: attacks used today, bought, cheers.</summary>
        internal static JsonObject WorldBoss(JsonObject player, int eventId) {
            JsonObject wb = Obj(Obj(player, "worldBoss"), eventId.ToString());
            long day = Now() / 86400;
            if (Num(wb["day"]) != day) {
                wb["day"] = day;
                wb["attacks"] = 0;
                wb["freeCheers"] = 0;
            }
            wb["bought"] ??= 0;
            return wb;
        }

        /// <summary>A march on the world boss of the event: a free attack of the day or a bought one;
        /// the troops' count is the damage (the answer's "score"), added to the event's board in the server's state.</summary>
        [Php("worldBossMarch")]
        static JsonObject WorldBossMarch(Request r) {
            JsonObject player = Players.Require(r);
            int eventId = r.Int("eventId");
            JsonObject wb = WorldBoss(player, eventId);
            bool free = Num(wb["attacks"]) < WorldBossFreeAttacks;
            if (!free && Num(wb["bought"]) <= 0)
                throw new Refusal(NotAllowed, "no attack left on the world boss");
            JsonObject march = Start(r, player, 16, r.Int("xcoord"), r.Int("ycoord"), MinMarch);
            march["eventId"] = eventId;
            if (free) wb["attacks"] = Num(wb["attacks"]) + 1;
            else wb["bought"] = Num(wb["bought"]) - 1;
            JsonObject damage = Obj(Obj(Obj(r.State, "worldBossEvents"), eventId.ToString()), "damage");
            string uid = Num(player["tvuid"]).ToString();
            damage[uid] = Num(damage[uid]) + Troops(march);
            // The event center ranks the event by the same damage.
            if (r.State["events"]?[eventId.ToString()] is JsonObject ev)
                Obj(ev, "scores")[uid] = Num(damage[uid]);
            JsonObject answer = Answer(march);
            answer["score"] = Troops(march);
            return answer;
        }

        /// <summary>A cheer for the event: paid (gems), or with the event's cheer items (its config's
        /// "itemidcount", else the stand-in's), or, where they count 0, the free one of the day; the
        /// wheel stops on a slot, whose boost the player keeps.</summary>
        [Php("worldBossEncourage")]
        static JsonObject Encourage(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject wb = WorldBoss(player, r.Int("eventId"));
            var (itemId, itemCount) = WorldBossEvents.CheerItem(r.State, r.Int("eventId"));
            if (r.Int("paid") == 1)
                City.SpendGems(Seed(player), CheerGems);
            else if (itemCount > 0)
                TakeItems(Seed(player), itemId, itemCount);
            else if (Num(wb["freeCheers"]) >= 1)
                throw new Refusal(NotAllowed, "the free cheer of the day is used");
            else
                wb["freeCheers"] = 1;
            int slot = Random.Shared.Next(1, WheelSlots + 1);
            JsonObject cheers = Obj(wb, "cheers");
            cheers["slot" + slot] = Num(cheers["slot" + slot]) + 1;
            // The wheel's bonus in force is the last cheer's.
            wb["activatedbuff"] = slot;
            return new JsonObject { ["slot"] = slot };
        }

        [Php("worldBossBuyChance")]
        static JsonObject BuyChance(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject wb = WorldBoss(player, r.Int("eventId"));
            City.SpendGems(Seed(player), ChanceGems);
            wb["bought"] = Num(wb["bought"]) + 1;
            return new JsonObject { ["bought"] = Num(wb["bought"]) };
        }

        static JsonObject Board(Request r) => Obj(Obj(Obj(r.State, "worldBossEvents"), r.Int("eventId").ToString()), "chats");

        [Php("worldBossSendMessage")]
        static JsonObject SendMessage(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject board = Board(r);
            int id = board.Count + 1;
            board[id.ToString()] = new JsonObject {
                ["id"] = id, ["uid"] = Num(player["tvuid"]), ["name"] = Seed(player)["player"]?["name"]?.ToString() ?? "",
                ["comment"] = r["comment"] ?? "", ["ctype"] = r.Int("ctype"), ["time"] = Now(),
            };
            return new JsonObject { ["id"] = id };
        }

        /// <summary>The board's lines the player has not had yet.</summary>
        [Php("worldBossMessages")]
        static JsonObject Messages(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seen = Obj(player, "worldBossSeen");
            string key = r.Int("eventId").ToString();
            long last = Num(seen[key]);
            JsonObject board = Board(r);
            var lines = board.Where(c => Num(c.Value["id"]) > last).Select(c => c.Value.DeepClone()).ToList();
            seen[key] = board.Count;
            return new JsonObject { ["data"] = new JsonObject { ["newChats"] = List(lines) } };
        }

        // ---- marches already out ----

        static (int cid, JsonObject march) FindMarch(JsonObject seed, int mid) {
            foreach (var city in Obj(seed, "outgoing_marches"))
                if (city.Value?["m" + mid] is JsonObject march)
                    return (int.Parse(city.Key.Substring(1)), march);
            throw new Refusal(NoSuchThing, "no march " + mid);
        }

        [Php("fetchMarch")]
        static JsonObject Fetch(Request r) {
            JsonObject player = Players.Require(r);
            Settle(player, r.State);
            var (cid, march) = FindMarch(Seed(player), r.Int("mid"));
            return new JsonObject { ["cityId"] = cid, ["march"] = march.DeepClone() };
        }

        /// <summary>Calls a march back: it turns round now and takes as long to come back as its way
        /// there takes (the client's rally point counts the same: its return less its arrival).</summary>
        static JsonObject Recall(int cid, JsonObject march) {
            long status = Num(march["marchStatus"]);
            if (status != 1 && status != 2)
                throw new Refusal(NotAllowed, "the march is coming back already");
            long now = Now(), start = Num(march["marchUnixTime"]), arrive = Num(march["destinationUnixTime"]);
            long leg = Math.Max(0, Num(march["returnUnixTime"]) > 0 ? Num(march["returnUnixTime"]) - arrive : arrive - start);
            march["marchStatus"] = 8;
            march["destinationUnixTime"] = now;
            march["marchUnixTime"] = now - leg;
            march["returnUnixTime"] = now + leg;
            return new JsonObject { ["c" + cid] = new JsonObject { ["m" + Num(march["marchId"])] = march.DeepClone() } };
        }

        [Php("undefend")]
        static JsonObject Undefend(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject seed = Seed(player);
            JsonObject march = Obj(Obj(seed, "outgoing_marches"), "c" + r.Int("cid"))["m" + r.Int("mid")] as JsonObject
                ?? throw new Refusal(NoSuchThing, "no march " + r.Int("mid"));
            Leave(r.State, march);
            return new JsonObject { ["updateMarch"] = Recall(r.Int("cid"), march) };
        }

        /// <summary>Scouts a place: done at once for the gems an instant scout costs, else after the
        /// travel time; the city's scouting in the seed shows it.</summary>
        [Php("scout")]
        static JsonObject Scout(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int cid = City(r, seed);
            long x = r.Int("xcoord"), y = r.Int("ycoord");
            bool instant = r["instant"] == "true";
            long duration = TravelTime(seed, cid, x, y, ScoutSecondsPerTile, MinScout);
            if (instant)
                City.SpendGems(seed, r.Int("gems"));
            long end = instant ? Now() : Now() + duration;
            Obj(seed, "scouting")["city" + cid] = new JsonObject { ["scoutingUnixtime"] = end, ["scoutingDuration"] = duration, ["xCoord"] = x.ToString(), ["yCoord"] = y.ToString() };
            return new JsonObject {
                ["scoutingXCoord"] = x.ToString(), ["scoutingYCoord"] = y.ToString(), ["scoutingUnixtime"] = end,
                ["scoutingDuration"] = duration, ["isWorldGem"] = false,
            };
        }

        /// <summary>The troops at a wild tile (every player's marches there): defenders by player and
        /// march, with the players' names.</summary>
        [Php("wildernessView")]
        static JsonObject WildernessView(Request r) {
            Players.Require(r);
            int tid = r.Int("tid");
            var defenders = new JsonObject();
            var names = new JsonObject();
            foreach (var p in Players.All(r.State)) {
                if (p.Value is not JsonObject other) continue;
                JsonObject seed = Seed(other);
                long uid = Num(other["tvuid"]);
                foreach (var city in Obj(seed, "outgoing_marches")) {
                    if (city.Value is not JsonObject marches) continue;
                    int cid = int.Parse(city.Key.Substring(1));
                    foreach (var m in marches) {
                        if (Num(m.Value["toTileId"]) != tid || Num(m.Value["marchStatus"]) != 2 || tid == 0) continue;
                        var (x, y) = CityPosition(seed, cid);
                        JsonObject knight = seed["knights"]?["city" + cid]?["knt" + Num(m.Value["knightId"])] as JsonObject;
                        Obj(defenders, "p" + uid)[m.Key] = new JsonObject {
                            ["marchId"] = Num(m.Value["marchId"]), ["marchStatus"] = 2, ["fromPlayerId"] = uid, ["fromCityId"] = cid,
                            ["fromXCoord"] = x, ["fromYCoord"] = y, ["cityType"] = CityOrder(seed, cid),
                            ["knightName"] = knight?["knightName"]?.ToString() ?? "", ["star"] = Num(knight?["star"]), ["race"] = Num(seed["player"]?["race"]),
                        };
                        names["u" + uid] = seed["player"]?["name"]?.ToString() ?? "";
                    }
                }
            }
            return new JsonObject { ["defenders"] = defenders, ["playerNames"] = names };
        }

        /// <summary>Gives up a wild tile of the city ("wilderness": {"city&lt;id&gt;": {"t&lt;tile&gt;": ...}});
        /// the city's marches there turn home.</summary>
        [Php("wildernessAbandon")]
        static JsonObject WildernessAbandon(Request r) {
            JsonObject seed = Seed(Players.Require(r));
            int cid = r.Int("cid"), tid = r.Int("tid");
            JsonObject tiles = Obj(Obj(seed, "wilderness"), "city" + cid);
            if (!tiles.Remove("t" + tid))
                throw new Refusal(NoSuchThing, "the city holds no tile " + tid);
            var back = new JsonObject();
            foreach (var m in Obj(Obj(seed, "outgoing_marches"), "c" + cid))
                if (Num(m.Value["toTileId"]) == tid && Num(m.Value["marchStatus"]) == 2) {
                    Recall(cid, m.Value.AsObject());
                    back[back.Count.ToString()] = Num(m.Value["marchId"]);
                }
            return new JsonObject { ["returningMarches"] = new JsonObject { ["c" + cid] = back } };
        }
    }
}
