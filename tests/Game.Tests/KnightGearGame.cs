using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// A new player past the tutorials on the city screen, with the server stand-in behind it, for the knight
// and gear tests. The operator's part (what the player is given) goes into the server's state
// (Server.Edit): first the buildings of these jobs (the knights' hall, blacksmith, stables, academy), a
// skilled sword, two swords and a shield, an experience book, four jewels, two mounts and a war horse, souls, troops and gems,
// which the game reads again at its restart; later gifts of a test the client learns by its own requests
// (the gear list, the jewel list, the mounts), or, for items that only the seed carries, by its own item
// count (MyItems), as after a purchase.
public sealed class KnightGearGame : IDisposable {
    public readonly Game Game;

    // The gear kinds of the shipped gear table: a sword (category 1) with attack by star level, a shield and
    // a sword with two skills: AttackSkill (+10% attack at skill level 1, +15% at 2, for troops 1 and 2)
    // in slot 0 and LifeSkill (+5% life, every troop) in slot 1.
    public const int Sword = 1101, SkilledSword = 1102, Shield = 1401, AttackSkill = 9101, LifeSkill = 9102, ExperienceBook = 361;
    public static readonly int[] SwordAttack = { 10, 20, 30, 40 };

    // The shipped jewel table: kind 1 at levels 1 to 3 (three of a level make one of the next; taking
    // one out of a socket costs a rune). The gear level-up table: the sword from level 1 takes 2 of
    // item 3801 and always succeeds.
    public static readonly int[] Jewels = { 4501, 4502, 4503 };
    public const int JewelsPerCombine = 3, RunesPerRemove = 1;
    public const int LevelUpItem = 3801;

    public KnightGearGame() {
        Game = NewPlayer.OnTheMainScreen();
        // An exception in the game's code fails the test that caused it.
        EngineHost.RethrowExceptions = true;
        EditPlayer(p => {
            JsonObject seed = p["seed"].AsObject(), city = GameServer.KnightsSeed.Obj(GameServer.KnightsSeed.Obj(seed, "buildings"), "city" + CityId);
            foreach (var (slot, type) in new[] { (8, 7), (9, 15), (10, 17), (2, 11) })
                city["pos" + slot] = new JsonObject { ["a0"] = type.ToString(), ["a1"] = "1", ["a2"] = slot.ToString(), ["a3"] = 100 + slot };
            foreach (int kind in new[] { SkilledSword, Sword, Sword, Shield }) GameServer.Gear.AddArm(p, kind);
            GameServer.KnightsSeed.AddItems(seed, ExperienceBook, 1);
            GameServer.KnightsSeed.AddItems(seed, Jewels[0], 4);
            JsonObject mounts = GameServer.KnightsSeed.Obj(p, "mounts");
            mounts["souls"] = 5;
            for (int i = 0; i < 3; i++) {
                int uid = GameServer.KnightsSeed.NextId(p, "mount");
                GameServer.KnightsSeed.Obj(mounts, "list")[uid.ToString()] = new JsonObject {
                    ["mountId"] = uid, ["mountTypeId"] = i < 2 ? MountKind : WarHorse, ["lv"] = 1, ["exp"] = 0, ["knightId"] = 0, ["energyTime"] = new JsonObject { ["a0"] = 0 },
                };
            }
            GameServer.KnightsSeed.Obj(seed, "units")["city" + CityId] = new JsonObject { ["unt2"] = 50 };
            GameServer.City.SetGems(seed, 100, 0);
        });
        NewPlayer.Restart(Game);
        Assert.True(Game.RunUntil(() => GameMain.instance()?.getSeed() != null, 3000));
        Game.RunUntilIdle(3000, 200);
        CityJobTests.Home(Game);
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
    // its three hunger stages (100 to 80, 80 to 50, 50 to 0) lasts 8 hours. The war horse (a rare one) costs 15.
    public const int MountKind = 4401, WarHorse = 4402;

    public void Dispose() {
        EngineHost.RethrowExceptions = false;
        Game.Dispose();
    }
}
