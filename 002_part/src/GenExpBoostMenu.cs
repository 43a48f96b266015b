/*
 * Shows a popup list of items that raise a general's experience or upgrade it, where each row lets
 * the player use an owned item or buy one and use it at once. OnPush builds one hashtable per row
 * with "itemId", "count" and "kid", and the ScrollList hands each hashtable to a copy of the
 * GenExpBoostItem template through SetRowData. The row's button runs CheckExp for experience
 * items. CheckExp can open an overflow confirm dialog, and that dialog's OK handler continues the
 * use or the purchase. After a use succeeds, the server callback pops the top menu and refreshes
 * GeneralMenu and MarchMenu.
 */
using UnityEngine;
using System;
using System.Collections;
using fortress;

[System.Serializable]
public class GenExpBoostItem : ListItem {
	public Label bgLabel;

	/// <summary>
	/// cntLabel shows the owned count and is hidden in the not-owned state; price and salePrice are
	/// shown only while the item is not owned.
	/// </summary>
	public Label cntLabel;
	public Label price;
	public Label salePrice;
	public Label deleteLine;
	public Label sale;
	
	/// <summary>
	/// Draw reads this flag to decide whether to show the sale badge and the strike-through. It is
	/// set only in the not-owned branch of SetRowData, and SetOwnItemData clears it.
	/// </summary>
	private bool bSale = false;

	/// <summary>
	/// The click lambdas read this row hashtable when clicked, not when bound, so they see the
	/// "count" that SetOwnItemData writes after a purchase.
	/// </summary>
	private Hashtable m_data;

	/// <summary>
	/// Wraps a parameterless Action as a Boo ICallable, the callback type taken by Shop, General
	/// and MenuMgr. Call ignores its arguments and returns null.
	/// </summary>
	private class Callback : Boo.Lang.ICallable
	{
		private readonly Action action;

		public Callback(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// Everything is drawn inside a group at rect, so each label's rect is relative to the row. The
	/// background is drawn first so the other parts appear over it.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		bgLabel.Draw();
		icon.Draw();
		title.Draw();
		description.Draw();
		btnSelect.Draw();
        cntLabel.Draw();
		price.Draw();
		if(bSale)
		{
			sale.Draw();
			salePrice.Draw();
			deleteLine.Draw();
		}		
		GUI.EndGroup();
		return 0;
	}

	public override void SetRowData(System.Object data)
	{
		m_data = data as Hashtable;
		InventoryObj.InitItemUIData(icon, title, description, null, MyItems.Category.Attack, (int)m_data["itemId"]);
		int count = Global.INT32(m_data["count"]);
		// Owned upgrade items go straight to UseUpgradeItem with no CheckExp. Owned experience
		// items must pass CheckExp before they are used.
		if(count > 0)
		{
			SetOwnItemData(count);
			if(ItemIds.IsGeneralUpgrade(Global.INT32(m_data["itemId"])))
				btnSelect.OnClick = new Action<object>(param => { UseUpgradeItem(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"])); });
            else
                btnSelect.OnClick = new Action<object>(param => {
					if(CheckExp(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"])) == true)
						useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
				});
			
		}
		else
		{
            price.SetVisible(true);
			salePrice.SetVisible(true);
			cntLabel.SetVisible(false);
            int itemId = Global.INT32(m_data["itemId"]);
            // The true and false flags give two prices for the item. The first goes in price and
            // the second in salePrice. For example, 100 and 80 differ, so the row shows a sale,
            // greys the 100 and strikes it through.
            int priceMallType = Shop.instance.getPriceOfItem(Shop.ATTACK, itemId, true);
            int realPriceMallType = Shop.instance.getPriceOfItem(Shop.ATTACK, itemId, false);			
			price.txt = "" + priceMallType;
			salePrice.txt = "" + realPriceMallType;
			
			if(priceMallType != realPriceMallType)
			{
				bSale = true;
				price.mystyle.normal.textColor = new Color(0.76862746f, 0.76862746f, 0.76862746f, 1.0f);
				price.font = FontType.Arial14Gray;
				// The strike-through width comes from the price value, so the line matches the
				// width of the drawn number.
				deleteLine.rect.width = SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(priceMallType);
			}
			else
			{	
				bSale = false;
				price.mystyle.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				price.font = FontType.Arial18White;
			}

            btnSelect.txt = Data.getArString("Common.BuyAndUse_button");
			btnSelect.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_normal");
			btnSelect.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_down");
			// On purchase success, the row switches to the owned state with a count of 1 and
			// rebinds the button to the use path. It then uses the item at once, so one click buys
			// and applies.
			btnSelect.OnClick = new Action<object>(param =>
			{ 
				if(CheckExp(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"])) == true)
					Shop.instance.swiftBuy((int)m_data["itemId"], new Callback(() =>
																   {
																		SetOwnItemData(1);
																	    btnSelect.OnClick = new Action<object>(e => { 
																			if(CheckExp(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"])) == true)
																				useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
																			});
																		useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
															   		}));			
			});	
		}
	}
	

	/// <summary>
	/// Counts of zero or less change nothing. Writing the count back into m_data makes OkClick take
	/// the use branch instead of buying again.
	/// </summary>
	private void SetOwnItemData(int itemCount)
	{
		if(itemCount > 0)
		{
			cntLabel.image = null;
			cntLabel.txt = Data.getArString("Common.Own")+":"+itemCount;
			btnSelect.txt = Data.getArString("Common.Use_button");
			btnSelect.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal");
			btnSelect.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down");	
			cntLabel.SetVisible(true);
			bSale = false;
			price.SetVisible(false);
			m_data["count"] = itemCount;
		}
	}
	/// <summary>
	/// OK handler of CheckExp's overflow dialog. It pops the dialog, then uses or buys and uses
	/// without running CheckExp again, which accepts the overflow.
	/// </summary>
	private void OkClick()
    {
        MenuMgr.instance.PopMenu("");
		int count = Global.INT32(m_data["count"]);
		if(count > 0)
			useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
		else
			Shop.instance.swiftBuy((int)m_data["itemId"], new Callback(() =>
															   {
																	SetOwnItemData(1);
																    btnSelect.OnClick = new Action<object>(param => { 
																		if(CheckExp(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"])) == true)
																			useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
																		});
																	useItemTrue(Global.INT32(m_data["itemId"]), Global.INT32(m_data["kid"]));
													   	  }));				
    }
    private void CancelClick()
    {
        MenuMgr.instance.PopMenu("");
    }
    /// <summary>
    /// Sends the use through General. On success it pops the top menu and shows a toast with %1$s
    /// replaced by the item title. It then reloads GeneralMenu's list and sends "updateGeneralExp"
    /// to MarchMenu.
    /// </summary>
    private void useItemTrue(int itemId, int knightId)
    {
		General.instance().useExpBoost(itemId, knightId, new Callback(() => 
			{
				MenuMgr.instance.PopMenu("");

				string msg = Data.getArString("ToastMsg.General_AddExpOk").Replace("%1$s", title.txt);
				MenuMgr.instance.PushMessage(msg);

				var generalMenu = MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu;
				generalMenu.generalTab.setListData(General.instance().getGenerals());
				generalMenu.generalTab.generalList.Update();
				
				Menu marchMenu = MenuMgr.instance.GetMenu("MarchMenu") as Menu;
				marchMenu.SendMenuMessage("updateGeneralExp", null);
			}));
    }
	
    /// <summary>
    /// Same success path as useItemTrue, without the toast.
    /// </summary>
    private void UseUpgradeItem(int itemId, int knightId)
    {
		General.instance().UseUpgrade(itemId, knightId, new Callback(() => 
			{
				MenuMgr.instance.PopMenu("");
				
				var generalMenu = MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu;
				generalMenu.generalTab.setListData(General.instance().getGenerals());
				generalMenu.generalTab.generalList.Update();
				
				Menu marchMenu = MenuMgr.instance.GetMenu("MarchMenu") as Menu;
				marchMenu.SendMenuMessage("updateGeneralExp", null);
			}));
    }
	
    /// <summary>
    /// Returns true when the use may go ahead. Item ids other than the five listed always return
    /// true. For the five listed ids, GetMaxLevel returns [maxLevel, exp, bOver]. A null result or
    /// one with fewer than three entries returns false with no dialog. A nonzero bOver opens a
    /// confirm dialog showing exp and returns false, and OK then continues through OkClick.
    /// </summary>
    private bool CheckExp(int itemId, int knightId)
    {
		switch(itemId)
		{
		case 361:
		case 362:
		case 363:
		case 364:
		case 365:
			int cityId = GameMain.instance().getCurCityId();
			int lvHall = Building.instance().getMaxLevelForType(7, cityId);
			// Example: an lvHall of 4 gives a cap of 80. An lvHall of 10 uses Datas'
			// MaxKnightLevel instead of 200.
			int knightMaxLevel = lvHall * 20;
			if(lvHall == 10)
				knightMaxLevel = Datas.instance().MaxKnightLevel;
			UnityScript.Lang.Array ret = General.instance().GetMaxLevel(itemId, knightId, knightMaxLevel);
			if(ret != null && ret.length >= 3)
			{
				int maxLevel = Global.INT32(ret[0]);
				int exp = Global.INT32(ret[1]);						
				int bOver = Global.INT32(ret[2]);		
				if(bOver != 0)
				{	
					ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
					dialog.setLayout(600, 380);
					dialog.setTitleY(60);
					dialog.setContentRect(70, 140, 0, 100);
					string msg = String.Format(Data.getArString("General.GenExp_Overflow"), exp);

					MenuMgr.getInstance().PushConfirmDialog(msg, "", new Callback(OkClick), new Callback(CancelClick));
					// Button text is set after the push, on the same dialog instance that was
					// fetched and laid out above.
					dialog.setButtonText(Data.getArString("Common.Continue"), Data.getArString("Common.Cancel"));

					return false;
			
				}
				else return true;
			}
			else return false;
		}
		return true;
    }
    private void useItem(int itemId, int knightId)
    {
		//calculate knight maxlevel
		int hallLevel = (MenuMgr.getInstance().GetMenu("GeneralMenu") as GeneralMenu).GetHallLevel();
		int knightMaxLevel = hallLevel * 20;
		if(hallLevel == 10)
			knightMaxLevel = 212;
		UnityScript.Lang.Array ret = General.instance().GetMaxLevel(itemId, knightId, knightMaxLevel);
		if(ret != null && ret.length >= 3)
		{
			int maxLevel = Global.INT32(ret[0]);
			int exp = Global.INT32(ret[1]);						
			int bOver = Global.INT32(ret[2]);		
			
			if(bOver != 0)
			{			
				ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
				dialog.setLayout(600, 380);
				dialog.setTitleY(60);
				dialog.setContentRect(70, 140, 0, 100);
				MenuMgr.getInstance().PushConfirmDialog(Data.getArString("General.GenExp"), "", new Callback(OkClick), new Callback(CancelClick));
				dialog.setButtonText(Data.getArString("Common.Continue"), Data.getArString("Common.Cancel"));
			}
			else
				useItemTrue(itemId, knightId);
		}
	}
}


[System.Serializable]  
public class GenExpBoostMenu : PopMenu
{
	public Label lineLabel;
	public ScrollList listView;
	public GenExpBoostItem genExpBoostItem;
	
	public Label labelMaxLevl;
	/// <summary>
	/// Fixes the popup rect and shrinks the middle background to 210 before resetLayout positions
	/// the parts. The list is then given the row template.
	/// </summary>
	public override void Init()
	{
		base.Init();
		rect = new Rect(25,150,590,660);
		int bodyHeight = 210;
		Rect bodyRect = bgMiddleBodyPic.rect;
		bodyRect.height = bodyHeight;
		bgMiddleBodyPic.rect = bodyRect;
		resetLayout();
		listView.Init(genExpBoostItem);	
		
		title.txt = Data.getArString("Generals.Experience");
	}

	public override void DrawItem()
	{
		lineLabel.Draw();
		listView.Draw();		
		labelMaxLevl.Draw();
	}

	public override void Update()
	{
		listView.Update();
	}
	
	/// <summary>
	/// param must be a Hashtable that has a "kid" entry. The knight it names is looked up through
	/// GearManager.
	/// </summary>
	public override void OnPush(object param)
	{
		var queue = new UnityScript.Lang.Array();
		
		labelMaxLevl.SetVisible(false);
		
		int count = 0;
		HashObject itemlist = Datas.instance().itemlist();
		HashObject dict = GameMain.instance().getSeed();
		int[] itemtypes = ItemIds.GenExpBoost;
		int kid = Global.INT32((param as Hashtable)["kid"]);
		Knight knight = GearManager.Instance().GearKnights.GetKnight(kid);
		UnityScript.Lang.Array itemDatas = MyItems.instance().GetList(MyItems.Category.Attack);
		// First pass: adds each inventory item that ItemIds.IsGeneralUpgrade accepts and that
		// General.CanUpgrade allows for this knight, using the inventory quantity as the count.
		foreach(object i in itemDatas)
		{
			InventoryInfo itemData = i as InventoryInfo;
			if(!ItemIds.IsGeneralUpgrade(itemData.id))
				continue;
			Debug.Log("******knight.KnightID: " + knight.KnightID + "******itemData.id: " + itemData.id);
			Debug.Log("*******canupgrade:******" + General.instance().CanUpgrade(knight.KnightID, itemData.id));
			if(General.instance().CanUpgrade(knight.KnightID, itemData.id))
			{
				Debug.Log("====id:==" + itemData.id + "-----count:--" + itemData.quant + "@@@@@@@kid:@@" + knight.KnightID);
				queue.Push(new Boo.Lang.Hash { { "itemId", itemData.id }, { "count", itemData.quant }, { "kid", knight.KnightID } });	
			}
		}
		
		// Second pass, over the GenExpBoost ids: the count comes from the seed's "i"+id entry, or
		// 0 if that entry is missing. Ids that are not owned and not sold in the shop are skipped.
		// Ids whose max level is at or below the knight's level are skipped, so a level-50 knight
		// skips an item capped at 40.
		for(int j = 0;j < itemtypes.Length; ++j)
		{
			count = 0;
			
			if(dict["items"]["i"+itemtypes[j]] != null)
				count = Global.INT32(dict["items"]["i"+itemtypes[j]]);

			if(count == 0 && (!Shop.instance.IsItemExistInShop(itemtypes[j])))
				continue;
			
			if(knight.Level >= ItemIds.MaxLevelOfGenExpBoostItem(itemtypes[j]))
			{
				continue;
			}
			
			// This pass stores the raw "kid" from param, while the first pass stores
			// knight.KnightID.
			queue.Push(new Boo.Lang.Hash { { "itemId", itemtypes[j] }, { "count", count }, { "kid", (param as Hashtable)["kid"] } });	
		}
		
		// With no rows, the reached-max-level label is shown, and the empty queue is still set so
		// stale rows are cleared.
		if(queue.length == 0)
		{	
			labelMaxLevl.txt = Data.getArString("General.GenExp_ReachedMaxLevel");
			labelMaxLevl.SetVisible(true);
		}
		listView.SetData(queue);	
		listView.ResetPos();
	}
	
	/// <summary>
	/// Clears the rows when the popup closes, so the next OnPush starts with an empty list.
	/// </summary>
	public override void OnPopOver()
	{
		listView.Clear();
	}
}
