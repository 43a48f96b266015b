/*
 * Runs a multi-step march setup popup in which a navigator controller stacks pages: type and
 * coordinates, generals, troops, resources and boost. The Next button checks the top page, picks
 * the following page from the march type and pushes it. When no page follows, it starts the march,
 * sometimes after a protection-time confirmation popup. State is shared through one
 * MarchMenuUIData instance that the helper also reads. updateStatusBar recomputes totals and
 * toggles labels after every push, pop and item action. Init must run before OnPush, and OnPopOver
 * destroys the capacity bars that Init creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using Boo.Lang;
using UnityScript.Lang;
using Boo.Lang.Runtime;


[System.Serializable]
public class  MarchMenu  : PopMenu, IEventHandler {
	public NavigatorHead navHead;

	private  NavigatorController  nc ;

	public  Label  l_bg ;
	public  Label  l_bg2 ;

	public  Button  btn_next ;

	public  MarchTypeCon  mc_type ;

	public  ComposedUIObj  con_general ;
	public  ComposedUIObj  con_resource ;
	protected  UIObject  next_con ;

	public  ScrollList  scroll_general ;
	public  ScrollList  scroll_resource ;

	public  MarchBoostCon  mc_boost ;

	public  Label  tp_l_resource ;
	public  Label  tp_l_resource2 ;
	public Label resourceBack;
	public Label reassignTime;

	public Label blankTip;

	public  Label  l_mtile ;

    private MarchCapacity marchCapacity;
    private MarchCapacity cadreCapacity;

    public ScrollList scroll_troop;
    public ScrollList scroll_troop_legendary;
	public  ComposedUIObj  con_troop ;
	public Label troopBack;
    private ScrollList currentTroopList;
	public Label bottomHint;

	public  ListItem  ins_GeneralItem ;
	public  ListItem  ins_TroopItem ;
	public  ListItem  ins_ResourceItem ;
	public MarchCapacity ins_capacity;

	private MarchMenuUIData uiData;
	private MarchMenuHelper marchMenuHelper;

	private bool showCastarProTime;

	/// <summary>
	/// Wraps a bool delegate as an ICallable so startMarch can invoke it; Call converts args[0]
	/// with RuntimeServices.ToBool, so at least one argument must be passed, and it always returns
	/// null.
	/// </summary>
	private class MarchStartedCallback : ICallable
	{
		private readonly System.Action<bool> handler;

		public MarchStartedCallback(System.Action<bool> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler(RuntimeServices.ToBool(args[0]));
			return null;
		}
	}

	/// <summary>
	/// The troop backing is drawn after the base background so the page content drawn later sits on
	/// top of it.
	/// </summary>
	public override void DrawBackground ()
	{
		base.DrawBackground ();
		troopBack.Draw ();
	}

	public override void  DrawTitle (){
		navHead.Draw();
	}

	/// <summary>
	/// Re-enables the campaign menu's scroll list. If the PVE map menu is open, it pops back to
	/// that menu instead of closing only this one.
	/// </summary>
	public virtual void OnClose(object clickParam)
	{
		CampaignMenu campaignMenu = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaignMenu != null)
			campaignMenu.EnableScrollist(true);

		PVEMapMenu pveMapMenu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
		if (pveMapMenu != null)
			MenuMgr.instance.pop2Menu("PVEMapMenu");
		else
			close ();
	}
	/// <summary>
	/// Navigator pages draw inside a group offset 10 px and clipped to 570x800. The button, labels
	/// and capacity bars after EndGroup use the menu's own coordinates.
	/// </summary>
	public override void DrawItem()
	{
		GUI.BeginGroup(new Rect(10, 0, 570, 800));
		nc.DrawItems ();
		GUI.EndGroup ();

		btn_next.Draw ();
		tp_l_resource.Draw ();
		tp_l_resource2.Draw ();
        marchCapacity.Draw();
        cadreCapacity.Draw();
		l_mtile.Draw ();
		bottomHint.Draw();

		reassignTime.Draw ();
	}

	public override void FixedUpdate(){
			nc.u_FixedUpdate ();
	}

	public override void Update (){
			nc.u_Update ();
	}

	/// <summary>
	/// uiData and the helper are created first because the helper keeps references to both. nc's
	/// push and pop callbacks both call updateStatusBar, so every page change refreshes titles and
	/// visibility.
	/// </summary>
	public override void  Init (){
		uiData = new MarchMenuUIData ();
		marchMenuHelper = new MarchMenuHelper (this, uiData);
		m_scale = (float)1.0;
		this.SetColor(new Color(1,1,1,1));

		base.Init ();
		this.nc = new NavigatorController ();
		nc.popedFunc = this.popedFunc;
        nc.pushedFunc = this.pushedFunc;
		nc.soundOn = false;
		
		this.navHead.controller = this.nc;
		this.navHead.Init ();

		this.mc_type.Init();
		mc_type.t_scroll.itemDelegate = this;
		
		btn_next.OnClick = new System.Action<object>(nextHandler);
		btnClose.OnClick = new System.Action<object>(OnClose);
		
		ins_GeneralItem.Init();
		ins_ResourceItem.Init ();

		scroll_general.Init (this.ins_GeneralItem);
        // Both troop lists are built from the resource item template; UpdateTroopLimit later casts
        // their items to MarchResourceItem2.
        scroll_troop.Init(this.ins_ResourceItem);
        scroll_troop_legendary.Init(this.ins_ResourceItem);
		scroll_resource.Init (this.ins_ResourceItem);

		scroll_general.itemDelegate = this;
        scroll_troop.itemDelegate = this;
        scroll_troop_legendary.itemDelegate = this;
		scroll_resource.itemDelegate = this;
		this.mc_boost.Init ();

		// The black mask texture is loaded only when the mask style has no background yet.
		if( mask.mystyle.normal.background == null ){
			mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
		}

        // Two independent clones of one template: the first shows the regular troop capacity and
        // the second shows the cadre capacity.
        marchCapacity = (MarchCapacity)Instantiate(ins_capacity);
        cadreCapacity = (MarchCapacity)Instantiate(ins_capacity);
		
		var seed = GameMain.instance().getSeed();
		if (seed["reassign_time"] != null)
			reassignTime.txt = string.Format(Data.getArString("Reassign.LimitMultiplier"), seed["reassign_time"].Value);
		else
			reassignTime.txt = string.Empty;
	}

    /// <summary>
    /// Stacks the capacity bars under the active troop list. For example, a list at y=100 with
    /// height 400 puts marchCapacity at y=505 and cadreCapacity directly below it. currentTroopList
    /// must already be set.
    /// </summary>
    private void UpdateTroopUIPosition()
    {
        UpdateBackPos();
        marchCapacity.rect.y = currentTroopList.rect.y + currentTroopList.rect.height + 5;
        marchCapacity.InitUI();
        cadreCapacity.rect.y = marchCapacity.rect.y + marchCapacity.rect.height;
        cadreCapacity.InitUI();
    }

    /// <summary>
    /// Fits the backing around the top page's list, 24 px in from its x, 15 px narrower, starting 2
    /// px above and ending 2 px below. It does nothing on pages without a list.
    /// </summary>
    private void UpdateBackPos()
    {
        var tmpList = GetCurrentList();
        if (tmpList)
        {
            troopBack.rect.x = tmpList.rect.x + 24;
            troopBack.rect.y = tmpList.rect.y - 2;
            troopBack.rect.width = tmpList.rect.width - 15;
            troopBack.rect.height = tmpList.rect.height + 4;
        }
    }

	/// <summary>
	/// Resets the lists and loads uiData from the parameter table. If the table already names a
	/// target, it skips the type page by calling nextHandler directly. Otherwise it pushes the type
	/// page with its default type.
	/// </summary>
	public override void  OnPush (object param){
		Hashtable hash = param as Hashtable;
		
		showCastarProTime = false;

		// The flag is read only when the key is truthy; a missing table or key leaves it false.
		if (hash != null && RuntimeServices.ToBool(hash["showCastarProTime"]))
		{
			showCastarProTime = Global.ToBool(hash["showCastarProTime"]);
		}

		//roll init
		scroll_resource.rect.x = 0;
        scroll_troop.rect.x = 0;
        scroll_troop_legendary.rect.x = 0;
		scroll_general.rect.x = 0;
		mc_boost.rect.x = 0;

		scroll_resource.SetResposeAngle(60);
        scroll_troop.SetResposeAngle(60);
        scroll_troop_legendary.SetResposeAngle(60);

		//March main
		uiData.InitWithData(hash);

		// The stack is cleared first, so in the direct branches below nc.topUI is empty. checkUI
		// treats a null page like the type page, and the helper runs no checks for it.
		nc.clear ();
		this.mc_type.show (hash);
		
		scroll_general.SetData(uiData.generalList);
        scroll_troop.SetData(uiData.troopList);
        scroll_troop_legendary.SetData(uiData.troopList);
		scroll_resource.SetData(uiData.resourceList);
		
		scroll_general.ResetPos ();
        scroll_troop.ResetPos();
        scroll_troop_legendary.ResetPos();
		scroll_resource.ResetPos ();

		// when have data
		if(hash != null && RuntimeServices.ToBool(hash["x"]) && RuntimeServices.ToBool(hash["y"]) && RuntimeServices.ToBool(hash["type"])){		
			uiData.march_type = Global.INT32(hash["type"]);
			nextHandler(null);
		}
		else if(hash != null && RuntimeServices.ToBool(hash["levelId"]) && RuntimeServices.ToBool(hash["type"]) && RuntimeServices.ToBool(hash["distance"]))
		{
			uiData.march_type = Global.INT32(hash["type"]);
			uiData.pve_levelId = Global.INT64(hash["levelId"]);
			uiData.pveDistance = Global.INT32(hash["distance"]);
			nextHandler(null);
		}
		else if(hash != null && hash["eventId"] != null && hash["type"] != null)
		{
			uiData.march_type = Global.INT32(hash["type"]);
			uiData.eventId = Global.INT32(hash["eventId"]);
			nextHandler(null);
		}
		else
		{
			nc.push(this.mc_type);

			uiData.item_type_data = (Hashtable)mc_type.getDefaultTypeData ();

			uiData.march_type = RuntimeServices.UnboxInt32(uiData.item_type_data ["type"]);
		}

		// This static value is shared with the troop items, which read the current march type from
		// it.
		MarchResourceItem2.currentMarchType = uiData.march_type;
		reassignTime.SetVisible(MarchResourceItem2.currentMarchType == fortress.Constant.MarchType.MARCH_TYPE_COLLECTION);
		
		navHead.updateBackButton ();
		this.mc_boost.updateData ();
		this.updateStatusBar();
	}
	
	/// <summary>
	/// Clears the lists and containers, destroys both capacity clones, and nulls the fields. After
	/// this, a new Init is needed before updateStatusBar runs again.
	/// </summary>
	public override void OnPopOver(){
		scroll_general.Clear();
        scroll_troop.Clear();
        scroll_troop_legendary.Clear();
		scroll_resource.Clear();
		
		con_general.clearUIObject();
        con_troop.clearUIObject();
		con_resource.clearUIObject();
		
		mc_type.Clear();
		mc_boost.Clear();
		
		CampaignMenu campaignMenu = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaignMenu != null)
			campaignMenu.EnableScrollist(true);
		
		UIObject.TryDestroy(marchCapacity);
		UIObject.TryDestroy(cadreCapacity);

        marchCapacity = null;
        cadreCapacity = null;
	}
	
	public virtual void setXYfromBookMark (string xStr, string yStr)
	{
		this.mc_type.setXY(xStr,yStr);
	}

	/// <summary>
	/// The status bar is refreshed first because it re-reads tx/ty and recomputes troops and
	/// resources before checkUI validates them.
	/// </summary>
	protected virtual void nextHandler(object clickParam){
		updateStatusBar();
		checkUI (this.nc.topUI);
	}
	/// <summary>
	/// Any error message stops here and leaves the page unchanged. Otherwise next_con is chosen.
	/// Troop and collection marches go type, then troops, then resources, then start. The other
	/// listed types go type, generals, troops, boost, then start. Types outside the switch keep
	/// next_con from the previous call.
	/// </summary>
	protected virtual void checkUI(UIObject ui){	
		//get data when input coordinate 
		var errorStr = marchMenuHelper.CalcErrorStr (ui);
		if (errorStr != string.Empty)
		{
			ErrorMgr.instance().PushError ("", errorStr);
			return;
		}

		marchMenuHelper.GetMapDataWhenInputCoor(ui);
		
		switch (uiData.march_type) {
		case fortress.Constant.MarchType.MARCH_TYPE_TROOP:
		case fortress.Constant.MarchType.MARCH_TYPE_COLLECTION:
		{
			if(ui == null || ui == mc_type){
				next_con = con_troop;
			}else if(ui == con_troop){
				next_con = con_resource;
			}else if(ui == con_resource){
				next_con = null;
			}else{
				next_con = null;
			}
			break;
		}
		case 4:
		case 10:
		case 14:
		case 17:
		{			
			if(ui == null || ui == mc_type){
				next_con = con_general;
			}else if(ui == con_general){
				next_con = con_troop;
			}else if(ui == con_troop){
				next_con = mc_boost;
			}else{
				next_con = null;
			}
			break;
		}
		case 2:
		case 11:
		case 15:
		case 16:
		{
			if(ui == null || ui == mc_type){
				next_con = con_general;
			}else if(ui == con_general){
				next_con = con_troop;
			}
			else if(ui == con_troop){
				next_con = mc_boost;
			}
			else{
				next_con = null;
			}
			break;
		}
		case 1001:
		{			
			if(ui == null || ui == mc_type){
				next_con = con_general;
			}else if(ui == con_general){
				next_con = con_troop;
			}else if(ui == con_troop){
				next_con = mc_boost;// boost
			}else{
				next_con = null;
			}
			
			break;
		}
        default:
        {
            break;
        }
		}

		ScrollList sc = null;
		bool isEmpty = false;

		//List is empty
		if (next_con == con_general) {
			if(uiData.generalList.length == 0)
			{
				blankTip.txt = Data.getArString("Generals.NoGeneral");
				isEmpty = true;
			} else {
				sc = scroll_general;                    
			}
		} else if (next_con == con_troop) {
			if(uiData.troopList.length == 0)
			{
				blankTip.txt = Data.getArString("March.NO_Troop");
				isEmpty = true;
			}

            // The legendary list is used when cadre troops are allowed and a general must be
            // chosen. The troop list is added even when it is empty, so the troop page can show
            // both the list and the tip.
            if (uiData.MaxCadreTroops > 0 && uiData.NeedSelectGeneral )
            {
                currentTroopList = scroll_troop_legendary;

            }
            else
            {
                currentTroopList = scroll_troop;

            }
            sc = currentTroopList;
            UpdateTroopLimit();
            UpdateTroopUIPosition();
		} else if(next_con == con_resource) {
			if(uiData.resourceList.length == 0)
			{
				blankTip.txt = Data.getArString("March.NO_Resource");
				isEmpty = true;
			} else {
				sc = scroll_resource;
			}
		}

		// The container is rebuilt on each check so it never holds a stale list or an old tip.
		if (next_con is ComposedUIObj) {
			(next_con as ComposedUIObj).clearUIObject ();
			if (sc != null)	(next_con as ComposedUIObj).addUIObject (sc);

			if (isEmpty) (next_con as ComposedUIObj).addUIObject (blankTip);
		}

		// A page is pushed only when it is not already on top, so repeated Next clicks on the last
		// page cause no duplicate pushes.
		if (next_con != null && this.nc.topUI != next_con) {
			nc.push (next_con);
			navHead.updateBackButton ();
			updateStatusBar ();
		}

		// No next page means the current page was the last one, so the march is started.
		if (next_con == null)
		{
            ShowCastarProtection();
		}
	}

    /// <summary>
    /// Remaining protection is protectTime minus the current unix time. For example, 1000 - 400 =
    /// 600 seconds is formatted and shown in a confirmation popup whose callback is execAttack.
    /// Zero or less, or a cleared flag, attacks at once.
    /// </summary>
    private void ShowCastarProtection()
    {
        if (showCastarProTime)
        {
            var seed = GameMain.instance().getSeed();
            var protectTime = 0L;
            if (seed["castar"] != null && seed["castar"]["protectTime"] != null)
            {
                protectTime = Global.INT64(seed["castar"]["protectTime"]);
            }

            var protectionTimer = protectTime - GameMain.unixtime();
            if (protectionTimer > 0)
            {
                string timeStr = Global.timeFormatStr(protectionTimer);
                Hashtable argHash = new Hashtable();
                argHash.Add("type", CastarConfirmPopup.SHOWCASTARPROTIME);
                argHash.Add("timeStr", timeStr);
                argHash.Add("callback", new System.Action(execAttack));
                MenuMgr.instance.PushMenu("CastarConfirmPopup", argHash, "trans_pop");
                return;
            }
            else
            {
                execAttack();
            }
        }
        else
        {
            execAttack();
        }
    }

    /// <summary>
    /// When the flag is set, the seed's protection time is zeroed before the march request. The
    /// callback sends onMarchOK and closes the menu only when startMarch reports true.
    /// </summary>
    private void execAttack()
    {
        if (showCastarProTime)
        {
            var seed = GameMain.instance().getSeed();
            if (seed["castar"] != null && seed["castar"]["protectTime"] != null)
            {
                seed["castar"]["protectTime"].Value = 0;
            }
        }

        uiData.startMarch(new MarchStartedCallback((bool closeMenu) =>
        {
            sendNotification("onMarchOK", null);
            if (closeMenu)
                close();
        }));
    }

    /// <summary>
    /// Hides every optional label first, then re-enables only those that belong to the current top
    /// page. This method calls marchCapacity, so the clones from Init must exist.
    /// </summary>
    protected virtual void updateStatusBar(){
		this.resourceBack.SetVisible(false);
		this.tp_l_resource.SetVisible(false);
		this.tp_l_resource2.SetVisible(false);

		this.l_mtile.SetVisible(false);

		this.marchCapacity.SetVisible(false);
        cadreCapacity.SetVisible(false);
		troopBack.SetVisible(false);
		this.reassignTime.SetVisible(false);

        // On the boost page, the button text depends on the march type and is copied into the
        // title. Other pages show Next.
        if (this.nc.topUI != mc_boost)
		{
			this.btn_next.txt = Data.getArString("Common.Next_Button");
		}
		else
		{
	        switch (uiData.march_type){
	        case 2:
			case 15:
	        	this.btn_next.txt = Data.getArString("Common.Reinforce");
	        break;
	        case 4:
	        case 10:
	        case 11:
			case 14:
			case 16:
				this.btn_next.txt = Data.getArString("Common.Attack");
	        break;
	        case 1001:
				this.btn_next.txt = Data.getArString("Allw.Siege");
	        break;
	        default:
	        break;
	        }
			navHead.titleTxt = btn_next.txt;
		}
        // The coordinates are parsed from the type page's input fields on every refresh, so tx/ty
        // follow whatever the player last typed.
        uiData.tx = Global.INT32(mc_type.p_it_x.txt);
        uiData.ty = Global.INT32(mc_type.p_it_y.txt);
        uiData.CalcTroops();
        uiData.CalcResources();

		// Both resource labels turn red when the selection exceeds the limit and go back to the
		// normal text colour otherwise.
		if(uiData.IsOverResourceLimit)
		{
			tp_l_resource.mystyle.normal.textColor = Color.red;
			tp_l_resource2.mystyle.normal.textColor = Color.red;
		}
		else
		{
			tp_l_resource.mystyle.normal.textColor = new Color(0.198f, 0.145f, 0.098f, 1f);
			tp_l_resource2.mystyle.normal.textColor = new Color(0.198f, 0.145f, 0.098f, 1f);
		}
		
		this.bottomHint.SetVisible(false);
		
		if (this.nc.topUI == mc_type) {
			navHead.titleTxt = Data.getArString("ModalTitle.March");
			reassignTime.SetVisible(MarchResourceItem2.currentMarchType == fortress.Constant.MarchType.MARCH_TYPE_COLLECTION);

		} else if (this.nc.topUI == this.con_general) {
			navHead.titleTxt = Data.getArString("ModalTitle.Select_General");
			troopBack.SetVisible(true);
		} else if(this.nc.topUI == this.con_troop) {
			navHead.titleTxt = Data.getArString("ModalTitle.Choose_Troops");		

			tp_l_resource.SetVisible(uiData.march_type == fortress.Constant.MarchType.MARCH_TYPE_TROOP || uiData.march_type == fortress.Constant.MarchType.MARCH_TYPE_COLLECTION);
			resourceBack.SetVisible(tp_l_resource.visible);
            marchCapacity.SetVisible(true);
			troopBack.SetVisible(true);
            if (uiData.MaxCadreTroops > 0 && uiData.NeedSelectGeneral)
                cadreCapacity.SetVisible(true);
            else
                cadreCapacity.SetVisible(false);
		} else if(this.nc.topUI == this.con_resource) {
			troopBack.SetVisible(true);
			navHead.titleTxt = Data.getArString("ModalTitle.Choose_Resources");		
			tp_l_resource2.SetVisible(true);
			resourceBack.SetVisible(true);
			
			if( uiData.march_type == fortress.Constant.MarchType.MARCH_TYPE_TROOP ){
				btn_next.txt = Data.getArString("Common.Transport");
			}
			else if(uiData.march_type == fortress.Constant.MarchType.MARCH_TYPE_COLLECTION)
			{
				btn_next.txt = Data.getArString("Common.Reassign");
			}
		} else if(this.nc.topUI == this.mc_boost) {
			troopBack.SetVisible(true);
			navHead.titleTxt = Data.getArString("ModalTitle.March_Now");
			// The march-time label stays hidden on the boost page for these types.
			if (uiData.march_type == 11
				|| uiData.march_type == 10
				|| uiData.march_type == 1001
                || uiData.march_type == 16)
				l_mtile.SetVisible(false);
			else
				l_mtile.SetVisible(true);


			
			// For these types the boost page is disabled and shows a hint text instead.
			if (uiData.march_type == 1001 || 
				uiData.march_type == 14 || 
				uiData.march_type == 15){
				mc_boost.SetCanUse(false);
				bottomHint.SetVisible(true);
				bottomHint.txt = Data.getArString("Allw.Buff");
			}
			else{
				mc_boost.SetCanUse(true);
				bottomHint.SetVisible(false);
			}
		}
		
		// Both resource labels show selected/maximum in simplified form, for example 1200/5000.
		tp_l_resource.txt = tp_l_resource2.txt = Global.NumSimlify(uiData.select_resources) + "/" + Global.NumSimlify(uiData.max_resource);
		l_mtile.txt = Global.timeFormatStr(uiData.march_time);

        // Per-item troop limits are recomputed only while the troop page is on top.
        if (IsSelectTroop())
        {
            uiData.UpdateTroopLimit();
            UpdateTroopLimit();
        }

		UpdateMarchCapacity();
        UpdateBackPos();
	}

    /// <summary>
    /// MaxTroops is refreshed before the early return, so it is current even for the types that
    /// skip the bars. Collection marches multiply the limit by reassign_time; for example, 5000 × 3
    /// = 15000. The cadre bar is passed 0 basic troops.
    /// </summary>
    private void UpdateMarchCapacity()
    {
        uiData.UpdateMaxTroops();
        if (uiData.march_type == 1001
            || uiData.march_type == 14
            || uiData.march_type == 15)
            return;

        var maxTroops = uiData.MaxTroops;
        if (fortress.Constant.MarchType.MARCH_TYPE_COLLECTION == MarchResourceItem2.currentMarchType)
        {
            var seed = GameMain.instance().getSeed();
            var reassignTime = Global.INT32(seed["reassign_time"]);
            maxTroops = uiData.MaxTroops * reassignTime;
        }

        marchCapacity.SetData(uiData.SelectedBasicTroops, uiData.ExceededTacticsTroops, maxTroops, false, uiData.march_type,
            uiData.isPvPMarch());
        cadreCapacity.SetData(0, uiData.CadreTacticsTroops, uiData.MaxCadreTroops, true, uiData.march_type,
            uiData.isPvPMarch());
    }

    private void popedFunc(NavigatorController nc)    {
        updateStatusBar();
    }

    private void pushedFunc(NavigatorController nc)
    {
        updateStatusBar();
    }

    /// <summary>
    /// Takes effect only while the general page is on top; the list is re-initialised before the
    /// refreshed general data is set.
    /// </summary>
    public virtual void updateGeneralExp()
    {
        if (nc.topUI == con_general)
        {
            scroll_general.InitScrollList();
            uiData.UpdateGeneralExp();
            scroll_general.SetData(uiData.generalList);
        }
    }

	
	/// <summary>
	/// TYPE_SELECT and march_general_select clear the previous selection flag before marking the
	/// new one, so only one item stays selected; both expect param to be of the matching type.
	/// Slider touch-down locks the active list so dragging a slider does not scroll it. Touch-up
	/// unlocks it and recomputes the troop limits.
	/// </summary>
	public override void handleItemAction (string action, object param){
		var tmpData = param as Hashtable;

		switch( action ){
		case "TYPE_SELECT":
			if(uiData.item_type_data != null){
				uiData.item_type_data["selected"] = false;
			}
			tmpData["selected"] = true;
			uiData.item_type_data = tmpData;			
			uiData.march_type = RuntimeServices.UnboxInt32(tmpData["type"]);
	            
			MarchResourceItem2.currentMarchType = uiData.march_type;
	            
            scroll_troop.SetData(uiData.troopList);
            reassignTime.SetVisible(MarchResourceItem2.currentMarchType == fortress.Constant.MarchType.MARCH_TYPE_COLLECTION);
			break;
		case "march_general_select":
			if( uiData.GeneralData != null ){
				uiData.GeneralData.selected = false;
			}
			uiData.GeneralData = param as GeneralInfoVO;
			uiData.GeneralData.selected = true;
			break;
		case "march_troop_select":
            updateStatusBar();
			break;
		case "TouchDownSlider":
			LockScrollList(true);
			break;
        case "StartInputText":
            break;
		case "TouchUpSlider":
			LockScrollList(false);
                
            if (IsSelectTroop())
            {
                uiData.UpdateTroopLimit();
                UpdateTroopLimit();
            }
                
			break;
		case "march_resource_select":
			updateStatusBar();
			break;
		}
	}

    /// <summary>
    /// Returns null on the type and boost pages; callers check for null before using the result.
    /// </summary>
    private ScrollList GetCurrentList()
    {
        ScrollList currentList = null;
        var currentUI = nc.topUI;
        if (currentUI == con_troop)
            currentList = currentTroopList;
        else if (currentUI == con_general)
            currentList = scroll_general;
        else if (currentUI == con_resource)
            currentList = scroll_resource;

        return currentList;
    }

	private void LockScrollList(bool lockScroll)
	{
        var currentList = GetCurrentList();
        if (currentList != null)
            currentList.updateable = !lockScroll;
	}


    private bool IsSelectTroop()
    {
        return nc.topUI == con_troop;
    }

    /// <summary>
    /// Each item must be a MarchResourceItem2; the foreach cast throws for any other item type.
    /// </summary>
    private void UpdateTroopLimit()
    {
        foreach (MarchResourceItem2 troopItem in currentTroopList.items)
        {
            troopItem.UpdateTroopLimit();
        }
    }
	public override INavigatorController getmyNavigator(){
		return this.nc;
	}
}
