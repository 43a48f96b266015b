using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using fortress.DataClasses.Mount;
using fortress.Views.Jewel;

/// <summary>
/// The gear side of reports: the knights of a war report with their gear, skills and mount, read
/// from its boxContent ("s&lt;side&gt;knight": {knightId, knightName, knightLevel, star, cityId,
/// race, "arms": {"a&lt;i&gt;": arm}, "skills": {"a&lt;i&gt;": {type, lv}}, "mount": {mountId, level,
/// fullDegree}}), the item a report's chest dropped, and what a set of arms gives each kind of
/// troop.
/// </summary>
[Serializable]
public class GearReport
{
	/// <summary>
	/// The troop kind that stands for every troop.
	/// </summary>
	public const int AllTroops = 99;

	[NonSerialized]
	private static GearReport sInstance = new GearReport();

	private Knight self;
	private Knight enemy;
	private MountBatReport selfMount;
	private MountBatReport enemyMount;
	private int itemId;

	public static GearReport Instance()
	{
		return sInstance;
	}

	/// <summary>
	/// Forgets the last report.
	/// </summary>
	public virtual void Init()
	{
		self = null;
		enemy = null;
		selfMount = null;
		enemyMount = null;
		itemId = 0;
	}

	public virtual Knight Self
	{
		get { return self; }
	}

	public virtual Knight Enemy
	{
		get { return enemy; }
	}

	public virtual MountBatReport SelfMount
	{
		get { return selfMount; }
	}

	public virtual MountBatReport EnemyMount
	{
		get { return enemyMount; }
	}

	/// <summary>
	/// The item the report's chest dropped; 0 when none.
	/// </summary>
	public virtual int ItemId
	{
		get { return itemId; }
	}

	public virtual void ParseSelf(HashObject boxContent, int side)
	{
		self = ParseKnight(boxContent, side);
		selfMount = ParseMount(boxContent, side);
	}

	public virtual void ParseEnemy(HashObject boxContent, int side)
	{
		enemy = ParseKnight(boxContent, side);
		enemyMount = ParseMount(boxContent, side);
	}

	private static HashObject KnightData(HashObject boxContent, int side)
	{
		return boxContent == null ? null : boxContent["s" + side + "knight"];
	}

	private static Knight ParseKnight(HashObject boxContent, int side)
	{
		HashObject data = KnightData(boxContent, side);
		if (data == null)
			return null;
		Knight knight = new Knight();
		knight.Parse(data);
		if (data["race"] != null)
			knight.Race = Global.INT32(data["race"]);
		if (data["arms"] != null)
		{
			foreach (object item in Global.GetObjectValues(data["arms"]))
			{
				Arm arm = new Arm();
				arm.Parse(item as HashObject);
				if (arm.IsParseValid())
				{
					arm.KnightID = knight.KnightID;
					knight.SetArm(arm);
				}
			}
		}
		List<ReportSkillInfo> skills = new List<ReportSkillInfo>();
		if (data["skills"] != null)
		{
			foreach (object item in Global.GetObjectValues(data["skills"]))
			{
				HashObject skill = item as HashObject;
				if (skill == null)
					continue;
				ReportSkillInfo info = new ReportSkillInfo();
				info.skillType = Global.INT32(skill["type"]);
				info.skillLV = Global.INT32(skill["lv"]);
				info.generalStar = knight.Degree;
				skills.Add(info);
			}
		}
		knight.SkillList = skills.ToArray();
		return knight;
	}

	private static MountBatReport ParseMount(HashObject boxContent, int side)
	{
		HashObject data = KnightData(boxContent, side);
		if (data == null || data["mount"] == null)
			return null;
		MountBatReport mount = new MountBatReport();
		mount.mountId = Global.INT32(data["mount"]["mountId"]);
		mount.level = Global.INT32(data["mount"]["level"]);
		mount.fullDegree = Global.INT32(data["mount"]["fullDegree"]);
		return mount;
	}

	/// <summary>
	/// The item a report's chest dropped ("dropItems": {"&lt;itemId&gt;": count}): the first with a
	/// count.
	/// </summary>
	public virtual void ParseChest(HashObject data)
	{
		itemId = 0;
		HashObject drops = data == null ? null : data["dropItems"];
		if (drops == null)
			return;
		foreach (object key in Global.GetObjectKeys(drops))
		{
			string name = key as string;
			if (Global.INT32(drops[name]) > 0)
			{
				itemId = Global.INT32(name.TrimStart('i'));
				return;
			}
		}
	}

	/// <summary>
	/// What the arms' working skills give each troop kind (the skill's targets; every troop when
	/// it names none): troop kind to the figures by gear skill type (Constant.GearSkillType, 1 to
	/// 7), as fractions for the percentage skills.
	/// </summary>
	public virtual Dictionary<int, double[]> Calculate(ICollection arms, string name)
	{
		return Calculate(arms, name, false, null, null);
	}

	/// <summary>
	/// The same for a knight (name: its name id), with the jewels in its own arms' sockets (outside
	/// a war report) and the mount it rode.
	/// </summary>
	public virtual Dictionary<int, double[]> Calculate(ICollection arms, string name, bool isWarReport, Knight knight, MountBatReport mount)
	{
		Dictionary<int, double[]> result = new Dictionary<int, double[]>();
		if (arms == null)
			return result;
		GearManager gm = GearManager.Instance();
		foreach (object item in arms)
		{
			Arm arm = item as Arm;
			if (arm == null)
				continue;
			foreach (KeyValuePair<int, ArmSkill> pair in arm.Skills)
			{
				ArmSkill skill = pair.Value;
				if (!gm.IsReadyForMount(arm, skill))
					continue;
				int value = GearSkillGDS.instance().GetLevelData(skill.ID, arm.SkillLevel);
				if (skill.Stone != Constant.Gear.InValidStoneID)
					value += Math.Max(0, GearSkillGDS.instance().GetStoneData(skill.ID, skill.Stone));
				double figure = gm.IsPercent(skill.ID) ? value / 10000.0 : value;
				int[] targets = gm.GetTargets(skill);
				if (targets.Length == 0)
					targets = new int[] { AllTroops };
				foreach (int target in targets)
					Add(result, target, gm.GetSkillType(skill), figure);
			}
			if (!isWarReport)
			{
				foreach (int jewel in fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets(arm.PlayerID))
				{
					if (!JewelCommonLogic.IsJewelSocketEmbeded(jewel))
						continue;
					fortress.Models.Jewel.JewelEffect effect = JewelCommonLogic.GetJewelEffectByWeaponType((Constant.GearType)arm.Category, jewel);
					if (effect != null)
						Add(result, AllTroops, effect.effectType, effect.effectType == Constant.GearSkillType.TroopLimit ? effect.value : effect.value / 10000.0);
				}
			}
		}
		if (mount != null && mount.fullDegree > 0)
		{
			MountGDS.ItemMountGDS gds = MountGDS.Instance.GetMountGDS(mount.mountId, mount.level);
			if (gds != null)
			{
				Add(result, AllTroops, Constant.GearSkillType.Attack, gds.attack / 100.0);
				Add(result, AllTroops, Constant.GearSkillType.Life, gds.life / 100.0);
				Add(result, AllTroops, Constant.GearSkillType.Speed, gds.speed / 100.0);
				Add(result, AllTroops, Constant.GearSkillType.Load, gds.load / 100.0);
			}
		}
		return result;
	}

	private static void Add(Dictionary<int, double[]> result, int troop, int type, double value)
	{
		if (type < Constant.GearSkillType.Attack || type > Constant.GearSkillType.DeLife)
			return;
		double[] figures;
		if (!result.TryGetValue(troop, out figures))
		{
			figures = new double[Constant.GearSkillType.DeLife + 1];
			result[troop] = figures;
		}
		figures[type] += value;
	}

	/// <summary>
	/// Calculate's figures as the troop tables show them (the troop limit has no column).
	/// </summary>
	public virtual Dictionary<int, GearTroopItemData> Format(Dictionary<int, double[]> figures)
	{
		if (figures == null)
			return null;
		Dictionary<int, GearTroopItemData> result = new Dictionary<int, GearTroopItemData>();
		foreach (KeyValuePair<int, double[]> pair in figures)
		{
			GearTroopItemData data = new GearTroopItemData(pair.Key);
			data.attack = pair.Value[Constant.GearSkillType.Attack];
			data.life = pair.Value[Constant.GearSkillType.Life];
			data.speed = pair.Value[Constant.GearSkillType.Speed];
			data.load = pair.Value[Constant.GearSkillType.Load];
			data.deattack = pair.Value[Constant.GearSkillType.DeAttack];
			data.delife = pair.Value[Constant.GearSkillType.DeLife];
			result[pair.Key] = data;
		}
		return result;
	}

	/// <summary>
	/// One side against the other: its buffs less what the other's debuffs take from them, and its
	/// own debuffs on the other.
	/// </summary>
	public virtual Dictionary<int, GearTroopItemData> Minus(Dictionary<int, GearTroopItemData> mine, Dictionary<int, GearTroopItemData> other)
	{
		Dictionary<int, GearTroopItemData> result = new Dictionary<int, GearTroopItemData>();
		if (mine != null)
		{
			foreach (KeyValuePair<int, GearTroopItemData> pair in mine)
			{
				GearTroopItemData data = new GearTroopItemData(pair.Key);
				data.attack = pair.Value.attack;
				data.life = pair.Value.life;
				data.speed = pair.Value.speed;
				data.load = pair.Value.load;
				data.deattack = pair.Value.deattack;
				data.delife = pair.Value.delife;
				result[pair.Key] = data;
			}
		}
		if (other != null)
		{
			foreach (KeyValuePair<int, GearTroopItemData> pair in other)
			{
				GearTroopItemData data;
				if (!result.TryGetValue(pair.Key, out data))
				{
					data = new GearTroopItemData(pair.Key);
					result[pair.Key] = data;
				}
				data.attack -= pair.Value.deattack;
				data.life -= pair.Value.delife;
			}
		}
		return result;
	}

	/// <summary>
	/// Nothing for every troop.
	/// </summary>
	public virtual Dictionary<int, GearTroopItemData> GetZeroData()
	{
		Dictionary<int, GearTroopItemData> result = new Dictionary<int, GearTroopItemData>();
		result[AllTroops] = new GearTroopItemData(AllTroops);
		return result;
	}
}
