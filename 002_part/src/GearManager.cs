using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using fortress;

/// <summary>
/// The gear system's data: the player's knights and arms, the gear box, and the figures of arms,
/// skills and knights read from the gear data (GearGDS, GearSkillGDS) at an arm's levels.
/// </summary>
[Serializable]
public class GearManager
{
	/// <summary>
	/// Arms of this rarity or more ask for a confirmation before they are sold or fed (the gear
	/// list's "rareNotice").
	/// </summary>
	public static int RareNotice;

	/// <summary>
	/// The slots each level of the gear box adds.
	/// </summary>
	public const int StorageSlotsPerLevel = 5;

	[NonSerialized]
	private static GearManager sInstance = new GearManager();

	private Knights knights;
	private Weaponry weaponry;
	private int levelTip;
	private int rareTotal;
	private int storageLevel;
	private int storageByBuilding;

	public static GearManager Instance()
	{
		return sInstance;
	}

	public GearManager()
	{
		knights = new Knights();
		weaponry = new Weaponry();
	}

	public virtual Knights GearKnights
	{
		get { return knights; }
	}

	public virtual Weaponry GearWeaponry
	{
		get { return weaponry; }
	}

	/// <summary>
	/// Feeding an arm that has this many stars or more asks for a confirmation.
	/// </summary>
	public virtual int LevelTip
	{
		get { return levelTip; }
	}

	/// <summary>
	/// Feeding an arm whose total rarity (its own and its skills') reaches this asks for a
	/// confirmation.
	/// </summary>
	public virtual int RareTotal
	{
		get { return rareTotal; }
	}

	/// <summary>
	/// Reads the gear list's settings and gear box ("levelTip", "rareTotal", "storage": {"level",
	/// "building"}).
	/// </summary>
	public virtual void ParseSettings(HashObject data)
	{
		levelTip = Global.INT32(data["levelTip"]);
		rareTotal = Global.INT32(data["rareTotal"]);
		if (data["storage"] != null)
			ParseStorage(data["storage"]);
	}

	private void ParseStorage(HashObject storage)
	{
		storageLevel = Global.INT32(storage["level"]);
		storageByBuilding = Global.INT32(storage["building"]);
	}

	/// <summary>
	/// The seed's gear box ("gearStorage"), when it has one.
	/// </summary>
	public virtual void UpdateBySeed(HashObject seed)
	{
		if (seed != null && seed["gearStorage"] != null)
			ParseStorage(seed["gearStorage"]);
	}

	/// <summary>
	/// How many arms the player can keep: the blacksmith's slots and those of the gear box levels.
	/// </summary>
	public virtual int GetStorageCount()
	{
		return storageByBuilding + storageLevel * StorageSlotsPerLevel;
	}

	public virtual int GetStorageCountByBuilding()
	{
		return storageByBuilding;
	}

	/// <summary>
	/// The gear box reached this level.
	/// </summary>
	public virtual void UpdateStorage(int level)
	{
		storageLevel = level;
	}

	/// <summary>
	/// Asks the server again for the gear box, whose slots follow the blacksmith's level.
	/// </summary>
	public virtual void UpdateStorageByBuilding()
	{
		UnityNet.reqWWW("gearBox.php", new Boo.Lang.Hash { { "_ac", "info" } }, new Action<HashObject>(delegate(HashObject result)
		{
			if (result["data"] != null)
				ParseStorage(result["data"]);
		}), null);
	}

	public virtual bool HasEnoughGearStorage()
	{
		return weaponry.GetArms().Count < GetStorageCount();
	}

	// ---- equipping ----

	/// <summary>
	/// The knight wears the arm in the slot of its category. The change reaches the server with the
	/// knights' next saves (GearNet.KnightGearSave).
	/// </summary>
	public virtual void PutArm(Arm arm, int knightId)
	{
		PutArm(arm, knights.GetKnight(knightId));
	}

	public virtual void PutArm(Arm arm, Knight knight)
	{
		if (arm == null || knight == null)
			return;
		// The arm leaves a knight that wore it, and the arm it replaces is worn by nobody.
		if (arm.KnightID != 0 && arm.KnightID != knight.KnightID)
		{
			Knight previous = knights.GetKnight(arm.KnightID);
			if (previous != null)
				previous.RemoveArm(arm);
		}
		Arm replaced = knight.GetArm(arm.Category);
		if (replaced != null && replaced != arm)
			replaced.KnightID = 0;
		knight.SetArm(arm);
		arm.KnightID = knight.KnightID;
	}

	/// <summary>
	/// Takes the arm off the knight.
	/// </summary>
	public virtual void RemoveArm(Arm arm, int knightId)
	{
		if (arm == null)
			return;
		Knight knight = knights.GetKnight(knightId);
		if (knight != null)
			knight.RemoveArm(arm);
		arm.KnightID = 0;
	}

	/// <summary>
	/// A knight can wear an arm of a valid category once its level reaches the arm's requirement.
	/// </summary>
	public virtual bool CanPutArm(Arm arm, Knight knight)
	{
		if (arm == null || knight == null || !arm.IsValidCategory())
			return false;
		return knight.Level >= GetArmReqLevel(arm);
	}

	public virtual int GetArmReqLevel(Arm arm)
	{
		return Global.INT32(GearGDS.instance().GetReq(arm.GDSID));
	}

	// ---- arms' figures ----

	public virtual string GetArmName(Arm arm)
	{
		return GearGDS.instance().GetGearName(arm.GDSID);
	}

	public virtual string GetImageName(Arm arm)
	{
		return GearGDS.instance().GetPic(arm.GDSID);
	}

	/// <summary>
	/// The frame of an arm's icon, by rarity; the pressed one ends in "_down".
	/// </summary>
	public virtual string GetBackgroundName(Arm arm)
	{
		return "gear_frame_" + arm.Rare;
	}

	public virtual string GetBackgroundActiveName(Arm arm)
	{
		return GetBackgroundName(arm) + "_down";
	}

	public virtual int GetArmAttack(int gdsId, int starLevel)
	{
		return GearGDS.instance().GetAttack(gdsId, starLevel);
	}

	public virtual int GetArmLife(int gdsId, int starLevel)
	{
		return GearGDS.instance().GetLife(gdsId, starLevel);
	}

	public virtual int GetArmTroop(int gdsId, int starLevel)
	{
		return GearGDS.instance().GetTroop(gdsId, starLevel);
	}

	public virtual int GetArmMight(int gdsId, int starLevel)
	{
		return GearGDS.instance().GetMight(gdsId, starLevel);
	}

	/// <summary>
	/// The experience the arm's star starLevel takes.
	/// </summary>
	public virtual int GetArmExperence(int gdsId, int starLevel)
	{
		return GearGDS.instance().GetExperence(gdsId, starLevel);
	}

	public virtual int GetSkillCount(Arm arm)
	{
		return arm.SkillCount;
	}

	public virtual int GetPureArmRare(int gdsId)
	{
		return GearGDS.instance().GetRare(gdsId);
	}

	/// <summary>
	/// The rarities of the arm's skills added up.
	/// </summary>
	public virtual int GetTotalSkillRare(Arm arm)
	{
		int total = 0;
		foreach (KeyValuePair<int, ArmSkill> pair in arm.Skills)
		{
			if (pair.Value != null && pair.Value.ID != Constant.Gear.NullSkillID)
				total += GearSkillGDS.instance().GetRare(pair.Value.ID);
		}
		return total;
	}

	public virtual int GetTotalArmRare(Arm arm)
	{
		return GetPureArmRare(arm.GDSID) + GetTotalSkillRare(arm);
	}

	/// <summary>
	/// Attack, life and troop of the arm less those of the worn one (an empty slot counts as
	/// nothing worn).
	/// </summary>
	public virtual double[] CompareArm(Arm worn, Arm arm)
	{
		if (arm == null)
			return null;
		double[] result = new double[3];
		result[0] = GetArmAttack(arm.GDSID, arm.StarLevel);
		result[1] = GetArmLife(arm.GDSID, arm.StarLevel);
		result[2] = GetArmTroop(arm.GDSID, arm.StarLevel);
		if (worn != null)
		{
			result[0] -= GetArmAttack(worn.GDSID, worn.StarLevel);
			result[1] -= GetArmLife(worn.GDSID, worn.StarLevel);
			result[2] -= GetArmTroop(worn.GDSID, worn.StarLevel);
		}
		return result;
	}

	/// <summary>
	/// Slot by slot, the arm's skill figure less the worn arm's one.
	/// </summary>
	public virtual double[] CompareSkill(Arm worn, Arm arm)
	{
		if (arm == null)
			return null;
		double[] result = new double[Constant.Gear.ArmSkillNumber];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = GetSkillValue(arm, arm.Skills[i]);
			if (worn != null)
				result[i] -= GetSkillValue(worn, worn.Skills[i]);
		}
		return result;
	}

	// ---- skills ----

	public virtual int GetSkillType(ArmSkill skill)
	{
		return GearSkillGDS.instance().GetType(skill.ID);
	}

	public virtual bool IsPercent(int skillId)
	{
		return GearSkillGDS.instance().GetIsPercent(skillId);
	}

	public virtual string GetIconSkill(ArmSkill skill)
	{
		return GearSkillGDS.instance().GetIconSkill(skill.ID);
	}

	/// <summary>
	/// The level icon of the skill; the new look's one ends in "_new".
	/// </summary>
	public virtual string GetSkillNewImageName(ArmSkill skill, bool newUI)
	{
		string name = GearSkillGDS.instance().GetIconLevel(skill.ID);
		return newUI ? name + "_new" : name;
	}

	/// <summary>
	/// The troops the skill works on (the skill data's target list, "1,2,99").
	/// </summary>
	public virtual int[] GetTargets(ArmSkill skill)
	{
		string text = GearSkillGDS.instance().GetTarget(skill.ID);
		List<int> targets = new List<int>();
		if (!string.IsNullOrEmpty(text))
		{
			foreach (string part in text.Split(new char[] { ',', ';', '_', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int target;
				if (int.TryParse(part, out target))
					targets.Add(target);
			}
		}
		return targets.ToArray();
	}

	/// <summary>
	/// A skill works once the arm's stars reach its slot: two stars open slots 0 and 1.
	/// </summary>
	public virtual bool IsReadyForMount(Arm arm, ArmSkill skill)
	{
		if (arm == null || skill == null || skill.ID == Constant.Gear.NullSkillID)
			return false;
		return arm.StarLevel > skill.Position;
	}

	/// <summary>
	/// A stone goes on a working skill that it adds to.
	/// </summary>
	public virtual bool CanMount(Arm arm, ArmSkill skill, int stoneId)
	{
		if (!IsReadyForMount(arm, skill))
			return false;
		return GearSkillGDS.instance().GetStoneData(skill.ID, stoneId) > 0;
	}

	/// <summary>
	/// The skill's figure at the arm's strengthen level, with its stone's.
	/// </summary>
	private int GetSkillValue(Arm arm, ArmSkill skill)
	{
		if (skill == null || skill.ID == Constant.Gear.NullSkillID)
			return 0;
		int value = GearSkillGDS.instance().GetLevelData(skill.ID, arm.SkillLevel);
		if (skill.Stone != Constant.Gear.InValidStoneID)
			value += Math.Max(0, GearSkillGDS.instance().GetStoneData(skill.ID, skill.Stone));
		return value;
	}

	/// <summary>
	/// A skill figure as shown: percentages are kept in ten-thousandths (1250 is 12.50%).
	/// </summary>
	private string FormatSkillValue(int skillId, int value)
	{
		if (IsPercent(skillId))
			return (value / 10000.0f).ToString("P2", CultureInfo.InvariantCulture);
		return value.ToString();
	}

	public virtual string GetSkillData(Arm arm, ArmSkill skill)
	{
		return FormatSkillValue(skill.ID, GetSkillValue(arm, skill));
	}

	/// <summary>
	/// The skill's figure at the first level, for a skill shown without an arm.
	/// </summary>
	public virtual string GetInitSkillPercent(ArmSkill skill)
	{
		return FormatSkillValue(skill.ID, GearSkillGDS.instance().GetLevelData(skill.ID, 1));
	}

	/// <summary>
	/// What the stone would add to the skill.
	/// </summary>
	public virtual string GetCompareSkillData(Arm arm, ArmSkill skill, int stoneId)
	{
		return "+" + FormatSkillValue(skill.ID, Math.Max(0, GearSkillGDS.instance().GetStoneData(skill.ID, stoneId)));
	}

	// ---- stones ----

	/// <summary>
	/// The stones the player has of a colour (Constant.StoneType; All for every colour): the gear
	/// items whose item data names the colour under "stoneType".
	/// </summary>
	public virtual UnityScript.Lang.Array GetStonesByType(int type)
	{
		UnityScript.Lang.Array result = new UnityScript.Lang.Array();
		UnityScript.Lang.Array stones = MyItems.instance().GetList(MyItems.Category.EquipStrengthen);
		HashObject itemlist = ((Data)Datas.instance()).itemlist();
		for (int i = 0; i < stones.length; i++)
		{
			InventoryInfo info = stones[i] as InventoryInfo;
			if (info == null)
				continue;
			if (type != Constant.StoneType.All && Global.INT32(itemlist["i" + info.id]["stoneType"]) != type)
				continue;
			result.Push(info);
		}
		return result;
	}

	public virtual void AddItem(int itemId, int count)
	{
		MyItems.instance().AddItem(itemId, count);
	}

	public virtual void SubstractItem(int itemId, int count)
	{
		MyItems.instance().subtractItem(itemId, count);
	}

	// ---- knights' figures ----

	public virtual int GetKnightLevel(Knight knight)
	{
		return knight.Level;
	}

	private Arm[] ArmsOf(Knight knight, Arm[] arms)
	{
		return arms != null ? arms : knight.Arms;
	}

	/// <summary>
	/// The attack the knight's arms give (arms: other arms to count; null for the ones it wears),
	/// with their legendary bonus for the right hero.
	/// </summary>
	public virtual int GetKnightAttack(Knight knight, Arm[] arms, bool isWarReport)
	{
		int total = 0;
		foreach (Arm arm in ArmsOf(knight, arms))
		{
			if (arm == null)
				continue;
			total += GetArmAttack(arm.GDSID, arm.StarLevel);
			total += isWarReport ? GearSysHelpUtils.AddLegendaryGearAttackForWarReport(knight, arm) : GearSysHelpUtils.AddLegendaryGearForAttack(knight.Name, arm);
		}
		return total;
	}

	public virtual int GetKnightAttack(Knight knight, Arm[] arms)
	{
		return GetKnightAttack(knight, arms, false);
	}

	public virtual int GetKnightLife(Knight knight, Arm[] arms, bool isWarReport)
	{
		int total = 0;
		foreach (Arm arm in ArmsOf(knight, arms))
		{
			if (arm == null)
				continue;
			total += GetArmLife(arm.GDSID, arm.StarLevel);
			total += isWarReport ? GearSysHelpUtils.AddLegendaryGearLifeForWarReport(knight, arm) : GearSysHelpUtils.AddLegendaryGearForLife(knight.Name, arm);
		}
		return total;
	}

	public virtual int GetKnightLife(Knight knight, Arm[] arms)
	{
		return GetKnightLife(knight, arms, false);
	}

	public virtual int GetKnightTroop(Knight knight, bool isWarReport)
	{
		int total = 0;
		foreach (Arm arm in knight.Arms)
		{
			if (arm == null)
				continue;
			total += GetArmTroop(arm.GDSID, arm.StarLevel);
			total += isWarReport ? GearSysHelpUtils.AddLegendaryGearTroopForWarReport(knight, arm) : GearSysHelpUtils.AddLegendaryGearForTroop(knight.Name, arm);
		}
		return total;
	}

	public virtual int GetKnightTroop(Knight knight)
	{
		return GetKnightTroop(knight, false);
	}

	// ---- labels and lists ----

	public virtual Label SetImage(Label label, string name)
	{
		label.mystyle.normal.background = TextureMgr.instance().LoadTexture(name, TexturePath.GEAR);
		return label;
	}

	public virtual void SetImageNull(Label label)
	{
		label.mystyle.normal.background = null;
		label.mystyle.active.background = null;
	}

	/// <summary>
	/// A copy of the prefab showing data, added at the end of the view in front of it (zOrder).
	/// </summary>
	public static UIObject AddListItem(ScrollView view, int zOrder, object data, ListItem prefab)
	{
		ListItem item = (ListItem)UnityEngine.Object.Instantiate(prefab);
		item.Init();
		item.SetRowData(data);
		item.SetZOrder(zOrder);
		view.addUIObject(item);
		return item;
	}
}
