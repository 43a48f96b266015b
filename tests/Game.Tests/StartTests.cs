using System.Linq;
using System.Threading;
using GameHost;
using UnityEngine;
using Xunit;

// The start: the game booted through the host (GameHost.Game) as a new player plays it, from the
// prelude to the city.
[Collection("Engine")]
public class StartTests
{
    // The story plays, the player picks the dwarves and confirms, the game loads and signs up; on the
    // city the two tutorials' dialogs are tapped away and the settings screen that follows a tutorial
    // is closed.
    static Game ToCity()
    {
        var game = Game.Start();
        game.RunUntilIdle(6000, 330);
        Assert.True(game.Click("DwarfBoxColliderListener"));
        Assert.True(game.Click("ConfirmButton"));
        game.RunUntilIdle(6000, 330);
        for (int i = 0; i < 3; i++) {
            Assert.True(game.Click("pointing_right"));
            game.RunUntilIdle(6000, 60);
        }
        game.Tap(596, 40);
        game.RunUntilIdle(6000, 60);
        return game;
    }

    // The player picks the wizards, taps the screen once more without a drag and confirms: the
    // wizards stay the choice.
    [Fact]
    public void APickOfTheWizardsStaysAfterATapWithoutADrag()
    {
        using var game = Game.Start();
        game.RunUntilIdle(6000, 330);
        Assert.True(game.Click("WizardBoxColliderListener"));
        game.RunUntilIdle(6000, 60);
        game.Tap(500, 480);
        game.RunUntilIdle(6000, 60);
        Assert.True(game.Click("ConfirmButton"));
        Assert.True(game.RunUntil(() => GameMain.instance() != null && GameMain.instance().getSeed() != null));
        Assert.Equal(2, Datas.instance().getRaceId());
    }

    [Fact]
    public void ANewPlayerReachesTheCityWithTheMainChromeAndTheCastle()
    {
        using var game = ToCity();
        Assert.Equal(new[] { "Prelude", "Game", "City" }, game.Levels);
        Assert.Equal("MainChrom", (MenuMgr.instance.Top() as Menu).menuName);
        string screen = game.Screen();
        foreach (string shown in new[] { "\"Get More\"", "\"Building\"", "\"Train\"", "\"March\"", "\"Inventory\"", "Object [320,480] \"Castle\"" })
            Assert.Contains(shown, screen);
    }

    [Fact]
    public void ATapOnTheCastleOpensItsMenu()
    {
        using var game = ToCity();
        Assert.True(game.Click("Castle"));
        game.RunUntilIdle(6000, 60);
        Assert.Equal("NewCastleMenu", (MenuMgr.instance.Top() as Menu).menuName);
        Assert.NotNull(GUIRecorder.Find("Castle (Lv 1)", "Label"));
        Assert.Equal(new[] { "Details", "Overview", "Conquests" }, GUIRecorder.Records.Where(r => r.Kind == "Toggle").Select(r => r.Text));
    }

    // The troop table's download came cut short, so its save throws: it still counts as loaded, as a
    // table that the server refuses does, where the start waited for it forever.
    [Fact]
    public void ATableWhoseSaveFailsStillLetsTheStartGoOn()
    {
        SaveGdsToLocal.Init();
        var table = new fortress.GdsInfo { GdsType = SaveGdsToLocal.TROOP_GDS, ServerGdsVersion = 5, LoadToRam = true,
            GdsContent = System.Text.Encoding.UTF8.GetBytes("{\"ok\":true,\"ver\":5,\"data\":{\"unit\":") };
        SaveGdsToLocal.GetInstance().SaveGds(table);
        try {
            Assert.True(SpinWait.SpinUntil(() => SaveGdsToLocal.loadCompleteTroop, 3000));
        } finally {
            SaveGdsToLocal.GetInstance().QuitThread();
            Thread.Sleep(300);
            SaveGdsToLocal.Init();
        }
    }
}
