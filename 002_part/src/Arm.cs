using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// One piece of gear the player owns. Its kind (GDSID) gives the rarity, category, base figures
/// and skills from the gear data; the rest is the player's copy as the server sends it (the gear
/// list's "arms", a reward's "rewardGear"): uniqId, gdsId, knightId (0: not worn), starLevel, exp,
/// toExp, skillLevel, lock, stones {"a&lt;slot&gt;": stone item}.
/// </summary>
[Serializable]
public class Arm : IParser
{
	/// <summary>
	/// What the lists mark on the arm while showing it; isRed marks an arm shown as not wearable.
	/// </summary>
	[Serializable]
	public class ArmTag
	{
		public bool isRed;
	}

	private int gdsId;
	private int playerId;
	private int knightId;
	private int starLevel;
	private int skillLevel;
	private int experence;
	private int toExperence;
	private int rare;
	private int category;
	private int attack;
	private int hp;
	private int troopLimit;
	private bool locked;
	private bool isNew;
	private bool isSelectToBuy;
	private int selectState;
	private bool parseValid;
	private ArmTag tag;
	private Dictionary<int, ArmSkill> skills;

	/// <summary>
	/// The tutorial that made this arm, or -1 for an arm of the player's own.
	/// </summary>
	public int belongFteId = -1;

	public Arm()
	{
		tag = new ArmTag();
		selectState = (int)global::SelectState.S_UNSELECTED;
		skills = new Dictionary<int, ArmSkill>();
		// Every skill slot holds a skill; an empty slot holds the null skill.
		for (int i = 0; i < Constant.Gear.ArmSkillNumber; i++)
		{
			ArmSkill skill = new ArmSkill();
			skill.Position = i;
			skills[i] = skill;
		}
	}

	public virtual int GDSID
	{
		get { return gdsId; }
		set { gdsId = value; }
	}

	/// <summary>
	/// The arm's own id among the player's arms (the server's uniqId).
	/// </summary>
	public virtual int PlayerID
	{
		get { return playerId; }
		set { playerId = value; }
	}

	/// <summary>
	/// The knight that wears the arm; 0 when nobody does.
	/// </summary>
	public virtual int KnightID
	{
		get { return knightId; }
		set { knightId = value; }
	}

	public virtual bool IsArmed
	{
		get { return knightId != 0; }
	}

	public virtual bool IsEquipped
	{
		get { return IsArmed; }
	}

	/// <summary>
	/// Stars come from feeding other arms to this one; each star opens the next skill.
	/// </summary>
	public virtual int StarLevel
	{
		get { return starLevel; }
		set { starLevel = value; }
	}

	/// <summary>
	/// The strengthen level: the level the skills' figures are read at.
	/// </summary>
	public virtual int SkillLevel
	{
		get { return skillLevel; }
		set { skillLevel = value; }
	}

	/// <summary>
	/// All the experience fed to the arm; a star comes at each of its kind's thresholds.
	/// </summary>
	public virtual int Experence
	{
		get { return experence; }
		set { experence = value; }
	}

	/// <summary>
	/// The experience the next star takes.
	/// </summary>
	public virtual int ToExperence
	{
		get { return toExperence; }
		set { toExperence = value; }
	}

	public virtual int Rare
	{
		get { return rare; }
		set { rare = value; }
	}

	/// <summary>
	/// The gear category (Constant.ArmType, 1 to 5): the knight's slot the arm goes in.
	/// </summary>
	public virtual int Category
	{
		get { return category; }
		set { category = value; }
	}

	public virtual int Attack
	{
		get { return attack; }
		set { attack = value; }
	}

	public virtual int HP
	{
		get { return hp; }
		set { hp = value; }
	}

	public virtual int TroopLimit
	{
		get { return troopLimit; }
		set { troopLimit = value; }
	}

	/// <summary>
	/// A locked arm can be neither sold nor fed to another.
	/// </summary>
	public virtual bool Locked
	{
		get { return locked; }
		set { locked = value; }
	}

	/// <summary>
	/// Set on arms just received, until the lists have shown them.
	/// </summary>
	public virtual bool IsNew
	{
		get { return isNew; }
		set { isNew = value; }
	}

	/// <summary>
	/// Marked for the blacksmith's sale.
	/// </summary>
	public virtual bool IsSelectToBuy
	{
		get { return isSelectToBuy; }
		set { isSelectToBuy = value; }
	}

	/// <summary>
	/// The arm's state in a feeding selection (global::SelectState, as GearScrollViewItem numbers
	/// it too: 1 not selected, 2 selected).
	/// </summary>
	public virtual int SelectState
	{
		get { return selectState; }
		set { selectState = value; }
	}

	public virtual void ChangeSelectState()
	{
		if (selectState == (int)global::SelectState.S_SELECTED)
			selectState = (int)global::SelectState.S_UNSELECTED;
		else if (selectState == (int)global::SelectState.S_UNSELECTED)
			selectState = (int)global::SelectState.S_SELECTED;
	}

	public virtual ArmTag Tag
	{
		get { return tag; }
	}

	/// <summary>
	/// The skills by slot (0 to 3); an empty slot holds a skill whose ID is Constant.Gear.NullSkillID.
	/// </summary>
	public virtual Dictionary<int, ArmSkill> Skills
	{
		get { return skills; }
	}

	public virtual Dictionary<int, ArmSkill> ArmSkills
	{
		get { return skills; }
	}

	/// <summary>
	/// The slots that hold a skill: the stars the arm can reach.
	/// </summary>
	public virtual int SkillCount
	{
		get
		{
			int count = 0;
			foreach (KeyValuePair<int, ArmSkill> pair in skills)
			{
				if (pair.Value != null && pair.Value.ID != Constant.Gear.NullSkillID)
					count++;
			}
			return count;
		}
	}

	/// <summary>
	/// At its top strengthen level the level-up table has no row for the next one.
	/// </summary>
	public virtual bool IsMaxLevel
	{
		get
		{
			return SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData(gdsId, skillLevel) == null;
		}
	}

	/// <summary>
	/// Legendary gear carries 3 in the tens of its kind (LegendaryLevel draws its stars from the
	/// ones).
	/// </summary>
	public virtual bool IsLegendary()
	{
		return gdsId % 100 / 10 == 3;
	}

	public virtual bool IsValidCategory()
	{
		return category >= Constant.ArmType.Sword && category <= Constant.Gear.ArmCategoryNumber;
	}

	/// <summary>
	/// Reads the kind's figures and skills from the gear data.
	/// </summary>
	public virtual void SetGDSData(int id)
	{
		Arm kind = GearDataFactory.CreateArm(id);
		gdsId = id;
		rare = kind.Rare;
		category = kind.Category;
		attack = kind.Attack;
		hp = kind.HP;
		troopLimit = kind.TroopLimit;
		foreach (KeyValuePair<int, ArmSkill> pair in kind.Skills)
		{
			ArmSkill skill = skills[pair.Key];
			skill.ID = pair.Value.ID;
		}
	}

	public virtual void Parse(HashObject data)
	{
		parseValid = false;
		if (data == null || data["uniqId"] == null || data["gdsId"] == null)
			return;
		playerId = Global.INT32(data["uniqId"]);
		SetGDSData(Global.INT32(data["gdsId"]));
		knightId = Global.INT32(data["knightId"]);
		starLevel = Global.INT32(data["starLevel"]);
		experence = Global.INT32(data["exp"]);
		toExperence = Global.INT32(data["toExp"]);
		skillLevel = Global.INT32(data["skillLevel"]);
		locked = Global.INT32(data["lock"]) != 0;
		if (data["belongFteId"] != null)
			belongFteId = Global.INT32(data["belongFteId"]);
		HashObject stones = data["stones"];
		foreach (KeyValuePair<int, ArmSkill> pair in skills)
			pair.Value.Stone = stones != null && stones[Global.ap + pair.Key] != null ? Global.INT32(stones[Global.ap + pair.Key]) : Constant.Gear.InValidStoneID;
		parseValid = playerId > 0 && gdsId > 0;
	}

	public virtual bool IsParseValid()
	{
		return parseValid;
	}

	/// <summary>
	/// The arm as the server keeps it, for the gear list the weaponry keeps.
	/// </summary>
	public virtual HashObject ToHashObject()
	{
		HashObject stones = new HashObject();
		foreach (KeyValuePair<int, ArmSkill> pair in skills)
			stones[Global.ap + pair.Key] = new HashObject(pair.Value.Stone);
		HashObject data = new HashObject();
		data["uniqId"] = new HashObject(playerId);
		data["gdsId"] = new HashObject(gdsId);
		data["knightId"] = new HashObject(knightId);
		data["starLevel"] = new HashObject(starLevel);
		data["exp"] = new HashObject(experence);
		data["toExp"] = new HashObject(toExperence);
		data["skillLevel"] = new HashObject(skillLevel);
		data["lock"] = new HashObject(locked ? 1 : 0);
		data["stones"] = stones;
		if (belongFteId > 0)
			data["belongFteId"] = new HashObject(belongFteId);
		return data;
	}
}
