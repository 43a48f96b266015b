using GameHost;
using UnityEngine;
using Xunit;

// A new player's game as the host boots it (a fresh data folder: a new device and player): the
// prelude's story, the race choice (the dwarves), the sign-up, the seed and the city with the main
// screen, over which the tutorials begin.
static class NewPlayer
{
    // To the first step of tutorial 100 (shown with the older tutorial's one step, the guide's words
    // on the beginner protection).
    public static Game AtTheTutorials()
    {
        var game = Game.Start();
        Assert.True(game.RunUntil(() => GameObject.Find("DwarfBoxColliderListener") != null));
        game.RunUntilIdle(3000, 90);
        Assert.True(game.Click("DwarfBoxColliderListener"));
        game.RunUntilIdle(3000, 90);
        Assert.True(game.Click("ConfirmButton"));
        Assert.True(game.RunUntil(() => NewFteMgrImpl.Instance().GetCurrentFte != null));
        game.Frames(2);
        return game;
    }

    // Past the tutorials as the player taps through them: the older tutorial's next arrow (it ends, and
    // the game opens the settings to bind the new account), tutorial 100's dialog at both its steps,
    // then the settings' close button; the main screen then takes the player's taps.
    public static Game OnTheMainScreen()
    {
        var game = AtTheTutorials();
        Assert.True(game.Click("arrow1"));
        game.RunUntilIdle(3000, 30);
        Assert.True(game.Click("pointing_right"));
        Assert.True(game.Click("pointing_right"));
        game.RunUntilIdle(3000, 30);
        Menu settings = MenuMgr.instance.GetCurMenu();
        Assert.IsType<PlayerSetting>(settings);
        game.Tap(settings.btnClose.ScreenRect.center.x, settings.btnClose.ScreenRect.center.y);
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom));
        game.RunUntilIdle(3000, 30);
        return game;
    }

    // The player's next start on the same device, after the operator's change of the server's state
    // (which the game reads at its start): the gamble's free play of the day greets the player, whose
    // home button leads to the main screen.
    public static Game Again(Game game)
    {
        string folder = game.DataFolder;
        game.Dispose();
        game = Game.Start(folder);
        Assert.True(game.RunUntil(() => MenuMgr.instance?.GetCurMenu() is GambleMenu));
        game.RunUntilIdle(3000, 30);
        Assert.True(game.Click("button_home_normal"));
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() == MenuMgr.instance.MainChrom));
        game.RunUntilIdle(3000, 30);
        return game;
    }

    // The game's own restart (it reads the server's state again): its loading screen comes and goes (the game
    // reads its tables on a thread of its own, which the frames do not wait for: they give it a moment of the clock).
    public static void Restart(Game game)
    {
        GameMain.instance().restartGame();
        game.RunUntil(() => game.Screen().Contains("<Loading>"), 300);
        Assert.True(game.RunUntil(() => {
            bool loaded = !game.Screen().Contains("<Loading>");
            if (!loaded) System.Threading.Thread.Sleep(2);
            return loaded;
        }, 3000), game.Screen());
    }
}
