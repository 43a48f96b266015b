using System;
using System.Linq;
using System.Text.Json.Nodes;
using Boo.Lang;
using GameHost;
using Xunit;
using static SocialWorldBoot;

// Marches, the campaign, the world boss and the leaderboards through the game's own menus and
// classes, the server's answers from its stand-in. The operator gives the player troops and the
// buildings a march needs (the server's seed and the client's, as after a training and a build).
[Collection("Engine")]
public class MarchTests : IDisposable
{
    // An exception in the game's code fails the test that caused it.
    internal static Game Start(int troops = 0)
    {
        var g = Boot();
        UnityEngine.EngineHost.RethrowExceptions = true;
        if (troops > 0) Muster(g, troops);
        return g;
    }

    public void Dispose() => UnityEngine.EngineHost.RethrowExceptions = false;

    internal static int Me => Datas.instance().tvuid();
    internal static int City => GameMain.instance().getCurCityId();
    internal static HashObject MySeed => GameMain.instance().getSeed();

    // The player's troops of unit 2 and a rally point (type 12) and generals' quarters (type 7) at level 1.
    internal static void Muster(Game g, int troops)
    {
        string c = "city" + City;
        g.Server.Edit(s => {
            var seed = s["players"][Me.ToString()]["seed"];
            seed["units"][c]["unt2"] = troops;
            seed["buildings"][c]["pos2"] = GameServer.Seed.Arr("12", "1", "2", 9002);
            seed["buildings"][c]["pos3"] = GameServer.Seed.Arr("7", "1", "3", 9003);
        });
        MySeed["units"][c]["unt2"] = new HashObject(troops);
        MySeed["buildings"][c]["pos2"] = Arr("12", "1", "2", 9002);
        MySeed["buildings"][c]["pos3"] = Arr("7", "1", "3", 9003);
        Barracks.instance().UpadateAllTroop();
    }

    // A new player to whom the operator gave troops of unit 2, a rally point, generals' quarters and the scout's
    // research (6) at level 1 (and what more gives) in the server's state, which the game reads at its next start.
    internal static Game Mustered(int troops = 100, Action<JsonNode, string> more = null)
    {
        var g = NewPlayer.OnTheMainScreen();
        string c = "city" + City;
        g.Server.Edit(s => {
            var seed = s["players"][Me.ToString()]["seed"];
            seed["units"][c]["unt2"] = troops;
            seed["buildings"][c]["pos2"] = GameServer.Seed.Arr("12", "1", "2", 9002);
            seed["buildings"][c]["pos3"] = GameServer.Seed.Arr("7", "1", "3", 9003);
            seed["tech"]["tch6"] = "1";
            more?.Invoke(seed, c);
        });
        g = NewPlayer.Again(g);
        UnityEngine.EngineHost.RethrowExceptions = true;
        return g;
    }

    // The world map as the main screen's view switch reaches it (the city's field, then the map), around the
    // new player's city at (1,1) (or east of it, after the drags); a tap on a tile (below its middle, where the info's
    // buttons are not) opens its info.
    internal static TileInfoPopUp TileInfo(Game g, string tile, int drags = 0)
    {
        for (int i = 0; i < 2 && !g.Screen().Contains("bg=button_switchview_worldmap_normal"); i++) {
            Assert.True(g.Click("button_switchview_city_normal") || g.Click("button_switchview_field_normal"));
            g.RunUntilIdle(3000, 60);
        }
        for (int i = 0; i < drags; i++) {
            g.Drag(600, 700, 100, 700);
            g.RunUntilIdle(600, 30);
        }
        var at = Scenes.Clickables().Single(c => c.Name == tile).At;
        g.Tap(at.x, at.y + 35);
        g.RunUntilIdle(600, 30);
        return GameMain.instance().GetTilePopupManager().GetOldTilePopUpCom();
    }

    internal static void TapOn(Game g, UIObject part) => g.Tap(part.ScreenRect.center.x, part.ScreenRect.center.y);

    // The march menu's general page: the first general's row picked, Next.
    static MarchMenu GeneralPicked(Game g)
    {
        Wait(g, () => MenuMgr.instance.GetCurMenu() is MarchMenu);
        g.RunUntilIdle(600, 10);
        var menu = (MarchMenu)MenuMgr.instance.GetCurMenu();
        TapOn(g, ((MarchGeneralItem)menu.scroll_general.items[0]).radioBtn);
        Assert.True(g.Click("Next"));
        g.RunUntilIdle(600, 10);
        return menu;
    }

    // The troops page: the count typed into the first troop's field, Next (to the boosts' page).
    static void TroopsTyped(Game g, MarchMenu menu, int troops)
    {
        TapOn(g, ((MarchResourceItem2)menu.scroll_troop.items[0]).input_number);
        g.Type(troops.ToString());
        Assert.True(g.Click("Next"));
        g.RunUntilIdle(600, 10);
    }

    // The rally point's marches (back in the city).
    static void ToTheMarches(Game g)
    {
        g.RunUntilIdle(600, 30);
        if (g.Click("button_switchview_worldmap_normal"))
            g.RunUntilIdle(3000, 60);
        Assert.True(g.Click("Rally Point"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Troop Movement"));
        g.RunUntilIdle(600, 30);
    }

    static HashObject Arr(params object[] v)
    {
        var h = new HashObject();
        for (int i = 0; i < v.Length; i++) h["a" + i] = new HashObject(v[i]);
        return h;
    }

    internal static JsonObject ServerMarches(Game g)
    {
        JsonObject m = null;
        g.Server.Edit(s => m = s["players"][Me.ToString()]["seed"]["outgoing_marches"]["c" + City].DeepClone().AsObject());
        return m;
    }

    internal static long N(JsonNode n) => GameServer.KnightsSeed.Num(n);

    // The march menu as the map's tile menu opens it (target and type), its pages gone through: the
    // general (row 0), the troops typed into the first row, the boosts; the march's answer awaited.
    internal static MarchMenu SendMarch(Game g, Hash param, int troops) =>
        SendMarch(g, () => MenuMgr.getInstance().PushMenu("MarchMenu", param, "trans_pop"), troops);

    internal static MarchMenu SendMarch(Game g, Action open, int troops)
    {
        open();
        Wait(g, () => MenuMgr.getInstance().Top() is MarchMenu);
        var menu = (MarchMenu)MenuMgr.getInstance().Top();
        g.RunUntilIdle(600, 30);
        if (Page(menu) == menu.con_general)
        {
            menu.handleItemAction("march_general_select", menu.scroll_general.GetDataItem(0));
            menu.btn_next.Click(null);
        }
        ((MarchResourceItem2)menu.scroll_troop.items[0]).handlerFilterInputFunc("", troops.ToString());
        menu.btn_next.Click(null);
        return menu;
    }

    internal static UIObject Page(MarchMenu menu) => ((NavigatorController)menu.getmyNavigator()).topUI;

    // The hills of level 4 at (3,2), beside the city: 80 defenders, who fall to 100 troops (40 lost). The won tile is
    // the player's, its troops stay on it (encamped) till recalled. Then another player's city and a barbarian camp.
    [Fact]
    public void AnAttackFromATilesInfoWinsTheTileItsReportIsInTheMessagesAndTheSurvivorsComeBackWhenRecalled()
    {
        using var g = Mustered(100);
        TileInfo(g, "l_3_t_2");
        Assert.True(g.Click("Attack"));
        TroopsTyped(g, GeneralPicked(g), 100);
        Assert.True(g.Click("Attack"));
        Wait(g, () => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom);
        ToTheMarches(g);
        Assert.True(Shown("Label", "(3,2)") && Shown("Label", "Attack"));
        Wait(g, () => Shown("Label", "Encamped"));
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 30);

        // The report in the messages, opened: each side's fought and survivors.
        void Report(string report, params string[] lines)
        {
            Assert.True(g.Click("Messages"));
            g.RunUntilIdle(600, 30);
            Assert.True(g.Click("Reports"));
            Wait(g, () => Shown("Label", report));
            Assert.True(g.Click(report));
            g.RunUntilIdle(600, 30);
            g.Drag(320, 560, 320, 230);
            g.Drag(320, 560, 320, 230);
            Assert.All(lines, line => Assert.True(Shown("Label", line), line));
            Assert.True(g.Click("button_home_normal"));
            g.RunUntilIdle(600, 30);
        }
        // The tile info's attack with the troops, in the rally point's marches till it is home with the city's troops left.
        void AttackFromTheInfo(string place, int troops, int left)
        {
            Assert.True(g.Click("Attack"));
            TroopsTyped(g, GeneralPicked(g), troops);
            Assert.True(g.Click("Attack"));
            Wait(g, () => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom);
            ToTheMarches(g);
            Assert.True(Shown("Label", place));
            Wait(g, () => Shown("Label", "No marches are under way."), 15000);
            Assert.Equal(left, MySeed["units"]["city" + City]["unt2"].INT32());
            Assert.True(g.Click("button_home_normal"));
            g.RunUntilIdle(600, 30);
        }
        Report("(" + MySeed["player"]["name"].Value + ") Attacked (3,2) - Hills Lv 4", "Fought:100", " / 60", "Fought:80", " / 40");

        ToTheMarches(g);
        Assert.True(g.Click("(3,2)"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Recall"));
        Wait(g, () => Shown("Label", "No marches are under way."));
        Assert.Equal(60, MySeed["units"]["city" + City]["unt2"].INT32());
        Assert.True(g.Click("My Troops"));
        g.RunUntilIdle(600, 30);
        Assert.True(Shown("Label", "60"));
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 30);

        // The second player's city at (21,1), three drags east, its 40 troops out of beginner protection (the operator's):
        // the 60 attack it, 20 fall on each side. Both players have the report, the 40 left come home, the other city keeps
        // 20, and the rally point takes the next march.
        int other = SignUp(g, "device-2");
        g.Server.Edit(s => {
            var seed = s["players"][other.ToString()]["seed"];
            seed["units"]["city" + (other * 10 + 1)]["unt2"] = 40;
            seed["player"]["warStatus"] = 1;
        });
        TileInfo(g, "l_21_t_1", 3);
        AttackFromTheInfo("(21,1)", 60, 40);
        Report("(" + MySeed["player"]["name"].Value + ") Attacked (21,1)", "Fought:60", " / 40", "Fought:40", " / 20");
        JsonObject theirs = Post(g, "newShowMarchReportsList", "device-2", other, ("maxId", 0))["arReports"].AsObject();
        Assert.Equal(((long)Me, 4L), (N(theirs.Single().Value["side1PlayerId"]), N(theirs.Single().Value["marchType"])));
        g.Server.Edit(s => Assert.Equal(20, N(s["players"][other.ToString()]["seed"]["units"]["city" + (other * 10 + 1)]["unt2"])));
        TileInfo(g, "l_21_t_1");
        Assert.True(g.Click("Attack"));
        Wait(g, () => MenuMgr.instance.GetCurMenu() is MarchMenu);

        // The barbarian camp of level 7 at (21,4) (the server's wild land), the map drawn up to it: its info shows its
        // might; its 140 defenders beat the 40, 20 fall on each side, and the camp's report is in the messages.
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("btnClose"));
        g.RunUntilIdle(600, 30);
        g.Drag(320, 700, 320, 400);
        g.RunUntilIdle(600, 30);
        TileInfo(g, "l_21_t_4");
        Assert.True(Shown("Label", "Barbarian Camp(Lv 7)") && Shown("Label", "Might: 49,000"), g.Screen());
        AttackFromTheInfo("(21,4)", 40, 20);
        Report("(" + MySeed["player"]["name"].Value + ") Attacked (21,4) - Barbarian Camp Lv 7", "Fought:40", " / 20", "Fought:140", " / 120");
    }

    // The operator gave the player the grassland at (2,3) (held by the city) and two 1-minute hourglasses.
    [Fact]
    public void AnAttackWithoutTroopsIsRefusedAndAReinforcementOfTheOwnTileIsSpedUpThere()
    {
        using var g = Mustered(100, (seed, c) => {
            seed["wilderness"] = new JsonObject { [c] = new JsonObject { ["t1601"] = JsonNode.Parse(@"{""tileId"":1601,""xCoord"":2,""yCoord"":3,""tileType"":10,""tileLevel"":2}") } };
            seed["items"]["i1"] = 2;
        });
        TileInfo(g, "l_3_t_2");
        Assert.True(g.Click("Attack"));
        var menu = GeneralPicked(g);
        Assert.True(g.Click("Next"));
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", Datas.getArString("Error.March_NeedTroops")));
        Assert.True(g.Click("OK"));
        TapOn(g, menu.btnClose);
        g.RunUntilIdle(600, 30);

        TileInfo(g, "l_2_t_3");
        Assert.True(g.Click("Reinforce"));
        TroopsTyped(g, GeneralPicked(g), 50);
        Assert.True(g.Click("Reinforce"));
        Wait(g, () => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom);
        ToTheMarches(g);
        Assert.True(g.Click("(2,3)"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Speed Up"));
        Wait(g, () => MenuMgr.instance.GetCurMenu() is SpeedUpMenu);
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Use"));
        // The way there (30 seconds) ends at once: the troops are on the tile.
        Wait(g, () => Shown("Label", "Encamped"), 300);
        Assert.Equal(2, N(ServerMarches(g).Single().Value["marchStatus"]));
    }

    [Fact]
    public void AnAttackFromTheTilesMenuTakesTheGeneralAndTheTroopsThereAndBack()
    {
        using var g = Start(100);
        // The city stands at (1,1): 30 tiles to (31,1), 10 seconds a tile.
        var menu = SendMarch(g, new Hash { { "x", 31 }, { "y", 1 }, { "type", 4 } }, 40);
        Assert.Equal(fortress.Global.timeFormatStr(300), menu.l_mtile.txt);
        menu.btn_next.Click(null);
        Wait(g, () => ServerMarches(g).Count == 1);
        var march = ServerMarches(g).Single().Value;
        Assert.Equal(40, N(march["unit2Count"]));
        Assert.Equal(4, N(march["marchType"]));
        Assert.Equal(((GeneralInfoVO)menu.scroll_general.GetDataItem(0)).knightId, N(march["knightId"]));
        Wait(g, () => !(MenuMgr.getInstance().Top() is MarchMenu));
        Assert.Equal(60, MySeed["units"]["city" + City]["unt2"].INT32());
        MarchVO mine = March.instance().getMarch((int)N(march["marchId"]));
        Assert.Equal(300, mine.destinationUnixTime - mine.marchUnixTime);
        Assert.Equal(600, mine.returnUnixTime - mine.marchUnixTime);
    }

    // The world map (the main screen's switch, past the field) shows the march out: its marker on the way
    // from the city's tile (1,1) to the target's (4,2).
    [Fact]
    public void AMarchOutShowsOnTheWorldMapBetweenTheCityAndItsTarget()
    {
        using var g = Start(100);
        SendMarch(g, new Hash { { "x", 4 }, { "y", 2 }, { "type", 4 } }, 40).btn_next.Click(null);
        Wait(g, () => !(MenuMgr.getInstance().Top() is MarchMenu));
        GameMain.instance().NextViewState();
        GameMain.instance().NextViewState();
        g.RunUntilIdle(600, 30);
        var at = new System.Collections.Generic.Dictionary<string, UnityEngine.Vector3>();
        var camera = UnityEngine.GameObject.Find("mapCamera").GetComponent<UnityEngine.Camera>();
        foreach (string name in new[] { "l_1_t_1", "l_4_t_2", "troopObj(Clone)" })
            at[name] = camera.WorldToScreenPoint(UnityEngine.GameObject.Find(name).transform.position);
        // Within half a tile (48 of the screen) of the way (the marker sits a little off its tiles).
        Assert.InRange(at["troopObj(Clone)"].x, at["l_1_t_1"].x - 48, at["l_4_t_2"].x + 48);
        Assert.InRange(at["troopObj(Clone)"].y, at["l_4_t_2"].y - 48, at["l_1_t_1"].y + 48);
        // The chrome's line of the march counts down its way there and back, and leaves when the troops are home.
        static string Line() => UnityEngine.GUIRecorder.Records.Select(r => r.Text).FirstOrDefault(t => t != null && (t.StartsWith("Attacking (4,2) ") || t.StartsWith("Returning ")));
        string first = Line();
        Assert.NotNull(first);
        Wait(g, () => Line() != null && Line() != first);
        Wait(g, () => Line()?.StartsWith("Returning ") == true);
        Wait(g, () => Line() == null);
    }

    // The campaign from the chrome's button (on its elite tab: the server opens it to a new player): its campaign tab
    // lists the chapters under their group's title; chapter 1's row opens its map, the map's level its pop-up, whose
    // attack opens the march. Level 1 of map 1001 (130 enemies at the stand-in's count) won: its score, a key and the
    // gold of its row, which the city keeps. Level 2 won, then the boss level, the map's last: its report's key line, the
    // map's third key, and chapter 2's map opens.
    [Fact]
    public void ACampaignLevelOpenedFromItsChapterIsWonWithItsScoreAKeyAndItsGold()
    {
        using var g = Start(200);
        OpenLevel(g, () => {
            Assert.True(g.Click("Campaign"));
            g.RunUntilIdle(600, 10);
            Assert.True(Shown("Label", "The North") && Shown("Label", "The Old Fort"));
            return ((CampaignMenu)MenuMgr.getInstance().GetCurMenu()).scrolllistChapters;
        });
        Assert.True(Shown("Label", "Wolf Pack"));
        long gold = Gold(g);
        var menu = SendMarch(g, () => Assert.True(g.Click("Attack")), 140);
        Assert.Equal(fortress.Global.timeFormatStr(30), menu.l_mtile.txt);
        menu.btn_next.Click(null);
        // The battle's report, shown once the march ends.
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchReport);
        PVEMap map = PVEManager.instance().GetMapByID(1001, 0);
        PVELevel level = map.getLevelByid(1001001);
        Assert.Equal((1, 1235L, 13, 100L), (map.curKeys, level.ScoreDetail.stt, level.resultXp, level.Res[0]));
        Assert.Equal(60, MySeed["units"]["city" + City]["unt2"].INT32());
        Assert.InRange(Gold(g), gold + 100, gold + 110);
        // The report shows the row's gold beside the resources, the rewards' line (no item this time) and the key's picture.
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "100") && Shown("Label", "Rewards") && Shown("Label", "No item found.") && Key());
        // Fought again once its march is back (its 75 survivors join the 60 left in the city).
        Assert.True(g.Click("btnClose"));
        Wait(g, () => MySeed["units"]["city" + City]["unt2"].INT32() == 135);
        TapLevel(g, 0);
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchMenu);
        g.RunUntilIdle(600, 10);
        SendMarch(g, () => Assert.True(g.Click("Attack")), 135).btn_next.Click(null);
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchReport);

        // The campaign's world board: the player above another who has not played.
        int other = SignUp(g, "device-2");
        RankItem[] board = null;
        PVELeaderBoard.ReqPVELeaderBoard(new DelegateCallable(new Action<UnityScript.Lang.Array, int, int, int>((rows, total, size, page) =>
            board = rows.ToBuiltin(typeof(RankItem)) as RankItem[])), PVELeaderBoard.Type.World, "0", "", 1, 10, 0, false);
        Wait(g, () => board != null);
        Assert.Equal(new[] { (1, Me, 1235L), (2, other, 0L) }, board.Select(r => (r.Rank, r.UserId, r.Score)));

        // The second win's report: its gold, no key. Level 2, tapped where the table places it and won (140 enemies): its
        // key; then the boss level it opens (150): its key, the third, on its report's key line, and chapter 2's map
        // opens, its lock page counting map 1001's keys.
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "100") && !Key());
        foreach (var (lv, back, troops, enemy) in new[] { (1, 70, 140, "Bandits"), (2, 130, 150, "Bandit Chief") }) {
            Assert.True(g.Click("btnClose"));
            Wait(g, () => MySeed["units"]["city" + City]["unt2"].INT32() == back);
            Muster(g, 200);
            TapLevel(g, lv);
            Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchMenu);
            g.RunUntilIdle(600, 10);
            Assert.True(Shown("Label", enemy));
            SendMarch(g, () => Assert.True(g.Click("Attack")), troops).btn_next.Click(null);
            Wait(g, () => PVEManager.instance().GetMapByID(1001, 0).curKeys == lv + 1 && MenuMgr.getInstance().Top() is PVEMarchReport);
            g.RunUntilIdle(600, 10);
        }
        Assert.True(Shown("Label", "You found a key!") && Key());
        // The report closed, the map's back button (the next chapter's opening plays), then chapter 2's row.
        BackFromTheMap(g);
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is CampaignMenu);
        g.RunUntilIdle(600, 10);
        var row = (ChapterItem)((CampaignMenu)MenuMgr.getInstance().GetCurMenu()).scrolllistChapters.items[2];
        g.Tap(row.ScreenRect.center.x, row.ScreenRect.center.y);
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is PVEMapMenu);
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "The Old Fort (1/1)") && Shown("Label", "Keys collected        (3/3)"));
    }

    // The chrome's campaign button, a tab's list of chapters (the first row the group's title), the first chapter's
    // row, its map's first level: the level's pop-up.
    internal static void OpenLevel(Game g, Func<ScrollList> chapters)
    {
        Assert.True(g.Click("Campaign"));
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is CampaignMenu);
        g.RunUntilIdle(600, 10);
        var row = (ChapterItem)chapters().items[1];
        g.Tap(row.ScreenRect.center.x, row.ScreenRect.center.y);
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is PVEMapMenu);
        g.RunUntilIdle(600, 10);
        TapLevel(g, 0);
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchMenu);
        g.RunUntilIdle(600, 10);
    }

    // The level's report closed, the map's back button, once the map takes touches again (its refresh half a second
    // after the report, then the next chapter's opening plays).
    internal static void BackFromTheMap(Game g)
    {
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("btnClose"));
        var sub = ((PVEMapMenu)MenuMgr.getInstance().GetCurMenu()).chapterSub;
        g.RunUntilIdle(600, 30);
        Wait(g, () => !sub.disabled);
        g.Tap(sub.btnBack.ScreenRect.center.x, sub.btnBack.ScreenRect.center.y);
    }

    // A tap on the shown map's level (0 its first), where its button stands.
    internal static void TapLevel(Game g, int level)
    {
        var scroll = ((PVEMapMenu)MenuMgr.getInstance().GetCurMenu()).chapterSub.scroll;
        var at = ((PVELevelItem)((PVEMapItem)scroll.items[scroll.GetCurentPage()]).levels[level]).btn.ScreenRect;
        g.Tap(at.center.x, at.center.y);
    }

    static bool Key() => UnityEngine.GUIRecorder.Records.Any(r => r.Background == "keyIcon");

    internal static long Gold(Game g)
    {
        long n = 0;
        g.Server.Edit(s => n = N(s["players"][Me.ToString()]["seed"]["citystats"]["city" + City]["gold"]["a0"]));
        return n;
    }

    // The world boss event 7 (the event center's type 15), running: the seed's update shows the chrome's world boss
    // button, which opens the boss's screen with its ranking, whose attack button opens the march, whose score shows. The server
    // counts the troops on the boss's board, the player above another who hit it with 25 and fourteen who hit it less; rank 1 wins
    // two of item 1. Its score and buy-an-attack windows show only when opened; the ranking pages to its second page (five
    // ranks a page) and to a typed one (letters typed keep the page). Attack follows the attacks left while the screen is open. A paid cheer and a free one (the event names no
    // cheer item: the server's, the gamble token a new player owns) each turn the wheel to the sector the server chose, which
    // shows its bonus (the second over the first's, confirmed). Its head's home button closes it; it opens again with the bonus in force and its rows, and closes
    // again; with no attacks left, Attack opens nothing, and Buy opens the buy window.
    [Fact]
    public void TheWorldBossScreenOfARunningEventSendsAnAttackThatRanksThePlayerByItsTroops()
    {
        using var g = Start(100);
        g.Server.Edit(s => GameServer.KnightsSeed.Obj(s, "events")["7"] = JsonNode.Parse(
            @"{""eventId"":7,""eventType"":15,""isCrossWorld"":0,""startTime"":0,""endTime"":4000000000,""rewards"":{""1"":{""i1"":2}},
            ""config"":{""buff"":{""1"":[1,5],""2"":[2,10],""3"":[3,15],""4"":[4,20],""5"":[1,25],""6"":[2,30],""7"":[3,35],""8"":[4,40]}}}"));
        g.Server.Edit(s => s["worldBossEvents"] = JsonNode.Parse(@"{""7"":{""damage"":{" + string.Join(",", Enumerable.Range(1, 14).Select(i => $"\"{i}\":{i}")) + "}}}"));
        int other = SignUp(g, "device-2"), otherCity = other * 10 + 1;
        g.Server.Edit(s => s["players"][other.ToString()]["seed"]["units"]["city" + otherCity]["unt2"] = 25);
        Assert.True((bool)Post(g, "worldBossMarch", "device-2", other, ("cid", otherCity), ("u2", 25), ("eventId", 7))["ok"]);
        // The other's two attacks' lines on the server's board, as its game posts them.
        for (int i = 0; i < 2; i++)
            Assert.True((bool)Post(g, "worldBossSendMessage", "device-2", other, ("eventId", 7), ("ctype", 1), ("comment", "Player" + other + " attacked the world boss."))["ok"]);
        bool updated = false;
        UpdateSeed.instance().update_seed_ajax(true, new DelegateCallable(new Action(() => updated = true)));
        Wait(g, () => updated);
        g.RunUntilIdle(600, 10);
        var button = MenuMgr.getInstance().MainChrom.btnWorldBoss;
        g.Tap(button.ScreenRect.center.x, button.ScreenRect.center.y);
        Wait(g, () => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.WorldBoss.WorldBossMenuPane);
        g.RunUntilIdle(600, 10);
        Assert.Contains("UILabel \"Player" + other + "\" <lbPlayerName>", g.Screen());
        Assert.Contains("UILabel \"World Boss\" <titleLab>", g.Screen());
        Assert.DoesNotContain("<btnBuyChance>", g.Screen());
        Assert.DoesNotContain("UILabel \"0\" <lbScore>", g.Screen());
        // The board's lines show one after another: the first 30 seconds after the page opens, the next 10 seconds later.
        int Lines() => System.Text.RegularExpressions.Regex.Matches(g.Screen(), "Player" + other + " attacked the world boss.").Count;
        Wait(g, () => Lines() == 1);
        Wait(g, () => Lines() == 2, 310);
        var model = ((fortress.WorldBoss.WorldBossMenuPane)MenuMgrCS.getInstance().GetCurNGUIMenu()).GetController().model;
        SendMarch(g, () => Assert.True(g.Click("btnAttackBoss")), 40).btn_next.Click(null);
        Wait(g, () => ServerMarches(g).Count == 1);
        Assert.Equal(16, N(ServerMarches(g).Single().Value["marchType"]));
        // The attack's score shows, then the attacks left and the ranking (the score's and the player's row's 40).
        Wait(g, () => g.Screen().Contains("UILabel \"2\" <lbCurChallenges>"));
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(g.Screen(), "UILabel \"40\" <lbScore>").Count);

        HashObject ranking = null;
        model.OnRefreshRankingData += r => ranking = r;
        model.GoToRankingPage(1, 7);
        Wait(g, () => ranking != null);
        HashObject first = ranking["ranks"]["a0"], second = ranking["ranks"]["a1"];
        Assert.Equal(GameMain.instance().getSeed()["player"]["name"].Value, first["name"].Value);
        Assert.Equal(40, first["score"].INT32());
        Assert.Equal(2, first["reward"]["a0"]["num"].INT32());
        Assert.Equal(25, second["score"].INT32());
        Assert.Equal("2", second["rank"].Value);
        Assert.Contains("UIButton \"Cheer\" <btnPayEncourage>", g.Screen());
        Assert.True(g.Click("Next"));
        Wait(g, () => g.Screen().Contains("UILabel \"2\" <lbCurrentPage>"));
        Assert.Contains("UILabel \"7\" <lbRank>", g.Screen());
        Assert.DoesNotContain("UILabel \"Player" + other + "\" <lbPlayerName>", g.Screen());
        // A page typed into the page field shows; one past the last shows the last (16 ranks, four pages).
        Assert.True(g.Click("inputPage"));
        g.Type("3");
        Wait(g, () => g.Screen().Contains("UILabel \"3\" <lbCurrentPage>"));
        Assert.Contains("UILabel \"11\" <lbRank>", g.Screen());
        g.Type("99");
        Wait(g, () => g.Screen().Contains("UILabel \"4\" <lbCurrentPage>"));
        Assert.Contains("UIInput \"4\" (focused) <inputPage>", g.Screen());
        Assert.Contains("UILabel \"16\" <lbRank>", g.Screen());
        // Letters typed there are refused: the field is left empty and the page shown stays.
        g.Type("abc");
        Assert.Contains("UIInput \"\" (focused) <inputPage>", g.Screen());
        Assert.Contains("UILabel \"4\" <lbCurrentPage>", g.Screen());
        Assert.Contains("UILabel \"16\" <lbRank>", g.Screen());
        // The two attacks left, the pane still open: after the last one Attack is off.
        for (int left = 1; left >= 0; left--)
        {
            SendMarch(g, () => Assert.True(g.Click("btnAttackBoss")), 30).btn_next.Click(null);
            Wait(g, () => g.Screen().Contains("UILabel \"" + left + "\" <lbCurChallenges>"));
        }
        g.RunUntilIdle(600, 10);
        Assert.False(g.Click("btnAttackBoss"));
        fortress.WorldBoss.Roulette Wheel() => ((fortress.WorldBoss.WorldBossMenuPane)MenuMgrCS.getInstance().GetCurNGUIMenu()).GetController().view.roulette;
        // The wheel stands on the sector of the server's bonus in force (slot n: 5n%), which shows it (after a cheer, blinking a
        // moment before the turn ends).
        void OnBonus()
        {
            g.RunUntilIdle();
            int slot = 0;
            g.Server.Edit(s => slot = (int)N(s["players"][Me.ToString()]["worldBoss"]["7"]["activatedbuff"]));
            var sector = Wheel().wheelObj.GetComponentsInChildren<fortress.WorldBoss.RouletteSector>().Single(r => r.data.sectorIndex == slot);
            Assert.InRange(Wheel().wheelObj.transform.localEulerAngles.z, sector.data.range.x, sector.data.range.y);
            Assert.Equal("+" + 5 * slot + "%", sector.lbBonusValue.text);
            Assert.Contains("UILabel \"+" + 5 * slot + "%\" <lbBonusValue>", g.Screen());
        }
        g.Server.Edit(s => s["players"][Me.ToString()]["seed"]["player"]["gems"] = "20");
        Assert.True(g.Click("btnPayEncourage"));
        Wait(g, () => Wheel().hasDestResult && Wheel().speed == 0);
        OnBonus();
        g.Server.Edit(s => Assert.Equal(0, N(s["players"][Me.ToString()]["seed"]["player"]["gems"])));
        Assert.Contains("UILabel \"Gamble Token\" <lbRequiredItemName>", g.Screen());
        Assert.True(g.Click("btnFreeEncourage"));
        Assert.True(g.Click("OK"));
        Wait(g, () => Wheel().hasDestResult && Wheel().speed == 0);
        OnBonus();
        g.Server.Edit(s => Assert.Equal(0, N(s["players"][Me.ToString()]["seed"]["items"]["i599"])));
        Assert.Contains("UILabel \"0\" <lbCurrentItemCount>", g.Screen());
        Assert.True(g.Click("Home"));
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() == MenuMgr.getInstance().MainChrom);
        g.Tap(button.ScreenRect.center.x, button.ScreenRect.center.y);
        Wait(g, () => g.Screen().Contains("UILabel \"Player" + other + "\" <lbPlayerName>"));
        OnBonus();
        Assert.True(g.Click("Home"));
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() == MenuMgr.getInstance().MainChrom);

        g.Server.Edit(s => s["players"][Me.ToString()]["worldBoss"]["7"]["attacks"] = 3);
        g.Tap(button.ScreenRect.center.x, button.ScreenRect.center.y);
        Wait(g, () => g.Screen().Contains("UILabel \"0\" <lbCurChallenges>"));
        g.RunUntilIdle(600, 10);
        Assert.False(g.Click("btnAttackBoss"));
        g.RunUntilIdle(600, 10);
        Assert.IsNotType<MarchMenu>(MenuMgr.getInstance().Top());
        Assert.True(g.Click("btnMoreChallenges"));
        Assert.Contains("UIButton \"Buy\" <btnBuyChance>", g.Screen());
        // An attack bought (the operator gave the gems) turns Attack on, the pane still open.
        g.Server.Edit(s => s["players"][Me.ToString()]["seed"]["player"]["gems"] = "50");
        Assert.True(g.Click("Buy"));
        Wait(g, () => g.Screen().Contains("UILabel \"1\" <lbCurChallenges>"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("btnAttackBoss"));
        Wait(g, () => MenuMgr.getInstance().Top() is MarchMenu);
    }

    // The might board of the world: the players by might, a name searched.
    [Fact]
    public void TheMightBoardRanksThePlayersAndFindsOneByName()
    {
        using var g = Start();
        int strong = SignUp(g, "device-2"), weak = SignUp(g, "device-3");
        g.Server.Edit(s => {
            s["players"][strong.ToString()]["seed"]["player"]["might"] = 500;
            s["players"][weak.ToString()]["seed"]["player"]["might"] = 200;
        });
        MightItem[] board = null;
        Action<string> read = keyword => {
            board = null;
            Leaderboard.ReqLeaderBoard(new DelegateCallable(new Action<UnityScript.Lang.Array, int, int, int, HashObject>((rows, total, size, page, raw) =>
                board = rows.ToBuiltin(typeof(MightItem)) as MightItem[])), 1, keyword, Leaderboard.Type.Might, Leaderboard.DateType.All);
            Wait(g, () => board != null);
        };
        read(null);
        Assert.Equal(new[] { (1, strong, 500L), (2, weak, 200L), (3, Me, 0L) }, board.Select(m => (m.Rank, m.UserId, m.Might)));
        read("Player" + weak);
        Assert.Equal((2, weak), board.Select(m => (m.Rank, m.UserId)).Single());
    }

    // The city at (21,1) is the second player's.
    [Fact]
    public void ATransportCarriesNoMoreThanItsTroopsLoad()
    {
        using var g = Start(100);
        SignUp(g, "device-2");
        // Ten troops carry 200 (a load of 20 each).
        var menu = SendMarch(g, new Hash { { "x", 21 }, { "y", 1 }, { "type", 1 } }, 10);
        Assert.Same(menu.con_resource, Page(menu));
        var food = menu.scroll_resource.items.ToBuiltin(typeof(object)).Cast<MarchResourceItem2>().Single(r => ((ResourceVO)r.data).id == 1);
        food.handlerFilterInputFunc("", "201");
        menu.btn_next.Click(null);
        g.RunUntilIdle(600, 30);
        Assert.Empty(ServerMarches(g));
        food.handlerFilterInputFunc("", "200");
        menu.btn_next.Click(null);
        Wait(g, () => ServerMarches(g).Count == 1);
        var march = ServerMarches(g).Single().Value;
        Assert.Equal((1, 10, 200, 0), (N(march["marchType"]), N(march["unit2Count"]), N(march["resource1"]), N(march["knightId"])));
        Wait(g, () => !(MenuMgr.getInstance().Top() is MarchMenu));
        Assert.Equal(4800L * 3600, fortress.Global.INT64(MySeed["resources"]["city" + City]["rec1"]["a0"]));
    }

    [Fact]
    public void AReinforcementRecalledComesBackAsLongAsItWent()
    {
        using var g = Start(100);
        SignUp(g, "device-2");
        SendMarch(g, new Hash { { "x", 21 }, { "y", 1 }, { "type", 2 } }, 30).btn_next.Click(null);
        Wait(g, () => ServerMarches(g).Count == 1);
        var march = ServerMarches(g).Single().Value;
        int mid = (int)N(march["marchId"]);
        Assert.Equal(2, N(march["marchType"]));
        Wait(g, () => !(MenuMgr.getInstance().Top() is MarchMenu));
        Assert.Equal(70, MySeed["units"]["city" + City]["unt2"].INT32());

        HashObject recalled = null;
        RallyPoint.instance().recall(mid, 2, City, new DelegateCallable(new Action<HashObject>(r => recalled = r)));
        Wait(g, () => recalled != null);
        // The way back as long as the way there (20 tiles, 200 seconds), on the server and the client.
        var back = ServerMarches(g)["m" + mid];
        Assert.Equal((8, 200), (N(back["marchStatus"]), N(back["returnUnixTime"]) - N(back["destinationUnixTime"])));
        MarchVO mine = March.instance().getQueue(City).GetData().ToBuiltin(typeof(MarchVO)).Cast<MarchVO>().Single(m => m.marchStatus == 8);
        Assert.Equal(200, mine.returnUnixTime - mine.destinationUnixTime);
    }

    // A scout of (41,1), 40 tiles from the city: 3 seconds a tile.
    [Fact]
    public void AScoutTakesThreeSecondsATileOnTheClientAndTheServer()
    {
        using var g = Start();
        object sent = null;
        Scout.instance().scout("41", "1", false, new Function(new Action<bool>(instant => sent = instant)));
        Wait(g, () => sent != null);
        Scout.ScoutItem item = Scout.instance().getScout();
        Assert.Equal(("41", "1", 120L), (item.x, item.y, item.endTime - item.startTime));
        JsonNode scouting = null;
        g.Server.Edit(s => scouting = s["players"][Me.ToString()]["seed"]["scouting"]["city" + City].DeepClone());
        Assert.Equal((120, item.endTime), (N(scouting["scoutingDuration"]), N(scouting["scoutingUnixtime"])));
    }

    // The operator plans the merge of the player's world into world 9 in an hour: the chrome shows its button.
    [Fact]
    public void AWorldMergeShowsOnTheChromeAndTakesThePlayersChoiceOfWorld()
    {
        using var g = Start();
        int world = Datas.instance().worldid();
        long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
        g.Server.Edit(s => {
            s["players"][Me.ToString()]["seed"]["servermerge"] = new JsonObject { ["status"] = 1, ["starttime"] = start };
            GameServer.KnightsSeed.Obj(s, "settings")["mergePlans"] = JsonNode.Parse(@"{""1"":{""starttime"":" + start + @",""targetWorld"":9,""sourceWorlds"":{""a0"":" + world + "}}}");
        });
        bool updated = false;
        UpdateSeed.instance().update_seed_ajax(true, new DelegateCallable(new Action(() => updated = true)));
        Wait(g, () => updated);
        var merge = fortress.WorldMerge.WorldMergeMan.GetInstance();
        Assert.Equal(fortress.WorldMerge.WorldMergeStatus.BeforeMerge, merge.Status);
        // The chrome's merge button opens the merge's screen: the plan's row, into world 9 in an hour.
        var button = MenuMgr.getInstance().MainChrom.btnWorldMerge;
        g.Tap(button.ScreenRect.center.x, button.ScreenRect.center.y);
        Wait(g, () => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.WorldMerge.WorldMergeMainPane);
        g.RunUntilIdle(600, 10);
        Assert.Contains("UILabel \"World Merge\" <titleLab>", g.Screen());
        Assert.DoesNotContain("<btnOk>", g.Screen());
        var row = UnityEngine.Object.FindObjectsOfType<fortress.WorldMerge.MergePlanListItem>().Single(i => i.gameObject.activeInHierarchy && i.itemData != null);
        Assert.Equal(9, ((fortress.WorldMerge.MergeWorldGroup)row.itemData).targetWorld.worldId);
        Assert.Matches(@"^(01:00:00|00:59:\d\d|59:\d\d)$", row.GetComponentsInChildren<UILabel>().Single(l => l.name == "labelStartTime").text);

        // The plan's select button lists the player's worlds; the world's row and the confirmation's OK choose it (the confirmation names the target world); home closes the screen.
        Assert.True(g.Click("buttonSelect"));
        Assert.True(g.Click("itemPrefab(Clone)"));
        g.RunUntilIdle(600, 10);
        Assert.Contains("\"Merges into [00FF00]World 9[-]\" <labelTargetWorld>", g.Screen());
        Assert.True(g.Click("OK"));
        g.RunUntilIdle(600, 10);
        JsonObject plan = Post(g, "worldMergeData", "koc", Me)["mergeplan"]["a0"].AsObject();
        Assert.Equal((world, 9L), (N(plan["choice"]), N(plan["targetServer"]["serverId"])));
        Assert.Contains("\"World " + world + "\" <labelSourceWorldName>", g.Screen());
        // The rules button opens the schedule, the plan's row (its target, its worlds, its start), and the rules on their tab; home closes them, and the chrome's merge button answers again.
        Assert.True(g.Click("Info"));
        Assert.Contains("\"World 9\" <labelTargetWorldName>", g.Screen());
        Assert.Contains("\"World " + world + "\" <sourceWorldPrefab(Clone)>", g.Screen());
        Assert.Contains("\"Starts " + fortress.Global.DateTime(start) + "\" <labelStartTime>", g.Screen());
        Assert.True(g.Click("Rules"));
        Assert.Contains("<labelRules>", g.Screen());
        Assert.True(g.Click("homeBtn"));
        Assert.DoesNotContain("<labelRules>", g.Screen());
        g.Tap(button.ScreenRect.center.x, button.ScreenRect.center.y);
        Wait(g, () => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.WorldMerge.WorldMergeMainPane);
        Assert.True(g.Click("homeBtn"));
        Assert.DoesNotContain("<buttonSelect>", g.Screen());
    }
}
