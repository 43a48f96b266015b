using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The main screen (MainChrom) past the tutorials: the head with the player's and the city's figures
// from the seed, and the row of the chrome's buttons over the bottom bar, which scrolls sideways.
[Collection("Engine")]
public class MainChromeTests
{
    static string Drawn(UIObject part) =>
        GUIRecorder.Records.LastOrDefault(r => r.Kind == "Label" && r.Rect == part.ScreenRect)?.Text;

    [Fact]
    public void TheHeadShowsThePlayersFiguresFromTheSeedAndATapOnItOpensThePlayersInfo()
    {
        using var game = NewPlayer.OnTheMainScreen();
        MainChrom chrome = MenuMgr.instance.MainChrom;
        HashObject seed = GameMain.instance().getSeed();
        int cid = GameMain.instance().getCurCityId();
        Assert.Equal(seed["player"]["name"].Value, Drawn(chrome.userName));
        Assert.Equal(seed["player"]["title"].Value.ToString(), Drawn(chrome.level));
        Assert.Equal(fortress.Global.NumSimlify((long)Resource.instance().getCountForType(1, cid)), Drawn(chrome.food));
        Assert.Equal(fortress.Global.NumSimlify((long)Resource.instance().getCountForType(0, cid)), Drawn(chrome.gold));
        Assert.Equal(GameMain.instance().getCityNameById(cid), Drawn(chrome.cityName));

        game.Tap(chrome.btnHome.ScreenRect.center.x, chrome.btnHome.ScreenRect.center.y);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerInfo, 300));
    }

    [Fact]
    public void TheChromesButtonRowScrollsSidewaysToItsRankButtonWhichOpensTheLeaderboardWithThePlayersRow()
    {
        using var game = NewPlayer.OnTheMainScreen();
        Assert.NotNull(GUIRecorder.Find("Inventory", "Button"));
        Assert.Null(GUIRecorder.Find("Rank", "Button"));

        HostInput.Drag(600, 900, 100, 900, 8);
        game.Settle();
        game.RunUntilIdle(3000, 30);
        Assert.Null(GUIRecorder.Find("Inventory", "Button"));
        Assert.True(game.Click("Rank"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is LeaderboardMenu, 300));
        game.RunUntilIdle(3000, 30);
        var board = (LeaderboardMenu)MenuMgr.instance.GetCurMenu();
        Assert.Equal(GameMain.instance().getSeed()["player"]["name"].Value, board.mylblName.txt);
    }
}
