/*
 * Builds and drives a building detail panel. UpdateData stores the building record, fills the
 * requirement box, then showContent sets the texts, the picture and the two status buttons. Each
 * button carries a string clickParam that callStausAction matches to pick an action. Prestige,
 * prestige-switch, city and cross-icon checks then run in that order and can override the
 * visibility and colours already set. Draw repaints every frame and refreshes the queue timers.
 * Destroy and demolish pass through checkBuilding and a confirm dialog before a Building call and
 * a switch to the main menu. Init must run before UpdateData, because it assigns requirecon and
 * confirmDialog.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class StandardBuildingContent : UIObject
{
	public ComposedUIObj content;
	
	public Label l_bg1;
	
	public Label l_bg2;
	
	public Button con_btn_destroy;
	
	public Button con_btn_desconstruct;
	
	public Label con_img;
	
	public Label con_title1;
	
	public Label con_title2;
	
	public Label l_NextLevel;
	
	public Label l_Prestige;
	
	public Label l_star1;
	
	public Label l_star2;
	
	public Label l_star3;
	
	public Label con_tc1;
	
	public Label con_tc2;
	
	
	
	public ComposedUIObj statuscon;
	
	public Button sc_btn1;
	
	public Button sc_btn2;
	
	public Label sc_l_status;
	
	public Label sc_l_time;
	
	public Label sc_l_price;
	
	public Label sc_l_instanttip;
	
	public Label sc_l_bg;
	
	public Label sc_l_err;
	
	/// <summary>
	/// Template for the requirement box; Init copies this reference into requirecon, so after Init
	/// both fields name the same object.
	/// </summary>
	public RequireContent clone_requirecon;
	
	public RequireContent requirecon;
	
	public Button btnHelp;
	
	/// <summary>
	/// These strings are stored as button clickParam values and compared with object.Equals in
	/// callStausAction, so two strings with the same content match even if they are different
	/// instances.
	/// </summary>
	protected static string ACTION_CANCEL = "cancel";
	
	protected static string ACTION_INSTANTBUILD = "instand_build";
	
	protected static string ACTION_BUYINSTANTBUILD = "instand_buybuild";

	protected static string ACTION_UPGRADE = "upgrade";

	protected static string ACTION_SPEEDUP = "speed_up";

	protected static string ACTION_BUILD = "build";

	protected static string ACTION_PRESTIGE = "prestige";

	/// <summary>
	/// NEXTLEVEL_X, STAR_WIDTH and STAR_OFFSET feed only the star and level-number layout in
	/// SetPrestigeRelativeComponent.
	/// </summary>
	protected static int NEXTLEVEL_X = 37;

	protected static int STAR_WIDTH = 25;

	protected static int STAR_OFFSET = 14;
	
	public Texture2D bgTexture;

	public Texture2D lineTexture1;

	public Texture2D lineTexture2;

	/// <summary>
	/// Horizontal slots for the first status button: X1 is used when it sits in the pair with the
	/// second button, X2 when it stands alone beside the build time or the prestige button.
	/// </summary>
	public int BTN_BUILD_X1 = 140;
	
	public int BTN_BUILD_X2 = 420;
	
	private Label l_time;
	
	/// <summary>
	/// Set by UpdateData. Draw, showContent and showRequire test it for null, but the other methods
	/// read it directly, so they need UpdateData to have run first.
	/// </summary>
	protected Building.BuildingInfo buildingInfo;
	
	public bool Adjust_Rect = true;

	/// <summary>
	/// Starts as requirecon.req_ok and is narrowed in showContent: any other upgrade, or reaching
	/// top level, makes it false.
	/// </summary>
	protected bool req_ok = false;
	
	protected string req_res;
	
	public UIRotation rotation;
	
	protected ConfirmDialog confirmDialog;
	
	/// <summary>
	/// True only when the city queue is busy and the player level is at least 4. Draw then rewrites
	/// the status text every frame with the other queue entry's remaining time.
	/// </summary>
	bool isStatus_time;
	
	public Label crossIcon;
	
	/// <summary>
	/// Discounted gem price from the latest calculateGems call. realInstantUpgrade sends it on, so
	/// the price shown and the price sent come from the same calculation.
	/// </summary>
	int sumdiscount;

	/// <summary>
	/// Wraps a parameterless Action as an ICallable so it can be handed to confirm dialogs and
	/// error popups; Call ignores its arguments and returns null.
	/// </summary>
	private class CallableAction : ICallable
	{
		private Action action;

		public CallableAction(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	public override void Awake()
	{
	}
	/// <summary>
	/// Everything is drawn inside the panel rect's group, so child rects are relative to it. The
	/// group must be closed with EndGroup before returning.
	/// </summary>
	public override int Draw()
	{			
		GUI.BeginGroup(rect);
		DrawBackground();
		// Unity's object truth test is false for a missing label; l_bg2 is drawn under the same
		// test, so the two are expected to be assigned together.
		if(l_bg1)
		{
			l_bg1.Draw();
			l_bg2.Draw();
		}
		content.Draw();
		btnHelp.Draw();
		if(buildingInfo != null && buildingInfo.queueStatus != null)
		{
			// The timer text is refreshed only while timeRemaining is zero or more; a negative
			// value leaves the previous text on screen.
			if((buildingInfo.queueStatus as BuildingQueueMgr.QueueElement).timeRemaining >= 0)
				sc_l_time.txt =  fortress.Global.timeFormatStrPlus((buildingInfo.queueStatus as BuildingQueueMgr.QueueElement).timeRemaining);
		}
		// Keeps the "available time" status live while this building waits behind another queue
		// entry (see isStatus_time).
		if(isStatus_time && buildingInfo != null && buildingInfo.otherQueueStatus != null)
		{
			sc_l_status.txt = fortress.Data.getArString("ModalBuild.AvailableTime") + fortress.Global.timeFormatStrPlus((buildingInfo.otherQueueStatus as BuildingQueueMgr.QueueElement).timeRemaining);
		}

		// The error and instant-tip labels are drawn on their own rather than through statuscon;
		// Init places their y relative to statuscon.
		sc_l_err.Draw();
		sc_l_instanttip.Draw();
		statuscon.Draw();
		requirecon.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void Start()
	{

	}
	/// <summary>
	/// Shows both containers, and with Adjust_Rect set overrides the status-area geometry with
	/// fixed pixel values. It binds the requirement box and the shared confirm dialog, and loads
	/// one icon into all three stars, which stay hidden until SetPrestigeRelativeComponent shows
	/// them.
	/// </summary>
	public override void Init()
	{
		content.show();
		statuscon.show();		
		sc_l_instanttip.mystyle.normal.textColor = fortress.Global.ARGB(255,238,202,133);
		if(Adjust_Rect)
		{
			statuscon.rect.x = 0;
			sc_btn2.rect.x = 352;
			sc_l_status.rect.width = 400;
			sc_l_time.rect.width = 500;
			sc_l_price.rect.width = 250;
			sc_l_err.rect.width = 373.7f;	
			sc_l_err.rect.height = 106;
			// Offset from statuscon's current y, so statuscon must already be positioned when Init
			// runs.
			sc_l_err.rect.y = statuscon.rect.y + 11.7f;
			sc_l_err.mystyle.padding.right = 10;
			sc_l_instanttip.rect.width = 340;
			sc_l_instanttip.rect.height = 140;
			sc_l_instanttip.rect.x = 16.5f;
			sc_l_instanttip.rect.y = statuscon.rect.y + 11.7f;
		}
		rect.y = 150;
		// From here on requirecon is the working requirement box that UpdateData, Update and Clear
		// all use.
		requirecon = clone_requirecon;
		requirecon.Init();
		con_tc1.SetVisible(false);
		con_title1.SetVisible(false);
		con_btn_destroy.txt = fortress.Data.getArString("Common.Salvage_Button");
		con_btn_desconstruct.txt = fortress.Data.getArString("Common.Demolish_Button");
		confirmDialog = MenuMgr.getInstance().getConfirmDialog();
		sc_l_price.mystyle.clipping = TextClipping.Overflow;
		l_star1.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend",TexturePath.ICON);
		l_star2.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend",TexturePath.ICON);
		l_star3.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend",TexturePath.ICON);
		l_star1.SetVisible(false);
		l_star2.SetVisible(false);
		l_star3.SetVisible(false);
	}

	public virtual void UpdateData(object param)
	{
		UpdateData(param,false);
	}

	/// <summary>
	/// The order matters. showRequire must refresh requirecon before its req_ok is copied, and
	/// showContent reads both. A param that is not a BuildingInfo leaves buildingInfo null.
	/// </summary>
	public virtual void UpdateData(object param, bool requireAutoSize)
	{
		buildingInfo = param as Building.BuildingInfo;
		showRequire(requireAutoSize);
		req_ok = requirecon.req_ok;
		showContent();
		setConfirmDialogLayout();
		btnHelp.visible = HasHelp();
	}
	
	/// <summary>
	/// Returns false for three specific type ids and true for every other type.
	/// </summary>
	bool HasHelp()
	{
		if(buildingInfo.typeId == 16 || buildingInfo.typeId == 17 || buildingInfo.typeId == 15)
		{
			return false;
		}
		return true;
	}

	public override void Update()
	{
		requirecon.Update();
	}

	protected virtual void setConfirmDialogLayout()
	{
		confirmDialog.setLayout(600,320);
		confirmDialog.setContentRect(70,75,0,140);
		confirmDialog.setDefaultButtonText();
	}
	
	/// <summary>
	/// Fills the panel for the current building. The status buttons first get defaults from req_ok,
	/// then exactly one branch configures them: queued for this building, requirements met with the
	/// queue busy or free, buyable, or not met. When the building is at top level and has no queue,
	/// no branch runs and the buttons stay hidden, because req_ok was forced false. The destroy
	/// buttons, help, prestige and cross-icon adjustments follow.
	/// </summary>
	protected virtual void showContent()
	{
		if(buildingInfo == null)
			return;
		// Slot 0 places the requirement box lower (457) than every other slot (360); the destroy
		// buttons are later positioned below it.
		if(buildingInfo.slotId == 0)
			requirecon.rect.y = 457;
		else
			requirecon.rect.y = 360;
		Label info;
		info = content.getChildByID("l_description") as Label;
		info.txt = buildingInfo.description;
			
		info = content.getChildByID("l_content1") as Label;
		info.txt = buildingInfo.curLevel_description;
			
		info = content.getChildByID("l_content2") as Label;
		info.txt = buildingInfo.nextLevel_description;
	
		info = content.getChildByID("img_building") as Label;
		string tilename = TextureConfig.instance().LoadTileNameFromSetting(buildingInfo.buildingTexturePath, TextureType.BUILDING, GameMain.instance().getCurCityOrder());
		// A non-zero type draws from the building sprite sheet by tile name; type 0 loads a
		// standalone texture from the building texture folder instead.
		if(buildingInfo.typeId != 0)
		{
			info.useTile = true;
			info.tile.spt = TextureMgr.instance().BuildingSpt();
			info.tile.name = tilename;
		}
		else
		{
			info.useTile = false;
			info.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/building/"+ tilename) as Texture2D;
		}
			
		Button button1;
		Button button2;
		
		button1 = statuscon.getChildByID ("btn_ac1") as Button;
		button2 = statuscon.getChildByID ("btn_ac2") as Button;
		button2.changeToGreen();

		// Both buttons share one handler, and their clickParam values decide which action runs.
		button1.OnClick = button2.OnClick = new Action<object>(callStausAction);
						
		Label l_status = statuscon.getChildByID("l_status") as Label;
		l_time = statuscon.getChildByID("l_time") as Label;
		
		bool tmpBuild = false;
		bool tmp = false;
		// tmp means the player level is at least 4, which gates the instant-build button. tmpBuild
		// means the current city's build queue already has an entry.
		tmp = Player.getInstance().playerVO.level >= 4;
		int cityId = GameMain.instance().getCurCityId();
		tmpBuild = BuildingQueueMgr.instance().first(cityId) != null;
		req_ok = req_ok && !buildingInfo.isOtherUpgrade && (!buildingInfo.isTopLevel);
		button1.SetVisible(req_ok);
		button2.SetVisible(req_ok);
		l_time.SetVisible(req_ok);		
		sc_l_price.SetVisible(req_ok);
		sc_l_status.SetVisible(req_ok);
		
		sc_l_err.SetVisible(false);
		sc_l_bg.SetVisible(false);

		sc_l_instanttip.SetVisible(false);

		con_title2.SetVisible(!buildingInfo.isTopLevel);
		if(l_bg1)
			l_bg1.SetVisible(!buildingInfo.isTopLevel);
		con_title2.txt = fortress.Data.getArString("BuildingModal.NextLevel") + ' ' + (buildingInfo.curLevel + 1);
		button1.changeToBlue();
		button1.rect.x = BTN_BUILD_X1;
		isStatus_time = false;
		sc_l_price.rect.x = button2.rect.x;
		l_time.mystyle.normal.textColor = fortress.Global.ARGB("0xFFFFFFFF");
		// This building is itself in the queue, so the pair becomes Cancel and Speedup, whatever
		// the requirements say.
		if(buildingInfo.queueStatus != null)
		{
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(buildingInfo.isDestorying))
				l_status.txt = fortress.Data.getArString("ModalBuild.ST_Destorying");
			else
				l_status.txt = fortress.Data.getArString("ModalBuild.ST_Upgrading");
			button1.SetVisible(true);
			button1.clickParam = ACTION_CANCEL;
			button1.txt = fortress.Data.getArString("Common.Cancel");
			button2.clickParam = ACTION_SPEEDUP;
			button2.txt = fortress.Data.getArString("Common.Speedup");
			sc_l_status.rect.x = button1.rect.x;
			sc_l_time.rect.x = button2.rect.x;
			l_status.SetVisible(true);
			l_time.SetVisible(true);
			button1.SetVisible(true);
			button2.SetVisible(true);
			sc_l_price.SetVisible(false);
		}
		else
		{
			if(!buildingInfo.isTopLevel)
			{				
				if(requirecon.req_ok)
				{	
					button1.txt = fortress.Data.getArString("ModalBuild.ManualUpgrade");
					// The queue is busy with another building. At level 4 or higher, button1 is
					// greyed and unclickable, and button2 offers instant build priced with no
					// extra resources (count 0). Below level 4, button1 moves to X2 beside a red
					// build time and the one-at-a-time error.
					if(tmpBuild)
					{
						sc_l_err.SetVisible(!tmp);
						button1.SetVisible(true);
						l_time.SetVisible(!tmp);
						sc_l_status.SetVisible(tmp);
						button2.SetVisible(tmp);
						sc_l_price.SetVisible(tmp);
						button1.changeToGrey();
						button1.OnClick = null;
						l_time.mystyle.normal.textColor = fortress.Global.ARGB("0xFFFB3C48");
						if(tmp)
						{							
							button1.rect.x = BTN_BUILD_X1;
							button2.clickParam = ACTION_INSTANTBUILD;
							button2.txt = fortress.Data.getArString("ModalBuild.InstantBuild");
							sc_l_status.rect.x = button1.rect.x;
							isStatus_time = true;
							if(buildingInfo.otherQueueStatus != null)
								sc_l_status.txt = fortress.Data.getArString("ModalBuild.AvaiableTime") +fortress.Global.timeFormatStrPlus((buildingInfo.otherQueueStatus as BuildingQueueMgr.QueueElement).timeRemaining);

							calculateGems(buildingInfo.typeId, buildingInfo.curLevel+1,0);
						}
						else
						{
							button1.rect.x = BTN_BUILD_X2;
							l_time.rect.x = BTN_BUILD_X2;
							l_time.txt = fortress.Global.timeFormatStrPlus(buildingInfo.buildtime);						
							sc_l_err.txt = fortress.Data.getArString("ModalBuild.BuildOneAtTime");
						}
					}
					else
					{
						sc_l_err.SetVisible(false);
						sc_l_instanttip.SetVisible(false);
						button2.SetVisible(false);
						button2.clickParam = ACTION_INSTANTBUILD;
						button2.txt = fortress.Data.getArString("ModalBuild.InstantBuild");
						button1.rect.x = BTN_BUILD_X1;
						button1.clickParam = ACTION_UPGRADE;
						
						l_time.txt = fortress.Data.getArString("ModalBuild.BuildTime");
						l_time.txt += fortress.Global.timeFormatStrPlus(buildingInfo.buildtime);		
						sc_l_time.rect.x = button1.rect.x;
						sc_l_status.txt = string.Empty;
						if (tmp)
						{
							button2.SetVisible(true);
						}
						sc_l_price.SetVisible(button2.isVisible());
						calculateGems(buildingInfo.typeId, buildingInfo.curLevel+1,0);
					}
				}
				else if(requirecon.CanBuy () && tmp)
				{
					button2.SetVisible(true);	
					button2.clickParam = ACTION_BUYINSTANTBUILD;
					button2.txt = fortress.Data.getArString("ModalBuild.InstantUpgrade");
					button1.SetVisible(false);
					button1.changeToGrey();
					button1.OnClick = null;					
					sc_l_price.SetVisible(true);
					calculateGems(buildingInfo.typeId,buildingInfo.curLevel+1,requirecon.TotalResourceNeed());
					sc_l_instanttip.SetVisible(true);
					sc_l_instanttip.txt = fortress.Data.getArString("ModalBuild.InstantDesc");
				}
				else
				{
					button1.rect.x = l_time.rect.x = BTN_BUILD_X2;
					button1.txt = fortress.Data.getArString("ModalBuild.ManualUpgrade");
					sc_l_price.SetVisible(false);
					button2.SetVisible(false);
					sc_l_err.SetVisible(true);
					sc_l_err.txt = fortress.Data.getArString("ModalBuild.ReqNotMet");
					l_time.SetVisible(true);
					l_time.txt = fortress.Global.timeFormatStrPlus(buildingInfo.buildtime);
					l_time.mystyle.normal.textColor = fortress.Global.ARGB("0xFFFB3C48");
					button1.SetVisible(true);
					button1.changeToGrey();
					button1.OnClick = null;
				}
			}
		}		
		
		// Salvage needs a destroyable building with no upgrade of its own and no other upgrade
		// running; demolish additionally needs curLevel above 1, so a level 1 building shows only
		// salvage.
		bool isdestroy = buildingInfo.canbeDestoryed && !buildingInfo.isOtherUpgrade && buildingInfo.queueStatus == null;
		button1 = content.getChildByID("btn_destroy") as Button;
		button1.OnClick = new Action<object>(callDestory);
		button1.SetVisible (isdestroy);
		button1 = content.getChildByID("btn_deconstruct") as Button;
		button1.OnClick = new Action<object>(callDesconstruct);
		button1.SetVisible (isdestroy && buildingInfo.curLevel > 1);
		if(buildingInfo.isTopLevel)
		{	
			con_btn_destroy.rect.y = con_btn_desconstruct.rect.y = 240;
			sc_l_bg.SetVisible(false);
			sc_l_err.SetVisible(false);
			sc_l_instanttip.SetVisible(false);
		}
		else
		con_btn_destroy.rect.y = con_btn_desconstruct.rect.y = requirecon.rect.y + requirecon.rect.height + 15;

		// The closure reads the buildingInfo field when clicked, so help always opens for the
		// building from the latest UpdateData.
		btnHelp.OnClick = new Action<object>(delegate(object param)
		{
			InGameHelpSetting setting = new InGameHelpSetting();
			setting.type = "building";
			setting.key = buildingInfo.typeId + string.Empty;
			setting.name = buildingInfo.buildName;
			MenuMgr.instance.PushMenu ("InGameHelp", setting, "trans_horiz");
		});		
		
		// Runs after the branch above and may hide or re-colour its buttons. The prestige switch
		// and city checks only grey buttons, and only when no queue entry exists.
		SetPrestigeRelativeComponent();
		if(buildingInfo.queueStatus == null)
		{
			CheckPrestigeOnOff();
			CheckCitySwitch();
		}

		// Must come last: the prestige code may hide the price label after calculateGems showed
		// the cross icon.
		setCrossIconVisible();
	}

	protected virtual void showRequire()
	{
		showRequire(false);
	}
	
	/// <summary>
	/// At top level the box is hidden but still receives the requirement list.
	/// </summary>
	protected virtual void showRequire(bool autoSize)
	{

		if(buildingInfo != null)
		{
			requirecon.SetVisible(!buildingInfo.isTopLevel);
			requirecon.showRequire(buildingInfo.requirements,autoSize);
		}
	}
	
	/// <summary>
	/// Salvage chain: checkBuilding(1), then a confirm dialog, then deleteAction, then a return to
	/// the main menu.
	/// </summary>
	public virtual void callDestory(object param)
	{
		checkBuilding(1,new CallableAction(realDestory));
	}
	
	protected virtual void realDestory()
	{
		setConfirmDialogLayout();
		MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.Confirm_Destory"),string.Empty,new CallableAction(confirm_Destory),null);
	}
	
	protected virtual void confirm_Destory()
	{		
		Building.instance().deleteAction(buildingInfo.typeId, buildingInfo.curLevel, buildingInfo.slotId);
		toMainChrome();
	}
	
	/// <summary>
	/// With a zero count of item 9, demolish shows an error whose Buy button opens the inventory,
	/// and pops the current menu. Otherwise it follows the same check and confirm chain as salvage,
	/// using type 2.
	/// </summary>
	public virtual void callDesconstruct(object param)
	{
		if (MyItems.instance().countForItem(9) == 0)
		{
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("ModalBuildDemolish.DestroyDesc"), true, fortress.Data.getArString("Common.Buy"), new CallableAction(call_getmore));
			MenuMgr.getInstance().PopMenu(string.Empty);
		}
		else
			checkBuilding(2,new CallableAction(realDesconstruct));
	}
	
	protected virtual void realDesconstruct()
	{
		setConfirmDialogLayout();
		MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.Confirm_Demolish"),string.Empty,new CallableAction(confirm_Desconstruct),null);
	}
	
	protected virtual void confirm_Desconstruct()
	{
		Building.instance().destructAction(buildingInfo.slotId);
		toMainChrome();
	}

	/// <summary>
	/// Any queue entry for this building, or any entry in its city's queue, blocks the action with
	/// a type-specific message. Otherwise the type id decides: 19 is refused silently, 8 is refused
	/// with a message while the player is in an alliance, and all other ids pass. The callback runs
	/// only when the action is allowed.
	/// </summary>
	protected virtual void checkBuilding(int type, ICallable callback)
	{
		bool can = true;

		if(buildingInfo.queueStatus != null || BuildingQueueMgr.instance().first(buildingInfo.cityId) != null)
		{
			if(type == 2) 
				ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("ModalBuildDemolish.CannotDetroyWithOthers"));
			else
				ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("DeconstructBuilding.DeconstructInvalid"));
		}
		else 
		{
			switch(buildingInfo.typeId)
			{
				case 19:
					can = false;
					break;
				case 12:
					break;
				case 8:
					if(Alliance.getInstance().hasAllianceInSeed())
					{
						can = false;
						ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("ModalBuildDemolish.EmbassyWithAlliance"));
					}
					break;
			}
			
			if(can && callback != null)
				callback.Call(new object[0]);
		}
	}

	protected virtual void call_getmore()
	{		
		MenuMgr menuMgr = MenuMgr.getInstance();
		string menuName = "InventoryMenu";
		Hash menuParams = new Hash();
		menuParams.Add("selectedTab",0);
		menuParams.Add("selectedList",0);
		menuMgr.PushMenu(menuName,menuParams);
	}
	
	/// <summary>
	/// Dispatches on the clicked button's clickParam. Unrecognised values do nothing.
	/// </summary>
	public virtual void callStausAction(System.Object param)
	{
		HashObject seed = GameMain.instance().getSeed();
		// Captured by the delayed confirm callback below so it can pass the same action on.
		object cbk = param;
		if(object.Equals(param, ACTION_CANCEL))
		{
			setConfirmDialogLayout();
			confirmDialog.setButtonText(fortress.Data.getArString("Common.Confirm"),fortress.Data.getArString("Common.Close"));
			MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.Confirm_Cancel"),string.Empty,new CallableAction(confirm_cancel),null);
			confirmDialog.setCurNotificationType(1);
		}
		else if(object.Equals(param, ACTION_INSTANTBUILD) || object.Equals(param, ACTION_BUYINSTANTBUILD))
		{
			// Slot 0 at level 4 while beginner protection has not expired (for example expiry 1000
			// against now 900) asks for confirmation first. The confirm path pops the top menu
			// before upgrading.
			if(buildingInfo.slotId == 0 && buildingInfo.curLevel == 4 && (fortress.Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]) > GameMain.unixtime()))
			{
				setConfirmDialogLayout();
				MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.CastleUpgrade"),string.Empty,new CallableAction(delegate()
				{
					MenuMgr.instance.PopMenu (string.Empty);
					realInstantUpgrade(cbk);	
				}),null);
			}
			else
				realInstantUpgrade(param);
		}
		else if(object.Equals(param, ACTION_UPGRADE))
		{
			// Same protection check as the instant path, but the confirm callback goes straight to
			// realUpgrade without popping a menu.
			if(buildingInfo.slotId == 0 && buildingInfo.curLevel == 4 && (fortress.Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]) > GameMain.unixtime()))
			{
				setConfirmDialogLayout();
				MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.CastleUpgrade"),string.Empty,new CallableAction(realUpgrade),null);
			}
			else
				realUpgrade();
		}
		else if(object.Equals(param, ACTION_SPEEDUP))
		{
			// Speed-up opens on the first queue entry of the current city rather than on a
			// specific entry for this building.
			MenuMgr.instance.PushMenu("SpeedUpMenu", BuildingQueueMgr.instance().first(GameMain.instance().getCurCityId()), "trans_pop");
		}
		else if(object.Equals(param, ACTION_BUILD))
		{
			Building.instance().buildAction(buildingInfo.typeId,buildingInfo.curLevel,buildingInfo.slotId);
			toMainChrome();
		}
		else if(object.Equals(param, ACTION_PRESTIGE))
		{
			MenuMgr.instance.PushMenu("PrestigeConfirmMenu", buildingInfo, "trans_pop");
		}
	}
	
	protected virtual void confirm_cancel()
	{
		Building.instance().cancelAction(buildingInfo.curLevel, buildingInfo.slotId);
		toMainChrome();
	}
	
	protected virtual void realUpgrade()
	{
		Building.instance().upgradeAction(buildingInfo.typeId,buildingInfo.curLevel,buildingInfo.slotId);
		toMainChrome();
	}

	/// <summary>
	/// Sends sumdiscount from the last calculateGems call, so showContent must have priced this
	/// building beforehand.
	/// </summary>
	protected virtual void realInstantUpgrade(object param)
	{
		bool success = Building.instance().instantBuild(buildingInfo.typeId,buildingInfo.curLevel,buildingInfo.slotId,0,sumdiscount);
	}

	
	public virtual void DrawBackground()
	{
	}
	public virtual void toMainChrome()
	{
		MenuMgr.instance.SwitchMenu("MainChrom", null);
	}

	public override void Clear()
	{
		requirecon.Clear();
	}

	/// <summary>
	/// Reads prestige data for the next level. Its prestige count (0–3) controls how many stars
	/// show, and its level is the number shown in l_NextLevel. When the current level is a prestige
	/// level, the upgrade row becomes a prestige row, or a not-open notice if the city cannot build
	/// the next level.
	/// </summary>
	void SetPrestigeRelativeComponent()
	{
		HashObject levelInfo = GDS_Building.instance().getPrestigeDataFromRealLv(buildingInfo.typeId, buildingInfo.curLevel + 1);
		int prestige = fortress.Global.INT32(levelInfo["prestige"]);
		int level = fortress.Global.INT32(levelInfo["level"]);
		bool prestigeLv = GDS_Building.instance().isPrestigeLevel(buildingInfo.typeId,buildingInfo.curLevel);
		
		Button button1 = statuscon.getChildByID ("btn_ac1") as Button;
		Button button2 = statuscon.getChildByID ("btn_ac2") as Button;
		
		if(prestigeLv)
		{
			int cityOrder = GameMain.instance().getCurCityOrder();
			if(!Building.instance().CanBuildInThisCity(buildingInfo.typeId,(buildingInfo.curLevel + 1),cityOrder))
			{
				Label l_notOpen = content.getChildByID("l_content2") as Label;
				l_notOpen.txt =  fortress.Data.getArString("Prestige.Notopen");
				l_Prestige.txt = fortress.Data.getArString("Common.Prestige");
				l_Prestige.SetVisible(true);
				con_title2.SetVisible(false);
				l_NextLevel.SetVisible(false);
				requirecon.SetVisible(false);
				con_btn_destroy.rect.y = con_btn_desconstruct.rect.y = 240;
				sc_l_bg.SetVisible(false);
				sc_l_err.SetVisible(false);
				sc_l_instanttip.SetVisible(false);
				// A building being destroyed keeps its queue buttons; the return only skips hiding
				// them.
				if(Boo.Lang.Runtime.RuntimeServices.ToBool(buildingInfo.isDestorying))
					return;
				button1.SetVisible(false);
				button2.SetVisible(false);
				sc_l_time.SetVisible(false);
				sc_l_status.SetVisible(false);
				sc_l_price.SetVisible(false);
				return;
			}
			Label l_content2 = content.getChildByID("l_content2") as Label;
			string errstr = fortress.Data.getArString("Prestige.BuildingModalDesc");
			errstr = errstr.Replace("{0}", buildingInfo.buildName);
			l_content2.txt = errstr;
			sc_l_price.SetVisible(false);
			sc_l_instanttip.SetVisible(false);
			con_title2.SetVisible(false);
			l_NextLevel.SetVisible(false);
			l_star1.SetVisible(false);
			l_star2.SetVisible(false);
			l_star3.SetVisible(false);
			l_Prestige.SetVisible(true);
			if(buildingInfo.queueStatus == null)
			{
				button1.OnClick = new Action<object>(callStausAction);
				button1.clickParam = ACTION_PRESTIGE;
				button1.rect.x = BTN_BUILD_X2;
				button1.SetVisible(true);
				button2.SetVisible(false);
				button1.txt = fortress.Data.getArString("Common.PrestigeBtn");				
				sc_l_time.rect.x = button1.rect.x;				
				sc_l_time.mystyle.normal.textColor = fortress.Global.ARGB("0xFFFFFFFF");
				// When another upgrade is running with a positive build time, the prestige button
				// is greyed and shows status text instead of a time.
				if(buildingInfo.isOtherUpgrade && buildingInfo.buildtime > 0)
				{
					sc_l_time.SetVisible(false);
					sc_l_status.SetVisible(true);
					sc_l_status.rect.x = button1.rect.x;
					button1.changeToGrey();					
				}	
				else
				{
					sc_l_time.SetVisible(true);
					sc_l_time.txt = fortress.Global.timeFormatStrPlus(GDS_Building.instance().getBuildBaseTimeForLevel(buildingInfo.typeId,buildingInfo.curLevel +1));
					sc_l_status.SetVisible(false);
					if(requirecon.req_ok)
						button1.changeToBlue();
					else
						button1.changeToGrey();
				}
			}
			else
			{
				button1.changeToBlue();
				button2.changeToGreen();
			}
		}
		else
		{
			l_Prestige.SetVisible(false);
			con_title2.SetVisible(!buildingInfo.isTopLevel);
			l_NextLevel.SetVisible(!buildingInfo.isTopLevel);
			if(!buildingInfo.isTopLevel)
			{
				l_star1.SetVisible(prestige >= 1);
				l_star2.SetVisible(prestige >= 2);
				l_star3.SetVisible(prestige >= 3);
				if(prestige >= 1)
				{					
					// Shifts the level number right by the stars' width, using integer division.
					// For prestige 2: (25 + 1*14 + 5) / 2 - 5 = 17, so x = 37 + 17 = 54. Prestige
					// 1 gives 47 and prestige 3 gives 61.
					l_NextLevel.rect.x = NEXTLEVEL_X + ((STAR_WIDTH + (prestige-1) * STAR_OFFSET + 5)/ 2 - 5);
					int l_Next_Width = l_NextLevel.GetWidth();					
					// Left edge of the centred text. With x 54, a label width of 100 and a text
					// width of 40, this is 54 + (50 - 20) = 84.
					int start_offset = (int)(l_NextLevel.rect.x + (l_NextLevel.rect.width / 2 - l_Next_Width / 2));		
					// Star 1 ends 5 pixels before the text, and each further star steps 14 pixels
					// left. Because a star is 25 pixels wide, the stars overlap.
					l_star1.rect.x = start_offset - l_star1.rect.width - 5;					
					l_star2.rect.x = l_star1.rect.x - STAR_OFFSET;					
					l_star3.rect.x = l_star2.rect.x - STAR_OFFSET;
				}
				else
				{
					l_NextLevel.rect.x = NEXTLEVEL_X;				
				}
			}
			else
			{
				l_star1.SetVisible(false);
				l_star2.SetVisible(false);
				l_star3.SetVisible(false);	
			}
			
		}
		// The early returns above skip these lines. Here con_title2 loses the level suffix set in
		// showContent, because the number now sits in l_NextLevel.
		if(l_bg1)
			l_bg1.SetVisible(!buildingInfo.isTopLevel);
		l_Prestige.txt = fortress.Data.getArString("Common.Prestige");
		con_title2.txt = fortress.Data.getArString("BuildingModal.NextLevel");
		l_NextLevel.txt = level.ToString();
	}
	
	/// <summary>
	/// While the prestige switch is 0 and the building has reached its first prestige level (when
	/// that level is non-zero), both buttons are greyed and the next-level text becomes the
	/// coming-soon notice.
	/// </summary>
	public virtual void CheckPrestigeOnOff()
	{		
		Button button1 = statuscon.getChildByID ("btn_ac1") as Button;
		Button button2 = statuscon.getChildByID ("btn_ac2") as Button;
		int onOff = GameMain.instance().getPrestigeOnOff();
		if(onOff == 0 && buildingInfo.curLevel >= GDS_Building.instance().getPrestigeLevel(buildingInfo.typeId,1) && GDS_Building.instance().getPrestigeLevel(buildingInfo.typeId,1) != 0)
		{
			button1.changeToGrey();
			button2.changeToGrey();
			Label l_content2 = content.getChildByID("l_content2") as Label;
			l_content2.txt =  fortress.Data.getArString("Prestige.ComingSoon");
		}
	}
	
	/// <summary>
	/// Greys both buttons when the next level cannot be built in the current city.
	/// </summary>
	public virtual void CheckCitySwitch() {
		Button button1 = statuscon.getChildByID ("btn_ac1") as Button;
		Button button2 = statuscon.getChildByID ("btn_ac2") as Button;			
		int cityOrder = GameMain.instance().getCurCityOrder();
		if(! Building.instance().CanBuildInThisCity(buildingInfo.typeId, (buildingInfo.curLevel + 1), cityOrder)){
			button1.changeToGrey();
			button2.changeToGrey();
		}
	}

	/// <summary>
	/// Reads the building rate from the seed's shop parameters. A missing or non-positive rate
	/// becomes 1, and the !(x &gt; 0) test also catches NaN. Only a rate strictly between 0 and 1
	/// shows both prices: for instance a full 100 and a discounted 80 show as "100  80", with 80 in
	/// the colour tag, plus the cross icon. If the discount is not lower, the full price is used
	/// for both. At a rate of 1 or more, only the discounted formula is shown.
	/// </summary>
	void calculateGems(int buildingTypeId, int level, long count)
	{
		HashObject seed = GameMain.instance().getSeed();		
		object rateValue = fortress.Global.getValue(seed["shop_params"]["buy_upgrade_rate_building"]);
		float ratebuilding = (float)fortress.Global.DOUBLE(rateValue == null ? null : rateValue.ToString());	
		if(!(ratebuilding > 0))
			ratebuilding = 1;
		int gems = 0;
		sumdiscount = 0;
		if(ratebuilding > 0 && ratebuilding < 1)
		{			
			gems = Building.instance().getInstantBuildGem(buildingTypeId,level) + Utility.instance().CalResourceGems(count);			
			sumdiscount = Building.instance().getInstantBuildGemDiscount(buildingTypeId, level) + Utility.instance().CalResourceToGems(count, ratebuilding);			
			if(gems > sumdiscount)
			{
				sc_l_price.txt = string.Empty + gems + "  " + string.Format("<color=#fbfe0e>{0}</color>",sumdiscount + string.Empty);
				if(crossIcon != null) {
					// x is taken from the label's right edge minus the measured text width, then
					// shifted by the label's image width.
					crossIcon.rect.x = sc_l_price.rect.x + sc_l_price.rect.width - sc_l_price.GetWidth() + sc_l_price.image.width;
					crossIcon.rect.y = sc_l_price.rect.y + 2;
					crossIcon.SetVisible(true);
				}
			}
			else
			{
				sumdiscount = gems;
				sc_l_price.txt = string.Empty + sumdiscount;
				if(crossIcon != null)
					crossIcon.SetVisible(false);
			}
		}
		else
		{
			sumdiscount = Building.instance().getInstantBuildGemDiscount(buildingTypeId, level) + Utility.instance().CalResourceToGems(count, ratebuilding);
			sc_l_price.txt = string.Empty + sumdiscount;
			if(crossIcon != null)
				crossIcon.SetVisible(false);
		}
	}

	/// <summary>
	/// It can only hide an icon that is already visible, never show one, so the icon stays visible
	/// only when calculateGems showed it and the price label is still visible.
	/// </summary>
	void setCrossIconVisible()
	{
		if( crossIcon != null && crossIcon.isVisible() )
			crossIcon.SetVisible(sc_l_price.isVisible());
	}
}
