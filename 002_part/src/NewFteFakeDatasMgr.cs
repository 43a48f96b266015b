using System;
using System.Collections.Generic;
using UnityScript.Lang;

/// <summary>
/// Takes back what a tutorial lent the player: the items and gears marked with its id
/// (belongFteId).
/// </summary>
[Serializable]
public class NewFteFakeDatasMgr
{
	[NonSerialized]
	private static NewFteFakeDatasMgr instance;

	public static NewFteFakeDatasMgr Instance()
	{
		if (instance == null)
			instance = new NewFteFakeDatasMgr();
		return instance;
	}

	public virtual void TrimFteFakeDatas(int fteId)
	{
		MyItems items = MyItems.instance();
		// The item lists of MyItems: every other category shares the general list.
		int[] categories = new int[] { MyItems.Category.General, MyItems.Category.Speed, MyItems.Category.Attack, MyItems.Category.Product, MyItems.Category.Chest, MyItems.Category.Piece, MyItems.Category.Jewel, MyItems.Category.SkillBook };
		foreach (int category in categories)
		{
			object[] list = items.GetListReference(category).ToBuiltin(typeof(object)) as object[];
			foreach (object entry in list)
			{
				InventoryInfo info = entry as InventoryInfo;
				if (info != null && info.belongFteId == fteId)
					items.subtractItem(info.id, info.quant);
			}
		}
		foreach (Arm arm in new List<Arm>(GearManager.Instance().GearWeaponry.GetArms()))
		{
			if (arm.belongFteId == fteId)
				GearManager.Instance().GearWeaponry.RemoveArm(arm);
		}
	}
}
