using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;
using static CityJobTests;

// The jobs that spend and earn: the inventory, the shop and the offers, booted to the city
// (CityJobTests.Boot) and run through the game's own classes against the server stand-in.
[Collection("Engine")]
public class ItemJobTests
{
    static InventoryInfo[] List(int category) {
        MyItems.instance().InitItemList();
        return MyItems.instance().GetList(category).ToBuiltin(typeof(InventoryInfo)) as InventoryInfo[];
    }

    static long Num(JsonNode n) => GameServer.KnightsSeed.Num(n);

    static JsonObject ServerPlayer(Game game) {
        JsonObject copy = null;
        game.Server.Edit(s => copy = s["players"][Datas.instance().tvuid().ToString()].DeepClone().AsObject());
        return copy;
    }

    static JsonObject ServerSeed(Game game) => ServerPlayer(game)["seed"].AsObject();

    // The operator gives the player gems and items (the day's free gamble played); the game's restart reads them.
    static void Give(Game game, long gems, params (int id, int count)[] items) {
        game.Server.Edit(s => {
            var seed = s["players"][Datas.instance().tvuid().ToString()]["seed"].AsObject();
            GameServer.City.SetGems(seed, gems, 0);
            foreach (var (id, count) in items) GameServer.City.AddItem(seed, id, count);
            seed["hasFreePlay"] = "false";
        });
        NewPlayer.Restart(game);
        Assert.True(game.RunUntil(() => GameMain.instance()?.getSeed()?["hasFreePlay"]?.Value as string == "false", 3000));
        game.RunUntilIdle(3000, 30);
    }

    // The inventory's My Items of a kind.
    static void MyItemsOf(Game game, string kind) {
        Assert.True(game.Click("Inventory"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is InventoryMenu, 300));
        game.RunUntilIdle(600, 10);
        Assert.True(game.Click("My Items"));
        Assert.True(game.Click(kind));
        game.RunUntilIdle(600, 10);
    }

    // A prize the server keeps, in My Items under its kind.
    static void InMyItems(Game game, string item) {
        game.RunUntilIdle(600, 10);
        MyItemsOf(game, new[] { "", "Misc", "Speed Up", "Combat", "Resources", "Chest" }[MyItems.GetItemCategory(int.Parse(item.TrimStart('i')))]);
        Assert.Contains("\"" + Datas.getArString("itemName." + item) + "\"", game.Screen());
    }

    // A tap on the button of the item's row (Use, Buy: at the right, under the item's name).
    static void TapRowButton(Game game, string item) {
        game.Tap(555, GUIRecorder.Find(item, "Label").Rect.y + 105);
        game.RunUntilIdle(600, 10);
    }

    // A resource item (10,000 food), below the boosts in the resources' list, which scrolls; a teleport, to the
    // place typed into its menu's fields.
    [Fact]
    public void TheInventorysResourceItemAddsItsFoodAndItsTeleportMovesTheCity()
    {
        var game = Boot();
        try {
            Give(game, 0, (1015, 2), (912, 1));
            int cid = CityId;
            double food = Resource.instance().getCountForType(1, cid);
            MyItemsOf(game, "Resources");
            HostInput.Drag(320, 800, 320, 300, 8);
            game.Settle();
            game.RunUntilIdle(600, 10);
            TapRowButton(game, "10,000 Food");
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(1015) == 1, 300));
            Assert.InRange(Resource.instance().getCountForType(1, cid) - food, 10000, 10100);
            Assert.Equal(1, Num(ServerSeed(game)["items"]["i1015"]));

            Assert.True(game.Click("Misc"));
            game.RunUntilIdle(600, 10);
            TapRowButton(game, "Teleport");
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is TeleportLocation, 300));
            game.RunUntilIdle(600, 10);
            foreach (var (x, n) in new[] { (215, "321"), (465, "654") }) {
                game.Tap(x, 450);
                game.Type("\b" + n);
            }
            Assert.True(game.Click("Submit"));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("OK"));
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(912) == 0, 300));
            var city = ServerSeed(game)["cities"]["a0"];
            Assert.Equal((321L, 654L), (Num(city["a2"]), Num(city["a3"])));
            // Change Name (a new player's one) opens the Profile: the name typed into its field and its Use rename
            // the player, whose name the head shows at once.
            Home(game);
            game.RunUntilIdle(600, 10);
            MyItemsOf(game, "Misc");
            TapRowButton(game, "Change Name");
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerInfo, 300));
            game.RunUntilIdle(600, 10);
            Rect field = GUIRecorder.Find("", "TextField").Rect;
            game.Tap(field.center.x, field.center.y);
            game.Type("Brandon");
            Assert.True(game.Click("Use"));
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(922) == 0, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Your name is changed.\"", game.Screen());
            Assert.True(game.RunUntil(() => MenuMgr.instance.MainChrom.userName.txt == "Brandon", 300));
            // Used up, it leaves My Items for good: the next start lists no Teleport; the head keeps the new name.
            game = Restart(game);
            Assert.Equal(("Brandon", "Brandon"), (MenuMgr.instance.MainChrom.userName.txt, GameMain.instance().getSeed()["player"]["name"].Value));
            MyItemsOf(game, "Misc");
            Assert.DoesNotContain("\"Teleport\"", game.Screen());
        } finally { End(game); }
    }

    // My Items' Sell sells the count typed into an item's row for the castar the server gives it; the shop's row
    // buys for gems after its confirmation, and where the gems left do not pay opens the gems' shop, buying nothing.
    [Fact]
    public void TheInventorySellsForCastarAndItsShopBuysForGemsUntilTheyRunOut()
    {
        var game = Boot();
        try {
            Give(game, 6);
            MyItemsOf(game, "Misc");
            Assert.True(game.Click("Sell"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is SellItemPopup, 300));
            game.RunUntilIdle(600, 10);
            game.Tap(510, GUIRecorder.Find("Gamble Token", "Label").Rect.y + 125);
            game.Type("1");
            Assert.Contains("\"You get 5 castar and 0 gold.\"", game.Screen());
            Assert.True(game.Click("Sell"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is CastarConfirmPopup, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("OK"));
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is InventoryMenu, 300));
            var seed = ServerSeed(game);
            Assert.Equal((0L, 5L), (Num(seed["items"]["i599"]), Num(seed["castar"]["castarValue"])));
            game.RunUntilIdle(600, 10);
            // The castar shop's Free Refresh (below its rows) brings the server's new rows, costs no gems and starts the time to the next.
            Assert.True(game.Click("Castar Shop"));
            game.RunUntilIdle(600, 10);
            string rows = ServerPlayer(game)["castarShop"].ToJsonString();
            Assert.True(game.Click("Free Refresh"));
            Assert.True(game.RunUntil(() => ServerPlayer(game)["castarShop"].ToJsonString() != rows, 300));
            game.RunUntilIdle(600, 10);
            var first = ServerPlayer(game)["castarShop"]["a0"];
            Assert.Contains("Label [120,275 300x30] \"" + Datas.getArString("itemName.i" + Num(first["itemId"])) + "\"", game.Screen());
            Assert.Contains("\"Free refresh in ", game.Screen());
            Assert.Equal(6L, Num(ServerSeed(game)["player"]["totalGems"]));
            Assert.True(game.Click("Shop"));
            game.RunUntilIdle(600, 10);
            TapRowButton(game, "Gamble Token");
            Assert.Contains("\"Buy 1 Gamble Token?\"", game.Screen());
            Assert.True(game.Click("buyButton"));
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(599) == 1, 300));
            seed = ServerSeed(game);
            // The gems shown are the server's.
            Assert.Equal((1L, 1L, 1L), (Num(seed["items"]["i599"]), Num(seed["player"]["totalGems"]), Payment.instance().Gems));

            TapRowButton(game, "Gamble Token");
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.Payments.PaymentMenuCS, 300));
            Assert.Equal(1L, Num(ServerSeed(game)["items"]["i599"]));
        } finally { End(game); }
    }

    [Fact]
    public void AChestFromAPromotionCodeOpensIntoTheServersItems()
    {
        var game = Boot("{\"settings\":{\"promoCodes\":{\"CHEST\":{\"chestId\":1,\"title\":\"A chest\",\"intr\":\"\",\"price\":0,\"items\":{\"i10003\":1}}}}}");
        try {
            HashObject redeemed = null;
            UnityNet.Redeem("exchange", "CHEST", new UnityNet.ackFun(r => { MyItems.instance().useChestGain(r["items"], 0, true); redeemed = r; }), null);
            Assert.True(game.RunUntil(() => redeemed != null, 300));
            var chest = Assert.Single(List(MyItems.Category.Chest));
            Assert.Equal((10003, 1), (chest.id, chest.quant));

            MyItems.instance().Use(10003);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ChestDetail, 300));
            // The server's chest: two one-minute hourglasses, a 15-minute one, the four boosts...
            Assert.Equal(0, MyItems.instance().countForItem(10003));
            Assert.Equal(7, MyItems.instance().countForItem(1));
            Assert.Equal(3, MyItems.instance().countForItem(2));
            Assert.Equal(2, MyItems.instance().countForItem(121));

            // A fountain pack, with no fountain water held yet, opens into the server's five.
            Give(game, 0, (942, 1));
            MyItems.instance().Use(942);
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(941) == 5, 300));
            Assert.Equal((0L, 5L), (MyItems.instance().countForItem(942), Num(ServerSeed(game)["items"]["i941"])));
        } finally { End(game); }
    }

    static AmazonReceipt paid;
    static void Paid(AmazonReceipt receipt) => paid = receipt;

    [Fact]
    public void TheShopSellsForGemsAtTheServersPricesAndAStorePurchaseStaysUnpaid()
    {
        // A package of 500 gems that the operator sells.
        var game = Boot("{\"settings\":{\"paymentPackages\":{\"a0\":{\"itunes_productid\":\"gems500\",\"category\":2,\"payoutid\":7,\"currency\":500,\"currency_code\":\"USD\",\"cents\":499,\"description\":\"500 gems\"}}}}");
        AmazonIAPManager.purchaseSuccessfulEvent += Paid;
        try {
            Shop.Init();
            var shown = new Done();
            Shop.instance.getShopData(shown);
            Assert.True(game.RunUntil(() => shown.Args != null, 300));
            // The server's price of the 15-minute hourglass, not the table's 3 gems.
            Assert.Equal(5, Shop.instance.getPriceOfItem(2, false));

            // No gems: the purchase stops at the gems, no item comes.
            Assert.Equal(Num(ServerSeed(game)["player"]["totalGems"]), Payment.instance().Gems);
            Shop.instance.BuyInventory(new Hashtable { { "iid", 2 }, { "price", 5 } });
            game.RunUntilIdle(600, 10);
            Assert.Equal(2, MyItems.instance().countForItem(2));

            // The store says it was paid; the server cannot verify it: no gems, the receipt kept for a retry.
            paid = null;
            AmazonIAP.PayNextPurchaseForTest("amazon-user");
            AmazonPayment.getInstance().BuyAppProduct("gems500");
            Assert.True(game.RunUntil(() => paid != null, 300));
            AmazonPayment.getInstance().VerifyPayment("amazon-user", paid);
            game.RunUntilIdle(600, 10);
            Assert.Equal((0L, 0L), (Num(ServerSeed(game)["player"]["totalGems"]), Payment.instance().Gems));
            Assert.Single(AmazonPaymentRecorder.getInstance().getRecords());
        } finally {
            AmazonIAPManager.purchaseSuccessfulEvent -= Paid;
            End(game);
        }
    }

    [Fact]
    public void NoMysteryOfferIsRunningSoItsChestIsRefusedAndASaleShowsOnlyInItsWindow()
    {
        var game = Boot();
        try {
            HashObject answer = null;
            new OfferToolNetJSImpl().BuyMysteryOfferItem("10003", "offer1", r => answer = r);
            Assert.True(game.RunUntil(() => answer != null, 300));
            Assert.False(fortress.Global.ToBool(answer["ok"]));
            Assert.Equal(0, MyItems.instance().countForItem(10003));
            // The server's seed has no blue light bonus for a player who never paid.
            Assert.False(Payment.instance().blueLightData.showIcon);

            var sale = (Resources.Load("Prefabs/menu/Gear/StrengthenMatMenu") as GameObject).GetComponent<StrengthenMatMenu>().boostItem.saleComponent;
            long now = GameMain.unixtime();
            sale.setData(100, 60, now - 10, now + 2, 1);
            Assert.True(sale.isShowSale);
            Assert.Equal(("100", "60"), (sale.price.txt, sale.salePrice.txt));
            Assert.True(game.RunUntil(() => GameMain.unixtime() > now + 2, 300));
            sale.Update();
            Assert.False(sale.isShowSale);

            // The operator runs a mystery offer of two chests: at the next start its pane lists the chest, whose buy button buys one for its gems.
            game.Server.Edit(s => s["players"][Datas.instance().tvuid().ToString()]["seed"]["activity"]["t3"] = JsonNode.Parse(@"{""isRunning"":1,""offerType"":2,""isPop"":1,""isTop"":0,""endTime"":"
                + (GameMain.unixtime() + 86400) + @",""offer"":{""offerId"":""offer1"",""bg"":"""",""stringId"":""1"",""box"":{""a0"":{""chestId"":10003,""price"":50,""limit"":2,""boxBg"":"""",""chestContain"":{}}}}}"));
            Give(game, 100);
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"Builder's Chest\" <chestName>"), 600));
            Assert.True(game.Click("buy"));
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(10003) == 1, 300));
            Assert.Contains("\"1\" <limitTime>", game.Screen());
            Assert.Equal(50, Num(ServerSeed(game)["player"]["gems"]));
            // The second is the last: a third buy shows the error pop-up, whose OK closes it.
            Assert.True(game.Click("buy"));
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"0\" <limitTime>"), 300));
            Assert.True(game.Click("buy"));
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"You have bought as many as you can.\""), 300));
            Assert.True(game.Click("okBtn"));
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.OfferTool.MysteryOffer, 300));
            Assert.Equal((2, 0L), (MyItems.instance().countForItem(10003), Num(ServerSeed(game)["player"]["gems"])));
            // Its close button closes it; the chrome's offer button opens it again, and it closes.
            Assert.True(game.Click("btnClose"));
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() == null, 300));
            game.Tap(585, 200);
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.OfferTool.MysteryOffer, 300));
            Assert.True(game.Click("btnClose"));
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() == null, 300));

            // The operator's freebie offer whose boxes are all taken pops up at the next start with no box to open.
            game.Server.Edit(s => s["players"][Datas.instance().tvuid().ToString()]["seed"]["activity"]["t3"] = JsonNode.Parse(@"{""isRunning"":1,""offerType"":3,""isPop"":1,""isTop"":0,""endTime"":"
                + (GameMain.unixtime() + 86400) + @",""offer"":{""offerId"":""offer2"",""bg"":"""",""stringId"":""1"",""box"":{""a0"":{""chestId"":10003,""price"":0,""limit"":0,""boxBg"":"""",""chestContain"":{}}}}}"));
            Give(game, 0);
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() is fortress.OfferTool.FreebieOffer, 300));
            game.RunUntilIdle(600, 10);
            var freebie = (fortress.OfferTool.FreebieOffer)MenuMgrCS.getInstance().GetCurNGUIMenu();
            Assert.False(freebie.btnOne.gameObject.activeInHierarchy || freebie.btnOneBuy.gameObject.activeInHierarchy);
            // Nothing is left to take, so its close asks nothing.
            freebie.CloseWindow();
            Assert.True(game.RunUntil(() => MenuMgrCS.getInstance().GetCurNGUIMenu() == null, 300));
            // The operator ends the offers, leaving the seed no activity section: the next start's chrome runs on
            // without its offer button.
            game.Server.Edit(s => s["players"][Datas.instance().tvuid().ToString()]["seed"].AsObject().Remove("activity"));
            NewPlayer.Restart(game);
            game.RunUntilIdle(3000, 30);
            Assert.Null(GameMain.instance().getSeed()["activity"]);
            Assert.False(MenuMgr.instance.MainChrom.btnUniversalOffer.isVisible());
        } finally { End(game); }
    }

    // The screens of the items: each shows its bars, rows and buttons with words, and a click reaches its handler.
    [Fact]
    public void TheInventoryShowsItsShopAndMyItemsBarsItsKindsAndTheRowsOfTheKindTapped()
    {
        var game = Boot();
        try {
            Assert.True(game.Click("Inventory"));
            game.RunUntilIdle(600, 10);
            foreach (string tab in new[] { "Shop", "My Items", "Misc", "Speed Up", "Combat", "Resources", "Chests", "Buy" })
                Assert.Contains("\"" + tab + "\"", game.Screen());
            Assert.True(game.Click("My Items"));
            Assert.True(game.Click("Speed Up"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"1-Minute Speed Up\"", game.Screen());
            Assert.Contains("\"Owned:5\"", game.Screen());
        } finally { End(game); }
    }

    [Fact]
    public void TheGambleOffersItsFreePlayAndABoxThenATokensRoundWhosePrizeTheServerKeeps()
    {
        var game = Boot();
        try {
            Assert.True(game.Click("Gamble"));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Basic\"", game.Screen());
            Assert.True(game.Click("Free Play"));
            var box = (MenuMgr.instance.GetCurMenu() as GambleMenu).btnBox1.ScreenRect;
            game.Tap(box.center.x, box.center.y);
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"OK\""), 600), game.Screen());

            // A round for the seed's token: the server takes it and keeps the prize whose name shows.
            JsonObject before = ServerSeed(game)["items"].AsObject();
            Assert.True(game.Click("OK"));
            Assert.True(game.Click("Play"));
            // A round the server refuses (the token that the game still counts was spent on another device) leaves
            // the boxes to choose again: once the token is back, a box plays the round.
            string player = Datas.instance().tvuid().ToString();
            game.Server.Edit(s => GameServer.KnightsSeed.TakeItems(s["players"][player]["seed"].AsObject(), 599, 1));
            game.Tap(box.center.x, box.center.y);
            game.RunUntilIdle(600, 10);
            Assert.DoesNotContain("\"OK\"", game.Screen());
            game.Server.Edit(s => GameServer.City.AddItem(s["players"][player]["seed"].AsObject(), 599, 1));
            game.Tap(box.center.x, box.center.y);
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"OK\""), 600), game.Screen());
            JsonObject after = ServerSeed(game)["items"].AsObject();
            Assert.Equal((1L, 0L), (Num(before["i599"]), Num(after["i599"])));
            string won = after.Single(i => Num(i.Value) > Num(before[i.Key])).Key;
            Assert.Contains("\"" + Datas.getArString("itemName." + won) + "\"", game.Screen());
            Assert.True(game.Click("OK"));
            Assert.True(game.Click("button_home_normal"));
            InMyItems(game, won);
        } finally { End(game); }
    }

    [Fact]
    public void TheGamblesShootingEventTakesItsItemAndTheChestShotGivesThePrizeTheServerKeeps()
    {
        var game = Boot();
        try {
            // The advanced gamble open to the player (title 10) with the shooting event: a round takes a gamble token.
            game.Server.Edit(s => {
                s["players"][Datas.instance().tvuid().ToString()]["seed"]["player"]["title"] = 10;
                s["settings"] = new JsonObject { ["gambleEvent"] = new JsonObject { ["itemid"] = 599, ["count"] = 1, ["icon"] = new JsonArray() } };
            });
            Give(game, 0);
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"Gamble\""), 3000), game.Screen());
            JsonObject before = ServerSeed(game)["items"].AsObject();
            foreach (string part in new[] { "Gamble", "Advanced", "Play", "originChest(Clone)" }) {
                Assert.True(game.Click(part), part + game.Screen());
                game.RunUntilIdle(600, 30);
                if (part == "Advanced") Assert.Contains("\"A round takes 1 Gamble Token.\"", game.Screen());
            }
            Assert.True(game.RunUntil(() => game.Screen().Contains("<lbItemName>"), 600), game.Screen());
            JsonObject after = ServerSeed(game)["items"].AsObject();
            Assert.Equal((1L, 0L), (Num(before["i599"]), Num(after["i599"])));
            string won = after.Single(i => Num(i.Value) > Num(before[i.Key])).Key;
            Assert.Contains("UILabel \"" + Datas.getArString("itemName." + won) + "\" <lbItemName>", game.Screen());
            foreach (string part in new[] { "btnCannotPlay", "button_home_normal" }) {
                Assert.True(game.Click(part));
                game.RunUntilIdle(600, 10);
            }
            InMyItems(game, won);
            // With a token left after a shot, Continue hides the prize for new chests; the game's close button leaves it, back to the gamble's Advanced page.
            Give(game, 0, (599, 2));
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"Gamble\""), 3000), game.Screen());
            foreach (string part in new[] { "Gamble", "Advanced", "Play", "originChest(Clone)", "btnContinuePlay", "btnClose" }) {
                if (part == "btnContinuePlay") Assert.True(game.RunUntil(() => game.Screen().Contains("<lbItemName>"), 600), game.Screen());
                Assert.True(game.Click(part), part + game.Screen());
                game.RunUntilIdle(600, 30);
                if (part == "btnContinuePlay") Assert.DoesNotContain("<lbItemName>", game.Screen());
            }
            Assert.Null(MenuMgrCS.getInstance().GetCurNGUIMenu());
            Assert.Contains("\"A round takes 1 Gamble Token.\"", game.Screen());
            Assert.Equal(1, Num(ServerSeed(game)["items"]["i599"]));
        } finally { End(game); }
    }

    // The player's part of the server's state, changed by the operator.
    static void EditPlayer(Game game, Action<JsonNode> change) => game.Server.Edit(s => change(s["players"][Datas.instance().tvuid().ToString()]));

    [Fact]
    public void TheMemoryGamesButtonOpensItAPairTakesAFreeTurnAndItsClaimGivesTheSymbol()
    {
        var game = Boot();
        try {
            // The memory game's window in the seed, which the next sync brings.
            long now = GameMain.unixtime();
            EditPlayer(game, p => p["seed"]["memoryGame"] = new JsonObject { ["endTime"] = now + 3600, ["clearTime"] = now + 7200 });
            var synced = new Done();
            UpdateSeed.instance().update_seed_ajax(true, synced);
            Assert.True(game.RunUntil(() => synced.Args != null, 300));
            Assert.True(game.RunUntil(() => game.Screen().Contains("bg=memory_game_icon"), 300), game.Screen());
            Assert.True(game.Click("memory_game_icon"));
            game.RunUntilIdle(600, 30);
            // The server's board for it: one symbol, so any two cards match; no free turn comes back for an hour.
            EditPlayer(game, p => {
                p["memoryGame"]["board"] = new JsonArray(Enumerable.Range(0, 16).Select(_ => (JsonNode)6082).ToArray());
                p["memoryGame"]["lastRefill"] = now + 3600;
            });
            foreach (string part in new[] { "okBtn", "FlipCard1", "FlipCard2", "claimBtn" }) {
                Assert.True(game.Click(part), part + game.Screen());
                game.RunUntilIdle(600, 30);
            }
            Assert.True(game.RunUntil(() => game.Screen().Contains("UILabel \"x1\" <num2>"), 600), game.Screen());
            EditPlayer(game, p => Assert.Equal((2L, 1L), (Num(p["memoryGame"]["free"]), Num(p["seed"]["items"]["i6082"]))));
            Assert.Equal(1, MyItems.instance().countForItem(6082));
            Assert.True(game.Click("okButton"));
            Assert.True(game.Click("homeBtn"));
            InMyItems(game, "i6082");
        } finally { End(game); }
    }

    [Fact]
    public void TheWheelsSpinTakesItsGemsAndItsKeyPrizeOpensAKeyHole()
    {
        var game = Boot();
        try {
            // The wheel game open for an hour and a wheel of keys; 50 gems, read by the restart.
            long now = GameMain.unixtime();
            game.Server.Edit(s => {
                s["players"][Datas.instance().tvuid().ToString()]["seed"]["wheelgame"] = new JsonObject { ["startTime"] = now - 60, ["endTime"] = now + 3600 };
                s["settings"] = new JsonObject { ["wheelGame"] = new JsonObject {
                    ["prizes"] = new JsonArray(Enumerable.Range(0, 8).Select(_ => (JsonNode)new JsonObject { ["itemId"] = 2401, ["count"] = 1 }).ToArray()) } };
            });
            Give(game, 50);
            Assert.True(game.RunUntil(() => game.Screen().Contains("bg=wheel_game_icon"), 3000), game.Screen());
            Assert.True(game.Click("wheel_game_icon"));
            game.RunUntilIdle(600, 30);
            Assert.Contains("\"A spin costs 20 gems.\"", game.Screen());
            Assert.True(game.Click("Spin"));
            Assert.True(game.RunUntil(() => game.Screen().Contains("\"Wheel Key x1\""), 600), game.Screen());
            EditPlayer(game, p => Assert.Equal((30L, 1L), (Num(p["seed"]["player"]["gems"]), Num(p["wheelGame"]["keys"]))));
            Assert.Equal(30, Payment.instance().Gems);
        } finally { End(game); }
    }

    // A food boost used from the inventory: the server's expiry, a quarter more food an hour; its icon beside the
    // beginner protection's in the boosts' strip, which opens the boosts, where its row opens its details.
    [Fact]
    public void AFoodBoostFromTheInventoryShowsInTheBoostsStripAndTheBoosts()
    {
        var game = Boot();
        try {
            Give(game, 50);
            int cid = CityId;
            // The city's 100 an hour and the tutorial's farm's 100.
            Assert.Equal(200, Resource.instance().getFinalResourceProductivity(cid, 1));
            MyItemsOf(game, "Resources");
            TapRowButton(game, "Food Boost (1 day)");
            Assert.True(game.RunUntil(() => MyItems.instance().countForItem(111) == 0, 300));
            Assert.True(Num(ServerSeed(game)["bonus"]["bC1100"]["bT1101"]) > GameMain.unixtime());
            Assert.Equal(250, Resource.instance().getFinalResourceProductivity(cid, 1));
            Assert.True(game.Click("button_home_normal"));
            game.RunUntilIdle(600, 10);
            var strip = MenuMgr.instance.MainChrom.buffObj;
            Assert.Equal(2, GUIRecorder.Records.Count(r => r.Kind == "DrawTexture" && r.Rect.y == strip.rect.y && r.Rect.x >= 360));
            game.Tap(strip.rect.x + strip.simpleBtn.rect.center.x, strip.rect.y + strip.simpleBtn.rect.center.y);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is BuffMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.Contains("\"Boosts\"", game.Screen());
            Assert.Contains("\"Beginner protection\"", game.Screen());
            Assert.True(game.Click("Food production boost"));
            Assert.IsType<BuffSubMenu>(((NavigatorController)(MenuMgr.instance.GetCurMenu() as BuffMenu).getmyNavigator()).topUI);
            // Its page at once: the time left under what it does, and the food boosts' rows, one under another on the screen.
            game.RunUntilIdle(600, 10);
            Assert.True(GUIRecorder.Find("23:5").Rect.y > GUIRecorder.Find("Food production boost").Rect.y);
            Rect[] rows = GUIRecorder.FindAll("Food Boost (", "Label").Select(r => r.Rect).ToArray();
            Assert.True(rows.Length == 2 && rows[0].y > 200 && rows[1].y >= rows[0].y + 160 && rows[1].yMax < 960, string.Join(" ", rows));
            // The week's boost bought for its 50 gems and used at once: the server's expiry a week on.
            long day = Num(ServerSeed(game)["bonus"]["bC1100"]["bT1101"]);
            Assert.True(game.Click("Buy and Use"));
            Assert.True(game.RunUntil(() => Num(ServerSeed(game)["bonus"]["bC1100"]["bT1101"]) == day + 7 * 86400, 300));
            Assert.Equal((0, 0L), (Payment.instance().Gems, Num(ServerSeed(game)["items"]["i112"])));
        } finally { End(game); }
    }

    // A glory boost running for an hour beside the beginner protection's week: the glory boost's page shows its
    // own hour, not the protection's days.
    [Fact]
    public void TheGloryBoostsPageShowsItsOwnTimeLeft()
    {
        var game = Boot();
        try {
            long hour = GameMain.unixtime() + 3600;
            EditPlayer(game, p => p["seed"]["bonus"]["bC3200"]["bT3202"] = hour.ToString());
            Give(game, 0);
            var strip = MenuMgr.instance.MainChrom.buffObj;
            game.Tap(strip.rect.x + strip.simpleBtn.rect.center.x, strip.rect.y + strip.simpleBtn.rect.center.y);
            Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is BuffMenu, 300));
            game.RunUntilIdle(600, 10);
            Assert.True(game.Click("Glory boost: +100%"));
            game.RunUntilIdle(600, 10);
            Assert.True(GUIRecorder.Find("59:").Rect.y > GUIRecorder.Find("Glory boost").Rect.y, game.Screen());
            Assert.DoesNotContain("6d ", game.Screen());
        } finally { End(game); }
    }
}
