// Part of the stand-in for the game's server (not the real server): the requests of the client's
// Alliance class and its screens, on the alliances that Alliance.cs keeps: founding, joining,
// leaving, the members and their ranks, the players asking to join, invitations, diplomacy, mail to
// members, help on a member's queue, the wall, and the alliance's information with its points and
// the donations that bring them.
//
// Kept beside Alliance.cs's shapes, in state["alliances"]["<allianceId>"]:
//   "pending": { "<tvuid>": { "time" } }       players asking to join
//   "invites": { "<tvuid>": <inviter tvuid> }   players invited
//   "diplomacy": { "<allianceId>": 1 | 2 }      the relation this alliance gives another: 1 a
//                                               friendship (mutual once the other gives it back),
//                                               2 hostile
//   "wall": { "nextId", "lines": [ { "id", "type" (1 message, 2 notice board, 3 war report),
//             "userId", "message", "time" } ] }
//   "helpAsks": [ { "inviterId", "cityId", "type", "dataId", "dataLv", "dataType", "time" } ]
// and player["allianceLeftAt"]: when the player last left an alliance (the join cooldown);
// player["allianceDonations"]: { "day", "<resource key>": points, "i<item id>": count } given today.
// Mail goes into state["mail"] as Mail.cs keeps it. The levels, figures and rates below are the
// stand-in's own plain figures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class AllianceClass {
        const int PageSize = 10;
        const int Chancellor = 1, ViceChancellor = 2, Member = 6;
        const long JoinCooldown = 3600;        // seconds after leaving before joining again
        const int MaxViceChancellors = 2;
        const int DefaultMaxHelps = 10;        // as Alliance.cs's giveHelp
        const int KeptWallLines = 100;
        const int DailyPoints = 100;           // alliance points a member may bring a day by resources
        // The accumulated points (acp) each level starts at; the last is the top level.
        static readonly long[] LevelPoints = { 0, 1000, 3000, 6000, 10000 };

        const int AlreadyInAlliance = 9130;
        const int JoinCooldownRefusal = 9131;
        const int RequirementRefusal = 9132;
        const int NotInvited = 9133;
        const int AssignFirst = 9134;
        const int NoSuchMessage = 9135;

        static long Now => Alliances.Now;

        // ---- the server's settings that the client reads from the seed ----

        [SeedPart]
        static void AllianceSettings(JsonObject seed, JsonObject player) {
            JsonObject setting = Alliances.Obj(seed, "serverSetting");
            setting["allianceJoinCooldown"] = JoinCooldown;
            setting["allianceMaxViceChancellor"] = MaxViceChancellors;
            setting["allianceFreeTeleportTips"] = true;
        }

        // ---- rows as the client reads them ----

        static int Cities(JsonObject player) => (player["seed"]?["cities"] as JsonObject)?.Count ?? 0;

        static JsonObject MemberRow(JsonObject alliance, JsonObject player) => new JsonObject {
            ["userId"] = Alliances.Id(player), ["name"] = Alliances.Name(player), ["might"] = Alliances.Might(player),
            ["cities"] = Cities(player), ["race"] = Race(player), ["officerType"] = Alliances.OfficerType(alliance, player),
            ["lastLogin"] = Alliances.Long(player["lastSignup"]),
        };

        static int Race(JsonObject player) => player["race"] != null ? Alliances.Int(player["race"]) : Alliances.Race(player);

        static JsonObject AllianceRow(JsonObject state, JsonObject alliance) {
            JsonObject chairman = Alliances.Chairman(state, alliance);
            return new JsonObject {
                ["allianceId"] = Alliances.AllianceId(alliance), ["allianceName"] = Alliances.Str(alliance["name"]),
                ["description"] = Alliances.Str(alliance["description"]) ?? "", ["level"] = Math.Max(1, Alliances.Int(alliance["level"])),
                ["matchLevel"] = Alliances.Int(alliance["matchLevel"]), ["matchMight"] = Alliances.Long(alliance["matchMight"]),
                ["membersCount"] = Alliances.Members(alliance).Count, ["might"] = Alliances.AllianceMight(state, alliance),
                ["ranking"] = Alliances.Ranking(state, alliance),
                ["leaderName"] = chairman == null ? "" : Alliances.Name(chairman), ["hostUserId"] = chairman == null ? 0 : Alliances.Id(chairman),
                ["coordX"] = Alliances.Int(alliance["castle"]?["x"]), ["coordY"] = Alliances.Int(alliance["castle"]?["y"]),
                ["glory"] = Alliances.Long(alliance["glory"]), ["gloryIcon"] = Alliances.Str(alliance["gloryIcon"]) ?? "",
                ["gloryTitle"] = Alliances.Str(alliance["gloryTitle"]) ?? "",
            };
        }

        static IEnumerable<JsonObject> AllAlliances(JsonObject state) =>
            Alliances.All(state).Select(a => a.Value as JsonObject).Where(a => a != null);

        // Alliances in their order among all (by might), the list's numbering.
        static List<JsonObject> Ranked(JsonObject state) =>
            AllAlliances(state).OrderBy(a => Alliances.Ranking(state, a)).ThenBy(Alliances.AllianceId).ToList();

        static JsonObject Page(IList<JsonObject> rows, int page, out int current, out int pages) {
            pages = Math.Max(1, (rows.Count + PageSize - 1) / PageSize);
            current = Math.Max(1, Math.Min(page, pages));
            var list = new JsonObject();
            foreach (JsonObject row in rows.Skip((current - 1) * PageSize).Take(PageSize))
                list["a" + list.Count] = row;
            return list;
        }

        static JsonObject List(IEnumerable<JsonObject> rows) {
            var list = new JsonObject();
            foreach (JsonObject row in rows)
                list["a" + list.Count] = row;
            return list;
        }

        // ---- membership, written into the seeds ----

        static int Dip(JsonObject from, JsonObject to) => Alliances.Int(from?["diplomacy"]?[Alliances.AllianceId(to).ToString()]);

        // The relation of a to b as a's members see it: 1 friendly, 2 hostile, 3 pending, 0 none.
        static int Status(JsonObject a, JsonObject b) {
            int mine = Dip(a, b), theirs = Dip(b, a);
            if (mine == 2) return 2;
            if (mine == 1) return theirs == 1 ? 1 : 3;
            return theirs == 1 ? 3 : 0;
        }

        static JsonObject DipRow(JsonObject state, JsonObject own, JsonObject other) {
            JsonObject row = AllianceRow(state, other);
            row["founderName"] = row["leaderName"]?.DeepClone();
            row["status"] = own == null ? 0 : Status(own, other);
            return row;
        }

        static JsonObject DipRows(JsonObject state, JsonObject own) =>
            List(AllAlliances(state).Where(a => a != own && Status(own, a) != 0).Select(a => DipRow(state, own, a)));

        // Alliance.cs's membership, then the diplomacy lists and the alliance's name.
        internal static void Sync(JsonObject state, JsonObject player) {
            Alliances.Sync(state, player);
            JsonObject own = Alliances.Of(state, player);
            if (own == null)
                return;
            JsonObject dip = Alliances.Obj(Alliances.Seed(player), "allianceDiplomacies");
            dip["allianceName"] = Alliances.Str(own["name"]);
            var lists = new Dictionary<string, JsonObject> {
                ["friendly"] = new JsonObject(), ["hostile"] = new JsonObject(),
                ["friendlyToThem"] = new JsonObject(), ["friendlyToYou"] = new JsonObject(),
            };
            foreach (JsonObject other in AllAlliances(state).Where(a => a != own)) {
                int mine = Dip(own, other), theirs = Dip(other, own);
                string key = mine == 2 ? "hostile" : mine == 1 ? (theirs == 1 ? "friendly" : "friendlyToThem") : theirs == 1 ? "friendlyToYou" : null;
                if (key != null)
                    lists[key]["a" + Alliances.AllianceId(other)] = new JsonObject {
                        ["allianceId"] = Alliances.AllianceId(other), ["allianceName"] = Alliances.Str(other["name"]),
                    };
            }
            foreach (var list in lists)
                dip[list.Key] = list.Value;
        }

        static void SyncMembers(JsonObject state, JsonObject alliance) {
            foreach (JsonObject p in Alliances.MemberPlayers(state, alliance))
                Sync(state, p);
        }

        // The sender's membership as the answers carry it back.
        static JsonObject Membership(JsonObject player, JsonObject answer = null) {
            answer ??= new JsonObject();
            JsonObject seed = Alliances.Seed(player);
            answer["player"] = new JsonObject {
                ["allianceId"] = Alliances.Int(seed["player"]?["allianceId"]), ["officerType"] = Alliances.Int(seed["player"]?["officerType"]),
            };
            if (seed["allianceDiplomacies"] != null)
                answer["allianceDiplomacies"] = seed["allianceDiplomacies"].DeepClone();
            return answer;
        }

        static void AddMember(JsonObject state, JsonObject alliance, JsonObject player, int officerType) {
            Alliances.Members(alliance)[Alliances.Id(player).ToString()] = new JsonObject { ["officerType"] = officerType, ["nd"] = 0, ["gd"] = 0 };
            foreach (JsonObject a in AllAlliances(state)) {
                (a["pending"] as JsonObject)?.Remove(Alliances.Id(player).ToString());
                (a["invites"] as JsonObject)?.Remove(Alliances.Id(player).ToString());
            }
            SyncMembers(state, alliance);
        }

        // The player leaves; the last member ends the alliance.
        static void RemoveMember(JsonObject state, JsonObject alliance, JsonObject player) {
            Alliances.Members(alliance).Remove(Alliances.Id(player).ToString());
            if (Alliances.Members(alliance).Count == 0) {
                Alliances.All(state).Remove(Alliances.AllianceId(alliance).ToString());
                foreach (JsonObject a in AllAlliances(state))
                    (a["diplomacy"] as JsonObject)?.Remove(Alliances.AllianceId(alliance).ToString());
                foreach (JsonObject p in Players.All(state).Select(p => p.Value as JsonObject).Where(p => p?["seed"] != null))
                    Sync(state, p);
            } else
                SyncMembers(state, alliance);
            Sync(state, player);
        }

        static void RequireFree(JsonObject state, JsonObject player) {
            if (Alliances.Of(state, player) != null)
                throw new Refusal(AlreadyInAlliance, "already in an alliance");
            if (Now - Alliances.Long(player["allianceLeftAt"]) < JoinCooldown)
                throw new Refusal(JoinCooldownRefusal, "the player left an alliance too lately to join another");
        }

        static JsonObject Admin(Request r) {
            JsonObject alliance = Alliances.Require(r);
            if (!Alliances.IsAdmin(alliance, Players.Require(r)))
                throw new Refusal(Alliances.NotAllowed, "only the chancellor and the vice chancellor do this");
            return alliance;
        }

        static JsonObject MemberOf(Request r, JsonObject alliance, string field = "userId") {
            JsonObject other = Alliances.Player(r.State, r.Int(field)) ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            if (Alliances.Member(alliance, other) == null)
                throw new Refusal(Alliances.NotInYourAlliance, "the player is not in your alliance");
            return other;
        }

        static IEnumerable<int> Ids(string list) =>
            (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s.Trim(), out int v) ? v : 0).Where(v => v > 0);

        // ---- mail, as Mail.cs keeps it ----

        static void AddMail(JsonObject state, JsonObject from, JsonObject to, string subject, string body, int messageType) {
            JsonObject mail = Alliances.Obj(state, "mail");
            if (mail["messages"] is not JsonArray messages)
                mail["messages"] = messages = new JsonArray();
            JsonObject alliance = Alliances.Of(state, from);
            messages.Add(new JsonObject {
                ["messageId"] = Alliances.NextId(mail), ["fromUserId"] = Alliances.Id(from), ["toUserId"] = Alliances.Id(to),
                ["subject"] = subject ?? "", ["body"] = body ?? "", ["unixTime"] = Now, ["messageType"] = messageType, ["isSys"] = 0,
                ["fromAllianceId"] = alliance == null ? 0 : Alliances.AllianceId(alliance),
            });
            JsonObject seed = Alliances.Seed(to);
            seed["newMailCount"] = Alliances.Long(seed["newMailCount"]) + 1;
        }

        // ---- the alliance's information ----

        static int Level(JsonObject alliance) {
            long acp = Alliances.Long(alliance["acp"]);
            int level = 1;
            for (int i = 1; i < LevelPoints.Length; i++)
                if (acp >= LevelPoints[i])
                    level = i + 1;
            return level;
        }

        // The points, levels, exchange rules and switches that AllianceExtInfo reads.
        static JsonObject Ext(JsonObject alliance, JsonObject player) {
            JsonObject points = Alliances.Points(player);
            int level = Level(alliance);
            alliance["level"] = level;
            bool top = level >= LevelPoints.Length;
            long acp = Alliances.Long(alliance["acp"]);
            var formula = new JsonObject { ["gems"] = new JsonObject { ["t"] = 10, ["f"] = 1, ["b"] = 1 } };
            var limited = new JsonObject { ["gems"] = new JsonObject { ["ad"] = DailyPoints, ["ar"] = DailyPoints } };
            JsonObject given = Donations(player);
            foreach (string k in ResourceKeys) {
                formula[k] = new JsonObject { ["t"] = 1, ["f"] = ResourcePerPoint, ["b"] = 2 };
                limited[k] = new JsonObject { ["ad"] = DailyPoints, ["ar"] = DailyPoints - Alliances.Long(given[k]) };
            }
            formula["i" + DonationItem] = new JsonObject { ["t"] = PointsPerItem, ["f"] = 1, ["b"] = 3 };
            limited["i" + DonationItem] = new JsonObject { ["nd"] = Alliances.Long(given["i" + DonationItem]), ["nr"] = DailyItems - Alliances.Long(given["i" + DonationItem]) };
            var ext = new JsonObject {
                ["ali"] = new JsonObject {
                    ["acp"] = acp, ["aep"] = Alliances.Long(alliance["aep"]), ["cLevel"] = level, ["isTopLevel"] = top,
                    ["clPoint"] = LevelPoints[level - 1], ["fullPoint"] = top ? LevelPoints[^1] : LevelPoints[level], ["overPoint"] = acp,
                    ["pcp"] = Alliances.Long(points["pcp"]), ["pep"] = Alliances.Long(points["pep"]),
                    ["lbk"] = Alliances.Long(points["pep"]).ToString(), ["lbs"] = Alliances.Long(points["pep"]).ToString(),
                },
                ["apPoint"] = Alliances.Long(points["mbpay_ap"]) + Alliances.Long(points["paymentPoint"]),
                ["mbpay_ap"] = Alliances.Long(points["mbpay_ap"]), ["ownpay_ap"] = Alliances.Long(points["ownpay_ap"]),
                ["paymentPoint"] = Alliances.Long(points["paymentPoint"]),
                ["isAPEnable"] = true, ["isRankEnable"] = true, ["isDonateEnable"] = true, ["isDonateItemEnable"] = true,
                ["isGetMoreAPEnable"] = true,
                ["dr"] = new JsonObject { ["formual"] = formula, ["limited"] = limited }, ["di"] = new JsonObject { ["a0"] = DonationItem },
            };
            if (Alliances.Seed(player)["allianceBuff"]?["bonus"] is JsonNode bonus)
                ext["allianceBuff"] = bonus.DeepClone();
            return ext;
        }

        // ---- donations: resources and the donation item for alliance points, within a day's limits ----

        static readonly string[] ResourceKeys = { "gold", "r1", "r2", "r3", "r4" };
        const long ResourcePerPoint = 1000;    // a resource's amount for one point
        const int DonationItem = 4002;         // the item made for donating
        const long PointsPerItem = 10, DailyItems = 20;

        // What the player gave today: points by resource key and items by "i<id>" (a new day starts anew).
        static JsonObject Donations(JsonObject player) {
            long day = Now / 86400;
            JsonObject given = Alliances.Obj(player, "allianceDonations");
            if (Alliances.Long(given["day"]) != day)
                player["allianceDonations"] = given = new JsonObject { ["day"] = day };
            return given;
        }

        // The points go to the player (to spend and gathered) and to the alliance; the answer is the new ext.
        static JsonObject Donated(JsonObject alliance, JsonObject player, long points) {
            JsonObject own = Alliances.Points(player);
            own["pcp"] = Alliances.Long(own["pcp"]) + points;
            own["pep"] = Alliances.Long(own["pep"]) + points;
            alliance["acp"] = Alliances.Long(alliance["acp"]) + points;
            alliance["aep"] = Alliances.Long(alliance["aep"]) + points;
            return new JsonObject { ["ext"] = Ext(alliance, player) };
        }

        // "cid" and the amounts "gold", "r1".."r4": each brings a point a ResourcePerPoint, within today's points.
        [Php("allianceDonate")]
        static JsonObject AllianceDonate(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            JsonObject seed = Alliances.Seed(player), given = Donations(player);
            int cid = r.Int("cid");
            if (Alliances.City(player, cid) == null)
                throw new Refusal(Alliances.NoSuchCity, "no such city");
            long points = 0;
            for (int i = 0; i < ResourceKeys.Length; i++) {
                long amount = Alliances.Long(r, ResourceKeys[i]);
                long have = i == 0 ? Alliances.Long(seed["citystats"]?["city" + cid]?["gold"]?["a0"]) : Alliances.Long(seed["resources"]?["city" + cid]?["rec" + i]?["a0"]) / 3600;
                if (amount < 0 || amount > have)
                    throw new Refusal(Alliances.NotAllowed, "not that much of the resource " + i);
                if (amount / ResourcePerPoint + Alliances.Long(given[ResourceKeys[i]]) > DailyPoints)
                    throw new Refusal(Alliances.NotAllowed, "past today's donations of the resource " + i);
                points += amount / ResourcePerPoint;
            }
            if (points <= 0)
                throw new Refusal(Alliances.NotAllowed, "too little to bring a point");
            for (int i = 0; i < ResourceKeys.Length; i++) {
                long amount = Alliances.Long(r, ResourceKeys[i]);
                City.AddResource(seed, cid, i, -amount);
                given[ResourceKeys[i]] = Alliances.Long(given[ResourceKeys[i]]) + amount / ResourcePerPoint;
            }
            return Donated(alliance, player, points);
        }

        // "itemId" (the donation item) and its "count", within today's count.
        [Php("allianceDonateItem")]
        static JsonObject AllianceDonateItem(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            JsonObject given = Donations(player);
            long count = Alliances.Long(r, "count");
            if (r.Int("itemId") != DonationItem)
                throw new Refusal(Alliances.Unknown, "the item is not one to donate");
            if (count + Alliances.Long(given["i" + DonationItem]) > DailyItems)
                throw new Refusal(Alliances.NotAllowed, "past today's donations of the item");
            City.TakeItem(Alliances.Seed(player), DonationItem, count);
            given["i" + DonationItem] = Alliances.Long(given["i" + DonationItem]) + count;
            return Donated(alliance, player, count * PointsPerItem);
        }

        static int AliveBosses(Request r, JsonObject player, int type) =>
            Campaign.Bosses(r, player, type).Count(b => Alliances.Int(b.Value?["status"]) != 0);

        static int BossRewards(JsonObject player, string type) =>
            (player["pve"]?["bossRewards"]?[type] as JsonObject)?.Count ?? 0;

        // The player's alliance (none outside one), its officers, the players asking to join, its
        // diplomacy and its points.
        [Php("allianceInfo")]
        static JsonObject AllianceInfo(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Of(r.State, player);
            Sync(r.State, player);
            JsonObject answer = Membership(player);
            if (alliance == null)
                return answer;
            JsonObject row = AllianceRow(r.State, alliance);
            row["bossNum"] = AliveBosses(r, player, 0);
            row["bossNumElite"] = AliveBosses(r, player, 1);
            row["rewardNum"] = BossRewards(player, "t0");
            row["rewardNumElite"] = BossRewards(player, "t1");
            answer["alliance"] = row;
            answer["officers"] = List(Alliances.MemberPlayers(r.State, alliance)
                .Where(p => { int t = Alliances.OfficerType(alliance, p); return t >= Chancellor && t < Member; })
                .OrderBy(p => Alliances.OfficerType(alliance, p)).Select(p => MemberRow(alliance, p)));
            answer["pending"] = List(((alliance["pending"] as JsonObject) ?? new JsonObject())
                .Select(e => Alliances.Player(r.State, int.Parse(e.Key))).Where(p => p != null).Select(p => MemberRow(alliance, p)));
            answer["diplomacy"] = DipRows(r.State, alliance);
            answer["ext"] = Ext(alliance, player);
            return answer;
        }

        // One page ("page") of the alliances, "search" narrowing them by name.
        [Php("allianceList")]
        static JsonObject AllianceList(Request r) {
            Players.Require(r);
            string search = r["search"] ?? "";
            var rows = Ranked(r.State).Where(a => (Alliances.Str(a["name"]) ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                .Select(a => AllianceRow(r.State, a)).ToList();
            JsonObject list = Page(rows, r.Int("page"), out int current, out int pages);
            return new JsonObject { ["alliances"] = list, ["currentPage"] = current, ["noOfPages"] = pages };
        }

        // The other alliances whose name holds "name", with the relation of the player's alliance to each.
        [Php("allianceSearch")]
        static JsonObject AllianceSearch(Request r) {
            JsonObject own = Alliances.Require(r);
            string name = (r["name"] ?? "").Trim();
            return new JsonObject {
                ["alliances"] = List(Ranked(r.State).Where(a => a != own && (Alliances.Str(a["name"]) ?? "").Contains(name, StringComparison.OrdinalIgnoreCase))
                    .Select(a => DipRow(r.State, own, a))),
            };
        }

        // One page ("page") of the members, leaders first, then by might.
        [Php("allianceMembers")]
        static JsonObject AllianceMembers(Request r) {
            JsonObject alliance = Alliances.Require(r);
            var rows = Alliances.MemberPlayers(r.State, alliance)
                .OrderBy(p => Alliances.OfficerType(alliance, p)).ThenByDescending(Alliances.Might).ThenBy(Alliances.Id)
                .Select(p => MemberRow(alliance, p)).ToList();
            JsonObject list = Page(rows, r.Int("page"), out int current, out int pages);
            return new JsonObject { ["members"] = list, ["currentPage"] = current, ["noOfPages"] = pages };
        }

        // The members other than the sender, for the chancellor to pick a successor.
        [Php("allianceMemberNames")]
        static JsonObject AllianceMemberNames(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            return new JsonObject {
                ["members"] = List(Alliances.MemberPlayers(r.State, alliance).Where(p => p != player).OrderByDescending(Alliances.Might)
                    .Select(p => new JsonObject { ["userId"] = Alliances.Id(p), ["displayName"] = Alliances.Name(p), ["might"] = Alliances.Might(p) })),
            };
        }

        // A player's profile ("userId"), with the rank the player holds in its alliance.
        [Php("allianceUserInfo")]
        static JsonObject AllianceUserInfo(Request r) {
            Players.Require(r);
            JsonObject other = Alliances.Player(r.State, r.Int("userId")) ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            JsonObject alliance = Alliances.Of(r.State, other);
            var info = new JsonObject {
                ["userId"] = Alliances.Id(other), ["name"] = Alliances.Name(other), ["might"] = Alliances.Might(other),
                ["title"] = Alliances.Level(other), ["race"] = Race(other), ["cities"] = Cities(other),
                ["allianceId"] = alliance == null ? 0 : Alliances.AllianceId(alliance),
                ["allianceName"] = alliance == null ? "" : Alliances.Str(alliance["name"]),
                ["officerType"] = alliance == null ? 0 : Alliances.OfficerType(alliance, other),
                ["glory"] = other["seed"]?["gloryValue"] == null ? "-1" : Alliances.Str(other["seed"]["gloryValue"]),
            };
            return new JsonObject { ["userInfo"] = info };
        }

        // ---- founding, joining, leaving ----

        // "name", "description", "cityId": the sender founds an alliance and is its chancellor.
        [Php("allianceCreate")]
        static JsonObject AllianceCreate(Request r) {
            JsonObject player = Players.Require(r);
            RequireFree(r.State, player);
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0)
                throw new Refusal(Alliances.NameNotAllowed, "the name is empty");
            if (AllAlliances(r.State).Any(a => string.Equals(Alliances.Str(a["name"]), name, StringComparison.OrdinalIgnoreCase)))
                throw new Refusal(Alliances.NameTaken, "another alliance has this name");
            if (Alliances.City(player, r.Int("cityId")) == null)
                throw new Refusal(Alliances.NoSuchCity, "no such city");
            int id = AllAlliances(r.State).Select(Alliances.AllianceId).DefaultIfEmpty(0).Max() + 1;
            var alliance = new JsonObject {
                ["allianceId"] = id, ["name"] = name, ["description"] = r["description"] ?? "", ["level"] = 1,
                ["matchLevel"] = 0, ["matchMight"] = 0, ["glory"] = 0, ["gloryIcon"] = "", ["acp"] = 0, ["aep"] = 0,
                ["members"] = new JsonObject(),
                ["wall"] = new JsonObject {
                    ["nextId"] = 1,
                    ["lines"] = new JsonArray(new JsonObject { ["id"] = 1, ["type"] = 2, ["userId"] = Alliances.Id(player), ["message"] = r["description"] ?? "", ["time"] = Now }),
                },
            };
            Alliances.All(r.State)[id.ToString()] = alliance;
            AddMember(r.State, alliance, player, Chancellor);
            foreach (JsonObject p in Players.All(r.State).Select(p => p.Value as JsonObject).Where(p => p?["seed"] != null))
                Alliances.Obj(Alliances.Seed(p), "allianceNames")["a" + id] = name;
            return Membership(player);
        }

        // "allianceId", "subject", "message": the sender asks to join; the alliance's leaders get
        // the subject and the message as mail.
        [Php("allianceJoin")]
        static JsonObject AllianceJoin(Request r) {
            JsonObject player = Players.Require(r);
            RequireFree(r.State, player);
            JsonObject alliance = Alliances.Get(r.State, r.Int("allianceId")) ?? throw new Refusal(Alliances.NoSuchAlliance, "no such alliance");
            if (Alliances.Might(player) < Alliances.Long(alliance["matchMight"]) || Alliances.Level(player) < Alliances.Int(alliance["matchLevel"]))
                throw new Refusal(RequirementRefusal, "the player lacks the might or the level the alliance asks");
            Alliances.Obj(alliance, "pending")[Alliances.Id(player).ToString()] = new JsonObject { ["time"] = Now };
            foreach (JsonObject leader in Alliances.MemberPlayers(r.State, alliance).Where(p => Alliances.IsAdmin(alliance, p)))
                AddMail(r.State, player, leader, r["subject"], r["message"], 0);
            return new JsonObject();
        }

        // The sender leaves; a chancellor with other members hands the alliance over first.
        [Php("allianceLeave")]
        static JsonObject AllianceLeave(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            if (Alliances.OfficerType(alliance, player) == Chancellor && Alliances.Members(alliance).Count > 1)
                throw new Refusal(AssignFirst, "the chancellor names a new chancellor before leaving");
            RemoveMember(r.State, alliance, player);
            player["allianceLeftAt"] = Now;
            return Membership(player);
        }

        // "userIds" (joined by commas) and "action" approve or reject: the players asking to join
        // are taken in (those still in no alliance) or turned away.
        [Php("alliancePendingAction")]
        static JsonObject AlliancePendingAction(Request r) {
            JsonObject alliance = Admin(r);
            JsonObject pending = Alliances.Obj(alliance, "pending");
            foreach (int id in Ids(r["userIds"])) {
                if (pending[id.ToString()] == null)
                    continue;
                pending.Remove(id.ToString());
                JsonObject other = Alliances.Player(r.State, id);
                if (r["action"] == "approve" && other != null && Alliances.Of(r.State, other) == null)
                    AddMember(r.State, alliance, other, Member);
            }
            return new JsonObject { ["membersCount"] = Alliances.Members(alliance).Count };
        }

        // ---- ranks ----

        // "userId" of rank "officerType" gets the rank "newOfficerType": the leaders give ranks
        // below their own; the chancellor giving rank 1 becomes a member.
        [Php("alliancePromote")]
        static JsonObject AlliancePromote(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Admin(r);
            JsonObject other = MemberOf(r, alliance);
            int mine = Alliances.OfficerType(alliance, player), theirs = Alliances.OfficerType(alliance, other), wanted = r.Int("newOfficerType");
            if (theirs != r.Int("officerType"))
                throw new Refusal(Alliances.Changed, "the member's rank has changed");
            if (other == player || wanted < Chancellor || wanted > Member || theirs <= mine || (wanted <= mine && wanted != Chancellor) || (wanted == Chancellor && mine != Chancellor))
                throw new Refusal(Alliances.NotAllowed, "the rank is not the sender's to give");
            if (wanted == ViceChancellor && Alliances.MemberPlayers(r.State, alliance).Count(p => Alliances.OfficerType(alliance, p) == ViceChancellor) >= MaxViceChancellors)
                throw new Refusal(Alliances.NotAllowed, "the alliance has all the vice chancellors it may have");
            Alliances.Member(alliance, other)["officerType"] = wanted;
            if (wanted == Chancellor)
                Alliances.Member(alliance, player)["officerType"] = Member;
            SyncMembers(r.State, alliance);
            return Membership(player);
        }

        // The chancellor hands rank 1 to "userId" and takes the rank "officerType".
        [Php("allianceNewChancellor")]
        static JsonObject AllianceNewChancellor(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            if (Alliances.OfficerType(alliance, player) != Chancellor)
                throw new Refusal(Alliances.NotAllowed, "only the chancellor hands the alliance over");
            JsonObject other = MemberOf(r, alliance);
            int next = r.Int("officerType");
            if (other == player || next <= Chancellor || next > Member)
                throw new Refusal(Alliances.NotAllowed, "no such hand-over");
            Alliances.Member(alliance, other)["officerType"] = Chancellor;
            Alliances.Member(alliance, player)["officerType"] = next;
            SyncMembers(r.State, alliance);
            return Membership(player);
        }

        // A leader puts "userId", of a rank below the leader's, out of the alliance.
        [Php("allianceRemoveMember")]
        static JsonObject AllianceRemoveMember(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Admin(r);
            JsonObject other = MemberOf(r, alliance);
            if (other == player || Alliances.OfficerType(alliance, other) <= Alliances.OfficerType(alliance, player))
                throw new Refusal(Alliances.NotAllowed, "the member's rank is not below the sender's");
            RemoveMember(r.State, alliance, other);
            return new JsonObject { ["membersCount"] = Alliances.Members(alliance).Count };
        }

        // ---- diplomacy ----

        // "allianceIds" (joined by commas) and "status": 1 friendly, 0 neutral, 2 hostile.
        [Php("allianceDiplomacy")]
        static JsonObject AllianceDiplomacy(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Admin(r);
            int status = r.Int("status");
            if (status < 0 || status > 2)
                throw new Refusal(Alliances.Unknown, "no such relation");
            JsonObject dips = Alliances.Obj(alliance, "diplomacy");
            var touched = new List<JsonObject> { alliance };
            foreach (int id in Ids(r["allianceIds"])) {
                JsonObject other = Alliances.Get(r.State, id);
                if (other == null || other == alliance)
                    continue;
                if (status == 0)
                    dips.Remove(id.ToString());
                else
                    dips[id.ToString()] = status;
                touched.Add(other);
            }
            foreach (JsonObject a in touched)
                SyncMembers(r.State, a);
            JsonObject answer = Membership(player);
            answer["diplomacy"] = DipRows(r.State, alliance);
            return answer;
        }

        // ---- invitations and mail ----

        // "userId" (named "to") is invited to the sender's alliance by mail ("subject", "message").
        [Php("allianceInvite")]
        static JsonObject AllianceInvite(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Admin(r);
            JsonObject other = Alliances.Player(r.State, r.Int("userId")) ?? Alliances.ByName(r.State, r["to"])
                ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            if (Alliances.Of(r.State, other) != null)
                throw new Refusal(AlreadyInAlliance, "the player is in an alliance");
            if (Alliances.Int(other["seed"]?["playerSettings"]?["s2"]) != 0)
                throw new Refusal(Alliances.NotAllowed, "the player takes no invitations");
            Alliances.Obj(alliance, "invites")[Alliances.Id(other).ToString()] = Alliances.Id(player);
            AddMail(r.State, player, other, r["subject"], r["message"], 1);
            return new JsonObject();
        }

        // The sender takes ("answer" accept) or turns down the invitation of "inviterId" into
        // "allianceId"; taking it moves the sender from the alliance it is in.
        [Php("allianceInviteAnswer")]
        static JsonObject AllianceInviteAnswer(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Get(r.State, r.Int("allianceId")) ?? throw new Refusal(Alliances.NoSuchAlliance, "no such alliance");
            JsonObject invites = Alliances.Obj(alliance, "invites");
            if (invites[Alliances.Id(player).ToString()] == null)
                throw new Refusal(NotInvited, "no invitation to this alliance");
            invites.Remove(Alliances.Id(player).ToString());
            if (r["answer"] != "accept")
                return Membership(player);
            JsonObject held = Alliances.Of(r.State, player);
            if (held == alliance)
                return Membership(player);
            if (held != null) {
                if (Alliances.OfficerType(held, player) == Chancellor && Alliances.Members(held).Count > 1)
                    throw new Refusal(AssignFirst, "the chancellor names a new chancellor before leaving");
                RemoveMember(r.State, held, player);
            }
            AddMember(r.State, alliance, player, Member);
            return Membership(player);
        }

        // Mail from the alliance's screens ("subject", "message"): "type" user to the player
        // "toIds", allianceall to every other member of the sender's alliance "toIds".
        [Php("allianceMessage")]
        static JsonObject AllianceMessage(Request r) {
            JsonObject player = Players.Require(r);
            IEnumerable<JsonObject> to;
            if (r["type"] == "allianceall") {
                JsonObject alliance = Alliances.Require(r);
                if (r.Int("toIds") != Alliances.AllianceId(alliance))
                    throw new Refusal(Alliances.NotInYourAlliance, "not your alliance");
                to = Alliances.MemberPlayers(r.State, alliance).Where(p => p != player).ToList();
            } else
                to = new[] { Alliances.Player(r.State, r.Int("toIds")) ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player") };
            foreach (JsonObject p in to)
                AddMail(r.State, player, p, r["subject"], r["message"], 0);
            return new JsonObject();
        }

        // ---- help ----

        // The sender asks the members to help with a building ("type" 1, "dataId" the building's
        // id) or research ("type" 2, the tech's id) of its queue in "cityId": the queue's entry
        // takes help from then on (giveHelp.php), up to its most.
        [Php("allianceHelp")]
        static JsonObject AllianceHelp(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            bool building = r.Int("type") == 1;
            JsonObject queue = Alliances.Seed(player)[building ? "queue_con" : "queue_tch"]?["city" + r.Int("cityId")] as JsonObject;
            JsonObject entry = queue?.Select(q => q.Value as JsonObject)
                .FirstOrDefault(q => q != null && Alliances.Int(q[building ? "a2" : "a0"]) == r.Int("dataId") && Alliances.Long(q[building ? "a4" : "a3"]) > Now)
                ?? throw new Refusal(Alliances.NothingToHelp, "nothing to help with");
            if (Alliances.Int(entry["a8"]) == 0)
                entry["a8"] = DefaultMaxHelps;
            if (alliance["helpAsks"] is not JsonArray asks)
                alliance["helpAsks"] = asks = new JsonArray();
            asks.Add(new JsonObject {
                ["inviterId"] = Alliances.Id(player), ["cityId"] = r.Int("cityId"), ["type"] = r.Int("type"), ["dataId"] = r.Int("dataId"),
                ["dataLv"] = r.Int("dataLv"), ["dataType"] = r.Int("dataType"), ["time"] = Now,
            });
            return new JsonObject { ["help_cur"] = Alliances.Int(entry["a7"]), ["help_max"] = Alliances.Int(entry["a8"]) };
        }

        // ---- the wall ----

        static JsonObject Wall(JsonObject alliance) {
            JsonObject wall = Alliances.Obj(alliance, "wall");
            if (wall["lines"] is not JsonArray)
                wall["lines"] = new JsonArray();
            return wall;
        }

        static bool CanDelete(JsonObject alliance, JsonObject player, JsonObject line) =>
            Alliances.Int(line["type"]) != 2 && (Alliances.Int(line["userId"]) == Alliances.Id(player) || Alliances.IsAdmin(alliance, player));

        static bool CanEdit(JsonObject alliance, JsonObject player, JsonObject line) =>
            Alliances.Int(line["type"]) == 2 && Alliances.IsAdmin(alliance, player);

        static JsonObject WallLines(JsonObject state, JsonObject alliance, JsonObject player) {
            var lines = new JsonObject();
            foreach (JsonObject line in ((JsonArray)Wall(alliance)["lines"]).Select(l => (JsonObject)l)) {
                JsonObject writer = Alliances.Player(state, Alliances.Int(line["userId"]));
                lines["a" + lines.Count] = new JsonObject {
                    ["id"] = Alliances.Int(line["id"]), ["type"] = Alliances.Int(line["type"]), ["userId"] = Alliances.Int(line["userId"]),
                    ["userName"] = writer == null ? "" : Alliances.Name(writer),
                    ["userTitle"] = writer == null ? 0 : Alliances.OfficerType(alliance, writer),
                    ["message"] = Alliances.Str(line["message"]) ?? "", ["time"] = Alliances.Long(line["time"]),
                    ["canDelete"] = CanDelete(alliance, player, line), ["canEdit"] = CanEdit(alliance, player, line),
                };
            }
            return lines;
        }

        // "_ac" list; post ("message"); edit ("id" of the notice board, "message"); delete ("id").
        // Each answer holds the wall as it then stands.
        [Php("allianceWall")]
        static JsonObject AllianceWall(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Require(r);
            JsonObject wall = Wall(alliance);
            JsonArray lines = (JsonArray)wall["lines"];
            JsonObject Line() => lines.Select(l => (JsonObject)l).FirstOrDefault(l => Alliances.Int(l["id"]) == r.Int("id"))
                ?? throw new Refusal(NoSuchMessage, "no such message");
            switch (r["_ac"]) {
                case "list":
                    break;
                case "post":
                    if (string.IsNullOrWhiteSpace(r["message"]))
                        throw new Refusal(Alliances.Unknown, "the message is empty");
                    lines.Add(new JsonObject { ["id"] = Alliances.NextId(wall), ["type"] = 1, ["userId"] = Alliances.Id(player), ["message"] = r["message"], ["time"] = Now });
                    while (lines.Count > KeptWallLines)
                        lines.Remove(lines.First(l => Alliances.Int(l["type"]) != 2));
                    break;
                case "edit": {
                    JsonObject line = Line();
                    if (!CanEdit(alliance, player, line))
                        throw new Refusal(Alliances.NotAllowed, "only the leaders edit the notice board");
                    line["message"] = r["message"] ?? "";
                    line["time"] = Now;
                    break;
                }
                case "delete": {
                    JsonObject line = Line();
                    if (!CanDelete(alliance, player, line))
                        throw new Refusal(Alliances.NotAllowed, "the message is not the sender's to delete");
                    lines.Remove(line);
                    break;
                }
                default:
                    throw new Refusal(Alliances.Unknown, "unknown action");
            }
            return new JsonObject { ["lines"] = WallLines(r.State, alliance, player) };
        }
    }
}
