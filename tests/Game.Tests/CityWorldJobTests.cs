using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// The city's other jobs: a field's production, the god buff and the guardian statue, a new
// city and the switch to it, the watchtower, the mini-games. One boot (CityJobTests.Boot) for the
// class; each test counts from what it finds, so the others' changes do not matter.
public sealed class CityWorld : IDisposable {
    public readonly Game Game = CityJobTests.Boot();
    public void Dispose() => CityJobTests.End(Game);
}

[Collection("Engine")]
public class CityWorldJobTests : IClassFixture<CityWorld>
{
    readonly Game game;
    public CityWorldJobTests(CityWorld world) { game = world.Game; }

    static HashObject Seed => GameMain.instance().getSeed();
    static int City => GameMain.instance().getCurCityId();

    void Await(Func<bool> done) => Assert.True(game.RunUntil(done, 600), "no answer");

    // The player's seed on the server, changed or read by the operator.
    JsonObject ServerSeed(Action<JsonObject> change = null) {
        JsonObject copy = null;
        game.Server.Edit(s => {
            var seed = s["players"][Datas.instance().tvuid().ToString()]["seed"].AsObject();
            change?.Invoke(seed);
            copy = seed.DeepClone().AsObject();
        });
        return copy;
    }

    static long Num(JsonNode n) => GameServer.KnightsSeed.Num(n);

    // The player gets the items: on the server and in the client's count, as after a purchase.
    void Give(int itemId, int count) {
        ServerSeed(s => GameServer.City.AddItem(s, itemId, count));
        MyItems.instance().AddItem(itemId, count);
    }

    [Fact]
    public void AFarmOnAFieldChargesItsCostAndRaisesTheFoodRateWhenItLands()
    {
        int cid = City;
        var res = Resource.instance();
        double wood = res.getCountForType(2, cid);
        int rate = res.GetBaseProduction(1, cid);
        Building.instance().buildAction(1, 0, 101);
        Await(() => BuildingQueueMgr.instance().first(cid) != null);
        var build = BuildingQueueMgr.instance().first(cid);
        Assert.Equal((1, 101, 30L), (build.itemType, build.slotId, build.needed));
        Assert.Equal(wood - 100, res.getCountForType(2, cid));
        // A one-minute hourglass lands it; the sync after it brings the server's rate: 100 more an hour.
        var sped = new CityJobTests.Done();
        SpeedUp.instance().apply(SpeedUp.PLAYER_ACTION_CONSTRUCT, 1, build.id, build, sped);
        Await(() => sped.Args != null);
        BuildingQueueMgr.instance().update();
        BuildingQueueMgr.instance().update();
        Await(() => res.GetBaseProduction(1, cid) != rate);
        Assert.Equal(rate + 100, res.GetBaseProduction(1, cid));
        Assert.Equal(2, Building.instance().getCountForType(1, cid));
    }

    [Fact]
    public void TheGodBuffsLevelUpTakesItsItemsRaisesItsPercentAndPutsOutTheStatuesStar()
    {
        int cid = City;
        // The server flags the resource buff as ready: the next sync brings it and the statue shows it.
        ServerSeed(s => s["cityBuff"][cid.ToString()]["4"]["levelup"] = true);
        var synced = new CityJobTests.Done();
        UpdateSeed.instance().update_seed_ajax(true, synced);
        Await(() => synced.Args != null);
        Assert.True(fortress.Map.GuardianStatueLogic.Instance.HasBuffLevelUp);

        Give(3905, 2);
        var buffs = GodBuffData.getInstance();
        buffs.getBufferList(cid);
        buffs.exchange((int)GodBuffType.RESOURCE);
        Await(() => MyItems.instance().countForItem(3905) == 0);
        // Level 1 of the table: 2 of item 3905 for 10 % more of each resource.
        buffs.getBufferList(cid);
        Assert.Equal("1", buffs.getCurBuffLevel(GodBuffType.RESOURCE));
        Assert.Equal("10", buffs.getCurBuffValue(GodBuffType.RESOURCE));
        Assert.Equal(1, Num(ServerSeed()["cityBuff"][cid.ToString()]["4"]["lelvel"]));
        fortress.Map.GuardianStatueLogic.Instance.UpdateBuildingState();
        Assert.False(fortress.Map.GuardianStatueLogic.Instance.HasBuffLevelUp);
    }

    // The player, at level 10, holds the plain at (2,1) beside the city (the operator's change, read by the restart):
    // the city list's first new city lists the plain, which opens the naming of the city; its build asks for a
    // restart, after which the world map shows the city on that tile and the city list switches to the new city and back.
    [Fact]
    public void ANewCityIsBuiltOnThePlainReadByTheRestartAndTheGameSwitchesToIt()
    {
        int home = City, tile = 1;
        ServerSeed(s => {
            s["player"]["title"] = 10;
            s["wilderness"]["city" + home]["t" + tile] = new JsonObject { ["tileId"] = tile, ["xCoord"] = 2, ["yCoord"] = 1, ["tileType"] = 50, ["tileLevel"] = 1 };
        });
        Restart();
        OpenCityList();
        var build = GUIRecorder.FindAll("Build a new city", "Label").First();
        game.Tap(build.Rect.center.x, build.Rect.center.y);
        Await(() => MenuMgr.instance.GetCurMenu() is CreatNewCity);
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("(2,1)"));
        game.RunUntilIdle(600, 10);
        var naming = ((CreatNewCity)MenuMgr.instance.GetCurMenu()).cityName.nameTextfiled;
        game.Tap(naming.ScreenRect.center.x, naming.ScreenRect.center.y);
        game.Type("Avalon");
        Assert.True(game.Click("Create"));
        Await(() => ServerSeed()["cities"].AsObject().Count == 2);
        game.RunUntilIdle(600, 10);
        Assert.Contains("\"Your new city is built. Restart to enter it.\"", game.Screen());
        var city = ServerSeed()["cities"].AsObject().Select(c => c.Value).Single(c => Num(c["a6"]) == 2);
        Assert.Equal(("Avalon", 2L, 1L), (city["a1"].ToString(), Num(city["a2"]), Num(city["a3"])));
        int cid = (int)Num(city["a0"]);

        Assert.True(game.Click("Restart"));
        Assert.True(game.RunUntil(() => GameMain.instance()?.getSeed()?["cities"]?["a1"] != null, 3000));
        Restart(false);
        // The world map shows the city on the plain's tile (the plain, with its new-city button, is gone).
        Assert.True(game.Click("button_switchview_city_normal"));
        game.RunUntilIdle(600, 30);
        Assert.True(game.Click("button_switchview_field_normal"));
        game.RunUntilIdle(3000, 60);
        var shown = MapMemCache.instance().getTileInfoData("l_2_t_1");
        Assert.Equal((51, "Avalon"), (fortress.Global.INT32(shown["tileType"]), shown["cityName"].Value));
        Assert.True(game.Click("button_switchview_worldmap_normal"));
        game.RunUntilIdle(3000, 60);
        try {
            SwitchTo("Avalon");
            Assert.Equal((cid, cid), (City, Datas.instance().getCityId()));
            Assert.Equal(5000, Resource.instance().getCountForType(1, cid));
        } finally {
            SwitchTo(GameMain.instance().getCityNameById(home));
        }
        Assert.Equal(home, City);
    }

    // The restart, and the menu it opens (the gamble's free play) closed by its back (or close) button.
    void Restart(bool start = true)
    {
        if (start) NewPlayer.Restart(game);
        Assert.True(game.RunUntil(() => GameMain.instance()?.getSeed() != null, 3000));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is GambleMenu || !"true".Equals(Seed["hasFreePlay"]?.Value), 600));
        game.RunUntilIdle(3000, 30);
        for (int i = 0; i < 3 && MenuMgr.instance.GetCurMenu() != MenuMgr.instance.MainChrom; i++) {
            var close = MenuMgr.instance.GetCurMenu() is ComposedMenu m ? m.menuHead.btn_back : MenuMgr.instance.GetCurMenu().btnClose;
            game.Tap(close.ScreenRect.center.x, close.ScreenRect.center.y);
            game.RunUntilIdle(600, 30);
        }
    }

    // The chrome's city button: the list of the cities.
    void OpenCityList()
    {
        var cities = MenuMgr.instance.MainChrom.btnCities;
        game.Tap(cities.ScreenRect.center.x, cities.ScreenRect.center.y);
        Await(() => MenuMgr.instance.GetCurMenu() is NewCities);
        game.RunUntilIdle(600, 10);
    }

    // The city's row in the list.
    void SwitchTo(string name)
    {
        OpenCityList();
        var row = GUIRecorder.Records.First(r => r.Kind == "Label" && r.Text != null && r.Text.StartsWith(name + " ("));
        game.Tap(row.Rect.center.x, row.Rect.center.y);
        game.RunUntilIdle(3000, 30);
    }

    [Fact]
    public void TheSeedsWheelGameOpensItAndTheChromesWheelTimerCountsDown()
    {
        // The wheel game open for an hour more (the operator's change), read by the restart.
        long now = GameMain.unixtime();
        ServerSeed(s => s["wheelgame"] = new JsonObject { ["startTime"] = now - 60, ["endTime"] = now + 3600 });
        NewPlayer.Restart(game);
        Assert.True(game.RunUntil(() => GameMain.instance()?.getSeed()?["wheelgame"] != null, 3000));
        game.RunUntilIdle(3000, 30);
        var wheel = WheelGameDataProvider.GetInstance();
        Assert.True(wheel.IsWheelGameEnabled);
        Assert.Equal(now + 3600, wheel.endTime);
        // The chrome's wheel timer counts down each second.
        var label = MenuMgr.instance.MainChrom.labelWheel;
        string first = label.txt;
        Assert.Matches(@"^(01:00:0\d|59:\d\d)$", first);
        Await(() => label.txt != first && label.txt == wheel.TimeLeftStr(false));
    }

    // Another player's attack on the city, while it comes: the watchtower, put up, lists it under its incoming attacks with
    // its target (the city, its tile's kind and place) from the next seed update, and its row opens its page with the attacker and the
    // arrival; recalled, it leaves the list.
    [Fact]
    public void TheWatchtowerHidesTheCityForADayForFiveGemsAndListsAnAttackComing()
    {
        int cid = City;
        ServerSeed(s => GameServer.City.SetGems(s, 10, 0));
        Seed["player"]["gems"].Value = "10";
        Watchtower.instance().useHide();
        Await(() => Watchtower.instance().remainingAntiScoutingTime > 0);
        Assert.InRange(Watchtower.instance().remainingAntiScoutingTime, 86390, 86400);
        Assert.Equal(5, Resource.instance().getGems());
        var server = ServerSeed();
        Assert.Equal(5, Num(server["player"]["gems"]));
        Assert.True(Num(server["antiscouting"]["city" + cid]) > GameMain.unixtime());

        int other = SocialWorldBoot.SignUp(game, "device-2"), from = other * 10 + 1;
        game.Server.Edit(s => s["players"][other.ToString()]["seed"]["units"]["city" + from]["unt2"] = 10);
        HashObject city = Seed["cities"]["a0"];
        var sent = SocialWorldBoot.Post(game, "march", "device-2", other, ("cid", from), ("type", 4), ("xcoord", city["a2"].Value), ("ycoord", city["a3"].Value), ("u2", 10));
        CityJobTests.PutUp(game, 14, 6);
        Assert.True(game.RunUntil(() => Seed["queue_atkinc"]["m" + sent["marchId"]] != null, 1200));
        CityJobTests.Open<WatchTowerMenu>(game, "Watchtower");
        CityJobTests.Tap(game, "Incoming Attacks");
        string target = "\"Target: " + city["a1"].Value + "-City (" + city["a2"].Value + "," + city["a3"].Value + ")\"";
        Assert.Contains(target, game.Screen());
        // Its row opens its page: the attacker (a player without a name of his own) and the time to its arrival; Back returns to the list.
        CityJobTests.Tap(game, target.Trim('"'));
        Assert.Contains("\"Player" + other + "\"", game.Screen());
        Assert.Matches(@"""Arrival"" .*\n  Label \S+ \S+ ""00:0\d:\d\d""", game.Screen());
        game.Tap(55, 240);
        game.RunUntilIdle(600, 10);
        Assert.Contains(target, game.Screen());
        Assert.True((bool)SocialWorldBoot.Post(game, "undefend", "device-2", other, ("cid", from), ("mid", sent["marchId"]))["ok"]);
        Assert.True(game.RunUntil(() => !game.Screen().Contains(target), 1200));
        Assert.Contains("\"No attacks are coming.\"", game.Screen());
        CityJobTests.Home(game);
    }

    static readonly int[] Prizes = { 1, 2, 3, 5, 7, 102, 351, 901, 922, 10003, 10011 };
    static long PrizesHeld() => Prizes.Sum(p => MyItems.instance().countForItem(p));

    [Fact]
    public void TheGamblesFreeRoundGivesTheServersPrizeAndSpendsTheFreePlay()
    {
        MenuMgr.instance.PushMenu("GambleMenu", null);
        game.RunUntilIdle(300, 10);
        var gamble = MenuMgr.instance.GetMenu("GambleMenu") as GambleMenu;
        long held = PrizesHeld();
        Assert.Equal("true", Seed["hasFreePlay"].Value);
        gamble.chooseMmbCard(0);
        Await(() => PrizesHeld() == held + 1);
        Assert.Equal("false", Seed["hasFreePlay"].Value);
        Assert.Equal("false", ServerSeed()["hasFreePlay"].ToString());
        MenuMgr.instance.PopMenu("");
        game.RunUntilIdle(300, 10);
    }

    [Fact]
    public void TheShootingGamesRoundTakesTheEventsItemsAndGivesAPrize()
    {
        // The shooting game's event: a round takes 2 of item 3906.
        game.Server.Edit(s => (s["settings"] ??= new JsonObject())["gambleEvent"] = new JsonObject { ["itemid"] = 3906, ["count"] = 2, ["icon"] = new JsonArray() });
        Give(3906, 2);
        var model = new GameObject("shootGame").AddComponent<GambleModelJ>();
        var round = new Hashtable();
        model.UpdateAdvancedGambleInfo(round);
        Await(() => round["tokenId"] != null);
        Assert.Equal((3906, 2), ((int)round["tokenId"], (int)round["requiredToken"]));
        HashObject shot = null;
        model.RegisterReceiveChestResult(r => shot = r);
        model.GetResultForSelectChest(1, 0);
        Await(() => shot != null);
        int prize = fortress.Global.INT32(shot["prize"]);
        Assert.Contains(prize, Prizes);
        var server = ServerSeed();
        Assert.Equal(0, Num(server["items"]["i3906"]));
        Assert.True(Num(server["items"]["i" + prize]) >= 1);
        UnityEngine.Object.Destroy(model.gameObject);
    }

    [Fact]
    public void TheCardFlipOpensTwoCardsOfTheServersBoardForOneFreeTurn()
    {
        var cards = new GameObject("cardFlip").AddComponent<fortress.Controllers.CardFlipGame.CardFlipGameController>();
        cards.ReqGameInit();
        Await(() => cards.MAX_FREE_TURN == 3);
        Assert.True(cards.IsInGame);
        int turns = cards.FreeTurnLeft;
        cards.ReqFlipCard(1);
        Await(() => cards.TryGetBoardCache(1, out _));
        cards.ReqFlipCard(2);
        Await(() => cards.TryGetBoardCache(2, out _));
        Assert.Equal(turns - 1, cards.FreeTurnLeft);
        cards.TryGetBoardCache(1, out int first);
        cards.TryGetBoardCache(2, out int second);
        Assert.All(new[] { first, second }, s => Assert.Contains(s, new[] { 6081, 6082, 6083 }));
        // A new game asked for while this one runs: the server refuses it, and the board stays.
        bool answered = false;
        UnityNet.RegistNetCallbackListener("memoryGame.php", (ok, result) => answered = true);
        cards.ReqOpenNewGame();
        Await(() => answered);
        Assert.True(cards.TryGetBoardCache(1, out int kept));
        Assert.Equal(first, kept);
        UnityEngine.Object.Destroy(cards.gameObject);
    }

    [Fact]
    public void TheCardFlipInDebugModePlaysOnItsOwnBoardAndFollowsTheGameTime()
    {
        var go = new GameObject("cardFlip");
        go.SetActive(false);
        var cards = go.AddComponent<fortress.Controllers.CardFlipGame.CardFlipGameController>();
        cards.OnDebugEnable(true);
        go.SetActive(true);
        cards.ReqGameInit();
        Assert.True(cards.IsInGame);
        Assert.Equal((0, 2), (cards.FreeTurnLeft, cards.PayTurnLeft));
        // Its free turns come back 25 seconds after it starts.
        cards.OnUpdateGameTime(fortress.GameMainCS.unixTimeFromSystem() + 30);
        Assert.Equal(3, cards.FreeTurnLeft);
        UnityEngine.Object.Destroy(cards.gameObject);
    }
}
