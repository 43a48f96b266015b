/*
 * One row of the boost-item scroll list, showing an item the player can use, or buy and then use.
 * SetRowData takes a Hashtable with "ID", "count" and "itemData", as StrengthenMatMenu.SetItems
 * builds it. It passes the price and sale fields to the sale component and picks the button mode
 * from the owned count. handleClick uses one item when any are owned and counts down locally;
 * otherwise it starts a quick purchase. Init wires the click handler and initialises the sale
 * component, so it runs before rows are set.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;

[Serializable()]
public class StrengthenBoostItem : ListItem
{
	private int itemId;
	private Hashtable itemData;
	
	public Label bgLabel;
	public Label sale;
	public Label owned;
	public SaleComponent saleComponent;

	/// <summary>
	/// Local copy of the owned count; handleClick decrements it after each use without re-reading
	/// inventory.
	/// </summary>
	private int ownedNum;

	public override void Init()
	{
		btnSelect.OnClick = new Action(() =>
		{
			handleClick();
		});
		saleComponent.Init();
	}
	
	/// <summary>
	/// Draw order sets the layering: background first, then the sale tag last so it sits above the
	/// button.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(rect);

		bgLabel.Draw();
		icon.Draw();
		title.Draw();
		description.Draw();
		owned.Draw();
		saleComponent.Draw();
		btnSelect.Draw();
		sale.Draw();

		GUI.EndGroup();
		
		return 0;
	}
	
	public override void Update()
	{
		saleComponent.Update();
	}

	/// <summary>
	/// Owning one or more hides the price and the sale tag. Owning none shows the price, and the
	/// sale tag when there is a sale.
	/// </summary>
	private void setButtonState(int ownedNum)
	{
		if (ownedNum > 0)
		{
			saleComponent.SetVisible(false);
			sale.SetVisible(false);
			btnSelect.txt = fortress.Data.getArString("Common.Use_button");
			btnSelect.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"button_60_blue_normal", TexturePath.BUTTON);
			btnSelect.mystyle.active.background = TextureMgr.instance().LoadTexture(@"button_60_blue_down", TexturePath.BUTTON);

			owned.txt = fortress.Data.getArString("Common.Owned") + ": " + ownedNum;
			owned.SetVisible(true);
		}
		else
		{
			saleComponent.SetVisible(true);
			sale.SetVisible(saleComponent.isShowSale);
			btnSelect.txt = fortress.Data.getArString("Common.BuyAndUse_button");
			btnSelect.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"button_60_green_normal", TexturePath.BUTTON);
			btnSelect.mystyle.active.background = TextureMgr.instance().LoadTexture(@"button_60_green_down", TexturePath.BUTTON);
			owned.SetVisible(false);
		}
	}

	public override void SetRowData(object data)
	{
		// Expects int values under "ID" and "count"; itemData must carry price, salePrice,
		// startTime, endTime and isShow for the setData call below.
		itemId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32((data as Hashtable)["ID"]);
        itemData = (data as Hashtable)["itemData"] as Hashtable;
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		icon.tile.name = MyItems.LoadItemIconNameFromSetting(itemId);
		
		ownedNum = Boo.Lang.Runtime.RuntimeServices.UnboxInt32((data as Hashtable)["count"]);
        //1.saleComponent售价信息
        saleComponent.setData(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(itemData["price"]),
                              Boo.Lang.Runtime.RuntimeServices.UnboxInt32(itemData["salePrice"]),
                              Global.INT64(itemData["startTime"]),
                              Global.INT64(itemData["endTime"]),
                              Boo.Lang.Runtime.RuntimeServices.UnboxInt32(itemData["isShow"]));
        //是否折扣
        sale.SetVisible(saleComponent.isShowSale);
		//2.根据拥有的数量显示相应的按钮
		setButtonState(ownedNum);

		//3.物品名称
		title.txt = fortress.Data.getArString(@"itemName.i" + itemId);
		
		//4.物品描述
		description.txt = fortress.Data.getArString(@"itemDesc.i" + itemId);

		//5.调整UI位置
		title.AutoHeight(0);
		description.AutoHeight(0);
		// AutoHeight runs on both labels before this, so the 15 px shift applies to the resized
		// description.
		description.setXY(description.rect.x, description.rect.y + 15);
	}
	
	private void handleClick()
	{
		if (ownedNum > 0)
		{
			MyItems.instance().Use(itemId);
			// After the last owned item is used this reaches 0, and setButtonState switches the
			// row to the buy-and-use look.
			ownedNum--;
			setButtonState(ownedNum);

			owned.txt = fortress.Data.getArString("Common.Owned") + ": " + ownedNum;
		}
		else
		{
			// The callback given to swiftBuy only calls Use on the item; this row's ownedNum and
			// button state are not changed here.
			Boo.Lang.ICallable callback = new ActionCallable(() =>
			{
				MyItems.instance().Use(itemId);
			});

			Shop.instance.swiftBuy(itemId, callback);

		}
	}

	/// <summary>
	/// Wraps a plain Action as a Boo ICallable so a lambda can go where swiftBuy expects a
	/// callable; Call ignores its arguments and returns null.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable
	{
		private readonly Action action;

		public ActionCallable(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
