using System;
using UnityEngine;
using fortress;

/// <summary>
/// The march menu's last page: the combat boosts a march may take (attack 261/262, defence
/// 271/272), with the player's count and the time left of each, as PropVO rows. Some marches
/// (the alliance war's) may not use them: the list is then disabled.
/// </summary>
[Serializable]
public class MarchBoostCon : ComposedUIObj
{
	public static int[] BOOST_ITEMS = new int[] { 261, 262, 271, 272 };

	public ScrollList l_boosts;
	public ListItem ins_boostItem;

	public override void Init()
	{
		base.Init();
		l_boosts.Init(ins_boostItem);
		component = new UIObject[] { l_boosts };
	}

	/// <summary>
	/// Reads the boosts again from the seed.
	/// </summary>
	public virtual void updateData()
	{
		UnityScript.Lang.Array rows = new UnityScript.Lang.Array();
		foreach (int itemId in BOOST_ITEMS)
		{
			rows.Add(Prop.getInstance().getBoostCombatProp(itemId));
		}
		l_boosts.SetData(rows);
	}

	public virtual void SetCanUse(bool canUse)
	{
		l_boosts.SetDisabled(!canUse);
	}

	public override void Clear()
	{
		l_boosts.Clear();
	}
}
