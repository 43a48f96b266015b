using System;
using fortress;

/// <summary>
/// A skill of an arm: its kind in the gear skill data (ID; Constant.Gear.NullSkillID in an empty
/// slot), its slot, and the stone mounted on it.
/// </summary>
[Serializable]
public class ArmSkill
{
	public static int NullID = Constant.Gear.NullSkillID;

	private int id;
	private int position;
	private int stone;

	public ArmSkill()
	{
		id = NullID;
		stone = Constant.Gear.InValidStoneID;
	}

	public virtual int ID
	{
		get { return id; }
		set { id = value; }
	}

	public virtual int Position
	{
		get { return position; }
		set { position = value; }
	}

	/// <summary>
	/// The stone item mounted on the skill; Constant.Gear.InValidStoneID when none.
	/// </summary>
	public virtual int Stone
	{
		get { return stone; }
		set { stone = value; }
	}
}
