// Stand-in for the game's server: the world boss events of the event center (eventType 15, set up
// in state["events"] like the others, see Events.cs). The event's detail and ranking carry what
// the world boss screen reads: "config" (the cheer's gems "mithrilcost", an extra attack's
// "price", the player's attacks "freeattack" as "left:free a day", the cheer's items
// "itemidcount" as "itemId:count", the wheel's bonuses "buff" {"1": [type, percent]...} and the
// one in force "activatedbuff", -1 for none) and "ranking" (ranks by damage with each rank's rewards, the
// player's own). The event's own "config" may set itemidcount (else the stand-in's: one of DefaultCheerItem)
// and buff; the rest is the player's
// (Marches.WorldBoss) and the damage board (state["worldBossEvents"]).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class WorldBossEvents {
        public const int EventType = 15;
        const int PageSize = 100; // the client's board pages what it gets itself, five a page, up to 100 ranks
        const int DefaultCheerItem = 599; // the gamble token of the shipped item list, which the shop sells

        public static bool Is(JsonObject e) => Num(e["eventType"]) == EventType;

        static JsonObject Event(JsonObject state, int eventId) => state["events"]?[eventId.ToString()] as JsonObject;

        /// <summary>The item and count a cheer without gems takes: the event's, else one DefaultCheerItem.</summary>
        public static (int itemId, int count) CheerItem(JsonObject state, int eventId) {
            string[] parts = (Event(state, eventId)?["config"]?["itemidcount"]?.ToString() ?? "").Split(':');
            return parts.Length == 2 && int.TryParse(parts[0], out int id) && int.TryParse(parts[1], out int n) ? (id, n) : (DefaultCheerItem, 1);
        }

        /// <summary>The wheel's bonuses: the event's own, or the stand-in's (types 1-4 in turn, 5% to 20%).</summary>
        static JsonObject Buffs(JsonObject e) {
            if (e["config"]?["buff"] is JsonObject own)
                return (JsonObject)own.DeepClone();
            var buffs = new JsonObject();
            for (int i = 1; i <= Marches.WheelSlots; i++)
                buffs[i.ToString()] = Seed.Arr((i - 1) % 4 + 1, 5 * ((i + 1) / 2));
            return buffs;
        }

        static List<KeyValuePair<string, long>> Board(JsonObject state, int eventId) =>
            Obj(Obj(Obj(state, "worldBossEvents"), eventId.ToString()), "damage")
                .Select(d => new KeyValuePair<string, long>(d.Key, Num(d.Value))).OrderByDescending(d => d.Value).ToList();

        static string NameOf(JsonObject state, string uid) =>
            Players.All(state)[uid] is JsonObject p ? Seed(p)["player"]?["name"]?.ToString() ?? "" : "";

        /// <summary>A page of the ranking: {page, total, ranks: [{rank, name, score, serverName, reward: [{id, num}], glory}]}.</summary>
        public static JsonObject Ranking(JsonObject state, JsonObject e, int page) {
            var board = Board(state, (int)Num(e["eventId"]));
            int pages = Math.Max(1, (board.Count + PageSize - 1) / PageSize);
            page = Math.Clamp(page, 1, pages);
            var rows = board.Skip((page - 1) * PageSize).Take(PageSize).Select((d, i) => {
                int rank = (page - 1) * PageSize + i + 1;
                var row = new JsonObject { ["rank"] = rank.ToString(), ["name"] = NameOf(state, d.Key), ["score"] = d.Value, ["serverName"] = "" };
                Events.RowPrize(row, e, rank);
                return (JsonNode)row;
            });
            return new JsonObject { ["page"] = page, ["total"] = pages, ["ranks"] = Seed.Arr(rows.ToArray()) };
        }

        /// <summary>Adds the player's config and the first page of the ranking to the event's view.</summary>
        public static void Detail(JsonObject view, JsonObject e, JsonObject player, JsonObject state) {
            int eventId = (int)Num(e["eventId"]);
            JsonObject wb = Marches.WorldBoss(player, eventId);
            long left = Math.Max(0, Marches.WorldBossFreeAttacks - Num(wb["attacks"])) + Num(wb["bought"]);
            var (itemId, count) = CheerItem(state, eventId);
            view["config"] = new JsonObject {
                ["mithrilcost"] = Marches.CheerGems, ["price"] = Marches.ChanceGems,
                ["freeattack"] = left + ":" + Marches.WorldBossFreeAttacks, ["itemidcount"] = itemId + ":" + count,
                ["buff"] = Buffs(e), ["activatedbuff"] = wb["activatedbuff"]?.DeepClone() ?? -1,
            };
            JsonObject ranking = Ranking(state, e, 1);
            string me = Num(player["tvuid"]).ToString();
            var board = Board(state, eventId);
            int rank = board.FindIndex(d => d.Key == me) + 1;
            ranking["myScore"] = new JsonObject {
                ["name"] = Seed(player)["player"]?["name"]?.ToString() ?? "", ["score"] = rank > 0 ? board[rank - 1].Value : 0,
                ["rank"] = rank > 0 ? rank.ToString() : "",
            };
            view["ranking"] = ranking;
        }
    }
}
