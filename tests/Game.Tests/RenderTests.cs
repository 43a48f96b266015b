/*
 * Checks that ResetParticles on a parent object restarts a child particle system that has played
 * out. A one-second non-looping effect has stopped by 1.2 seconds. PlayAfterReset then starts it
 * again at time zero, and it plays through its second once more.
 */
using fortress.Views.Common;
using UnityEngine;
using Xunit;

// Scene-side engine state (particle systems, ...) driven by the game's scripts over the frame loop.
[Collection("Engine")]
public class RenderTests
{
    [Fact]
    public void AFinishedOneShotEffectPlaysAgainFromTheStartAfterPlayAfterReset()
    {
        EngineHost.Reset();
        var effect = new GameObject("effect");
        var sparks = new GameObject("sparks").AddComponent<ParticleSystem>();
        sparks.transform.parent = effect.transform;
        sparks.loop = false;
        sparks.duration = 1f;
        var reset = effect.AddComponent<ResetParticles>();

        sparks.Play();
        while (Time.time < 1.2f) EngineHost.Frame();
        Assert.False(sparks.isPlaying);

        reset.PlayAfterReset();
        Assert.True(sparks.isPlaying);
        Assert.Equal(0f, sparks.time);
        // The restart moment anchors the next checks: still playing half a second later, stopped
        // just past one second.
        float restart = Time.time;
        while (Time.time < restart + 0.5f) EngineHost.Frame();
        Assert.True(sparks.isPlaying);
        while (Time.time < restart + 1.1f) EngineHost.Frame();
        Assert.True(sparks.isStopped);
    }
}
