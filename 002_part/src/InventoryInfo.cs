using System;

/// <summary>
/// One item kind in the player's inventory lists: its id, count and category, its sale price
/// (castar or gold a piece), when it came in (order), and the count the sell popup has chosen.
/// </summary>
[Serializable]
public class InventoryInfo
{
	public int id;
	public int quant;
	public int category;
	public int order;
	public int castarValue;
	public int goldValue;
	//usable straight from the inventory list
	public bool useInList;
	//opening it may give gear, so the gear storage is checked first
	public bool mayDropGear;
	//its picture is a gear picture (a gear id, not an item id)
	public bool useGearSpt;
	//the tutorial step the item was given for; -1 for none
	public int belongFteId = -1;

	//the sell popup: the count chosen to sell and the popup's handler of a changed count
	public long selectSellCount;
	public Boo.Lang.ICallable sellItemCallback;
}
