using System;
using System.Linq;
using System.Text.Json.Nodes;
using Boo.Lang;
using GameHost;
using Xunit;
using static SocialWorldBoot;
using static MarchTests;

// A march's speed-up, the campaign's elite levels and keys, the alliance boss and the rally (the
// alliance's siege) through the game's own classes, on MarchTests' start (its troops).
[Collection("Engine")]
public class RallyBossTests : IDisposable
{
    public void Dispose() => UnityEngine.EngineHost.RethrowExceptions = false;

    // One more of the item on the server and the client, as after a purchase: the count it had.
    static long Give(Game g, int item)
    {
        g.Server.Edit(s => GameServer.City.AddItem(s["players"][Me.ToString()]["seed"].AsObject(), item, 1));
        MyItems.instance().AddItem(item, 1);
        return MyItems.instance().countForItem(item) - 1;
    }

    // A request of the game's whose callback is awaited.
    static void Call(Game g, Action<ICallable> request)
    {
        bool done = false;
        request(new DelegateCallable(new Action(() => done = true)));
        Wait(g, () => done);
    }

    static long ServerItems(Game g, int item)
    {
        long n = 0;
        g.Server.Edit(s => n = GameServer.City.ItemCount(s["players"][Me.ToString()]["seed"].AsObject(), item));
        return n;
    }

    // An attack on (31,1), 300 seconds away; a one-minute hourglass (item 1) on it.
    [Fact]
    public void AnHourglassOnAMarchBringsItsArrivalAMinuteNearer()
    {
        using var g = Start(100);
        SendMarch(g, new Hash { { "x", 31 }, { "y", 1 }, { "type", 4 } }, 40).btn_next.Click(null);
        Wait(g, () => ServerMarches(g).Count == 1);
        Wait(g, () => !(MenuMgr.getInstance().Top() is MarchMenu));
        var march = ServerMarches(g).Single().Value;
        int mid = (int)N(march["marchId"]);
        long arrive = N(march["destinationUnixTime"]), back = N(march["returnUnixTime"]);
        long had = Give(g, 1);
        MarchVO mine = March.instance().getMarch(mid);
        bool done = false;
        SpeedUp.instance().apply(SpeedUp.PLAYER_ACTION_MARCH, 1, mid, mine, new DelegateCallable(new Action(() => done = true)));
        Wait(g, () => done);
        Assert.Equal((arrive - 60, back - 60), (mine.destinationUnixTime, mine.returnUnixTime));
        march = ServerMarches(g)["m" + mid];
        Assert.Equal((arrive - 60, back - 60), (N(march["destinationUnixTime"]), N(march["returnUnixTime"])));
        Assert.Equal((had, had), (MyItems.instance().countForItem(1), ServerItems(g, 1)));
    }

    // The elite campaign, the tab the campaign opens on: level 1001001 holds 260 enemies. Its map's keys open chapter 2's map,
    // the last one a key fragment used from My Items.
    [Fact]
    public void AnEliteMarchFacesTwiceTheEnemyAndAKeyFragmentAddsAKey()
    {
        using var g = Start(300);
        OpenLevel(g, () => ((CampaignMenu)MenuMgr.getInstance().GetCurMenu()).eliteUI_scrollListChapter);
        SendMarch(g, () => Assert.True(g.Click("Attack")), 280).btn_next.Click(null);
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchReport);
        PVEMap map = PVEManager.instance().GetMapByID(1001, 1);
        PVELevel level = map.getLevelByid(1001001);
        // Won with 130 lost: ten points an enemy less the losses.
        Assert.Equal((1, 2470L), (map.curKeys, level.ScoreDetail.stt));
        Assert.Equal(17, N(ServerMarches(g).Single().Value["marchType"]));
        // Level 2 won once the march is back (its key, the second).
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("btnClose"));
        Wait(g, () => MySeed["units"]["city" + MarchTests.City]["unt2"].INT32() == 170);
        Muster(g, 300);
        SendMarch(g, new Hash { { "levelId", 1001002L }, { "type", 17 }, { "distance", 1 }, { "campaignType", 1 } }, 280).btn_next.Click(null);
        Wait(g, () => map.curKeys == 2 && MenuMgr.getInstance().Top() is PVEMarchReport);

        // The key fragment in My Items (Misc): its Use there adds the third key.
        long keys = Give(g, 383);
        BackFromTheMap(g);
        CityJobTests.Home(g);
        Assert.True(g.Click("Inventory"));
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is InventoryMenu);
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("My Items") && g.Click("Misc"));
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "Elite Key Fragment"));
        g.Tap(555, UnityEngine.GUIRecorder.Find("Elite Key Fragment", "Label").Rect.y + 105);
        Wait(g, () => map.curKeys == 3);
        Assert.Equal((keys, keys), (MyItems.instance().countForItem(383), ServerItems(g, 383)));
        // The boss level, the map's last, won (300 enemies, no key left to find: its report says so): chapter 2 opens.
        Wait(g, () => MySeed["units"]["city" + MarchTests.City]["unt2"].INT32() == 160);
        Muster(g, 300);
        SendMarch(g, new Hash { { "levelId", 1001003L }, { "type", 17 }, { "distance", 1 }, { "campaignType", 1 } }, 300).btn_next.Click(null);
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchReport);
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "No key this time.") && g.Click("btnClose"));
        // Chapter 2's locked map: its Unlock opens it.
        CityJobTests.Home(g);
        Assert.True(g.Click("Campaign"));
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is CampaignMenu);
        g.RunUntilIdle(600, 10);
        var row = (ChapterItem)((CampaignMenu)MenuMgr.getInstance().GetCurMenu()).eliteUI_scrollListChapter.items[2];
        g.Tap(row.ScreenRect.center.x, row.ScreenRect.center.y);
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is PVEMapMenu);
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Unlock"));
        Wait(g, () => !PVEManager.instance().GetMapByID(2001, 1).Locked);
        long open = 0;
        g.Server.Edit(s => open = N(s["players"][Me.ToString()]["pve"]["t1"]["maps"]["2001"]["unlocked_me"]));
        Assert.Equal(1, open);
    }

    // The alliance's boss on map 1001: the table's boss 1 (level 3, 150 troops of unit 2), 100 life left.
    [Fact]
    public void AnAttackKillsTheAllianceBossOfAMapAndItsFighterClaimsTheReward()
    {
        using var g = Start(200);
        AllianceTests.Create(g, "Oak");
        AllianceBossGDS.instance().SetAllianceBossData(System.Text.Encoding.UTF8.GetBytes(
            "bossID,name,level,icon,headIcon,damage,unitID,unitNum,goodRewards,badRewards,lastTime\n1,Ogre,3,boss,head,500,2,150,1,2,3600\n"), true, false);
        long ends = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
        g.Server.Edit(s => GameServer.KnightsSeed.Obj(s, "allianceBosses")[s["players"][Me.ToString()]["seed"]["allianceDiplomacies"]["allianceId"].ToString()] =
            JsonNode.Parse(@"{""t0"":{""1001"":{""id"":5,""mapId"":1001,""boss_type"":1,""hp"":100,""status"":1,""ends"":" + ends + "}}}"));
        Call(g, PVEManager.instance().CheckPveData);
        Call(g, PVEManager.instance().CheckAllianceBoss);
        PVEMap map = PVEManager.instance().GetMapByID(1001, 0);
        PVELevel boss = map.allianceBossLevel;
        Assert.Equal((true, "allianceboss", "3", 1001001L), (map.openAllianceBoss, boss.type, boss.kLevel, boss.Id));

        // The boss level's march: its battle report once the server answers.
        var menu = SendMarch(g, new Hash { { "levelId", boss.Id }, { "type", 11 }, { "distance", boss.Distance }, { "campaignType", 0 } }, 120);
        menu.btn_next.Click(null);
        Wait(g, () => MenuMgr.getInstance().Top() is SubEmailDetail);
        Assert.Equal(11, N(ServerMarches(g).Single().Value["marchType"]));
        Call(g, PVEManager.instance().CheckAllianceBoss);
        Assert.Equal(0, fortress.Global.INT32(((HashObject)PVEManager.instance().getAllianceBoss()[0])["status"]));
        // Asked again, the list holds the dead boss once.
        Assert.Equal(1, PVEManager.instance().getAllianceBoss().length);
        Assert.InRange(PVEManager.instance().GetAllianceBossCoolDownTime(0), 3590, 3600);

        Call(g, PVEManager.instance().CheckAllianceReward);
        Assert.Equal(1, PVEManager.instance().getAllainceRewards().length);
        long had = MyItems.instance().countForItem(3200);
        Call(g, PVEManager.instance().GetAllianceReward);
        Assert.Equal(had + 1, MyItems.instance().countForItem(3200));
    }

    // The campaign opened with a level id (a table, as a battle report's link holds it) shows the alliance boss tab.
    [Fact]
    public void TheCampaignOpenedWithALevelIdShowsTheAllianceBoss()
    {
        using var g = Start();
        AllianceTests.Create(g, "Oak");
        MenuMgr.getInstance().PushMenu("CampaignMenu", new System.Collections.Hashtable { { "lid", 1001001L } }, "trans_immediate");
        Wait(g, () => MenuMgr.getInstance().GetCurMenu() is CampaignMenu);
        g.RunUntilIdle(600, 10);
        Assert.Equal(2, ((CampaignMenu)MenuMgr.getInstance().GetCurMenu()).GetSelectedIndex());
    }

    // The player's alliance (Oak, castle at (100,120)) rallies on Stone's castle Keep; a member on
    // another device has joined with 25 troops before the player joins through the march menu.
    [Fact]
    public void ARallyTakesAMembersTroopsAndThePlayersEachInASlot()
    {
        using var g = Boot(AllianceTests.WarState);
        UnityEngine.EngineHost.RethrowExceptions = true;
        Muster(g, 100);
        var war = SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance;
        bool? started = null;
        war.ReqStartSiege(2, "Keep", ok => started = ok);
        Wait(g, () => started != null);

        int other = SignUp(g, "device-3");
        JsonObject seed = Post(g, "getSeed", "device-3", other)["seed"].AsObject();
        int otherCity = (int)seed["cities"]["a0"]["a0"];
        int knight = (int)N(seed["knights"]["city" + otherCity].AsObject().First().Value["knightId"]);
        g.Server.Edit(s => {
            s["alliances"]["1"]["members"][other.ToString()] = new JsonObject { ["officerType"] = 3 };
            s["players"][other.ToString()]["seed"]["units"]["city" + otherCity]["unt2"] = 25;
        });
        Assert.True((bool)Post(g, "allianceSiege", "device-3", other, ("_ac", "siege"), ("cid", otherCity), ("knightId", knight), ("u2", 25))["ok"]);
        war.ReqSiegeInfo();
        Wait(g, () => war.SiegeData.troops.Count == 1);
        Assert.Equal(4, war.SiegeData.siegeSlot);

        SendMarch(g, () => war.ReqAttendSiege(), 30).btn_next.Click(null);
        Wait(g, () => war.SiegeData.troops.Count == 2);
        Assert.Equal(new[] { (Me, 30), (other, 25) }, war.SiegeData.troops.Select(t => (t.playerId, t.troopAmount)));
        Assert.Equal(3, war.SiegeData.siegeSlot);
        long left = 0;
        g.Server.Edit(s => left = N(s["players"][Me.ToString()]["seed"]["units"]["city" + MarchTests.City]["unt2"]));
        Assert.Equal(70, left);
    }
}
