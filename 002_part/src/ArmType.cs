/// <summary>
/// The kinds of things the gear lists show: Weapon is every arm, of any gear category (the
/// categories themselves are Constant.ArmType, 1 to 5).
/// </summary>
public enum ArmType
{
	Weapon = 0,
}
