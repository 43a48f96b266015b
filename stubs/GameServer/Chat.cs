// Part of the stand-in for the game's server (not the real server): the chat that the client polls
// over HTTP, in channels 1 global, 2 alliance, 3 whisper, 4 alliance help requests and
// 5 alliance officers.
//
// state["chat"] = { "nextId", "lines": [ { "id", "channel", "time", "fromId", "fromName",
//   "allianceId", "allianceName", "toId", "toName", "message", "addition" } ] }; a help request
// line holds instead the named fields that the client reads (fromUserId, fromCityName, gold, ...).
// The newest lines are kept. Reported users: state["chatReports"] = { "nextId", "reports" }.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class ChatRoom {
        public const int GlobalChannel = 1, AllianceChannel = 2, WhisperChannel = 3, HelpChannel = 4, OfficerChannel = 5;
        const int KeptLines = 500;
        // A player who has not polled yet (newest id -1) gets the last lines of each channel.
        const int FirstLines = 20;

        static JsonArray Lines(JsonObject state) {
            JsonObject chat = Alliances.Obj(state, "chat");
            if (chat["lines"] is not JsonArray lines)
                chat["lines"] = lines = new JsonArray();
            return lines;
        }

        // Keeps the line with the next id and the time; returns the id.
        public static int Add(JsonObject state, JsonObject line) {
            int id = Alliances.NextId(Alliances.Obj(state, "chat"));
            line["id"] = id;
            line["time"] ??= Alliances.Now;
            JsonArray lines = Lines(state);
            lines.Add(line);
            while (lines.Count > KeptLines)
                lines.RemoveAt(0);
            return id;
        }

        static bool IsOfficer(int officerType) => officerType >= 1 && officerType <= 5;

        static bool Visible(JsonObject line, int channel, JsonObject player, JsonObject alliance) {
            switch (channel) {
                case GlobalChannel: return true;
                case WhisperChannel: return Alliances.Int(line["toId"]) == Alliances.Id(player);
                case OfficerChannel:
                    return alliance != null && Alliances.Int(line["allianceId"]) == Alliances.AllianceId(alliance)
                        && IsOfficer(Alliances.OfficerType(alliance, player));
                default: return alliance != null && Alliances.Int(line["allianceId"]) == Alliances.AllianceId(alliance);
            }
        }

        static int From(JsonObject line) => Alliances.Int(line["fromId"] ?? line["fromUserId"]);

        // A chat line as the client reads it, by position, every value as text.
        static JsonArray Item(JsonObject line) {
            string S(string k) => Alliances.Str(line[k]) ?? "";
            return new JsonArray(S("fromName"), S("toName"), S("addition"), S("message"), S("fromId"), "0", S("id"), S("time"),
                S("allianceId"), S("allianceName"), "", "", "", "");
        }

        static JsonObject Officers(JsonObject alliance) {
            var officers = new JsonObject();
            if (alliance != null)
                foreach (var m in Alliances.Members(alliance))
                    officers[m.Key] = Alliances.Int(m.Value?["officerType"]);
            return officers;
        }

        // "c1", "c2", "c3", "c5": the newest id the client has of those channels (-1 at first). The
        // client does not send the help channel's, so the server keeps it for the player.
        [Php("getChat")]
        static JsonObject GetChat(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Of(r.State, player);
            int me = Alliances.Id(player);
            var lines = Lines(r.State).Select(l => (JsonObject)l).ToList();
            var newChats = new JsonObject();
            var newests = new JsonObject();
            var userInfo = new JsonObject();
            for (int channel = GlobalChannel; channel <= OfficerChannel; channel++) {
                long last = channel == HelpChannel
                    ? (player["chatSeen"]?["c4"] == null ? -1 : Alliances.Long(player["chatSeen"]["c4"]))
                    : (long.TryParse(r["c" + channel], out long c) ? c : -1);
                int ch = channel;
                var visible = lines.Where(l => Alliances.Int(l["channel"]) == ch && Visible(l, ch, player, alliance)).ToList();
                var fresh = last < 0 ? visible.Skip(Math.Max(0, visible.Count - FirstLines)) : visible.Where(l => Alliances.Long(l["id"]) > last);
                var items = new JsonArray();
                foreach (JsonObject line in fresh.Where(l => From(l) != me)) {
                    if (channel == HelpChannel) {
                        var item = (JsonObject)line.DeepClone();
                        item["id"] = Alliances.Str(line["id"]);
                        items.Add(item);
                    } else {
                        items.Add(Item(line));
                        JsonObject sender = Alliances.Player(r.State, From(line));
                        if (sender != null)
                            userInfo["u" + From(line)] = new JsonObject { ["r"] = Alliances.Race(sender) };
                    }
                }
                newChats[channel.ToString()] = items;
                newests[channel.ToString()] = visible.Count > 0 ? Math.Max(last, visible.Max(l => Alliances.Long(l["id"]))) : Math.Max(last, 0);
            }
            Alliances.Obj(player, "chatSeen")["c4"] = Alliances.Long(newests["4"]);
            var data = new JsonObject {
                ["newChats"] = newChats, ["nextNewests"] = newests, ["userInfo"] = userInfo, ["allianceOfficer"] = Officers(alliance),
            };
            // Help that members gave on the player's buildings and research since the last poll.
            if (player["helpReceived"] is JsonObject help && help.Count > 0) {
                data["helpObj"] = help.DeepClone();
                player.Remove("helpReceived");
            }
            return new JsonObject { ["data"] = data, ["resmicrotime"] = Alliances.Now };
        }

        // "chatType", "message", "to" (the whispered player's name) and "addition".
        [Php("sendChat")]
        static JsonObject SendChat(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject alliance = Alliances.Of(r.State, player);
            int channel = r.Int("chatType");
            string message = r["message"] ?? "";
            if (message.Length == 0)
                throw new Refusal(Alliances.Unknown, "the message is empty");
            var line = new JsonObject {
                ["channel"] = channel, ["fromId"] = Alliances.Id(player), ["fromName"] = Alliances.Name(player),
                ["allianceId"] = alliance == null ? 0 : Alliances.AllianceId(alliance),
                ["allianceName"] = alliance == null ? "" : Alliances.Str(alliance["name"]),
                ["message"] = message, ["addition"] = r["addition"] ?? "",
            };
            var data = new JsonObject();
            var answer = new JsonObject { ["data"] = data };
            switch (channel) {
                case WhisperChannel:
                    // An unknown name answers recipientId 0, which the client shows as "no such user".
                    JsonObject to = Alliances.ByName(r.State, r["to"]);
                    data["recipientId"] = to == null ? 0 : Alliances.Id(to);
                    if (to == null)
                        return answer;
                    line["toId"] = Alliances.Id(to);
                    line["toName"] = Alliances.Name(to);
                    break;
                case AllianceChannel:
                case OfficerChannel:
                    if (alliance == null)
                        throw new Refusal(Alliances.NoAlliance, "not in an alliance");
                    if (channel == OfficerChannel && !IsOfficer(Alliances.OfficerType(alliance, player)))
                        throw new Refusal(Alliances.NotAllowed, "only officers speak here");
                    answer["allianceOfficer"] = Officers(alliance);
                    break;
                case GlobalChannel:
                    break;
                default:
                    throw new Refusal(Alliances.Unknown, "no such chat channel");
            }
            data["chatId"] = Add(r.State, line);
            return answer;
        }

        // The whispers "userId" sent the player after "lastChatId".
        [Php("getOne2OneChat")]
        static JsonObject GetOne2OneChat(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject other = Alliances.Player(r.State, r.Int("userId")) ?? throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            long after = Alliances.Long(r, "lastChatId");
            var data = new JsonObject();
            foreach (JsonObject line in Lines(r.State).Select(l => (JsonObject)l)
                     .Where(l => Alliances.Int(l["channel"]) == WhisperChannel && From(l) == Alliances.Id(other)
                              && Alliances.Int(l["toId"]) == Alliances.Id(player) && Alliances.Long(l["id"]) > after))
                data[Alliances.Str(line["id"])] = new JsonObject { ["0"] = Alliances.Str(line["message"]), ["1"] = Alliances.Long(line["time"]) };
            JsonObject otherAlliance = Alliances.Of(r.State, other);
            return new JsonObject {
                ["data"] = data, ["displayName"] = Alliances.Name(other),
                ["allianceName"] = otherAlliance == null ? "" : Alliances.Str(otherAlliance["name"]),
            };
        }

        // A player reports "userId" for the chat line "chatId" of "chatType"; the reports are kept
        // for whoever looks after the game.
        [Php("reportUser")]
        static JsonObject ReportUser(Request r) {
            JsonObject player = Players.Require(r);
            if (Alliances.Player(r.State, r.Int("userId")) == null)
                throw new Refusal(Alliances.NoSuchPlayer, "no such player");
            JsonObject line = Lines(r.State).Select(l => (JsonObject)l).FirstOrDefault(l => Alliances.Long(l["id"]) == Alliances.Long(r, "chatId"));
            JsonObject reports = Alliances.Obj(r.State, "chatReports");
            Alliances.Obj(reports, "reports")[Alliances.NextId(reports).ToString()] = new JsonObject {
                ["reporterId"] = Alliances.Id(player), ["userId"] = r.Int("userId"), ["chatType"] = r.Int("chatType"),
                ["chatId"] = Alliances.Long(r, "chatId"), ["message"] = line == null ? null : Alliances.Str(line["message"]),
                ["time"] = Alliances.Now,
            };
            return new JsonObject();
        }
    }
}
