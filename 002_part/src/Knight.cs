using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// A knight (general): its seed figures (seed["knights"]["city&lt;id&gt;"]["knt&lt;id&gt;"]: knightId,
/// cityId, knightName, knightLevel, star, isLock), the arms it wears, one per gear category, and
/// the mount it rides. A war report's knights are Knights too, filled from the report.
/// </summary>
[Serializable]
public class Knight
{
	private int knightId;
	private int cityId;
	private string name;
	private int level;
	private int degree;
	private int race;
	private bool locked;
	private int mountUid;
	private Arm[] arms;
	private ReportSkillInfo[] skillList;

	public Knight()
	{
		arms = new Arm[Constant.Gear.ArmCategoryNumber];
		skillList = new ReportSkillInfo[0];
	}

	public virtual int KnightID
	{
		get { return knightId; }
		set { knightId = value; }
	}

	public virtual int CityID
	{
		get { return cityId; }
		set { cityId = value; }
	}

	/// <summary>
	/// The knight's name id ("101"): GeneralHelper turns it into the shown name.
	/// </summary>
	public virtual string Name
	{
		get { return name; }
		set { name = value; }
	}

	public virtual int Level
	{
		get { return level; }
		set { level = value; }
	}

	/// <summary>
	/// The knight's stars.
	/// </summary>
	public virtual int Degree
	{
		get { return degree; }
		set { degree = value; }
	}

	public virtual int Race
	{
		get { return race; }
		set { race = value; }
	}

	/// <summary>
	/// The skills the knight had in a war report.
	/// </summary>
	public virtual ReportSkillInfo[] SkillList
	{
		get { return skillList; }
		set { skillList = value; }
	}

	/// <summary>
	/// The worn arms by slot (gear category - 1); an empty slot is null.
	/// </summary>
	public virtual Arm[] Arms
	{
		get { return arms; }
		set { arms = value; }
	}

	public virtual Arm GetArm(int category)
	{
		if (category < 1 || category > arms.Length)
			return null;
		return arms[category - 1];
	}

	/// <summary>
	/// Puts the arm in the slot of its category, in place of what was there.
	/// </summary>
	public virtual void SetArm(Arm arm)
	{
		if (arm == null || !arm.IsValidCategory())
			return;
		arms[arm.Category - 1] = arm;
	}

	/// <summary>
	/// Empties the slot that holds this arm.
	/// </summary>
	public virtual void RemoveArm(Arm arm)
	{
		for (int i = 0; i < arms.Length; i++)
		{
			if (arms[i] == arm)
				arms[i] = null;
		}
	}

	public virtual void ClearArms()
	{
		for (int i = 0; i < arms.Length; i++)
			arms[i] = null;
	}

	/// <summary>
	/// A knight of a war report whose side had none keeps id 0.
	/// </summary>
	public virtual bool IsIDValid()
	{
		return knightId > 0;
	}

	public virtual bool IsLocked()
	{
		return locked;
	}

	public virtual void SetLocked(bool value)
	{
		locked = value;
	}

	/// <summary>
	/// A legendary item renames the knight to a legendary name id, from 1000 up (1012 for the
	/// legendary form of 12).
	/// </summary>
	public virtual bool IsLegendaryHero()
	{
		return Global.INT32(name) >= 1000;
	}

	/// <summary>
	/// The unique id of the mount the knight rides; 0 when none.
	/// </summary>
	public virtual int GetEquipMountUid()
	{
		return mountUid;
	}

	public virtual void SetEquipMountUid(int uid)
	{
		mountUid = uid;
	}

	public virtual bool IsEquipMount()
	{
		return mountUid > 0;
	}

	/// <summary>
	/// Reads the knight's entry of the seed.
	/// </summary>
	public virtual void Parse(HashObject data)
	{
		knightId = Global.INT32(data["knightId"]);
		cityId = Global.INT32(data["cityId"]);
		name = data["knightName"] != null ? Global.GetString(data["knightName"]) : string.Empty;
		level = Global.INT32(data["knightLevel"]);
		degree = Global.INT32(data["star"]);
		locked = Global.INT32(data["isLock"]) != 0;
		race = Datas.instance().getRaceId();
	}
}
