using System.Collections.Generic;
using GameHost;
using UnityEngine;
using Xunit;

// A screen part of the game with buttons and a text field, built from its prefab by the host and drawn
// by its owner each frame: its buttons' handlers (set in its Init) act on the host's clicks, and what the
// host types goes into its field.
[Collection("Engine")]
public class MenuScreenTests
{
    static Input2Page Pager(List<int> pages) {
        EngineHost.Reset();
        Prefabs.Install();
        // The scene's sound manager, with its players.
        var sound = new GameObject("SoundMgr");
        sound.SetActive(false);
        var mgr = sound.AddComponent<SoundMgr>();
        mgr.musicPlayer = sound.AddComponent<AudioSource>();
        mgr.effectPlayer = sound.AddComponent<AudioSource>();
        mgr.effectPlayer2 = sound.AddComponent<AudioSource>();
        sound.SetActive(true);
        var page = (Resources.Load("Prefabs/menu/Input2Page") as GameObject).GetComponent<Input2Page>();
        // The prefab's layout.
        page.rect = new Rect(100, 500, 440, 60);
        page.btnPrev.rect = new Rect(0, 0, 60, 60);
        page.inputPage.rect = new Rect(80, 0, 100, 60);
        page.l_total.rect = new Rect(190, 0, 60, 60);
        page.btnNext.rect = new Rect(260, 0, 60, 60);
        page.btnGo.rect = new Rect(340, 0, 100, 60);
        page.btnPrev.txt = "<";
        page.btnNext.txt = ">";
        page.Init();
        page.btnGo.txt = "Go";
        page.setPages(1, 9);
        page.pageChangedHandler = pages.Add;
        new GameObject("owner").AddComponent<MenuTests.Owner>().ui = page;
        EngineHost.Frame();
        return page;
    }

    static void Run() { while (HostInput.Pending > 0) EngineHost.Frame(); EngineHost.Frame(); }

    [Fact]
    public void TheNextButtonOfThePageControlsTurnsThePage()
    {
        var pages = new List<int>();
        var page = Pager(pages);
        Assert.Equal("/9", GUIRecorder.Find("/9", "Label").Text);
        var next = GUIRecorder.Find(">", "Button");
        Assert.Equal(new Rect(360, 500, 60, 60), next.Rect);

        HostInput.Click(next);
        Run();
        Assert.Equal(new[] { 2 }, pages);
        Assert.Equal("2", page.inputPage.txt);
        Assert.Equal("2", GUIRecorder.Find("2", "TextField").Text);
    }

    [Fact]
    public void APageTypedIntoTheFieldIsWhereGoTakesThePlayer()
    {
        var pages = new List<int>();
        var page = Pager(pages);
        HostInput.Click(GUIRecorder.Find("1", "TextField"));
        Run();
        Assert.True(TouchScreenKeyboard.visible);

        HostInput.Type("\b7x");
        Run();
        Assert.Equal("7", page.inputPage.txt);
        HostInput.Key(KeyCode.Return);
        Run();
        Assert.False(TouchScreenKeyboard.visible);
        Assert.Equal("7", page.inputPage.txt);
        Assert.Empty(pages);

        HostInput.Click(GUIRecorder.Find("Go", "Button"));
        Run();
        Assert.Equal(new[] { 7 }, pages);
    }
}
