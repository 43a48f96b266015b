using Boo.Lang;
using GameHost;
using UnityEngine;
using Xunit;

// The game's GUI objects as the menus load them: from a prefab that the host builds
// (EngineHost.PrefabBuilder = GameHost.Prefabs.Build), drawn each frame by their owner's OnGUI.
[Collection("Engine")]
public class MenuTests
{
    // The owner that draws a GUI object each frame, as MenuMgr's OnGUI draws its menus.
    public class Owner : MonoBehaviour {
        public UIObject ui;
        void OnGUI() => ui.Draw();
    }

    class Calls : ICallable {
        public System.Collections.Generic.List<object[]> calls = new System.Collections.Generic.List<object[]>();
        public object Call(object[] args) { calls.Add(args); return null; }
    }

    [Fact]
    public void APrefabHoldsTheGameClassItNamesWithTheSerializersDefaultsAndItsDrawTakesTheHostsPress()
    {
        EngineHost.Reset();
        Prefabs.Install();
        var prefab = Resources.Load("Prefabs/menu/Slider") as GameObject;
        var slider = prefab.GetComponent<Slider>();
        Assert.NotNull(slider.sliderStyle);
        Assert.NotNull(slider.actRectExtrude);
        Assert.Same(prefab, Resources.Load("Prefabs/menu/Slider"));
        Assert.Null(GameObject.Find("Slider"));
        Assert.Null((Resources.Load("Prefabs/menu/NoSuchMenu") as GameObject).GetComponent<UIObject>());

        var changed = new Calls();
        slider.rect = new Rect(100, 200, 400, 40);
        slider.valueChangedFunc = changed;
        slider.Init(100);
        new GameObject("owner").AddComponent<Owner>().ui = slider;
        EngineHost.Frame();
        Assert.Equal("100", GUIRecorder.Find("", "HorizontalSlider").Value);

        HostInput.Click(200, 220);
        while (HostInput.Pending > 0) EngineHost.Frame();
        Assert.Equal(25L, slider.GetCurValue());
        Assert.Equal(25L, changed.calls[0][0]);
        Assert.Equal("25", GUIRecorder.Find("", "HorizontalSlider").Value);
    }
}
