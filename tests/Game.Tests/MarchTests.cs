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
public class MarchTests
{
    static int Me => Datas.instance().tvuid();
    static int City => GameMain.instance().getCurCityId();
    static HashObject MySeed => GameMain.instance().getSeed();

    // The game data a march reads: unit 2 (load 20), the rally point's march size (1000 troops)
    // and the boost items the march's last page offers; each table the bundled one and these.
    static readonly (string, JsonObject)[] Tables = {
        Table("troop", "troop_1.txt", d => d["unit"]["u2"] = JsonNode.Parse(@"{""city"":{""a0"":1},""tab"":1,""s"":{""a0"":100,""a1"":10,""a2"":100,""a3"":20,""a7"":1}}")),
        Table("building", "building_1.txt", d => { d["b12"] = JsonNode.Parse(@"{""l1"":{""img"":""1"",""e"":{""8"":1000}}}"); d["b7"] = JsonNode.Parse(@"{""l1"":{""img"":""1""}}"); }),
        ("campaign", JsonNode.Parse(@"{""ver"":2,""data"":{""group_sort"":{""a0"":1},""chapters"":{""1"":{""attributes"":{""id"":1,""group"":1},
            ""maps"":{""1001"":{""attributes"":{""id"":1001,""backgd"":""bg"",""mpath"":""path"",""abx"":0,""aby"":0,""unlock_nextlv_keys"":3},
                ""levels"":{""1001001"":{""id"":1001001,""npc_might"":130,""icon"":""npc"",""type"":""normal"",""klv"":""1"",""energy"":1,""distance"":1,
                    ""reward"":{""gold"":100,""food"":0,""wood"":0,""stone"":0,""ore"":0}}}}}}}}}").AsObject()),
        Table("data", "gamedata.txt", d => { foreach (int i in MarchBoostCon.BOOST_ITEMS) d["itemlist"]["i" + i] = JsonNode.Parse(@"{""price"":10,""category"":2}"); }),
    };

    static (string, JsonObject) Table(string name, string bundled, Action<JsonObject> add)
    {
        var t = JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Data", bundled))).AsObject();
        t["ver"] = 2;
        add(t["data"].AsObject());
        return (name, t);
    }

    // The player's troops of unit 2 and a rally point (type 12) and generals' quarters (type 7) at level 1.
    static void Muster(Game g, int troops)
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

    static HashObject Arr(params object[] v)
    {
        var h = new HashObject();
        for (int i = 0; i < v.Length; i++) h["a" + i] = new HashObject(v[i]);
        return h;
    }

    static JsonObject ServerMarches(Game g)
    {
        JsonObject m = null;
        g.Server.Edit(s => m = s["players"][Me.ToString()]["seed"]["outgoing_marches"]["c" + City].DeepClone().AsObject());
        return m;
    }

    static long N(JsonNode n) => GameServer.KnightsSeed.Num(n);

    // The march menu as the map's tile menu opens it (target and type), its pages gone through: the
    // general (row 0), the troops typed into the first row, the boosts; the march's answer awaited.
    static MarchMenu SendMarch(Game g, Hash param, int troops)
    {
        MenuMgr.getInstance().PushMenu("MarchMenu", param, "trans_pop");
        Wait(g, () => MenuMgr.getInstance().Top() is MarchMenu);
        var menu = (MarchMenu)MenuMgr.getInstance().Top();
        g.RunUntilIdle(600, 30);
        menu.handleItemAction("march_general_select", menu.scroll_general.GetDataItem(0));
        menu.btn_next.Click(null);
        ((MarchResourceItem2)menu.scroll_troop.items[0]).handlerFilterInputFunc("", troops.ToString());
        menu.btn_next.Click(null);
        return menu;
    }

    [Fact]
    public void AnAttackFromTheTilesMenuTakesTheGeneralAndTheTroopsThereAndBack()
    {
        using var g = Boot(null, Tables);
        UnityEngine.EngineHost.RethrowExceptions = true;
        Muster(g, 100);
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

    // Level 1 of map 1001 (chapter 1): 130 enemies at the stand-in's count.
    [Fact]
    public void ACampaignMarchWinsTheLevelItsScoreAndAKey()
    {
        using var g = Boot(null, Tables);
        UnityEngine.EngineHost.RethrowExceptions = true;
        Muster(g, 200);
        bool loaded = false;
        PVEManager.instance().CheckPveData(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        PVEMap map = PVEManager.instance().GetMapByID(1001, 0);
        PVELevel level = map.getLevelByid(1001001);
        // The march menu as the level's menu (PVEMarchMenu) opens it.
        var menu = SendMarch(g, new Hash { { "levelId", 1001001L }, { "type", 10 }, { "distance", level.Distance }, { "campaignType", 0 } }, 140);
        Assert.Equal(fortress.Global.timeFormatStr(30), menu.l_mtile.txt);
        menu.btn_next.Click(null);
        // The battle's report, shown once the march ends.
        Wait(g, () => MenuMgr.getInstance().Top() is PVEMarchReport);
        Assert.Equal(1, map.curKeys);
        Assert.Equal(1235, level.ScoreDetail.stt);
        Assert.Equal(13, level.resultXp);
        Assert.Equal(60, MySeed["units"]["city" + City]["unt2"].INT32());
    }
}
