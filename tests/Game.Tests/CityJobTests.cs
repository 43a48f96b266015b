using System;
using GameHost;
using UnityEngine;
using Xunit;

// The city's jobs (issue 14) as the game runs them: each test boots the game through the host to the
// seed loaded into GameMain (the race chosen, sign-up done by the server stand-in), then calls the
// game's own classes, whose requests the server stand-in answers.
[Collection("Engine")]
public class CityJobTests
{
    // A fresh device and player, booted to the seed; an exception in a game message then fails the test.
    internal static Game Boot() {
        var game = Game.Start();
        Assert.True(game.RunUntil(() => game.Screen().Contains("DwarfBoxColliderListener")), game.Screen());
        game.Frames(5);
        game.Click("DwarfBoxColliderListener");
        game.RunUntilIdle(600, 30);
        game.Click("ConfirmButton");
        Assert.True(game.RunUntil(() => GameMain.instance() != null && GameMain.instance().getSeed() != null));
        game.Frames(30);
        EngineHost.RethrowExceptions = true;
        return game;
    }

    internal sealed class Done : Boo.Lang.ICallable {
        public object[] Args;
        public object Call(object[] args) { Args = args; return null; }
    }

    static HashObject Seed => GameMain.instance().getSeed();
    static int City => GameMain.instance().getCurCityId();

    [Fact]
    public void AnUpgradeChargesItsCostQueuesTheServersTimeAndAnHourglassFinishesIt()
    {
        using var game = Boot();
        try {
            int cid = City;
            var res = Resource.instance();
            double food = res.getCountForType(1, cid);
            Building.instance().buildAction(0, 1, 0);
            Assert.True(game.RunUntil(() => BuildingQueueMgr.instance().first(cid) != null, 300));
            var build = BuildingQueueMgr.instance().first(cid);
            // The castle to level 2: the server's time (30 s times the level squared), the table's cost.
            Assert.Equal(2, build.level);
            Assert.Equal(120, build.needed);
            Assert.Equal(120, build.endTime - build.startTime);
            Assert.Equal(food - 200, res.getCountForType(1, cid));
            Assert.True(BuildingQueueMgr.instance().full(cid));

            // A 15-minute hourglass: the server takes the item and moves the end; the queue then lands the level.
            var sped = new Done();
            SpeedUp.instance().apply(SpeedUp.PLAYER_ACTION_CONSTRUCT, 2, build.id, build, sped);
            Assert.True(game.RunUntil(() => sped.Args != null, 300));
            Assert.True(build.endTime <= GameMain.unixtime());
            Assert.Equal(1, MyItems.instance().countForItem(2));
            BuildingQueueMgr.instance().update();
            BuildingQueueMgr.instance().update();
            Assert.Null(BuildingQueueMgr.instance().first(cid));
            Assert.Equal("2", Seed["buildings"]["city" + cid]["pos0"][fortress.Global.ap + 1].Value);
        } finally { EngineHost.RethrowExceptions = false; }
    }
}
