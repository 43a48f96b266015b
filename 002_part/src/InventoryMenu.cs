/*
 * Runs the inventory screen, with a shop tab, an optional castar shop tab and a my-items tab, plus
 * a category toolbar that picks one of five item lists. Init decides once whether the castar tab
 * exists. When it does, my items sits at tab index 2 instead of 1, so every tab check branches on
 * IsCastarTabShow. Each frame, Update and DrawItem act only on the list that matches the inherited
 * selectedTab and selectedList. Gem purchases run BuyInventory, then ConfirmBuy, then BuySucess,
 * passing the pending purchase through the itemcost, buyAmount and purchasedId fields. Castar
 * purchases and refreshes call the network and write the reply back into the game seed.
 */
using System;
using System.Collections;
using SELSAREN.DataTable;
using UnityEngine;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class InventoryMenu : ComposedMenu, IEventHandler {
	/// <summary>
	/// Owned-item lists, one per category; SelectTab maps toolbar index 0 to 4 onto general, speed,
	/// attack, production and chest.
	/// </summary>
	public ScrollList generalList;
	public ScrollList speedList;
	public ScrollList attackList;
	public ScrollList productionList;
	public ScrollList chestList;
	public ScrollList castarList;

	public Button sellButton;
	public Label sellBg;
	public Button castarBtn;
	public Label castarRefresh;
	public Label gemsIcon;
	public Button btnHelp;
	public Label castarShopBg;
	public Label castarValue;
	public Label castarProTime;

	/// <summary>
	/// Shop lists; UpdateShopList and DrawShopList pick one by selectedList, using the same 0 to 4
	/// order as the owned lists.
	/// </summary>
	public ScrollList generalShopList;
	public ScrollList speedShopList;
	public ScrollList attackShopList;
	public ScrollList productShopList;
	public ScrollList chestShopList;
	
	/// <summary>
	/// The owned list chosen by SelectTab; drawing, updating, the sell button state and the sell
	/// popup all read from this list.
	/// </summary>
	public ScrollList curList;
	public ListItem itemTemplate;
	public ListItem myItemTemplate;
	public ListItem myBulkItemTemplate;
	public ListItem castarShopItemTemplate;
	
	public ToolBar listbar;
	public ToolBar itemShop;
	
	/// <summary>
	/// Written by ConfirmBuy and read by BuySucess when the server reply arrives, so BuySucess
	/// knows which item to credit.
	/// </summary>
	private int purchasedId = 0;
	public bool bHaveData = false;
	
	/// <summary>
	/// DrawItem overwrites this every frame from listbar.Draw(), so any value set elsewhere only
	/// lasts until the next draw.
	/// </summary>
	private int selectedList = 0;
	private int selectedTitle = 0;
	
	public SimpleLabel line;
	
	private bool shopOk = false;
	/// <summary>
	/// BuyInventory stores these for BuySucess; they always hold the values of the most recent
	/// BuyInventory call.
	/// </summary>
	private int itemcost;
	private int buyAmount;

	public Label emptyBack;
	public Label empty;

	/// <summary>
	/// Discount badges: 1 is speedup, 2 general, 3 attack, 4 product and 5 chest, set in
	/// GetShopList; this is not the toolbar order.
	/// </summary>
	public Label l_discount1;
	public Label l_discount2;
	public Label l_discount3;
	public Label l_discount4;
	public Label l_discount5;

	#region property

	/// <summary>
	/// Set once in Init and read everywhere after that; it decides both the tab count and the index
	/// of the my-items tab.
	/// </summary>
	private bool IsCastarTabShow { get; set; }

	#endregion

	public override void Init(){
		base.Init();
		// General and speed lists use the single-item template, attack, production and chest use
		// the bulk template, and every shop list uses itemTemplate.
		speedList.Init(myItemTemplate);
		attackList.Init(myBulkItemTemplate);
		productionList.Init(myBulkItemTemplate);
		generalList.Init(myItemTemplate);
		chestList.Init(myBulkItemTemplate);
		castarList.Init(castarShopItemTemplate);
		
		speedShopList.Init(itemTemplate);
		attackShopList.Init(itemTemplate);
		productShopList.Init(itemTemplate);
		generalShopList.Init(itemTemplate);
		chestShopList.Init(itemTemplate);
		
		// Makes this menu the delegate for all eleven lists, so their item actions reach
		// handleItemAction.
		speedList.itemDelegate = this;
		attackList.itemDelegate = this;
		productionList.itemDelegate = this;
		generalList.itemDelegate = this;
		chestList.itemDelegate = this;
		castarList.itemDelegate = this;
		
		speedShopList.itemDelegate = this;
		attackShopList.itemDelegate = this;
		productShopList.itemDelegate = this;
		generalShopList.itemDelegate = this;
		chestShopList.itemDelegate = this;
		
		string speedup = fortress.Data.getArString("Common.Speedup");
		string combat = fortress.Data.getArString("Common.Combat");
		string resource = fortress.Data.getArString("Common.Resources");
		string gift = fortress.Data.getArString("Common.Misc");
		string chest = fortress.Data.getArString("Common.Chest");
		// This order (misc, speedup, combat, resources, chest) must match the index mapping in
		// SelectTab and UpdateShopList.
		listbar.toolbarStrings = new string[]{gift, speedup, combat, resource, chest};
		listbar.SetOnNormalTxtColor(FontColor.Orange);
		
		string shop = fortress.Data.getArString("MainChrome.ShopTab_Title");
		string myItems = fortress.Data.getArString("MainChrome.MyItemsTab_Title");

		sellButton.txt = fortress.Data.getArString("Common.Sell");
        sellButton.OnClick = SellItem;
        castarBtn.OnClick = RefreshCastarShop;

		string castar = fortress.Data.getArString("Steal.Logic_4");
		// The castar tab needs both the seed's castarSwitch flag and a finished first-time
		// experience; see ShouldShowCastarTab.
		var seed = GameMain.instance().getSeed();
		var castarSwitch = fortress.Global.ToBool(seed["castar"]["castarSwitch"]);
		IsCastarTabShow = ShouldShowCastarTab(castarSwitch);

		if (IsCastarTabShow) {
			// With the castar tab, the tab indices are shop 0, castar 1 and my items 2; without
			// it, they are shop 0 and my items 1.
			itemShop.toolbarStrings = new string[]{shop, castar, myItems};
		} else {
			itemShop.toolbarStrings = new string[]{shop, myItems};
		}


		itemShop.indexChangedFunc = SelectItemShop;
		listbar.indexChangedFunc = SelectTab;
		// Runs SelectTab for index 0 so that curList points at generalList before the first Update
		// or draw.
		SelectTab(selectedList);
		
		empty.txt = fortress.Data.getArString("Common.NoItem");
		title.txt = fortress.Data.getArString("Common.Inventory");

		l_discount1.tile.spt = TextureMgr.instance().ElseIconSpt();		
		l_discount1.tile.name = "sale_king";
		l_discount1.useTile = true;
		l_discount1.drawTileByGraphics = true;

		l_discount2.tile.spt = TextureMgr.instance().ElseIconSpt();		
		l_discount2.tile.name = "sale_king";
		l_discount2.useTile = true;
		l_discount2.drawTileByGraphics = true;

		l_discount3.tile.spt = TextureMgr.instance().ElseIconSpt();		
		l_discount3.tile.name = "sale_king";
		l_discount3.useTile = true;
		l_discount3.drawTileByGraphics = true;

		l_discount4.tile.spt = TextureMgr.instance().ElseIconSpt();		
		l_discount4.tile.name = "sale_king";
		l_discount4.useTile = true;
		l_discount4.drawTileByGraphics = true;

		l_discount5.tile.spt = TextureMgr.instance().ElseIconSpt();		
		l_discount5.tile.name = "sale_king";
		l_discount5.useTile = true;
		l_discount5.drawTileByGraphics = true;

		// Badges start hidden; GetShopList shows only the ones whose category has a discounted
		// item.
		l_discount1.SetVisible( false);
		l_discount2.SetVisible( false);
		l_discount3.SetVisible( false);
		l_discount4.SetVisible( false);
		l_discount5.SetVisible( false);

		sellBg.tile.spt = TextureMgr.instance().BackgroundSpt();
		sellBg.tile.name = "tool bar_bottom";
		sellBg.useTile = true;

		btnHelp.OnClick = ClickBtnHelp;
		// In castar mode the sell button only appears on the my-items tab, where SelectItemShop
		// turns it back on.
		if (IsCastarTabShow) {
			sellButton.SetVisible(false);
		}
	}

	/// <summary>
	/// Returns false when the switch is off. When the switch is on, it still returns false while an
	/// FTE manager exists and reports isFinished false. With no FTE manager, the switch value is
	/// returned unchanged.
	/// </summary>
	private bool ShouldShowCastarTab(bool castarSwitch) {
		var result = castarSwitch;
		if (castarSwitch) {
			if (ServiceLocator.GetFteMgr () != null
				&& !ServiceLocator.GetFteMgr ().isFinished)
				result = false;
		}
		return result;
	}

    /// <summary>
    /// In castar mode, this first hides every castar and sell widget and then shows only those that
    /// belong to the chosen index, so no widget from the previous tab stays on screen.
    /// </summary>
    public virtual void SelectItemShop(int index) {
		if (IsCastarTabShow) {
			sellButton.SetVisible(false);
			sellBg.SetVisible(false);
			castarBtn.SetVisible(false);
			gemsIcon.SetVisible(false);
			btnHelp.SetVisible(false);
			castarShopBg.SetVisible(false);
			castarValue.SetVisible(false);
			castarProTime.SetVisible(false);
			castarRefresh.SetVisible(false);

			// Castar tab: the category toolbar and discount badges are hidden, and castarList is
			// filled from the shop's current castar list.
			if (index == 1) {
				l_discount1.SetVisible( false);
				l_discount2.SetVisible( false);
				l_discount3.SetVisible( false);
				l_discount4.SetVisible( false);
				l_discount5.SetVisible( false);

				listbar.SetVisible(false);
				sellBg.SetVisible(true);
				castarRefresh.SetVisible(true);

				castarList.SetData(Shop.instance.castarShopList);
				castarBtn.SetVisible(true);
				btnHelp.SetVisible(true);
				castarShopBg.SetVisible(true);
				castarValue.SetVisible(true);

				var result = GameMain.instance().getSeed();
				// The label shows the current castar value and its cap from the seed, for example
				// 120 and 500, formatted through Steal.Logic_1.
				var castarValueInt = fortress.Global.INT64(result["castar"]["castarValue"]);
				var cape = fortress.Global.INT64(result["castar"]["cap"]);
				castarValue.txt = string.Format(fortress.Data.getArString("Steal.Logic_1"), castarValueInt, cape);

				// Until FormatRefreshTimeLeft replaces it, the button text is the seed's refresh
				// price followed by the refresh label.
				castarBtn.txt = fortress.Global.INT32(result["castar"]["refreshPrice"]) + " "
					+ fortress.Data.getArString("Allianceboss.refresh");
			} else if (index == 0) {
				listbar.SetVisible(true);
				loadShopData();
			} else if (index == 2 && selectedList == 4) {
				listbar.SetVisible(true);
				chestList.SetData(MyItems.instance().GetList(MyItems.Category.Chest));
			} else {
				listbar.SetVisible(true);
			}

			// On the my-items tab, the sell button is shown again, and SellButtonVisibleStatus
			// then decides whether it is enabled.
			if (index == 2) {
				sellButton.SetVisible(true);
				SellButtonVisibleStatus();
			}
		} else {
			if (index == 0) {
				listbar.SetVisible(true);
				loadShopData();
			} else if (index == 1 && selectedList == 4) {
				listbar.SetVisible(true);
				chestList.SetData(MyItems.instance().GetList(MyItems.Category.Chest));
			}
		}
	}

	/// <summary>
	/// The button starts disabled and is enabled as soon as any item in curList has a nonzero
	/// castarValue or goldValue. The sell background is then shown on every tab except the shop.
	/// </summary>
	public virtual void SellButtonVisibleStatus() {

		ChangeSellButtonImage(true);
		sellBg.SetVisible(false);

		var items = curList.Datas;
		for (int i = 0; i < items.length; i++) {
			InventoryInfo info = items[i] as InventoryInfo;
			if (info.castarValue != 0 || info.goldValue != 0) {
				ChangeSellButtonImage(false);
				break;
			}
		}

		var index = itemShop.selectedIndex;
		if (index != 0) {
			sellBg.SetVisible(true);
		}
	}

	/// <summary>
	/// Keeps the disabled flag and the button colour in step: grey when disabled, blue when
	/// enabled.
	/// </summary>
	private void ChangeSellButtonImage(bool disableFlag) {
		sellButton.disabled = disableFlag;
		if (disableFlag) {
			sellButton.changeToGrey();
		} else {
			sellButton.changeToBlue();
		}
	}

	/// <summary>
	/// Opens the sell popup with the sellable items from the current list, titled with the selected
	/// category name.
	/// </summary>
	private void SellItem(){
		var items = SellItemArray();
		Hashtable param = new Hashtable();
		param.Add("items", items);
		param.Add("name",  listbar.toolbarStrings[listbar.selectedIndex]);
		MenuMgr.instance.PushMenu("SellItemPopup", param, "trans_pop");
	}

	/// <summary>
	/// Uses the same filter as SellButtonVisibleStatus, so the popup receives exactly the items
	/// that enabled the button.
	/// </summary>
	private Array SellItemArray() {
		Array result = new Array();
		var items = curList.Datas;
		for (int i = 0; i < items.length; i++) {
			InventoryInfo info = items[i] as InventoryInfo;
			if (info.castarValue != 0 || info.goldValue != 0) {
				result.push(info);
			}
		}
		return result;
	}
	
	/// <summary>
	/// An index outside 0 to 4 leaves curList unchanged. Chest data is reloaded only when the
	/// my-items tab is active, which is index 2 with the castar tab and 1 without it.
	/// </summary>
	public override void SelectTab( int index){
		if( index == 0)
			curList = generalList;
		else if( index == 1)
			curList = speedList;
		else if( index == 2)
			curList = attackList;
		else if( index == 3)
			curList = productionList;
		else if (index == 4) {
			curList = chestList;
			if (IsCastarTabShow) {
				if (selectedTab == 2) {
					chestList.SetData(MyItems.instance().GetList(MyItems.Category.Chest));
				}
			} else {
				if (selectedTab == 1) {
					chestList.SetData(MyItems.instance().GetList(MyItems.Category.Chest));
				}
			}
		}
		// The category change can change which items are sellable, so the button state is
		// recomputed.
		if (IsCastarTabShow) {
			SellButtonVisibleStatus();
		}
	}
	
	/// <summary>
	/// Per frame, only the list of the visible tab is updated. The castar tab also refreshes both
	/// countdown texts each frame, so they tick down while open.
	/// </summary>
	public override void Update(){
		base.Update();

		if (IsCastarTabShow) {
			if (selectedTab == 0) {
				UpdateShopList();
			} else if (selectedTab == 1) {
				UpdateCastarShopList();
				FormatTimeLeft();
				FormatRefreshTimeLeft();
			} else if (selectedTab == 2) {
				UpdateItemList();
			}
		} else {
			if (selectedTab == 0) {
				UpdateShopList();
			} else if (selectedTab == 1) {
				UpdateItemList();
			}
		}
	}

	/// <summary>
	/// Remaining protection is the seed's protectTime minus the current unix time; for example,
	/// 1000 minus 940 leaves 60 seconds, shown in red. At zero or below, a fixed green
	/// Steal.Logic_7 text is shown instead.
	/// </summary>
	public virtual void FormatTimeLeft() {
		var result = GameMain.instance().getSeed();
		var protectTime = fortress.Global.INT64(result["castar"]["protectTime"]);
		var timeLeft = (int)(protectTime - GameMain.unixtime());
		if (timeLeft > 0) {
			TimeSpan span = new TimeSpan(timeLeft * System.TimeSpan.TicksPerSecond);
			var coloredTime = "<color=\"#fd0000\">" + fortress.Global.timeFormatStr(timeLeft) + "</color>";
			castarProTime.txt = string.Format(fortress.Data.getArString("Steal.Logic_12"), coloredTime);
			castarProTime.SetVisible(true);
		} else {
			castarProTime.SetVisible(true);
			var coloredTime = "<color=\"#00a948\">" + fortress.Data.getArString("Steal.Logic_7") + "</color>";
			castarProTime.txt = coloredTime;
		}
	}

	/// <summary>
	/// While refreshTime is still in the future, this shows a red countdown and the gems icon. Once
	/// it has passed, the button switches to the centred Steal.Logic_17 text and the icon and
	/// countdown are hidden.
	/// </summary>
	public virtual void FormatRefreshTimeLeft() {
		var result = GameMain.instance().getSeed();
		var protectTime = fortress.Global.INT64(result["castar"]["refreshTime"]);
		var timeLeft = (int)(protectTime - GameMain.unixtime());
		if (timeLeft > 0) {
			TimeSpan span = new TimeSpan(timeLeft * System.TimeSpan.TicksPerSecond);
			var coloredTime = "<color=\"#fd0000\">" + fortress.Global.timeFormatStr(timeLeft) + "</color>";
			castarRefresh.txt = string.Format(fortress.Data.getArString("Steal.Logic_13"), coloredTime);
			gemsIcon.SetVisible(true);
			castarRefresh.SetVisible(true);
		} else {
			castarBtn.txt = fortress.Data.getArString("Steal.Logic_17");
			castarBtn.mystyle.alignment = TextAnchor.MiddleCenter;
			castarBtn.mystyle.padding.left = 0;
			gemsIcon.SetVisible(false);
			castarRefresh.SetVisible(false);
		}
	}
	
	/// <summary>
	/// In castar mode every castar widget is drawn every frame whatever the tab, so the visibility
	/// set in SelectItemShop and OnPush decides which of them appear.
	/// </summary>
	public override void DrawItem(){
		selectedList = listbar.Draw();
		if (IsCastarTabShow) {
			if (selectedTab == 0) {
				DrawShopList();
			} else if (selectedTab == 1) {
				castarList.Draw();
			} else if (selectedTab == 2) {
				DrawItemList();
			}

			sellBg.Draw();
			castarShopBg.Draw();
			sellButton.Draw();
			castarBtn.Draw();
			castarRefresh.Draw();
			gemsIcon.Draw();
			btnHelp.Draw();
			castarValue.Draw();
			castarProTime.Draw();
		} else {
			if (selectedTab == 0) {
				DrawShopList();
			} else if (selectedTab == 1) {
				DrawItemList();
			}
		}
	}
	
	public virtual void UpdateItemList(){
		curList.Update();
	}
	public virtual void UpdateCastarShopList(){
		castarList.Update();
	}
	/// <summary>
	/// An out-of-range selectedList updates no shop list.
	/// </summary>
	public virtual void UpdateShopList(){
		if( selectedList == 0)
			generalShopList.Update();
		else if( selectedList == 1)
			speedShopList.Update();
		else if( selectedList == 2)
			attackShopList.Update();
		else if( selectedList == 3)
			productShopList.Update();
		else if( selectedList == 4)
			chestShopList.Update();
	}
	
	/// <summary>
	/// Re-reads data into every shop and owned list; this runs after a gem purchase and on an
	/// UpdateItem notification.
	/// </summary>
	public virtual void UpdateInventoryItemCount(){
		generalShopList.UpdateData();
		speedShopList.UpdateData();
		attackShopList.UpdateData();
		productShopList.UpdateData();
		chestShopList.UpdateData();

		generalList.UpdateData();
		speedList.UpdateData();
		attackList.UpdateData();
		productionList.UpdateData();
		chestList.UpdateData();
		castarList.UpdateData();
	}
	
	/// <summary>
	/// All five badges are drawn before the shop list whichever category is selected; their
	/// visibility comes from GetShopList.
	/// </summary>
	public virtual void DrawShopList(){
		l_discount1.tile.spt.edge = 0;
		l_discount1.Draw();
		l_discount2.Draw();
		l_discount3.Draw();
		l_discount4.Draw();
		l_discount5.Draw();
		
		if (selectedList == 0)
			generalShopList.Draw();
		else if (selectedList == 1)
			speedShopList.Draw();
		else if (selectedList == 2)
			attackShopList.Draw();
		else if (selectedList == 3)
			productShopList.Draw();
		else if (selectedList == 4)
			chestShopList.Draw();
	}

	/// <summary>
	/// If the current list has no rows, the empty background and the no-item text are drawn
	/// instead.
	/// </summary>
	public virtual void DrawItemList(){
		if (curList.GetDataLength() > 0){
			curList.Draw();
		}else{
			emptyBack.Draw();
			empty.Draw();
		}
	}

	public override void DrawBackground () {
		base.DrawBackground();
	}
	
	/// <summary>
	/// A truthy param is read as a Hashtable. Its selectedTab and selectedList keys choose the
	/// starting tabs, and without selectedList the category falls back to Shop.FocusTab. Any other
	/// param opens on the shop tab.
	/// </summary>
	public override void OnPush (object param)
	{
		base.OnPush (param);

		if (Global.ToBool(param)) {
			if ((param as Hashtable)["selectedTab"] != null)
				itemShop.selectedIndex = fortress.Global.INT32((param as Hashtable)["selectedTab"]);

			if ((param as Hashtable)["selectedList"] != null)
				listbar.selectedIndex = fortress.Global.INT32((param as Hashtable)["selectedList"]);
			else
				listbar.selectedIndex = Shop.FocusTab;
		}else{
			itemShop.selectedIndex = 0;
		}
		
		// This reset only lasts until the next DrawItem reads listbar again.
		selectedList = 0;
		GetItemList(null);
		loadShopData();
		menuHead.rect.height = 150;
		menuHead.setTitle(Data.getArString("Common.Inventory"));
		menuHead.updateGold();
		
		// Every castar widget starts hidden and the sell button starts disabled. In castar mode
		// the sell state is recomputed straight away from curList.
		ChangeSellButtonImage(true);
		sellBg.SetVisible(false);
		castarBtn.SetVisible(false);
		castarRefresh.SetVisible(false);
		gemsIcon.SetVisible(false);
		btnHelp.SetVisible(false);
		castarShopBg.SetVisible(false);
		castarValue.SetVisible(false);
		castarProTime.SetVisible(false);
		if (IsCastarTabShow) {
			SellButtonVisibleStatus();
		}
	}
	
	/// <summary>
	/// The argument is ignored. This loads the five owned lists from MyItems and scrolls each one
	/// to the top; castarList is filled only when the castar tab is selected.
	/// </summary>
	public virtual void GetItemList(object result){
		
		MyItems shopInventory = MyItems.instance();
		speedList.SetData(shopInventory.GetList(MyItems.Category.Speed));
		generalList.SetData(shopInventory.GetList(MyItems.Category.General));
		productionList.SetData(shopInventory.GetList(MyItems.Category.Product));
		attackList.SetData(shopInventory.GetList(MyItems.Category.Attack));
		chestList.SetData(shopInventory.GetList(MyItems.Category.Chest));

		speedList.ResetPos();
		generalList.ResetPos();
		productionList.ResetPos();
		attackList.ResetPos();
		chestList.ResetPos();
		
	}
	
	/// <summary>
	/// Clears every list when the menu is popped. curList is always one of the owned lists, so
	/// clearing it is a repeat.
	/// </summary>
	public override void OnPopOver()
	{
		generalList.Clear();
		speedList.Clear();
		attackList.Clear();
		productionList.Clear();
		chestList.Clear();
		castarList.Clear();
		
		generalShopList.Clear();
		speedShopList.Clear();
		castarList.Clear();
		attackShopList.Clear();
		productShopList.Clear();
		chestShopList.Clear();
		
		curList.Clear();

		base.OnPopOver();
	}
	
	/// <summary>
	/// Only runs while the menu is Active. The general shop list keeps only items whose visible
	/// flag is set, and the other categories are shown as they are. The shop icon in the main
	/// chrome is updated in either case.
	/// </summary>
	public virtual void GetShopList()
	{
		if (Active) {
            Array general = Shop.instance.dataGeneral;
            Array generalVisible = new Array();
            for (int i = 0, count = general.length; i < count; i++) {
                InventoryItemData itemData = general[i] as InventoryItemData;
                if (itemData.visible) {
                    generalVisible.Add(itemData);
                }
            }

            speedShopList.SetData(Shop.instance.dataSpeed);
            generalShopList.SetData(generalVisible);
            productShopList.SetData(Shop.instance.dataProduct);
            attackShopList.SetData(Shop.instance.dataAttack);
            chestShopList.SetData(Shop.instance.dataChest);
            // Clearing updateShop makes the next loadShopData reuse this cached data instead of
            // fetching it again.
            Shop.instance.updateShop = false;

            // Badges are reset before being re-evaluated, so a category that lost its discount
            // hides its badge.
            l_discount1.SetVisible(false);
            l_discount2.SetVisible(false);
            l_discount3.SetVisible(false);
            l_discount4.SetVisible(false);
            l_discount5.SetVisible(false);

            if (Shop.instance.HasDiscountItem(Shop.SPEEDUP))
                l_discount1.SetVisible(true);
            if (Shop.instance.HasDiscountItem(Shop.GENERAL))
                l_discount2.SetVisible(true);
            if (Shop.instance.HasDiscountItem(Shop.ATTACK))
                l_discount3.SetVisible(true);
            if (Shop.instance.HasDiscountItem(Shop.PRODUCT))
                l_discount4.SetVisible(true);
            if (Shop.instance.HasDiscountItem(Shop.CHEST))
                l_discount5.SetVisible(true);
        }
		
		MenuMgr.instance.MainChrom.UpdateShopIcon();
	}
	
	/// <summary>
	/// If the amount is missing or zero, no purchase is made and the item counts are just
	/// refreshed. If the gem check fails, nothing else happens here.
	/// </summary>
	public virtual void BuyInventory(object param){
		Hashtable result = param as Hashtable;
		var seed = GameMain.instance().getSeed();
		
		var itemId = Global.INT32(result["iid"]);
		itemcost = Global.INT32(result["price"]);
		buyAmount = (result["amount"] == null) ? 0 : Global.INT32(result["amount"]);
		if( buyAmount == 0){
			UpdateInventoryItemCount();
		}else{
			if(Payment.instance().CheckGems(itemcost)){			
                // When the ITEM_PURCHASE_CONFIRM preference is 1, which is also its default when
                // unset, a confirm dialog is shown and calls ConfirmBuy only on confirm; otherwise
                // the purchase is sent at once.
                if (PlayerPrefs.GetInt("ITEM_PURCHASE_CONFIRM", 1) == 1)
                {
					GameObject go = MenuMgrCS.getInstance().PushNGUIMenuPane (NGUIMenuPaneName.BuyItemConfirm);
					fortress.Views.Inventory.BuyItemConfirm ctr = go.GetComponent<fortress.Views.Inventory.BuyItemConfirm> ();
					ctr.InitData(Global.ToString(result["itemName"]), buyAmount, itemcost,
					             ()=> {ConfirmBuy(itemId, buyAmount, this.BuySucess);}
					             );
                }
                else
                {
                    ConfirmBuy(itemId, buyAmount, this.BuySucess);
                }
                return;
			}
		}
	}
	
	/// <summary>
	/// The cost is price times amount, checked against the seed's castarValue; for example, price
	/// 50 and amount 3 need at least 150. If that is short, an error with Steal.Logic_14 is pushed
	/// and no request is sent.
	/// </summary>
	public virtual void BuyCastarShop(object param){
		Hashtable result = param as Hashtable;
		
		var itemId = Global.INT32(result["iid"]);
		var itemPrice = Global.INT32(result["price"]);
		var amount = Global.INT32(result["amount"]);
		var index = Global.INT32(result["index"]);
		
		var seed = GameMain.instance().getSeed();
		var castarCoins = fortress.Global.INT64(seed["castar"]["castarValue"]);
		var myValue = itemPrice * amount;
		if (castarCoins >= myValue) {
			// On an ok reply, the new castar value is written into the seed and the label, each
			// entry of the update_items map (item id to count) is added to MyItems, and the castar
			// shop is rebuilt if the reply carries one.
			fortress.Effect buySuccesfulCallback = (HashObject buyresult) => {
				if (fortress.Global.ToBool(buyresult["ok"])) {
					var seed2 = GameMain.instance().getSeed();
					if (buyresult["castar"]["castarValue"] != null) {
						seed2["castar"]["castarValue"].Value = fortress.Global.INT32(buyresult["castar"]["castarValue"]);
						var castarValueNow = fortress.Global.INT64(seed2["castar"]["castarValue"]);
						var capNow = fortress.Global.INT64(seed2["castar"]["cap"]);
						castarValue.txt = string.Format(fortress.Data.getArString("Steal.Logic_1"), castarValueNow, capNow);
					}
					if (buyresult["update_items"] != null) {
						var updateItemsMap = buyresult["update_items"];
						var ids = _Global.GetObjectKeys(updateItemsMap);
						for (int i = 0; i < ids.length; i++) {
							var id = fortress.Global.INT32(ids[i]);
							var count = fortress.Global.INT32(updateItemsMap[((string)ids[i])]);
							MyItems.instance().AddItem(id, count);
						}
					}
					if (buyresult["castarShop"] != null) {
						Shop.instance.InitCastarShop(buyresult["castarShop"]);
						castarList.SetData(Shop.instance.castarShopList);
					}
					MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.BuySuccess"));
				}
			};
			UnityNet.BuyCastarInventory(itemId, amount, index, buySuccesfulCallback);
		} else {
			ErrorDialog dialog = ErrorMgr.instance().m_errorDialog;
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Steal.Logic_14"));
		}
	}
	
	/// <summary>
	/// A refresh is free once refreshTime has passed, so the cost stays 0 and no gem check runs.
	/// Before that, it costs the seed's refreshPrice in gems and needs enough of them.
	/// </summary>
	public virtual void RefreshCastarShop() {
		var seed = GameMain.instance().getSeed();
		var refreshTimeLimit = fortress.Global.INT64(seed["castar"]["refreshTime"]);
		var timeLeft = (int)(refreshTimeLimit - GameMain.unixtime());
		bool enough = true;
		int refreshCost = 0;
		if (timeLeft > 0) {
			refreshCost	= fortress.Global.INT32(seed["castar"]["refreshPrice"]);
			enough = Payment.instance().CheckGems(refreshCost);
		}
		if (enough) {
			// The callback captures refreshCost as it was when the request was made, so gems are
			// only subtracted for a paid refresh, and only when the reply carries a new
			// castarShop.
			fortress.Effect refreshSuccesfulCallback = (HashObject result) => {
				if (fortress.Global.ToBool(result["ok"])) {
					if (result["castarShop"] != null) {
						Shop.instance.InitCastarShop(result["castarShop"]);
						castarList.SetData(Shop.instance.castarShopList);
						Payment.instance().SubtractGems(refreshCost);
					}
					if (result["castar"] != null) {
						// The new price and time are written into the seed, so
						// FormatRefreshTimeLeft and the next refresh use them.
						seed["castar"]["refreshPrice"].Value = fortress.Global.INT32(result["castar"]["refreshPrice"]);
						seed["castar"]["refreshTime"].Value = fortress.Global.INT64(result["castar"]["refreshTime"]);
						var newRefreshCost = fortress.Global.INT32(seed["castar"]["refreshPrice"]);
						// A positive price shows the price text left-aligned with padding 54
						// beside the gems icon; a zero price shows the centred Steal.Logic_17 text
						// without the icon.
						if (newRefreshCost > 0) {
							castarBtn.txt = newRefreshCost + " " + fortress.Data.getArString("Allianceboss.refresh");
							castarBtn.mystyle.alignment = TextAnchor.MiddleLeft;
							castarBtn.mystyle.padding.left = 54;
							gemsIcon.SetVisible(true);
						} else {
							castarBtn.txt = fortress.Data.getArString("Steal.Logic_17");
							castarBtn.mystyle.alignment = TextAnchor.MiddleCenter;
							castarBtn.mystyle.padding.left = 0;
							gemsIcon.SetVisible(false);
						}
					}
				}
			};
			UnityNet.RefreshCastarShopItems(refreshSuccesfulCallback);
		}
	}
	
	/// <summary>
	/// purchasedId is set right after the request is issued, and BuySucess reads it when the reply
	/// comes back.
	/// </summary>
	public virtual void ConfirmBuy(int itemId, int buyAmount, fortress.Effect okFunc){
		UnityNet.BuyInventory(itemId, buyAmount, okFunc);
		purchasedId = itemId;
	}
	
	/// <summary>
	/// If the reply reports a positive gems value, it replaces the stored itemcost and the shop
	/// data is reloaded. That cost is then subtracted, marked world gems when the reply says so,
	/// and buyAmount of purchasedId is credited.
	/// </summary>
	public virtual void BuySucess(HashObject result){
		var seed = GameMain.instance().getSeed();
		
		bool isWorldGem = false;
		if (result["isWorldGem"] != null)
			isWorldGem = (bool)result["isWorldGem"].Value;
		
		if( Global.INT32(result["gems"]) > 0){
			itemcost = Global.INT32(result["gems"]);
			loadShopData();
		}			
		
		Payment.instance().SubtractGems( itemcost, isWorldGem);
		MyItems.instance().AddItem(purchasedId, buyAmount);
		UpdateInventoryItemCount();
		
		MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.BuySuccess"));
		
		// Updates the header gem count straight away from Payment's display value.
		menuHead.l_gem.txt = Payment.instance().DisplayGems + string.Empty;
	}
	
	/// <summary>
	/// UpdateItem re-reads every list and UpdateShopData rebuilds the shop lists; other
	/// notification types are ignored.
	/// </summary>
	public override void handleNotification(string type, object body)
	{
		switch (type) {
		case "UpdateItem":
			UpdateInventoryItemCount();
			break;
		case "UpdateShopData":
			loadShopData();
			break;
		}
	}
	
	public static void BuyFail( object result){
	}

	/// <summary>
	/// If Shop marks its data as stale, it is fetched first and GetShopList runs as the callback;
	/// otherwise the lists are built from the cached data.
	/// </summary>
	public virtual void loadShopData(){
		if( Shop.instance.updateShop){
			Shop.instance.getShopData(new DelegateCallable(GetShopList), true);
		}else{
			GetShopList();
		}	
	}

    /// <summary>
    /// Opens the in-game help page with type other and key castar, titled with the castar tab name.
    /// </summary>
    public virtual void ClickBtnHelp() {
        InGameHelpSetting igh = new InGameHelpSetting();
        igh.type = "other";
        igh.key = "castar";
        igh.name = fortress.Data.getArString("Steal.Logic_4");
        MenuMgr.instance.PushMenu("InGameHelp", igh, "trans_horiz");
    }

	/// <summary>
	/// For updateable, a nonzero value turns it on and zero turns it off, applied to all eleven
	/// lists at once. UseUpgrade is accepted and ignored.
	/// </summary>
	public override void handleItemAction(string action, object param)
	{
		Hashtable tb;
		switch(action)
		{
		case "updateable":
            tb = param as Hashtable;
            bool updateable = Global.INT32(tb["updateable"]) == 0 ? false : true;
			speedList.updateable = updateable;
			attackList.updateable = updateable;
			productionList.updateable = updateable;
			generalList.updateable = updateable;
			chestList.updateable = updateable;
			castarList.updateable = updateable;

			speedShopList.updateable = updateable;
			attackShopList.updateable = updateable;
			productShopList.updateable = updateable;
			generalShopList.updateable = updateable;
			chestShopList.updateable = updateable;
			break;
		case "UseUpgrade":
			break;
		}
	}
	
	
}
