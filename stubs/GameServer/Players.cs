// Stand-in for the game's server: the players it keeps in its state, found by the auth fields
// that every post carries ("tvuid" once the player has one, else "mobileid").
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer {
    public static class Players {
        public static JsonObject All(JsonObject state) {
            if (state["players"] is not JsonObject players)
                state["players"] = players = new JsonObject();
            return players;
        }

        public static JsonObject Find(JsonObject state, Dictionary<string, string> form) {
            JsonObject players = All(state);
            if (form.TryGetValue("tvuid", out string tvuid) && tvuid != "0" && players[tvuid ?? ""] is JsonObject byId)
                return byId;
            form.TryGetValue("mobileid", out string mobileId);
            return players.Select(p => p.Value as JsonObject).FirstOrDefault(p => mobileId != null && (string)p["mobileid"] == mobileId);
        }

        /// <summary>A new player for the device, with the next free id.</summary>
        public static JsonObject Create(JsonObject state, string mobileId) {
            int tvuid = (int?)state["nextTvuid"] ?? 1001;
            state["nextTvuid"] = tvuid + 1;
            var player = new JsonObject { ["tvuid"] = tvuid, ["mobileid"] = mobileId };
            All(state)[tvuid.ToString()] = player;
            return player;
        }

        /// <summary>The sender, or the refusal that the client shows when the server does not know it.</summary>
        public static JsonObject Require(Request request) =>
            request.Player ?? throw new Refusal(3, "no player for this device");
    }
}
