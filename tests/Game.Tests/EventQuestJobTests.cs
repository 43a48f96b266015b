using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static CityJobTests;

// The event centre (events, rankings, a glory event's prize) and the quests, booted to
// the city (CityJobTests.Boot) and run through the game's own classes or its screens against the server
// stand-in.
[Collection("Engine")]
public class EventQuestJobTests
{
    static string[] Ids(UnityScript.Lang.Array list, string key) =>
        ((object[])list.ToBuiltin(typeof(object))).Cast<HashObject>().Select(h => h[key].Value.ToString()).ToArray();

    [Fact]
    public void TheEventCentreListsTheServersEventsRanksThePlayerAndGivesARanksPrizeOnce()
    {
        var game = Boot();
        try {
            var center = EventCenter.getInstance();
            string me = Datas.instance().tvuid().ToString();
            long now = GameServer.City.Now;
            // A running event, and a glory event that is over: the player second of three, rank 2 gives
            // three 15-minute hourglasses and 40 glory.
            game.Server.Edit(s => s["events"] = JsonNode.Parse("{\"8\":{\"eventId\":8,\"name\":\"Builders\",\"image\":\"ev1\",\"priority\":1,\"status\":1," +
                $"\"startTime\":{now - 60},\"endTime\":{now + 3600},\"rewardEndTime\":{now + 7200}}}," +
                "\"7\":{\"eventId\":7,\"name\":\"Glory\",\"image\":\"ev2\",\"priority\":1,\"status\":1," +
                $"\"startTime\":{now - 7200},\"endTime\":{now - 60},\"rewardEndTime\":{now + 3600}," +
                $"\"rewards\":{{\"2\":{{\"i2\":3}}}},\"glory\":{{\"2\":40}},\"scores\":{{\"{me}\":500,\"901\":800,\"902\":100}}}}}}"));
            center.reqGetEventList(false);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is EventCenterMenu, 300));
            // The prize waiting comes first.
            Assert.Equal(new[] { "7", "8" }, Ids(center.getEventListData(), "eventId"));

            var done = new Done();
            center.reqGetEventDetailInfo("7", done, false);
            Assert.True(game.RunUntil(() => done.Args != null, 300));
            Assert.Equal(new[] { "901", me, "902" }, Ids(center.getCurEventCurPageList(), "tvuid"));

            // The event's Claim opens its prize page: the prizes in its rows, under its words; its OK closes it.
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Glory"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Button", "Claim"), 300));
            // The page slides in: Claim is tapped where it stops.
            game.RunUntilIdle(600, 10);
            var page = Open<EventAwardMenu>(game, "Claim");
            var got = (object[])page.prizeList.Datas.ToBuiltin(typeof(object));
            Assert.Equal((2, 3), ((got[0] as InventoryInfo).id, (got[0] as InventoryInfo).quant));
            Assert.Equal(40, (got[1] as GloryEventReward).gloryCount);
            UnityEngine.Rect first = UnityEngine.GUIRecorder.Find("15-Minute Speed Up", "Label").Rect, second = UnityEngine.GUIRecorder.Find("40", "Label").Rect;
            Assert.True(first.y > page.lCongrats.rect.yMax && second.y > first.y, game.Screen());
            Tap(game, "OK");
            Assert.True(MenuMgr.instance.GetCurMenu() is EventCenterMenu);
            Assert.Equal(5, MyItems.instance().countForItem(2));
            Assert.Equal("2", center.getOneEventData("7")["prize"].Value.ToString());
            // A tapped rank row shows its rank's prize, as the claim gave it.
            var preview = Open<EventRankAwardPreviewMenu>(game, "Player" + me);
            got = (object[])preview.prizeList.Datas.ToBuiltin(typeof(object));
            Assert.Equal((2, 3, 40), ((got[0] as InventoryInfo).id, (got[0] as InventoryInfo).quant, (got[1] as GloryEventReward).gloryCount));
            Assert.True(SocialWorldBoot.Shown("Label", "Prizes for rank 2") && SocialWorldBoot.Shown("Label", "15-Minute Speed Up"), game.Screen());
            Tap(game, "btnClose");
            Assert.True(MenuMgr.instance.GetCurMenu() is EventCenterMenu);
            // Claimed: the server refuses a second claim, no item comes.
            var again = new Done();
            center.reqGetPrize("7", again);
            game.Frames(5);
            Assert.Null(again.Args);
            Assert.Equal(5, MyItems.instance().countForItem(2));
        } finally { End(game); }
    }

    [Fact]
    public void TheQuestsShowTheirTabsAndTheRecommendedQuestWhoseTapOpensItsDetails()
    {
        var game = Boot();
        try {
            Assert.True(game.Click("Quests"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Label", "Study a Technology"), 300));
            game.RunUntilIdle(600, 10);
            Assert.True(SocialWorldBoot.Shown("Toggle", "Quests") && SocialWorldBoot.Shown("Toggle", "Campaign"));
            Assert.True(game.Click("Study a Technology"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Label", "Research Food Production.") && SocialWorldBoot.Shown("Label", "Research Food Production at the Academy."), 300));
        } finally { End(game); }
    }

    [Fact]
    public void TheEventIconOpensTheEventCentreWithARunningAndAnEndedEventWhoseRowShowsItsRanks()
    {
        var game = Boot();
        try {
            long now = GameServer.City.Now;
            string me = Datas.instance().tvuid().ToString();
            int other = SocialWorldBoot.SignUp(game, "device-2");
            // Neither gives its type or picture: the stand-in sends a plain event's.
            game.Server.Edit(s => s["events"] = JsonNode.Parse("{\"8\":{\"eventId\":8,\"name\":\"Builders\",\"priority\":1,\"status\":1," +
                $"\"startTime\":{now - 60},\"endTime\":{now + 3600},\"rewardEndTime\":{now + 7200}}}," +
                "\"7\":{\"eventId\":7,\"name\":\"Glory\",\"priority\":1,\"status\":1,\"desc2\":\"The most glory wins.\"," +
                $"\"startTime\":{now - 7200},\"endTime\":{now - 60},\"rewardEndTime\":{now + 3600},\"scores\":{{\"{me}\":500,\"{other}\":800}}}}}}"));
            var icon = MenuMgr.instance.MainChrom.btnEventCenter;
            Assert.True(game.RunUntil(() => icon.isVisible(), 1500));
            game.Tap(icon.ScreenRect.center.x, icon.ScreenRect.center.y);
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Label", "Builders") && SocialWorldBoot.Shown("Label", "Glory"), 300));
            game.RunUntilIdle(600, 10);
            Assert.True(SocialWorldBoot.Shown("Label", "Ends in"));
            Assert.True(game.Click("Glory"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Label", "Player" + other) && SocialWorldBoot.Shown("Label", "800"), 300));
            Assert.True(SocialWorldBoot.Shown("Label", "Player" + me) && SocialWorldBoot.Shown("Label", "500") && SocialWorldBoot.Shown("Label", "Rank"));
            // The rules button, right of the event's name, opens its rules: their title over their text, both on the paper, the
            // text in a box of half the paper; the close button closes them.
            game.RunUntilIdle(600, 10);
            UnityEngine.Rect name = UnityEngine.GUIRecorder.Find("Glory", "Label").Rect;
            UnityEngine.Rect help = UnityEngine.GUIRecorder.Records.Last(r => r.Kind == "Button" && r.Rect.y == name.y && r.Rect.x >= name.xMax).Rect;
            game.Tap(help.center.x, help.center.y);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is EventRulesMenu, 300));
            game.RunUntilIdle(600, 10);
            var rules = (EventRulesMenu)MenuMgr.instance.GetCurMenu();
            UnityEngine.Rect paper = rules.backRect, title = UnityEngine.GUIRecorder.Find("Rules", "Label").Rect, text = UnityEngine.GUIRecorder.Find("The most glory wins.", "Label").Rect;
            paper.position += rules.rect.position;
            Assert.True(paper.Contains(title.min) && paper.Contains(title.max) && title.yMax <= text.y && paper.Contains(text.max - UnityEngine.Vector2.one) && text.width * text.height > paper.width * paper.height / 2, game.Screen());
            Tap(game, "btnClose");
            Assert.True(MenuMgr.instance.GetCurMenu() is EventCenterMenu);
        } finally { End(game); }
    }

    [Fact]
    public void AFinishedQuestsRewardIsClaimedAndKeptByTheServerAnUnfinishedOneOffersNoClaim()
    {
        var game = Boot();
        try {
            int cid = CityId;
            // The research quest follows the academy's, which the tutorial claimed: its technology not yet studied.
            Assert.True(game.Click("Quests"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Label", "Study a Technology"), 300));
            game.RunUntilIdle(600, 10);
            Assert.False(SocialWorldBoot.Shown("Button", "Claim"));
            Home(game);

            // Studied (the server's state), read by the restart: the quest offers its reward.
            ServerSeed(game, s => s["tech"]["tch1"] = "1");
            game = Restart(game);
            double food = Resource.instance().getCountForType(1, cid);
            Assert.True(game.Click("Quests"));
            Assert.True(game.RunUntil(() => SocialWorldBoot.Shown("Button", "Claim"), 300));
            game.RunUntilIdle(600, 10);
            Tap(game, "Claim");
            Assert.True(Resource.instance().getCountForType(1, cid) > food + 400);
            Assert.Equal("1", ServerSeed(game)["quests"]["q2011"].ToString());

            // Kept after a restart: the food and the hourglass, and the quest no longer offered.
            long glasses = MyItems.instance().countForItem(2);
            game = Restart(game);
            Assert.Equal(glasses, MyItems.instance().countForItem(2));
            Assert.True(Resource.instance().getCountForType(1, cid) > food + 400);
            Assert.True(game.Click("Quests"));
            game.RunUntilIdle(600, 10);
            Assert.False(SocialWorldBoot.Shown("Label", "Study a Technology"));
        } finally { End(game); }
    }
}
