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

    // The city's button at the top lists the player's cities: the current one with its switch that hides
    // its troops (switched off, it asks first), the new cities' rows saying they are not open yet; a tap on
    // one of them shows what a new city needs (the player's info).
    [Fact]
    public void TheCityButtonListsTheCitiesAndANewCitysRowShowsWhatItNeeds()
    {
        using var game = NewPlayer.OnTheMainScreen();
        MainChrom chrome = MenuMgr.instance.MainChrom;
        game.Tap(chrome.btnCities.ScreenRect.center.x, chrome.btnCities.ScreenRect.center.y);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is NewCities, 300));
        game.RunUntilIdle(600, 10);
        string city = GameMain.instance().getCityNameById(GameMain.instance().getCurCityId());
        Assert.Contains("\"" + city + " (1,1)\"", game.Screen());
        Assert.Contains("\"Current\"", game.Screen());
        Assert.Equal(3, GUIRecorder.FindAll("Build a new city", "Label").Count());
        Assert.True(game.Click("Hide"));
        game.RunUntilIdle(600, 10);
        Assert.Contains("\"Show the troops of " + city + " again?\"", game.Screen());
        Assert.True(game.Click("Cancel"));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Build a new city"));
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

    [Fact]
    public void GetMoreOpensTheShopWithTheServersPackagesAndABuyThroughTheStoreStaysUnpaid()
    {
        using var game = NewPlayer.OnTheMainScreen();
        game.Server.Edit(state => state["settings"] = new System.Text.Json.Nodes.JsonObject { ["paymentPackages"] = new System.Text.Json.Nodes.JsonObject {
            ["a0"] = new System.Text.Json.Nodes.JsonObject { ["itunes_productid"] = ".tier5", ["payoutid"] = 1, ["currency"] = 50, ["description"] = "50 gems" } } });
        long gems = Payment.instance().DisplayGems;
        Assert.True(game.Click("Get More"));
        Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.Payments.PaymentMenuCS, 300));
        var row = Object.FindObjectsOfType<fortress.Payments.BasicItem>().Single(i => i.gameObject.activeInHierarchy);
        row.InvokeBuyProduct();
        Assert.True(MenuMgr.instance.netBlock);
        game.Frames(3);
        Assert.False(MenuMgr.instance.netBlock);
        Assert.Equal(gems, Payment.instance().DisplayGems);
    }
}
