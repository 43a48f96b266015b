using System;
using System.IO;
using fortress.Map;
using UnityEngine;
using Xunit;

// The player's settings are kept through PlayerPrefs, in a file below the engine's data folder.
[Collection("Engine")]
public class ServicesTests
{
    [Fact]
    public void EffectsTurnedOffHideEffectObjectsAndTheChoiceIsReadBackFromTheSavedFile()
    {
        EngineHost.Reset();
        string home = EngineHost.DataRoot, root = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        EngineHost.DataRoot = root;
        try {
            GfxSwitch.UpdateByServer(true);
            GfxSwitch.SetPlayerPref(false);
            PlayerPrefs.Save();
            var rain = new GameObject("rain");
            var drop = new GameObject("drop");
            drop.transform.parent = rain.transform;
            rain.AddComponent<GfxSwitch>();
            Assert.False(rain.activeSelf);
            Assert.True(GfxSwitch.IsDisabled(drop.transform));

            // Another data folder holds no choice, so the server's flag applies; back home, the file is read.
            EngineHost.DataRoot = root + "-other";
            GfxSwitch.Init();
            Assert.True(GfxSwitch.IsEnabled);
            EngineHost.DataRoot = root;
            GfxSwitch.Init();
            Assert.False(GfxSwitch.IsEnabled);
        } finally {
            EngineHost.DataRoot = home;
            GfxSwitch.Clear();
            Directory.Delete(root, true);
            Directory.Delete(root + "-other", true);
        }
    }
}
