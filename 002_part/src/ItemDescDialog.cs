/*
 * Shows an item's icon, localized name and localized description for an item id that is passed as
 * a string when the dialog is pushed. Setting itemIdString stores the text and its parsed integer,
 * then rebuilds all three elements. DrawItem only draws them.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class ItemDescDialog : PopMenu
{
	public virtual object itemIdString
	{
		set
		{
			this._itemIdStr = (string)(value is string ? value : Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string)));
			this._itemId = fortress.Global.INT32(this._itemIdStr);
			this.resetElements();
		}
	}

	private string _itemIdStr;

	private int _itemId;

	public Label itemName;

	public Label itemDesc;

	public ItemPic itemIcon;

	public override void OnPush(object param)
	{
		base.OnPush(param);
		this.itemIdString = ((string)(param as string));
	}

	private void resetElements()
	{
		// The icon takes the parsed integer, while the text lookups use the raw string; for
		// example, id "1001" reads the keys itemName.i1001 and itemDesc.i1001.
		this.itemIcon.SetId(this._itemId);
		this.itemName.txt = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("itemName.i", this._itemIdStr));
		this.itemDesc.txt = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("itemDesc.i", this._itemIdStr));
	}

	public override void DrawItem()
	{
		this.itemName.Draw();
		this.itemDesc.Draw();
		this.itemIcon.Draw();
	}

	public ItemDescDialog() : base()
	{
	}
}
