using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// A new player booted through the prelude (race choice) to the seed loaded into GameMain, with the
// server stand-in behind it, for the knight and gear tests. The operator's part (what the player is
// given: arms, items, mounts) goes into the server's state (Server.Edit); the client then learns it by
// its own requests (the gear list, the jewel list, the mounts), or, for items that only the seed
// carries, by its own item count (MyItems), as after a purchase.
public sealed class KnightGearGame : IDisposable {
    public readonly Game Game;

    // The gear kinds of the shipped gear table: a sword (category 1) with attack by star level, and a
    // sword with two skills: AttackSkill (+10% attack at skill level 1, +15% at 2, for troops 1 and 2)
    // in slot 0 and LifeSkill (+5% life, every troop) in slot 1.
    public const int Sword = 1101, SkilledSword = 1102, AttackSkill = 9101, LifeSkill = 9102;
    public static readonly int[] SwordAttack = { 10, 20, 30, 40 };

    // The shipped jewel table: kind 1 at levels 1 to 3 (three of a level make one of the next; taking
    // one out of a socket costs a rune). The gear level-up table: the sword from level 1 takes 2 of
    // item 3801 and always succeeds.
    public static readonly int[] Jewels = { 4501, 4502, 4503 };
    public const int JewelsPerCombine = 3, RunesPerRemove = 1;
    public const int LevelUpItem = 3801;

    public KnightGearGame() {
        // An exception in the game's code fails the test that caused it.
        EngineHost.RethrowExceptions = true;
        Game = Game.Start();
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("DwarfBoxColliderListener")));
        Game.RunUntilIdle(600, 60);
        Assert.True(Game.Click("DwarfBoxColliderListener"));
        Game.RunUntilIdle(600, 60);
        Assert.True(Game.Click("ConfirmButton"));
        Assert.True(Game.RunUntil(() => GameMain.instance() != null && GameMain.instance().getSeed() != null, 5000));
        Game.RunUntilIdle(2000, 30);
    }

    public HashObject Seed => GameMain.instance().getSeed();
    public int CityId => GameMain.instance().getCurCityId();
    public string Tvuid => Datas.instance().tvuid().ToString();

    /// <summary>Runs frames until the request started by start calls its done (the callback it was given).</summary>
    public void Await(Action<Action> start) {
        bool done = false;
        start(() => done = true);
        Assert.True(Game.RunUntil(() => done, 600), "no answer");
    }

    /// <summary>An operator's change of the server's state (what every player sees, as the museum).</summary>
    public void EditState(Action<JsonObject> change) => Game.Server.Edit(change);

    /// <summary>An operator's change of the player's state on the server.</summary>
    public void EditPlayer(Action<JsonObject> change) => Game.Server.Edit(state => change(state["players"][Tvuid].AsObject()));

    /// <summary>The player's state on the server, as it is now.</summary>
    public JsonObject ServerPlayer() {
        JsonObject copy = null;
        Game.Server.Edit(state => copy = state["players"][Tvuid].DeepClone().AsObject());
        return copy;
    }

    /// <summary>The player gets count of the item: the server's seed and the client's count.</summary>
    public void GiveItem(int itemId, int count) {
        EditPlayer(p => GameServer.KnightsSeed.AddItems(p["seed"].AsObject(), itemId, count));
        MyItems.instance().AddItem(itemId, count);
    }

    /// <summary>New arms of the kinds on the server; the client reads them with its gear list.</summary>
    public int[] GiveArms(params int[] gdsIds) => GiveArms(null, gdsIds);

    /// <summary>The same, each arm changed as given (its stars, its knight) before the client reads it.</summary>
    public int[] GiveArms(Action<JsonObject> change, params int[] gdsIds) {
        var ids = new int[gdsIds.Length];
        EditPlayer(p => {
            for (int i = 0; i < gdsIds.Length; i++) {
                JsonObject arm = GameServer.Gear.AddArm(p, gdsIds[i]);
                change?.Invoke(arm);
                ids[i] = (int)GameServer.KnightsSeed.Num(arm["uniqId"]);
            }
        });
        int before = GearManager.Instance().GearWeaponry.GetArms().Count;
        GearNet.Instance().knightGearList();
        Assert.True(Game.RunUntil(() => ids.All(id => GearManager.Instance().GearWeaponry.GetArm(id) != null), 600), "the gear list did not bring the arms");
        return ids;
    }

    // A mount kind of the shipped mount table: level 1 costs 10 souls to feed from hungry, and each of
    // its three hunger stages (100 to 80, 80 to 50, 50 to 0) lasts 8 hours.
    public const int MountKind = 4401;

    public void Dispose() {
        EngineHost.RethrowExceptions = false;
        Game.Dispose();
    }
}
