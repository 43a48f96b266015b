/*
 * Opens widget panes by name through MenuMgrCS over the main screen and closes them with the close
 * button, the OK handler or PopNGUIMenuPane. Each test checks which handlers ran, which pane is
 * current and what the menu stack holds. Panes stack inside one host menu, so only closing the
 * last pane pops the host and leaves MainChrom on top.
 */
using fortress;
using fortress.Views.Common;
using GameHost;
using UnityEngine;
using Xunit;

// The widget-UI panes as the game opens them by name through NGUIMenuMgr (MenuMgrCS.PushNGUIMenuPane):
// the pane is made from its prefab inside the panes' host menu (NGUIMenuPanesMenu, pushed on the menu
// stack), and closing the last pane pops the host again. The confirm pane, over the main screen.
[Collection("Engine")]
public class NGUIMenuPaneTests
{
    /// <summary>
    /// The text is set right after the pane is made, and one frame runs so the label is drawn
    /// before the screen is read.
    /// </summary>
    static ConfirmDialogCS OpenConfirmPane(Game game, string text)
    {
        GameObject go = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog);
        var dialog = go.GetComponent<ConfirmDialogCS>();
        dialog.SetContent(text);
        game.Frames(1);
        return dialog;
    }

    [Fact]
    public void APaneOpenedByItsNameShowsItsTextAndItsCloseButtonClosesIt()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var dialog = OpenConfirmPane(game, "Leave the alliance?");
        bool ok = false, canceled = false;
        dialog.OkDelegation = () => ok = true;
        dialog.CancelDelegation = () => canceled = true;
        // The pane found by its name, the current pane and the host menu on top of the stack must
        // all agree.
        Assert.True(dialog.gameObject.activeInHierarchy);
        Assert.Same(dialog, MenuMgrCS.getInstance().GetNGUIMenu(NGUIMenuPaneName.ConfirmDialog));
        Assert.Same(dialog, MenuMgrCS.getInstance().GetCurNGUIMenu());
        Assert.Equal("NGUIMenuPanesMenu", (MenuMgr.instance.Top() as Menu).menuName);
        // Screen lists each label as UILabel followed by its quoted text.
        Assert.Contains("UILabel \"Leave the alliance?\"", game.Screen());

        // The close button must run the cancel handler and not the OK handler.
        Assert.True(game.Click("closeBtn"));
        game.Frames(2);
        Assert.True(canceled);
        Assert.False(ok);
        // Unity's == reports a destroyed object as null, so this shows the pane was destroyed, not
        // just hidden. The two frames give the destroy time to take effect.
        Assert.True(dialog == null);
        Assert.Null(MenuMgrCS.getInstance().GetCurNGUIMenu());
        Assert.Null(MenuMgrCS.getInstance().GetNGUIMenu(NGUIMenuPaneName.ConfirmDialog));
        Assert.Same(MenuMgr.instance.MainChrom, MenuMgr.instance.Top());
        Assert.DoesNotContain("Leave the alliance?", game.Screen());
    }

    [Fact]
    public void OkOnTheConfirmPaneCallsItsOkHandlerAloneAndClosesIt()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var dialog = OpenConfirmPane(game, "Spend 10 gems?");
        int ok = 0, canceled = 0;
        dialog.OkDelegation = () => ok++;
        dialog.CancelDelegation = () => canceled++;

        // ClickOK is called directly, and the counters show each handler ran at most once.
        dialog.ClickOK();
        game.Frames(2);
        Assert.Equal(1, ok);
        Assert.Equal(0, canceled);
        Assert.True(dialog == null);
        Assert.Null(MenuMgrCS.getInstance().GetCurNGUIMenu());
        Assert.Same(MenuMgr.instance.MainChrom, MenuMgr.instance.Top());
    }

    [Fact]
    public void APaneOpenedOverAnotherClosesBackToItAndTheHostMenuStaysUntilTheLastPaneCloses()
    {
        using var game = NewPlayer.OnTheMainScreen();
        // The error pane opens first and the confirm pane over it, both inside the same host menu.
        GameObject error = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ErrorPopup);
        error.GetComponent<ErrorPopCS>().SetContent("The march was refused.");
        var confirm = OpenConfirmPane(game, "Try again?");
        Assert.Same(confirm, MenuMgrCS.getInstance().GetCurNGUIMenu());
        // The stack holds two entries, the main chrome and the single host menu, not one entry per
        // pane.
        Assert.Equal(2, MenuMgr.instance.getStackNum());

        Assert.True(game.Click("closeBtn"));
        game.Frames(2);
        // Closing the top pane makes the pane beneath it current again, and the host stays on top.
        Assert.Same(error.GetComponent<ErrorPopCS>(), MenuMgrCS.getInstance().GetCurNGUIMenu());
        Assert.Equal("NGUIMenuPanesMenu", (MenuMgr.instance.Top() as Menu).menuName);
        Assert.Contains("UILabel \"The march was refused.\"", game.Screen());

        // The back key's way.
        MenuMgrCS.getInstance().PopNGUIMenuPane();
        game.Frames(2);
        Assert.True(error == null);
        Assert.Null(MenuMgrCS.getInstance().GetCurNGUIMenu());
        Assert.Same(MenuMgr.instance.MainChrom, MenuMgr.instance.Top());
        // Popping the last pane leaves only the main chrome on the stack.
        Assert.Equal(1, MenuMgr.instance.getStackNum());
    }
}
