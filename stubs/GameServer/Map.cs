// Stand-in for the game's server: the world map's tiles (fetchMapTiles.php), asked by 5x5-tile
// blocks ("blocks": "bl_<x>_bt_<y>,...", x and y the block's first tile minus one). The map is
// 800 x 800 tiles, numbered tileId = (x-1) + 800*(y-1), in a 4 x 4 grid of provinces. A tile is
// a player's city (type 51, from the seeds' "cities"), a city's wild tile (from the seeds'
// "wilderness"), a mine (state["mines"], type 60) or else the stand-in's own wild land: its type
// (bog, grassland, lake, woods, hills, mountain, plain, or a barbarian camp) and level come from
// the tile's number, the same for every request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.KnightsSeed;

namespace GameServer {
    public static class WorldMap {
        public const int Size = 800, BlockSize = 5;
        public const int CityType = 51, MineType = 60;
        static readonly int[] WildTypes = { 0, 10, 11, 20, 30, 40, 50 };

        public static int TileId(long x, long y) => (int)((x - 1) + Size * (y - 1));

        static int Province(long x, long y) => (int)(1 + (y - 1) / 200 * 4 + (x - 1) / 200);

        static int CastleLevel(JsonObject seed, long cid) =>
            (int)((seed["buildings"]?["city" + cid] as JsonObject ?? new JsonObject())
                .Select(b => b.Value).Where(b => b != null && Num(b["a0"]) == 0).Select(b => Num(b["a1"])).DefaultIfEmpty(1).Max());

        static JsonObject Tile(long x, long y, int type, long level, long userId, long cityId, long allianceId) => new JsonObject {
            ["tileId"] = TileId(x, y).ToString(), ["tileType"] = type, ["tileLevel"] = level.ToString(),
            ["tileUserId"] = userId.ToString(), ["tileCityId"] = cityId.ToString(), ["tileAllianceId"] = allianceId.ToString(),
            ["tileProvinceId"] = Province(x, y).ToString(), ["xCoord"] = x.ToString(), ["yCoord"] = y.ToString(),
        };

        /// <summary>The stand-in's wild land: one tile in 16 is a barbarian camp, the others a wild type; levels 1 to 10.</summary>
        static JsonObject WildTile(long x, long y) {
            uint h = (uint)TileId(x, y) * 2654435761u;
            h ^= h >> 15;
            long level = 1 + (h >> 4) % 10;
            int type = (h & 15) == 0 ? CityType : WildTypes[(h >> 8) % WildTypes.Length];
            return Tile(x, y, type, level, 0, 0, 0);
        }

        /// <summary>The tiles the players hold, by tile id: cities and their wild tiles, with their owners.</summary>
        static Dictionary<int, (JsonObject tile, JsonObject owner)> HeldTiles(JsonObject state) {
            var held = new Dictionary<int, (JsonObject, JsonObject)>();
            foreach (var p in Players.All(state)) {
                if (p.Value is not JsonObject player || player["seed"] is not JsonObject seed) continue;
                long uid = Num(player["tvuid"]), aid = Num(seed["player"]?["allianceId"]);
                foreach (var c in seed["cities"] as JsonObject ?? new JsonObject()) {
                    if (c.Value is not JsonObject city) continue;
                    long cid = Num(city["a0"]), x = Num(city["a2"]), y = Num(city["a3"]);
                    JsonObject tile = Tile(x, y, CityType, CastleLevel(seed, cid), uid, cid, aid);
                    tile["cityName"] = city["a1"]?.ToString() ?? "";
                    held[TileId(x, y)] = (tile, player);
                }
                foreach (var w in seed["wilderness"] as JsonObject ?? new JsonObject()) {
                    long cid = long.TryParse(w.Key.Replace("city", ""), out long id) ? id : 0;
                    foreach (var t in w.Value as JsonObject ?? new JsonObject()) {
                        if (t.Value is not JsonObject wild) continue;
                        long x = Num(wild["xCoord"]), y = Num(wild["yCoord"]);
                        held[TileId(x, y)] = (Tile(x, y, (int)Num(wild["tileType"]), Num(wild["tileLevel"]), uid, cid, aid), player);
                    }
                }
            }
            return held;
        }

        /// <summary>The tile at x, y: a player's city or wild tile, else the wild land's.</summary>
        internal static JsonObject TileAt(JsonObject state, long x, long y) =>
            HeldTiles(state).TryGetValue(TileId(x, y), out var held) ? held.tile : WildTile(x, y);

        /// <summary>What the map shows of a tile's owner: name, level, might, race, alliance, war status.</summary>
        static JsonObject Owner(JsonObject player) {
            JsonObject seed = Seed(player);
            return new JsonObject {
                ["n"] = seed["player"]?["name"]?.ToString() ?? "", ["t"] = Num(seed["player"]?["title"]).ToString(),
                ["m"] = Num(seed["player"]?["might"]), ["r"] = Num(player["race"]), ["a"] = Num(seed["player"]?["allianceId"]),
                ["w"] = Num(seed["player"]?["warStatus"]),
            };
        }

        /// <summary>
        /// The tiles of the blocks: "data" by tile name "l_&lt;x&gt;_t_&lt;y&gt;", the players holding
        /// them in "userInfo" ("u&lt;id&gt;") and their alliances in "allianceInfo" ("a&lt;id&gt;").
        /// </summary>
        [Php("fetchMapTiles")]
        static JsonObject FetchMapTiles(Request r) {
            Players.Require(r);
            var held = HeldTiles(r.State);
            var mines = (r.State["mines"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .ToDictionary(m => TileId(Num(m["xCoord"]), Num(m["yCoord"])));
            var data = new JsonObject();
            var users = new JsonObject();
            var alliances = new JsonObject();
            foreach (string block in (r["blocks"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
                string[] parts = block.Split('_');
                if (parts.Length != 4 || !int.TryParse(parts[1], out int bx) || !int.TryParse(parts[3], out int by))
                    throw new Refusal(NoSuchThing, "no block " + block);
                for (int x = bx + 1; x <= Math.Min(Size, bx + BlockSize); x++)
                    for (int y = by + 1; y <= Math.Min(Size, by + BlockSize); y++) {
                        int tid = TileId(x, y);
                        JsonObject tile;
                        if (mines.TryGetValue(tid, out JsonObject mine)) {
                            tile = (JsonObject)mine.DeepClone();
                            tile["tileId"] = tid.ToString();
                            tile["tileType"] = MineType;
                        } else if (held.TryGetValue(tid, out var h)) {
                            tile = (JsonObject)h.tile.DeepClone();
                            users["u" + Num(h.owner["tvuid"])] = Owner(h.owner);
                            long aid = Num(Seed(h.owner)["player"]?["allianceId"]);
                            if (aid != 0 && Alliances.Get(r.State, (int)aid) is JsonObject alliance)
                                alliances["a" + aid] = new JsonObject { ["allianceName"] = Alliances.Str(alliance["name"]) ?? "" };
                        } else
                            tile = WildTile(x, y);
                        data["l_" + x + "_t_" + y] = tile;
                    }
            }
            return new JsonObject { ["data"] = data, ["userInfo"] = users, ["allianceInfo"] = alliances };
        }
    }
}
