using GameHost;
using UnityEngine;
using Xunit;

// The scout of a place of the map, opened as the tile's pop-up opens it (the place's x and y): it
// shows the scout's time from the city and the gems of a scout done at once; its scout button sends
// the scout, which the city's scout queue (and the chrome's march progress) then holds, and closes it.
[Collection("Engine")]
public class ScoutTests
{
    [Fact]
    public void TheScoutMenuShowsTheTimeAndItsButtonSendsTheScout()
    {
        using var game = NewPlayer.OnTheMainScreen();
        HashObject city = GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId());
        int x = fortress.Global.INT32(city[fortress.Global.ap + 2]) + 30, y = fortress.Global.INT32(city[fortress.Global.ap + 3]) + 40;
        EngineHost.RethrowExceptions = true;
        try {
            MenuMgr.instance.PushMenu("ScoutMenu", new Boo.Lang.Hash { { "x", x.ToString() }, { "y", y.ToString() } }, "trans_pop");
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ScoutMenu));
            game.RunUntilIdle(3000, 30);
            var menu = (ScoutMenu)MenuMgr.instance.GetCurMenu();
            // Fifty tiles away: three seconds a tile; done at once, the speed-up's price and five gems.
            Assert.Contains(": 00:02:30", game.Screen());
            Assert.Contains("\"Speed Up 8 Gems\"", game.Screen());

            game.Tap(menu.btnScout.ScreenRect.center.x, menu.btnScout.ScreenRect.center.y);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom));
            Scout.ScoutItem scout = Scout.instance().getScout();
            Assert.Equal((x.ToString(), y.ToString()), (scout.x, scout.y));
            Assert.Equal(150, scout.endTime - scout.startTime);
        } finally {
            EngineHost.RethrowExceptions = false;
        }
    }
}
