using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The world map as the player reaches it: the main screen's view switch goes from the city to its field,
// then to the world map (the 2D map level), whose tiles around the city come from the server through
// MapView and MapMemCache; a tap on a tile opens its tile info (the city's, a wild one's); a drag moves the map; a wild tile's info
// opens its bookmark page; coordinates typed into the map's bar move the map there; the switch goes back to the city.
[Collection("Engine")]
public class WorldMapTests
{
    [Fact]
    public void TheSwitchOpensTheWorldMapWhoseTileShowsItsInfoAndGoesBackToTheCity()
    {
        using var game = NewPlayer.OnTheMainScreen();
        HashObject city = GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId());
        string tile = "l_" + city[fortress.Global.ap + 2].Value + "_t_" + city[fortress.Global.ap + 3].Value;
        Assert.True(game.Click("button_switchview_city_normal"));
        game.RunUntilIdle(600, 30);
        Assert.True(game.Click("button_switchview_field_normal"));
        game.RunUntilIdle(3000, 60);

        Assert.Equal("World2D", game.Levels.Last());
        string screen = game.Screen();
        Assert.Contains("\"" + tile + "\"", screen);
        Assert.True(screen.Split('\n').Count(l => l.Contains("\"l_")) > 20, screen);
        Assert.Equal(Datas.instance().tvuid(), fortress.Global.INT32(MapMemCache.instance().getTileInfoData(tile)["tileUserId"]));

        Assert.True(game.Click(tile));
        game.RunUntilIdle(600, 30);
        Assert.True(GameMain.instance().GetTilePopupManager().IsPopUpVisiable());
        Assert.Contains("\"" + city[fortress.Global.ap + 1].Value + "\"", game.Screen());
        // The hills of level 4 at (3,2) (the server's wild land): their kind, level and defenders' might.
        Assert.True(game.Click("l_3_t_2"));
        game.RunUntilIdle(600, 30);
        Assert.Contains("\"Hills(Lv 4)\"", game.Screen());
        Assert.Contains("\"Might: 8,000\"", game.Screen());

        // A drag under the info moves the map and closes the info; a wild tile's info (of a tile low enough for the
        // info to stand above it) has its bookmark button inside it, which opens its bookmark page with the name's field.
        TileInfoPopUp info = GameMain.instance().GetTilePopupManager().GetOldTilePopUpCom();
        Vector2 at = Scenes.Clickables().First(c => c.Name == tile).At;
        game.Drag(320, info.rect.yMax + 60, 320, info.rect.yMax - 100);
        game.RunUntilIdle(600, 30);
        Assert.False(GameMain.instance().GetTilePopupManager().IsPopUpVisiable());
        Assert.NotEqual(at, Scenes.Clickables().First(c => c.Name == tile).At);
        Assert.True(game.Click(Scenes.Clickables().First(c => c.At.y > 560 && c.At.y < 700 &&
            fortress.Global.INT32(MapMemCache.instance().getTileInfoData(c.Name)["tileType"]) is not (0 or 51)).Name));
        game.RunUntilIdle(600, 30);
        Assert.True(info.rect.Contains(GUIRecorder.Records.Last(r => r.Background == "bookmarkBtn").Center));
        Assert.True(game.Click("bookmarkBtn"));
        game.RunUntilIdle(600, 30);
        Assert.True(info.rect.Contains(GUIRecorder.Records.Last(r => r.Kind == "TextField" && r.Text == info.inputTextBookmarkName.txt).Center));

        // The bar over the map holds the city's coordinates: typed over with others, Go centres the map on them.
        CoordinateBar bar = MenuMgr.instance.MainChrom.coordinateBar;
        game.Tap(bar.rect.x + bar.xFieldRect.center.x, bar.rect.y + bar.xFieldRect.center.y);
        game.Type("\b\b\b250");
        game.Tap(bar.rect.x + bar.yFieldRect.center.x, bar.rect.y + bar.yFieldRect.center.y);
        game.Type("\b\b\b300");
        Assert.True(game.Click("Go"));
        game.RunUntilIdle(600, 30);
        Assert.True(Vector2.Distance(new Vector2(320, 480), Scenes.Clickables().First(c => c.Name == "l_250_t_300").At) < 1);
        for (int x = 249; x <= 251; x++)
            for (int y = 299; y <= 301; y++)
                Assert.Contains("\"l_" + x + "_t_" + y + "\"", game.Screen());

        Assert.True(game.Click("button_switchview_worldmap_normal"));
        game.RunUntilIdle(3000, 60);
        Assert.Equal(fortress.GameMainCS.CITY_SCENCE_LEVEL, GameMain.instance().curSceneLev());
        Assert.Contains("\"" + Datas.getArString("buildingName.b0") + "\"", game.Screen());
        Assert.DoesNotContain("\"" + tile + "\"", game.Screen());
    }
}
