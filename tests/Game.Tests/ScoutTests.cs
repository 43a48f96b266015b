using GameHost;
using UnityEngine;
using Xunit;
using static SocialWorldBoot;

// The scout of a place of the map, from its tile's info on the world map (the player's scouting research, which
// the operator gave, opens it): it shows the place and the scout's time from the city; its scout button sends the
// scout, which the city's scout queue (and the chrome's march progress) then holds, and closes it; back, the scout's
// report is in Messages > Reports: a wild tile's defenders, another player's city's troops.
[Collection("Engine")]
public class ScoutTests
{
    [Fact]
    public void TheScoutMenuFromATilesInfoShowsTheTimeAndItsButtonSendsTheScout()
    {
        using var game = MarchTests.Mustered();
        try {
            MarchTests.TileInfo(game, "l_2_t_3");
            Assert.True(game.Click("Scout"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ScoutMenu));
            game.RunUntilIdle(3000, 30);
            // Two tiles away: three seconds a tile, thirty at least; done at once, the speed-up's price.
            Assert.Contains("\"Target: (2,3)\"", game.Screen());
            Assert.Contains("\"Time: 00:00:30\"", game.Screen());
            Assert.Contains("\"Speed Up 6 Gems\"", game.Screen());

            Assert.True(game.Click("Scout"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom));
            Scout.ScoutItem scout = Scout.instance().getScout();
            Assert.Equal(("2", "3"), (scout.x, scout.y));
            Assert.Equal(30, scout.endTime - scout.startTime);
            Assert.Contains("Scouting (2,3)", game.Screen());

            // Once it is back, its report is listed in Messages > Reports and opens: the level 2 tile's defenders.
            void Report(string place, string troops)
            {
                Wait(game, () => GameMain.unixtime() > scout.endTime + 3, 6000);
                game.RunUntilIdle(600, 30);
                Assert.True(game.Click("Messages"));
                game.RunUntilIdle(600, 30);
                Assert.True(game.Click("Reports"));
                string subject = "(" + GameMain.instance().getSeed()["players"]["u" + Datas.instance().tvuid()]["n"].Value + ") Scouted " + place;
                Wait(game, () => Shown("Label", subject));
                Assert.True(game.Click(subject));
                Wait(game, () => Shown("Label", "SCOUTING SUCCESSFUL"));
                game.RunUntilIdle(600, 10);
                game.Drag(320, 550, 320, 250);
                game.RunUntilIdle(600, 30);
                Assert.True(Shown("Label", "Troops") && Shown("Label", troops), game.Screen());
            }
            Report("(2,3)", "Militia:40\n");

            // The second player's city at (21,1), three drags east, its 40 troops out of beginner protection (the
            // operator's): the scout's report lists them.
            Assert.True(game.Click("button_home_normal"));
            game.RunUntilIdle(600, 30);
            int other = SignUp(game, "device-2");
            game.Server.Edit(s => {
                var seed = s["players"][other.ToString()]["seed"];
                seed["units"]["city" + (other * 10 + 1)]["unt2"] = 40;
                seed["player"]["warStatus"] = 1;
            });
            MarchTests.TileInfo(game, "l_21_t_1", 3);
            Assert.True(game.Click("Scout"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ScoutMenu));
            game.RunUntilIdle(3000, 30);
            Assert.True(game.Click("Scout"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom));
            scout = Scout.instance().getScout();
            Assert.Equal(("21", "1"), (scout.x, scout.y));
            Report("(21,1)", "Swordsman:40\n");
        } finally {
            EngineHost.RethrowExceptions = false;
        }
    }
}
