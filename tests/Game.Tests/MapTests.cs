/*
 * Tests of the world map: each one boots a game, signs up other devices where it needs them and
 * edits the server's state directly, then drives the game's singletons (MapView, MapMemCache,
 * Bookmark, MyItems, MenuMgr) and checks the result both in the client and in the server's state.
 * CityOf reads a player's city from the server's copy of its seed, MyCity reads the current city
 * from the client, and FetchTile asks MapView for a tile's block and reads the tile from
 * MapMemCache once the answer has come. Tests that make an asynchronous call reset a shared flag
 * and block on Wait until the callback sets it. The Engine collection keeps these tests from
 * running in parallel with the others that share the engine's singletons.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using Xunit;
using static SocialWorldBoot;

// The world map through the game's MapView (tiles by 5x5 blocks into MapMemCache), its tile popup,
// Bookmark and MyItems' teleport, the server's answers from its stand-in; another player is another
// device, whose city the server placed.
[Collection("Engine")]
public class MapTests : IDisposable
{
    // (A player the operator mustered fails the test on an exception in the game's code.)
    public void Dispose() => UnityEngine.EngineHost.RethrowExceptions = false;

    // A player's first city as the server keeps it: its place and name.
    static (int x, int y, string name, string id) CityOf(Game g, int tvuid)
    {
        // c is set inside Edit's callback; DeepClone detaches it from the server's state so it can
        // be read after Edit returns.
        JsonNode c = null;
        // Only the first entry of the player's cities object is taken, so a player with several
        // cities yields whichever comes first.
        g.Server.Edit(s => c = ((JsonObject)s["players"][tvuid.ToString()]["seed"]["cities"]).First().Value.DeepClone());
        // The fields are parsed from their text: a2 and a3 become x and y, a1 the name and a0 the
        // id that allianceCreate takes as cityId.
        return (int.Parse(c["a2"].ToString()), int.Parse(c["a3"].ToString()), c["a1"].ToString(), c["a0"].ToString());
    }

    /// <summary>
    /// The block that holds the tile is requested by its server name; the callback only sets
    /// fetched, and the tile is then read from the cache that the block's answer filled.
    /// </summary>
    static HashObject FetchTile(Game g, int x, int y)
    {
        bool fetched = false;
        MapView.instance().getMoreSlots(new UnityScript.Lang.Array(new object[] { fortress.Constant.Map.TileServerBlockName(x, y) }),
            new DelegateCallable(new Action<HashObject>(r => fetched = true)), null);
        // The cache is read only after the answer has arrived.
        Wait(g, () => fetched);
        return MapMemCache.instance().getTileInfoData(x, y);
    }

    [Fact]
    public void AnotherPlayersCityTileShowsItsOwnerAndAlliance()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        var (x, y, name, cid) = CityOf(g, other);
        // The other player founds the alliance Elm from its own device, so the popup of its city
        // can show the alliance's name.
        Post(g, "allianceCreate", "device-2", other, ("name", "Elm"), ("cityId", cid));

        HashObject tile = FetchTile(g, x, y);
        Assert.Equal(51, fortress.Global.INT32(tile["tileType"]));
        Assert.Equal(other, fortress.Global.INT32(tile["tileUserId"]));

        // The popup is built from its prefab and filled by DisplayOldData from the fetched tile,
        // with no tap on the map.
        var popup = UnityEngine.Object.Instantiate(GameHost.Prefabs.Build("Prefabs/TileInfoPopUp")).GetComponent(typeof(TileInfoPopUp)) as TileInfoPopUp;
        popup.DisplayOldData(tile);
        Assert.Equal(name, popup.title.txt);
        Assert.Equal("Elm", popup.detailInfo.allianceName);
        Assert.Equal(ITileInfoPopUp.DetailInfo.OWNER_STRANGER, popup.detailInfo.owner);
        Assert.Equal((x + "", y + ""), (popup.detailInfo.x, popup.detailInfo.y));

        // A wild woods tile of the map: its kind and level, and the might of its level's defenders.
        HashObject woods = Enumerable.Range(1, 800).Select(i => FetchTile(g, i, y)).First(t => fortress.Global.INT32(t["tileType"]) == 20);
        popup.DisplayOldData(woods);
        string level = woods["tileLevel"].Value + "";
        Assert.Equal(Datas.getArString("Common.Woods") + "(" + Datas.getArString("Common.Lv") + level + ")", popup.title.txt);
        // The expected might is the game data's wildpowerlevels entry keyed by "l" and the level
        // (level 3 reads "l3"), formatted with NumFormat.
        Assert.Equal(fortress.Global.NumFormat(fortress.Global.INT64(Datas.instance().getGameData()["wildpowerlevels"]["l" + level])), popup.detailInfo.might);
    }

    // The popups' base, whose details of the shown tile a test reads.
    class BasePopUp : TileInfoPopUpBase { public ITileInfoPopUp.DetailInfo Shown => detailInfo; }

    [Fact]
    public void ATileHeldAsAMineShowsItsHolderAndTheNextTileDoesNot()
    {
        using var g = Boot();
        var (_, y) = MyCity();
        // Select is lazy, so tiles are fetched along the city's row only until two woods tiles
        // have been found; with fewer than two, woods[1] throws.
        HashObject[] woods = Enumerable.Range(1, 800).Select(i => FetchTile(g, i, y)).Where(t => fortress.Global.INT32(t["tileType"]) == 20).Take(2).ToArray();
        // The mine is put only in the client's MineMgr, under the second tile's id; the server
        // knows nothing of it.
        MineMgr.Instance().MineDic[fortress.Global.INT32(woods[1]["tileId"])] = new MineData { uName = "Holder", uMight = 500, uRace = 1, cityId = 999 };
        // BasePopUp on a fresh GameObject exposes the protected detailInfo through Shown.
        var popup = new UnityEngine.GameObject("popup").AddComponent<BasePopUp>();
        popup.Display(woods[0]);
        popup.Display(woods[1]);
        Assert.Equal(("Holder", "500"), (popup.Shown.userName, popup.Shown.might));
        // The same popup shows the plain tile again, so the holder's name must not carry over from
        // the previous Display.
        popup.Display(woods[0]);
        Assert.NotEqual("Holder", popup.Shown.userName);
    }

    [Fact]
    public void ABookmarkedTileIsListedAtItsPlaceAndCanBeDeleted()
    {
        using var g = Boot();
        int other = SignUp(g, "device-2");
        var (x, y, _, _) = CityOf(g, other);
        HashObject tile = FetchTile(g, x, y);
        bool done = false;
        var ok = new DelegateCallable(new Action(() => done = true));
        var marks = Bookmark.instance();
        // A bookmark deleted before the list was loaded: the deletion answers all the same.
        int old = (int)Post(g, "setBookmarkLocation", "koc", Datas.instance().tvuid(), ("tileIds", 0), ("names", "old"), ("types", "0,0,0"))["bid"];
        // The bid from the direct post is deleted through Bookmark before reqServerBookmarks has
        // loaded any list, and ok must still run.
        marks.deleteBookmark(new UnityScript.Lang.Array(new object[] { old }), ok);
        Wait(g, () => done);
        // Every call shares the ok callable, so done is reset before each one.
        done = false;
        marks.reqServerBookmarks(ok);
        Wait(g, () => done);
        done = false;
        // The later assertion expects these types to mark the bookmark hostile and not favorite.
        marks.setLocation(tile["tileId"].Value.ToString(), "rival", x + "", y + "", new UnityScript.Lang.Array(new object[] { 0, 0, 1 }), ok);
        Wait(g, () => done);

        // Loaded again from the server (a move empties the list): the player's city, then the mark.
        marks.moveCityTo(1, 1);
        done = false;
        marks.reqServerBookmarks(ok);
        Wait(g, () => done);
        // The player's city is listed too but cannot be deleted, so the single entry with
        // permitDel is the mark.
        var mark = marks.getBookmarks(true).ToBuiltin(typeof(object)).Cast<Bookmark.BookmarkItemInfo>().Single(b => b.permitDel);
        Assert.Equal(("rival", x + "", y + "", true, false), (mark.name, mark.x, mark.y, mark.isHostile, mark.isFavorite));

        done = false;
        marks.deleteBookmark(new UnityScript.Lang.Array(new object[] { mark.id }), ok);
        Wait(g, () => done);
        Assert.DoesNotContain(marks.getBookmarks(true).ToBuiltin(typeof(object)).Cast<Bookmark.BookmarkItemInfo>(), b => b.permitDel);
        // The server's list is empty as well, so the deletion reached the server and not only the
        // client's list.
        Assert.Empty(Post(g, "bookmarkInfo", "koc", Datas.instance().tvuid())["bookmarkInfo"].AsArray());

        // One added after a move is listed with the player's city, loaded again.
        marks.moveCityTo(1, 1);
        done = false;
        marks.setLocation(tile["tileId"].Value.ToString(), "again", x + "", y + "", new UnityScript.Lang.Array(new object[] { 0, 0, 1 }), ok);
        Wait(g, () => done);
        done = false;
        marks.reqServerBookmarks(ok);
        Wait(g, () => done);
        // Entries that cannot be deleted map to "", which sorts first: exactly the city's entry
        // and the new mark.
        Assert.Equal(new[] { "", "again" }, marks.getBookmarks(true).ToBuiltin(typeof(object)).Cast<Bookmark.BookmarkItemInfo>().Select(b => b.permitDel ? b.name : "").OrderBy(n => n));
    }

    // The device's player (1001) holds two teleports (item 912, or 911 to a province), given by the server's operator.
    static Game BootWithTeleports(int item = 912)
    {
        var g = Boot();
        // The count is set in the server's seed and in the client's MyItems so that both start at
        // 2.
        g.Server.Edit(s => s["players"]["1001"]["seed"]["items"]["i" + item] = 2);
        MyItems.instance().AddItem(item, 2);
        return g;
    }

    static (int x, int y) MyCity()
    {
        HashObject c = GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId());
        // The current city's x and y sit at ap + 2 and ap + 3 of its info.
        return (fortress.Global.INT32(c[fortress.Global.ap + 2]), fortress.Global.INT32(c[fortress.Global.ap + 3]));
    }

    // The teleport's menu as the item's use opens it: the place typed into its fields, submitted and confirmed.
    [Fact]
    public void ATeleportMovesTheCityWhereTheMapShowsIt()
    {
        using var g = BootWithTeleports();
        MyItems.instance().UseTeleport(912);
        Wait(g, () => MenuMgr.instance.GetCurMenu() is TeleportLocation);
        g.RunUntilIdle(600, 30);
        var menu = (TeleportLocation)MenuMgr.instance.GetCurMenu();
        // Each field is tapped, one "\b" erases a character before the value is typed, and Return
        // commits it before the next field.
        foreach (var (field, value) in new[] { (menu.xField, "321"), (menu.yField, "654") }) {
            MarchTests.TapOn(g, field);
            g.Type("\b" + value);
            UnityEngine.HostInput.Key(UnityEngine.KeyCode.Return);
            g.Settle();
        }
        Assert.True(g.Click("Submit"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("OK"));
        // Once the client's city is at the new place, the count has gone from 2 to 1 and CityQueue
        // and the server's seed agree on the place.
        Wait(g, () => MyCity() == (321, 654));
        Assert.Equal(1, MyItems.instance().countForItem(912));
        Assert.Equal((321, 654), (CityQueue.instance().GetCity(GameMain.instance().getCurCityId()).x, CityQueue.instance().GetCity(GameMain.instance().getCurCityId()).y));
        Assert.Equal((321, 654), (CityOf(g, Datas.instance().tvuid()).x, CityOf(g, Datas.instance().tvuid()).y));
        // The world map around the city's new tile, whose info is the player's city's.
        MarchTests.TileInfo(g, "l_321_t_654");
        // The tile info opened on the new place shows a label with the text the city's info holds
        // at ap + 1.
        Assert.True(Shown("Label", GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId())[fortress.Global.ap + 1].Value + ""));
    }

    // Two tiles' infos bookmarked under the names typed (a third on the hill's tile, before the list was opened, is
    // refused); the march's target page lists them, a name edited there is kept, and one picked is the target.
    [Fact]
    public void TwoBookmarksMadeFromTilesInfosAreListedWhereAMarchTakesItsTarget()
    {
        using var g = MarchTests.Mustered();
        // An ally (a member of the alliance the player founds) holds the grassland at (3,3).
        AllianceTests.Create(g, "Ash");
        int ally = SignUp(g, "device-2");
        Post(g, "allianceJoin", "device-2", ally, ("allianceId", Alliance.getInstance().MyAllianceId));
        Post(g, "alliancePendingAction", "koc", Datas.instance().tvuid(), ("userIds", ally), ("action", "approve"));
        // For an ally with id 1002 the key would be "city10021"; the tile at (3,3) is added to
        // that city's wilderness in the server's seed.
        g.Server.Edit(s => s["players"][ally.ToString()]["seed"]["wilderness"]["city" + (ally * 10 + 1)]["t1602"] =
            new JsonObject { ["tileId"] = 1602, ["xCoord"] = 3, ["yCoord"] = 3, ["tileType"] = 10, ["tileLevel"] = 1 });
        // The third entry bookmarks the hill's tile again, which the game refuses with the message
        // checked after the loop.
        foreach (var (tile, name) in new[] { ("l_3_t_2", "hill"), ("l_2_t_3", "grass"), ("l_3_t_2", "again") }) {
            TileInfoPopUp info = MarchTests.TileInfo(g, tile);
            Assert.True(g.Click("bookmarkBtn"));
            g.RunUntilIdle(600, 30);
            MarchTests.TapOn(g, info.inputTextBookmarkName);
            // Twenty backspaces clear the field's default text before the name is typed.
            g.Type(new string('\b', 20) + name);
            UnityEngine.HostInput.Key(UnityEngine.KeyCode.Return);
            Assert.True(g.Click("Save"));
            g.RunUntilIdle(600, 30);
        }
        Assert.True(Shown("Label", "This tile is already bookmarked."), g.Screen());
        Assert.True(g.Click("OK"));
        // The ally's tile offers a reinforcement only (no scout as the hill's); leaving its bookmark page keeps it so.
        g.RunUntilIdle(600, 30);
        MarchTests.TileInfo(g, "l_3_t_3");
        Assert.True(g.Click("bookmarkBtn"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("bMarkBackBtn"));
        g.RunUntilIdle(600, 30);
        Assert.True(Shown("Button", "Reinforce") && !Shown("Button", "Scout"), g.Screen());
        Assert.True(g.Click("button_switchview_worldmap_normal"));
        g.RunUntilIdle(3000, 60);
        Assert.True(g.Click("Rally Point"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("March Troops"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Bookmarks"));
        Wait(g, () => Shown("Label", "hill") && Shown("Label", "grass") && Shown("Label", "(2,3)"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("Edit"));
        g.RunUntilIdle(600, 30);
        // Typing "top" after the tap on the hill row's edit button appends to the name, giving
        // "hilltop", which the next click and the server's check use.
        MarchTests.TapOn(g, ((BookmarkMenu)MenuMgr.instance.GetCurMenu()).scrollList.items.ToBuiltin(typeof(object)).Cast<BookmarkItem>().Single(i => i.title.txt == "hill").btnEdit);
        g.Type("top");
        UnityEngine.HostInput.Key(UnityEngine.KeyCode.Return);
        Assert.True(g.Click("Done"));
        g.RunUntilIdle(600, 30);
        Assert.True(g.Click("hilltop"));
        Wait(g, () => MenuMgr.instance.GetCurMenu() is MarchMenu);
        var type = ((MarchMenu)MenuMgr.instance.GetCurMenu()).mc_type;
        // The picked bookmark fills the march's target with the hill's coordinates, 3 and 2.
        Assert.Equal(("3", "2"), (type.p_it_x.txt, type.p_it_y.txt));
        // The server ends with exactly grass and hilltop: the refused third bookmark never reached
        // it, and the edit did.
        Wait(g, () => Post(g, "bookmarkInfo", "koc", Datas.instance().tvuid())["bookmarkInfo"].AsArray().Select(b => b["name"].ToString()).OrderBy(n => n).SequenceEqual(new[] { "grass", "hilltop" }));
    }

    [Fact]
    public void ADestroyedAllianceCityPastItsRebuildTimeIsReadBackWholeAndNoLongerDestroyed()
    {
        using var g = Boot();
        var cities = new AllianceCityMgr();
        // currHp 0 makes the city destroyed when stored; rebuildTime 1 lies long before now.
        cities.UpdateAlliacneCities(new JSONParse().Parse("{\"c1\":{\"tid\":7,\"aid\":1,\"currHp\":0,\"hp\":500,\"rebuildTime\":1}}"), new JSONParse().Parse("{}"));
        Assert.Equal(AllianceCityData.CityStatus.Destroy, cities.AllianceCityHash[7].status);
        var city = cities.GetCityByTileId(7);
        // GetCityByTileId gives the city back with its full hp of 500 and the Normal status, since
        // its rebuild time has passed.
        Assert.Equal((500L, AllianceCityData.CityStatus.Normal), (city.cityHp, city.status));
    }

    [Fact]
    public void TheBookmarksReopenOnTheFriendlyOrHostileFilterLastChosen()
    {
        using var g = Boot();
        // Each pair is the filter button to click and the text the screen must contain once the
        // menu is pushed again.
        foreach (var (button, chosen) in new[] { ("Type_Peace", "bg=Type_Peace2 "), ("Type_Hostility", "bg=swords ") }) {
            MenuMgr.instance.PushMenu("BookmarkMenu", null);
            g.RunUntilIdle(600, 30);
            Assert.True(g.Click(button));
            // The tap at (55, 43) leaves the menu before it is pushed again.
            g.Tap(55, 43);
            g.RunUntilIdle(600, 30);
            MenuMgr.instance.PushMenu("BookmarkMenu", null);
            g.RunUntilIdle(600, 30);
            Assert.True(g.Screen().Contains(chosen), g.Screen());
            g.Tap(55, 43);
            g.RunUntilIdle(600, 30);
        }
    }

    [Fact]
    public void AProvinceTeleportMovesTheCityIntoThatProvinceOfTheMap()
    {
        using var g = BootWithTeleports(911);
        var before = MyCity();
        // The province teleport takes province 6; the city's info at ap + 4 and the new tile's
        // tileProvinceId must both read 6, and one of the two teleports is used.
        MyItems.instance().useTeleportProvinceDo(911, 6);
        Wait(g, () => MyCity() != before);
        var (x, y) = MyCity();
        Assert.Equal("6", GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId())[fortress.Global.ap + 4].Value + "");
        Assert.Equal(6, fortress.Global.INT32(FetchTile(g, x, y)["tileProvinceId"]));
        Assert.Equal(1, MyItems.instance().countForItem(911));
    }

    [Fact]
    public void ATeleportOntoAnotherPlayersCityIsRefused()
    {
        using var g = BootWithTeleports();
        int other = SignUp(g, "device-2");
        var (x, y, _, _) = CityOf(g, other);
        var before = MyCity();
        // The teleport aims at the other player's city; afterwards the city has not moved in the
        // client or on the server, and both teleports remain.
        MyItems.instance().useTeleportDo(912, x, y);
        g.RunUntilIdle(600, 60);
        Assert.Equal(before, MyCity());
        Assert.Equal(2, MyItems.instance().countForItem(912));
        Assert.Equal(before, (CityOf(g, Datas.instance().tvuid()).x, CityOf(g, Datas.instance().tvuid()).y));
    }
}
