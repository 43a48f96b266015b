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

    // The gear kinds of the gear table the tests load: a sword (category 1) with attack by star level,
    // and a sword with two skills: AttackSkill (+10% attack at skill level 1, +15% at 2, for troops 1
    // and 2) in slot 0 and LifeSkill (+5% life, every troop) in slot 1.
    public const int Sword = 1101, SkilledSword = 1102, AttackSkill = 9101, LifeSkill = 9102;
    public static readonly int[] SwordAttack = { 10, 20, 30, 40 };

    // The jewel table: kind 1 at levels 1 to 3 (four of a level make one of the next; taking one out
    // of a socket costs 2 runes or 10 gems).
    public static readonly int[] Jewels = { 4201, 4202, 4203 };
    public const int JewelsPerCombine = 4, RunesPerRemove = 2;
    // The gear level-up table: the sword from level 1 takes 2 of item 3801 and always succeeds, from
    // level 2 it takes 3 and always fails.
    public const int LevelUpItem = 3801;

    public KnightGearGame() {
        // The game-data tables the server serves (and its rules read), beside its state.
        string folder = Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(Path.Combine(folder, "gds"));
        var jewels = new JsonObject();
        for (int lv = 1; lv <= Jewels.Length; lv++)
            jewels[Jewels[lv - 1].ToString()] = new JsonObject {
                ["itemId"] = Jewels[lv - 1], ["icon"] = "jewel" + lv, ["typeId"] = 1, ["level"] = lv, ["might"] = 10 * lv,
                ["combine_cnt"] = JewelsPerCombine, ["rune_cnt"] = RunesPerRemove, ["remove_gem"] = 10, ["e1"] = "1_" + 5 * lv,
            };
        Table(folder, "jewel", jewels);
        Table(folder, "gearEnhance", new JsonObject { [Sword.ToString()] = new JsonObject {
            ["1"] = new JsonObject { ["baseItem"] = LevelUpItem, ["baseNum"] = 2, ["baseRate"] = 10000, ["successMight"] = 5, ["failMight"] = 1 },
            ["2"] = new JsonObject { ["baseItem"] = LevelUpItem, ["baseNum"] = 3, ["baseRate"] = 0, ["successMight"] = 7, ["failMight"] = 2 },
        } });
        // An exception in the game's code fails the test that caused it.
        EngineHost.RethrowExceptions = true;
        Game = Game.Start(folder);
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("DwarfBoxColliderListener")));
        Game.RunUntilIdle(600, 60);
        Assert.True(Game.Click("DwarfBoxColliderListener"));
        Game.RunUntilIdle(600, 60);
        Assert.True(Game.Click("ConfirmButton"));
        Assert.True(Game.RunUntil(() => GameMain.instance() != null && GameMain.instance().getSeed() != null, 5000));
        Game.RunUntilIdle(2000, 30);
        LoadGearTable((Sword, 1, fortress.Constant.ArmType.Sword, new int[0], SwordAttack),
            (SkilledSword, 3, fortress.Constant.ArmType.Sword, new[] { AttackSkill, LifeSkill }, SwordAttack));
        LoadGearSkillTable((AttackSkill, fortress.Constant.GearSkillType.Attack, "1,2", new[] { 1000, 1500 }),
            (LifeSkill, fortress.Constant.GearSkillType.Life, "", new[] { 500, 600 }));
        LoadMountTable();
    }

    static void Table(string folder, string name, JsonObject data) =>
        File.WriteAllText(Path.Combine(folder, "gds", name + ".json"), new JsonObject { ["ver"] = 1, ["data"] = data }.ToJsonString());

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

    /// <summary>The gear table (game data in CSV, which the server stand-in does not serve), saved as
    /// the client saves a downloaded one: per kind its icon, rarity, category, requirement, skills
    /// (columns 7 to 10; 20000000 none) and per star level L attack, life, troops, load, speed,
    /// experience and might (columns 15 + 7L to 21 + 7L).</summary>
    public static void LoadGearTable(params (int id, int rare, int category, int[] skills, int[] attackByStar)[] kinds) {
        var csv = new System.Text.StringBuilder("id" + string.Concat(Enumerable.Range(0, 50).Select(c => ",c" + c)) + "\n");
        foreach (var k in kinds) {
            var cells = Enumerable.Repeat("0", 50).ToArray();
            cells[0] = "icon" + k.id;
            cells[1] = k.rare.ToString();
            cells[2] = k.category.ToString();
            for (int i = 0; i < 4; i++) cells[7 + i] = (i < k.skills.Length ? k.skills[i] : 20000000).ToString();
            for (int l = 0; l < k.attackByStar.Length; l++) {
                cells[15 + 7 * l] = k.attackByStar[l].ToString();
                cells[16 + 7 * l] = (k.attackByStar[l] * 2).ToString();
                cells[20 + 7 * l] = "100";
            }
            csv.Append(k.id).Append(',').Append(string.Join(",", cells)).Append('\n');
        }
        GearGDS.instance().SetGearData(System.Text.Encoding.UTF8.GetBytes(csv.ToString()), true, false);
    }

    /// <summary>The gear skill table (CSV), saved as the client saves a downloaded one: per skill its
    /// type, the troops it works on, colour, rarity, icons, whether it is a percentage (in
    /// ten-thousandths) and its figure at each skill level.</summary>
    public static void LoadGearSkillTable(params (int id, int type, string targets, int[] byLevel)[] skills) {
        var csv = new System.Text.StringBuilder("id,type,target,color,rare,icon,iconLevel,iconTarget,percent,l1,l2\n");
        foreach (var k in skills)
            csv.Append(string.Join(",", k.id, k.type, "\"" + k.targets + "\"", 1, 1, "skill" + k.type, "level", "target", 1, string.Join(",", k.byLevel))).Append('\n');
        GearSkillGDS.instance().SetGearData(System.Text.Encoding.UTF8.GetBytes(csv.ToString()), true, false);
    }

    // The mount kind of the mount table: level 1 costs 10 souls to feed from hungry, and each of its
    // three hunger stages (100 to 80, 80 to 50, 50 to 0) lasts 8 hours.
    public const int MountKind = 5001;

    /// <summary>The mount table (CSV too), saved as the client saves a downloaded one.</summary>
    public static void LoadMountTable() {
        string header = string.Join(",", Enumerable.Range(0, 22).Select(c => "c" + c));
        string row = string.Join(",", MountKind, "mount1", 1, "1_1", 0, 0, 0, 1, 100, 100, 100, 100, 10, 0, 0, 50, 100, 10, 28800, 20, 30, 50);
        fortress.MountGDS.Instance.SaveDataToLocal(System.Text.Encoding.UTF8.GetBytes(header + "\n" + row + "\n"), true, false);
    }

    public void Dispose() {
        EngineHost.RethrowExceptions = false;
        Game.Dispose();
    }
}
