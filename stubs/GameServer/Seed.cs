// Stand-in for the game's server: a new player's seed, the tree that the client reads at start
// (getSeed.php) and that the handlers change as the player plays. The seed is made of parts: each
// file of handlers declares the keys of its domain in static methods marked [SeedPart]
// ("static void Name(JsonObject seed, JsonObject player)"). The parts of this file come first
// (the player and the cities, which later parts read), then the others in the order of their
// class and method names. Values are kept as the client reads them: arrays as objects keyed
// "a0", "a1"... (the client reads Global.ap + index).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace GameServer {
    /// <summary>Marks a static method (JsonObject seed, JsonObject player) that adds its keys to a new player's seed.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SeedPartAttribute : Attribute { }

    public static class Seed {
        // The days of beginner protection (serverSetting "beginner_protection_days").
        public const int BeginnerProtectionDays = 7;

        /// <summary>The seed of a new player in the player's world ("worldid") with the player's race ("race").</summary>
        public static JsonObject New(JsonObject player) {
            var seed = new JsonObject();
            foreach (MethodInfo part in Parts())
                part.Invoke(null, new object[] { seed, player });
            return seed;
        }

        static IEnumerable<MethodInfo> Parts() =>
            typeof(Seed).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(SeedPartAttribute)))
                .OrderBy(m => m.DeclaringType == typeof(Seed) ? 0 : 1)
                .ThenBy(m => m.DeclaringType.FullName, StringComparer.Ordinal)
                .ThenBy(m => m.MetadataToken);

        /// <summary>A list as the client reads it: an object keyed "a0", "a1"...</summary>
        public static JsonObject Arr(params JsonNode[] items) {
            var list = new JsonObject();
            for (int i = 0; i < items.Length; i++)
                list["a" + i] = items[i];
            return list;
        }

        /// <summary>The name a new player has until it is changed.</summary>
        public static string DefaultName(JsonObject player) => "Player" + player["tvuid"];

        /// <summary>
        /// The player as the start-up reads it ("player", and the player's own entry in "players"):
        /// level 1, no might, no gems, no alliance, under beginner protection (war status 2), in a
        /// world that is not a test world (signup.php marks the seed of a test world).
        /// </summary>
        [SeedPart]
        static void PlayerInfo(JsonObject seed, JsonObject player) {
            long now = Server.Now;
            string name = DefaultName(player);
            seed["player"] = new JsonObject {
                ["name"] = name, ["displayName"] = name, ["title"] = 1, ["might"] = 0,
                ["gems"] = "0", ["worldGems"] = "0", ["totalGems"] = 0, ["allianceId"] = 0,
                ["inTestWorld"] = false,
                ["datejoinUnixTime"] = now, ["warStatus"] = 2, ["officerType"] = 0,
                ["beginnerProtectionExpireUnixTime"] = now + BeginnerProtectionDays * 86400L, ["truceExpireUnixTime"] = 0,
            };
            seed["players"] = new JsonObject { ["u" + player["tvuid"]] = new JsonObject { ["n"] = name } };
            // The stand-in has no table of levels: the next level takes 100 xp per level.
            seed["xp"] = new JsonObject { ["lvl"] = "1", ["xp"] = "0", ["nextlvlxp"] = "100" };
            // The gear system's switches (GearSysControllerImpl): the gear, its reports, mounts, feeding, strengthening and jewels are on.
            seed["serverSetting"] = new JsonObject { ["beginner_protection_days"] = BeginnerProtectionDays, ["gearMainControl"] = 1, ["gearReportControl"] = 1,
                ["gearMountControl"] = 1, ["gearEnhanceControl"] = 1, ["gearUpgradeControl"] = 1, ["jewelEmbedControl"] = 1 };
            // The mounts' switch (MountManager): on, so the stables open their own menu.
            seed["mountSwitch"] = 1;
            seed["castar"] = new JsonObject {
                ["castarSwitch"] = 0, ["castarValue"] = 0, ["protectTime"] = 0, ["refreshTime"] = 0, ["refreshPrice"] = 0, ["cap"] = 0,
            };
            // The offers running for the player (none) and whether the player has paid (0: never).
            seed["activity"] = new JsonObject { ["payingStatus"] = 0 };
            // "s2" set: alliance invitations are blocked.
            seed["playerSettings"] = new JsonObject { ["s2"] = 0 };
        }

        /// <summary>
        /// The player's first city ("cities": {"a0": [id, name, x, y, province, -, order]}), on a
        /// tile of its own: the n-th player gets the n-th tile of a grid of 20-tile steps over the
        /// 800 x 800 map; the provinces are a 4 x 4 grid of 200-tile squares. The city's buildings,
        /// resources and queues are the city's part (they fill every city of this list).
        /// </summary>
        [SeedPart]
        static void Cities(JsonObject seed, JsonObject player) {
            int n = Math.Max(0, (int)player["tvuid"] - 1001);
            int x = 1 + n * 20 % 800, y = 1 + n * 20 / 800 * 20 % 800;
            int province = 1 + (y - 1) / 200 * 4 + (x - 1) / 200;
            int cityId = (int)player["tvuid"] * 10 + 1;
            var city = Arr(cityId, "Capital", x, y, province.ToString());
            city["a6"] = 1;
            seed["cities"] = Arr(city);
        }
    }
}
