/// <summary>
/// Gear skill types as the gear skill data numbers them; the types above SPE (speed) lower the
/// enemy's figures (debuffs).
/// </summary>
public enum ArmSkillType
{
	SPE = fortress.Constant.GearSkillType.Speed,
}
