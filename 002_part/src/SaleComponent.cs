using System;
using UnityEngine;
using fortress;
using SELSAREN.DataTable;

/// <summary>
/// An item's price in a row: the price alone, or, while the item is on sale, the price struck
/// through beside the sale price with the time the sale has left. The sale is the item's sale
/// price below its price, between the sale's start and end, when the server shows it (isShow 1).
/// </summary>
[Serializable]
public class SaleComponent : UIObject
{
	public Label price;

	public Label deleteLine;

	public Label salePrice;

	public Label countDown;

	/// <summary>
	/// True while the sale is shown; it ends by itself at the sale's end (Update).
	/// </summary>
	public bool isShowSale;

	private InventoryItemData item = new InventoryItemData();

	public override void Init()
	{
		price.Init();
		deleteLine.Init();
		salePrice.Init();
		countDown.Init();
	}

	public virtual void setData(int price, int salePrice, long startTime, long endTime, int isShow)
	{
		item = new InventoryItemData();
		item.Price = price;
		item.SalePrice = salePrice;
		item.SaleStartTime = startTime;
		item.SaleEndTime = endTime;
		long now = GameMainCS.unixtime();
		isShowSale = isShow != 0 && item.IsOnSaleNow(now);
		this.price.txt = string.Empty + price;
		this.salePrice.txt = string.Empty + item.GetSalePrice(now);
		// The strike line is as wide as the price's digits.
		deleteLine.rect.width = InventoryItemData.GetPriceDeleteLineWidth(price);
		UpdateCountDown(now);
	}

	/// <summary>
	/// Counts the sale down; once it has ended only the price shows.
	/// </summary>
	public override void Update()
	{
		if (!isShowSale)
			return;
		long now = GameMainCS.unixtime();
		if (!item.IsOnSaleNow(now))
			isShowSale = false;
		UpdateCountDown(now);
	}

	/// <summary>
	/// More than 6 hours left reads as a limited time, less as the time itself.
	/// </summary>
	private void UpdateCountDown(long now)
	{
		long left = item.SaleEndTime - now;
		if (left > 21600)
			countDown.txt = Data.getArString("Common.LimitedTime");
		else
			countDown.txt = Global.timeFormatShortStr(left > 0 ? left : 0, true);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		price.Draw();
		if (isShowSale)
		{
			deleteLine.Draw();
			salePrice.Draw();
			countDown.Draw();
		}
		GUI.EndGroup();
		return 0;
	}
}
