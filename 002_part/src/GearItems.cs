using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// Makes the gear items the gear menus move about: arms in the knight's slots, the blank slots,
/// arms and stones being dragged. The open menu hands over its prefabs (item, stoneItem) and the
/// parts each arm item is given (the background button, the arm's image and light, stars, count
/// and flash) before Init.
/// </summary>
[Serializable]
public class GearItems
{
	[NonSerialized]
	private static GearItems sInstance = new GearItems();

	public GearScrollViewItem item;
	public Button backgroundButton;
	public Label weaponImage;
	public Label weaponLightImage;
	public StoneItem stoneItem;
	public StarLevel star;
	public Label number;
	public FlashLabel flash;

	private GearScrollViewItem[] blankArmItems;
	private List<StoneItem> movingStones;

	public static GearItems Instance()
	{
		return sInstance;
	}

	public GearItems()
	{
		movingStones = new List<StoneItem>();
	}

	/// <summary>
	/// The empty slots of the knight, one for each gear category.
	/// </summary>
	public virtual GearScrollViewItem[] BlankArmItem
	{
		get { return blankArmItems; }
	}

	public virtual void Init()
	{
		if (item != null)
			item.Init();
		if (stoneItem != null)
			stoneItem.Init();
	}

	private static T Copy<T>(T prefab) where T : UnityEngine.Object
	{
		return prefab == null ? null : UnityEngine.Object.Instantiate(prefab) as T;
	}

	/// <summary>
	/// A copy of the item prefab with parts of its own, showing the arm (null: nothing).
	/// </summary>
	private GearScrollViewItem CreateArmItem(Arm arm, GearScrollViewItem.ItemType type)
	{
		GearScrollViewItem armItem = Copy(item);
		if (backgroundButton != null)
			armItem.btn = Copy(backgroundButton);
		if (weaponImage != null)
			armItem.lblIcon = Copy(weaponImage);
		if (weaponLightImage != null)
			armItem.flashEdge = Copy(weaponLightImage);
		if (star != null)
			armItem.star = Copy(star);
		if (number != null)
			armItem.number = Copy(number);
		if (flash != null)
			armItem.hilight = Copy(flash);
		armItem.Init();
		armItem.tagItem = new GearScrollViewItem.Tag();
		armItem.tagItem.type = type;
		armItem.tagItem.sourceType = type;
		if (arm != null)
			armItem.TheArm = arm;
		return armItem;
	}

	/// <summary>
	/// An arm worn by the knight: it takes taps and drags, as the list's arms do.
	/// </summary>
	public virtual GearScrollViewItem CreateKnightArmItem(Arm arm)
	{
		GearScrollViewItem armItem = CreateArmItem(arm, GearScrollViewItem.ItemType.Knight);
		GestureManager.Instance().RegistTouchable(armItem);
		return armItem;
	}

	/// <summary>
	/// An arm being dragged.
	/// </summary>
	public virtual GearScrollViewItem CreateMoveArmItem(Arm arm)
	{
		return CreateArmItem(arm, GearScrollViewItem.ItemType.Move);
	}

	/// <summary>
	/// Makes the blank slots again.
	/// </summary>
	public virtual void InitBlankItems()
	{
		DestroyBlankItems();
		blankArmItems = new GearScrollViewItem[Constant.Gear.ArmCategoryNumber];
		for (int i = 0; i < blankArmItems.Length; i++)
			blankArmItems[i] = CreateArmItem(null, GearScrollViewItem.ItemType.Blank);
	}

	private void DestroyBlankItems()
	{
		if (blankArmItems == null)
			return;
		foreach (GearScrollViewItem blank in blankArmItems)
		{
			if (blank != null)
				blank.OnPopOver();
		}
		blankArmItems = null;
	}

	/// <summary>
	/// count of the stone id being dragged.
	/// </summary>
	public virtual StoneItem CreateMoveStoneItem(int id, int count)
	{
		StoneItem stone = Copy(stoneItem);
		stone.Init();
		stone.tagItem = new StoneItem.Tag();
		stone.tagItem.type = StoneItem.ItemType.Move;
		stone.Id = id;
		stone.Count = count;
		movingStones.Add(stone);
		return stone;
	}

	/// <summary>
	/// Drops the dragged stones that are still about.
	/// </summary>
	public virtual void DestroyBackStoneItem()
	{
		foreach (StoneItem stone in movingStones)
		{
			if (stone != null)
				stone.OnPopOver();
		}
		movingStones.Clear();
	}

	/// <summary>
	/// The menu closes: its items go.
	/// </summary>
	public virtual void OnPopOver()
	{
		DestroyBlankItems();
		DestroyBackStoneItem();
	}
}
