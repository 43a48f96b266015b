using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using GameHost;
using Xunit;

// The social and world tests boot the game through the host as a player does: the prelude's story, the race
// choice (a dwarf), level 1 with GameMain, the sign-up and the seed, the city and its tutorials.
// Another player (another device) is another mobileid, which a test signs up and plays through the
// server directly.
static class SocialWorldBoot
{
    // serverState: the server's state as its operator left it (JSON), where the device's player
    // (1001, on the device "koc": the mobile id the game gives a desktop) finds what the test needs.
    public static Game Boot(string serverState = null)
    {
        string folder = null;
        if (serverState != null)
        {
            folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "server-state.json"), serverState);
        }
        var g = Game.Start(folder);
        g.RunUntilIdle(6000, 330);
        Assert.True(g.Click("DwarfBoxColliderListener"));
        Assert.True(g.Click("ConfirmButton"));
        g.RunUntilIdle(6000, 330);
        // On the city the tutorials' dialogs are tapped away (while a tutorial runs its own local
        // server answers the game) and the settings screen that follows is closed.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(g.Click("pointing_right"));
            g.RunUntilIdle(6000, 60);
        }
        g.Tap(596, 40);
        g.RunUntilIdle(6000, 60);
        Assert.NotNull(GameMain.instance().getSeed());
        Assert.False(FTEMgr.isFTERuning());
        return g;
    }

    static readonly HttpClient http = new HttpClient();

    // A post to the game server as the device mobileId (the player tvuid where given): the answer.
    public static JsonObject Post(Game g, string name, string mobileId, int tvuid, params (string, object)[] fields)
    {
        var form = new Dictionary<string, string> { ["mobileid"] = mobileId, ["tvuid"] = tvuid.ToString() };
        foreach (var (k, v) in fields) form[k] = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        var answer = http.PostAsync("http://127.0.0.1:" + g.Port + "/" + name + ".php", new FormUrlEncodedContent(form)).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result).AsObject();
    }

    // Another player: signed up on another device (a dwarf), its tvuid.
    public static int SignUp(Game g, string mobileId)
    {
        JsonObject a = Post(g, "signup", mobileId, 0, ("race", 1));
        Assert.True((bool)a["ok"], a.ToJsonString());
        return (int)a["tvuid"];
    }

    // The last frame drew a part of the kind with the text (any text where none is given) inside the screen.
    public static bool Shown(string kind, string text = null) => UnityEngine.GUIRecorder.Records.Any(r => r.Kind == kind && (text == null || r.Text == text)
        && r.Rect.width > 0 && r.Rect.height > 0 && r.Rect.xMin >= 0 && r.Rect.yMin >= 0 && r.Rect.xMax <= 640 && r.Rect.yMax <= 960);

    // Runs frames until the flag is set (a callback answered).
    public static void Wait(Game g, Func<bool> done, int frames = 3000) => Assert.True(g.RunUntil(done, frames), g.Screen());
}
