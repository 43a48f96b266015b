using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Every menu that MenuMgr's prefab table names, over a new player's main screen, is made from its
// prefab (built by the host) and initialised as MenuMgr loads it before a push (GetMenu).
[Collection("Engine")]
public class MenuLoadTests
{
    // Menus whose class the first commit lacks: one that nothing opens (the alliance buff's detail). Its
    // prefab holds no menu, so MenuMgr cannot load it.
    static readonly string[] Absent = {
        "AllianceBuffDetailPop",
    };

    [Fact]
    public void EveryMenuOfMenuMgrsTableLoadsAndInitialises()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var table = (Hashtable)typeof(MenuMgr).GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MenuMgr.instance);
        Assert.Subset(table.Keys.Cast<string>().ToHashSet(), Absent.ToHashSet());
        EngineHost.RethrowExceptions = true;
        try {
            foreach (string name in table.Keys.Cast<string>().Except(Absent))
                Assert.True(MenuMgr.instance.GetMenu(name) is Menu menu && menu.menuName == name, name);
        } finally {
            EngineHost.RethrowExceptions = false;
        }
    }

    // Menus that draw nothing but their head and close button when pushed with no parameter: the ones whose
    // words and rows all come from their parameter or from data a new player has not (the alliance of a player
    // with no embassy, the events when none runs, a mail, a tile's troops, an event's goals, a level's report,
    // a story, a skill, a gear, a general's boosts, a new city, the sign-up's reward).
    static readonly string[] DrawNothingYet = {
        "AllianceMenu", "EventCenterMenu",
        "AssignGeneralMenu", "CreatNewCity", "EventGoalMenu", "GearPreviewMenu",
        "PVELSInfo", "PVEMarchReport", "SignupPop",
        "SkillInformationMenu", "StoryMenu", "SubEmailDetail", "TileTroopMenu",
    };

    // Each menu that loads, made as a push with no parameter makes it (shown, enabled, its OnPush; one that
    // needs its parameter throws there and stays as its Init and OnPush left it) and drawn by an owner of the
    // test's, draws besides its heads and close button a control or a text with an area inside the screen.
    // The widget-UI menus (KOMNGUIMenu, the panes menu) show widgets, not GUI parts.
    [Fact]
    public void EveryMenuThatLoadsDrawsPartsInsideTheScreen()
    {
        using var game = NewPlayer.OnTheMainScreen();
        var table = (Hashtable)typeof(MenuMgr).GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MenuMgr.instance);
        var blank = new System.Collections.Generic.List<string>();
        foreach (string name in table.Keys.Cast<string>().Except(Absent).OrderBy(n => n)) {
            var menu = (Menu)MenuMgr.instance.GetMenu(name);
            if (menu is KOMNGUIMenu || menu is NGUIMenuPanesMenu) continue;
            menu.SetVisible(true);
            menu.SetDisabled(false);
            try { menu.OnPush(null); } catch (System.Exception) { }
            var owner = new GameObject("owner").AddComponent<MenuTests.Owner>();
            owner.ui = menu;
            game.Frames(2);
            var heads = new System.Collections.Generic.List<Rect>();
            for (var t = menu.GetType(); t != typeof(UIObject); t = t.BaseType)
                heads.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Select(f => f.GetValue(menu)).OfType<MenuHead>().Select(h => h.ScreenRect));
            string close = menu.btnClose?.mystyle.normal.background?.name;
            if (!GUIRecorder.Records.Any(r => r.Owner == nameof(MenuTests.Owner) && r.Rect.width > 0 && r.Rect.height > 0
                    && new Rect(0, 0, 640, 960).Contains(r.Rect.min) && new Rect(0, 0, 641, 961).Contains(r.Rect.max)
                    && (r.Kind == "Label" ? (r.Text ?? "").Any(char.IsLetterOrDigit) : r.Kind != "DrawTexture" && r.Kind != "SliderThumb")
                    && (close == null || r.Background != close) && !heads.Any(h => h.Contains(r.Rect.min) && h.Contains(r.Rect.max - Vector2.one))))
                blank.Add(name);
            Object.Destroy(owner.gameObject);
        }
        Assert.Equal(DrawNothingYet.OrderBy(n => n), blank.OrderBy(n => n));
    }
}
