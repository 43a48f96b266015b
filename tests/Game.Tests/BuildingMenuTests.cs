using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// A building's menu opened as a tap on the building opens it (Building.openStandardBuilding), its tabs
// and its main button.
[Collection("Engine")]
public class BuildingMenuTests
{
    [Fact]
    public void TheRallyPointsMenuShowsItsLevelAndTheEmptyTroopsTabAndItsMarchButtonOpensTheMarch()
    {
        var game = NewPlayer.OnTheMainScreen();
        try {
            EngineHost.RethrowExceptions = true;
            CityJobTests.PutUp(game, 12, 6);
            Assert.True(game.Click("Rally Point"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is RallyPointBuilding, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Rally Point (Lv 1)\"", game.Screen());
            // A new player's city holds no troops: the troops' tab says so.
            Assert.True(game.Click("My Troops"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"No troops are in the city.\"", game.Screen());
            Assert.True(game.Click("March Troops"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is MarchMenu, 300));
            game.RunUntilIdle(600, 10);
            // The march's first page: its title and the target's two fields; Next goes on to the troops and the march's capacity.
            Assert.Contains(GUIRecorder.Records, r => r.Kind == "Label" && r.Text == "March");
            foreach (var (x, n) in new[] { (310, "3"), (490, "2") }) {
                game.Tap(x, 625);
                game.Type(n);
            }
            Assert.True(game.Click("Next"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Choose Troops\"", game.Screen());
            Assert.Contains("\"Capacity\"", game.Screen());
        } finally { CityJobTests.End(game); }
    }

    [Fact]
    public void TheEmbassyOfAPlayerWithoutAnAllianceSaysSoAndGivesWayToTheAllianceMenuAndInOneListsAnEncampedAllyTillRecalled()
    {
        var game = NewPlayer.OnTheMainScreen();
        try {
            EngineHost.RethrowExceptions = true;
            Building.instance().openStandardBuilding(8, 30);
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Encamped Allies"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"You are not in an alliance.\"", game.Screen());
            Assert.True(game.Click("View Alliance"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is AllianceMenu, 300));
            game.RunUntilIdle(600, 10);
            // The embassy closed before the alliance menu opened: closing it leads back to the main screen.
            MenuMgr.instance.PopMenu(string.Empty);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom, 300));
            game.RunUntilIdle(600, 10);
            // In an alliance, an ally (to whom the operator gave 100 of unit 2, which its table gives an upkeep of 2) sends them to
            // the city; once they are there (the seed's next update brings them), the allies' tab lists the ally's name, upkeep
            // and origin; Message writes to the ally.
            int cid = CityJobTests.CityId, ally = SocialWorldBoot.SignUp(game, "device-2");
            Assert.True((bool)SocialWorldBoot.Post(game, "allianceCreate", "koc", Datas.instance().tvuid(), ("name", "Ash"), ("description", ""), ("cityId", cid))["ok"]);
            var from = SocialWorldBoot.Post(game, "getSeed", "device-2", ally)["seed"]["cities"]["a0"];
            game.Server.Edit(s => s["players"][ally.ToString()]["seed"]["units"]["city" + from["a0"]]["unt2"] = 100);
            NewPlayer.Restart(game);
            CityJobTests.Home(game);
            HashObject city = GameMain.instance().getSeed()["cities"]["a0"];
            var sent = SocialWorldBoot.Post(game, "allianceReinforce", "device-2", ally, ("cid", from["a0"]), ("xcoord", city["a2"].Value), ("ycoord", city["a3"].Value), ("u2", 100));
            string mid = "m" + sent["marchId"];
            Assert.True(game.RunUntil(() => fortress.Global.INT32(GameMain.instance().getSeed()["queue_atkinc"][mid]?["marchStatus"]) == 2, 8000));
            Building.instance().openStandardBuilding(8, 30);
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Encamped Allies"));
            game.RunUntilIdle(600, 10);
            foreach (string shown in new[] { "Player" + ally, "Upkeep: 200 Food", "Sent from: (" + from["a2"] + ", " + from["a3"] + ")" })
                Assert.Contains("\"" + shown + "\"", game.Screen());
            Assert.True(game.Click("Message"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is EmailMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("TextField [140,270 480x50] \"Player" + ally + "\"", game.Screen());
            // The ally recalls them: from the seed's next update the tab lists no ally.
            Assert.True((bool)SocialWorldBoot.Post(game, "undefend", "device-2", ally, ("cid", from["a0"]), ("mid", sent["marchId"]))["ok"]);
            Assert.True(game.RunUntil(() => GameMain.instance().getSeed()["queue_atkinc"][mid] == null, 1200));
            CityJobTests.Home(game);
            Building.instance().openStandardBuilding(8, 30);
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Encamped Allies"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"No allies are encamped.\"", game.Screen());
        } finally { CityJobTests.End(game); }
    }

    [Fact]
    public void TheAcademysTechnologiesShowUnderItsTabsAndOneOpensItsPage()
    {
        var game = NewPlayer.OnTheMainScreen();
        try {
            EngineHost.RethrowExceptions = true;
            Assert.True(game.Click("Academy"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is AcademyBuilding, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Technology"));
            game.RunUntilIdle(600, 10);
            var academy = (AcademyBuilding)MenuMgr.instance.GetCurMenu();
            Assert.Contains("(Lv 0)\"", game.Screen());
            Rect row = ((FullClickItem)academy.technologyList.scroll.Items[0]).btnDefault.ScreenRect;
            Assert.True(row.yMin > 200 && row.yMax < 960, row.ToString());
            game.Tap(row.center.x, row.center.y);
            game.RunUntilIdle(600, 10);
            Assert.Same(academy.technologyContent, ((NavigatorController)academy.getmyNavigator()).topUI);
        } finally { CityJobTests.End(game); }
    }

    [Fact]
    public void TheMuseumsArtifactsTabListsTheKindsOfTheServersArtifactsAndOneOpensItsArtifacts()
    {
        var game = NewPlayer.OnTheMainScreen();
        try {
            EngineHost.RethrowExceptions = true;
            game.Server.Edit(s => {
                s["museum"] = System.Text.Json.Nodes.JsonNode.Parse("{\"t20\":{\"artifacts\":[{\"id\":701,\"category\":4401," +
                    "\"pieces\":{\"4301\":3},\"reward\":{\"4401\":1},\"limitQuantity\":2}],\"categoryOrder\":{\"c4401\":0}}}");
                GameServer.City.AddItem(s["players"][Datas.instance().tvuid().ToString()]["seed"].AsObject(), 4301, 3);
            });
            Building.instance().openStandardBuilding(20, 32);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is MuseumBuilding, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Artifacts"));
            var museum = (MuseumBuilding)MenuMgr.instance.GetCurMenu();
            Assert.True(game.RunUntil(() => museum.scrolllist.GetDataLength() == 1, 300));
            game.RunUntilIdle(600, 10);
            Rect row = ((FullClickItem)museum.scrolllist.Items[0]).btnDefault.ScreenRect;
            Assert.True(row.yMin > 200 && row.yMax < 960, row.ToString());
            game.Tap(row.center.x, row.center.y);
            Assert.IsType<ArtifactDetailScrollView>(((NavigatorController)museum.getmyNavigator()).topUI);
            // The kind's artifact: what it gives, the pieces it needs (the 3 owned), the claims left and its claim button.
            game.RunUntilIdle(600, 10);
            foreach (string shown in new[] { "X 1\"", " 3/3\"", "\"Claims left: 2\"" })
                Assert.Contains(shown, game.Screen());
            Rect claim = GUIRecorder.Find("Claim", "Button").Rect;
            Assert.True(claim.yMin > 210 && claim.yMax < 960, claim.ToString());
            // A tap on the row (under its claims left) opens its claim: the piece's row and the claim button, which makes it.
            game.Tap(claim.center.x, GUIRecorder.Find("Claims left: 2").Rect.yMax + 30);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ArtifactPopup, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Owned:3/3\"", game.Screen());
            Assert.True(GUIRecorder.Find("Claim", "Button").Rect.yMin > GUIRecorder.Find("Owned:3/3").Rect.yMax);
            Assert.True(game.Click("Claim"));
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(4401) == 1, 300));
            Assert.Equal(0, MyItems.instance().countForItem(4301));
            game.Server.Edit(s => Assert.Equal(1L, (long)s["players"][Datas.instance().tvuid().ToString()]["seed"]["items"]["i4401"]));
        } finally { CityJobTests.End(game); }
    }
}

