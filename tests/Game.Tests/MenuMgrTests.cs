using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The menus of the immediate-mode GUI as the game opens them by name through MenuMgr, past the
// tutorials: what a menu draws, a click on one of its buttons, and text typed into one of its fields.
// The teleport menu (opened by the teleport item, 912) lays out its close button and sets the handlers
// of its buttons and fields in code.
[Collection("Engine")]
public class MenuMgrTests
{
    static TeleportLocation OpenTeleportMenu(Game game)
    {
        MenuMgr.instance.PushMenu("TeleportLocation", 912, "trans_pop");
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is TeleportLocation));
        game.RunUntilIdle(3000, 30);
        return (TeleportLocation)MenuMgr.instance.GetCurMenu();
    }

    static GUIRecord Drawn(UIObject part, string kind) =>
        GUIRecorder.Records.LastOrDefault(r => r.Kind == kind && r.Rect == part.ScreenRect);

    [Fact]
    public void AMenuPushedByNameIsDrawnAndItsCloseButtonPopsIt()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var menu = OpenTeleportMenu(game);
        Assert.Equal(2, MenuMgr.instance.getStackNum());
        // Its close button at the top right corner of the menu, as its Init put it; its two coordinate
        // fields, which it keeps within the map (an empty one reads 1).
        var close = Drawn(menu.btnClose, "Button");
        Assert.Equal(new Rect(552, 0, 80, 80), close.Rect);
        Assert.Equal(new[] { "1", "1" }, GUIRecorder.Records.Where(r => r.Kind == "TextField").Select(r => r.Text));

        HostInput.Click(close);
        game.Settle();
        game.RunUntilIdle(3000, 30);
        Assert.Same(MenuMgr.instance.MainChrom, MenuMgr.instance.GetCurMenu());
        Assert.Equal(1, MenuMgr.instance.getStackNum());
        Assert.DoesNotContain(GUIRecorder.Records, r => r.Kind == "TextField");
    }

    [Fact]
    public void CoordinatesTypedIntoTheTeleportMenuAreKeptWithinTheMapAndGoToItsConfirmation()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var menu = OpenTeleportMenu(game);

        HostInput.Click(Drawn(menu.xField, "TextField"));
        game.Settle();
        Assert.True(TouchScreenKeyboard.visible);
        game.Type("\b950");
        Assert.Equal("800", menu.xField.txt);
        HostInput.Key(KeyCode.Return);
        game.Settle();
        Assert.False(TouchScreenKeyboard.visible);

        HostInput.Click(Drawn(menu.yField, "TextField"));
        game.Settle();
        game.Type("\b12y");
        HostInput.Key(KeyCode.Return);
        game.Settle();
        Assert.Equal("12", menu.yField.txt);
        Assert.Equal("800", menu.xField.txt);
        Assert.Equal(new[] { "800", "12" }, GUIRecorder.Records.Where(r => r.Kind == "TextField").Select(r => r.Text));

        // Submit asks for a confirmation of the typed place.
        HostInput.Click(Drawn(menu.btnSubmit, "Button"));
        game.Settle();
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is ConfirmDialog));
        game.RunUntilIdle(3000, 30);
        Assert.EndsWith("(800,12)", ((ConfirmDialog)MenuMgr.instance.GetCurMenu()).m_msg.txt);
    }

    [Fact]
    public void TheMainScreensInventoryButtonOpensTheInventoryByNameOnItsFirstTab()
    {
        using var game = NewPlayer.OnTheMainScreen();
        Assert.True(game.Click("Inventory"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is InventoryMenu));
        game.RunUntilIdle(3000, 30);
        var inventory = (InventoryMenu)MenuMgr.instance.GetCurMenu();
        Assert.Equal(0, inventory.itemShop.selectedIndex);
        Assert.Equal("Inventory", GUIRecorder.Records.Last(r => r.Rect == inventory.menuHead.l_title.ScreenRect).Text);
    }
}
