using UnityEngine;
using Xunit;

// The engine's frame loop running the game's scripts (the engine state is shared: one collection).
[Collection("Engine")]
public class EngineTests
{
    [Fact]
    public void AnEffectRemovesItselfAndTheInstanceMarkerAfterItsTwoSecondLife()
    {
        EngineHost.Reset();
        var effect = new GameObject("effect").AddComponent<EffectLife>();
        var marker = new GameObject("_InstanceObject");
        while (Time.time < 1.9f) EngineHost.Frame();
        Assert.True(effect != null && marker != null);
        while (Time.time < 2.2f) EngineHost.Frame();
        Assert.True(effect == null && marker == null);
        Assert.Null(GameObject.Find("effect"));
    }
}
