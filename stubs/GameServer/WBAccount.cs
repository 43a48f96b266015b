// Stand-in for the game's server: signing in to a WB id made before (loginWBID.php). A WB id is
// made by registerWBID.php (Account.cs) and kept in the "wb_account" of the seed it was made in;
// signing in with its e-mail and password puts it into the player's seed as well.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class WBAccount {
        // The password is kept hashed as registerWBID.php keeps it.
        static string Hash(string password) => Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(password ?? string.Empty)));

        /// <summary>Every seed of every player: the world the player is in and the worlds left.</summary>
        static IEnumerable<JsonObject> AllSeeds(JsonObject state) =>
            Players.All(state).Select(p => p.Value as JsonObject).Where(p => p != null)
                .SelectMany(p => new[] { p["seed"] as JsonObject }
                    .Concat((p["worlds"] as JsonObject ?? new JsonObject()).Select(w => w.Value?["seed"] as JsonObject)))
                .Where(s => s != null);

        /// <summary>Signs the player in to the WB id of the e-mail (loginWBID.php): the id goes into the seed's "wb_account".</summary>
        [Php("loginWBID")]
        static JsonObject LoginWBID(Request r) {
            JsonObject seed = City.SeedOf(r);
            string email = (r["email"] ?? string.Empty).Trim();
            JsonObject account = AllSeeds(r.State).Select(s => s["wb_account"] as JsonObject)
                .FirstOrDefault(a => a != null && string.Equals(City.Text(a["email"]), email, StringComparison.OrdinalIgnoreCase)
                    && City.Text(a["password"]) == Hash(r["password"]))
                ?? throw new Refusal(Account.WrongLogin, "wrong e-mail or password");
            seed["wb_account"] = account.DeepClone();
            JsonObject shown = (JsonObject)account.DeepClone();
            shown.Remove("password");
            return new JsonObject { ["wb_account"] = shown };
        }
    }
}
