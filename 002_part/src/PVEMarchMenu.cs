/*
 * Shows a popup for one PVE level and lets the player attack it, reset its score or open related
 * menus. Init wires the buttons once, and OnPush fills every label for the PVELevel it is given.
 * OnPush also arranges the widgets according to the level type ("boss", "allianceboss" or other)
 * and whether the chapter is a period chapter. resetActionCon sets the attack and reset buttons
 * from the current PVE marches; Update and handleNotification call it again when a march ends or
 * is sped up. Draw and DrawItem render with IMGUI each frame and pick the chance-reward or
 * period-reward block from the chapter. CloseMenu re-enables the CampaignMenu scroll list that
 * OnPush disabled.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using fortress;

[System.Serializable]
public class PVEMarchMenu : PopMenu, IEventHandler
{
	public Label l_title;
	public Label l_icon;
	public Label yellowBG;
	public Label flower_decration;
	public Label l_lineTop;
	public Label l_lineDown;

	public LvlAddition addition;

	//boss info
	public ComposedUIObj Boss_Info_con;
	public Label might;
	public Label marchTime;
	//boss condition
	public Label bossDescribtion;
	public Label HP;
	public Button btnDialog;
	public PercentBar HPBar;
	public Label lightBox;
	//lv info
	public Label EnemyName;
	public Label EnemyLevel;
	public Label EnemyVitality;
	//bg
	public Label nameBack;
	public Label levelBack;
	public Label hpBack;
	public Label descBack;
	public Label iconBack;

	//score info
	public ComposedUIObj Score_Info_con;
	public Label scoreBg;
	public Label scoreDesc;
	public Button moreInfoBtn;
	public Label cup;
	public Label scoreEdge;
	public Label scoreEdgeUp;

	// reward info
	public ComposedUIObj ResourseReward_con;
	public Label food;
	public Label ore;

	public Label wood;

	public Label tie;

	public Label gold;

	public Label xp;

	public Label avia;

	public Label RR_decorateBG;
	public ComposedUIObj ChanceReward_con;
	public ItemPic CR_Icon;
	public ItemPic CR_IconAppend;

	public Label NoItemsTip;

	public Label CR_title;

	public Label CR_Icon_describle;

	public Label CR_describle;

	public Label keyIcon;

	public Label CR_KeyBG;

	public Label line_CR;

	//for item detail

	public Button buttonI;


	// if is a period
	public ComposedUIObj PeriodReward_con;
	public ItemPic PR_Icon_Left;
	public ItemPic PR_Icon_Right;
	public Label PR_Name_Left;
	public Label PR_Name_Right;
	public Label PR_Count_Left;
	public Label PR_Count_Right;
	public Label labelStamina;

	//action info
	public ComposedUIObj Action_con;
	public Label marchLabel;
	public Label timeRemaining;
	public ProgressBar MarchTimeBar;
	public Button speedupBtn;
	public Button attackBtn;
	public Button resetBtn;
	public Button detailsBtn;
	public Label lblCoolDown;
	public Label lblAllianceBoss;

	public GeneralIcon genIcon;
	public Label genText ;

	private long localTime;

	/// <summary>
	/// March for _CurMarchId, fetched in resetActionCon; Update ticks its timer and clears it when
	/// time runs out, and useSpeedUp hands it to SpeedUpMenu. Declared with new, so it hides an
	/// inherited member of the same name.
	/// </summary>
	private new MarchVO mvo;
	private int _CurMarchId;
	private int _CurRewardId;
	/// <summary>
	/// After OnPush this always holds at least two ids; only entries 0 and 1 are read, feeding
	/// CR_Icon and CR_IconAppend, and a zero entry means no item for that slot.
	/// </summary>
	private int[] chanceFindIds;
	private PVELevel _CurLevelItem;

	/// <summary>
	/// Advanced by Update at 60 degrees per second and wrapped back to 0 on reaching 360.
	/// </summary>
	private float targetrotation;
	private ConfirmDialog confirmDialog;

	private Texture2D iconTex;

	public Material mat;
	public Texture texture;

	/// <summary>
	/// Runs once to wire handlers and static texts; level-specific content is filled later by
	/// OnPush, so nothing here depends on a level.
	/// </summary>
	public override void Init()
	{
		base.Init();
		title.txt = "PVE March";
		_CurRewardId = 142 ;
		chanceFindIds = new int[]{_CurRewardId,1};
		HashObject seed = GameMain.instance().getSeed();
		avia.txt =  Data.getArString("Pve.BattleReportRewards");


		attackBtn.txt = Data.getArString("Common.Attack");
		attackBtn.OnClick = new System.Action(checkForMarch);
		btnClose.OnClick = new System.Action<object>(CloseMenu);
		addition.Init();
		HPBar.Init(1000f, 1000f);
		MarchTimeBar.Init(mvo, 30, 45);

		speedupBtn.OnClick = new System.Action<object>(useSpeedUp);
		speedupBtn.txt = Data.getArString("Common.Speedup");
		btnDialog.OnClick = new System.Action<object>(openDialog);
		moreInfoBtn.OnClick = new System.Action<object>(checkDetails);
		resetBtn.OnClick = new System.Action(ResetPVEScore);
		detailsBtn.SetVisible(false) ;
		detailsBtn.OnClick = new System.Action(ShowDetailsChanceToFind);
		detailsBtn.txt = Data.getArString("PveDrop.Rewardlist");
		marchLabel.txt =  Data.getArString("Common.March");
		detailsBtn.changeToGrey();

		genIcon.Init() ;
	}

	/// <summary>
	/// Pops this popup first, so the drop list replaces it rather than stacking on it; the current
	/// level is passed as the parameter.
	/// </summary>
	void ShowDetailsChanceToFind(){
		MenuMgr.instance.PopMenu(string.Empty);
		MenuMgr.instance.PushMenu("PVEDroplistPop", _CurLevelItem , "trans_pop");
	}

	/// <summary>
	/// Reached from handleNotification when a "res loaded" body matches iconName; reloads the icon
	/// now that the download is present, this time without handles.
	/// </summary>
	void loadOTACallback(){
		iconTex = TextureMgr.instance().LoadTextureByOTA(_CurLevelItem.kicon.ToLower(), "pve_Default", null);
		l_icon.mystyle.normal.background = iconTex;
	}

	private System.Collections.Hashtable marchMeneParam ;
	private string iconName;
	private int campaignType = 0;
	/// <summary>
	/// Expects a PVELevel; fills every widget and then positions them by level type and period
	/// flag, and finally calls resetActionCon for the button state.
	/// </summary>
	public override void OnPush(object param)
	{
		UnityEngine.Debug.Log("hello ? -> " + param);
		base.OnPush(param);
		localTime = GameMain.unixtime();
		targetrotation = 0;
		// A null or non-PVELevel param returns here, after confirmDialog is set but before any
		// widget is touched.
		_CurLevelItem = param as PVELevel;
		confirmDialog = MenuMgr.getInstance ().getConfirmDialog();
		if(_CurLevelItem == null)
			return;

		campaignType = _CurLevelItem.CampaignType;
		// The chapter's isPeriodPVE flag chooses between period and normal layouts throughout
		// OnPush, resetActionCon and DrawItem.
		PVEMap map =  PVEManager.instance().GetMapByID(_CurLevelItem.curMapID, campaignType);
		PVEChapter pveChapter =  PVEManager.instance().GetPveChapter(map.curChapterId,campaignType);
		if(pveChapter.isPeriodPVE)
			xp.SetVisible(true);
		else
			xp.SetVisible(false);

		iconBack.mystyle.normal.background = PVEManager.instance().GetBackgroundTexture(campaignType);
		ResourseReward_con.Init();

		l_title.SetVisible(false);

		nameBack.SetVisible(false);
		// The handles carry iconName and this menu's name, so the later "res loaded" notification
		// can be matched in handleNotification; the texture returned now is shown at once.
		ResLoadHandles resHandles = new ResLoadHandles();
		iconName = _CurLevelItem.kicon.ToLower();
		resHandles.MsgType = iconName;
		resHandles.SetCallBackMenu("PVEMarchMenu");
		iconTex = TextureMgr.instance().LoadTextureByOTA(iconName, "pve_Default", resHandles);
		l_icon.mystyle.normal.background = iconTex;
		_CurMarchId = _CurLevelItem.MarchId;
		_CurRewardId = _CurLevelItem.PrizeId;
		// Normalises drops to two slots: {501} becomes {501,0}, and null or empty becomes {0,0};
		// arrays of two or more are used as they are.
		if(_CurLevelItem.DropItemIds != null && _CurLevelItem.DropItemIds.Length > 0)
		{
			if(_CurLevelItem.DropItemIds.Length >= 2)
			{
				chanceFindIds = _CurLevelItem.DropItemIds;
			}else{
				chanceFindIds = new int[]{ _CurLevelItem.DropItemIds[0],0} ;
			}
		}else{
			chanceFindIds = new int[2] ;
		}

		might.txt = Data.getArString("Common.Might") + ": <color=#B59E48ff>" + _CurLevelItem.Might +  "</color>";

		lblAllianceBoss.txt = Data.getArString("Allianceboss.Dropdesc");
		// Res must hold at least five entries, mapped in order to gold, food, wood, tie and ore,
		// each shortened by NumSimlify.
		gold.txt = string.Empty + Global.NumSimlify (Global.INT64 (_CurLevelItem.Res[0])) ;
		food.txt = string.Empty + Global.NumSimlify (Global.INT64 (_CurLevelItem.Res[1])) ;
		wood.txt = string.Empty + Global.NumSimlify (Global.INT64 (_CurLevelItem.Res[2])) ;
		tie.txt = string.Empty + Global.NumSimlify (Global.INT64 (_CurLevelItem.Res[3])) ;
		ore.txt = string.Empty + Global.NumSimlify (Global.INT64 (_CurLevelItem.Res[4])) ;
		xp.txt = string.Empty + (_CurLevelItem.xp) ;

		// Description key precedence: alliance boss type id first, then the period desc_key, then
		// the level Id.
		if(_CurLevelItem.type == "allianceboss")
			bossDescribtion.txt = Data.getArString("pve_desc.l_" + _CurLevelItem.bossTypeID) ;
		else if(pveChapter.isPeriodPVE )
			bossDescribtion.txt = Data.getArString("PveTimePeriod.lvlDesc" + _CurLevelItem.desc_key) ;
		else
			bossDescribtion.txt = Data.getArString("pve_desc.l_" + _CurLevelItem.Id);

		if(pveChapter.isPeriodPVE)
			EnemyName.txt = Data.getArString(_CurLevelItem.name_key);
		else
			EnemyName.txt = Data.getArString("pve_kname.l_" + _CurLevelItem.Id);

		// An alliance boss overrides the name set just above; only normal non-period levels reveal
		// the title and name background hidden earlier in OnPush.
		if(_CurLevelItem.type == "allianceboss")
			EnemyName.txt = Data.getArString(_CurLevelItem.bossName);
		else if(pveChapter.isPeriodPVE == false)
		{
			l_title.SetVisible(true);
			nameBack.SetVisible(true);
		}
		CR_title.txt  = Data.getArString("Common.ChanceToFind");

		if(pveChapter.isPeriodPVE)
		{
			labelStamina.SetVisible(true);
			labelStamina.txt = Data.getArString("Pve.StaminaCost") + ": " + _CurLevelItem.staminaCost;
			// Period levels need two entries in PrizeIdArray and PrizeCountArray; a zero id hides
			// that side's icon, name and count.
			int prizeAId = _CurLevelItem.PrizeIdArray[0];
			int prizeBId = _CurLevelItem.PrizeIdArray[1];
			if(prizeAId != 0)
			{
				PR_Icon_Left.SetVisible(true);
				PR_Name_Left.SetVisible(true);
				PR_Count_Left.SetVisible(true);
				PR_Icon_Left.SetId(prizeAId);
				PR_Name_Left.txt = Data.getArString("itemName.i" + prizeAId);
				PR_Count_Left.txt = "x" + _CurLevelItem.PrizeCountArray[0];
			}
			else{
				PR_Icon_Left.SetVisible(false);
				PR_Name_Left.SetVisible(false);
				PR_Count_Left.SetVisible(false);
			}
			if(prizeBId != 0)
			{
				PR_Icon_Right.SetVisible(true);
				PR_Name_Right.SetVisible(true);
				PR_Count_Right.SetVisible(true);
				PR_Icon_Right.SetId(prizeBId);
				PR_Name_Right.txt = Data.getArString("itemName.i" + prizeBId);
				PR_Count_Right.txt = "x" + _CurLevelItem.PrizeCountArray[1];
			}
			else{
				PR_Icon_Right.SetVisible(false);
				PR_Name_Right.SetVisible(false);
				PR_Count_Right.SetVisible(false);
			}
		    NoItemsTip.SetVisible(false);
		}
		else{
			detailsBtn.SetVisible(true);
			l_title.txt = _CurLevelItem.Name;
			labelStamina.SetVisible(false);
			if(chanceFindIds[0] != 0 )
			{
				CR_Icon.SetVisible(true);
				CR_Icon.SetId(chanceFindIds[0]);
			}
			else
				CR_Icon.SetVisible(false);

			if(chanceFindIds[1]!=0)
			{
				CR_IconAppend.SetVisible(true);
				CR_IconAppend.SetId(chanceFindIds[1]);
				// The second chance icon sits 120 px to the right of the first on the same row.
				CR_IconAppend.rect.x = CR_Icon.rect.x + 120;
				CR_IconAppend.rect.y = CR_Icon.rect.y ;
			}else
				CR_IconAppend.SetVisible(false);


			// Alliance bosses show only their prize in CR_Icon, hidden when _CurRewardId is not
			// positive; CR_IconAppend is hidden later in the type branch.
			if(_CurLevelItem.type == "allianceboss")
			{
				// only one item show in allianceboss
				CR_Icon.SetVisible( _CurRewardId > 0);
				CR_Icon.SetId(_CurRewardId);
			}
			CR_Icon_describle.txt = string.Empty;
			CR_describle.txt = string.Empty;
			NoItemsTip.txt = Data.getArString("PveDrop.Nodrop");//"No chance to find such items";
			// The tip shows only when both slots are zero, and the details button turns blue only
			// when both are set; with {501,0} it stays grey, as Init left it, though visible.
			NoItemsTip.SetVisible(chanceFindIds[0] == 0 && chanceFindIds[1] == 0);
			if(chanceFindIds[0] != 0 && chanceFindIds[1] != 0)
				detailsBtn.changeToBlue();
		}
		HP.txt = _CurLevelItem.curBossHP + "/" + _CurLevelItem.BossHP;
		EnemyLevel.txt =  _CurLevelItem.kLevel;
		// The type branch decides HP bar visibility and the vertical offsets of the chance-reward
		// widgets, which differ between boss, alliance boss and other levels.
		if(_CurLevelItem.type == "boss")
		{
			HPBar.Init(_CurLevelItem.curBossHP, _CurLevelItem.BossHP);
			HPBar.SetVisible(true);
			HP.SetVisible(true);

			//disply the key if we are the last level
			CR_KeyBG.SetVisible(true);
			PVEManager.lItemPos pos =  PVEManager.instance().GetLevelPos(_CurLevelItem);
			// The key shows only when the map has showKey and either it has no current level or
			// this level is at the lastSecond or end position.
			if(map != null && map.showKey){
				if(map.CurrentLevel == null || (map.CurrentLevel != null && 
				                                (pos == PVEManager.lItemPos.lastSecond || pos == PVEManager.lItemPos.end)))
				{
					keyIcon.SetVisible(true);
				}else{
					keyIcon.SetVisible(false);
				}
			}else{
				keyIcon.SetVisible(false);
			}

			line_CR.SetVisible(true);
			this.SetResourceVisible(true);
			NoItemsTip.rect.y = 160 ;
			CR_title.rect.y = 72 ;
			CR_Icon.rect.y = 162;
			CR_IconAppend.rect.y = CR_Icon.rect.y ;
			CR_Icon_describle.rect.y = 150 ;
			CR_describle.rect.y = 200;
		}else if(_CurLevelItem.type == "allianceboss")
		{
			HPBar.Init(_CurLevelItem.curBossHP, _CurLevelItem.BossHP);
			HPBar.SetVisible(true);
			HP.SetVisible(true);
			keyIcon.SetVisible(false);
			CR_KeyBG.SetVisible(false);
			this.SetResourceVisible(false);
			line_CR.SetVisible(false);
			detailsBtn.SetVisible(false);
			CR_IconAppend.SetVisible(false);
			CR_title.txt = Data.getArString("Allianceboss.preview");
			might.txt = Data.getArString("Allianceboos.round") + " <color=#B59E48ff>" + _CurLevelItem.bossRound +  "</color>";
			CR_Icon_describle.txt = Data.getArString("itemName.i"+ _CurRewardId);
			CR_describle.txt = Data.getArString("itemDesc.i"+_CurRewardId); 
			NoItemsTip.SetVisible(false);
			CR_title.rect.y = -10;
			CR_Icon.rect.y  = 90;
			CR_IconAppend.rect.y = CR_Icon.rect.y ;
			CR_Icon_describle.rect.y = 85 ;
			CR_describle.rect.y = 135;
		}else{
			keyIcon.SetVisible(false);
			CR_KeyBG.SetVisible(false);
			HPBar.SetVisible(false);
			HP.SetVisible(false);
			might.SetVisible(true); 
			line_CR.SetVisible(true);
			this.SetResourceVisible(true);
			if(pveChapter.isPeriodPVE == false){
				CR_title.rect.y = 72 ;
				CR_Icon.rect.y = 162;
				CR_IconAppend.rect.y = CR_Icon.rect.y ;
				CR_Icon_describle.rect.y = 150 ;
				CR_describle.rect.y = 200;
			}
		}
		// Must follow the assignment of _CurMarchId, which resetActionCon uses to look up the
		// march.
		resetActionCon();
		scoreDesc.txt = Data.getArString("Pve.MyRecord") + ": ";
		Score_Info_con.SetVisible(true);
		cup.SetVisible(true);
		scoreDesc.SetVisible(true);

		// A NORMAL status shows the "no score" text; any other status prints the stt value itself.
		if(_CurLevelItem.ScoreDetail.stt == PVEScoreDetail.Stt.NORMAL){
			cup.txt = Data.getArString("Pve.NoScore");//"No score";
			moreInfoBtn.SetVisible(true);
		}
		else{
			moreInfoBtn.SetVisible(true);
			cup.txt = string.Empty + _CurLevelItem.ScoreDetail.stt ;
		}
		if(_CurLevelItem.type == "allianceboss"){
			moreInfoBtn.SetVisible(false);
			cup.SetVisible(false);
			scoreDesc.SetVisible(false);
			// Only items with details get the info button, which opens ChestDetail with ID,
			// Category and inShop false; the name label shifts to x 205 to make room, otherwise it
			// stays at 160.
			if(MyItems.IsItemHaveDetail(_CurRewardId)){
				buttonI.SetVisible(true);
				CR_Icon_describle.rect.x = 205 ;
				buttonI.OnClick = new System.Action<object>((o)=>{
					int category = MyItems.GetItemCategory(_CurRewardId) ;
					Hash hash = new Hash();
					hash.Add("ID",_CurRewardId);
					hash.Add("Category",category);
					hash.Add("inShop",false);
					HashObject data = new HashObject(hash) ;
					MenuMgr.instance.PushMenu("ChestDetail",data,"trans_pop");
				}) ;
			}else{
				CR_Icon_describle.rect.x = 160 ;
				buttonI.SetVisible(false);
			}
		}else{
			CR_Icon_describle.rect.x = 160 ;
			buttonI.SetVisible(false);
		}

		// The story button needs non-empty Guides, known device info and a device that is not
		// low-end.
		if(_CurLevelItem.Guides == null ||  _CurLevelItem.Guides.Table.Count == 0)
			btnDialog.SetVisible(false);
		else
			btnDialog.SetVisible(true);


		Data.DeviceInfo devInfo = ((Data)Datas.instance()).getDeviceInfo() ;
		if(devInfo == null || devInfo.LowendDevices()){
			btnDialog.SetVisible(false);
		}

		// Stops the campaign list scrolling under the popup; CloseMenu turns it back on.
		CampaignMenu cmainMenu =  MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if(cmainMenu != null)
			cmainMenu.EnableScrollist(false)  ;

		this.SetGearIcon();
		// The hero block shows when displayHero is set and the push time lies within startTime and
		// endTime inclusive; the boss block then moves up to -56.4 to make room, and DrawItem
		// tests the same condition.
		if(_CurLevelItem.displayHero != string.Empty && localTime >= _CurLevelItem.startTime && localTime <= _CurLevelItem.endTime)
		{
			Boss_Info_con.rect.y = -56.4f;
			genText.txt = Data.getArString("Pve.GenInfo");
		}else{
			Boss_Info_con.rect.y = 8;
		}
	}


	void SetResourceVisible(bool visible)
	{
		ResourseReward_con.SetVisible(visible);
		RR_decorateBG.SetVisible(visible);
		avia.SetVisible(visible);
	}

	/// <summary>
	/// Called from OnPush, from Update when the tracked march ends, and on "speed_march_ok"; it
	/// refetches the march and recomputes button state and layout.
	/// </summary>
	void resetActionCon()
	{
		if(_CurLevelItem == null)
			return;
		mvo = March.instance().getPVEMarch(_CurMarchId);
		long levelId = 0;

		if(mvo != null)
			levelId = PVEManager.instance().getLevelIdByMarchid(Global.INT32(_CurMarchId));

		bool b = mvo != null && mvo.marchStatus == 1 && levelId == _CurLevelItem.Id;
		if(mvo != null)
			MarchTimeBar.Init(mvo, 0, mvo.endTime - mvo.startTime);

		// b is set to false after the bar is initialised, so the four march-progress widgets are
		// hidden and the grey branch below follows isPVEMarchExist alone.
		b = false;
		MarchTimeBar.SetVisible(b);
		marchLabel.SetVisible(b);
		speedupBtn.SetVisible(b);
		timeRemaining.SetVisible(b);
		bool bisBoss = _CurLevelItem.type == "boss";
		resetBtn.SetVisible(bisBoss);
		resetBtn.txt = Data.getArString("Pve.LevelPageResetBtn") ;
		PVEMap map =  PVEManager.instance().GetMapByID(_CurLevelItem.curMapID, campaignType);
		PVEChapter pveChapter =  PVEManager.instance().GetPveChapter(map.curChapterId,campaignType);
		// Layout table by period flag and type; for example, a normal boss puts attack at x 400
		// width 160, reset at 233 and details at 65.
		if(pveChapter.isPeriodPVE == false){
			if(_CurLevelItem.type == "allianceboss")
			{
				detailsBtn.SetVisible(false);
				attackBtn.rect.x = 200;
				attackBtn.rect.width = 200;
				detailsBtn.rect.width = 200;
				detailsBtn.rect.x = 65;
				CR_describle.rect.width = 328.1f;
				labelStamina.rect.x = 194;


			}else if(bisBoss){
				attackBtn.rect.x = 400;
				attackBtn.rect.width = 160;
				resetBtn.rect.width = 160;
				resetBtn.rect.x =233;
				detailsBtn.rect.width = 160;
				detailsBtn.rect.x =65;
				CR_describle.rect.width = 258.3f;
				labelStamina.rect.x =330;
			}else
			{
				attackBtn.rect.x = 360;
				attackBtn.rect.width = 200;

				detailsBtn.rect.width = 200;
				detailsBtn.rect.x = 65;
				CR_describle.rect.width = 328.1f;
				labelStamina.rect.x = 194;
			}
		}else{
			if(bisBoss)
			{
				attackBtn.rect.x = 360;
				attackBtn.rect.width = 200;
				resetBtn.rect.width = 200;
				resetBtn.rect.x = 65;
				CR_describle.rect.width = 258.3f;
				labelStamina.rect.x = 330;
			}else
			{
				attackBtn.rect.x = 200;
				attackBtn.rect.width = 200;
			}
		}


		bool anyMarchExist = March.instance().isPVEMarchExist();

		// When any PVE march exists, both buttons are greyed and lowered to y 170.8; otherwise
		// reset is blue, and attack is grey only if this level's march has status 1 or 5.
		if(b || anyMarchExist)
		{
			resetBtn.changeToGrey();
			attackBtn.changeToGrey();
			resetBtn.rect.y = 170.8f;
			attackBtn.rect.y = 170.8f;
			detailsBtn.rect.y = 170.8f;
		}else{
			resetBtn.changeToBlue();
			if(mvo != null && (mvo.marchStatus == 1 || mvo.marchStatus == 5))
				attackBtn.changeToGrey();
			else
				attackBtn.changeToBlue();
			resetBtn.rect.y = 157.4f;
			attackBtn.rect.y = 157.4f;
			detailsBtn.rect.y = 157.4f;
		}
	}



	/// <summary>
	/// Returns -1 when hidden; while disabled it returns 0 on every event except Repaint. It saves
	/// GUI colour and matrix, applies m_scale inside the menu rect, and restores both so later GUI
	/// drawing is unaffected.
	/// </summary>
	public override int Draw()
	{
		if (!visible)
			return -1;
		if (disabled && Event.current.type != EventType.Repaint)
		{
			return 0;
		}
		DrawMask();


		Color old = UnityEngine.GUI.color;
		Matrix4x4 old2 = UnityEngine.GUI.matrix;
		
		Matrix4x4 t = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1));
		UnityEngine.GUI.matrix = t * old2;
		UnityEngine.GUI.color = m_color;
		UnityEngine.GUI.BeginGroup(rect);
		DrawBackground();
		DrawTitle();

		iconBack.Draw();
		frameLabel.Draw();
		DrawItem();
		btnClose.Draw();

		if(_CurLevelItem.type == "allianceboss")
			lblAllianceBoss.Draw();

		UnityEngine.GUI.EndGroup();
		UnityEngine.GUI.color = old;
		UnityEngine.GUI.matrix = old2;
		
		
		return -1;
	}

	/// <summary>
	/// Draw order gives the layering; the yellow background is drawn at alpha 0.8 and the alpha is
	/// reset to 1 for everything after it.
	/// </summary>
	public override void DrawItem()
	{
		Color co = GUI.color;
		float alpha = 0.8f;
		co.a = alpha;
		GUI.color = co;
		yellowBG.Draw();
		alpha = 1;
		
		co.a = alpha;
		GUI.color = co;
		l_lineDown.Draw();
		l_icon.Draw();

		Boss_Info_con.Draw();
		btnDialog.Draw();

		Score_Info_con.Draw();
		//boss Condition info
		PVEMap map =  PVEManager.instance().GetMapByID(_CurLevelItem.curMapID, campaignType);
		PVEChapter pveChapter =  PVEManager.instance().GetPveChapter(map.curChapterId,campaignType);
		if(pveChapter.isPeriodPVE == false)
			ChanceReward_con.Draw();
		else
			PeriodReward_con.Draw();

		//display gen info
		if(_CurLevelItem != null && _CurLevelItem.displayHero != string.Empty && localTime >= _CurLevelItem.startTime && localTime <= _CurLevelItem.endTime){
			genText.Draw();
			genIcon.Draw();
		}

		// Resource rewards are skipped for alliance bosses, matching SetResourceVisible(false) in
		// OnPush.
		if(_CurLevelItem != null && _CurLevelItem.type != "allianceboss")
		{
			//ResourseReward 
			RR_decorateBG.Draw();
			avia.Draw();
			ResourseReward_con.AutoPositionDraw(false);
		}

		Action_con.Draw();
		
	}

	/// <summary>
	/// When a captcha is due, startMarch runs only from the confirm-code dialog's callback;
	/// otherwise it runs at once.
	/// </summary>
	private void checkForMarch()
	{
		if(PVEManager.instance().CheckCaptchaTime())
			MenuMgr.getInstance().PushConfirmCodeDialog("Captcha.PvE", new DelegateCallable(()=>{startMarch();}));
		else
			startMarch();
	}

	/// <summary>
	/// Pops this popup immediately and opens MarchMenu with levelId, type, distance and
	/// campaignType; type is 11 for an alliance boss, 17 for an ELITE campaign and 10 otherwise.
	/// </summary>
	void startMarch()
	{
		MenuMgr.getInstance().PopMenu(menuName, "trans_immediate");
		int type;
		if(_CurLevelItem.type == "allianceboss")
			type = 11;
		else
			type = campaignType != (int)_CampaignType.ELITE ? 10 : 17;
		marchMeneParam = new Hash();
		marchMeneParam.Add("levelId", _CurLevelItem.Id);
		marchMeneParam.Add("type", type);
		marchMeneParam.Add("distance", _CurLevelItem.Distance);
		marchMeneParam.Add("campaignType", campaignType);
		MenuMgr.instance.PushMenu("MarchMenu", marchMeneParam, "trans_pop");
	}

	/// <summary>
	/// Asks for confirmation; on confirm it pops the top menu and sends the reset request, and
	/// resetOk handles the reply.
	/// </summary>
	void ResetPVEScore(){
		setConfirmDialogLayout();
		MenuMgr.getInstance().PushConfirmDialog(Data.getArString("MessagesModal.PveResetConfirm"), string.Empty,
		                                        new CallableAction(()=>
		                                        {
			MenuMgr.instance.PopMenu("");
			if(_CurLevelItem != null){
				UnityNet.ResetPVEScore(_CurLevelItem.Id, resetOk);
			}
		}), null);
	}

	/// <summary>
	/// Acts only when the reply has both levelId and data: it merges the score, restores boss HP to
	/// full, and refreshes the HP text, re-initialising the bar for "boss" levels.
	/// </summary>
	void resetOk(HashObject result)
	{
		if(result["levelId"] != null && result["data"] != null)
		{
			long levelId = Global.INT64(result["levelId"]);
			_CurLevelItem.ScoreDetail.mergeData(levelId, result["data"]);
			_CurLevelItem.curBossHP = _CurLevelItem.BossHP;
			HP.txt = _CurLevelItem.curBossHP + "/" + _CurLevelItem.BossHP;
			if(_CurLevelItem.type == "boss")
				HPBar.Init(_CurLevelItem.curBossHP, _CurLevelItem.BossHP);
		}
	}
	/// <summary>
	/// Sizes the shared confirm dialog before it is pushed; confirmDialog is set in OnPush, so this
	/// needs a prior push.
	/// </summary>
	protected virtual void setConfirmDialogLayout()
	{
		confirmDialog.setLayout(600, 320) ;
		confirmDialog.setContentRect(70,75,0,140);
		confirmDialog.setDefaultButtonText();
	}

	/// <summary>
	/// Pops the top menu and re-enables the campaign scroll list that OnPush disabled.
	/// </summary>
	public virtual void CloseMenu(object param)
	{
		MenuMgr.instance.PopMenu("");
		CampaignMenu cmainMenu =  MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if(cmainMenu != null)
			cmainMenu.EnableScrollist(true) ;
	}
	
	/// <summary>
	/// Draws the mask in half-transparent black, then restores the previous GUI colour.
	/// </summary>
	public override void DrawMask()
	{
		Color cco = GUI.color;
		GUI.color = new Color(0, 0, 0, 0.5f);
		mask.Draw ();
		GUI.color = cco;
	}
	
	/// <summary>
	/// Once timeRemaining reaches 0, mvo is cleared and resetActionCon refetches the march and
	/// restores the buttons.
	/// </summary>
	public override void Update()
	{
		targetrotation += 60 * Time.deltaTime;
		if (targetrotation >= 360)
			targetrotation = 0;

		if(mvo != null)
		{
			if(mvo.timeRemaining>0){
				// Bar value is elapsed time: with needed 300 and 120 remaining, it is set to 180.
				MarchTimeBar.SetCurValue(mvo.needed - mvo.timeRemaining);
				timeRemaining.txt = Global.timeFormatStr(mvo.timeRemaining);
			}else{
				mvo = null;
				resetActionCon();
			}
		}
	}





	/// <summary>
	/// CloseMenu runs first, popping this popup and re-enabling the scroll list, before SpeedUpMenu
	/// opens for mvo.
	/// </summary>
	public virtual void useSpeedUp( object param)
	{
		CloseMenu(null);
		MenuMgr.instance.PushMenu("SpeedUpMenu", mvo, "trans_pop");

	}

	

	/// <summary>
	/// Builds the story data from the level's Guides, node type and Id. Without device info nothing
	/// is pushed; on devices that are not low-end this popup is popped first so StoryMenu replaces
	/// it.
	/// </summary>
	public virtual void openDialog(object param)
	{
		Hash data = new Hash();
		data.Add ("narratives", _CurLevelItem.Guides) ;
	
		HashObject hashData = new HashObject(data);
		hashData["NodeType"] = new HashObject(new Hash(){{"NodeType",StoryNodeType.pveLevel}}) ;
		hashData["param"] = new HashObject(new Hash(){{"Id",_CurLevelItem.Id}}) ;

		Data.DeviceInfo devInfo = ((Data)Datas.instance()).getDeviceInfo() ;
		if(devInfo == null)
			return;

		if(! devInfo.LowendDevices())
			MenuMgr.getInstance().PopMenu("", "trans_immediate") ;
			 
		MenuMgr.instance.PushMenu("StoryMenu", hashData, "trans_immediate") ;
	}
	/// <summary>
	/// If enemy details are not cached, it fetches them and sets netBlock until the callback stores
	/// them, clears the block and opens PVELSInfo; otherwise it opens PVELSInfo at once.
	/// </summary>
	public virtual void checkDetails(object param)
	{
		if(!_CurLevelItem.CheckHasEnemiesDetail())
		{
			CallBackHandler cbh = (HashObject result) =>
			{
				_CurLevelItem.SetEnemiesDetail(result);
				MenuMgr.instance.PushMenu("PVELSInfo",_CurLevelItem, "trans_pop");
				MenuMgr.instance.netBlock = false;
			};
			UnityNet.GetPVELevelEnemyInfo((int)_CurLevelItem.Id, _CurLevelItem.CampaignType,  cbh, null);
			MenuMgr.instance.netBlock = true;
		}else{
			MenuMgr.instance.PushMenu("PVELSInfo",_CurLevelItem, "trans_pop");
		}
	}
	/// <summary>
	/// "speed_march_ok" refreshes the action buttons; "res loaded" reloads the icon only when its
	/// body names this popup's icon.
	/// </summary>
	public override void handleNotification(string type, object body)
	{
		switch(type)
		{
		case "speed_march_ok":
			resetActionCon();
			break;
		case "res loaded":
			if(iconName == Global.GetString(body))
				loadOTACallback();
			break;
		default:

			break;
		}
	}
	/// <summary>
	/// displayHero is split on underscores into level, weapon shape and rune: "12_3_5004" gives
	/// level 12, shape 3, rune "5004" and star 5004/1000 = 5. Any other part count passes zeros and
	/// an empty rune, and int.Parse throws a FormatException on non-numeric parts.
	/// </summary>
	private void SetGearIcon()
	{
		if(_CurLevelItem.displayHero != string.Empty)
		{
			string strSplitCharacter = "_";
			string[] splits = _CurLevelItem.displayHero.Split(strSplitCharacter.ToCharArray());
			int star = 0;
			string rune = string.Empty;
			int level = 0;
			int weaponShape = 0;
			if(splits.Length == 3 ){
				level = int.Parse(splits[0]);
				weaponShape = int.Parse(splits[1]);
				rune = splits[2];
				star = Global.INT32(splits[2])/1000;
			}
			genIcon.InitKnightData(rune,weaponShape,level,star);
		}
	}
}
