/*
 * Shows an item's price, plus a strike-through line and a second price when they differ. setItemId
 * looks up the item's category and asks Shop for its price with the flag true and with false. It
 * stores whether the two differ in bSale, which Draw reads.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class SalePriceObj : UIObject
{
	public Label l_del_line;
	public Label l_original_price;
	public Label l_sale_price;
	private bool bSale;
	public override int Draw()
	{
		if (!this.visible)
		{
			return 0;
		}
		GUI.BeginGroup(this.rect);
		this.l_original_price.Draw();
		if (this.bSale)
		{
			this.l_del_line.Draw();
			this.l_sale_price.Draw();
		}
		GUI.EndGroup();
		return 0;
	}
	public override void Init()
	{
	}
	public virtual void setItemId(int itemId)
	{
		HashObject hashObject = Datas.instance().itemlist()["i" + itemId];
		int itemCategory = Global.INT32(hashObject["category"]);
		int priceOfItem = Shop.instance.getPriceOfItem(itemCategory, itemId, true);
		int priceOfItem2 = Shop.instance.getPriceOfItem(itemCategory, itemId, false);
		this.l_original_price.txt = string.Empty + priceOfItem;
		this.l_sale_price.txt = string.Empty + priceOfItem2;
		// For example, prices 100 and 80 set bSale; equal prices show only the first price.
		this.bSale = (priceOfItem != priceOfItem2);
		if (this.bSale)
		{
			this.l_original_price.mystyle.normal.textColor = this.l_sale_price.mystyle.active.textColor;
			this.l_original_price.font = FontType.SIMSUN_BIG;
			// The strike line's width comes from GetPriceDeleteLineWidth for the true-flag price.
			this.l_del_line.rect.width = (float)SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(priceOfItem);
			return;
		}
		this.l_original_price.mystyle.normal.textColor = this.l_sale_price.mystyle.normal.textColor;
		this.l_original_price.font = FontType.BIG;
	}
}
