/*
 * Shows one piece of gear (an Arm) as a list row: its icon, a name coloured by rarity, its owner,
 * life, attack and troop values with legendary bonuses, and its skill slots, plus lock, sell and
 * reinforce buttons. Data comes in through SetRowData or SetUIData, which set VisitSource first
 * and then Data. The Data setter hands off to NullEquipItemData or SetEquipItemData, and
 * SetEquipItemData ends by re-applying VisitSource so the source's button layout wins over the
 * per-arm defaults. Init wires the button handlers and registers the row with GestureManager, and
 * OnClear removes it. Sell and lock send server requests whose success callbacks update
 * GearManager and GearData and refresh the menus.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress;

[Serializable]
public class KnightInfoEquipItem :  ListItem, ITouchable
{
	
	/// <summary>
	/// Says which screen opened the row; the VisitSource setter picks the button layout from it,
	/// and OnClickReinforceBtn uses it to choose which arm list to pass on.
	/// </summary>
	public enum VisitSourceType
	{
		BlackSmith = 0,
		GeneralHouse = 1,
		Mount = 2,
		Mail =3,
	};
	
	/// <summary>
	/// Pairs an arm with its source for SetUIData; a null arm shows an empty slot for that source.
	/// </summary>
	[Serializable]
	public class UIData
	{
		public Arm arm;
		public VisitSourceType source;
		public UIData(Arm arm,VisitSourceType source)
		{
			this.arm = arm;
			this.source = source;
		}
	}
	
	/// <summary>
	/// Adapts a C# delegate to Boo.Lang.ICallable so icons and dialogs can call back into this
	/// class; the arguments go straight through and the result is always null.
	/// </summary>
	private class CallableAction : Boo.Lang.ICallable
	{
		private Action<object[]> action;
		public CallableAction(Action<object[]> action)
		{
			this.action = action;
		}
		public object Call(object[] args)
		{
			action(args);
			return null;
		}
	}
	
	public Label underLineLabel;			//槽名槽级槽颜色槽星级的背景
	public KnightItemIcon itemIcon;
	public Label itemName;
	public Label itemNameBackground;
	public Label itemPropLife;
	public Label itemPropAttack;
	public Label itemPropTroopsLimit;
	
	public Label skillBGLabel;
	public ItemSkillProperty[] skillProps;
	public Button lockBtn;
	public Button reinforceBtn; // 强化
	public Button guideReinforceBtn; // 新手强化
	public Button sellBtn;
	
	private ConfirmDialog confirmDialog = null;
	public Label nullItemPrompt;
	
	public Label itemOwner; //道具的归属
	
	/// <summary>
	/// The arm on show; null means the row is an empty slot.
	/// </summary>
	private Arm data = null;
	private VisitSourceType visitSource = VisitSourceType.GeneralHouse;
	private BlackSmithEquipItem parentSellEquipItem;
	/// <summary>
	/// When set and reportKnight is not null, legendary bonuses are computed against reportKnight
	/// instead of the owning knight's name.
	/// </summary>
	public bool isWarReport;
	public Knight reportKnight;

	
	/// <summary>
	/// Handlers and gesture registration are set up before the first ShowBaseData/ShowSkillsData
	/// calls, and the confirm dialog is cached for setSellConfirmDialogLayout.
	/// </summary>
	public override void Init()
	{		
		base.Init();
		this.itemIcon.Init();
		LocalizeWords();
		RegisterGUIEvents();
		InitVariables();
		RegisterGesture();
		
		ShowBaseData(true);
		ShowSkillsData(true);
		confirmDialog=fortress.MenuMgr.getInstance().getConfirmDialog();	
		this.sellBtn.txt=fortress.Data.getArString("Common.Sell");
		// The guided reinforce button only shows on the iPhone player; the VisitSource setter
		// applies the same rule again.
		this.guideReinforceBtn.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
	}
	
	public virtual void SetParent(BlackSmithEquipItem _parent)
	{
		parentSellEquipItem = _parent;
	}
	
	private void InitBackground()
	{
	}
	
	private void LocalizeWords()
	{		
	}
	
	public virtual void isNewArm(bool isNew)
	{
		if(itemIcon != null)
			itemIcon.isNewArm(isNew);
	}
	
	private void InitVariables()
	{
		// indexInList chooses the placeholder image and prompt for an empty slot, so it restarts
		// at the first entry.
		indexInList = 0;
		visitSource = KnightInfoEquipItem.VisitSourceType.GeneralHouse;
	}
	
	private void RegisterGUIEvents()   
	{
		lockBtn.OnClick = new Action(OnClickLockBtn);
		sellBtn.OnClick = new Action(OnClickSellBtn);
		reinforceBtn.OnClick = new Action(OnClickReinforceBtn);
		guideReinforceBtn.OnClick = new Action(OnClickReinforceBtn);
		// By default an icon click goes to handlerDelegate as "GearEquip_OnClickItem";
		// SetClickItemIcon can replace this.
		SetClickItemIcon(new CallableAction(delegate(object[] args) { OnDefaultClickItemIcon(); }));
	}
	
	private void RegisterGesture()
	{
		GestureManager.Instance().RegistTouchable(this);
	}
	
	private void UnregisterGesture()
	{
		GestureManager.Instance().RemoveTouchable(this);
	}
	
	public virtual void SetStarMode(bool param)
	{
		itemIcon.star.SetShowNormal(param);
	}
	
	public override int Draw()
	{
		if (!visible) return 0;
		
		base.prot_calcScreenRect();
		
		// Child controls use rects relative to this row's rect inside the group; parts checked for
		// null are optional, the rest must be assigned.
		GUI.BeginGroup(rect);
		Convert2ScreenRect(rect);
		
		if(null !=  underLineLabel)
			underLineLabel.Draw();
		
		if(null != itemNameBackground)
			itemNameBackground.Draw();
		
		itemIcon.Draw();
		
		itemName.Draw();
		
		if(null != itemOwner)
			itemOwner.Draw();
		
		itemPropLife.Draw();
		
		itemPropAttack.Draw();
		
		itemPropTroopsLimit.Draw();
		
		if(null != skillBGLabel)
			skillBGLabel.Draw();
		
		if(null != skillProps)
		{
			for(int i = 0; i < skillProps.Length;i++)
			{
				skillProps[i].Draw();
			}
		}
		
		lockBtn.Draw();
		
		sellBtn.Draw();

		reinforceBtn.Draw();
		guideReinforceBtn.Draw();
		
		// Always drawn; NullEquipItemData and SetEquipItemData switch its visibility.
		nullItemPrompt.Draw();
		
		GUI.EndGroup();
		return 0;
	}
	
	public override void Update ()
	{
		base.Update ();
		
		if(null != itemIcon)
			itemIcon.Update();
	}
	
	/// <summary>
	/// Unregistering keeps GestureManager from holding a row that has been cleared.
	/// </summary>
	public override void OnClear()
	{		
		base.OnClear();
		
		UnregisterGesture();
	}
		
	// 坐标转屏幕坐标系
	private void Convert2ScreenRect(Rect guiRect)
	{
		Vector2 start = GUIUtility.GUIToScreenPoint(new Vector2(guiRect.xMin, guiRect.yMin));
		Vector2 end = GUIUtility.GUIToScreenPoint(new Vector2(guiRect.xMax, guiRect.yMax));
	}
	
	public override Rect GetAbsoluteRect()
	{
		return ScreenRect;
	}
	
	// interface ITouchable
	public override string GetName()
	{
		return string.Empty;
	}
	
	public override bool IsVisible() 
	{
		return visible;
	}
	
	public override object GetTag() {
		return null;
	}
	
	public override int GetZOrder()
	{
		return 0;
	}
	
	private MulticastDelegate touchableActivated = null;
	public override void SetTouchableActiveFunction(MulticastDelegate activated) {
		touchableActivated = activated;
	}
	
	private void UpdateGestures()
	{
		// The registered callback gets this row as its only argument.
		if(touchableActivated != null) touchableActivated.DynamicInvoke(new object[]{this});
	}
	
	// 数据处理

	
	public override void SetRowData(object @object)
	{
		// Rows filled through SetRowData always use the GeneralHouse layout; the source is set
		// before Data, so an empty slot's hidden buttons stay hidden.
		VisitSource = KnightInfoEquipItem.VisitSourceType.GeneralHouse;
		// The handler is told only after the arm, or the empty slot, has been applied.
		Data = @object;
		if (handlerDelegate != null)
			handlerDelegate.handleItemAction ("GearEquip_OnInit", this);
	}
	public virtual object Data
	{ 
		get
		{
			return this.data;
		}
		set
		{
			// Any value that is not an Arm becomes null and shows the empty slot.
			this.data = value as Arm;
			if (null == this.data)
				NullEquipItemData();
			else
				SetEquipItemData(this.data);
		}
	}
	public virtual object IndexInList
	{ 
		set
		{	
			this.indexInList = (int)value;
			// Also written to GearInformationTip's shared index; a value that is not an int throws
			// on the cast.
			GearInformationTip.indexInList = (int)value;
		}
		
	}
	
	//数据重载函数
	public virtual void SetUIData(object data)
	{
		UIData armUIData = data as UIData;
		if (null == armUIData)
			return;
		// The source is set before the arm so NullEquipItemData and SetEquipItemData read the
		// right source.
		VisitSource = armUIData.source;
		Data = armUIData.arm;
	}
	
	
	public virtual VisitSourceType VisitSource
	{
		get
		{
			return this.visitSource;
		}
		set
		{
			this.visitSource = value;
			// BlackSmith and GeneralHouse share one layout with reinforce shown; Mount and Mail
			// hide every button and the skills. Any other value only stores the source and updates
			// the in-knight marker.
			switch (this.visitSource)
			{
			case VisitSourceType.BlackSmith:
				lockBtn.SetVisible(false);
				sellBtn.SetVisible(false);
				reinforceBtn.SetVisible(true);
				guideReinforceBtn.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
				break;
			case VisitSourceType.GeneralHouse:
				lockBtn.SetVisible(false);
				sellBtn.SetVisible(false);
				reinforceBtn.SetVisible(true);
				guideReinforceBtn.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
				break;
			case VisitSourceType.Mount:
				lockBtn.SetVisible(false);
				sellBtn.SetVisible(false);
				reinforceBtn.SetVisible(false);
				guideReinforceBtn.SetVisible(false);
				ShowSkillsData(false);
				break;
			case VisitSourceType.Mail:
				lockBtn.SetVisible(false);
				sellBtn.SetVisible(false);
				reinforceBtn.SetVisible(false);
				guideReinforceBtn.SetVisible(false);
				ShowSkillsData(false);
				break;
			default:
				break;
			}
			itemIcon.itemIsInKnight.SetVisible(visitSource == VisitSourceType.BlackSmith);
		}
	}
	
	public virtual void SetClickItemIcon(Boo.Lang.ICallable del)
	{
		this.itemIcon.SetOnClickDelegate(del);
	}
	
	private void OnDefaultClickItemIcon ()
	{
		if (this.handlerDelegate != null)
			handlerDelegate.handleItemAction ("GearEquip_OnClickItem", this);
	}
	
	/// <summary>
	/// Only GeneralHouse and Mail get a slot-specific placeholder, which indexes
	/// NullEquipImageNames and NullEquipPrompts by indexInList, so the index must be within those
	/// arrays.
	/// </summary>
	private void NullEquipItemData ()
	{
		this.itemIcon.Data = null;// null item
		if (this.visitSource == VisitSourceType.GeneralHouse || this.visitSource == VisitSourceType.Mail) {
			itemIcon.SetNullItemIcon(GearSysHelpUtils.NullEquipImageNames[this.indexInList]);
			this.nullItemPrompt.txt = fortress.Data.getArString(GearSysHelpUtils.NullEquipPrompts[this.indexInList]);
		}
		
		this.itemName.txt = string.Empty;
		
		if (this.itemOwner != null)
			this.itemOwner.txt = string.Empty;
		
		ShowBaseData(false);
		ShowSkillsData(false);
		
		// switch btns
		lockBtn.SetVisible(false);
		sellBtn.SetVisible(false);
		reinforceBtn.SetVisible(false);
		guideReinforceBtn.SetVisible(false);
		
		nullItemPrompt.SetVisible(true);
	}
	
	/// <summary>
	/// Fills the row for a non-null arm; data.GDSID, KnightID and StarLevel are read without a null
	/// check.
	/// </summary>
	private void SetEquipItemData (Arm data)
	{
		itemIcon.SetWarReport(isWarReport);
		itemIcon.Data = data;
		if (this.visitSource == VisitSourceType.Mail || this.visitSource == VisitSourceType.GeneralHouse || this.visitSource == VisitSourceType.BlackSmith) {
		// Data returns the field just assigned, so here it is non-null.
		if (Data != null)
			itemIcon.SetItemIconSpt(data);
		}
		this.itemName.txt = fortress.Data.getArString("gearName.g" + data.GDSID);
		
		int rare = 0;
		if(data!=null){
			rare=data.Rare;
		}
		Color rareColor = GearManagerCommon.GetRareColor(rare);
		itemName.SetTextColor(rareColor);
		
		//get knight who has the equip
		int c = 0;
		// With no owning knight, k stays "0" and that is what the legendary bonus lookups receive;
		// c is the owner's city order, used in the displayed name.
		String k = "0";
		Knight knight = GearManager.Instance().GearKnights.GetKnight(data.KnightID);
		if (knight != null) {
			c = GameMain.instance().getCityOrderWithCityId(knight.CityID);
			k = knight.Name;
		}
		if(this.itemOwner != null)
		{
			if(knight != null)
				this.itemOwner.txt = fortress.Data.getArString("Common.Owner") + ": " + GeneralHelper.getKnightShowName(knight.Name,c,knight.Race);
			else
				this.itemOwner.txt = string.Empty;
		}
		
		ShowBaseData(true);
		int lifeLegendary = 0;
		int attackLegendary = 0;
		int troopLegendary = 0;
		if (isWarReport && this.reportKnight != null)
		{
			lifeLegendary = GearSysHelpUtils.AddLegendaryGearLifeForWarReport(reportKnight	, data);
			attackLegendary = GearSysHelpUtils.AddLegendaryGearAttackForWarReport(reportKnight,Data as Arm);
			troopLegendary = GearSysHelpUtils.AddLegendaryGearTroopForWarReport(reportKnight,Data as Arm);
		}
		else
		{
			lifeLegendary = GearSysHelpUtils.AddLegendaryGearForLife(k, Data as Arm);
			attackLegendary = GearSysHelpUtils.AddLegendaryGearForAttack(k,Data as Arm);
			troopLegendary = GearSysHelpUtils.AddLegendaryGearForTroop(k,Data as Arm);
		}
		
		// Base stat for this gear id at its star level, plus the legendary bonus, cast to int.
		int life = (int)(GearManager.Instance().GetArmLife(data.GDSID,data.StarLevel) + lifeLegendary);
		GearSysHelpUtils.SetItemProp(itemPropLife, 2, life);
		
		int attack = (int)(GearManager.Instance().GetArmAttack(data.GDSID,data.StarLevel) + attackLegendary);
		GearSysHelpUtils.SetItemProp(itemPropAttack, 1, attack);
		
		int troop = GearManager.Instance().GetArmTroop(data.GDSID,data.StarLevel)+ troopLegendary;
		// Gear without a positive troop value hides that line instead of showing zero.
		if (troop <= 0)
			itemPropTroopsLimit.SetVisible(false);
		else
			GearSysHelpUtils.SetItemProp(itemPropTroopsLimit, 3, troop);
		
		ShowSkillsData(true);
		SetSkillData(data);
		SetItemLocked(data.Locked);
		
		nullItemPrompt.SetVisible(false);
		// Re-applying the source restores its button layout and, for Mount and Mail, hides the
		// skills that ShowSkillsData(true) just showed.
		VisitSource = visitSource;
	}
	
	/// <summary>
	/// Clears every slot first so a previous arm's skills don't linger, then fills slots in the
	/// order ArmSkills enumerates; skills beyond the slot count are dropped.
	/// </summary>
	private void SetSkillData (Arm data)
	{
		if (this.skillProps == null)
			return;
		
		int slot = 0;
		for(slot = 0;slot < this.skillProps.Length;slot++)
		{
			skillProps[slot].ArmData = null;
			skillProps[slot].Data = null;
		}
		
		if (null != data)
		{
			slot = 0;
			foreach (KeyValuePair<int, ArmSkill> pair in data.ArmSkills)
			{
				if (slot >= this.skillProps.Length)
					break;
				skillProps[slot].ArmData = data;
				skillProps[slot].Data = pair.Value;	
				// A slot is lit while its index is below StarLevel: with StarLevel 2 and three
				// skills, slots 0 and 1 are lit and slot 2 is not.
				skillProps[slot].SetPropLabelLight(slot < data.StarLevel,true);	
				slot++;
			}
		}
	}
	
	private void ShowBaseData (bool show)
	{
		itemPropLife.SetVisible(show);
		itemPropAttack.SetVisible(show);
		itemPropTroopsLimit.SetVisible(show);
	}
	
	private void ShowSkillsData (bool show)
	{
		if(null != this.skillProps)
		{
			for(int i = 0;i < this.skillProps.Length;i++)
				skillProps[i].SetVisible(show);
		}
		if(null != this.skillBGLabel)
			this.skillBGLabel.SetVisible(show);
	}
	
	/// <summary>
	/// The lock icon follows the local Locked flag; it is called again after the server confirms a
	/// toggle.
	/// </summary>
	private void SetItemLocked(bool locked)
	{
		string lockTexture = "title_unlock_1";
		if (locked)
			lockTexture = "title_lock_1";

		this.lockBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture(lockTexture, TexturePath.GEAR);
	}
	
	/// <summary>
	/// Virtual so subclasses can give the sell confirm dialog a different layout.
	/// </summary>
	protected virtual void setSellConfirmDialogLayout () {
		confirmDialog.setLayout (600, 320);
		confirmDialog.setContentRect (70, 75, 0, 140);
		confirmDialog.setDefaultButtonText ();
		confirmDialog.btnClose.SetDisabled(false);
	}
	
	 
	// 处理事件函数
	private void OnClickBackgroundBtn()
	{
		OnClickReinforceBtn ();		
	}
	
	/// <summary>
	/// Price is 100 × (1+2+…+rarity) with rarity capped at 10: rarity 3 gives 600, rarity 10 or
	/// more gives 5500, rarity 0 or below gives 0.
	/// </summary>
	private void OnClickSellBtn()
	{
		if (null == data)
			return;

		setSellConfirmDialogLayout ();
	
		Arm target = (Arm)Data;

		int price = 0;
		int rarity = target.Rare;
		
		rarity = Mathf.Min (rarity, 10);

		for(var i=1;i<=rarity;i++){
			for(var j=1;j<=i;j++){
				price+=100;
			}
		}
		// This local replaces the cached field inside this method.
		ConfirmDialog confirmDialog=fortress.MenuMgr.getInstance().getConfirmDialog();	
		confirmDialog.setLayout(600, 320);	// 初始的长宽
		MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Gear.saleconfirm", new int[]{price}),string.Empty,
		new CallableAction(delegate(object[] result) {
			float posX = 82.8f;
			float posY = 158.1f;
			// Unity's int Range excludes its upper bound, so the code is 1000 to 9998.
			int confirmCode = UnityEngine.Random.Range(1000,9999);
			// Gear at or above RareNotice needs a second step where the player types the code;
			// cheaper gear is sold once the first dialog is confirmed.
			if(rarity >= GearManager.RareNotice)	
			{
				MenuMgr.instance.PopMenu(string.Empty);
				EventDoneDialog inputDlg = MenuMgr.instance.getEventDoneDialog();
				Hashtable table = null;
				inputDlg.DisableLabels();
				inputDlg.extraLabe.txt = fortress.Data.getArString("Gear.saleconfirm2",new int[]{confirmCode});
				Boo.Lang.ICallable inputOverCallback = new CallableAction(delegate(object[] r) {
					string input = inputDlg.inputTextLabel.txt;
					// Only a text match to the code sends the sale; otherwise an error is pushed
					// and nothing is sold.
					if(input == confirmCode.ToString())
					{
						MenuMgr.instance.PopMenu(string.Empty);
						Hashtable tempTable = new Hashtable();
						tempTable.Add("cid", GameMain.instance().getCurCityId());
						tempTable.Add("uniqId", target.PlayerID);
						UnityNet.ReqGearSellEquip(tempTable, SellEquipmentOk,null);
					}
					else
					{
						ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Gear.InputRetry"));
					}	
				});
				table = new Boo.Lang.Hash();
				table.Add("Msg",fortress.Data.getArString("Gear.saleconfirm2",new int[]{confirmCode}));
				table.Add("isShowCloseButton",true);
				table.Add("isShowInputText",true);
				table.Add("btnHandler",inputOverCallback);
				table.Add("btnTxt",fortress.Data.getArString("Common.OK_Button"));
				inputDlg.setLayout(560,360);
				inputDlg.setMsgLayout((int)posX,(int)posY,390,300);
				inputDlg.btnConfirm.rect = new Rect(560 * 0.25f , 251, 280,80);
				// The input dialog waits until the menu transition after PopMenu has finished.
				StartCoroutine(OpenInputPage(table));	
			}
			else
			{
				MenuMgr.instance.PopMenu(string.Empty);				
				Hashtable tempTable = new Hashtable();
				tempTable.Add("cid", GameMain.instance().getCurCityId());
				tempTable.Add("uniqId", target.PlayerID);
				UnityNet.ReqGearSellEquip(tempTable, SellEquipmentOk,null);	
			}
		}), null);
		
	}
	
	/// <summary>
	/// Polls once per frame until the menu manager reports Show, then pushes the event dialog.
	/// </summary>
	IEnumerator OpenInputPage(Hashtable _table)
	{
		while(MenuMgr.instance.GetTranState() != MENUSTATE.Show)
		{
			yield return null;
		}
		MenuMgr.instance.PushEventDoneDialog(_table);
	}	
	
	
	void SellEquipmentOk(HashObject result)
	{
		// A refusal comes here too (no error callback): the arm stays.
		if (!fortress.Global.ToBool(result["ok"])) return;
		// The category is read before removal so the blacksmith list can be refreshed afterwards.
		int type = data.Category;
		
		// The arm is looked up by PlayerID and removed from both GearWeaponry and GearData.
		Arm arm = GearManager.Instance().GearWeaponry.GetArm(data.PlayerID);
		GearManager.Instance().GearWeaponry.RemoveArm(arm);
		GearData.Instance().RemoveArm(arm);

		// The list is only refreshed when the current menu is a BlackSmithMenu.
		BlackSmithMenu menu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
		if (menu != null)
		{
			UnityScript.Lang.Array list = menu.equipTab.GetListDataByType(type);
			for (int i=0; i<list.length; i++)
			{
				Arm item = list[i] as Arm;
				// Matches on both GDSID and PlayerID and removes only the first match.
				if (item != null && item.GDSID == data.GDSID && item.PlayerID == data.PlayerID) 
				{
					list.RemoveAt(i);
					break;
				}
			}

			menu.equipTab.UpdateListByCategoty (type);
			menu.equipTab.SetStorageData();
		}
		
		// The toast shows the gold amount from the server response.
		string info = fortress.Data.getArString("ToastMsg.SellEuquipmentDone") + " " + result["gold"].Value + fortress.Data.getArString("Common.gold");
		MenuMgr.instance.PushMessage (info);
	}
	
	/// <summary>
	/// Asks the server for the opposite lock state; the local flag only changes in ReqLockEquipOk.
	/// </summary>
	public virtual void OnClickLockBtn ()
	{
		if (null != data)
			UnityNetReqLockEquip (data.PlayerID, !data.Locked);
	}
	
	/// <summary>
	/// Does nothing unless the gear controller allows arm operations; it builds the arm list and
	/// current position for ArmJumpPage.
	/// </summary>
	private void OnClickReinforceBtn ()
	{
		if (!ServiceLocator.GetGearSysController ().IsCanArmOperate ())
			return;

		Hashtable list = new Hashtable();
		if (visitSource == VisitSourceType.GeneralHouse)
		{
			// Empty slots are skipped, and this arm is found by reference; if it is missing, pos
			// ends equal to the count.
			Arm[] allArms = GearData.Instance().CurrentKnight.Arms;
			UnityScript.Lang.Array holdNotNullArrayList = new UnityScript.Lang.Array();
			for (var i=0; i<allArms.Length; i++)
			{
				if (allArms[i] != null)
					holdNotNullArrayList.Push(allArms[i]);
			}

			int pos = -1;
			for (pos = 0; pos < holdNotNullArrayList.Count; pos++)
			{
				if(holdNotNullArrayList[pos] == data)
					break;
			}
			
			list["currentarm"] = pos;
			list["arms"] = holdNotNullArrayList;
		}
		else if(visitSource == VisitSourceType.BlackSmith)
		{
			// Same-category arms in sorted order, matched by PlayerID; if none matches,
			// indexInList keeps its old value.
			List<Arm> sortArrayList = GearManager.Instance().GearWeaponry.GetSortArmsByType(data.Category);

			UnityScript.Lang.Array sortArray = (UnityScript.Lang.Array) sortArrayList.ToArray();
			
			for (int i=0; i < sortArray.length; i++)
			{
				if ((sortArray[i] as Arm).PlayerID == data.PlayerID)
				{
					this.indexInList = i;
					break;
				}
			}

			list["currentarm"] = this.indexInList;
			list["arms"] = sortArray;
			list["armItem"] = data;
		}
		
		// 界面回退
		Menu curMenu = MenuMgr.getInstance().GetCurMenu();
		// The previous menu is recorded so the jump page can return to it.
		if (curMenu != null)
		{
			if (curMenu is GearMenu)
				GearData.Instance().SetArmPreMenu("GearMenu");
			else if (curMenu is BlackSmithMenu)
				GearData.Instance().SetArmPreMenu("BlackSmithMenu");
		}
		GearData.Instance().SetGearNextMenu("ArmJumpPage");
		
		// Gear with skills pops the current menu and opens ArmJumpPage; gear without skills gets a
		// notice whose confirm only pops the dialog.
		if (data.SkillCount > 0) 
		{
			MenuMgr.instance.PopMenu(string.Empty);
			MenuMgr.instance.PushMenu("ArmJumpPage",list,string.Empty);
		}
		else 
		{
			ConfirmDialog confirmDialog = fortress.MenuMgr.getInstance().getConfirmDialog();
			confirmDialog.setLayout (600, 360);
			confirmDialog.setTitleY(60);
			confirmDialog.setContentRect(70, 140, 0, 260);
			confirmDialog.setDefaultButtonText ();
			MenuMgr.getInstance ().PushConfirmDialog (
				fortress.Data.getArString("Gear.NoSkill"), 
				string.Empty, new CallableAction(delegate(object[] result) { 
					MenuMgr.instance.PopMenu(string.Empty);	
				}), null);
		}		
	}
	
	/// <summary>
	/// The server takes the lock flag as 1 or 0.
	/// </summary>
	private void UnityNetReqLockEquip(int itemUniqId, bool locked)
	{
		Hashtable table = new Hashtable();
		table.Add("uniqId", itemUniqId);
		if (locked)
			table.Add("lock", 1);
		else
			table.Add("lock", 0);
		
		UnityNet.ReqGearLockEquip(table, ReqLockEquipOk,ReqLockEquipError);	
	}
	
	/// <summary>
	/// Flips the local flag instead of reading it from the response, then refreshes the icon, the
	/// parent item, the handler and the sell button.
	/// </summary>
	private void ReqLockEquipOk(HashObject result)
	{
		fortress.Global.Log("ReqLockEquipOk");
		
		data.Locked = !data.Locked;
		SetItemLocked(data.Locked);
		
		// Locked gear is taken out of the sell selection.
		if(data.Locked)
			data.IsSelectToBuy = false;
		
		if (parentSellEquipItem != null)
		{
			parentSellEquipItem.UpdateShowState();
		}
		
		if (this.handlerDelegate != null)
			handlerDelegate.handleItemAction ("GearEquip_OnReqLock", data.Locked);
		MenuMgr.instance.sendNotification("updateSellBtn",null);
	}
	
	/// <summary>
	/// Only logs; the lock state and icon stay as they were.
	/// </summary>
	private void ReqLockEquipError(string msg, string errorCode)
	{
		fortress.Global.Log("ReqLockEquipError.errorCode:" + errorCode);
		if(errorCode.Equals("UNKNOWN"))
			return;
	}
	
	public override void OnPopOver()
	{
		if(null != this.skillBGLabel)
			this.skillBGLabel.OnPopOver();
		if(null != this.underLineLabel)
			this.underLineLabel.OnPopOver();
		if(null != this.itemOwner)
			this.itemOwner.OnPopOver();
		if(null != this.itemNameBackground)
			this.itemNameBackground.OnPopOver();
		this.itemIcon.OnPopOver();
		this.itemName.OnPopOver();
		this.lockBtn.OnPopOver();
		this.sellBtn.OnPopOver();
		this.reinforceBtn.OnPopOver();
		this.guideReinforceBtn.OnPopOver();
		// Child controls get OnPopOver first, then the row itself goes to TryDestroy.
		TryDestroy (this);
	}


}
