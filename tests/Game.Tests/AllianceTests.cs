using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using SELSAREN.DataTable;
using Xunit;
using static SocialWorldBoot;

// The alliance's jobs through the game's Alliance class and screens, the server's answers from its
// stand-in. Each test boots a player of its own (a second player signs up on another device).
[Collection("Engine")]
public class AllianceTests
{
    static Alliance A => Alliance.getInstance();
    static int Me => Datas.instance().tvuid();
    static int City => GameMain.instance().getCurCityId();
    static UnityScript.Lang.Array Ids(int id) => new UnityScript.Lang.Array(new object[] { id });

    internal static void Create(Game g, string name)
    {
        bool created = false, loaded = false;
        A.reqCreateAlliance(name, "the " + name, City, () => created = true);
        Wait(g, () => created);
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
    }

    // The other player founds an alliance through the server: its id.
    static int CreateOther(Game g, string mobileId, int tvuid, string name)
    {
        JsonObject a = Post(g, "allianceCreate", mobileId, tvuid, ("name", name), ("description", ""), ("cityId", OtherCity(g, mobileId, tvuid)));
        Assert.True((bool)a["ok"], a.ToJsonString());
        return (int)a["player"]["allianceId"];
    }

    static int OtherCity(Game g, string mobileId, int tvuid) =>
        (int)Post(g, "getSeed", mobileId, tvuid)["seed"]["cities"]["a0"]["a0"];

    [Fact]
    public void APlayerWithoutAnAllianceSeesTheRowsToJoinOrCreateOneAndTheirScreens()
    {
        using var g = Boot();
        CityJobTests.PutUp(g, 8, 30);
        Assert.True(g.Click("Alliance"));
        Wait(g, () => Shown("Label", "Start Your Own"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Start Your Own"));
        Wait(g, () => Shown("Button", "Create"));
        Assert.True(Shown("Label", "Name") && Shown("TextField"));
        g.RunUntilIdle(600, 10);
        g.Tap(60, 175);
        Wait(g, () => Shown("Label", "Join an Alliance"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Join an Alliance"));
        Wait(g, () => Shown("Button", "Search"));
        Assert.True(Shown("Label", "Browse Alliances"));
    }

    [Fact]
    public void CreatingAnAllianceMakesThePlayerItsChancellorAndLoadsIt()
    {
        using var g = Boot();
        Create(g, "Oak");
        HashObject seedPlayer = GameMain.instance().getSeed()["player"];
        Assert.True(fortress.Global.INT32(seedPlayer["allianceId"]) > 0);
        Assert.True(A.IsChancellor());
        Assert.Equal("Oak", A.myAlliance.name);
        Assert.Equal(1, A.myAlliance.membersCount);
        var officer = Assert.Single(A.allianceOfficers.ToBuiltin(typeof(AllianceMemberVO)) as AllianceMemberVO[]);
        Assert.Equal(Me, officer.userId);
        Assert.Equal(1, officer.positionType);
    }

    [Fact]
    public void AskingToJoinMakesThePlayerAMemberOnceTheChancellorApproves()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        int aid = CreateOther(g, "device-2", other, "Elm");
        bool asked = false;
        A.reqJoinAlliance("hello", aid, "let me in", () => asked = true);
        Wait(g, () => asked);
        Assert.False(A.hasAllianceInSeed());
        Assert.True((bool)Post(g, "alliancePendingAction", "device-2", other, ("userIds", Me), ("action", "approve"))["ok"]);
        bool loaded = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        Assert.Equal(aid, A.MyAllianceId);
        Assert.Equal(6, A.MyOfficerType);
        Assert.Equal("Elm", A.myAlliance.name);
        Assert.Equal(2, A.myAlliance.membersCount);
    }

    [Fact]
    public void TheMemberListHoldsTheChancellorAndTheApprovedPlayer()
    {
        using var g = Boot();
        Create(g, "Ash");
        int other = SignUp(g, "device-2");
        Assert.True((bool)Post(g, "allianceJoin", "device-2", other, ("allianceId", A.MyAllianceId), ("subject", "hi"), ("message", ""))["ok"]);
        bool loaded = false, approved = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        Assert.Equal(other, (A.pendingApprovals[0] as AllianceMemberVO).userId);
        A.reqPendingAction(Ids(other), "approve", () => approved = true);
        Wait(g, () => approved);
        Assert.Equal(0, A.pendingApprovals.length);
        Assert.Equal(2, A.myAlliance.membersCount);

        UnityScript.Lang.Array members = null;
        int pages = 0;
        A.reqAllianceMemberList(1, (page, count, list) => { pages = count; members = list; });
        Wait(g, () => members != null);
        Assert.Equal(1, pages);
        var rows = members.ToBuiltin(typeof(AllianceMemberVO)) as AllianceMemberVO[];
        Assert.Equal(new[] { Me, other }, rows.Select(m => m.userId));
        Assert.Equal(new[] { 1, 6 }, rows.Select(m => m.positionType));
    }

    [Fact]
    public void LeavingEmptiesTheMembershipAndJoiningAgainWaitsForTheCooldown()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        int aid = CreateOther(g, "device-2", other, "Yew");
        Create(g, "Fir");
        bool left = false, joined = false;
        A.reqLeaveAlliance(() => left = true);
        Wait(g, () => left);
        Assert.Equal(0, fortress.Global.INT32(GameMain.instance().getSeed()["player"]["allianceId"]));
        Assert.False(A.hasAllianceInSeed());
        Assert.Null(GameMain.instance().getSeed()["allianceDiplomacies"]);

        A.reqJoinAlliance("again", aid, "", () => joined = true);
        string refusal = UnityNet.localError("9131", "the player left an alliance too lately to join another");
        Wait(g, () => ErrorMgr.instance().IsShowError());
        Assert.False(joined);
        Assert.Equal(refusal, ErrorMgr.instance().m_errorDialog.errorMsg.txt);
    }

    [Fact]
    public void AChancellorMakesAMemberViceChancellor()
    {
        using var g = Boot();
        Create(g, "Pine");
        int other = SignUp(g, "device-2");
        Post(g, "allianceJoin", "device-2", other, ("allianceId", A.MyAllianceId));
        bool approved = false;
        A.reqPendingAction(Ids(other), "approve", () => approved = true);
        Wait(g, () => approved);
        int rank = 0;
        A.reqAlliancePromoteMembers(other, 6, 2, r => rank = r);
        Wait(g, () => rank != 0);
        Assert.Equal(2, rank);
        Assert.Equal(2, (int)Post(g, "getSeed", "device-2", other)["seed"]["player"]["officerType"]);
        bool loaded = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        Assert.False(A.isAvailablePosForViceChancellor() && A.allianceOfficers.length != 2);
        Assert.Equal(new[] { 1, 2 }, (A.allianceOfficers.ToBuiltin(typeof(AllianceMemberVO)) as AllianceMemberVO[]).Select(m => m.positionType));
    }

    [Fact]
    public void OfferingFriendshipLeavesItPendingUntilTheOtherAllianceGivesItBack()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        int theirs = CreateOther(g, "device-2", other, "Birch");
        Create(g, "Maple");
        bool set = false;
        A.reqSetAllianceDiplomacies(Ids(theirs), 1, () => set = true);
        Wait(g, () => set);
        var dip = Assert.Single(A.dipAllianceList.ToBuiltin(typeof(DipAllianceVO)) as DipAllianceVO[]);
        Assert.Equal(theirs, dip.allianceId);
        Assert.Equal("Birch", dip.name);
        Assert.Equal(3, dip.status);
        Assert.NotNull(GameMain.instance().getSeed()["allianceDiplomacies"]["friendlyToThem"]["a" + theirs]);

        Post(g, "allianceDiplomacy", "device-2", other, ("allianceIds", A.MyAllianceId), ("status", 1));
        set = false;
        A.reqSetAllianceDiplomacies(Ids(theirs), 1, () => set = true);
        Wait(g, () => set);
        Assert.Equal(1, (A.dipAllianceList[0] as DipAllianceVO).status);
        Assert.NotNull(GameMain.instance().getSeed()["allianceDiplomacies"]["friendly"]["a" + theirs]);
    }

    [Fact]
    public void TheWallShowsTheNoticeBoardTakesAMessageAndDeletesIt()
    {
        using var g = Boot();
        Create(g, "Cedar");
        var wall = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu).tab_report.wallCon;
        wall.PreUIShow();
        Wait(g, () => wall.wallList.GetDataLength() == 1);
        var board = wall.wallList.GetItem(0) as AllianceWallItem;
        Assert.Equal("the Cedar", board.message.txt);
        Assert.Equal(2, board.messageType);

        wall.inputMessage.SetText("meet at the gate");
        wall.Return();
        Wait(g, () => wall.wallList.GetDataLength() == 2);
        var line = wall.wallList.GetItem(1) as AllianceWallItem;
        Assert.Equal("meet at the gate", line.message.txt);
        Assert.Equal(Me, line.msgUserId);
        Assert.Equal("", wall.inputMessage.GetText());

        wall.handleItemAction(AllianceWallItem.ACTION_DELETE_ITEM, line);
        Wait(g, () => wall.wallList.GetDataLength() == 1);
        Assert.Equal(2, (wall.wallList.GetItem(0) as AllianceWallItem).messageType);
    }

    // The device's player (1001) leads an alliance whose shop is open (its buff t2 at level 1) and
    // holds 30 alliance points to spend and 50 not yet claimed.
    const string ShopState = @"{""nextTvuid"":1002,
        ""players"":{""1001"":{""tvuid"":1001,""mobileid"":""koc"",""alliancePoints"":{""pep"":30,""paymentPoint"":50}}},
        ""alliances"":{""1"":{""allianceId"":1,""name"":""Oak"",""level"":1,""acp"":0,""aep"":0,
            ""members"":{""1001"":{""officerType"":1}},""buffs"":{""t2"":{""cLevel"":1}}}}}";

    static void LoadInfo(Game g)
    {
        bool loaded = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
    }

    [Fact]
    public void TheShopListsItsItemsAndAPriceAboveThePointsAsksForMoreDonations()
    {
        using var g = Boot(ShopState);
        LoadInfo(g);
        Assert.True(AllianceExtInfo.instance().EnableShop);
        var shop = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu).info2.info2_shop;
        shop.show(AllianceExtInfo.instance().EnableShop);
        Wait(g, () => shop.shopList.GetDataLength() == 2);
        Assert.Equal("30", shop.myPoint.txt);
        var marble = shop.shopList.GetDataItem(1) as AllianceShopItemData;
        Assert.Equal(4001, marble.ID);
        Assert.Equal(20, marble.Price);
        var rename = shop.shopList.GetDataItem(0) as AllianceShopItemData;
        Assert.Equal(500, rename.Price);

        shop.handleItemAction("alliance_buy_item", rename);
        g.Frames(5);
        Assert.Equal(Data.getArString("Alliance.InsufficientAP_ToBuyAllianceShopItem"), MenuMgr.getInstance().getConfirmDialog().m_msg.txt);
        Assert.Equal(30, AllianceExtInfo.instance().MyExpendPoint);
    }

    [Fact]
    public void ClaimingTheUnclaimedPointsAddsThemToThePointsToSpend()
    {
        using var g = Boot(ShopState);
        LoadInfo(g);
        Assert.Equal(30, AllianceExtInfo.instance().MyExpendPoint);
        Assert.Equal(50, AllianceExtInfo.instance().MyUnclaimedAlliancePoint);
        var pop = MenuMgr.getInstance().GetMenu("ClaimAlliancePointPop") as ClaimAlliancePointPop;
        pop.OnPush(null);
        pop.btnClaim.Click(pop.btnClaim.clickParam);
        Wait(g, () => AllianceExtInfo.instance().MyUnclaimedAlliancePoint == 0);
        Assert.Equal(80, AllianceExtInfo.instance().MyExpendPoint);
        LoadInfo(g);
        Assert.Equal(80, AllianceExtInfo.instance().MyExpendPoint);
        Assert.Equal(0, AllianceExtInfo.instance().MyUnclaimedAlliancePoint);
    }

    [Fact]
    public void TheDonationListHoldsTheCitysResourcesButPearlsWithTheDaysLimit()
    {
        using var g = Boot();
        Create(g, "Alder");
        var list = Resource.instance().getDonateResourceList(City);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, list.Select(r => r.id));
        Assert.All(list, r => Assert.Equal(100000, r.limited));
        Assert.Equal((long)Resource.instance().getCountForType(1, City), list[1].owned);
    }

    // A second player (device-2) joins the player's alliance, approved by the player.
    static int Member(Game g)
    {
        int other = SignUp(g, "device-2");
        Post(g, "allianceJoin", "device-2", other, ("allianceId", A.MyAllianceId));
        bool approved = false;
        A.reqPendingAction(Ids(other), "approve", () => approved = true);
        Wait(g, () => approved);
        return other;
    }

    [Fact]
    public void AMembersHelpShortensTheBuildWhenTheChatPollBringsIt()
    {
        using var g = Boot();
        Create(g, "Larch");
        int other = Member(g);
        Building.instance().buildAction(0, 1, 0);
        Wait(g, () => BuildingQueueMgr.instance().first(City) != null);
        var build = BuildingQueueMgr.instance().first(City);
        long end = build.endTime;
        HashObject asked = null;
        A.reqAllianceHelp(build, r => asked = r);
        Wait(g, () => asked != null);
        Assert.True(fortress.Global.ToBool(asked["ok"]));
        Assert.Equal(10, fortress.Global.INT32(asked["help_max"]));

        var help = Post(g, "giveHelp", "device-2", other, ("inviterId", Me), ("type", 1), ("cityId", City), ("dataId", build.id), ("dataLv", build.level));
        Assert.True((bool)help["ok"], help.ToJsonString());
        long given = GameServer.Server.Now;
        // The player's chat poll (over HTTP, as the game polls with the chat socket off).
        ChatData.getInstance().Init();
        ChatData.getInstance().getChat();
        Wait(g, () => build.help_cur == 1);
        Assert.Equal(10, build.help_max);
        // A minute off the time left, not past the time of the help.
        Assert.Equal(Math.Max(end - 60, given), build.endTime);
    }

    // The player's alliance (1, its castle "Hold") and another (2, "Stone", its castle "Keep"), and a
    // battle's replay (77) that the server keeps: two troops over two rounds.
    internal const string WarState = @"{""nextTvuid"":1003,
        ""players"":{""1001"":{""tvuid"":1001,""mobileid"":""koc""},""1002"":{""tvuid"":1002,""mobileid"":""device-2""}},
        ""alliances"":{
            ""1"":{""allianceId"":1,""name"":""Oak"",""level"":1,""members"":{""1001"":{""officerType"":1}},
                ""castle"":{""name"":""Hold"",""x"":100,""y"":120,""level"":1,""exp"":0}},
            ""2"":{""allianceId"":2,""name"":""Stone"",""level"":1,""members"":{""1002"":{""officerType"":1}},
                ""castle"":{""name"":""Keep"",""x"":200,""y"":220,""level"":1,""exp"":0}}},
        ""replays"":{""77"":{""infolist"":[
                {""id"":""a"",""side"":true,""type"":1,""name"":""Oak"",""maxhp"":1000},
                {""id"":""d"",""side"":false,""type"":2,""name"":""Keep"",""maxhp"":5000}],
            ""roundsdata"":[[{""id"":""a"",""hp"":900},{""id"":""d"",""hp"":4000}],[{""id"":""a"",""hp"":700},{""id"":""d"",""hp"":2500}]]}}}";

    [Fact]
    public void ASiegeStartedOnAnotherAlliancesCastleIsReadBackWithItsTimesAndSlots()
    {
        using var g = Boot(WarState);
        var war = SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance;
        bool? started = null;
        war.ReqStartSiege(2, "Keep", ok => started = ok);
        Wait(g, () => started != null);
        Assert.True(started.Value);
        war.ReqSiegeInfo();
        Wait(g, () => war.SiegeIsValid);
        Assert.Equal((100, 120), (war.SiegeFromXCoord, war.SiegeFromYCoord));
        Assert.Equal((200, 220), (war.SiegeAttackXCoord, war.SiegeAttackYCoord));
        Assert.Equal("Keep", war.SiegeAttackCityName);
        Assert.Equal(3600, war.SiegeEndTime - war.SiegeStartTime);
        Assert.Equal(600, war.SiegeMarchEndTime - war.SiegeStartTime);
        Assert.Equal(5, war.SiegeEmptySlotNum);

        started = null;
        war.ReqStartSiege(2, "Keep", ok => started = ok);
        Wait(g, () => started != null);
        Assert.False(started.Value);
    }

    [Fact]
    public void AReplayIsDownloadedAndShownAndAnUnknownOneIsReportedExpired()
    {
        using var g = Boot(WarState);
        // The replay pane as its prefab holds it: the replay's model on the prefab it copies.
        var prefab = UnityEngine.EngineHost.CreatePrefab("replay");
        prefab.AddComponent<fortress.Models.AllianceWar.BattleReplay.ReplayBaseModel>();
        var pane = new UnityEngine.GameObject("AllianceReplay").AddComponent<AllianceReplayMenuPaneImpl>();
        pane.prefabObject = prefab;
        pane.InitWithObject("77");
        var shown = pane.transform.GetChild(0).GetComponent<fortress.Models.AllianceWar.BattleReplay.ReplayBaseModel>();
        Wait(g, () => shown.gameObject.activeSelf);
        var replay = shown.GetReplayData();
        Assert.Equal(2, replay.GetRoundCount());
        Assert.Equal(new[] { "Oak", "Keep" }, replay.entityInfoData.Select(e => e.name));
        Assert.Equal(2500, replay.GetRoundData(1)[1].resultHp);

        var other = new UnityEngine.GameObject("AllianceReplay2").AddComponent<AllianceReplayMenuPaneImpl>();
        other.prefabObject = prefab;
        other.InitWithObject("78");
        Wait(g, () => ErrorMgr.instance().IsShowError());
        Assert.Equal(NGUIMediator.GetLocalizedString("Battlereport.expired:"), ErrorMgr.instance().m_errorDialog.errorMsg.txt);
    }
}
