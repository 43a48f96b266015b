/*
 * Checks the long-press and slide gestures against touches queued through HostInput. The small
 * ICallable classes record what each callback was given, and the MonoBehaviour owners call the
 * gesture's Update on every engine frame, so each EngineHost.Frame advances it. The shared engine
 * state is reset first in each test.
 */
using System.Linq;
using Boo.Lang;
using UnityEngine;
using Xunit;

// The game's input code on the engine's GUI events, driven by the host's injected touches.
[Collection("Engine")]
public class GuiTests
{
    /// <summary>
    /// Counts calls and keeps the last call's second argument, read as a double; the long-press
    /// test checks it against the 0.5 span.
    /// </summary>
    class Calls : ICallable {
        public int count; public double lastTime;
        public object Call(object[] args) { count++; lastTime = (double)args[1]; return null; }
    }
    class Owner : MonoBehaviour {
        public LongPressGesture gesture;
        void Update() => gesture.Update();
    }
    // What a slide's callback was told of the distance slid, and how far the finger had really gone.
    class Slid : ICallable {
        public System.Collections.Generic.List<(float told, float real)> calls = new System.Collections.Generic.List<(float, float)>();
        /// <summary>
        /// The real distance is measured from x 150, where the slide test presses, so a press
        /// elsewhere would make the pair differ.
        /// </summary>
        public object Call(object[] args) { calls.Add((((SlideGesture.Data)args[1]).S.x, Input.mousePosition.x - 150)); return null; }
    }
    class SlideOwner : MonoBehaviour {
        public SlideGesture gesture;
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

        // A click releases before the 0.5 span, so neither callback fires.
        HostInput.Click(150, 150);
        while (HostInput.Pending > 0) EngineHost.Frame();
        Assert.Equal(0, press.count + release.count);

        HostInput.Press(150, 150);
        // Twenty frames outlast the span, yet the long press must fire only once.
        for (int i = 0; i < 20; i++) EngineHost.Frame();
        Assert.Equal(1, press.count);
        Assert.True(move.count > 1);
        HostInput.Release();
        EngineHost.Frame();
        Assert.Equal(1, release.count);
        Assert.True(release.lastTime >= 0.5);

        // (10,10) lies outside the area, which runs from (100,100) to (300,300), so no second long
        // press comes.
        HostInput.Press(10, 10);
        for (int i = 0; i < 20; i++) EngineHost.Frame();
        Assert.Equal(1, press.count);
    }

    [Fact]
    public void ASlidesPressAndMovesAreToldTheDistanceOfTheirOwnMove()
    {
        EngineHost.Reset();
        var press = new Slid(); var move = new Slid();
        var slide = new SlideGesture();
        slide.Init();
        slide.OnSlidePress = press; slide.OnSlide = move;
        new GameObject("owner").AddComponent<SlideOwner>().gesture = slide;
        EngineHost.Frame();

        HostInput.Press(150, 300);
        foreach (float x in new[] { 170f, 200f, 240f, 290f }) HostInput.Move(x, 300);
        HostInput.Release();
        while (HostInput.Pending > 0) EngineHost.Frame();
        Assert.Single(press.calls);
        Assert.NotEmpty(move.calls);
        foreach (var (told, real) in press.calls.Concat(move.calls)) Assert.Equal(real, told);
    }
}
