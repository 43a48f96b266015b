/*
 * Drives a LongPressGesture through engine frames with host-injected mouse input. An Owner
 * component calls the gesture's Update each frame, and Calls counts how often each handler runs
 * and keeps the second argument of its last call. A short click fires nothing, a held press inside
 * the area fires once and its release reports at least the span, and a press outside the area
 * fires nothing.
 */
using Boo.Lang;
using UnityEngine;
using Xunit;

// The game's input code on the engine's GUI events, driven by the host's injected touches.
[Collection("Engine")]
public class GuiTests
{
    class Calls : ICallable {
        public int count; public double lastTime;
        /// <summary>
        /// The second argument must be a boxed double, or the cast throws.
        /// </summary>
        public object Call(object[] args) { count++; lastTime = (double)args[1]; return null; }
    }
    class Owner : MonoBehaviour {
        public LongPressGesture gesture;
        void Update() => gesture.Update();
    }

    [Fact]
    public void AHeldPressInTheAreaFiresTheLongPressOnceAndItsReleaseOnMouseUp()
    {
        EngineHost.Reset();
        var press = new Calls(); var release = new Calls(); var move = new Calls();
        var g = new LongPressGesture { area = new Rect(100, 100, 200, 200), timeSpan = 0.5, OnLongPress = press, OnLongPressRelease = release, OnMove = move, Enable = true };
        g.Init();
        new GameObject("owner").AddComponent<Owner>().gesture = g;
        EngineHost.Frame();

        HostInput.Click(150, 150);
        while (HostInput.Pending > 0) EngineHost.Frame();
        Assert.Equal(0, press.count + release.count);

        HostInput.Press(150, 150);
        // Twenty frames outlast the 0.5 second span, yet the press handler must run only once.
        for (int i = 0; i < 20; i++) EngineHost.Frame();
        Assert.Equal(1, press.count);
        Assert.True(move.count > 1);
        HostInput.Release();
        EngineHost.Frame();
        Assert.Equal(1, release.count);
        Assert.True(release.lastTime >= 0.5);

        // (10,10) lies outside the area, which spans 100 to 300 on both axes.
        HostInput.Press(10, 10);
        for (int i = 0; i < 20; i++) EngineHost.Frame();
        Assert.Equal(1, press.count);
    }
}
