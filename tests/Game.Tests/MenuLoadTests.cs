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
    // Menus whose class the first commit lacks: the ones that would make server calls the client
    // lacks (the bug report, the wheel game's spins), and two that nothing opens (the alliance
    // buff's detail, the wheel game's prize). Their prefab holds no menu, so MenuMgr cannot load them.
    static readonly string[] Absent = {
        "AllianceBuffDetailPop", "BugsAndIssues", "WheelGameAwardPopMenu", "WheelGameMenu",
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
}
