using System;
using UnityEngine;
using fortress;

/// <summary>
/// A stone in the stone list (a row showing an InventoryInfo: its icon and count), or a copy of
/// one dragged onto a skill's slot (GearItems.CreateMoveStoneItem). tagItem tells where the item
/// is (the list, a skill's slot, the drag) and where it came from.
/// </summary>
[Serializable]
public class StoneItem : ListItem
{
	public enum ItemType
	{
		Scroll,
		Mount,
		Move,
	}

	[Serializable]
	public class Tag
	{
		public StoneItem.ItemType type = StoneItem.ItemType.Scroll;
		public StoneItem.ItemType sourceType = StoneItem.ItemType.Scroll;
		/// <summary>
		/// The skill slot the stone is mounted in, for a Mount item.
		/// </summary>
		public StonePanel mountPanel;
	}

	/// <summary>
	/// The count beside the icon.
	/// </summary>
	public Label number;
	public Tag tagItem;

	private int id = Constant.Gear.InValidStoneID;
	private int count;

	public override void Init()
	{
		base.Init();
		if (tagItem == null)
			tagItem = new Tag();
	}

	/// <summary>
	/// The stone's item; Constant.Gear.InValidStoneID for an empty cell.
	/// </summary>
	public virtual int Id
	{
		get { return id; }
		set
		{
			id = value;
			if (icon != null)
			{
				if (id == Constant.Gear.InValidStoneID)
					GearSysHelpUtils.SetEquipItemIcon(icon, null);
				else
					GearSysHelpUtils.SetMyItemIcon(icon, id);
			}
		}
	}

	public virtual int Count
	{
		get { return count; }
		set
		{
			count = value;
			if (number != null)
				number.txt = (id == Constant.Gear.InValidStoneID || count <= 1) ? string.Empty : count.ToString();
		}
	}

	/// <summary>
	/// A list row: the stone the player has (an InventoryInfo) and how many.
	/// </summary>
	public override void SetRowData(object data)
	{
		InventoryInfo info = data as InventoryInfo;
		if (info == null)
			return;
		Id = info.id;
		Count = Convert.ToInt32(info.quant);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		if (number != null)
		{
			GUI.BeginGroup(rect);
			number.Draw();
			GUI.EndGroup();
		}
		return -1;
	}

	public override void OnPopOver()
	{
		if (number != null)
			number.OnPopOver();
		UIObject.TryDestroy(this);
	}
}
