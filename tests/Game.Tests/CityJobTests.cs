using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The city's jobs (issue 14) as the game runs them: each test boots the game through the host to the
// seed loaded into GameMain (the race chosen, sign-up done by the server stand-in), then calls the
// game's own classes, whose requests the server stand-in answers.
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
            Assert.All(lines.Skip(1), line => Assert.EndsWith(" 5,000 (100/h)", line));
        } finally { End(game); }
    }

    [Fact]
    public void TroopsTrainOnlyWithABarracksAndTheWallsTrainDefencesEachChargedAndQueuedForTheServersTime()
    {
        var game = Boot();
        try {
            int cid = CityId;
            var res = Resource.instance();
            // No barracks: no slot, the player is told, nothing goes to the server.
            var trained = new Done();
            Barracks.instance().trainUnit(2, 10, 0, trained);
            game.Frames(5);
            Assert.Null(trained.Args);
            Assert.Equal(fortress.Data.getArString("Error.NoTrainSlot"), ErrorMgr.instance().m_errorDialog.errorMsg.txt);
            Assert.Equal(0, Barracks.instance().Queue.GetTraiQueue().length);

            PutUp(game, 13, 2);
            double food = res.getCountForType(1, cid), gold = res.getCountForType(0, cid), people = res.getCountForType(5, cid);
            Barracks.instance().trainUnit(2, 10, 0, trained);
            Assert.True(game.RunUntil(() => trained.Args != null, 300));
            var train = Assert.Single(Barracks.instance().Queue.GetTraiQueue().ToBuiltin(typeof(Barracks.TrainInfo)) as Barracks.TrainInfo[]);
            // Ten of unit 2 at 10 gold, 50 food and one person each; the table's 10 s a unit (one command centre at level 1).
            Assert.Equal((2, 10, 100L), (train.itemType, train.quant, train.needed));
            Assert.Equal(food - 500, res.getCountForType(1, cid));
            Assert.Equal(gold - 100, res.getCountForType(0, cid));
            Assert.Equal(people - 10, res.getCountForType(5, cid));

            double wood = res.getCountForType(2, cid), stone = res.getCountForType(3, cid);
            var fortified = new Done();
            Walls.instance().trainDefense(53, 4, 0, fortified);
            Assert.True(game.RunUntil(() => fortified.Args != null, 300));
            var fort = Assert.Single(Walls.instance().Queue.GetTraiQueue().ToBuiltin(typeof(Walls.TrainInfo)) as Walls.TrainInfo[]);
            Assert.Equal((53, 4, 120L), (fort.itemType, fort.quant, fort.needed));
            Assert.Equal(wood - 400, res.getCountForType(2, cid));
            Assert.Equal(stone - 200, res.getCountForType(3, cid));
        } finally { End(game); }
    }

    [Fact]
    public void AResearchOrderChargesTheDoubledCostAndTakesTheOneQueueOfTheCity()
    {
        var game = Boot();
        try {
            int cid = CityId;
            var res = Resource.instance();
            double food = res.getCountForType(1, cid), ore = res.getCountForType(4, cid);
            Research.instance().upgrade(1, 1);
            Assert.True(game.RunUntil(() => Research.instance().getItemAtQueue(0, cid) != null, 300));
            var study = Research.instance().getItemAtQueue(0, cid);
            // Level 1 of technology 1: the table's cost once; the client's own 30 s for its first level.
            Assert.Equal((1, 1, 30L), (study.id, study.level, study.needed));
            Assert.Equal(food - 500, res.getCountForType(1, cid));
            Assert.Equal(ore - 100, res.getCountForType(4, cid));
            Assert.True(Research.instance().isQueueFull(cid));
            // A second order while the city researches is refused before it reaches the server.
            Assert.False(Research.instance().upgrade(2, 1));
        } finally { End(game); }
    }
}
