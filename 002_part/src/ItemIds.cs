using System;

/// <summary>
/// Item ids of the boost families and the tests MyItems and the buff screens sort items by.
/// </summary>
[Serializable]
public class ItemIds
{
	// Resource production boosts: each resource has two items, 101/102 gold, 111/112 food,
	// 121/122 lumber, 131/132 stone, 141/142 iron.
	public static int[] GoldBoosts = new int[] {101, 102};
	public static int[] FoodBoosts = new int[] {111, 112};
	public static int[] LumberBoosts = new int[] {121, 122};
	public static int[] StoneBoosts = new int[] {131, 132};
	public static int[] IronBoosts = new int[] {141, 142};

	// Combat boosts: 261/262 +20%, 263/264 +50%, 281 +100%, 282 +200%, 291 permanent; the
	// defense family is the same ten higher (301/302/311 for the stacking ones).
	public static int[] AttackBoosts = new int[] {261, 262, 263, 264, 281, 282, 291};
	public static int[] DefenseBoosts = new int[] {271, 272, 273, 274, 301, 302, 311};
	// Debuffs on the enemy: 268/269 -50%, 283 -100%, 284 -200%, 292 stacking; the defense
	// family is 278/279, 303, 304 and 312.
	public static int[] ReduceAttackBoosts = new int[] {268, 269, 283, 284, 292};
	public static int[] ReduceDefenseBoosts = new int[] {278, 279, 303, 304, 312};

	// The buff slot ids of the combat and debuff families; glory keeps its temporary buffs
	// under them.
	public const int STAMINA_CONST = 261;
	public const int CASTLE_DEFENSE_CONST = 271;
	public const int REDUCE_STAMINA_CONST = 292;
	public const int REDUCE_CASTLE_DEF_CONST = 312;

	// Glory boosts 1511-1515 and 1521-1525, troop size boosts 2011-2019 (three per timer),
	// castar protection 951-954.
	public static int[] GloryBoosts = new int[] {1511, 1512, 1513, 1514, 1515, 1521, 1522, 1523, 1524, 1525};
	public static int[] TroopSizeBoosts = new int[] {2011, 2012, 2013, 2014, 2015, 2016, 2017, 2018, 2019};
	public static int[] CastarBoosts = new int[] {951, 952, 953, 954};

	// General experience items, 1000 to 150000 experience.
	public static int[] GenExpBoost = new int[] {361, 362, 363, 364, 365};
	public static int[] MountExpBoost = new int[] {4201, 4202, 4203};

	public static int[] FertilizePeopleItems = new int[] {351};
	public static int[] AddGemItems = new int[] {4301, 4302, 4303};
	public static int[] AddWorldGemItems = new int[] {4311, 4312, 4313};
	public static int[] MountBuyItems = new int[] {4401, 4402, 4403};

	// Fixed ids that MyItems.Use acts on outside the families and ranges above.
	private static int[] otherUseableItems = new int[] {355, 381, 382, 383, 384, 501, 502, 503, 511, 512, 513, 514,
		521, 522, 523, 524, 599, 901, 903, 904, 910, 911, 912, 922, 923, 942, 1202, 1501, 1502, 3201, 3202};

	private static bool Contains(int[] ids, int itemId)
	{
		return Array.IndexOf(ids, itemId) >= 0;
	}

	public static bool IsGoldBoost(int itemId) { return Contains(GoldBoosts, itemId); }
	public static bool IsFoodBoost(int itemId) { return Contains(FoodBoosts, itemId); }
	public static bool IsLumberBoost(int itemId) { return Contains(LumberBoosts, itemId); }
	public static bool IsStoneBoost(int itemId) { return Contains(StoneBoosts, itemId); }
	public static bool IsIronBoost(int itemId) { return Contains(IronBoosts, itemId); }

	public static bool IsResourceBoost(int itemId)
	{
		return IsGoldBoost(itemId) || IsFoodBoost(itemId) || IsLumberBoost(itemId) || IsStoneBoost(itemId) || IsIronBoost(itemId);
	}

	public static bool IsAttackBoost(int itemId) { return Contains(AttackBoosts, itemId); }
	public static bool IsDefenseBoost(int itemId) { return Contains(DefenseBoosts, itemId); }
	public static bool IsCombatBoost(int itemId) { return IsAttackBoost(itemId) || IsDefenseBoost(itemId); }
	public static bool IsReduceAttackBoost(int itemId) { return Contains(ReduceAttackBoosts, itemId); }
	public static bool IsReduceDefenseBoost(int itemId) { return Contains(ReduceDefenseBoosts, itemId); }
	public static bool IsGloryBoost(int itemId) { return Contains(GloryBoosts, itemId); }
	public static bool IsTroopSizeBoost(int itemId) { return Contains(TroopSizeBoosts, itemId); }
	public static bool IsFertilizePeople(int itemId) { return Contains(FertilizePeopleItems, itemId); }
	public static bool IsAddGem(int itemId) { return Contains(AddGemItems, itemId); }
	public static bool IsAddWorldGem(int itemId) { return Contains(AddWorldGemItems, itemId); }
	public static bool IsMountBuyItem(int itemId) { return Contains(MountBuyItems, itemId); }

	/// <summary>
	/// The seed's legendaryUpgradeItems is keyed by the ids of the items that upgrade a given
	/// general (GeneralImpl.GetGeneralItemDatas reads the same table).
	/// </summary>
	public static bool IsGeneralUpgrade(int itemId)
	{
		HashObject items = GameMain.instance().getSeed()["legendaryUpgradeItems"];
		if (items == null)
			return false;
		foreach (object key in items.Keys)
		{
			if (fortress.Global.INT32(key) == itemId)
				return true;
		}
		return false;
	}

	/// <summary>
	/// An experience item has no effect once the knight is at the highest knight level.
	/// </summary>
	public static int MaxLevelOfGenExpBoostItem(int itemId)
	{
		return Contains(GenExpBoost, itemId) ? Datas.instance().MaxKnightLevel : 0;
	}

	/// <summary>
	/// True for the ids that MyItems.Use acts on, tested as Use dispatches them.
	/// </summary>
	public static bool IsUseable(int itemId)
	{
		if (IsResourceBoost(itemId) || IsGloryBoost(itemId) || IsCombatBoost(itemId) || IsReduceDefenseBoost(itemId)
			|| IsReduceAttackBoost(itemId) || IsFertilizePeople(itemId) || IsTroopSizeBoost(itemId)
			|| IsAddGem(itemId) || IsAddWorldGem(itemId) || IsMountBuyItem(itemId) || Contains(otherUseableItems, itemId))
			return true;
		if ((itemId > 700 && itemId < 900) || (itemId > 950 && itemId < 955) || (itemId > 2120 && itemId < 2126)
			|| (itemId > 1000 && itemId < 1078) || (itemId >= 10000 && itemId < 20000) || (itemId > 30000 && itemId <= 30100)
			|| itemId >= 50000)
			return true;
		if (SELSAREN.DataTable.MystryChestControl.Instance.IsMystryChest(itemId) || SELSAREN.DataTable.MystryChestControl.Instance.IsLevelChest(itemId))
			return true;
		int category = MyItems.GetItemCategory(itemId);
		return category == MyItems.Category.BuildingLvlItem || category == MyItems.Category.KnowledgeCrystal;
	}
}
