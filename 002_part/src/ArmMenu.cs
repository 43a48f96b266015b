/*
 * Runs a gear menu whose tabs cover level-up, enhance and gem embedding for one arm. Init hands
 * scene widgets to the GearItems singleton, sets the background, copies the header and builds the
 * tab bar, either with all three names or only with the features the gear controller reports as
 * open. OnPush reads a Hashtable, updates GearData, lays out the frame, sets the title and selects
 * a tab through OnMenuTabChangedBySwitch. That method turns the toolbar position into an item
 * index by matching localized tab names, then runs an unlock check whose failure callback shows a
 * locked prompt. The selected item index lives in tabControl.MappingIndex and lastMappingIndex,
 * and the notification handlers use it to reach the active tab.
 */
using System;
using UnityEngine;
using Boo.Lang;
using System.Collections;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class ArmMenu : Menu 
{
	/// <summary>
	/// Template only: InitMenuHead instantiates a copy into mMenuHead, and OnPopOver destroys that
	/// copy.
	/// </summary>
	public MenuHead baseMenuHead;
	public TabControl tabControl;
	private MenuHead mMenuHead;
	
	/// <summary>
	/// These widgets are passed to the GearItems singleton in InitGearItems before its Init runs.
	/// </summary>
	public GearScrollViewItem item;
	public Button backgroundButton;
	public Label weaponImage;
	public StarLevel star;
	public StoneItem stoneItem;
	public Label number;
	public FlashLabel flash;
	
	public Label lockedPrompt;
	public Label tabNameWhenNotOpened;
	/// <summary>
	/// Item index currently shown; -1 means nothing has been shown yet, so no item needs hiding on
	/// the first tab change.
	/// </summary>
	private int lastMappingIndex = -1;
	
	public ArcSelectControl arcSelectControl1;
	public ArcSelectControl arcSelectControl2;
	
	/// <summary>
	/// When false, DrawItem draws the header only during Repaint events.
	/// </summary>
	private bool enableTabClick = true;
	private bool enableScrollTouch = true;
	public bool isBack = true;
	
	[SerializeField]
	private Label jewelNewNotification;
	
	public override void Init()
	{
		base.Init();	
		InitGearItems();
		InitBackground();
		InitMenuHead();
		InitTabControl();
		// Resets a static state shared by every GearScrollViewItem each time this menu
		// initializes.
		GearScrollViewItem.CurShowState = 0;
	}

	public virtual void SetEnableTabClick (bool _param)
	{
		enableTabClick = _param;
		tabControl.EnableBarClick = _param;
	}
	
	public virtual void SetEnableScroll(bool _param)
	{
		// Item 0 is taken to be the level-up tab.
		GearArmLevelUpgrade tabItem = (tabControl.Items)[0] as GearArmLevelUpgrade;
		tabItem.enableScrollTouch = _param;
	}
	
	private void InitGearItems()
	{
		GearItems.Instance().item = item;
		GearItems.Instance().backgroundButton = backgroundButton;
		GearItems.Instance().weaponImage = weaponImage;
		GearItems.Instance().stoneItem = stoneItem;
		GearItems.Instance().star = star;
		GearItems.Instance().number = number;
		GearItems.Instance().flash = flash;
		GearItems.Instance().Init();
	}
	
	private void InitTabControl()
	{
		enableTabClick = true;
		// In controller mode only opened features get tabs; otherwise all three names are shown in
		// fixed order.
		if (ServiceLocator.GetGearSysController().IsInControling)
			InitTabCtlBySysSwitch();
		else
		{	
			tabControl.OnSetTitle = SetTitle;
			tabControl.Init();
			string[] names = new string[3] {
				fortress.Data.getArString("Common.EquipmentLvUpTab"),
				fortress.Data.getArString("Common.EquipmentEnhanceTab"),
				fortress.Data.getArString("Common.EquipmentGemTab")
			};			
			tabControl.ToolBarNames = names;
		}
	}
	
	private void InitTabCtlBySysSwitch()
	{
		tabControl.OnSetTitle = SetTitle;
		tabControl.CheckIndexValid = CheckTabIndexValid;
		tabControl.Init();
		tabControl.OnTabChanged = OnMenuTabChangedBySwitch;
		// Names keep the order level-up, enhance, gem but skip closed features, so toolbar
		// positions can differ from item indices. For example, if only enhance and gem are open,
		// toolbar position 0 is enhance, which maps to item 1.
		Array names = new Array();
		if (ServiceLocator.GetGearSysController().IsOpenSwallow())
			names.Push(fortress.Data.getArString("Common.EquipmentLvUpTab"));
		if (ServiceLocator.GetGearSysController().IsOpenStrengthen())
			names.Push(fortress.Data.getArString("Common.EquipmentEnhanceTab"));
		if (ServiceLocator.GetGearSysController().IsOpenEmbed())
			names.Push(fortress.Data.getArString("Common.EquipmentGemTab"));
		string[] toolBarNames = new string[ names.Count ];
		for (int i = 0; i < names.Count; ++i)
			toolBarNames[i] = names[i] as string;
		tabControl.ToolBarNames = toolBarNames;
		// With zero or one name the toolbar is hidden, and AutoLayoutByTabControl shows the single
		// name as a label instead.
		if (tabControl.ToolBarNames.Length <= 1)
			tabControl.toolBar.SetVisible(false);
		else
			tabControl.toolBar.SetVisible(true);
		// Every item starts hidden; OnMenuTabChangedBySwitch shows the chosen one only after its
		// unlock check passes.
		for (int j = 0; j < tabControl.Items.Length; ++j )
			tabControl.Items[j].SetVisible(false);
	}	
	
	private void DefaultLayoutByTabControl()
	{
		// Default frame: y 146 and height 46, set before AutoLayoutByTabControl may move y.
		int hei = 146;
		Rect rect = frameTop.rect;
		rect.y = hei;
		frameTop.rect = rect;
		hei = 46;
		rect = frameTop.rect;
		rect.height = hei;
		frameTop.rect = rect;
	}
	
	private void AutoLayoutByTabControl()
	{
		DefaultLayoutByTabControl();
		//ToolBar不显示
		if (tabControl.ToolBarNames.Length <= 1)
		{
			// With a single tab, the frame moves up to the tab control's y, taking the place of
			// the hidden toolbar.
			float yPos = tabControl.rect.y;
			Rect rect = frameTop.rect;
			rect.y = yPos;
			frameTop.rect = rect;
			tabNameWhenNotOpened.txt = tabControl.ToolBarNames[0];
			(tabNameWhenNotOpened as UIObject).SetVisible(true);
		}
		else
		{
			(tabNameWhenNotOpened as UIObject).SetVisible(false);
		}
	}
	
	private void InitBackground()
	{
		// Opaque white, so the background is drawn untinted.
		m_color = new Color(1f,1f,1f,1f);
		bgMiddleBodyPic.name = "ui_bg_wood";
		bgMiddleBodyPic.spt = TextureMgr.instance().BackgroundSpt();
	}
	
	private void InitMenuHead()
	{
		mMenuHead = Instantiate( baseMenuHead ) as MenuHead;
		mMenuHead.Init();
		mMenuHead.leftHandler = new Action(menuLeftHandler);
	}
	
	private void menuLeftHandler()
	{
		// Pops this menu first. When the gear system is open and no GeneralMenu is on the stack,
		// it pushes BlackSmithMenu with index 1 and the building info for building type 15.
		MenuMgr.instance.PopMenu( "" );		
		if (ServiceLocator.GetGearSysController().IsOpenGearSys()
		    && (!MenuMgr.instance.hasMenuByName("GeneralMenu")))
		{
			Hashtable info = new Hashtable();
			int key = Building.instance().getPositionForType(15);
			Building.BuildingInfo bInfo = Building.instance().buildingInfo(key, 15);
			info.Add("index",1);
			info.Add("info",bInfo);
			MenuMgr.instance.PushMenu ("BlackSmithMenu", info);
		}
	}
	
	private void SetDefaultLayout()
	{
		// Outside controller mode both labels are hidden; in controller mode their state is left
		// to AutoLayoutByTabControl and OnTabLocked.
		if (!ServiceLocator.GetGearSysController().IsInControling)
		{
			lockedPrompt.SetVisible(false);
			tabNameWhenNotOpened.SetVisible(false);
		}
		AutoLayoutByTabControl();
	}
	
	public virtual void SetTitle (string title)
	{
		mMenuHead.l_title.txt = title;
	}
	
	public override void Update()
	{
		base.Update();		
		mMenuHead.Update();
		tabControl.Update();
	}
	
	public override int Draw()
	{
		base.Draw();
		return 0;
	}
	
	override public void DrawBackground()
	{
		// 有子菜单存在时，不需要背景
		if (!(tabControl.ToolBarNames.Length > 1))
		{
			base.DrawBackground();
			if (Event.current.type == EventType.Repaint)
				DrawMiddleBg(640);
			
			mMenuHead.Draw();
		}
		else
			base.DrawBackground();
	}
	
	public override void DrawItem()
	{
		base.DrawItem();
		
		// Equivalent to enableTabClick or Repaint. With clicks disabled the header is still
		// painted but skipped for input events.
		if (enableTabClick || (!enableTabClick && Event.current.type == EventType.Repaint))
		{
			if (tabControl.ToolBarNames.Length > 1)
				mMenuHead.Draw();
		}
		
		// The labels are drawn after the tab items, so they appear on top.
		tabControl.DrawToolBar();
		tabControl.DrawItems();
		
		tabNameWhenNotOpened.Draw();
		lockedPrompt.Draw();
	}

	public override void DrawMiddleBg(int width,int startx)
	{
		bgMiddleBodyPic.Draw(new Rect(startx, bgMiddleBodyPic.rect.y, width, bgMiddleBodyPic.rect.height), false);
	}
	
	public override void OnPush(object param)
	{
		base.OnPush(param);

		// "currentarm" and "UIIndex" must be present as boxed ints, because unboxing a missing
		// entry throws; "arms" and "armItem" are optional.
		Hashtable param1 = param as Hashtable;
		int uiIndex = 0;
		if (param1 != null)
		{
			int _param = (int)param1["currentarm"];
			Arm[] arms = param1["arms"] as Arm[];
			uiIndex = (int)param1["UIIndex"];
			if (arms != null)
				GearData.Instance().Arms = arms;
			//武器动态更新数据才放在这里
			if (param1["armItem"] != null)
				GearData.Instance().OnArmChanged(null, (param1["armItem"] as Arm));
			else
				GearData.Instance().CurrentArmIndex = _param;
		}
		
		tabControl.OnPush(param);
		
		SetDefaultLayout();
		if (param1 != null && param1["armItem"] != null)
		{
			// The title key is "gearName.g" plus the arm's GDSID; for example GDSID 1001 gives
			// "gearName.g1001".
			SetTitle( fortress.Data.getArString("gearName.g" + (param1["armItem"] as Arm).GDSID));
			currentArm =  param1["armItem"] as Arm;
		}
		else
		{
			SetTitle( fortress.Data.getArString("gearName.g" + GearData.Instance().CurrentArm.GDSID));
			currentArm =  GearData.Instance().CurrentArm;
		}
		// uiIndex is a toolbar position. MappingIndex is preset to it, and
		// OnMenuTabChangedBySwitch overwrites it only if the tab turns out to be unlocked.
		tabControl.toolBar.selectedIndex = uiIndex;
		tabControl.MappingIndex = uiIndex;
		OnMenuTabChangedBySwitch(uiIndex);
	}
	
	public override void OnPopOver()
	{
		// Releases the header copy, then lets the tab control and GearItems release their own
		// state.
		UIObject.TryDestroy(mMenuHead);
		tabControl.OnPopOver();
		GearItems.Instance().OnPopOver();
	}
	
	public override void OnPop()
	{
		tabControl.OnPop();
	}
	
#region Tabcontrol related methods
	
	
	private bool CheckTabIndexValid(int index)
	{
		// An arm with no skills may only open the gem tab; any other index shows a dialog and
		// refuses the switch.
		if (currentArm != null && currentArm.SkillCount <= 0 && index != (int) ArmMenuItemIndex.TabEmbedIndex)
		{
			ConfirmDialog dlg = MenuMgr.getInstance().getConfirmDialog();
			dlg.setLayout(600, 360);
			dlg.setTitleY(60);
			dlg.setContentRect(70, 140, 0, 260);
			dlg.setDefaultButtonText();
			
			MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Gear.NoSkill"), string.Empty, null, null);
			return false;
		}
		return true;
	}
	
	private void OnMenuTabChangedBySwitch(int index)
	{
		// Positions past the toolbar names are ignored.
		if ( index >= tabControl.ToolBarNames.Length )
			return;
		string tabName = tabControl.ToolBarNames[index];
		int curIndex = GetItemMappingIndexByName(tabName);
		// Hides the previously shown item before the new one is considered.
		if ( -1 != lastMappingIndex )
			tabControl.Items[lastMappingIndex].SetVisible(false);
		lastMappingIndex = curIndex;
		// 解锁
		if (CheckIsUnlocked(tabName, null, new TabLockedCallback(this, curIndex)))
		{
			lockedPrompt.SetVisible(false);
			tabControl.Items[curIndex].SetVisible(true);
			// 更新
			if (1 == curIndex)
			{
				StrengthenTab tabItem = tabControl.Items[curIndex] as StrengthenTab;
				tabItem.UpdateData();
			}
			tabControl.MappingIndex = curIndex;
		}
		// If the tab was locked, MappingIndex keeps its earlier value, so the refresh below
		// targets the previous tab.
		switch (tabControl.MappingIndex)
		{
		case (int) ArmMenuItemIndex.TabLvUpIndex:
			GearArmLevelUpgrade lvUpTab = tabControl.Items[0] as GearArmLevelUpgrade;
			lvUpTab.armPanel.UpdateCurrentData();
			break;
		case (int) ArmMenuItemIndex.TabStrengthenIndex:
			StrengthenTab strengthenTab = tabControl.Items[1] as StrengthenTab;
			strengthenTab.UpdateData();
			break;
		case (int) ArmMenuItemIndex.TabEmbedIndex:
			// Clears the per-world gem notification flag once the gem tab is current.
			PlayerPrefs.SetInt("JewelEmbedNewNotification" + ((fortress.Data)Datas.instance()).worldid(), 0);
			break;
		}
	}
	
	private void OnTabLocked(Array resultDatas, int curIndex)
	{
		lockedPrompt.SetVisible(true);
		// 该解锁检查会把满足条件的所有记录筛出 可能包含多条记录
		if (null != resultDatas)
		{
			// Gets one level-then-name pair per building condition; other condition types are
			// skipped.
			Array list = new Array();
			foreach (SystemCfgCondition _data in resultDatas)
			{
				int conditionType = fortress.Global.INT32(_data.type);
				// 检查到建筑条件
				if (conditionType == (int)eConditionType.eEC_Building)
				{
					int keyConditionBuilding = fortress.Global.INT32(_data.key);
					int valueConditionBuilding = fortress.Global.INT32(_data.val);
					string buildingName = fortress.Data.getArString("buildingName." + ("b" + keyConditionBuilding));
					list.Push(valueConditionBuilding);
					list.Push(buildingName);
				}
			}
			// OnTabLocked expects exactly two building conditions, each pushed as required level
			// then building name, so four format arguments; with fewer than four entries the
			// missing arguments are filled with empty strings after the logged mismatch.
			if (list.Count != 4)
				fortress.Global.Log("Not match the Gear.BlacksmithUnlockDesc paramters!!!");
			while (list.Count < 4)
				list.Push(string.Empty);
			// Example: one building condition at level 5 gives the arguments 5, name, "", "".
			// Entries past the fourth are not used.
			string prompt = string.Format(fortress.Data.getArString("Gear.BlacksmithUnlockDesc"), list[0], list[1], list[2], list[3]);
			lockedPrompt.txt = prompt;
		}
		// The item is hidden even when no condition data arrived.
		tabControl.Items[curIndex].SetVisible(false);
	}
	
	private class TabLockedCallback : ICallable
	{
		private ArmMenu menu;
		private int curIndex;
		
		public TabLockedCallback(ArmMenu menu, int curIndex)
		{
			this.menu = menu;
			this.curIndex = curIndex;
		}
		
		public object Call(object[] args)
		{
			// A missing or non-Array first argument becomes null, and the prompt is then shown
			// without new text.
			Array resultDatas = (args != null && args.Length > 0) ? args[0] as Array : null;
			menu.OnTabLocked(resultDatas, curIndex);
			return null;
		}
	}
	
	private int GetItemMappingIndexByName(string name)
	{
		// Returns -1 when the name matches none of the three localized tab names.
		int mappingIndex = -1;
		if (name.Equals(fortress.Data.getArString("Common.EquipmentGemTab")))
			mappingIndex = (int) ArmMenuItemIndex.TabEmbedIndex;
		else if (name.Equals(fortress.Data.getArString("Common.EquipmentLvUpTab")))
			mappingIndex = (int) ArmMenuItemIndex.TabLvUpIndex;
		else if (name.Equals(fortress.Data.getArString("Common.EquipmentEnhanceTab")))
			mappingIndex = (int) ArmMenuItemIndex.TabStrengthenIndex;
		return mappingIndex;
	}
	
	/// <summary>
	/// Reverse of GetItemMappingIndexByName; an unknown index gives null.
	/// </summary>
	public virtual string GetNameByMapppingIndex(int index)
	{
		string tabName = null;
		switch (index)
		{
		case (int) ArmMenuItemIndex.TabEmbedIndex:
			tabName = fortress.Data.getArString("Common.EquipmentGemTab");
			break;
		case (int) ArmMenuItemIndex.TabLvUpIndex:
			tabName = fortress.Data.getArString("Common.EquipmentLvUpTab");
			break;
		case (int) ArmMenuItemIndex.TabStrengthenIndex:
			tabName = fortress.Data.getArString("Common.EquipmentEnhanceTab");
			break;
		}
		return tabName;
	}
	
	/// <summary>
	/// Sends the check to the controller based on the localized tab name. A name matching none of
	/// the three counts as unlocked, and no callback is passed on.
	/// </summary>
	public virtual bool CheckIsUnlocked(string name, ICallable yesFunc, ICallable noFunc)
	{
		if (name.Equals(fortress.Data.getArString("Common.EquipmentLvUpTab")))
		{
			return ServiceLocator.GetGearSysController().CheckIsSwallowUnlocked(yesFunc, noFunc);
		}
		else if (name.Equals(fortress.Data.getArString("Common.EquipmentEnhanceTab")))
		{
			// 解锁
			return ServiceLocator.GetGearSysController().CheckIsStrengthenUnlocked(yesFunc, noFunc);
		}
		else if (name.Equals(fortress.Data.getArString("Common.EquipmentGemTab")))
		{
			// 解锁
			return ServiceLocator.GetGearSysController().CheckIsJewelUnlocked(yesFunc, noFunc);
		}
		return true;
	}
	
#endregion
	
	public override void handleNotification(string type, object body)
	{
		// Notification types not listed here are ignored.
		switch(type)
		{
		case "top_menu_change":
		{
			OnTopMenuChanged(body);
			break;
		}
		case "change_gear_item_state":
		{
			OnChangeGearItemState(body);
			break;
		}
		
		case "CancelRareGears":
		{
			CancelRareGears();
			break;
		}
		case "UpdateEnhanceTab":
		{
			UpdateStrenghTab();
			break;
		}
		}
	}
	
	void UpdateStrenghTab()
	{
		// Acts only while an ArmMenu is the current menu, but it updates this instance's tabs.
		ArmMenu menu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
		if (menu == null)
			return;
		StrengthenTab strengthenTab = tabControl.Items[1] as StrengthenTab;
		// If the current item is the level-up tab, its panel's arm is passed to the strengthen
		// tab; otherwise the strengthen tab refreshes with no argument.
		GearArmLevelUpgrade lvTab = tabControl.Items[tabControl.MappingIndex] as GearArmLevelUpgrade;
		if (null != strengthenTab)
		{
			if (lvTab != null && lvTab.armPanel != null)
				strengthenTab.UpdateUI(lvTab.armPanel.TheArm);
			else
				strengthenTab.UpdateUI();
		}
	}
	
	
	void CancelRareGears ()
	{
		// Takes the current item to be the level-up tab.
		GearArmLevelUpgrade lvUpTab = tabControl.Items[tabControl.MappingIndex] as GearArmLevelUpgrade;
		lvUpTab.armPanel.DeSelectRares();
	}
	
	void OnChangeGearItemState (object _data)
	{
		string data = _data as string;
		// Fold and expand are applied only while the level-up tab is current and the body is a
		// string.
		if (data != null && tabControl.MappingIndex == (int)ArmMenuItemIndex.TabLvUpIndex)
		{
			GearArmLevelUpgrade lvUpTab = tabControl.Items[tabControl.MappingIndex] as GearArmLevelUpgrade;
			if (lvUpTab == null)
				return;
			if (data == "fold")
			{
				lvUpTab.Fold();
			}
			else if (data == "expand")
			{
				lvUpTab.Expand();
			}
		}
	}
	
	[DuckTyped]
	public virtual object GetTopUIInStack()
	{
		// Returns the tab item at the current MappingIndex.
		return tabControl.Items[tabControl.MappingIndex];
	}
	
	void OnTopMenuChanged (object body)
	{
		// The body is read as [next menu, current menu, change kind].
		Array comps = body as Array;
		if (comps == null) return;
		Menu nextMenu = comps[0] as Menu;
		Menu curMenu = comps[1] as Menu;
		string change = comps[2] as string;
		// When StrengthenMatMenu is popped, only the enhance tab's item requirements are
		// refreshed.
		if (change == "pop" && nextMenu.menuName.Equals("StrengthenMatMenu"))
		{
			int curIndex = GetItemMappingIndexByName(fortress.Data.getArString("Common.EquipmentEnhanceTab"));
			StrengthenTab tabItem = tabControl.Items[curIndex] as StrengthenTab;
			if (null != tabItem)
				tabItem.UpdateItemNeedOnly();
		}
	}
	
	public override bool OnBackButton ()
	{
		Menu curMenu = MenuMgr.getInstance().GetCurMenu();
		// 返回按钮被禁用时不响应返回键
		if (!ServiceLocator.GetNewFteMgr().IsDoingFte && isBack && !curMenu.GetDisabled())
		{
			menuLeftHandler();
			return true;
		}
		else
			return false;
	}
	
	public virtual Arm CurrentArm()
	{
		return currentArm;
	}
	
	/// <summary>
	/// Set in OnPush; read by CheckTabIndexValid and CurrentArm.
	/// </summary>
	private Arm currentArm;
}
