/*
 * Drives the game's alliance features end to end and checks both what the screens draw and what
 * the server's state holds afterwards. Most tests start from Boot, either empty or from a JSON
 * state (ShopState, RunningBuffState, WarState), and then act in one of two ways: by clicks, taps
 * and typing on drawn controls, or by calling Alliance's req* methods with callbacks that set
 * local flags. Wait then blocks until such a flag or condition holds. A second player is made with
 * SignUp on "device-2" and acts only through Post, so its moves reach the player's game only
 * through later requests or seed refreshes. ServerAlliance and g.Server.Edit read the server's
 * state directly to confirm what was stored.
 */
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
    /// <summary>
    /// The singleton every test works through; its fields (myAlliance, pendingApprovals,
    /// allianceOfficers, dipAllianceList) are what the req* callbacks fill, so assertions read them
    /// only after the matching Wait.
    /// </summary>
    static Alliance A => Alliance.getInstance();
    /// <summary>
    /// The booted player's id; its ToString is the key into the server's "players" and each
    /// alliance's "members" objects.
    /// </summary>
    static int Me => Datas.instance().tvuid();
    static int City => GameMain.instance().getCurCityId();
    /// <summary>
    /// reqPendingAction and reqSetAllianceDiplomacies take a script-language list of ids, so a
    /// single id is wrapped in a one-element Array.
    /// </summary>
    static UnityScript.Lang.Array Ids(int id) => new UnityScript.Lang.Array(new object[] { id });

    /// <summary>
    /// Used by tests that need the player to lead a fresh alliance; the description passed to the
    /// server is "the " + name, which the wall test later reads back as "the Cedar".
    /// </summary>
    internal static void Create(Game g, string name)
    {
        // Creation and the info load are two requests; the second is sent only after the first's
        // callback, so the info describes the alliance just made.
        bool created = false, loaded = false;
        A.reqCreateAlliance(name, "the " + name, City, () => created = true);
        Wait(g, () => created);
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
    }

    // The other player founds an alliance through the server: its id.
    static int CreateOther(Game g, string mobileId, int tvuid, string name)
    {
        // Posted as the second device with its own tvuid, and the city id comes from that player's
        // own seed. A failed create stops the test with the server's JSON as the message.
        JsonObject a = Post(g, "allianceCreate", mobileId, tvuid, ("name", name), ("description", ""), ("cityId", OtherCity(g, mobileId, tvuid)));
        Assert.True((bool)a["ok"], a.ToJsonString());
        return (int)a["player"]["allianceId"];
    }

    /// <summary>
    /// The second player's first city id, taken from the seed path cities.a0.a0 of the getSeed
    /// answer.
    /// </summary>
    static int OtherCity(Game g, string mobileId, int tvuid) =>
        (int)Post(g, "getSeed", mobileId, tvuid)["seed"]["cities"]["a0"]["a0"];

    /// <summary>
    /// The browse list only has a row to click because the other player founds "Oak" before the
    /// Alliance screen is opened.
    /// </summary>
    [Fact]
    public void APlayerWithoutAnAllianceSeesTheRowsToJoinOrCreateOneAndTheirScreens()
    {
        using var g = Boot();
        CityJobTests.PutUp(g, 8, 30);
        int other = SignUp(g, "device-2");
        CreateOther(g, "device-2", other, "Oak");
        Assert.True(g.Click("Alliance"));
        Wait(g, () => Shown("Label", "Start Your Own"));
        // Each screen change is waited for by a drawn label and then given RunUntilIdle before the
        // next input, so the click lands on the new screen's controls.
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Start Your Own"));
        Wait(g, () => Shown("Button", "Create"));
        Assert.True(Shown("Label", "Name") && Shown("TextField"));
        g.RunUntilIdle(600, 10);
        // A tap at a fixed screen point; the wait that follows requires the "Join an Alliance" row
        // to be drawn again before going on.
        g.Tap(60, 175);
        Wait(g, () => Shown("Label", "Join an Alliance"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Join an Alliance"));
        Wait(g, () => Shown("Button", "Search"));
        Assert.True(Shown("Label", "Browse Alliances"));
        // Another player's alliance, browsed: its info shows its name, leader and members.
        Wait(g, () => Shown("Label", "Oak"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Oak"));
        Wait(g, () => Shown("Label", "Alliance Info"));
        g.RunUntilIdle(600, 10);
        Assert.True(Shown("Label", "Name:") && Shown("Label", "Oak") && Shown("Label", "Chancellor:") && Shown("Label", "Player" + other));
        // Single throws if "Members:" is drawn more than once, which keeps the row lookup below
        // unambiguous.
        var members = UnityEngine.GUIRecorder.Records.Single(r => r.Text == "Members:");
        // The member count is matched by position: a "1" label on the same row (equal y) to the
        // right of "Members:". g.Screen() becomes the failure message.
        Assert.True(UnityEngine.GUIRecorder.Records.Any(r => r.Kind == "Label" && r.Text == "1" && r.Rect.y == members.Rect.y && r.Rect.x > members.Rect.x), g.Screen());
        Assert.True(Shown("Button", "Ask to Join"));
    }

    // The alliance of the server's state where the player is a member (null for none).
    static JsonNode ServerAlliance(Game g)
    {
        // Read inside Edit and deep-cloned, so the returned node is detached from the server's
        // live state and later edits do not change it; null when the player belongs to no
        // alliance.
        JsonNode a = null;
        g.Server.Edit(s => a = GameServer.Alliances.Of(s, GameServer.Alliances.Player(s, Me))?.DeepClone());
        return a;
    }

    // A new player with an embassy, which the alliance screen needs.
    static Game WithEmbassy()
    {
        // The caller owns the returned game and disposes it with its using.
        var g = Boot();
        CityJobTests.PutUp(g, 8, 4);
        return g;
    }

    /// <summary>
    /// Opens the alliance screen and waits for a label that tells which state it opened in ("Start
    /// Your Own" without an alliance, the alliance's name with one).
    /// </summary>
    static void OpenAlliance(Game g, string shows)
    {
        Assert.True(g.Click("Alliance"));
        Wait(g, () => Shown("Label", shows));
        g.RunUntilIdle(600, 10);
    }

    [Fact]
    public void AnAllianceWithoutANameIsRefusedAndANamedOneIsCreatedWithThePlayerAsChancellor()
    {
        using var g = WithEmbassy();
        OpenAlliance(g, "Start Your Own");
        Assert.True(g.Click("Start Your Own"));
        Wait(g, () => Shown("Button", "Create"));
        // Create with the name field still empty must be refused locally or by the server; either
        // way the server must hold no alliance, checked below.
        Assert.True(g.Click("Create"));
        Wait(g, () => ErrorMgr.instance().IsShowError());
        Assert.Equal("the name is empty", ErrorMgr.instance().m_errorDialog.errorMsg.txt);
        Assert.Null(ServerAlliance(g));
        g.RunUntilIdle(600, 10);
        // The error dialog is dismissed first; otherwise the later tap and typing would go to the
        // dialog instead of the form.
        Assert.True(g.Click("OK"));
        g.RunUntilIdle(600, 10);
        // The tap comes before the typing so that "Oak" is entered into the control at that point.
        g.Tap(300, 300);
        g.Type("Oak");
        Assert.True(g.Click("Create"));
        Wait(g, () => Shown("Label", "Oak") && Shown("Toggle", "Members"));
        Assert.Equal("Oak", (string)ServerAlliance(g)["name"]);
        // officerType 1 is the founder's rank here, the same value the other tests assert for the
        // chancellor.
        Assert.Equal(1, (int)ServerAlliance(g)["members"][Me.ToString()]["officerType"]);
    }

    // The player's alliance "Ash", founded through the server.
    static void Found(Game g) =>
        Assert.True((bool)Post(g, "allianceCreate", "koc", Me, ("name", "Ash"), ("description", ""), ("cityId", City))["ok"]);

    [Fact]
    public void TheChancellorTakesInAPlayerAskingToJoinAndTheMembersListShowsBoth()
    {
        using var g = WithEmbassy();
        Found(g);
        int other = SignUp(g, "device-2");
        // The join request goes through the server as the second device, so the chancellor's
        // screen must pick it up from the server when it opens.
        Assert.True((bool)Post(g, "allianceJoin", "device-2", other, ("allianceId", (int)ServerAlliance(g)["allianceId"]), ("subject", "hi"), ("message", ""))["ok"]);
        OpenAlliance(g, "Ash");
        // The rows under the alliance's details, up into view.
        UnityEngine.HostInput.Drag(320, 800, 320, 300, 8);
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Requests to join"));
        Wait(g, () => Shown("Label", "Player" + other));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Player" + other));
        Assert.True(g.Click("Approve"));
        // The wait is on the server's member list, not on the screen, so the Members tab opened
        // next is sure to find the new member.
        Wait(g, () => ServerAlliance(g)["members"][other.ToString()] != null);
        Assert.True(g.Click("Members"));
        Wait(g, () => Shown("Button", "Player" + other) && Shown("Button", "Player" + Me));
        // Closed and opened again, the menu shows its Info and Members tabs.
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 10);
        OpenAlliance(g, "Ash");
        Assert.True(Shown("Label", "Chancellor:"));
        Assert.True(g.Click("Members"));
        Wait(g, () => Shown("Button", "Player" + other) && Shown("Button", "Player" + Me));
        // The member's info names its rank, and after a promotion the next one.
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Player" + other));
        Wait(g, () => Shown("Label", "Position: Member"));
        g.RunUntilIdle(600, 10);
        // Promoting a member (officerType 6 after approval) moves it to 5, which the screen names
        // Deputy Defense Minister.
        Assert.True(g.Click("Promote"));
        Wait(g, () => Shown("Label", "Position: Deputy Defense Minister"));
        Assert.Equal(5, (int)ServerAlliance(g)["members"][other.ToString()]["officerType"]);
    }

    [Fact]
    public void DonatedResourcesAndItemsBringPointsToThePlayerAndTheAlliance()
    {
        using var g = WithEmbassy();
        Found(g);
        // The item is given on the server and in the client's MyItems alike, so both sides agree
        // on 3 before the donation spends 2.
        g.Server.Edit(s => GameServer.City.AddItem(s["players"][Me.ToString()]["seed"].AsObject(), 4002, 3));
        MyItems.instance().AddItem(4002, 3);
        // The count of resource type 1 before the donation; the donation must lower it by exactly
        // the amount typed.
        double food = Resource.instance().getCountForType(1, City);
        OpenAlliance(g, "Ash");
        Assert.True(g.Click("Donate"));
        Wait(g, () => Shown("Label", "Food"));
        g.RunUntilIdle(600, 10);
        // The food's field (the second row's).
        g.Tap(430, 275);
        g.Type("3000");
        // Worked case: 3000 typed gives 3 points, so the rate is one alliance point per 1000 of
        // that resource.
        Wait(g, () => Shown("Label", "You get 3 alliance points."));
        Assert.True(g.Click("Donate"));
        Wait(g, () => Shown("Label", "Thank you! You have 3 alliance points."));
        Assert.Equal(food - 3000, Resource.instance().getCountForType(1, City));
        Assert.True(g.Click("btnClose"));
        // The alliance's point total after the donation is drawn as 3 out of 1,000.
        Wait(g, () => Shown("Label", "3/1,000"));

        Assert.True(g.Click("Donate Items"));
        Wait(g, () => Shown("Label", "Given today: 0/20"));
        Assert.True(Shown("Label", "Alliance Token"));
        g.RunUntilIdle(600, 10);
        g.Tap(170, 450);
        g.Type("2");
        // Worked case: 2 items give 20 points, 10 points per item.
        Wait(g, () => Shown("Label", "You get 20 alliance points."));
        Assert.True(g.Click("Donate Items"));
        Wait(g, () => Shown("Label", "Given today: 2/20"));
        Assert.Equal(1, MyItems.instance().countForItem(4002));
        JsonNode a = ServerAlliance(g);
        // 3 points from the resource plus 20 from the items make 23, added to both acp and aep.
        Assert.Equal((23L, 23L), ((long)a["acp"], (long)a["aep"]));
        long n = 0, pep = 0;
        g.Server.Edit(s => { n = GameServer.City.ItemCount(s["players"][Me.ToString()]["seed"].AsObject(), 4002); pep = (long)s["players"][Me.ToString()]["alliancePoints"]["pep"]; });
        // The server's item count goes from 3 to 1 (2 donated), and the player's own pep also
        // reaches 23.
        Assert.Equal((1L, 23L), (n, pep));
    }

    [Fact]
    public void AHelpAskedFromTheSpeedUpIsGivenByAMember()
    {
        using var g = WithEmbassy();
        Found(g);
        int other = SignUp(g, "device-2");
        Post(g, "allianceJoin", "device-2", other, ("allianceId", (int)ServerAlliance(g)["allianceId"]));
        // The membership is set up through the server, with the player approving by device "koc",
        // without going through any screen.
        Assert.True((bool)Post(g, "alliancePendingAction", "koc", Me, ("userIds", other), ("action", "approve"))["ok"]);
        OpenAlliance(g, "Ash");
        Assert.True(g.Click("button_home_normal"));
        g.RunUntilIdle(600, 10);
        // The castle's upgrade (a minute), then its speed-up from the castle.
        Assert.True(g.Click("Castle"));
        Wait(g, () => Shown("Button", "Upgrade"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Upgrade"));
        // The main chrome must be the current menu again before the castle is clicked, otherwise
        // the click would go to the upgrade dialog still in front.
        Wait(g, () => BuildingQueueMgr.instance().first(City) != null && MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom);
        var build = BuildingQueueMgr.instance().first(City);
        // The end time before any help, used below to work out the shortened one.
        long end = build.endTime;
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Castle"));
        // (The chrome's building queue shows a Speed Up too: the castle's menu in place, its own.)
        Wait(g, () => MenuMgr.instance.GetCurMenu() is NewCastleMenu && Shown("Button", "Speed Up"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Speed Up"));
        Wait(g, () => Shown("Button", "Ask for Help"));
        g.RunUntilIdle(600, 10);
        // Asking for help posts to the alliance; the confirmation label and the chat line below
        // must both show it.
        Assert.True(g.Click("Ask for Help"));
        Wait(g, () => Shown("Button", "Post"));
        g.RunUntilIdle(600, 10);
        Assert.True(g.Click("Post"));
        Wait(g, () => Shown("Label", "Your alliance was asked for help."));
        // The ask's line in the alliance chat, which is on the socket.
        Assert.Contains(SocketConnect.getInstance().getAllianceItem().ToBuiltin(typeof(object)).Cast<System.Collections.Hashtable>(), i => Equals(i["type"], "fInitiate"));
        // Exactly one help ask exists, naming the player as inviter and the build's id as its
        // data.
        var ask = Assert.Single(ServerAlliance(g)["helpAsks"].AsArray());
        Assert.Equal((Me, build.id), ((int)ask["inviterId"], (int)ask["dataId"]));

        // The member helps: a minute off the build on the server, which counts the help.
        Assert.True((bool)Post(g, "giveHelp", "device-2", other, ("inviterId", Me), ("type", 1), ("cityId", City), ("dataId", build.id), ("dataLv", build.level))["ok"]);
        JsonNode entry = null;
        // The first queue entry of the player's city on the server, cloned so it can be read
        // outside Edit.
        g.Server.Edit(s => entry = ((JsonObject)s["players"][Me.ToString()]["seed"]["queue_con"]["city" + City]).First().Value.DeepClone());
        // Its a7 must equal 1 and its a4 the shortened end. Worked case: with end 100 seconds
        // away, end - 60 is 40 seconds away and wins over Now; with end 30 seconds away, Now wins,
        // so the help never ends the build in the past.
        Assert.Equal((1, Math.Max(end - 60, GameServer.Server.Now)), ((int)entry["a7"], (long)entry["a4"]));
        // The player's game hears of it with its seed's refresh: the build ends with the server's time.
        Wait(g, () => build.help_cur == 1);
        // The client's end time must match the server's a4 exactly, not a value the client worked
        // out itself.
        Assert.Equal((long)entry["a4"], build.endTime);
    }

    [Fact]
    public void TheAllianceBossRowOpensTheCampaignAtItsAllianceBosses()
    {
        using var g = WithEmbassy();
        Found(g);
        OpenAlliance(g, "Ash");
        UnityEngine.HostInput.Drag(320, 800, 320, 300, 8);
        g.RunUntilIdle(600, 10);
        // With no boss running, the alliance row reads "No boss to fight"; clicking it must open
        // the campaign with its "Alliance Boss" toggle on.
        Assert.True(g.Click("No boss to fight"));
        Wait(g, () => UnityEngine.GUIRecorder.Records.Any(r => r.Kind == "Toggle" && r.Text == "Alliance Boss" && r.Value == "on"));
        Assert.IsType<CampaignMenu>(MenuMgr.instance.GetCurMenu());
    }

    [Fact]
    public void CreatingAnAllianceMakesThePlayerItsChancellorAndLoadsIt()
    {
        using var g = Boot();
        Create(g, "Oak");
        HashObject seedPlayer = GameMain.instance().getSeed()["player"];
        // The seed's player entry holds the new alliance's id, which is above 0 once the player
        // belongs to one.
        Assert.True(fortress.Global.INT32(seedPlayer["allianceId"]) > 0);
        Assert.True(A.IsChancellor());
        Assert.Equal("Oak", A.myAlliance.name);
        Assert.Equal(1, A.myAlliance.membersCount);
        // A new alliance has a single officer: the founder, whose positionType is 1.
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
        // A pending request does not put an alliance into the player's seed; only the approval
        // below does.
        Assert.False(A.hasAllianceInSeed());
        Assert.True((bool)Post(g, "alliancePendingAction", "device-2", other, ("userIds", Me), ("action", "approve"))["ok"]);
        bool loaded = false;
        // The info is reloaded after the other side's approval, since the approval reached the
        // server only.
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        Assert.Equal(aid, A.MyAllianceId);
        // A freshly approved member's officer type is 6.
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
        // Loading the info fills pendingApprovals, with the second player's request first.
        Assert.Equal(other, (A.pendingApprovals[0] as AllianceMemberVO).userId);
        A.reqPendingAction(Ids(other), "approve", () => approved = true);
        Wait(g, () => approved);
        // The approval empties the pending list and the member count rises to 2.
        Assert.Equal(0, A.pendingApprovals.length);
        Assert.Equal(2, A.myAlliance.membersCount);

        UnityScript.Lang.Array members = null;
        int pages = 0;
        // Page 1 is asked for; the callback's second argument is stored as the page count and
        // asserted to be 1.
        A.reqAllianceMemberList(1, (page, count, list) => { pages = count; members = list; });
        Wait(g, () => members != null);
        Assert.Equal(1, pages);
        var rows = members.ToBuiltin(typeof(AllianceMemberVO)) as AllianceMemberVO[];
        // The list is ordered with the chancellor first and the approved member after.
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
        // Leaving clears the seed's allianceId to 0 and drops its allianceDiplomacies entry.
        Assert.Equal(0, fortress.Global.INT32(GameMain.instance().getSeed()["player"]["allianceId"]));
        Assert.False(A.hasAllianceInSeed());
        Assert.Null(GameMain.instance().getSeed()["allianceDiplomacies"]);

        A.reqJoinAlliance("again", aid, "", () => joined = true);
        // The expected refusal is built with the same localError call from an error code and
        // message, so the dialog's text must equal it character for character.
        string refusal = UnityNet.localError("9131", "the player left an alliance too lately to join another");
        Wait(g, () => ErrorMgr.instance().IsShowError());
        // The join callback must not have run, since the server refused the request.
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
        // The member is promoted from rank 6 to 2; the callback gets the new rank, and 0 means no
        // answer yet.
        A.reqAlliancePromoteMembers(other, 6, 2, r => rank = r);
        Wait(g, () => rank != 0);
        Assert.Equal(2, rank);
        // The promotion is confirmed from the promoted player's own seed, fetched as that device.
        Assert.Equal(2, (int)Post(g, "getSeed", "device-2", other)["seed"]["player"]["officerType"]);
        bool loaded = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
        // Holds unless a vice-chancellor place is still open while the officer list does not have
        // two entries.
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
        // An offer of status 1 that the other alliance has not returned is listed with status 3
        // and stored under friendlyToThem in the seed.
        A.reqSetAllianceDiplomacies(Ids(theirs), 1, () => set = true);
        Wait(g, () => set);
        var dip = Assert.Single(A.dipAllianceList.ToBuiltin(typeof(DipAllianceVO)) as DipAllianceVO[]);
        Assert.Equal(theirs, dip.allianceId);
        Assert.Equal("Birch", dip.name);
        Assert.Equal(3, dip.status);
        Assert.NotNull(GameMain.instance().getSeed()["allianceDiplomacies"]["friendlyToThem"]["a" + theirs]);

        // The other alliance returns the offer through the server; sending the same offer again
        // then yields status 1 and moves the entry to friendly.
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
        // The wall is reached through the alliance menu's report tab without opening the menu;
        // PreUIShow is what makes it load its list.
        var wall = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu).tab_report.wallCon;
        wall.PreUIShow();
        // The only item at first is the notice board, whose text is the description given at
        // creation and whose messageType is 2.
        Wait(g, () => wall.wallList.GetDataLength() == 1);
        var board = wall.wallList.GetItem(0) as AllianceWallItem;
        Assert.Equal("the Cedar", board.message.txt);
        Assert.Equal(2, board.messageType);

        wall.inputMessage.SetText("meet at the gate");
        // Return sends the typed text; on success the line is appended and the input field is
        // cleared.
        wall.Return();
        Wait(g, () => wall.wallList.GetDataLength() == 2);
        var line = wall.wallList.GetItem(1) as AllianceWallItem;
        Assert.Equal("meet at the gate", line.message.txt);
        Assert.Equal(Me, line.msgUserId);
        Assert.Equal("", wall.inputMessage.GetText());

        // Deleting the posted line leaves just the notice board.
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

    /// <summary>
    /// Loads the alliance info and waits for its callback; tests that boot from a JSON state use
    /// this in place of Create.
    /// </summary>
    static void LoadInfo(Game g)
    {
        bool loaded = false;
        A.reqAllianceInfo(new DelegateCallable(new Action(() => loaded = true)));
        Wait(g, () => loaded);
    }

    [Fact]
    public void TheShopListsItsItemsAndAPriceAboveThePointsAsksForMoreDonations()
    {
        // The state fixes 30 points to spend and an open shop, so both the price check and the
        // point total are known in advance.
        using var g = Boot(ShopState);
        LoadInfo(g);
        Assert.True(AllianceExtInfo.instance().EnableShop);
        var shop = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu).info2.info2_shop;
        shop.show(AllianceExtInfo.instance().EnableShop);
        // The shop lists two items: index 0 costs 500 and index 1 is item 4001 at 20.
        Wait(g, () => shop.shopList.GetDataLength() == 2);
        Assert.Equal("30", shop.myPoint.txt);
        var marble = shop.shopList.GetDataItem(1) as AllianceShopItemData;
        Assert.Equal(4001, marble.ID);
        Assert.Equal(20, marble.Price);
        var rename = shop.shopList.GetDataItem(0) as AllianceShopItemData;
        Assert.Equal(500, rename.Price);

        // Buying the item at 500 with only 30 points must open a confirm dialog asking for more
        // donations instead of sending a purchase; the points stay at 30.
        shop.handleItemAction("alliance_buy_item", rename);
        g.Frames(5);
        Assert.Equal(Data.getArString("Alliance.InsufficientAP_ToBuyAllianceShopItem"), (MenuMgr.getInstance().GetCurMenu() as ConfirmDialog).m_msg.txt);
        Assert.Equal(30, AllianceExtInfo.instance().MyExpendPoint);
    }

    // The device's player leads an alliance with points to spend, whose protection buff (t7, which is
    // activated for a time) runs at level 1.
    const string RunningBuffState = @"{""nextTvuid"":1002,
        ""players"":{""1001"":{""tvuid"":1001,""mobileid"":""koc""}},
        ""alliances"":{""1"":{""allianceId"":1,""name"":""Oak"",""level"":1,""acp"":0,""aep"":1000,
            ""members"":{""1001"":{""officerType"":1}},""buffs"":{""t7"":{""cLevel"":1,""bTS"":0,""eTS"":4000000000}}}}}";

    [Fact]
    public void ARunningBuffsGreyedActivateButtonSendsNothing()
    {
        using var g = Boot(RunningBuffState);
        CityJobTests.PutUp(g, 8, 4);
        OpenAlliance(g, "Alliance Buffs");
        bool sent = false;
        // The listener is registered before any click, so any request to allianceBuff.php would
        // set the flag.
        UnityNet.RegistNetCallbackListener("allianceBuff.php", (ok, r) => sent = true);
        LoadInfo(g);
        Assert.True(g.Click("Alliance Buffs"));
        g.RunUntilIdle(600, 30);
        // Clicks the row labelled "1/5" to open the running buff's details.
        Assert.True(g.Click("1/5"));
        g.RunUntilIdle(600, 30);
        Assert.True(Shown("Label", "This buff is already active."), g.Screen());
        Assert.True(g.Click("Activate"));
        g.RunUntilIdle(600, 30);
        Assert.False(sent);
        // The alliance's aep stays at the 1000 it was booted with, confirming nothing was spent.
        Assert.Equal(1000, (long)ServerAlliance(g)["aep"]);
    }

    [Fact]
    public void ClaimingTheUnclaimedPointsAddsThemToThePointsToSpend()
    {
        using var g = Boot(ShopState);
        LoadInfo(g);
        Assert.Equal(30, AllianceExtInfo.instance().MyExpendPoint);
        Assert.Equal(50, AllianceExtInfo.instance().MyUnclaimedAlliancePoint);
        var pop = MenuMgr.getInstance().GetMenu("ClaimAlliancePointPop") as ClaimAlliancePointPop;
        // The popup is set up by calling OnPush directly, and its button is clicked with its own
        // clickParam, as a real click passes it.
        pop.OnPush(null);
        pop.btnClaim.Click(pop.btnClaim.clickParam);
        Wait(g, () => AllianceExtInfo.instance().MyUnclaimedAlliancePoint == 0);
        // Worked case: 30 to spend plus 50 claimed gives 80, and 0 stays unclaimed.
        Assert.Equal(80, AllianceExtInfo.instance().MyExpendPoint);
        // A fresh load from the server gives the same numbers, so the claim was stored there and
        // not only on the client.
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
        // The donation list holds ids 0 to 4 in order, each limited to 100000 a day.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, list.Select(r => r.id));
        Assert.All(list, r => Assert.Equal(100000, r.limited));
        // Entry 1 is the one with id 1, and its owned count must equal the city's count of
        // resource type 1.
        Assert.Equal((long)Resource.instance().getCountForType(1, City), list[1].owned);
    }

    // A second player (device-2) joins the player's alliance, approved by the player.
    static int Member(Game g)
    {
        // The second player joins the player's alliance and the player approves through Alliance;
        // returns the member's id.
        int other = SignUp(g, "device-2");
        Post(g, "allianceJoin", "device-2", other, ("allianceId", A.MyAllianceId));
        bool approved = false;
        A.reqPendingAction(Ids(other), "approve", () => approved = true);
        Wait(g, () => approved);
        return other;
    }

    [Fact]
    public void AMembersHelpShortensTheBuildWhenTheSeedRefreshBringsIt()
    {
        using var g = Boot();
        Create(g, "Larch");
        int other = Member(g);
        // Starts a build so that the queue has an entry to ask help for.
        Building.instance().buildAction(0, 1, 0);
        Wait(g, () => BuildingQueueMgr.instance().first(City) != null);
        var build = BuildingQueueMgr.instance().first(City);
        long end = build.endTime;
        HashObject asked = null;
        A.reqAllianceHelp(build, r => asked = r);
        Wait(g, () => asked != null);
        Assert.True(fortress.Global.ToBool(asked["ok"]));
        // The server answers the ask with a help_max of 10, the most helps the build can receive.
        Assert.Equal(10, fortress.Global.INT32(asked["help_max"]));

        var help = Post(g, "giveHelp", "device-2", other, ("inviterId", Me), ("type", 1), ("cityId", City), ("dataId", build.id), ("dataLv", build.level));
        Assert.True((bool)help["ok"], help.ToJsonString());
        // The server's time at the moment of the help, the earliest end the shortened build may
        // have.
        long given = GameServer.Server.Now;
        // The player's seed refresh (every 30 seconds; the chat is on the socket, so no chat poll).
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
        // The alliance-war controller is one shared instance; siege requests and the fields they
        // fill all go through it.
        var war = SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance;
        bool? started = null;
        // The player's alliance besieges alliance 2's castle "Keep"; the callback gets whether the
        // server accepted.
        war.ReqStartSiege(2, "Keep", ok => started = ok);
        Wait(g, () => started != null);
        Assert.True(started.Value);
        war.ReqSiegeInfo();
        Wait(g, () => war.SiegeIsValid);
        // The siege runs from the player's castle "Hold" (100, 120) to "Keep" (200, 220), as set
        // in WarState.
        Assert.Equal((100, 120), (war.SiegeFromXCoord, war.SiegeFromYCoord));
        Assert.Equal((200, 220), (war.SiegeAttackXCoord, war.SiegeAttackYCoord));
        Assert.Equal("Keep", war.SiegeAttackCityName);
        // A siege lasts 3600 seconds from its start, and its march ends 600 seconds after the
        // start.
        Assert.Equal(3600, war.SiegeEndTime - war.SiegeStartTime);
        Assert.Equal(600, war.SiegeMarchEndTime - war.SiegeStartTime);
        Assert.Equal(5, war.SiegeEmptySlotNum);

        started = null;
        // A second siege on the same castle while the first stands is refused.
        war.ReqStartSiege(2, "Keep", ok => started = ok);
        Wait(g, () => started != null);
        Assert.False(started.Value);
    }

    // WarState with the player's siege report of the other alliance's castle, whose battle is the replay 77 (with a
    // defending troop; the troop and the wall fall in round 2).
    static string SiegeReportState()
    {
        // Builds on WarState: adds one siege report whose battle is replay 77, a defending troop
        // "t" in that replay, and rounds in which the wall "d" and the troop both reach 0 hp in
        // round 2.
        JsonObject state = JsonNode.Parse(WarState).AsObject();
        state["reports"] = JsonNode.Parse(@"{""nextId"":6,""list"":[{""marchReportId"":6,""reportUnixTime"":1700000000,""marchType"":13,""marchTypeState"":1,
            ""side0PlayerId"":1002,""side1PlayerId"":1001,""side0AllianceId"":2,""side1AllianceId"":1,""side0XCoord"":200,""side0YCoord"":220,
            ""side1XCoord"":100,""side1YCoord"":120,""side0TileType"":0,""side0TileLevel"":1,""s0AlcName"":""Stone"",
            ""boxContent"":{""winner"":1,""fght"":{""s0"":{""r1"":{""u1"":{""a0"":800,""a1"":0}}},""s1"":{""r1"":{""u1"":{""a0"":1000,""a1"":700}}}},
                ""awar"":{""side0_acname"":""Stone"",""wall_hp"":[5000,0],""p_point_dc"":5,""p_point_km"":3,""a_point"":8},""anima_id"":""77""}}]}");
        // The troop is appended after "a" and "d", so the replay lists its entities as Oak, Keep,
        // Stone.
        state["replays"]["77"]["infolist"].AsArray().Add(JsonNode.Parse(@"{""id"":""t"",""side"":false,""type"":1,""name"":""Stone"",""maxhp"":800}"));
        state["replays"]["77"]["roundsdata"] = JsonNode.Parse(@"[[{""id"":""a"",""hp"":900},{""id"":""d"",""hp"":4000},{""id"":""t"",""hp"":300}],
            [{""id"":""a"",""hp"":700},{""id"":""d"",""hp"":0},{""id"":""t"",""hp"":0}]]");
        return state.ToJsonString();
    }

    [Fact]
    public void ASiegeReportsReplayButtonOpensTheReplay()
    {
        using var g = Boot(SiegeReportState());
        Assert.True(g.Click("Messages"));
        Wait(g, () => MenuMgr.getInstance().Top() is EmailMenu);
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Reports"));
        // The report's row is found by its text ending in the defender's coordinates (200,220);
        // Last takes the latest drawn record of it.
        Wait(g, () => UnityEngine.GUIRecorder.Records.Any(r => r.Text?.EndsWith("(200,220)") == true));
        g.RunUntilIdle(600, 30);
        var row = UnityEngine.GUIRecorder.Records.Last(r => r.Text?.EndsWith("(200,220)") == true);
        g.Tap(row.Center.x, row.Center.y);
        Wait(g, () => Shown("Button", "Replay"));
        g.RunUntilIdle(600, 30);
        // The report, drawn up, shows its alliance-war points.
        g.Drag(320, 560, 320, 220);
        // The label joins the report's three point values (5, 3, 8) with line breaks.
        Assert.True(Shown("Label", "Honor from the city wall:5 \r\n\r\nHonor from the might killed:3\r\n\r\nAlliance honor:8"), g.Screen());
        Assert.True(g.Click("Replay"));
        Wait(g, () => (MenuMgr.getInstance().Top() as Menu)?.menuName == "AllianceWarReplayMenu");
        // The replay menu's pane shows the battle that the server keeps once it has it.
        fortress.Models.AllianceWar.BattleReplay.ReplayBaseModel shown = null;
        // The assignment inside the wait keeps the first active object carrying a replay model
        // once one appears.
        Wait(g, () => (shown = UnityEngine.EngineHost.Objects.Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<fortress.Models.AllianceWar.BattleReplay.ReplayBaseModel>()).FirstOrDefault(m => m != null)) != null);
        Assert.Equal(new[] { "Oak", "Keep", "Stone" }, shown.GetReplayData().entityInfoData.Select(e => e.name));
        Assert.Equal(2, shown.GetReplayData().GetRoundCount());
        // It is drawn (the attackers' troop by its name, the rounds in the log, the fallen wall and troop once their hp
        // has dropped); its home button closes it, then the mail's.
        Wait(g, () => g.Screen().Contains("UILabel \"Oak\" <attackNameLabel>") && g.Screen().Contains("Round 2"));
        // These lines appear only once round 2 is drawn, when the wall and the troop drop to 0 hp.
        Wait(g, () => g.Screen().Contains("The city wall is broken.") && g.Screen().Contains("Stone is defeated."));
        Assert.True(g.Click("homeBtn"));
        Wait(g, () => MenuMgr.getInstance().Top() is EmailMenu);
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("button_home_normal"));
        // Closing the mail menu must leave something other than EmailMenu on top.
        Wait(g, () => MenuMgr.getInstance().Top() is not EmailMenu);
    }

    [Fact]
    public void TheAllianceWarPaneShowsTheCastlesStatusWhoseButtonGoesToTheCastleOnTheMap()
    {
        using var g = Boot(WarState);
        // The pane's opener (MainChrom's alliance-war button) is drawn nowhere: the pane is opened by its name, as it does.
        MenuMgrCS.getInstance().PushNGUIMenuPane(fortress.NGUIMenuPaneName.AllianceWar, null);
        // Waits until the pane draws its guildBaseBtn control.
        Wait(g, () => g.Screen().Contains("<guildBaseBtn>"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("guildBaseBtn"));
        g.RunUntilIdle(3000, 60);
        // The castle button loads the World2D level, and the drawn map holds a tile named after
        // the Hold castle's x 100 and y 120.
        Assert.Equal("World2D", g.Levels.Last());
        Assert.Contains("\"l_100_t_120\"", g.Screen());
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
        // The copy becomes active once replay 77 has been downloaded and read.
        Wait(g, () => shown.gameObject.activeSelf);
        var replay = shown.GetReplayData();
        Assert.Equal(2, replay.GetRoundCount());
        Assert.Equal(new[] { "Oak", "Keep" }, replay.entityInfoData.Select(e => e.name));
        // Round index 1, entity index 1 is "d", whose hp there is 2500 in WarState.
        Assert.Equal(2500, replay.GetRoundData(1)[1].resultHp);

        var other = new UnityEngine.GameObject("AllianceReplay2").AddComponent<AllianceReplayMenuPaneImpl>();
        other.prefabObject = prefab;
        // Replay 78 is not among the server's replays, so the pane must report it as expired
        // through the error dialog.
        other.InitWithObject("78");
        Wait(g, () => ErrorMgr.instance().IsShowError());
        Assert.Equal(NGUIMediator.GetLocalizedString("Battlereport.expired:"), ErrorMgr.instance().m_errorDialog.errorMsg.txt);
    }
}
