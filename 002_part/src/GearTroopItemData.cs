using System;

/// <summary>
/// What a knight's gear (and mount) gives one kind of troop (id: the unit type; 99 every troop),
/// as fractions (0.05 is +5%): the buffs attack, life, speed and load, and the debuffs on the
/// enemy's attack and life.
/// </summary>
[Serializable]
public class GearTroopItemData
{
	public int id;
	public double attack;
	public double life;
	public double speed;
	public double load;
	public double deattack;
	public double delife;

	public GearTroopItemData()
	{
	}

	public GearTroopItemData(int id)
	{
		this.id = id;
	}

	public virtual bool CheckHasbuff()
	{
		return attack != 0 || life != 0 || speed != 0 || load != 0;
	}

	public virtual bool CheckHasDebuff()
	{
		return deattack != 0 || delife != 0;
	}
}
