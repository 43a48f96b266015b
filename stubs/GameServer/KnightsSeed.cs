// Stand-in for the game's server: the reading and writing of a player's state that the handlers of
// knights, gear, the campaign and marches share (seed values, items, gems, gold, knights, cities).
// Seed values are kept as the client reads them: numbers or numeric strings, arrays as objects
// keyed "a0", "a1"...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class KnightsSeed {
        // Refusal codes of these handlers.
        public const int NoSuchThing = 2, NotEnoughItems = 5, NotAllowed = 6, NoEnergy = 7;

        public static long Now() => Server.Now;

        /// <summary>The child object under key, made empty where missing.</summary>
        public static JsonObject Obj(JsonObject parent, string key) {
            if (parent[key] is not JsonObject o)
                parent[key] = o = new JsonObject();
            return o;
        }

        /// <summary>A number held as a number, a numeric string or a bool; 0 for anything else.</summary>
        public static long Num(JsonNode n) {
            if (n is not JsonValue v) return 0;
            switch (v.GetValueKind()) {
                case JsonValueKind.Number:
                case JsonValueKind.String:
                    string text = v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
                    return long.TryParse(text, out long l) ? l
                        : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (long)d : 0;
                case JsonValueKind.True: return 1;
                default: return 0;
            }
        }

        public static JsonObject Seed(JsonObject player) => Obj(player, "seed");

        /// <summary>The ids of the player's cities, in the seed's order ("cities": {"a0": {"a0": id, ...}}).</summary>
        public static List<int> CityIds(JsonObject seed) {
            var ids = new List<int>();
            if (seed["cities"] is JsonObject cities)
                for (int i = 0; cities["a" + i] is JsonObject city; i++)
                    ids.Add((int)Num(city["a0"]));
            return ids;
        }

        /// <summary>The city named by the request's field, else the player's first city.</summary>
        public static int City(Request r, JsonObject seed, string field = "cid") {
            int cid = r.Int(field);
            if (cid != 0) return cid;
            List<int> ids = CityIds(seed);
            return ids.Count > 0 ? ids[0] : 0;
        }

        /// <summary>The place of the city among the player's cities, from 1.</summary>
        public static int CityOrder(JsonObject seed, int cityId) => CityIds(seed).IndexOf(cityId) + 1;

        public static long Items(JsonObject seed, int itemId) => Num(Obj(seed, "items")["i" + itemId]);

        public static void AddItems(JsonObject seed, int itemId, long count) {
            if (Items(seed, itemId) + count == 0) Obj(seed, "items").Remove("i" + itemId);
            else Obj(seed, "items")["i" + itemId] = Items(seed, itemId) + count;
        }

        /// <summary>Takes count of the item, refusing where the player has fewer.</summary>
        public static void TakeItems(JsonObject seed, int itemId, long count) {
            if (Items(seed, itemId) < count)
                throw new Refusal(NotEnoughItems, "not enough of item " + itemId);
            AddItems(seed, itemId, -count);
        }

        /// <summary>Uses one of the item where the player has it, else buys it for the gems the client
        /// read from the item list (the server keeps no prices). Returns the gems spent.</summary>
        public static long UseItemOrGems(JsonObject seed, int itemId, long gems) {
            if (Items(seed, itemId) > 0) {
                AddItems(seed, itemId, -1);
                return 0;
            }
            if (gems <= 0)
                throw new Refusal(NotEnoughItems, "no item " + itemId);
            GameServer.City.SpendGems(seed, gems);
            return gems;
        }

        /// <summary>The city's gold ("citystats": {"city&lt;id&gt;": {"gold": {"a0": amount}}}).</summary>
        public static long AddGold(JsonObject seed, int cityId, long amount) {
            JsonObject gold = Obj(Obj(Obj(seed, "citystats"), "city" + cityId), "gold");
            long now = Num(gold["a0"]) + amount;
            gold["a0"] = now;
            return now;
        }

        /// <summary>The city's knights ("knights": {"city&lt;id&gt;": {"knt&lt;id&gt;": {...}}}).</summary>
        public static JsonObject CityKnights(JsonObject seed, int cityId) => Obj(Obj(seed, "knights"), "city" + cityId);

        /// <summary>The knight, in the named city or any city; refuses where there is none.</summary>
        public static JsonObject Knight(JsonObject seed, int cityId, int knightId) {
            if (seed["knights"]?["city" + cityId]?["knt" + knightId] is JsonObject k)
                return k;
            foreach (var city in Obj(seed, "knights"))
                if (city.Value is JsonObject c && c["knt" + knightId] is JsonObject other)
                    return other;
            throw new Refusal(NoSuchThing, "no knight " + knightId);
        }

        /// <summary>Total experience a knight needs for a level: level L takes L*20 more than L-1
        /// (the curve the client's calcExpLvl reads).</summary>
        public static long ExpForLevel(long level) => 10 * level * (level - 1);

        /// <summary>Adds experience and raises the level as far as it reaches (capped at the seed's
        /// knightMaxLevel where there is one).</summary>
        public static void AddKnightExp(JsonObject seed, JsonObject knight, long exp) {
            long total = Num(knight["experience"]) + exp;
            long level = Math.Max(1, Num(knight["knightLevel"]));
            long max = Num(seed["knightMaxLevel"]);
            while ((max <= 0 || level < max) && total >= ExpForLevel(level + 1))
                level++;
            knight["experience"] = total;
            knight["knightLevel"] = level;
        }

        /// <summary>A list kept as an object keyed "a0", "a1"... from the values.</summary>
        public static JsonObject List(IEnumerable<JsonNode> values) {
            var o = new JsonObject();
            int i = 0;
            foreach (JsonNode v in values)
                o["a" + i++] = v;
            return o;
        }

        /// <summary>The next id of a kind, counted in the player's state.</summary>
        public static int NextId(JsonObject player, string kind) {
            JsonObject ids = Obj(player, "nextIds");
            int id = (int)Num(ids[kind]) + 1;
            ids[kind] = id;
            return id;
        }

        public static IEnumerable<int> IdList(string text) =>
            (text ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s.Trim(), out int v) ? v : 0);
    }
}
