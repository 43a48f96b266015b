// Part of the stand-in for the game's server (not the real server): the alliance war, that is the
// alliance's castle, the siege of another alliance's castle, reinforcements and attacks on the
// members, siege vehicles, honor and the war event's ranking and rewards.
//
// alliance["castle"] = { "name", "tileId", "x", "y", "level", "exp" }
// alliance["siege"] = { "toAllianceId", "defendCityName", "fromXCoord", "fromYCoord", "toXCoord",
//   "toYCoord", "siegeBeginTS", "siegeEndTS", "marchedEtaTS", "siegeSlot", "troops": { "<playerId>_<knightId>" (knight ids are the player's own):
//   { the participant as the client reads it, and "units": { "<unitId>": count } } } }
// player["awVehicle"] = { "num", "base" }: the siege vehicles the player bought.
// player["allianceHonor"] = { "attack", "siege" }: honor won in the war.
// state["allianceWar"]["warInfo"] = { "startTime", "endTime", "rewardEndTime" }: the war event,
// where one is set; player["allianceWarClaimed"] holds the end time of the event whose reward
// the player took.
// The levels, costs and amounts below are the stand-in's own plain figures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class AllianceWar {
        const int NoCastle = 9119;
        const int NoMarble = 9120;
        const int HasCastle = 9121;
        const int NoSuchTile = 9122;
        const int SiegeRunning = 9123;
        const int VehiclesFull = 9125;
        const int NoSiege = 9126;
        const int SiegeFull = 9127;
        const int KnightBusy = 9128;
        const int NotEnoughTroops = 9129;
        const int NoSuchKnight = 9130;
        const int NoReward = 9131;

        const int MaxCastleLevel = 5;
        const int Marble = 4001;          // the item members give to raise the castle
        const int MarbleExp = 100;        // castle experience for each marble
        const int Marble2Pep = 10;        // the giver's alliance points for each marble
        const int ExpBundle = 10;         // marbles given at once
        const long BuildCostAP = 500;
        const long SiegeSeconds = 3600, SiegeMarchSeconds = 600;
        const int SiegeSlots = 5;
        const long VehicleCost = 50;      // gems
        const int VehicleBase = 5;
        const int EventId = 5;

        static long Now => Alliances.Now;
        static long L(JsonNode n) => Alliances.Long(n);
        static int I(JsonNode n) => Alliances.Int(n);

        static JsonObject LevelInfo(int level) => new JsonObject {
            ["level"] = level, ["hp"] = 10000 * level, ["attack"] = 100 * level,
            ["reqExp"] = 1000L * Math.Max(1, level - 1), ["reqAlliLevel"] = level,
        };

        // ---- allianceCastle.php: "_ac" castleInfo, or upgrade (give marble) ----

        [Php("allianceCastle")]
        static JsonObject AllianceCastle(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            JsonObject castle = alliance["castle"] as JsonObject;
            if (r["_ac"] == "castleInfo") {
                var data = new JsonObject { ["maxLevel"] = MaxCastleLevel, ["marble2pep"] = Marble2Pep, ["curAlliLevel"] = I(alliance["level"]) };
                int level = castle == null ? 0 : I(castle["level"]);
                if (castle != null)
                    data["currentInfo"] = new JsonObject {
                        ["name"] = Alliances.Str(castle["name"]), ["xcoord"] = I(castle["x"]), ["ycoord"] = I(castle["y"]),
                        ["tileId"] = I(castle["tileId"]), ["curExp"] = L(castle["exp"]), ["level"] = level,
                        ["hp"] = 10000 * level, ["attack"] = 100 * level, ["expBundle"] = ExpBundle,
                    };
                else
                    data["buildCostAP"] = BuildCostAP;
                if (level < MaxCastleLevel)
                    data["nextLevelInfo"] = LevelInfo(level + 1);
                return new JsonObject { ["data"] = data };
            }
            if (r["_ac"] != "upgrade")
                throw new Refusal(Alliances.Unknown, "unknown action");
            if (castle == null)
                throw new Refusal(NoCastle, "the alliance has no castle");
            if (I(castle["level"]) >= MaxCastleLevel)
                throw new Refusal(Alliances.MaxLevel, "the castle is at its highest level");
            int use = (int)Math.Min(Alliances.ItemCount(player, Marble), ExpBundle);
            if (use <= 0)
                throw new Refusal(NoMarble, "no marble to give");
            Alliances.AddItem(player, Marble, -use);
            long exp = L(castle["exp"]) + use * MarbleExp;
            int lv = I(castle["level"]);
            bool levelUp = false;
            // The castle rises while it has the experience and the alliance the level the next one needs.
            while (lv < MaxCastleLevel && exp >= L(LevelInfo(lv + 1)["reqExp"]) && I(alliance["level"]) >= I(LevelInfo(lv + 1)["reqAlliLevel"])) {
                exp -= L(LevelInfo(lv + 1)["reqExp"]);
                lv++;
                levelUp = true;
            }
            castle["exp"] = exp;
            castle["level"] = lv;
            JsonObject points = Alliances.Points(player);
            points["pep"] = L(points["pep"]) + use * Marble2Pep;
            return new JsonObject { ["data"] = new JsonObject { ["itemUse"] = use, ["isLevelUp"] = levelUp, ["curlvep"] = exp } };
        }

        // The chairman builds the castle on a wilderness tile of city "cid": "tid" the tile, "cname" the name.
        [Php("buildCastle")]
        static JsonObject BuildCastle(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            if (Alliances.OfficerType(alliance, player) != 1)
                throw new Refusal(Alliances.NotAllowed, "only the chairman builds the castle");
            if (alliance["castle"] != null)
                throw new Refusal(HasCastle, "the alliance has a castle");
            string name = (r["cname"] ?? "").Trim();
            if (name.Length == 0)
                throw new Refusal(Alliances.NameNotAllowed, "the name is empty");
            JsonObject tile = (Alliances.Seed(player)["wilderness"]?["city" + r.Int("cid")] as JsonObject)?
                .Select(w => w.Value as JsonObject).FirstOrDefault(w => w != null && I(w["tileId"]) == r.Int("tid"));
            if (tile == null || I(tile["tileType"]) < 10 || I(tile["tileType"]) > 40)
                throw new Refusal(NoSuchTile, "no such tile of the city");
            if (I(alliance["level"]) < I(LevelInfo(1)["reqAlliLevel"]))
                throw new Refusal(Alliances.RequirementNotMet, "the level of the alliance is too low");
            if (L(alliance["aep"]) < BuildCostAP)
                throw new Refusal(Alliances.NotEnoughPoints, "not enough alliance points");
            alliance["aep"] = L(alliance["aep"]) - BuildCostAP;
            alliance["castle"] = new JsonObject {
                ["name"] = name, ["tileId"] = r.Int("tid"), ["x"] = I(tile["xCoord"]), ["y"] = I(tile["yCoord"]), ["level"] = 1, ["exp"] = 0,
            };
            return new JsonObject { ["xCoord"] = I(tile["xCoord"]), ["yCoord"] = I(tile["yCoord"]) };
        }

        // ---- allianceSiege.php: "_ac" getSiege, start, siege (join with a knight), recall ----

        static JsonObject RunningSiege(JsonObject alliance) =>
            alliance["siege"] is JsonObject s && L(s["siegeEndTS"]) > Now ? s : null;

        static int Vehicles(JsonObject state, JsonObject alliance) =>
            Alliances.MemberPlayers(state, alliance).Sum(p => I(p["awVehicle"]?["num"]));

        [Php("allianceSiege")]
        static JsonObject AllianceSiege(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            JsonObject siege = RunningSiege(alliance);
            switch (r["_ac"]) {
                case "getSiege": {
                    var data = new JsonObject { ["siege"] = new JsonObject(), ["detail"] = new JsonArray() };
                    if (siege != null) {
                        var s = (JsonObject)siege.DeepClone();
                        s.Remove("troops");
                        // The client reads siegeSlot as the slots still empty (a join takes one).
                        s["siegeSlot"] = I(siege["siegeSlot"]) - ((siege["troops"] as JsonObject)?.Count ?? 0);
                        s["aVehicleNum"] = Vehicles(r.State, alliance);
                        s["aVehicleNextUT"] = 0;
                        data["siege"] = s;
                        foreach (var t in (siege["troops"] as JsonObject) ?? new JsonObject()) {
                            var troop = (JsonObject)t.Value.DeepClone();
                            troop.Remove("units");
                            ((JsonArray)data["detail"]).Add(troop);
                        }
                    }
                    return new JsonObject { ["data"] = data };
                }
                case "start": {
                    if (!Alliances.IsAdmin(alliance, player))
                        throw new Refusal(Alliances.NotAllowed, "only the chairman and vice chairman start a siege");
                    JsonObject castle = alliance["castle"] as JsonObject ?? throw new Refusal(NoCastle, "the alliance has no castle");
                    JsonObject target = Alliances.Get(r.State, r.Int("toAllianceId")) ?? throw new Refusal(Alliances.NoSuchAlliance, "no such alliance");
                    if (target == alliance)
                        throw new Refusal(Alliances.NotAllowed, "an alliance cannot besiege itself");
                    JsonObject targetCastle = target["castle"] as JsonObject ?? throw new Refusal(NoCastle, "that alliance has no castle");
                    if (siege != null)
                        throw new Refusal(SiegeRunning, "a siege is running");
                    alliance["siege"] = new JsonObject {
                        ["toAllianceId"] = Alliances.AllianceId(target), ["defendCityName"] = Alliances.Str(targetCastle["name"]),
                        ["fromXCoord"] = I(castle["x"]), ["fromYCoord"] = I(castle["y"]),
                        ["toXCoord"] = I(targetCastle["x"]), ["toYCoord"] = I(targetCastle["y"]),
                        ["siegeBeginTS"] = Now, ["siegeEndTS"] = Now + SiegeSeconds, ["marchedEtaTS"] = Now + SiegeMarchSeconds,
                        ["siegeSlot"] = SiegeSlots, ["troops"] = new JsonObject(),
                    };
                    return new JsonObject { ["data"] = new JsonObject { ["startTime"] = Now, ["endTime"] = Now + SiegeSeconds } };
                }
                case "siege": {
                    if (siege == null)
                        throw new Refusal(NoSiege, "no siege is running");
                    JsonObject troops = Alliances.Obj(siege, "troops");
                    if (troops.Count >= I(siege["siegeSlot"]))
                        throw new Refusal(SiegeFull, "the siege is full");
                    int cityId = r.Int("cid"), knightId = r.Int("knightId");
                    JsonObject seed = Alliances.Seed(player);
                    JsonObject knight = seed["knights"]?["city" + cityId]?["knt" + knightId] as JsonObject ?? throw new Refusal(NoSuchKnight, "no such knight");
                    if (troops[Alliances.Id(player) + "_" + knightId] != null)
                        throw new Refusal(KnightBusy, "the knight is in the siege");
                    JsonObject cityUnits = seed["units"]?["city" + cityId] as JsonObject;
                    var units = new JsonObject();
                    foreach (var f in r.Form.Where(f => f.Key.Length > 1 && f.Key[0] == 'u' && f.Key.Skip(1).All(char.IsDigit))) {
                        long n = long.TryParse(f.Value, out long v) ? v : 0;
                        if (n <= 0) continue;
                        if (cityUnits == null || L(cityUnits["unt" + f.Key.Substring(1)]) < n)
                            throw new Refusal(NotEnoughTroops, "not enough troops");
                        units[f.Key.Substring(1)] = n;
                    }
                    if (units.Count == 0)
                        throw new Refusal(NotEnoughTroops, "no troops sent");
                    foreach (var u in units)
                        cityUnits["unt" + u.Key] = L(cityUnits["unt" + u.Key]) - L(u.Value);
                    var cityIds = ((seed["cities"] as JsonObject) ?? new JsonObject()).Select(c => I(c.Value?["a0"])).ToList();
                    troops[Alliances.Id(player) + "_" + knightId] = new JsonObject {
                        ["playerName"] = Alliances.Name(player), ["fromPlayerId"] = Alliances.Id(player), ["knightId"] = knightId,
                        ["knightName"] = I(knight["knightName"]), ["knightStar"] = I(knight["knightStar"]), ["knightLevel"] = I(knight["knightLevel"]),
                        ["fromCityId"] = cityId, ["fromCityOrder"] = cityIds.IndexOf(cityId) + 1, ["fromRace"] = Alliances.Race(player),
                        ["unitCount"] = units.Sum(u => L(u.Value)), ["units"] = units,
                    };
                    return new JsonObject();
                }
                case "recall": {
                    JsonObject troops = (alliance["siege"] as JsonObject)?["troops"] as JsonObject;
                    JsonObject troop = troops?[Alliances.Id(player) + "_" + r.Int("knightId")] as JsonObject;
                    if (troop == null || I(troop["fromPlayerId"]) != Alliances.Id(player))
                        throw new Refusal(NoSuchKnight, "the knight is not in the siege");
                    JsonObject cityUnits = Alliances.Obj(Alliances.Obj(Alliances.Seed(player), "units"), "city" + I(troop["fromCityId"]));
                    foreach (var u in (JsonObject)troop["units"])
                        cityUnits["unt" + u.Key] = L(cityUnits["unt" + u.Key]) + L(u.Value);
                    troops.Remove(Alliances.Id(player) + "_" + r.Int("knightId"));
                    return new JsonObject();
                }
            }
            throw new Refusal(Alliances.Unknown, "unknown action");
        }

        // ---- allianceWar.php: "_ac" getReinforceList, buyVehicle, getIncomingAttack ----

        // Marches into a city, as the seed's queue_atkinc holds them (marchStatus 2: encamped there).
        static IEnumerable<JsonObject> Incoming(JsonObject player) =>
            ((Alliances.Seed(player)["queue_atkinc"] as JsonObject) ?? new JsonObject()).Select(m => m.Value as JsonObject).Where(m => m != null);

        static JsonObject Units(JsonObject march) {
            var units = new JsonObject();
            foreach (var f in march.Where(f => f.Key.StartsWith("unit") && f.Key.EndsWith("Count") && f.Key.Length > 9))
                units[f.Key.Substring(4, f.Key.Length - 9)] = L(f.Value);
            return units;
        }

        [Php("allianceWar")]
        static JsonObject AllianceWarRequest(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            switch (r["_ac"]) {
                case "getReinforceList": {
                    var list = new JsonArray();
                    foreach (JsonObject m in Incoming(player).Where(m => I(m["toCityId"]) == r.Int("cid") && I(m["marchStatus"]) == 2)) {
                        JsonObject from = Alliances.Player(r.State, I(m["fromPlayerId"]));
                        list.Add(new JsonObject {
                            ["marchId"] = Alliances.Str(m["marchId"]), ["playerId"] = I(m["fromPlayerId"]),
                            ["playerName"] = from == null ? "" : Alliances.Name(from),
                            ["x"] = I(m["fromXCoord"]), ["y"] = I(m["fromYCoord"]), ["race"] = I(m["fromRace"]),
                            ["marchStatus"] = I(m["marchStatus"]), ["marchType"] = I(m["marchType"]),
                            ["kname"] = Alliances.Str(m["knightName"]) ?? "", ["kstar"] = I(m["knightStar"]), ["klv"] = I(m["knightLevel"]),
                            ["cityOrder"] = I(m["fromCityOrder"]), ["troops"] = Units(m),
                        });
                    }
                    return new JsonObject { ["data"] = list };
                }
                case "buyVehicle": {
                    JsonObject vehicle = Alliances.Obj(player, "awVehicle");
                    vehicle["base"] ??= VehicleBase;
                    if (I(vehicle["num"]) >= I(vehicle["base"]))
                        throw new Refusal(VehiclesFull, "no room for another vehicle");
                    City.SpendGems(Alliances.Seed(player), VehicleCost);
                    vehicle["num"] = I(vehicle["num"]) + 1;
                    return new JsonObject { ["pVehicleInfo"] = new JsonObject { ["num"] = I(vehicle["num"]), ["base"] = I(vehicle["base"]), ["nextUT"] = 0 } };
                }
                case "getIncomingAttack": {
                    // Attacks (marchType 4) still on their way to any member's city.
                    var list = new JsonArray();
                    foreach (JsonObject member in Alliances.MemberPlayers(r.State, alliance))
                        foreach (JsonObject m in Incoming(member).Where(m => I(m["marchType"]) == 4 && L(m["arrivalTime"]) > Now)) {
                            JsonObject from = Alliances.Player(r.State, I(m["fromPlayerId"]));
                            JsonObject fromAlliance = from == null ? null : Alliances.Of(r.State, from);
                            JsonObject fromCity = from == null ? null : Alliances.City(from, I(m["fromCityId"]));
                            JsonObject units = Units(m);
                            var troop = new JsonObject();
                            foreach (var u in units)
                                troop["u" + u.Key] = L(u.Value);
                            list.Add(new JsonObject {
                                ["arrivalTime"] = L(m["arrivalTime"]), ["marchType"] = 4,
                                ["attackerUserName"] = from == null ? "" : Alliances.Name(from),
                                ["attackerAllyName"] = fromAlliance == null ? "" : Alliances.Str(fromAlliance["name"]),
                                ["attackerCityName"] = fromCity == null ? "" : Alliances.Str(fromCity["a1"]),
                                ["fromAllianceLv"] = fromAlliance == null ? 0 : I(fromAlliance["level"]),
                                ["troop_sum"] = units.Sum(u => L(u.Value)),
                                ["fromAllianceId"] = fromAlliance == null ? 0 : Alliances.AllianceId(fromAlliance),
                                ["fromPlayerId"] = I(m["fromPlayerId"]), ["fromXCoord"] = I(m["fromXCoord"]), ["fromYCoord"] = I(m["fromYCoord"]),
                                ["toAllianceId"] = Alliances.AllianceId(alliance), ["toXCoord"] = I(m["toXCoord"]), ["toYCoord"] = I(m["toYCoord"]),
                                ["castle"] = fromAlliance?["castle"] is JsonObject c ? new JsonObject { ["lv"] = I(c["level"]) } : new JsonObject(),
                                ["tech"] = new JsonObject(), ["troop"] = new JsonObject { ["t0"] = troop }, ["fromRace"] = I(m["fromRace"]),
                            });
                        }
                    return new JsonObject { ["data"] = list };
                }
            }
            throw new Refusal(Alliances.Unknown, "unknown action");
        }

        // ---- honor ----

        static long Honor(JsonObject player) => L(player["allianceHonor"]?["attack"]) + L(player["allianceHonor"]?["siege"]);

        // "_ac" privateStat: the player's honor.
        [Php("allianceHonor")]
        static JsonObject AllianceHonor(Request r) {
            JsonObject player = Players.Require(r);
            Alliances.Require(r);
            if (r["_ac"] != "privateStat")
                throw new Refusal(Alliances.Unknown, "unknown action");
            return new JsonObject {
                ["data"] = new JsonObject {
                    ["p_htotal"] = Honor(player), ["p_hattack"] = L(player["allianceHonor"]?["attack"]), ["p_hsiege"] = L(player["allianceHonor"]?["siege"]),
                }
            };
        }

        // ---- allianceWarEvent.php: "type" ranking, playerReward or claim of the event "eventId" ----

        static JsonArray Rewards(int rank, bool alliance) {
            int num = rank == 1 ? 100 : rank <= 3 ? 50 : rank <= 10 ? 20 : 0;
            return num == 0 ? new JsonArray() : new JsonArray(new JsonObject { ["id"] = Marble, ["num"] = alliance ? num : num / 5 });
        }

        // The alliances that won honor, by honor.
        static List<(JsonObject alliance, long score)> Ranked(JsonObject state) =>
            Alliances.All(state).Select(a => a.Value as JsonObject).Where(a => a != null)
                .Select(a => (a, Alliances.MemberPlayers(state, a).Sum(Honor))).Where(x => x.Item2 > 0)
                .OrderByDescending(x => x.Item2).ThenBy(x => Alliances.AllianceId(x.a)).ToList();

        static JsonObject RankRow(JsonObject alliance, long score, int rank) => new JsonObject {
            ["rank"] = rank, ["name"] = Alliances.Str(alliance["name"]), ["score"] = score,
            ["reward"] = new JsonObject { ["alliance"] = Rewards(rank, true), ["user"] = Rewards(rank, false) },
        };

        [Php("allianceWarEvent")]
        static JsonObject AllianceWarEvent(Request r) {
            JsonObject player = Players.Require(r);
            if (r.Int("eventId") != EventId)
                throw new Refusal(Alliances.Unknown, "no such event");
            var ranked = Ranked(r.State);
            JsonObject own = Alliances.Of(r.State, player);
            int ownRank = ranked.FindIndex(x => x.alliance == own) + 1;
            if (r["type"] == "ranking") {
                var ranks = new JsonArray();
                for (int i = 0; i < ranked.Count; i++)
                    ranks.Add(RankRow(ranked[i].alliance, ranked[i].score, i + 1));
                var ranking = new JsonObject { ["page"] = 1, ["total"] = 1, ["ranks"] = ranks };
                if (ownRank > 0)
                    ranking["myScore"] = RankRow(own, ranked[ownRank - 1].score, ownRank);
                return new JsonObject { ["ranking"] = ranking };
            }
            // status 1 while the event runs, 2 while its rewards are given, 0 otherwise.
            JsonObject war = r.State["allianceWar"]?["warInfo"] as JsonObject;
            int status = war == null ? 0 : Now < L(war["endTime"]) ? (Now >= L(war["startTime"]) ? 1 : 0) : Now < L(war["rewardEndTime"]) ? 2 : 0;
            long honor = Honor(player);
            JsonArray userRewards = ownRank > 0 ? Rewards(ownRank, false) : new JsonArray();
            bool claimed = war != null && L(player["allianceWarClaimed"]) == L(war["endTime"]);
            int prize = honor <= 0 || userRewards.Count == 0 ? 0 : claimed ? 2 : 1;
            if (r["type"] == "playerReward") {
                var rewards = new JsonObject();
                foreach (JsonObject reward in userRewards)
                    rewards[Alliances.Str(reward["id"])] = I(reward["num"]);
                return new JsonObject {
                    ["status"] = status, ["prize"] = prize, ["honor2ap"] = new JsonObject { ["hp"] = honor, ["ap"] = honor / 10 }, ["rewards"] = rewards,
                };
            }
            if (r["type"] != "claim")
                throw new Refusal(Alliances.Unknown, "unknown request");
            if (status != 2 || prize != 1)
                throw new Refusal(NoReward, "no reward to take");
            var given = new JsonArray();
            foreach (JsonObject reward in userRewards) {
                Alliances.AddItem(player, I(reward["id"]), I(reward["num"]));
                given.Add(new JsonObject { ["itemId"] = I(reward["id"]), ["quantity"] = I(reward["num"]) });
            }
            JsonObject points = Alliances.Points(player);
            points["pep"] = L(points["pep"]) + honor / 10;
            player["allianceWarClaimed"] = L(war["endTime"]);
            return new JsonObject { ["reward"] = given };
        }
    }
}
