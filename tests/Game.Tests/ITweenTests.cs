/*
 * Slides a UIWidget pane right with UiTweenMoveRect over 0.3 seconds. It checks the pane between
 * its start and end after one frame, and after the end it checks that the pane is hidden, back at
 * its start x and passed to the callback.
 */
using UnityEngine;
using Xunit;

// The game's sliding panes, moved by the iTween script on the engine's frames.
[Collection("Engine")]
public class ITweenTests
{
    [Fact]
    public void APaneSlidesOutOneRootWidthThenHidesAtHomeAndReports()
    {
        EngineHost.Reset();
        var go = new GameObject("pane");
        go.AddComponent<UIWidget>();
        go.transform.localPosition = new Vector3(10f, 0f, 0f);
        var pane = go.AddComponent<UiTweenMoveRect>();
        pane.RootWidth = 1280f;
        UiTweenMoveRect finished = null;
        pane.MoveRightOut(p => finished = p, 0.3f);

        EngineHost.Frame();
        // After one frame, x must lie strictly between the start of 10 and the end of 10 + 1280 =
        // 1290.
        Assert.InRange(go.transform.localPosition.x, 11f, 1289f);
        Assert.True(go.activeSelf);
        while (Time.time < 0.4f) EngineHost.Frame();
        Assert.Same(pane, finished);
        Assert.False(go.activeSelf);
        Assert.Equal(10f, go.transform.localPosition.x);
    }
}
