// Part of the stand-in for the game's server (not the real server): mail between players and the
// march reports. The device keeps what it downloaded; the server sends what is newer than the
// newest id the device holds of each box.
//
// state["mail"] = { "nextId", "messages": [ { "messageId", "fromUserId", "toUserId", "subject",
//   "body", "unixTime", "messageType" (0 mail, 1 invitation), "isSys" (1 system mail) } ] }
// state["reports"] = { "nextId", "list": [ march reports, written where marches end, with the
//   fields the client reads: "marchReportId", "reportUnixTime", "marchType", "marchTypeState",
//   "side0PlayerId"/"side1PlayerId" (defender/attacker), "side0AllianceId", "side1AllianceId",
//   "side0CityId", "side1CityId", "side0XCoord", "side0YCoord", "side1XCoord", "side1YCoord",
//   "side0TileType", "side0TileLevel", "might", "boxContent" ] }
// The seed's newMailCount and newReportCount count what a player has not downloaded yet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class Mail {
        static JsonArray List(JsonObject state, string holder, string key) {
            JsonObject h = Alliances.Obj(state, holder);
            if (h[key] is not JsonArray list)
                h[key] = list = new JsonArray();
            return list;
        }

        static void Count(JsonObject player, string key, long value) =>
            Alliances.Seed(player)[key] = value < 0 ? 0 : value;

        // A mail from one player to another.
        [Php("send")]
        static JsonObject Send(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject to = Alliances.ByName(r.State, r["to"]) ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            int id = Alliances.NextId(Alliances.Obj(r.State, "mail"));
            JsonObject alliance = Alliances.Of(r.State, player);
            List(r.State, "mail", "messages").Add(new JsonObject {
                ["messageId"] = id, ["fromUserId"] = Alliances.Id(player), ["toUserId"] = Alliances.Id(to),
                ["subject"] = r["subject"] ?? "", ["body"] = r["message"] ?? "", ["unixTime"] = Alliances.Now,
                ["messageType"] = 0, ["isSys"] = 0, ["fromAllianceId"] = alliance == null ? 0 : Alliances.AllianceId(alliance),
            });
            Count(to, "newMailCount", Alliances.Long(Alliances.Seed(to)["newMailCount"]) + 1);
            return new JsonObject { ["messageId"] = id };
        }

        // The mail of "box" (inbox, sysbox or outbox) newer than "maxId", as the message list reads it.
        [Php("newShowList")]
        static JsonObject NewShowList(Request r) {
            JsonObject player = Players.Require(r);
            int me = Alliances.Id(player);
            string box = r["box"];
            long maxId = Alliances.Long(r, "maxId");
            var messages = new JsonObject();
            foreach (JsonObject m in List(r.State, "mail", "messages").Select(n => (JsonObject)n)) {
                bool sys = Alliances.Int(m["isSys"]) == 1;
                bool mine = box == "outbox" ? !sys && Alliances.Int(m["fromUserId"]) == me
                          : Alliances.Int(m["toUserId"]) == me && sys == (box == "sysbox");
                if (!mine || Alliances.Long(m["messageId"]) <= maxId)
                    continue;
                JsonObject other = Alliances.Player(r.State, Alliances.Int(m[box == "outbox" ? "toUserId" : "fromUserId"]));
                messages["m" + Alliances.Long(m["messageId"])] = new JsonObject {
                    ["messageId"] = Alliances.Str(m["messageId"]), ["fromUserId"] = Alliances.Str(m["fromUserId"]),
                    ["toUserId"] = Alliances.Str(m["toUserId"]), ["displayName"] = sys || other == null ? "System" : Alliances.Name(other),
                    ["subject"] = Alliances.Str(m["subject"]), ["unixTime"] = Alliances.Long(m["unixTime"]),
                    ["messageType"] = Alliances.Int(m["messageType"]), ["fromAllianceId"] = Alliances.Int(m["fromAllianceId"]),
                    ["boxContent"] = new JsonObject { ["messageBody"] = Alliances.Str(m["body"]), ["isInvitation"] = Alliances.Int(m["messageType"]) == 1 ? 1 : 0 },
                };
            }
            if (box != "outbox")
                Count(player, "newMailCount", 0);
            return new JsonObject { ["message"] = messages };
        }

        // The names of the players, alliances and cities that the reports name, keyed as the client
        // looks them up: p<id> and r<id> (race), a<id>, c<id>.
        static JsonObject WithNames(JsonObject state, IEnumerable<JsonObject> reports) {
            var arReports = new JsonObject();
            var players = new JsonObject();
            var alliances = new JsonObject();
            var cities = new JsonObject();
            foreach (JsonObject report in reports) {
                arReports["r" + Alliances.Long(report["marchReportId"])] = report.DeepClone();
                for (int side = 0; side <= 1; side++) {
                    JsonObject p = Alliances.Player(state, Alliances.Int(report["side" + side + "PlayerId"]));
                    if (p != null) {
                        players["p" + Alliances.Id(p)] = Alliances.Name(p);
                        players["r" + Alliances.Id(p)] = Alliances.Race(p);
                        JsonObject city = Alliances.City(p, Alliances.Int(report["side" + side + "CityId"]));
                        if (city != null)
                            cities["c" + Alliances.Int(city["a0"])] = Alliances.Str(city["a1"]);
                    }
                    JsonObject a = Alliances.Get(state, Alliances.Int(report["side" + side + "AllianceId"]));
                    if (a != null)
                        alliances["a" + Alliances.AllianceId(a)] = Alliances.Str(a["name"]);
                }
            }
            return new JsonObject { ["arReports"] = arReports, ["arPlayerNames"] = players, ["arAllianceNames"] = alliances, ["arCityNames"] = cities };
        }

        static bool Involves(JsonObject report, int tvuid) =>
            Alliances.Int(report["side0PlayerId"]) == tvuid || Alliances.Int(report["side1PlayerId"]) == tvuid;

        // A march report (a fight or a scout of Marches): its id and time.
        internal static void Report(JsonObject state, JsonObject report) {
            report["marchReportId"] = Alliances.NextId(Alliances.Obj(state, "reports"));
            report["reportUnixTime"] = Alliances.Now;
            List(state, "reports", "list").Add(report);
        }

        // The player's march reports newer than "maxId".
        [Php("newShowMarchReportsList")]
        static JsonObject NewShowMarchReportsList(Request r) {
            JsonObject player = Players.Require(r);
            long maxId = Alliances.Long(r, "maxId");
            var reports = List(r.State, "reports", "list").Select(n => (JsonObject)n)
                .Where(rep => Involves(rep, Alliances.Id(player)) && Alliances.Long(rep["marchReportId"]) > maxId).ToList();
            Count(player, "newReportCount", 0);
            return WithNames(r.State, reports);
        }

        const int PageSize = 10;

        // One page ("pageNo") of reports, newest first: group "a" the reports of the player's
        // alliance, else the player's own; "filterType" keeps one march type.
        [Php("listReports")]
        static JsonObject ListReports(Request r) {
            JsonObject player = Players.Require(r);
            IEnumerable<JsonObject> reports = List(r.State, "reports", "list").Select(n => (JsonObject)n);
            if (r["group"] == "a") {
                int aid = Alliances.AllianceId(Alliances.Require(r));
                reports = reports.Where(rep => Alliances.Int(rep["side0AllianceId"]) == aid || Alliances.Int(rep["side1AllianceId"]) == aid);
            } else
                reports = reports.Where(rep => Involves(rep, Alliances.Id(player)));
            if (r.Int("filterType") > 0)
                reports = reports.Where(rep => Alliances.Int(rep["marchType"]) == r.Int("filterType"));
            var all = reports.OrderByDescending(rep => Alliances.Long(rep["marchReportId"])).ToList();
            int page = Math.Max(1, r.Int("pageNo"));
            return WithNames(r.State, all.Skip((page - 1) * PageSize).Take(PageSize));
        }
    }
}
