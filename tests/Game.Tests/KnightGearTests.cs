using System;
using System.Linq;
using System.Text.Json.Nodes;
using Boo.Lang;
using GameHost;
using UnityEngine;
using Xunit;
using static GameServer.KnightsSeed;

// The knight and gear jobs on one player past the tutorials, with the server stand-in
// answering: from the city screen by taps (a post and an experience book in the knights' hall, a knight's skills, the skill
// library, the stables' mounts and souls, the blacksmith's arms, an arm's jewels), and through the game's own classes
// (refusals, skills, gear, jewels, mounts, reports, artifacts). Each test uses knights, arms and items of
// its own, so they do not depend on one another.
[Collection("Engine")]
public class KnightGearTests : IClassFixture<KnightGearGame> {
    readonly KnightGearGame g;
    public KnightGearTests(KnightGearGame g) { this.g = g; }

    sealed class Done : ICallable {
        readonly Action done;
        public Done(Action done) { this.done = done; }
        public object Call(object[] args) { done(); return null; }
    }

    // The value of an open, empty jewel socket.
    const int OpenSocket = 20000000;

    static int[] KnightIds => General.instance().GetGeneralIDs().OrderBy(k => k).ToArray();
    static Knight KnightOf(int id) => GearManager.Instance().GearKnights.GetKnight(id);
    static Arm ArmOf(int uid) => GearManager.Instance().GearWeaponry.GetArm(uid);
    JsonObject ServerArm(int uid) => g.ServerPlayer()["gear"]["arms"][uid.ToString()] as JsonObject;

    // ---- the jobs from the city screen ----

    // The button on the row of the text (a row of the list: the text's line and the 110 pixels under it).
    static Rect RowButton(string text, string button) {
        Rect row = GUIRecorder.Find(text).Rect;
        return GUIRecorder.FindAll(button, "Button").First(r => r.Text == button && r.Rect.y >= row.y - 5 && r.Rect.y < row.y + 110).Rect;
    }

    void Tap(Rect r) => g.Game.Tap(r.center.x, r.center.y);

    // Opens the city's building of the name and its tab.
    void Open(string building, string tab) {
        // (The error messages that the refusals of the tests through the game's classes left, closed first.)
        for (int i = 0; i < 4 && GUIRecorder.Records.Any(r => r.Text == "OK"); i++) g.Game.Click("OK");
        Assert.True(g.Game.Click(building));
        Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() != MenuMgr.instance.MainChrom, 300));
        g.Game.RunUntilIdle(600, 10);
        Assert.True(g.Game.Click(tab));
        g.Game.RunUntilIdle(600, 10);
    }

    // Where what find finds stands once it stays there (a menu's or a tip's coming in has ended).
    Rect Settled(Func<GUIRecord> find) {
        Rect? at = null, was = null, before = null;
        Assert.True(g.Game.RunUntil(() => { before = was; was = at; at = find()?.Rect; return at != null && at == was && was == before; }, 300));
        return at.Value;
    }

    // The knights' hall's knights (past the message it may show) and the button of the knight's row.
    void OpenKnights(string knight, string button) {
        Open("Knights' Hall", "Knights");
        g.Game.Click("OK");
        g.Game.RunUntilIdle(600, 10);
        Tap(RowButton(knight, button));
    }

    // Back to the city screen by the menus' home button.
    void Home() => CityJobTests.Home(g.Game);

    [Fact]
    public void TheKnightsHallPutsAKnightInAPostAndAnExperienceBookRaisesAnothersLevel() {
        try {
            Open("Knights' Hall", "Posts");
            Tap(RowButton("Praetorian", "Assign"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is AssignGeneralMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            Tap(RowButton("Sir Cedric", "Assign"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["seed"]["leaders"]["city" + g.CityId]["combatKnightId"]) == KnightIds[2], 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains(GUIRecorder.FindAll("Sir Cedric", "Label"), r => r.Rect.y == GUIRecorder.Find("Praetorian").Rect.y + 56);

            Assert.True(g.Game.Click("Knights"));
            g.Game.RunUntilIdle(600, 10);
            g.Game.Click("OK");
            g.Game.RunUntilIdle(600, 10);
            Tap(RowButton("Sir Bran", "+EXP"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is GenExpBoostMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("\"Experience Book\"", g.Game.Screen());
            Tap(RowButton("1,000 experience", "Use"));
            // 1000 experience: level L takes 10*L*(L-1) in all, so level 10 (900).
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["seed"]["knights"]["city" + g.CityId]["knt" + KnightIds[1]]["knightLevel"]) == 10, 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal("10", GUIRecorder.FindAll("", "Label").First(r => r.Rect.y == GUIRecorder.Find("Sir Bran").Rect.y && r.Rect.x == 425).Text);
            // The gear pop-up, confirmed on the first Knights tab, stays finished after a restart.
            Assert.NotNull(g.ServerPlayer()["fte"]["branches"]["1"]);
            Home();
            NewPlayer.Restart(g.Game);
            Assert.True(g.Game.RunUntil(() => GameMain.instance()?.getSeed() != null, 3000));
            g.Game.RunUntilIdle(3000, 200);
            Home();
            Open("Knights' Hall", "Knights");
            Assert.DoesNotContain("Your knights can now wear gear.", g.Game.Screen());
        } finally { Home(); }
    }

    [Fact]
    public void TheSkillLibraryListsTheTablesSkillsUnlocksOneForItsPointsAndAKnightsLearnedSkillRisesForItsScroll() {
        try {
            Open("Academy", "Skill Library");
            Assert.Contains("\"Charge\"", g.Game.Screen());
            Assert.Contains("\"Shield Wall\"", g.Game.Screen());
            // The last skill's unlock button opens its pane, whose own button unlocks it for its 2 points.
            Assert.True(g.Game.Click("Unlock"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("UILabel \"/2\"", g.Game.Screen());
            Assert.True(g.Game.Click("Unlock"));
            Assert.True(g.Game.RunUntil(() => g.ServerPlayer()["skillLibrary"]?["unlockSkills"]?.AsObject().Any(p => Num(p.Value) == 2) == true, 600));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"8\" <totalPointLab>"), 600));
            Assert.Equal(8, Num(g.ServerPlayer()["skillLibrary"]["point"]));
            Home();
            // With the moon runes switched off (the server's setting), the library is the third tab, and the moon runes' list
            // is not drawn with it.
            bool locked = MoonDataPhase1.instance().SystemLock;
            MoonDataPhase1.instance().SystemLock = true;
            try {
                Open("Academy", "Skill Library");
                Assert.Contains("\"Charge\"", g.Game.Screen());
                Assert.DoesNotContain("\"Daily Moon\"", g.Game.Screen());
            } finally { MoonDataPhase1.instance().SystemLock = locked; }
            Home();
            // With fewer points than a skill costs (3, Battle Cry at 4), the Advanced tab shows it greyed.
            g.EditPlayer(p => p["skillLibrary"]["point"] = 3);
            Open("Academy", "Skill Library");
            Assert.True(g.Game.Click("Advanced"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("UIButton \"Battle Cry\" <ItemKnightSkillLib(Clone)>", g.Game.Screen());
            Assert.Contains("UILabel \"Not enough points\" <cantUnlockReasonLab>", g.Game.Screen());
            var icon = EngineHost.Objects.Single(o => o.activeInHierarchy && o.GetComponent<fortress.Views.GameCommonWidgets.SkillIcon>() != null);
            Assert.Contains(icon.GetComponentsInChildren<UISprite>(), s => s.atlas.spriteMaterial.shader.name == "Custom/GrayShader");
            Home();

            // A knight's learned skill (Charge at level 1): its slot's upgrade button opens the upgrade page, whose own
            // button raises it to level 2 for the table's scroll (1 of item 3101).
            int kid = KnightIds[0];
            g.EditPlayer(p => { JsonObject slots = Obj(Obj(p, "knightSkills"), kid.ToString()); slots["slot1"] = 1; slots["slot1Level"] = 1; });
            g.GiveItem(3101, 2);
            OpenKnights("Sir Aldric", "Skills");
            g.Game.RunUntilIdle(600, 10);
            // The bare list shows neither slide page (nor their buttons) before one is opened.
            Assert.DoesNotContain("<btnBuy", g.Game.Screen());
            Assert.DoesNotContain("<btnEnroll>", g.Game.Screen());
            Assert.False(g.Game.Click("Buy"));
            // Another knight's learn page opened and left first (its home button hides it, its Buy with it): the upgrade page's Buy below is its own.
            Assert.True(g.Game.Click("btnLearning"));
            g.Game.RunUntilIdle(600, 60);
            Assert.True(g.Game.Click("homeBtn"));
            g.Game.RunUntilIdle(600, 60);
            Assert.DoesNotContain("<btnBuyItem>", g.Game.Screen());
            Assert.True(g.Game.Click("btnUpgrade"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Level Up"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["knightSkills"][kid.ToString()]["slot1Level"]) == 2, 600));
            Assert.Equal(1, Items(g.ServerPlayer()["seed"].AsObject(), 3101));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"2\" <lblCurLevel>"), 600));
            // Level 3 takes 2 scrolls: the page's Buy opens the buy pop-up, whose Buy buys one for the shop's 20 gems.
            Assert.True(g.Game.Click("Buy"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Buy"));
            Assert.True(g.Game.RunUntil(() => Items(g.ServerPlayer()["seed"].AsObject(), 3101) == 2, 600));
            Assert.Equal("80", g.ServerPlayer()["seed"]["player"]["gems"].ToString());
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UIButton \"Level Up\" <btnUpgrade>"), 600));
            Assert.Contains("UILabel \"3\" <lblNextLevel>", g.Game.Screen());
            Assert.Contains("UILabel \"Cost:2\" <lblItemCostNum>", g.Game.Screen());
            Assert.True(g.Game.Click("Level Up"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["knightSkills"][kid.ToString()]["slot1Level"]) == 3, 600));
            // Level 3 is the top: the page shows no next level and no cost.
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"3\" <lblCurLevel>"), 600));
            Assert.DoesNotContain("<lblNextLevel>", g.Game.Screen());
            Assert.DoesNotContain("<lblItemCostNum>", g.Game.Screen());
            // The pane's home button goes back to the skills, then closes it.
            Assert.True(g.Game.Click("homeBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("homeBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Null(MenuMgrCS.getInstance().GetCurNGUIMenu());
        } finally { Home(); }
    }

    [Fact]
    public void TheStablesListTheMountsShowOnesDetailsAndTurnATypedCountOfTroopsIntoSouls() {
        try {
            Open("Stables", "Mounts");
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(g.Game.Screen(), "\"Brown Horse \\(Lv 1\\)\"").Count);

            Assert.True(g.Game.Click("Souls"));
            g.Game.RunUntilIdle(600, 10);
            long souls = Num(g.ServerPlayer()["mounts"]["souls"]);
            Assert.Contains("UILabel \"Owned: " + souls + "\" <curSoulLab>", g.Game.Screen());
            Assert.True(g.Game.Click("Input"));
            g.Game.Type("20");
            Assert.True(g.Game.Click("Convert"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["mounts"]["souls"]) == souls + 20, 600));
            Assert.Equal(30, Num(g.ServerPlayer()["seed"]["units"]["city" + g.CityId]["unt2"]));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("\"Owned: " + (souls + 20) + "\""), 300));
            // 20 of the 30 left, more than half, asks first: Cancel keeps them, OK turns them into souls.
            Assert.True(g.Game.Click("Input"));
            g.Game.Type("20");
            Assert.True(g.Game.Click("Convert"));
            Assert.Contains("more than half of your troops", g.Game.Screen());
            Assert.True(g.Game.Click("cancelBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal(30, Num(g.ServerPlayer()["seed"]["units"]["city" + g.CityId]["unt2"]));
            Assert.True(g.Game.Click("Convert"));
            Assert.True(g.Game.Click("okBtn"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["mounts"]["souls"]) == souls + 40, 600));
            Assert.Equal(10, Num(g.ServerPlayer()["seed"]["units"]["city" + g.CityId]["unt2"]));
            // The war horse's details (its rarity's tab) say what its feed costs and gives (its table's feed, 15), and the feed takes and gives that.
            Assert.True(g.Game.Click("Mounts"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Rare"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("rightBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("UILabel \"War Horse\" <mountNameLab>", g.Game.Screen());
            Assert.Contains("UILabel \"Feeding costs 15 souls and gives 15 experience.\" <feedCostLab>", g.Game.Screen());
            // The details' feed button (the row's, made while the souls were fewer, stays off).
            Assert.True(NGUIHost.Click(EngineHost.Objects.Single(o => o.name == "feedBtn" && o.transform.parent.name == "mountDetailCom")));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["mounts"]["souls"]) == souls + 25, 600));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"15/100\" <expRateLab>"), 300));
            Assert.Equal(15, Num(g.ServerPlayer()["mounts"]["list"].AsObject().Select(p => p.Value).Single(m => Num(m["mountTypeId"]) == KnightGearGame.WarHorse)["exp"]));
            // Feeding the hungry mounts costs what the Mounts tab's label says and counts the souls down on it and the mount's experience on the details' one, no label of their own.
            var all = System.Text.RegularExpressions.Regex.Match(g.Game.Screen(), "\"Feed \\d+ hungry mounts for (\\d+) souls.\" <feedAllCostLab>");
            Assert.True(all.Success);
            Assert.True(g.Game.Click("feedAllBtn"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["mounts"]["souls"]) == souls + 25 - long.Parse(all.Groups[1].Value), 600));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"Owned: " + Num(g.ServerPlayer()["mounts"]["souls"]) + "\" <curSoulLab>"), 300));
            Assert.Contains("UILabel \"15/100\" <expRateLab>", g.Game.Screen());
            Assert.DoesNotContain("<label>", g.Game.Screen());
            // The details' experience button lists the mount experience item owned; its Use gives the war horse the item's 100, a level.
            g.GiveItem(ItemIds.MountExpBoost[0], 1);
            Assert.True(g.Game.Click("boostExpBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("UILabel \"Mount Treat\" <nameLab>", g.Game.Screen());
            Assert.True(g.Game.Click("Use"));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"15/200\" <expRateLab>"), 600));
            JsonNode horse = g.ServerPlayer()["mounts"]["list"].AsObject().Select(p => p.Value).Single(m => Num(m["mountTypeId"]) == KnightGearGame.WarHorse);
            Assert.Equal((2L, 15L), (Num(horse["lv"]), Num(horse["exp"])));
            Assert.Equal(0, Num(g.ServerPlayer()["seed"]["items"]["i" + ItemIds.MountExpBoost[0]]));
        } finally { Home(); }
    }

    [Fact]
    public void TheBlacksmithListsTheArmsOfEachKindAndSellsTheTickedOnes() {
        try {
            // Two Knight's Swords of 3 stars, the first rows (the best first: the rarest, then by stars; other tests' have fewer).
            int[] uids = g.GiveArms(arm => arm["starLevel"] = 3, KnightGearGame.SkilledSword, KnightGearGame.SkilledSword);
            Open("Blacksmith", "Equipment");
            // The first row's picture opens the arm's tip (its Level Up); the tip's close button (its top right corner) closes it
            // back to the list, whose buttons take clicks again.
            g.Game.Tap(60, GUIRecorder.Find("Knight's Sword", "Label").Rect.y + 55);
            Settled(() => GUIRecorder.FindAll("Level Up", "Button").LastOrDefault());
            g.Game.Tap(580, 200);
            Assert.True(g.Game.RunUntil(() => GUIRecorder.Find("Level Up", "Button") == null, 300));
            long gold = Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]);
            Assert.True(g.Game.Click("Sell"));
            g.Game.RunUntilIdle(600, 10);
            // Ticked (a row's box left of its name), then sold after the confirmation for the gold it quotes: 600 an arm of rarity 3.
            foreach (float y in GUIRecorder.FindAll("Knight's Sword", "Label").Select(r => r.Rect.y).Distinct().Take(2).ToList())
                g.Game.Tap(30, y + 70);
            Assert.True(g.Game.Click("Sell"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.getInstance().GetCurMenu() is ConfirmDialog, 300));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("\"Sell for 1200 gold?\"", g.Game.Screen());
            Assert.True(g.Game.Click("OK"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]) == gold + 1200, 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Null(ServerArm(uids[0]) ?? ServerArm(uids[1]));
            Assert.Contains("\"Knight's Sword\"", g.Game.Screen());
            Assert.True(g.Game.Click("Shields"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("\"Round Shield\"", g.Game.Screen());
            // Sell with nothing ticked sells nothing, for 0 gold.
            Assert.True(g.Game.Click("Sell"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Sell"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.getInstance().GetCurMenu() is ConfirmDialog, 300));
            Assert.True(g.Game.Click("OK"));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("\"Sold for 0 gold\""), 300));
        } finally { Home(); }
    }

    // ---- knights ----

    [Fact]
    public void AKnightWithoutEnergyIsRefusedThePostAndKeepsItsEnergy() {
        int kid = KnightIds[3];
        // The knight spent its energy elsewhere (the server's count).
        g.EditPlayer(p => p["seed"]["knights"]["city" + g.CityId]["knt" + kid]["knightEnergy"] = 0);
        HashObject knight = g.Seed["knights"]["city" + g.CityId]["knt" + kid];
        int energy = fortress.Global.INT32(knight["knightEnergy"]);
        int urban = fortress.Global.INT32(g.Seed["leaders"]["city" + g.CityId]["resourcefulnessKnightId"]);
        General.instance().assignJob(GeneralImpl.POS_URBAN, kid, null);
        // Each frame waits for the running requests' answers, which their callbacks take the next.
        g.Game.Frames(3);
        Assert.Equal(urban, fortress.Global.INT32(g.Seed["leaders"]["city" + g.CityId]["resourcefulnessKnightId"]));
        Assert.Equal(energy, fortress.Global.INT32(knight["knightEnergy"]));
        Assert.NotEqual(kid.ToString(), g.ServerPlayer()["seed"]["leaders"]["city" + g.CityId]["resourcefulnessKnightId"].ToString());
    }

    [Fact]
    public void AnExperienceItemUsedUpElsewhereIsRefusedAndTheKnightKeepsItsLevel() {
        int kid = KnightIds[2];
        g.GiveItem(362, 1);
        // Used on another device: the server's count.
        g.EditPlayer(p => Obj(p["seed"].AsObject(), "items")["i362"] = 0);
        int level = KnightOf(kid).Level;
        General.instance().useExpBoost(362, kid, null);
        // Each frame waits for the running requests' answers, which their callbacks take the next.
        g.Game.Frames(3);
        Assert.Equal(level, KnightOf(kid).Level);
        Assert.Equal(1, MyItems.instance().countForItem(362));
        Assert.Equal(level, Num(g.ServerPlayer()["seed"]["knights"]["city" + g.CityId]["knt" + kid]["knightLevel"]));
    }

    // ---- knights' skills ----

    // Knights' Hall > Knights > a knight's Skills: his empty slot's learn button opens the learn page, whose Learn
    // (the day's free learn, chosen) teaches him a skill, kept at once into the empty slot; the Skill Scroll's way
    // teaches another knight for the scroll that the page's Buy buys.
    [Fact]
    public void AKnightLearnsASkillIntoAnEmptySlotByItsLearnPage() {
        int kid = KnightIds[3];
        // The operator's gems, the Skill Scroll's price.
        g.EditPlayer(p => GameServer.City.SetGems(p["seed"].AsObject(), GameServer.City.Gems(p["seed"].AsObject()) + 50, 0));
        Payment.instance().AddGems(50);
        try {
            OpenKnights("Sir Dunstan", "Skills");
            g.Game.RunUntilIdle(600, 10);
            // (His page is the last of the knights' pages, his slot 1 the only one open at level 1.)
            Assert.True(g.Game.Click("btnLearning"));
            // The learn page slides in (half a second) before its button takes a tap.
            g.Game.RunUntilIdle(600, 60);
            Assert.Contains("UILabel \"Free learns left: 3/3\"", g.Game.Screen());
            // The Skill Scroll's price, as the shop's.
            Assert.Contains("UILabel \"50\" <lblItemCost>", g.Game.Screen());
            int Empty() => System.Text.RegularExpressions.Regex.Matches(g.Game.Screen(), "UILabel \"Empty\" <lblName>").Count;
            int empty = Empty();
            Assert.True(g.Game.Click("Learn"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["knightSkills"][kid.ToString()]["slot1"]) > 0, 600));
            JsonObject server = g.ServerPlayer();
            Assert.Equal(1, Num(server["knightSkills"][kid.ToString()]["slot1Level"]));
            Assert.Null(server["pendingSkills"]?[kid.ToString()]);
            string name = "KSkill.SkillName_" + Num(server["knightSkills"][kid.ToString()]["slot1"]);
            Assert.True(g.Game.RunUntil(() => Empty() == empty - 1 && g.Game.Screen().Contains("UILabel \"" + Datas.getArString(name) + "\" <lblName>"), 600));
            // The learn page left with the learn; once more (another knight's empty slot): one free learn fewer.
            Assert.DoesNotContain("Free learns left", g.Game.Screen());
            Assert.True(g.Game.Click("btnLearning"));
            g.Game.RunUntilIdle(600, 60);
            Assert.Contains("UILabel \"Free learns left: 2/3\"", g.Game.Screen());
            // The page's Buy buys a Skill Scroll for its 50 gems.
            Assert.Contains("UILabel \"Owned: 0\"", g.Game.Screen());
            long gems = GameServer.City.Gems(g.ServerPlayer()["seed"].AsObject());
            Assert.True(g.Game.Click("Buy"));
            Assert.True(g.Game.RunUntil(() => Items(g.ServerPlayer()["seed"].AsObject(), 3001) == 1, 600));
            Assert.Equal(gems - 50, GameServer.City.Gems(g.ServerPlayer()["seed"].AsObject()));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("UILabel \"Owned: 1\""), 300));
            // The Skill Scroll's way (choosing it turns the free one off) spends the scroll and no free learn.
            Assert.True(g.Game.Click("ratio2"));
            Assert.True(g.Game.Click("Learn"));
            Assert.True(g.Game.RunUntil(() => Num(g.ServerPlayer()["knightSkills"][KnightIds[2].ToString()]["slot1"]) > 0, 600));
            Assert.Equal((0L, 1L), (Items(g.ServerPlayer()["seed"].AsObject(), 3001), Num(g.ServerPlayer()["skillFreeLearn"]["learned"])));
            Assert.True(g.Game.RunUntil(() => !g.Game.Screen().Contains("Free learns left"), 600));
            Assert.True(g.Game.Click("btnLearning"));
            g.Game.RunUntilIdle(600, 60);
            Assert.Contains("UILabel \"Free learns left: 2/3\"", g.Game.Screen());
            Assert.Contains("UILabel \"Owned: 0\"", g.Game.Screen());
            // The home button goes back to the skills, then closes the pane.
            Assert.True(g.Game.Click("homeBtn"));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("homeBtn"));
            g.Game.RunUntilIdle(600, 10);
        } finally {
            // Forgotten again: the skill library's test taps the last upgrade button shown, which must be its own knight's.
            g.EditPlayer(p => { foreach (int k in new[] { kid, KnightIds[2] }) { JsonObject slots = Obj(Obj(p, "knightSkills"), k.ToString()); slots["slot1"] = 0; slots["slot1Level"] = 0; } });
            Home();
        }
    }

    // ---- gear ----

    // Knights' Hall > Knights > a knight's Gear: an arm's tile in the list at the bottom opens its tip, whose Equip puts it
    // on the knight (the panel shows his attack); the worn arm's tile on the panel opens its tip, whose Take Off takes it
    // off again; the gear tab saves the knight's arms on the server as it goes.
    [Fact]
    public void AnArmsTipInAKnightsGearEquipsItTheWornArmsTipTakesItOffAndTheSavesReachTheServer() {
        int kid = KnightIds[3];
        // An enhanced sword: its tile shows its level 5, which no other test's arm has.
        int uid = g.GiveArms(arm => arm["skillLevel"] = 5, KnightGearGame.Sword)[0];
        try {
            OpenKnights("Sir Dunstan", "Gear");
            // A moment as a player's: the game tells a tap a third of a second after it (a tap it still holds goes first).
            g.Game.RunUntilIdle(600, 10);
            Rect level = Settled(() => GUIRecorder.FindAll("5", "Label").LastOrDefault(r => r.Text == "5" && r.Rect.y > 790));
            g.Game.Tap(level.x + 60, level.y + 60);
            Tap(Settled(() => GUIRecorder.FindAll("Equip", "Button").LastOrDefault(r => r.Text == "Equip")));
            string attack = "\"" + KnightGearGame.SwordAttack[0] + "\" bg=Pve_black";
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains(attack), 300));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["knightId"]) == kid, 600));
            // The worn sword's tile (on the panel, over the list), once the list's tip has gone.
            g.Game.RunUntilIdle(600, 10);
            Tap(Settled(() => GUIRecorder.Records.LastOrDefault(r => r.Kind == "Button" && r.Background?.StartsWith("gear_frame") == true && r.Rect.y < 790)));
            Tap(Settled(() => GUIRecorder.FindAll("Take Off", "Button").LastOrDefault(r => r.Text == "Take Off")));
            Assert.True(g.Game.RunUntil(() => !g.Game.Screen().Contains(attack), 300));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["knightId"]) == 0, 600));
            // The menu's home button closes it (the knights' hall again).
            Assert.True(g.Game.Click("button_home_normal"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is GeneralMenu, 300));
        } finally { Home(); }
    }

    [Fact]
    public void TheLevelUpTabFeedsTheChosenArmsToAnArmAndItsStarRises() {
        // Knight's Swords (the rarest: the first rows of the blacksmith's list and of the tab's): a locked one to level
        // up (its row's lock shows it), two to feed.
        int[] uids = g.GiveArms(arm => arm["lock"] = 1, KnightGearGame.SkilledSword).Concat(g.GiveArms(KnightGearGame.SkilledSword, KnightGearGame.SkilledSword)).ToArray();
        try {
            Open("Blacksmith", "Equipment");
            // The arm's row, down the list if need be: its Enhance button opens the arm's page.
            GUIRecord Locked() => GUIRecorder.Records.LastOrDefault(r => r.Background == "title_lock_1" && GUIRecorder.FindAll("Knight's Sword", "Label").Any(n => n.Rect.y == r.Rect.y));
            for (int i = 0; i < 3 && Locked() == null; i++) {
                g.Game.Drag(320, 700, 320, 400);
                g.Game.RunUntilIdle(600, 10);
            }
            float y = Locked().Rect.y;
            Tap(GUIRecorder.FindAll("Enhance", "Button").First(r => r.Rect.y >= y && r.Rect.y < y + 110).Rect);
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Level Up"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ArmMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            // The tab's Select button gives each arm of the list a button of its own, which chooses it.
            Assert.True(g.Game.Click("Select All"));
            g.Game.RunUntilIdle(600, 10);
            var tab = (GearArmLevelUpgrade)((ArmMenu)MenuMgr.instance.GetCurMenu()).tabControl.Items[0];
            foreach (int uid in uids.Skip(1)) {
                Rect tile = tab.weaponsView.Items.Cast<GearScrollViewItem>().Single(i => i.TheArm?.PlayerID == uid).GetAbsoluteRect();
                Tap(GUIRecorder.FindAll("Select All", "Button").Last(r => tile.Contains(r.Rect.center)).Rect);
                g.Game.RunUntilIdle(600, 10);
            }
            Assert.Contains("\"Chosen: 2\"", g.Game.Screen());
            Assert.True(g.Game.Click("Level Up"));
            Assert.True(g.Game.RunUntil(() => ServerArm(uids[1]) == null, 600));
            // Each fed arm gives 100: the first star (100) and its skill, and 100 of the second's 300.
            Assert.Null(ServerArm(uids[2]));
            Assert.Equal(1, Num(ServerArm(uids[0])["starLevel"]));
            Assert.Equal(200, Num(ServerArm(uids[0])["exp"]));
            Assert.True(g.Game.RunUntil(() => tab.resultPage.CouldClose, 600));
            string screen = g.Game.Screen();
            Assert.Contains("\"Skills awoken: 1\"", screen);
            Assert.Contains("\"200\"", screen);
            Assert.Contains("\"To the next star :100\"", screen);
            Assert.True(g.Game.Click("OK"));
            g.Game.RunUntilIdle(600, 10);
        } finally { Home(); }
    }

    [Fact]
    public void FeedingALockedArmIsRefusedAndReachesTheErrorCallback() {
        int[] uids = g.GiveArms(KnightGearGame.Sword, KnightGearGame.Sword);
        g.EditPlayer(p => p["gear"]["arms"][uids[1].ToString()]["lock"] = 1);
        bool refused = false;
        GearNet.Instance().OnUnLockNotOK = new Done(() => refused = true);
        try {
            GearNet.Instance().knightGearUnlockSkill(uids[0], uids[1].ToString());
            Assert.True(g.Game.RunUntil(() => refused, 600));
        } finally { GearNet.Instance().OnUnLockNotOK = null; }
        Assert.Equal(0, ArmOf(uids[0]).StarLevel);
        Assert.NotNull(ServerArm(uids[1]));
    }

    static KnightInfoEquipItem EquipRow(Arm arm) {
        var row = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/menu/KnightInfoEquipItem")) as GameObject).GetComponent<KnightInfoEquipItem>();
        row.Init();
        row.SetRowData(arm);
        return row;
    }

    [Fact]
    public void TheLockButtonOfAnArmsRowLocksAndUnlocksIt() {
        int uid = g.GiveArms(KnightGearGame.Sword)[0];
        var row = EquipRow(ArmOf(uid));
        row.lockBtn.Click();
        Assert.True(g.Game.RunUntil(() => ArmOf(uid).Locked, 600));
        Assert.Equal(1, Num(ServerArm(uid)["lock"]));
        row.lockBtn.Click();
        Assert.True(g.Game.RunUntil(() => !ArmOf(uid).Locked, 600));
        Assert.Equal(0, Num(ServerArm(uid)["lock"]));
    }

    [Fact]
    public void SellingAnArmAfterTheConfirmationGivesItsGold() {
        int uid = g.GiveArms(KnightGearGame.Shield)[0];
        long gold = Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]);
        var row = EquipRow(ArmOf(uid));
        row.sellBtn.Click();
        g.Game.Frames(5);
        var dialog = MenuMgr.getInstance().GetCurMenu() as ConfirmDialog;
        Assert.NotNull(dialog);
        // The quote of a shield of rarity 2.
        Assert.Contains("\"Sell for 300 gold?\"", g.Game.Screen());
        dialog.btnConfirm.Click();
        Assert.True(g.Game.RunUntil(() => ArmOf(uid) == null, 600));
        Assert.Null(ServerArm(uid));
        Assert.Equal(gold + 300, Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]));
    }

    [Fact]
    public void SellingAnArmLockedElsewhereIsRefusedAndTheArmStays() {
        int uid = g.GiveArms(KnightGearGame.Sword)[0];
        // Locked from another device: the server's arm.
        g.EditPlayer(p => p["gear"]["arms"][uid.ToString()]["lock"] = 1);
        long gold = Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]);
        var row = EquipRow(ArmOf(uid));
        row.sellBtn.Click();
        g.Game.Frames(5);
        (MenuMgr.getInstance().GetCurMenu() as ConfirmDialog).btnConfirm.Click();
        g.Game.Frames(3);
        Assert.NotNull(ArmOf(uid));
        Assert.NotNull(ServerArm(uid));
        Assert.Equal(gold, Num(g.ServerPlayer()["seed"]["citystats"]["city" + g.CityId]["gold"]["a0"]));
    }

    [Fact]
    public void ARowFilledAgainWithAnEmptySlotHidesTheEnhanceButton() {
        int uid = g.GiveArms(KnightGearGame.Sword)[0];
        var row = EquipRow(ArmOf(uid));
        Assert.True(row.reinforceBtn.isVisible());
        row.SetRowData(null);
        Assert.False(row.reinforceBtn.isVisible());
        Assert.True(row.nullItemPrompt.isVisible());
    }

    // ---- strengthening ----

    // A chest of the shop, which holds the enhance item.
    const int SmallChest = 10008;

    [Fact]
    public void TheEnhanceTabShowsTheServersRefusalThenTakesTheTablesMaterialAndRaisesTheLevel() {
        // A skilled sword of 3 stars: the first row of the swords (the best first; other tests' have fewer).
        int uid = g.GiveArms(arm => arm["starLevel"] = 3, KnightGearGame.SkilledSword)[0];
        try {
            g.GiveItem(SmallChest, 1);
            Open("Blacksmith", "Equipment");
            Rect name = GUIRecorder.FindAll("Knight's Sword", "Label").First().Rect;
            Tap(GUIRecorder.FindAll("Enhance", "Button").First(r => r.Rect.y > name.y && r.Rect.y < name.y + 110).Rect);
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ArmJumpPage, 300));
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Enhance"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ArmMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            // No item yet: its Buy lists the shop's chests that hold it; the given chest's row opens it, which gives one.
            Assert.True(g.Game.Click("Buy"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is StrengthenMatMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            foreach (string chest in new[] { "Iron Chest", "Silver Chest", "Builder's Chest", "Supply Chest", "Small Chest", "Golden Chest" })
                Assert.Contains("\"" + chest + "\"", g.Game.Screen());
            Assert.True(g.Game.Click("Use"));
            Assert.True(g.Game.RunUntil(() => Items(g.ServerPlayer()["seed"].AsObject(), KnightGearGame.LevelUpItem) == 1, 600));
            g.GiveItem(KnightGearGame.LevelUpItem, 4);
            // The chest's contents, then the list, closed.
            for (int i = 0; i < 2; i++) {
                g.Game.RunUntilIdle(600, 10);
                // The list: the chest used was the last, so its row offers it again for its price (120 gems).
                if (i == 1) Assert.Contains(GUIRecorder.FindAll("120", "Label"), r => r.Rect.y == GUIRecorder.Find("Small Chest").Rect.y);
                Assert.True(g.Game.Click("btnClose"));
            }
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ArmMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            // Level 1 takes 2 of the 5 items; level 2 then takes 3.
            Assert.Contains("\"5/2\"", g.Game.Screen());
            // Four of them used on another device (the server's count): the game shows the server's refusal.
            g.EditPlayer(p => Obj(p["seed"].AsObject(), "items")["i" + KnightGearGame.LevelUpItem] = 1);
            Assert.True(g.Game.Click("Enhance"));
            Assert.True(g.Game.RunUntil(() => g.Game.Screen().Contains("\"Not enough items.\""), 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal(1, Num(ServerArm(uid)["skillLevel"]));
            g.EditPlayer(p => Obj(p["seed"].AsObject(), "items")["i" + KnightGearGame.LevelUpItem] = 5);
            Assert.True(g.Game.Click("OK"));
            // The page takes input again a second after the refusal.
            g.Game.Frames(30);
            Assert.True(g.Game.Click("Enhance"));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["skillLevel"]) == 2, 600));
            Assert.Equal(3, Items(g.ServerPlayer()["seed"].AsObject(), KnightGearGame.LevelUpItem));
            // The result page (the new level, the might it gives) closes at a touch (the host's: a drag) once it has stood a moment.
            g.Game.RunUntilIdle(600, 60);
            Assert.Contains("\"+5\"", g.Game.Screen());
            g.Game.Drag(320, 400, 320, 400);
            g.Game.RunUntilIdle(600, 10);
            Assert.Contains("\"3/3\"", g.Game.Screen());
            // The page's level.
            var tab = (StrengthenTab)UnityEngine.Object.FindObjectOfType(typeof(StrengthenTab));
            Assert.Equal("2", GUIRecorder.Records.Last(r => r.Rect.position == tab.rect.position + tab.curEnhanceLevel.rect.position).Text);
        } finally {
            Home();
            // The sword goes again (the operator's), so the blacksmith's first rows stay the other tests'.
            g.EditPlayer(p => p["gear"]["arms"].AsObject().Remove(uid.ToString()));
            GearNet.Instance().knightGearList();
            Assert.True(g.Game.RunUntil(() => ArmOf(uid) == null, 600));
        }
    }

    // ---- jewels ----

    [Fact]
    public void AJewelEmbeddedInAnArmsSocketByTapsComesBackOutForARune() {
        // A skilled sword of the best stars (the first row): its Enhance button opens the arm's page.
        int uid = g.GiveArms(arm => arm["starLevel"] = 4, KnightGearGame.SkilledSword)[0];
        int jewel = KnightGearGame.Jewels[2], rune = (int)fortress.Constant.JewelTokenId.Rune, drill = (int)fortress.Constant.JewelTokenId.Drill;
        g.GiveItem(jewel, 1);
        g.GiveItem(rune, KnightGearGame.RunesPerRemove);
        try {
            Open("Blacksmith", "Equipment");
            Tap(GUIRecorder.FindAll("Enhance", "Button").First().Rect);
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Jewels"));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal(uid, ((ArmMenu)MenuMgr.instance.GetCurMenu()).CurrentArm().PlayerID);
            // The jewel, then the first socket (a new arm's open one).
            TapJewel(jewel);
            Assert.True(g.Game.Click("socket0"));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["sockets"]["slot1"]) == jewel, 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal(0, MyItems.instance().countForItem(jewel));
            // Back in the blacksmith, which lists the arms again; then the tab once more.
            Assert.True(g.Game.Click("button_home_normal"));
            Assert.True(g.Game.RunUntil(() => MenuMgr.instance.GetCurMenu() is BlackSmithMenu, 300));
            g.Game.RunUntilIdle(600, 10);
            var rows = GUIRecorder.FindAll("Enhance", "Button");
            Assert.NotEmpty(rows);
            Tap(rows.First().Rect);
            g.Game.RunUntilIdle(600, 10);
            Assert.True(g.Game.Click("Jewels"));
            g.Game.RunUntilIdle(600, 10);
            // The filled socket's pop-up tells the runes it costs; its button takes the jewel out.
            Assert.True(g.Game.Click("socket0"));
            Assert.Contains("UILabel \"" + KnightGearGame.RunesPerRemove + "\" <tokenCost>", Widgets.Visible());
            // Its words: its button's, the rune's name and words and the message with the jewel's and the arm's names.
            Assert.Contains("UIButton \"Remove\" <tokenButton>", Widgets.Visible());
            Assert.Contains("UILabel \"Rune\" <tokenName>", Widgets.Visible());
            Assert.Contains("UILabel \"Takes a jewel out of an arm's socket.\" <tokenDesc>", Widgets.Visible());
            Assert.Contains("UILabel \"Take the Ruby III out of the Knight's Sword?\" <message>", Widgets.Visible());
            // The socket shows the jewel's value (Ruby III: 15) until it is taken out, then shows empty at once.
            Assert.Contains("UILabel \"15\" <valueLabel>", Widgets.Visible());
            Assert.True(g.Game.Click("tokenButton"));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["sockets"]["slot1"]) == OpenSocket, 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.DoesNotContain("UILabel \"15\" <valueLabel>", Widgets.Visible());
            Assert.Equal(1, MyItems.instance().countForItem(jewel));
            // The locked second socket's pop-up tells the drills it costs (the shipped gearSysUnlock: one); its button
            // opens it, and it takes the jewel.
            g.GiveItem(drill, 1);
            TapJewel(jewel);
            Assert.True(g.Game.Click("socket1"));
            Assert.Contains("UILabel \"1\" <tokenCost>", Widgets.Visible());
            Assert.Contains("UIButton \"Unlock\" <tokenButton>", Widgets.Visible());
            Assert.Contains("UILabel \"Drill\" <tokenName>", Widgets.Visible());
            Assert.Contains("UILabel \"Drills to open this socket: 1. You own 1.\" <message>", Widgets.Visible());
            Assert.True(g.Game.Click("tokenButton"));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["sockets"]["slot2"]) == OpenSocket, 600));
            g.Game.RunUntilIdle(600, 10);
            TapJewel(jewel);
            Assert.True(g.Game.Click("socket1"));
            Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["sockets"]["slot2"]) == jewel, 600));
            g.Game.RunUntilIdle(600, 10);
            // With gems (the operator's, all spent here) and no drill or rune: the pop-ups' gem buttons open the third
            // socket for the gems its pop-up shows (the shipped gearSysUnlock: 100) and take the jewel out for the gems
            // its pop-up shows (the jewel table: 10), and the socket shows empty at once.
            g.EditPlayer(p => GameServer.City.SetGems(p["seed"].AsObject(), GameServer.City.Gems(p["seed"].AsObject()) + 110, 0));
            Payment.instance().AddGems(110);
            long gems = Payment.instance().Gems;
            foreach (var (socket, slot, cost) in new[] { ("socket2", "slot3", 100), ("socket1", "slot2", 10) }) {
                Assert.True(g.Game.Click(socket));
                Assert.Contains("UIButton \"" + cost + "\" <gemButton>", Widgets.Visible());
                Assert.True(g.Game.Click("gemButton"));
                Assert.True(g.Game.RunUntil(() => Num(ServerArm(uid)["sockets"][slot]) == OpenSocket, 600));
                g.Game.RunUntilIdle(600, 10);
                gems -= cost;
                Assert.Equal((gems, gems), (Payment.instance().Gems, GameServer.City.Gems(g.ServerPlayer()["seed"].AsObject())));
            }
            Assert.DoesNotContain("UILabel \"15\" <valueLabel>", Widgets.Visible());
        } finally { Home(); }
        // After a restart the head shows the gems the server holds: the spent ones stay spent.
        long held = GameServer.City.Gems(g.ServerPlayer()["seed"].AsObject());
        NewPlayer.Restart(g.Game);
        Assert.True(g.Game.RunUntil(() => GameMain.instance()?.getSeed() != null, 3000));
        g.Game.RunUntilIdle(3000, 200);
        Home();
        Assert.Equal(held.ToString(), MenuMgr.instance.MainChrom.money.txt);
        Assert.Equal(1, MyItems.instance().countForItem(jewel));
        Assert.Equal(0, MyItems.instance().countForItem(rune));
        Assert.Equal(0, Items(g.ServerPlayer()["seed"].AsObject(), rune));
        Assert.Equal(0, MyItems.instance().countForItem(drill));
        Assert.Equal(0, Items(g.ServerPlayer()["seed"].AsObject(), drill));
    }

    sealed class EmbedWatch : fortress.Models.Jewel.IJewelSocketModelObserver {
        public int Canceled = -1;
        public void OnGearSocketInfoChanged(int gearId, int[] socketInfo) { }
        public void OnRemoveCanceled(int sockedId) { }
        public void OnUnlockCanceled(int sockedId) { }
        public void OnEmbedCanceled(int sockedId) => Canceled = sockedId;
        public void OnConsumerCountUpdate(int itemId, int currentCount) { }
        public void OnMithrilCountUpdate(long currentCount) { }
    }

    [Fact]
    public void AJewelIsNotEmbeddedInALockedSocket() {
        int uid = g.GiveArms(KnightGearGame.Sword)[0];
        int jewel = KnightGearGame.Jewels[1];
        g.GiveItem(jewel, 1);
        long jewels = MyItems.instance().countForItem(jewel);
        var sockets = fortress.Models.Jewel.JewelSocketsManager.Instance();
        GearNet.Instance().requestJewelOnGearList();
        g.Game.Frames(3);
        var watch = new EmbedWatch();
        sockets.RegisterObserver(watch);
        try {
            // The second socket of a new arm is locked.
            sockets.EmbedJewelInSocket(uid, 1, jewel);
            Assert.True(g.Game.RunUntil(() => watch.Canceled >= 0, 600));
        } finally { sockets.RemoveObserver(watch); }
        Assert.Equal(1, watch.Canceled);
        Assert.Equal(0, sockets.GetJewelSockets(uid)[1]);
        Assert.Equal(jewels, MyItems.instance().countForItem(jewel));
        Assert.Equal(0, Num(ServerArm(uid)["sockets"]["slot2"]));
    }

    // Taps the row of the jewel in the blacksmith's combine list or an arm's jewels list (its button).
    void TapJewel(int id) {
        var row = UnityEngine.Object.FindObjectsOfType<fortress.Views.Common.NGUIScrollViewItem>()
            .Single(r => r.gameObject.activeInHierarchy && (r.itemData as fortress.Views.Jewel.Models.JewelViewObject)?.jewelData.id == id);
        Assert.True(NGUIHost.Click(row.GetComponentInChildren<UIButton>().gameObject));
        g.Game.RunUntilIdle(600, 10);
    }

    [Fact]
    public void TheBlacksmithsCombineTabCombinesThreeJewelsIntoOneOfTheNextLevel() {
        int[] ids = KnightGearGame.Jewels;
        g.GiveItem(ids[0], KnightGearGame.JewelsPerCombine);
        long made = MyItems.instance().countForItem(ids[1]), left = MyItems.instance().countForItem(ids[0]) - KnightGearGame.JewelsPerCombine;
        try {
            Open("Blacksmith", "Combine");
            TapJewel(ids[0]);
            Assert.Contains("UIButton \"Combine\" <btnJewelCombine>", Widgets.Visible());
            Assert.True(g.Game.Click("btnJewelCombine"));
            Assert.True(g.Game.RunUntil(() => Items(g.ServerPlayer()["seed"].AsObject(), ids[1]) == made + 1, 600));
            g.Game.RunUntilIdle(600, 10);
            Assert.Equal(left, Items(g.ServerPlayer()["seed"].AsObject(), ids[0]));
            Assert.Equal(made + 1, MyItems.instance().countForItem(ids[1]));
            Assert.Equal(left, MyItems.instance().countForItem(ids[0]));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<fortress.Views.Jewel.Widgets.JewelScrollViewItem>(), r => r.gameObject.activeInHierarchy && r.viewObject?.jewelData.id == ids[1]);
            Assert.Contains("UILabel \"" + (made + 1) + "\" <count>", Widgets.Visible());
        } finally { Home(); }
    }

    [Fact]
    public void TheCombineButtonStaysOffForAJewelThePlayerHasTooFewOf() {
        int jewel = KnightGearGame.Jewels[1];
        // Two: one fewer than a combine takes.
        long have = MyItems.instance().countForItem(jewel);
        if (have < 2) g.GiveItem(jewel, 2 - (int)have);
        try {
            Open("Blacksmith", "Combine");
            TapJewel(jewel);
            Assert.False(g.Game.Click("btnJewelCombine"));
            g.Game.Frames(3);
            Assert.Equal(2, Items(g.ServerPlayer()["seed"].AsObject(), jewel));
            Assert.Equal(2, MyItems.instance().countForItem(jewel));
        } finally { Home(); }
    }

    // ---- mounts ----

    sealed class MountWatch : fortress.Controllers.Mount.MountManager.IMountManagerListener {
        public bool Listed;
        public readonly System.Collections.Generic.List<(bool unequip, int knight, int mount)> Equips = new System.Collections.Generic.List<(bool, int, int)>();
        public long Fed = -1;
        public void NotifyMountListInit(bool isSuccess) => Listed = isSuccess;
        public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId) => Equips.Add((isUnEquip, knightId, uniqueId));
        public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce) => Fed = soulReduce;
        public void NotifyFeedMountAll(bool isSuccess, long soulReduce) { }
        public void NotifyAddMountExp(bool isSuccess, int uniqueId) { }
        public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls) { }
        public void NotifySellTroop(bool isSuccess, long getSoulNum) { }
        public void OnUpdateGameTime(long gameTime) { }
    }

    /// <summary>Mounts of the server's shape in the stable (a day of food eaten: hungry), and souls;
    /// the mount manager reads its list.</summary>
    int[] GiveMounts(int souls, int count, MountWatch watch) {
        var uids = new int[count];
        g.EditPlayer(p => {
            JsonObject m = Obj(p, "mounts");
            m["souls"] = Num(m["souls"]) + souls;
            for (int i = 0; i < count; i++) {
                uids[i] = NextId(p, "mount");
                Obj(m, "list")[uids[i].ToString()] = new JsonObject {
                    ["mountId"] = uids[i], ["mountTypeId"] = KnightGearGame.MountKind, ["lv"] = 1, ["exp"] = 0, ["knightId"] = 0,
                    ["energyTime"] = new JsonObject { ["a0"] = Now() - 1 },
                };
            }
        });
        watch.Listed = false;
        fortress.Controllers.Mount.MountManager.Instance.ReqMountListInit();
        Assert.True(g.Game.RunUntil(() => watch.Listed, 600));
        return uids;
    }

    [Fact]
    public void AKnightRidesTheMountEquippedAndLeavesItsFormerMountInTheStable() {
        int kid = KnightIds[0];
        var mounts = fortress.Controllers.Mount.MountManager.Instance;
        var watch = new MountWatch();
        mounts.RegistView(watch);
        try {
            int[] uids = GiveMounts(0, 2, watch);
            mounts.ReqEquipMount(kid, uids[0], false);
            Assert.True(g.Game.RunUntil(() => watch.Equips.Count == 1, 600));
            Assert.Equal(uids[0], KnightOf(kid).GetEquipMountUid());
            Assert.Equal(kid, mounts.GetMountByUniqueId(uids[0]).ownKnightId);

            mounts.ReqEquipMount(kid, uids[1], false);
            Assert.True(g.Game.RunUntil(() => watch.Equips.Count == 3, 600));
            // The former mount is taken off first (for knight 0), then the new one is put on.
            Assert.Equal((true, 0, uids[0]), watch.Equips[1]);
            Assert.Equal((false, kid, uids[1]), watch.Equips[2]);
            Assert.Equal(uids[1], KnightOf(kid).GetEquipMountUid());
            Assert.False(mounts.GetMountByUniqueId(uids[0]).IsEquiped);
            JsonObject list = g.ServerPlayer()["mounts"]["list"].AsObject();
            Assert.Equal(0, Num(list[uids[0].ToString()]["knightId"]));
            Assert.Equal(kid, Num(list[uids[1].ToString()]["knightId"]));
        } finally { mounts.UnRegistView(watch); }
    }

    [Fact]
    public void FeedingAMountCostsSoulsAndFillsIt() {
        var mounts = fortress.Controllers.Mount.MountManager.Instance;
        var watch = new MountWatch();
        mounts.RegistView(watch);
        try {
            int uid = GiveMounts(25, 1, watch)[0];
            long souls = mounts.SoulNum;
            Assert.True(mounts.GetMountByUniqueId(uid).GetFullDegree() < 100);
            mounts.ReqFeedMount(uid);
            Assert.True(g.Game.RunUntil(() => watch.Fed >= 0, 600));
            Assert.Equal(10, watch.Fed);
            Assert.Equal(souls - 10, mounts.SoulNum);
            Assert.Equal(100, mounts.GetMountByUniqueId(uid).GetFullDegree());
            Assert.Equal(souls - 10, Num(g.ServerPlayer()["mounts"]["souls"]));
        } finally { mounts.UnRegistView(watch); }
    }

    // ---- gear reports and the troops' skills ----

    [Fact]
    public void AWarReportsKnightGivesItsTroopsItsArmsWorkingSkillsAndItsMount() {
        // The report's side 1: a knight with the skilled sword at one star (slot 0 works) and a fed mount.
        var box = new HashObject(new System.Collections.Hashtable {
            { "s1knight", new HashObject(new System.Collections.Hashtable {
                { "knightId", 77 }, { "knightName", "101" }, { "knightLevel", 12 }, { "star", 0 }, { "cityId", 5 },
                { "arms", new HashObject(new System.Collections.Hashtable { { "a0", new HashObject(new System.Collections.Hashtable {
                    { "uniqId", 9001 }, { "gdsId", KnightGearGame.SkilledSword }, { "knightId", 77 }, { "starLevel", 1 }, { "skillLevel", 2 } }) } }) },
                { "mount", new HashObject(new System.Collections.Hashtable { { "mountId", KnightGearGame.MountKind }, { "level", 1 }, { "fullDegree", 80 } }) },
            }) },
        });
        GearReport report = GearReport.Instance();
        report.ParseSelf(box, 1);
        Assert.Equal(77, report.Self.KnightID);
        Arm arm = report.Self.GetArm(fortress.Constant.ArmType.Sword);
        Assert.Equal(KnightGearGame.SkilledSword, arm.GDSID);
        var troops = report.Format(report.Calculate(report.Self.Arms, report.Self.Name, true, report.Self, report.SelfMount));
        // The attack skill at level 2 for troops 1 and 2; the life skill (slot 1) does not work at one
        // star; the mount gives every troop its figures (1.00 in the table, in hundredths).
        Assert.Equal(new[] { 1, 2, GearReport.AllTroops }, troops.Keys.OrderBy(k => k));
        Assert.Equal(0.15, troops[1].attack, 6);
        Assert.Equal(0.15, troops[2].attack, 6);
        Assert.Equal(0, troops[1].life, 6);
        Assert.Equal(0.01, troops[GearReport.AllTroops].attack, 6);
        Assert.Equal(0.01, troops[GearReport.AllTroops].life, 6);
    }

    [Fact]
    public void AWornArmsSkillsShowTheTroopsTheyWorkOnAndGiveThemTheirFigures() {
        int kid = KnightIds[2];
        int uid = g.GiveArms(arm => arm["starLevel"] = 2, KnightGearGame.SkilledSword)[0];
        Knight knight = KnightOf(kid);
        GearManager.Instance().PutArm(ArmOf(uid), knight);
        var troops = GearReport.Instance().Format(GearReport.Instance().Calculate(knight.Arms, knight.Name, false, knight, null));
        // A new arm's skills are at level 1: +10% attack for troops 1 and 2, +5% life for every troop.
        Assert.Equal(0.10, troops[1].attack, 6);
        Assert.Equal(0.10, troops[2].attack, 6);
        Assert.Equal(0.05, troops[GearReport.AllTroops].life, 6);

        var item = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/menu/GearSkillItem")) as GameObject).GetComponent<GearSkillItem>();
        item.Init();
        Arm armOf = ArmOf(uid);
        var before = UnityEngine.Object.FindObjectsOfType<TroopUnitItem>();
        item.SetData(true, 0, armOf.Skills[0], armOf);
        Assert.Equal("+10.00 %", item.skillText.txt);
        // A troop unit for each troop the skill works on.
        var units = UnityEngine.Object.FindObjectsOfType<TroopUnitItem>().Except(before).ToArray();
        Assert.Equal(new[] { 1, 2 }, units.Select(u => u.unitIcon.UnitId).OrderBy(id => id));
        item.SetData(true, 1, armOf.Skills[1], armOf);
        Assert.Equal("+5.00 %", item.skillText.txt);
        GearManager.Instance().RemoveArm(armOf, kid);
    }

    [Fact]
    public void AReportsBuffPageShowsAViewerOfTheDefendersAllianceTheDefendersBoostsInTheirOwnColumn() {
        var box = new System.Collections.Hashtable();
        foreach (var key in new[] { "atkUserBoost", "defUserBoost", "deatkUserBoost", "dedefUserBoost", "atkTechBoost", "defTechBoost", "atkCityBoost", "defCityBoost" }) {
            box["s0" + key] = 0.1;
            box["s1" + key] = 0.2;
        }
        var header = new HashObject(new System.Collections.Hashtable {
            { "defid", 7001 }, { "attackid", 7002 }, { "side0AllianceId", 9 }, { "boxContent", new HashObject(box) } });
        HashObject player = GameMain.instance().getSeed()["player"];
        HashObject allianceId = player["allianceId"];
        player["allianceId"] = new HashObject(9);
        try {
            var page = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/menu/KnightBuffSubObj")) as GameObject).GetComponent<KnightBuffSubObj>();
            page.setData(new System.Collections.Hashtable { { "header", header } });
            // The defender's side (s0) in the viewer's column, the attacker's in the other.
            Assert.Equal("10.00 %", page.mybuffItems[0].BuffAtkNum.txt);
            Assert.Equal("10.00 %", page.mybuffItems[0].DeBuffDefNum.txt);
            Assert.Equal("10.00 %", page.mybuffItems[2].BuffDefNum.txt);
            Assert.Equal("20.00 %", page.enemybuffItems[0].BuffAtkNum.txt);
            Assert.Equal("20.00 %", page.enemybuffItems[1].BuffAtkNum.txt);
        } finally {
            player["allianceId"] = allianceId;
        }
    }

    // ---- artifacts ----

    [Fact]
    public void AnArtifactIsMadeFromItsPiecesAsOftenAsItsLimitAllows() {
        // The museum's tower 1 offers an artifact (item 4401) made of 3 of item 4301 and 1 of 4302, twice at most.
        g.EditState(state => Obj(state, "museum")["t1"] = new JsonObject {
            ["artifacts"] = new JsonArray(new JsonObject {
                ["id"] = 701, ["category"] = 4401, ["pieces"] = new JsonObject { ["4301"] = 3, ["4302"] = 1 },
                ["reward"] = new JsonObject { ["4401"] = 1 }, ["limitQuantity"] = 2,
            }),
            ["categoryOrder"] = new JsonObject { ["c4401"] = 0 },
        });
        g.GiveItem(4301, 10);
        g.GiveItem(4302, 3);
        UnityScript.Lang.Array categories = null;
        ServiceLocator.GetMuseum().GetArtifactCategory(1, new ArgsCall(a => categories = a[0] as UnityScript.Lang.Array));
        Assert.True(g.Game.RunUntil(() => categories != null, 600));
        Artifact artifact = ((ArtifactCategory)categories[0]).Artifacts().Cast<Artifact>().Single();
        Assert.Equal(701, artifact.artifactId);
        Assert.Equal(2, artifact.CanClaimTimes());

        HashObject result = null;
        GearExchangeMan.Instance().ClaimArtifact(artifact, new ArgsCall(a => result = a[0] as HashObject));
        Assert.True(g.Game.RunUntil(() => result != null, 600));
        Assert.Equal(1, MyItems.instance().countForItem(4401));
        Assert.Equal(7, MyItems.instance().countForItem(4301));
        Assert.Equal(2, MyItems.instance().countForItem(4302));
        // Once more is left (the limit), though the pieces would make two.
        Assert.Equal(1, artifact.CanClaimTimes());
        JsonObject seed = g.ServerPlayer()["seed"].AsObject();
        Assert.Equal(7, Items(seed, 4301));
        Assert.Equal(1, Items(seed, 4401));
    }

    sealed class ArgsCall : ICallable {
        readonly Action<object[]> call;
        public ArgsCall(Action<object[]> call) { this.call = call; }
        public object Call(object[] args) { call(args); return null; }
    }
}
