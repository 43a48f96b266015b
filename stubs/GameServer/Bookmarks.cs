// Part of the stand-in for the game's server (not the real server): the player's bookmarks of map
// tiles, player["bookmarks"] = { "nextId", "list": { "<bookmarkId>": { "bookmarkId", "name",
// "tileId", "xCoord", "yCoord", "isFavorite", "isFriendly", "isHostile" } } }, values as text as
// the client reads them; "listed" while the client holds the list it was sent since its seed.
//
// The map is 800 by 800 tiles (x and y from 1, as the map view draws it); a tile's id is the one
// the map's tiles carry (WorldMap.TileId): tileId = (x - 1) + 800 * (y - 1).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class Bookmarks {
        public const int MapSize = 800;
        const int NoSuchBookmark = 9118, AlreadyBookmarked = 405;

        public static (int x, int y) Coords(long tileId) => ((int)(tileId % MapSize) + 1, (int)(tileId / MapSize) + 1);

        static JsonObject List(JsonObject player) => Alliances.Obj(Alliances.Obj(player, "bookmarks"), "list");

        [Php("bookmarkInfo")]
        static JsonObject BookmarkInfo(Request r) {
            Alliances.Obj(Players.Require(r), "bookmarks")["listed"] = true;
            return new JsonObject { ["bookmarkInfo"] = new JsonArray(List(Players.Require(r)).Select(b => b.Value.DeepClone()).ToArray()) };
        }

        // "tileIds", "names" and "types" (favorite, friendly, hostile for each tile), joined by
        // commas: a tile already bookmarked takes the new name and flags (the list's edit, which
        // only a client holding the list makes), another one is added. A client without the list
        // makes new bookmarks only: one on a bookmarked tile is refused.
        // "bid" is the id of the last bookmark added or changed.
        [Php("setBookmarkLocation")]
        static JsonObject SetBookmarkLocation(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject list = List(player);
            string[] tiles = (r["tileIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            string[] names = (r["names"] ?? "").Split(',');
            string[] types = (r["types"] ?? "").Split(',');
            if (tiles.Length == 0 || types.Length < tiles.Length * 3)
                throw new Refusal(Alliances.Unknown, "no tile to bookmark");
            int bid = 0;
            for (int i = 0; i < tiles.Length; i++) {
                if (!long.TryParse(tiles[i], out long tileId) || tileId < 0 || tileId >= (long)MapSize * MapSize)
                    throw new Refusal(Alliances.Unknown, "no such tile");
                JsonObject mark = list.Select(b => b.Value as JsonObject).FirstOrDefault(b => Alliances.Str(b?["tileId"]) == tileId.ToString());
                if (mark != null && Alliances.Obj(player, "bookmarks")["listed"] == null)
                    throw new Refusal(AlreadyBookmarked, "tile already bookmarked");
                if (mark == null) {
                    int id = Alliances.NextId(Alliances.Obj(player, "bookmarks"));
                    var (x, y) = Coords(tileId);
                    mark = new JsonObject { ["bookmarkId"] = id.ToString(), ["tileId"] = tileId.ToString(), ["xCoord"] = x.ToString(), ["yCoord"] = y.ToString() };
                    list[id.ToString()] = mark;
                }
                mark["name"] = i < names.Length ? names[i] : "";
                mark["isFavorite"] = types[i * 3] == "1" ? "1" : "0";
                mark["isFriendly"] = types[i * 3 + 1] == "1" ? "1" : "0";
                mark["isHostile"] = types[i * 3 + 2] == "1" ? "1" : "0";
                bid = Alliances.Int(mark["bookmarkId"]);
            }
            return new JsonObject { ["bid"] = bid };
        }

        // "bookmarkIds" joined by commas.
        [Php("delBookmark")]
        static JsonObject DelBookmark(Request r) {
            JsonObject list = List(Players.Require(r));
            string[] ids = (r["bookmarkIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0 || ids.Any(id => list[id] == null))
                throw new Refusal(NoSuchBookmark, "no such bookmark");
            foreach (string id in ids)
                list.Remove(id);
            return new JsonObject();
        }
    }
}
