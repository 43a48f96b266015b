using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The main screen (MainChrom) past the tutorials: the head with the player's and the city's figures
// from the seed, the event icon under the museum's, and the row of the chrome's buttons over the bottom
// bar, which a drag scrolls sideways.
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

    static void OpenTheProfile(Game game) {
        MainChrom chrome = MenuMgr.instance.MainChrom;
        game.Tap(chrome.btnHome.ScreenRect.center.x, chrome.btnHome.ScreenRect.center.y);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerInfo, 300));
        game.RunUntilIdle(600, 10);
    }

    [Fact]
    public void TheProfilesTabsShowThePlayersDetailsTheCitiesWithTheirRenameButtonAndTheWorlds()
    {
        using var game = NewPlayer.OnTheMainScreen();
        OpenTheProfile(game);
        Assert.Contains("\"Might: \"", game.Screen());
        Assert.NotNull(GUIRecorder.Find("Change your name", "Label"));
        Assert.True(game.Click("Cities"));
        game.RunUntilIdle(600, 10);
        Assert.Contains("\"Coordinates: 1,1\"", game.Screen());
        Assert.NotNull(GUIRecorder.Find("Rename", "Button"));
        Assert.True(game.Click("Worlds"));
        game.RunUntilIdle(600, 10);
        Assert.Contains("\"Current World\"", game.Screen());
    }

    [Fact]
    public void TheProfilesSettingsOpenTheSettingsListFromItsTopAboutsLinksTheServersPagesAndTheSoundPagesSwitchTurnsTheMusicOff()
    {
        using var game = NewPlayer.OnTheMainScreen();
        OpenTheProfile(game);
        Assert.True(game.Click("Settings"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerSetting, 300));
        game.RunUntilIdle(600, 10);
        // The tutorial's opening of the settings left no second copy of the items under the first: the account's row shows.
        Assert.NotNull(GUIRecorder.Find("Account", "Label"));
        // About's two links open the seed's addresses, pages at the server's address; its back button returns to the list.
        Assert.True(game.Click("About"));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Privacy Policy"));
        Assert.True(game.Click("Terms of Service"));
        string server = "http://127.0.0.1:" + game.Port + "/";
        Assert.Equal(new[] { server + "privacy", server + "terms" }, EngineHost.OpenedUrls);
        game.Tap(50, 40);
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Sound"));
        game.RunUntilIdle(600, 10);
        Assert.NotNull(GUIRecorder.Find("Music", "Label"));
        HostInput.Click(GUIRecorder.FindAll("On", "Label").First());
        game.Settle();
        Assert.Equal(0, PlayerPrefs.GetInt("GAME_MUSIC", 1));
        Assert.NotNull(GUIRecorder.Find("Off", "Label"));
        // The notifications page shows its three switches: the city's, the marches' and the mail's.
        game.Tap(50, 40);
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Notifications"));
        game.RunUntilIdle(600, 10);
        Assert.NotNull(GUIRecorder.Find("City", "Label"));
        Assert.NotNull(GUIRecorder.Find("Marches", "Label"));
        Assert.NotNull(GUIRecorder.Find("Mail", "Label"));
    }

    [Fact]
    public void TheChromesButtonRowScrollsSidewaysToItsRankButtonWhichOpensTheLeaderboardOfThePlayersAndItsHelp()
    {
        using var game = NewPlayer.OnTheMainScreen();
        int other = SocialWorldBoot.SignUp(game, "device-2");
        Assert.NotNull(GUIRecorder.Find("Inventory", "Button"));
        Assert.Null(GUIRecorder.Find("Rank", "Button"));

        game.Drag(600, 900, 100, 900);
        game.RunUntilIdle(3000, 30);
        Assert.Null(GUIRecorder.Find("Inventory", "Button"));
        Assert.True(game.Click("Rank"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is LeaderboardMenu, 300));
        game.RunUntilIdle(3000, 30);
        // Both players' rows, and the player's own row under them.
        Assert.NotNull(GUIRecorder.Find("Player" + other, "Label"));
        string me = GameMain.instance().getSeed()["player"]["name"].Value as string;
        Assert.Equal(2, GUIRecorder.Records.Count(r => r.Kind == "Label" && r.Text == me && r.Rect.y > 400));
        var help = ((LeaderboardMenu)MenuMgr.instance.GetCurMenu()).btnHelp;
        game.Tap(help.ScreenRect.center.x, help.ScreenRect.center.y);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is InGameHelp, 300));
        game.RunUntilIdle(600, 10);
        Assert.NotNull(GUIRecorder.Find("What is glory?", "Label"));
    }

    // The language page's rows: a language's name and its radio button under it.
    [Fact]
    public void TheLanguageChosenInTheSettingsIsTheGamesWhenItHasStartedAgain()
    {
        using var game = NewPlayer.OnTheMainScreen();
        OpenTheProfile(game);
        Assert.True(game.Click("Settings"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerSetting, 300));
        game.RunUntilIdle(600, 10);
        // An account made first: its form closes the settings, which open again for the language.
        Assert.True(game.Click("Account"));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Create an account"));
        game.RunUntilIdle(600, 10);
        foreach (var (field, text) in GUIRecorder.FindAll("", "TextField").TakeLast(3).Zip(new[] { "a@b.com", "secret1", "secret1" })) {
            game.Tap(field.Rect.center.x, field.Rect.center.y);
            game.Type(text);
        }
        Assert.True(game.Click("Create"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerInfo, 300));
        Assert.Equal("a@b.com", Datas.instance().getEmail());
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Settings"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerSetting, 300));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Language"));
        game.RunUntilIdle(600, 10);
        Rect french = GUIRecorder.Find("French", "Label").Rect;
        HostInput.Click(GUIRecorder.Records.First(r => r.Kind == "Toggle" && r.Rect.y > french.y && r.Rect.y < french.y + 100));
        game.Settle();
        Assert.True(game.Click("OK"));
        Assert.True(game.RunUntil(() => MenuMgr.instance?.MainChrom != null && GameMain.instance()?.getSeed() != null, 6000));
        Assert.Equal("fr", Datas.instance().getGameLanguageAb());
        // The next start's main screen (its gamble greets the player) has the words of the chrome's buttons.
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is GambleMenu, 3000));
        Assert.Contains("\"Inventory\"", game.Screen());
        Assert.Contains("\"Building\"", game.Screen());
        // Settings, opened again, shows each of its rows once, and so does a drag on them.
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("button_home_normal"));
        game.RunUntilIdle(600, 10);
        game.Drag(600, 900, 100, 900);
        game.RunUntilIdle(3000, 30);
        Assert.True(game.Click("Settings"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerSetting, 300));
        game.RunUntilIdle(600, 10);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "Account", "Display", "Sound" }.Select(t => GUIRecorder.FindAll(t, "Label").Count()));
        game.Drag(320, 600, 320, 300);
        game.RunUntilIdle(600, 10);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "Account", "Display", "Sound" }.Select(t => GUIRecorder.FindAll(t, "Label").Count()));
    }

    [Fact]
    public void TheProfilesSupportButtonSendsTheReportOfABugButNotABlankOne()
    {
        using var game = NewPlayer.OnTheMainScreen();
        string[] Reports() {
            string[] sent = null;
            game.Server.Edit(s => sent = (s["clientReports"] as System.Text.Json.Nodes.JsonArray ?? new System.Text.Json.Nodes.JsonArray())
                .Where(r => (string)r["name"] == "reportBug").Select(r => (string)r["fields"]["message"]).ToArray());
            return sent;
        }
        OpenTheProfile(game);
        Assert.True(game.Click("Support"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is BugsAndIssues, 300));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("Send"));
        game.RunUntilIdle(600, 10);
        Assert.IsType<BugsAndIssues>(MenuMgr.instance.GetCurMenu());
        var field = GUIRecorder.Find("", "TextField").Rect;
        game.Tap(field.center.x, field.center.y);
        game.Type("The castle will not upgrade");
        Assert.True(game.Click("Send"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerInfo, 300));
        Assert.Equal(new[] { "The castle will not upgrade" }, Reports());
    }

    // The operator's packages (their product ids begin with the game's prefix) are the shop's rows; a click on a
    // row's price buys through the store, which pays nothing.
    [Fact]
    public void TheEventIconBesideTheMuseumsOpensTheEventCentreOnceTheServerHasAnEvent()
    {
        using var game = NewPlayer.OnTheMainScreen();
        MainChrom chrome = MenuMgr.instance.MainChrom;
        long now = GameServer.City.Now;
        game.Server.Edit(s => s["events"] = System.Text.Json.Nodes.JsonNode.Parse("{\"8\":{\"eventId\":8,\"name\":\"Builders\",\"priority\":1,\"status\":1," +
            $"\"startTime\":{now - 60},\"endTime\":{now + 3600},\"rewardEndTime\":{now + 7200}}}}}"));
        // The seed's next update shows it.
        Assert.True(game.RunUntil(() => chrome.btnEventCenter.isVisible(), 1500));
        Assert.False(chrome.btnEventCenter.rect.Overlaps(chrome.btnRoundTower.rect));
        Assert.True(game.Click("Event_icon_normal"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is EventCenterMenu, 300));
    }

    [Fact]
    public void GetMoreOpensTheShopWithTheServersPackagesAndABuyThroughTheStoreStaysUnpaid()
    {
        using var game = NewPlayer.OnTheMainScreen();
        game.Server.Edit(state => state["settings"] = System.Text.Json.Nodes.JsonNode.Parse("{\"paymentPrefix\":\"com.example.game\",\"paymentPackages\":" +
            "{\"a0\":{\"itunes_productid\":\"com.example.game.tier5\",\"payoutid\":1,\"currency\":50,\"description\":\"50 gems\"}}}"));
        long gems = Payment.instance().DisplayGems;
        Assert.True(game.Click("Get More"));
        Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.Payments.PaymentMenuCS, 300));
        game.RunUntilIdle(600, 10);
        Assert.Single(Object.FindObjectsOfType<fortress.Payments.BasicItem>(), i => i.gameObject.activeInHierarchy);
        Assert.True(game.Click("priceLabel"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.netBlock, 60));
        Assert.True(game.RunUntil(() => !MenuMgr.instance.netBlock, 60));
        Assert.Equal(gems, Payment.instance().DisplayGems);
        // Its close button closes it, and the chrome's buttons answer again.
        Assert.True(game.Click("btnClose"));
        Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() == null, 300));
        Assert.True(game.Click("Inventory"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is InventoryMenu, 300));
    }

    [Fact]
    public void TheShopsBuyNowJumpLandsPastTheOffersWhereverTheListWasScrolled()
    {
        using var game = NewPlayer.OnTheMainScreen();
        // The shop's list laid out below its panel's origin, as a prefab may place it.
        var prefab = (GameObject)Resources.Load("Prefabs/NGUI/PaymentMenuCS");
        prefab.GetComponentsInChildren<UIScrollView>(true)[0].transform.localPosition = new Vector3(0, -40, 0);
        Assert.True(game.Click("Get More"));
        Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.Payments.PaymentMenuCS, 300));
        game.RunUntilIdle(600, 10);
        var shop = (fortress.Payments.PaymentMenuCS)MenuMgrCS.getInstance().GetCurNGUIMenu();
        var list = shop.GetComponentInChildren<UIScrollView>();
        Vector3 start = list.transform.localPosition;
        float offers = NGUIMath.CalculateRelativeWidgetBounds(shop.GetComponentInChildren<fortress.Payments.BlueLightItem>().transform, true).size.y;

        list.MoveRelative(new Vector3(0, 30, 0));
        // The beginner offer's buy-now button calls this.
        shop.BuyNow();
        Assert.Equal(start.y + offers, list.transform.localPosition.y);
        Assert.Equal(start.y, list.transform.localPosition.y + list.panel.clipOffset.y);
    }
}
