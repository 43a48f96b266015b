using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// The city's jobs as the game runs them: each test boots the game through the host to
// the city (the race chosen, sign-up done by the server stand-in), then does its job as a player does, by
// taps on the screen (some older ones call the game's own classes), and checks what the screen or the
// server stand-in's state shows.
[Collection("Engine")]
public class CityJobTests
{
    // A fresh device and player, booted to the city with the seed loaded into GameMain and the tutorials
    // gone through by taps (on the topmost dialog, where no other dialog lies under the finger); an
    // exception in a game message then fails the test.
    internal static Game Boot(string serverState = null) {
        // What an operator set up in the server's state (its file) before the server starts.
        string folder = Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(folder);
        if (serverState != null) File.WriteAllText(Path.Combine(folder, "server-state.json"), serverState);
        var game = Game.Start(folder);
        Assert.True(game.RunUntil(() => game.Screen().Contains("DwarfBoxColliderListener")), game.Screen());
        game.Frames(5);
        game.Click("DwarfBoxColliderListener");
        game.RunUntilIdle(600, 30);
        game.Click("ConfirmButton");
        Assert.True(game.RunUntil(() => GameMain.instance() != null && GameMain.instance().getSeed() != null));
        game.RunUntilIdle(3000, 60);
        for (int i = 0; i < 10 && (FTEMgr.isFTERuning() || ServiceLocator.GetNewFteMgr().IsDoingFte); i++) {
            var dialogs = GUIRecorder.Records.Where(r => r.Kind == "Button" && string.IsNullOrEmpty(r.Text) && r.Rect.height >= 200).ToList();
            Rect top = dialogs.Last().Rect;
            var free = new[] { top.center, new Vector2(top.xMin + 5, top.yMin + 5), new Vector2(top.xMax - 5, top.yMax - 5) }
                .Where(p => !dialogs.Take(dialogs.Count - 1).Any(o => o.Rect.Contains(p))).DefaultIfEmpty(top.center).First();
            game.Tap(free.x, free.y);
            game.RunUntilIdle(3000, 30);
        }
        Assert.False(FTEMgr.isFTERuning() || ServiceLocator.GetNewFteMgr().IsDoingFte);
        // A menu that the last tap opened under the dialog is closed by its close button (top right).
        for (int i = 0; i < 3 && MenuMgr.instance.getStackNum() > 1; i++) {
            var close = GUIRecorder.Records.Last(r => r.Kind == "Button" && string.IsNullOrEmpty(r.Text) && r.Rect.x > 500 && r.Rect.y < 100);
            game.Tap(close.Rect.center.x, close.Rect.center.y);
            game.RunUntilIdle(600, 30);
        }
        EngineHost.RethrowExceptions = true;
        return game;
    }

    // Ends the game; an exception in a game message is logged again, as the engine does.
    internal static HashObject Seed => GameMain.instance().getSeed();
    internal static int CityId => GameMain.instance().getCurCityId();

    internal static void End(Game game) {
        EngineHost.RethrowExceptions = false;
        game.Dispose();
    }

    internal sealed class Done : Boo.Lang.ICallable {
        public object[] Args;
        public object Call(object[] args) { Args = args; return null; }
    }


    // What the screen shows is in front: the button or label with the text tapped, frames run until the menu
    // of the type is the current one.
    internal static T Open<T>(Game game, string text) where T : Menu {
        Assert.True(game.Click(text), text);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is T, 300), text + "\n" + game.Screen());
        game.RunUntilIdle(600, 10);
        return (T)MenuMgr.instance.GetCurMenu();
    }

    internal static void Tap(Game game, string text) {
        Assert.True(game.Click(text), text + "\n" + game.Screen());
        game.RunUntilIdle(600, 10);
    }

    // The start again on the same data folder (the same device and player): the city from the server's state,
    // the menu that a login opens (the day's gamble) closed.
    internal static Game Restart(Game game) {
        string folder = game.DataFolder;
        End(game);
        var again = Game.Start(folder);
        Assert.True(again.RunUntil(() => GameMain.instance()?.getSeed() != null, 6000));
        again.RunUntilIdle(3000, 200);
        Home(again);
        EngineHost.RethrowExceptions = true;
        return again;
    }

    // Back to the city: each menu's home button.
    internal static void Home(Game game) {
        for (int i = 0; i < 4 && MenuMgr.instance.GetCurMenu() != MenuMgr.instance.MainChrom; i++)
            Tap(game, "button_home_normal");
        Assert.True(MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom);
    }

    // The player's seed on the server, brought up to the server's now (an operator's change of it where given).
    internal static JsonObject ServerSeed(Game game, Action<JsonObject> change = null) {
        JsonObject copy = null;
        game.Server.Edit(s => {
            var player = s["players"][Datas.instance().tvuid().ToString()].AsObject();
            GameServer.City.Settle(player, player["seed"].AsObject(), CityId);
            change?.Invoke(player["seed"].AsObject());
            copy = player["seed"].DeepClone().AsObject();
        });
        return copy;
    }

    // The server's stock of a resource (food 1 ... ore 4) and the client's, which should agree.
    static void SameStocks(Game game) {
        var seed = ServerSeed(game);
        for (int r = 1; r <= 4; r++)
            Assert.InRange(GameServer.City.Num(seed["resources"]["city" + CityId]["rec" + r]["a0"]) / 3600 - Resource.instance().getCountForType(r, CityId), -2, 2);
    }

    // A building of the type put up in the empty slot (level 1: 30 s on the server), finished at once by a
    // one-minute hourglass.
    internal static void PutUp(Game game, int type, int slot) {
        int cid = CityId;
        Building.instance().buildAction(type, 0, slot);
        Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
        var build = BuildingQueueMgr.instance().first(cid);
        var sped = new Done();
        SpeedUp.instance().apply(SpeedUp.PLAYER_ACTION_CONSTRUCT, 1, build.id, build, sped);
        Assert.True(game.RunUntil(() => sped.Args != null, 300));
        BuildingQueueMgr.instance().update();
        BuildingQueueMgr.instance().update();
        Assert.Equal(1, Building.instance().getCountForType(type, cid));
        game.RunUntilIdle(600, 10);
    }

    [Fact]
    public void TheCastlesUpgradeButtonChargesTheCostQueuesTheServersTimeAndAnHourglassFinishesIt()
    {
        var game = Boot();
        try {
            int cid = CityId;
            var res = Resource.instance();
            double food = res.getCountForType(1, cid);
            Assert.True(game.Click("Castle"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is NewCastleMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("Castle (Lv 1)", game.Screen());
            Assert.True(game.Click("Upgrade"));
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
            var build = BuildingQueueMgr.instance().first(cid);
            // The castle to level 2: the table's time and cost.
            Assert.Equal(2, build.level);
            Assert.Equal(60, build.needed);
            Assert.Equal(60, build.endTime - build.startTime);
            Assert.Equal(food - 200, res.getCountForType(1, cid));
            Assert.True(BuildingQueueMgr.instance().full(cid));

            // The build's speed-up (the Speed Up of the castle's row in the chrome's building queue) lists the hourglasses;
            // the 15-minute one's Use: the server takes the item and moves the end; the queue then lands the level.
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Speed Up"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is SpeedUpMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"15-Minute Speed Up\"", game.Screen());
            Assert.True(game.Click("Use"));
            Assert.True(game.RunUntil(() => build.endTime <= GameMain.unixtime(), 300));
            Assert.Equal(1, MyItems.instance().countForItem(2));
            BuildingQueueMgr.instance().update();
            BuildingQueueMgr.instance().update();
            Assert.Null(BuildingQueueMgr.instance().first(cid));
            Assert.Equal("2", Seed["buildings"]["city" + cid]["pos0"][fortress.Global.ap + 1].Value);
        } finally { End(game); }
    }

    [Fact]
    public void TheCastlesUpgradeLandsOnTheClientAndOnTheServerAtTheSameGameTime()
    {
        var game = Boot();
        try {
            int cid = CityId;
            // The castle's level on the server, its city brought up to the server's now.
            long ServerCastle() {
                long level = 0;
                game.Server.Edit(s => {
                    var player = s["players"][Datas.instance().tvuid().ToString()].AsObject();
                    GameServer.City.Settle(player, player["seed"].AsObject(), cid);
                    level = GameServer.City.Num(player["seed"]["buildings"]["city" + cid]["pos0"]["a1"]);
                });
                return level;
            }
            Assert.True(game.Click("Castle"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is NewCastleMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Upgrade"));
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
            long end = BuildingQueueMgr.instance().first(cid).endTime;
            // A second before the end by the frames' time: level 1 on both sides.
            Assert.True(game.RunUntil(() => GameServer.Server.Now >= end - 1, 1900));
            Assert.Equal((1, 1L), (fortress.Global.INT32(Seed["buildings"]["city" + cid]["pos0"][fortress.Global.ap + 1]), ServerCastle()));
            // The client lands it at its next tick or two after the end (its clock counts whole seconds).
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) == null, 120));
            Assert.InRange(GameServer.Server.Now, end, end + 2);
            Assert.Equal(2, ServerCastle());
            Assert.True(game.Click("Castle"));
            Assert.True(game.RunUntil(() => GUIRecorder.Find("Castle (Lv 2)", "Label") != null, 300));
        } finally { End(game); }
    }

    [Fact]
    public void TheServersTaxRateSetsTheGoldPerHourAndTheCastlesOverviewShowsEachStockAndRate()
    {
        var game = Boot();
        try {
            int cid = CityId;
            var res = Resource.instance();
            // 50 people taxed at 20 % an hour; the fields' 100 an hour, the labour not short.
            Assert.Equal(10, res.getFinalResourceProductivity(cid, 0));
            Assert.Equal(100, res.getFinalResourceProductivity(cid, 2));
            var taxed = new Done();
            CityCastle.instance().changeTaxModal(40, taxed);
            Assert.True(game.RunUntil(() => taxed.Args != null, 300));
            UpdateSeed.instance().update_seed((taxed.Args[0] as HashObject)["updateSeed"]);
            Assert.Equal(20, res.getFinalResourceProductivity(cid, 0));
            Assert.Equal(1000, res.getCountForType(0, cid));

            Assert.True(game.Click("Castle"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is NewCastleMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Overview"));
            var overview = (MenuMgr.instance.GetMenu("NewCastleMenu") as NewCastleMenu).overviewContent;
            var row = Assert.Single(overview.cityList.items.ToBuiltin(typeof(ListItem)) as ListItem[]);
            Assert.Equal("Capital (1,1)", row.title.txt);
            var lines = row.description.txt.TrimEnd('\n').Split('\n');
            Assert.Equal(5, lines.Length);
            Assert.EndsWith(" 1,000 (20/h)", lines[0]);
            // Food: the city's 100 an hour and the first farm's 100.
            Assert.EndsWith(" 5,000 (200/h)", lines[1]);
            Assert.All(lines.Skip(2), line => Assert.EndsWith(" 5,000 (100/h)", line));
        } finally { End(game); }
    }

    [Fact]
    public void ABarracksGoesUpOnAnEmptySlotOfTheCityAndAFarmOnTheFieldsOneFinishedByAnHourglassOneByGems()
    {
        var game = Boot();
        try {
            int cid = CityId;
            double food = Resource.instance().getCountForType(1, cid);
            Open<CreatBuilding>(game, "Empty slot 3");
            Tap(game, "Barracks");
            Tap(game, "Build");
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
            Assert.True(Resource.instance().getCountForType(1, cid) < food);
            // During the build an empty slot near it opens the build list, the barracks its own menu.
            Open<CreatBuilding>(game, "Empty slot 9");
            Home(game);
            Open<BarrackMenu>(game, "Barracks");
            Home(game);
            // The speed-up of its row in the chrome's building queue lists the hourglasses.
            Open<SpeedUpMenu>(game, "Speed Up");
            Tap(game, "Use");
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) == null, 300));
            Home(game);

            Tap(game, "button_switchview_city_normal");
            Open<CreatBuilding>(game, "Empty slot 101");
            Tap(game, "Farm");
            Tap(game, "Build");
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
            Open<SpeedUpMenu>(game, "Speed Up");
            // With no gems Finish Now opens the gem shop (a widget pane over the speed-up), whose close goes back to the speed-up.
            Open<NGUIMenuPanesMenu>(game, "Finish Now");
            Open<SpeedUpMenu>(game, "btnClose");
            // Gems the player bought (on the server, and in the client's seed as a purchase leaves them).
            ServerSeed(game, s => GameServer.City.SetGems(s, 100, 0));
            Resource.instance().updateHardCurrency(100);
            Tap(game, "Finish Now");
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) == null, 300));

            var server = ServerSeed(game);
            var city = server["buildings"]["city" + cid];
            Assert.Equal(("13", "1", "1", "1"), (city["pos3"]["a0"].ToString(), city["pos3"]["a1"].ToString(), city["pos101"]["a0"].ToString(), city["pos101"]["a1"].ToString()));
            Assert.Equal(GameServer.City.Num(server["player"]["gems"]), Payment.instance().Gems);
            Assert.True(Payment.instance().Gems < 100);
            SameStocks(game);
        } finally { End(game); }
    }

    [Fact]
    public void TheCastleThenTheWallGoUpTheStocksStayAfterARestartAndABuildTheCityCannotPayIsRefused()
    {
        var game = Boot();
        try {
            int cid = CityId;
            Open<NewCastleMenu>(game, "Castle");
            Tap(game, "Upgrade");
            Home(game);
            // A restart right after the quit goes on from the game's time at the quit (its time since the last
            // request counts): the castle's time left is what it was, less the new start's.
            game.Frames(300);
            long left = BuildingQueueMgr.instance().first(cid).endTime - GameMain.unixtime();
            game = Restart(game);
            Assert.InRange(BuildingQueueMgr.instance().first(cid).endTime - GameMain.unixtime() + (long)Time.time, left - 1, left + 1);
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) == null, 3000));
            Open<WallMenu>(game, "Wall");
            Tap(game, "Upgrade");
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) == null, 3000));
            Home(game);
            var city = ServerSeed(game)["buildings"]["city" + cid];
            Assert.Equal(("2", "2"), (city["pos0"]["a1"].ToString(), city["pos1"]["a1"].ToString()));
            SameStocks(game);

            // The city loses its food on the server (an operator's change); the restart shows the server's stocks.
            ServerSeed(game, s => s["resources"]["city" + cid]["rec1"]["a0"] = 0);
            game = Restart(game);
            SameStocks(game);
            Assert.Contains("\"Academy\"", game.Screen());
            Open<CreatBuilding>(game, "Empty slot 3");
            Tap(game, "Barracks");
            Assert.Contains("\"Requirements not met\"", game.Screen());
            Tap(game, "Build");
            Assert.Null(BuildingQueueMgr.instance().first(cid));
        } finally { End(game); }
    }

    // The troop's training from its row of the barracks' kind tab: the count typed over the most the city can
    // train, the train button.
    static void Train(Game game, string kind, string troop, string count) {
        Tap(game, "Train Troops");
        Tap(game, kind);
        Tap(game, troop);
        var field = GUIRecorder.Records.Last(r => r.Kind == "TextField");
        game.Tap(field.Rect.center.x, field.Rect.center.y);
        game.Type(new string('\b', field.Text.Length) + count);
        Tap(game, "Train");
    }

    [Fact]
    public void TheBarracksTrainTwoKindsOfTroopsAndACancelledTrainingGivesBackHalfItsCost()
    {
        var game = Boot();
        try {
            int cid = CityId;
            // Two barracks in the city (an operator's change), one training each; the restart reads them.
            ServerSeed(game, s => {
                s["buildings"]["city" + cid]["pos3"] = GameServer.City.Arr("13", "1", "3", 91);
                s["buildings"]["city" + cid]["pos4"] = GameServer.City.Arr("13", "1", "4", 92);
            });
            // The device's downloaded troop and jewel tables were left cut short: the restart reads the shipped ones.
            File.WriteAllText(GDS_Troop.instance().getFullFilePath(), "{\"ver\":5,\"data\":{\"unit\":");
            File.WriteAllText(fortress.Models.Jewel.GDS.JewelGDS.Instance().getFullFilePath(), "{\"ok\":true,\"ver\":5,\"data\":{");
            game = Restart(game);
            Open<BarrackMenu>(game, "Barracks");
            Train(game, "Basic", "Militia", "10");
            Train(game, "Advanced", "Swordsman", "5");
            var slots = ServerSeed(game)["training_queue"]["c" + cid].AsObject().Select(q => q.Value).Where(q => GameServer.City.Num(q["quant"]) > 0);
            Assert.Equal(new[] { (1L, 10L), (2L, 5L) }, slots.Select(q => (GameServer.City.Num(q["type"]), GameServer.City.Num(q["quant"]))).OrderBy(q => q));
            SameStocks(game);
            Assert.Contains("\"Swordsman\"", game.Screen());

            Tap(game, "Cancel");
            slots = ServerSeed(game)["training_queue"]["c" + cid].AsObject().Select(q => q.Value).Where(q => GameServer.City.Num(q["quant"]) > 0);
            Assert.Equal(1L, GameServer.City.Num(Assert.Single(slots)["type"]));
            Assert.DoesNotContain("\"Swordsman\"", game.Screen());
            SameStocks(game);

            // The owned count shows once the training ends, without a restart.
            Tap(game, "Train Troops");
            Tap(game, "Basic");
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"Owned: 10\""), 1800), game.Screen());
        } finally { End(game); }
    }

    // A row's button of the text: the one level with the row's title.
    static void TapRow(Game game, string title, string button) {
        var row = GUIRecorder.Records.LastOrDefault(r => r.Kind == "Label" && r.Text == title);
        Assert.True(row != null, game.Screen());
        var b = GUIRecorder.Records.First(r => r.Kind == "Button" && r.Text == button && r.Rect.y >= row.Rect.y && r.Rect.y < row.Rect.y + 100);
        game.Tap(b.Rect.center.x, b.Rect.center.y);
        game.RunUntilIdle(600, 10);
    }

    [Fact]
    public void TheWallTrainsTwoKindsOfDefencesEachChargedAsTheServerCharges()
    {
        var game = Boot();
        try {
            int cid = CityId;
            Open<WallMenu>(game, "Wall");
            foreach (string defence in new[] { "Spikes", "Crossbows" }) {
                Tap(game, "Train");
                TapRow(game, defence, "Train");
                Assert.Contains("\"" + defence + "\"", game.Screen());
                // A quarter of the most the wall has room for, on the slider.
                var slider = GUIRecorder.Records.Last(r => r.Kind == "HorizontalSlider").Rect;
                game.Tap(slider.x + slider.width / 4, slider.center.y);
                Tap(game, "Train");
                Assert.True(game.RunUntil(() => GUIRecorder.Find("In Training", "Toggle")?.Value == "on", 300), game.Screen());
            }
            var slots = ServerSeed(game)["fortify_queue"]["c" + cid].AsObject().Select(q => q.Value).Where(q => GameServer.City.Num(q["quant"]) > 0);
            Assert.Equal(new[] { 52L, 53L }, slots.Select(q => GameServer.City.Num(q["type"])).OrderBy(t => t));
            Assert.Contains("\"Spikes\"", game.Screen());
            Assert.Contains("\"Crossbows\"", game.Screen());
            SameStocks(game);

            // The owned count shows once the training ends, without a restart.
            long spikes = GameServer.City.Num(slots.First(q => GameServer.City.Num(q["type"]) == 52)["quant"]);
            Assert.True(game.RunUntil(() => fortress.Global.INT64(Seed["fortifications"]["city" + cid]["fort52"]) == spikes, 15000));
            Home(game);
            Open<WallMenu>(game, "Wall");
            Tap(game, "Train");
            Assert.Contains("\"Owned: " + spikes + "\"", game.Screen());
        } finally { End(game); }
    }

    // A technology's page in the academy.
    static void Technology(Game game, string title) {
        Open<AcademyBuilding>(game, "Academy");
        Tap(game, "Technology");
        Tap(game, title);
    }

    [Fact]
    public void TheAcademyStartsTwoResearchesTheFirstSpedUpByAnHourglass()
    {
        var game = Boot();
        try {
            int cid = CityId;
            Technology(game, "Food Production (Lv 0)");
            Tap(game, "Research");
            Assert.True(game.RunUntil(() => Research.instance().getItemAtQueue(0, cid) != null, 300));
            Home(game);
            Technology(game, "Food Production (Lv 0)");
            Open<SpeedUpMenu>(game, "Speed Up");
            Tap(game, "Use");
            Assert.True(game.RunUntil(() => Research.instance().getItemAtQueue(0, cid) == null, 600));
            Home(game);
            Technology(game, "Lumber Production (Lv 0)");
            Tap(game, "Research");
            Assert.True(game.RunUntil(() => Research.instance().getItemAtQueue(0, cid) != null, 300));

            var server = ServerSeed(game);
            Assert.Equal(1, GameServer.City.Num(server["tech"]["tch1"]));
            Assert.Equal(2, GameServer.City.Num(server["queue_tch"]["city" + cid]["a0"]["a0"]));
            SameStocks(game);
        } finally { End(game); }
    }
}
