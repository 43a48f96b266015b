using System;
using fortress;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using fortress.WorldMerge;
using fortress.Models.Glory;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;


/// <summary>
/// Profile menu with three tabs: details, the city list and the world list. Init builds the layout
/// once; OnPush refreshes every value from the seed each time the menu is shown, and OnPopOver
/// empties the lists so the next push starts from nothing.
/// </summary>
[System.Serializable]
public class PlayerInfo : ComposedMenu
{
	private const int ChangeNameItemId = 922;

	public ComposedUIObj detailTab, cityTab, worldTab;
	
	public Texture2D normalBlueBtn, downBlueBtn;
	public Texture2D normalGreenBtn, downGreenBtn;
	//detail
	public Label playerName,level, power, powerContent, owned;
	
    public PercentBar xpBar;
	public Label xp;
	
	public Label allianceName, allianceNameContent, alliancePos, alliancePosContent, allianceDiplomacy, allianceDiplomacyContent, faction, factionIcon;

    public Label glory;
    public Label gloryIcon;
    public Label gloryIconTwo;
    public Label gloryIconThree;
    public Button glorySetting;

	public Label changeName;
	public TextField txtField;
	public Label cLimit;
	
	public SalePriceObj money_priceObj;
	
	public Button btnItems, btnFeedback, btnGetIdea;
	public Button btnBuy, btnCreatWorld,btnEnterWorld;
	
	public ScrollList worldList;
	public System.Object selectedWorldlData;
	
	public Label l_bg, l_bg2, line, line1,line2,line3,line4, line5, levelCondition, powerCondition;
	public ScrollList cityList;
	public CityItem cityTemplate;
	public WorldItem worldTemplate;
	
	public Label bottomBg;
	
	public Button btnSetting, btnHelp, btnForum;

	private bool gloryFlag = false;
	private Array worldData = new Array();
	private bool showWorldListOnly;
	private int curLevel;
	
	public override void Init()
	{
		String cityLab     = Data.getArString("Common.Details");
		String cityTabLab  = Data.getArString("Common.Cities");
		String worldTabLab = Data.getArString("Common.World");
		titleTab.toolbarStrings = new String[]{cityLab, cityTabLab, worldTabLab};
		
		changeName.txt = Data.getArString("questObjectives.q999021");
		cLimit.txt = Data.getArString("Common.CharacterLimit") + ": " + LocaleHelper.GetMaxNameLimit();
		
		btnFeedback.txt = Data.getArString("PlayerInfo.ButtonSupport");
		btnForum.txt = Data.getArString("PlayerInfo.ButtonForum");

		//CLIENT-1615-W9-hacks---Unfinished-feature:-'Name'-should-not-be-cleared-after-navigate-between-Tabs
		txtField.hidInput = false;
		// Input is kept visible in both text fields, so a typed name is not cleared when the
		// player switches tabs.
		cityTemplate.txtField.hidInput = false;
		
		txtField.maxChar  = LocaleHelper.GetMaxNameLimit();
		
		if(RuntimePlatform.Android == Application.platform)
		{
			detailTab.component = new UIObject[]{l_bg, l_bg2, line1,line2,line3,line4, line5, owned, playerName, level, 
					xpBar, xp, levelCondition, 
					btnItems, faction, factionIcon, power, powerContent, powerCondition, allianceName, allianceNameContent, alliancePos, alliancePosContent, allianceDiplomacy, allianceDiplomacyContent,  changeName, txtField, cLimit, btnBuy, money_priceObj, 
					bottomBg, btnFeedback, btnForum, glory, gloryIcon, gloryIconTwo, gloryIconThree, glorySetting};
			btnFeedback.rect.x = 25;
		}
		else
		{
			detailTab.component = new UIObject[]{l_bg, l_bg2, line1,line2,line3,line4, line5, owned, playerName, level, 
					xpBar, xp, levelCondition,
					btnItems, faction, factionIcon, power, powerContent, powerCondition, allianceName, allianceNameContent, alliancePos, alliancePosContent, allianceDiplomacy, allianceDiplomacyContent,  changeName, txtField, cLimit, btnBuy, money_priceObj, bottomBg,
					btnFeedback, btnForum, glory, gloryIcon, gloryIconTwo, gloryIconThree, glorySetting};
		}
		
		worldTab.component = new UIObject[]{worldList, btnCreatWorld, btnEnterWorld};
		// The order of tabArray must match toolbarStrings: index 0 is details, 1 is cities and 2
		// is worlds. SelectTab(2) and titleTab.selectedIndex = 1 depend on this order.
		tabArray = new UIObject[]{detailTab, cityList, worldList};
		
		cityList.Init(cityTemplate);
		
		worldList.Init(worldTemplate);
		
		faction.txt = Data.getArString("Common.Faction")+": ";
		glory.txt = Data.getArString("Glory.TabTitle") + ": ";
		
		power.txt = Data.getArString("MainChrome.MightInfo_Title")+": ";
		
		allianceName.txt = Data.getArString("ShowCreateAlliance.AllianceName") +": ";
		alliancePos.txt = Data.getArString("Profile.AlliancePosition") +" ";
		allianceDiplomacy.txt = string.Empty;
		
		levelCondition.txt = Data.getArString("Common.LevelDesc");
		powerCondition.txt = Data.getArString("Common.MightDesc");
		
		base.Init();
		this.menuHead.btn_getmore.SetVisible(false);
		
		this.btnSetting.OnClick = new Action<object>(param => {
			MenuMgr.instance.PushMenu("PlayerSetting",null,"trans_pop");
		});
		btnHelp.OnClick = new Action<object>(param => {
			MenuMgr.instance.SwitchMenu("PlayerSetting",null,"trans_pop");	
			var menu = MenuMgr.instance.GetMenu("PlayerSetting") as PlayerSetting;
			menu.SwitchToHelp();
		});
		
		this.menuHead.l_gem.SetVisible(false);
		btnFeedback.OnClick = new Action<object>(OnContact);
		btnItems.OnClick = new Action<object>(OnItems);
		btnForum.OnClick = new Action<HashObject>(OnForum);
		
		bottomBg.useTile   = true;
		bottomBg.tile.spt  = TextureMgr.instance().BackgroundSpt();
		bottomBg.tile.name = "tool bar_bottom";
		
		var seed = GameMain.instance().getSeed();
		// gloryFlag is set only when the seed says true. Once true, it is never reset by this
		// class.
		if(seed["gloryFlag"] != null)
		{
			if(RuntimeServices.ToBool(seed["gloryFlag"].Value))
				gloryFlag = Global.ToBool(seed["gloryFlag"].Value);
		}
	}
	
	
	
	private void OnItems(System.Object param)
	{
		var hash = new Hash();
		hash["selectedTab"] = 2;
		hash["selectedList"] = 4;
		
		System.Object temp = hash;
		MenuMgr.getInstance().PopMenu("");
		MenuMgr.getInstance().SwitchMenu("InventoryMenu", temp);
	}
	
	
	
	private void OnContact(System.Object param)
	{
		MenuMgr.getInstance().PushMenu("BugsAndIssues",null,"trans_pop");
	}

	private void OnForum(HashObject param)
	{
		UnityNet.GetHelp(3, GetHlepOk, null);
	}

	private void GetHlepOk(HashObject result)
	{
		string url = result["url"].Value as string;
		Application.OpenURL(url);
	}
	
	private void clickLeaderboard()
	{
	}
	
	public override void DrawBackground()
	{
		base.DrawBackground();
		
		btnSetting.Draw();
		btnHelp.Draw();
	}
	
	public override void OnPush (System.Object param)
	{
		base.OnPush(param);
		
		var seed = GameMain.instance().getSeed();
		
		ProcessGloryBadge();
		if(!gloryFlag)
		{
			glorySetting.SetVisible(false);
			glory.SetVisible(false);
		}
		else
		{
			glorySetting.SetVisible(true);
			glorySetting.OnClick = new Action(OpenGlorySetting);
			glory.SetVisible(true);
		}
		
		menuHead.setTitle(Data.getArString("Common.PlayerInfo_Title"));
		
		AllianceVO myAlliance = null;

		// If alliance info is not loaded yet, the fields stay empty and the request's
		// "alliance_info_loaded" notification fills them in later.
		if(Alliance.getInstance().hasGetAllianceInfo)
			myAlliance = Alliance.getInstance().myAlliance;
		else
			Alliance.getInstance().reqAllianceInfo();

		txtField.ClearField();
		
		playerName.txt  = string.Format("{0} ({1})", seed["players"]["u" + Datas.instance().tvuid()]["n"].Value, Datas.instance().tvuid());
		powerContent.txt = Global.NumFormat(Global.INT64(seed["player"]["might"].Value));
		
		level.txt  = Data.getArString("MainChrome.LevelInfo_Title") + ": " + seed["player"]["title"].Value;
		curLevel = Global.INT32(seed["player"]["title"].Value);
		
		if(Global.INT32(seed["player"]["title"].Value) >= 3)
			levelCondition.txt = Data.getArString("Common.LevelChest");
		else
			levelCondition.txt = Data.getArString("Common.LevelChestThree");
		
		allianceNameContent.txt = myAlliance == null? string.Empty : myAlliance.name;
		alliancePosContent.txt = myAlliance == null? string.Empty : myAlliance.role;
		allianceDiplomacyContent.txt = string.Empty;
		
		factionIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalTextureByKey("icon_Race40", TextureType.WAR);

		// The server's nextlvlxp is one below the displayed target, so one is added. For example,
		// nextlvlxp 499 shows as "xp/500" and sets the bar's maximum to 500.
		int xpNextlvlxpTemp = Global.INT32(seed["xp"]["nextlvlxp"]) + 1;
		xp.txt			= seed["xp"]["xp"].Value + "/" + xpNextlvlxpTemp;
		
		xpBar.Init(Global.INT32(seed["xp"]["xp"]), xpNextlvlxpTemp);
		
		// With a rename item in stock, the button uses the item. Otherwise it buys the item and
		// uses it, showing the price. handleNotification repeats the same switch after a rename.
		if(MyItems.instance().countForItem(ChangeNameItemId) > 0)
		{
			owned.txt = Data.getArString("Common.Owned")+": " + MyItems.instance().countForItem(ChangeNameItemId);
			money_priceObj.SetVisible(false);
			owned.SetVisible(true);
			
			btnBuy.txt = Data.getArString("Common.Use_button");
			btnBuy.mystyle.normal.background = normalBlueBtn;
			btnBuy.mystyle.active.background = downBlueBtn;
			btnBuy.mystyle.padding.left = -10;
			
			btnBuy.OnClick = new Func<object, bool>(d => {
	    			return MyItems.instance().changeNameDo(txtField.txt);
	    	});
		}
		else
		{
			money_priceObj.setItemId(ChangeNameItemId);
			money_priceObj.SetVisible(true);
			owned.SetVisible(false);
			
			btnBuy.txt = Data.getArString("Common.BuyAndUse_button");
			btnBuy.mystyle.normal.background = normalGreenBtn;
			btnBuy.mystyle.active.background = downGreenBtn;
			btnBuy.mystyle.padding.left = 90;
			
			btnBuy.OnClick = new Func<object, bool>(e => {
	    			return MyItems.instance().changeNameBuyAndDo(txtField.txt);
	    	});
		}

		CityQueue.instance().CheckNewCtiyRequirement();

		GetCityList();
		
		// worldData must be emptied before the request, because GetWorldList puts the current
		// world at the front and appends to whatever is already in the array. Without this, every
		// push would add the same worlds again.
		worldData.Clear();
		UnityNet.GetNewWorldsInfo(GetWorldList, null);
		
		this.menuHead.rect.height = 150;
		this.menuHead.SetGemsAnimationVisible(false);
		
		// World Merge
		if (param != null && (param as HashObject)["showWorldListOnly"] != null) {
			SelectTab(2);
		
			this.menuHead.btn_back.OnClick = new Action(() => {
				WorldMergeMan.GetInstance().OpenWorldMergeMenu(false);
			});
			this.menuHead.btn_back.action = "";
			
			titleTab.indexChangedFunc = (int index) => {
				if (index != 2)
					SelectTab(2);
			};

			return;
		}

		// Clears a tab lock that an earlier world-merge push may have left behind.
		titleTab.indexChangedFunc = null;
	}

	public virtual void ProcessGloryBadge()
	{
		HashObject seed = GameMain.instance().getSeed();
		string badgeTopOne = string.Empty;
		string badgeTopTwo = string.Empty;
		string badgeTopThree = string.Empty;
		
		if(seed["gloryIcons"] != null)
		{
			// Only the first three entries of gloryIcons are used, in the order the values are
			// returned. Missing entries stay as empty strings, and IsTileExist decides whether
			// each icon is hidden.
			Array socrelist = (System.Array)(object[])Global.GetObjectValues(seed["gloryIcons"]);
			for(int i =0; i<socrelist.length;++i)
			{
				switch(i)
				{
				case 0:
					badgeTopOne = (socrelist[i] as HashObject).Value+"";
					break;
				
				case 1:
					badgeTopTwo = (socrelist[i] as HashObject).Value + string.Empty;
					break;
				
				case 2:
					badgeTopThree = (socrelist[i] as HashObject).Value + string.Empty;
					break;
				}
			}
		}
		
		if(TextureMgr.instance().IsTileExist(badgeTopOne))
		{
			gloryIcon.SetVisible(true);
			gloryIcon.TileName = badgeTopOne;
			gloryIcon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(badgeTopOne);
			gloryIcon.useTile = true;
		}
		else
		{
			gloryIcon.SetVisible(false);
		}
		
		if(TextureMgr.instance().IsTileExist(badgeTopTwo))
		{
			gloryIconTwo.SetVisible(true);
			gloryIconTwo.TileName = badgeTopTwo;
			gloryIconTwo.tile.spt = TextureMgr.instance().FetchSpriteByImageName(badgeTopTwo);
			gloryIconTwo.useTile = true;
		}
		else
		{
			gloryIconTwo.SetVisible(false);
		}
		
		if(TextureMgr.instance().IsTileExist(badgeTopThree))
		{
			gloryIconThree.SetVisible(true);
			gloryIconThree.TileName = badgeTopThree;
			gloryIconThree.tile.spt = TextureMgr.instance().FetchSpriteByImageName(badgeTopThree);
			gloryIconThree.useTile = true;
		}
		else
		{
			gloryIconThree.SetVisible(false);
		}
	}

	public virtual void OpenGlorySetting()
	{
		UnityNet.GetGlorySetting(null,GetGlorySettingOk, null);
	}
	
	/// <summary>
	/// Builds the badge list in a fixed order: the last-7-days, individual and alliance badges,
	/// then the permanent icons. Ids are handed out from 1 in that same order. For one badge type,
	/// a selected permanent icon overrides a selected timed badge, because it is processed later
	/// and overwrites the chosen id.
	/// </summary>
	public virtual void GetGlorySettingOk(HashObject result)
	{
		GloryIconSettingList iconlist = new GloryIconSettingList();
		int id = 0;

		bool isselectedb = false;
		int selectedTypeID = 0;
		
		bool isselectedt = false;
		int selectedTypeIDt = 0;
		
		bool isselectedc = false;
		int selectedTypeIDc = 0;
		
		if(result["last7DaysIcon"] != null)
		{
			var last7DaysIcon = ParseDataForGlory(result["last7DaysIcon"]);
			last7DaysIcon.isForever = false;
			
			id++;
			last7DaysIcon.id = id;
			if(last7DaysIcon.isSelected)
			{
				selectedTypeID = last7DaysIcon.id;
				isselectedb = true;
			}
			
			iconlist.list.Add(last7DaysIcon); 
		}
		
		if(result["individualIcon"] != null)
		{
			var IndividualIcon = ParseDataForGlory(result["individualIcon"]);
			IndividualIcon.isForever = false;
			
			id++;
			IndividualIcon.id = id;
			if(IndividualIcon.isSelected)
			{
				isselectedt = true;
				selectedTypeIDt = IndividualIcon.id;
			}
				
			iconlist.list.Add(IndividualIcon);
		}
		
		if(result["allianceIcon"] != null)
		{
			var allianceIcon = ParseDataForGlory(result["allianceIcon"]);
			allianceIcon.isForever = false;
			
			id++;
			allianceIcon.id = id;
			if(allianceIcon.isSelected)
			{
				isselectedc = true;
				selectedTypeIDc = allianceIcon.id;
			}
				
			iconlist.list.Add(allianceIcon);
		}
		
		if(result["icons"] != null)
		{
			Array Icons = (System.Array)(object[])Global.GetObjectValues(result["icons"]);
			for(var i =0; i<Icons.length; i++)
			{
				var Iconsdata = ParseDataForGlory(Icons[i] as HashObject);
				Iconsdata.isForever = true;
				
				id++;
				Iconsdata.id = id;
				
				
				if(Iconsdata.isSelected)
				{
					switch(Iconsdata.gloryType)
					{
						case 1:
							isselectedb = true;
							selectedTypeID = Iconsdata.id;
							break;
						case 2:
							isselectedt = true;
							selectedTypeIDt = Iconsdata.id;
							break;
						case 3:
							isselectedc = true;
							selectedTypeIDc = Iconsdata.id;
							break;
						default:
						break;
					}
				}
					
				iconlist.list.Add(Iconsdata); 
			}
		}
		
		
		// For each glory type, only the item whose id matches the selected id keeps isSelected.
		// The other items of that type lose isDrawSelected, but their isSelected is left as
		// parsed. If no item of a type was selected, all items of that type are marked unselected.
		// Types other than 1–3 are left untouched.
		foreach(GloryIconSettingVo slItem in iconlist.list)
		{
			var slType = slItem.gloryType;
			switch(slType)
			{
				case 1:
					if(isselectedb)
					{
						if(selectedTypeID == slItem.id)
						{
							slItem.isSelected = true;
						}
						else
						{
							slItem.isDrawSelected = false;
						}
					}
					else
					{
						slItem.isSelected = false;
					}
					break;
				
				case 2:
					if(isselectedt)
					{
						if(selectedTypeIDt == slItem.id)
						{
							slItem.isSelected = true;
						}
						else
						{
							slItem.isDrawSelected = false;
						}
					}
					else
					{
						slItem.isSelected = false;
					}
					break;
				
				
				case 3:
					if(isselectedc)
					{
						if(selectedTypeIDc == slItem.id)
						{
							slItem.isSelected = true;
						}
						else
						{
							slItem.isDrawSelected = false;
						}
					}
					else
					{
						slItem.isSelected = false;
					}
					break;
			}
		}
			
		
		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.GloryIconSettingPane, iconlist);
	}
	
	private GloryIconSettingVo ParseDataForGlory(HashObject result)
	{
		GloryIconSettingVo gloryvo = new GloryIconSettingVo();
		
		gloryvo.iconName = result["icon"].Value as string;
		gloryvo.gloryTitle = result["title"].Value as string;
		gloryvo.startTime = Global.INT64(result["time"]);
		
		if(result["selected"] != null)
			gloryvo.isSelected = Global.ToBool(result["selected"]);
		
		if(result["index"] != null)
			gloryvo.arrayIndex = Global.INT32(result["index"]);
		
		gloryvo.gloryType = Global.INT32(result["type"]);
		
		return gloryvo;
	}
	
	public override void GetCityList()
	{
		var cityInfoArray = new Array();
		var seed          = GameMain.instance().getSeed();
		var cid           = GameMain.instance().getCurCityId();
		var myCityInfo    = GameMain.instance().GetCityInfo(cid);
		
		var cityDatas = CityQueue.instance().Cities;
		
		// The loop walks MaxCityCnt slots, not the number of cities, so Cities must hold at least
		// that many entries, each one a City. Incoming cities are left out of the list.
		for(int i = 0; i < CityQueue.instance().MaxCityCnt; i ++)
		{
			// Skip INCOMING city
			if ((cityDatas[i] as City).state == CityState.INCOMING) {
				continue;
			}

			cityInfoArray.Push(cityDatas[i]);
		}
		
		cityList.SetData(cityInfoArray);
		cityList.ResetPos();
		
		// The page is chosen by city order after SetData, so the list opens on the current city.
		Updatecitypage(GameMain.instance().getCurCityOrder());
	}
	
	public override void GetWorldList(HashObject param)
	{
		if (!RuntimeServices.ToBool(param["ok"].Value))
		{
			return;
		}
		
		var currentWorldId = Datas.instance().worldid();
		HashObject worldInfoHash = param["worlds"];
		Array keys = _Global.GetObjectKeys(worldInfoHash);
		WorldInfo worldInfo = null;
		
		var registedWorlds   = new Array(); // active world
		var unregistedWorlds = new Array();  // new world
		for (var i=0; i<keys.length; i++) {
			// Entries are read by index key (Global.ap + i), not by the returned keys. This
			// assumes the server numbers the worlds from 0 without gaps.
			HashObject world = worldInfoHash[Global.ap + i];
			
			worldInfo = new WorldInfo();
			
			worldInfo.worldId = Global.INT32(world["worldId"]); 
			worldInfo.worldName = world["worldName"].Value as string;
			worldInfo.playerName = world["playerName"].Value as string; //if not reg, it's null
			
			if (world["createDate"] != null)
			{
				worldInfo.worldDate = CreateDateToLocalizeData(world["createDate"].Value as string);
			}
			else
			{
				worldInfo.worldDate = world["worldDate"].Value as string;
			}

			worldInfo.isTest = RuntimeServices.UnboxBoolean(world["isTestWorld"].Value);
			worldInfo.bRegisted = RuntimeServices.UnboxBoolean(world["registered"].Value);
			
			worldInfo.population = Global.INT32(world["population"]);
			
			// Add world might
			worldInfo.playerMight = Global.INT64(world["playerMight"]);
			
			// The current world goes to the front of worldData and shows the level read from this
			// session rather than the server's playerLevel. Other registered worlds come next,
			// sorted by might from highest to lowest. Worlds the player has not joined come last,
			// sorted by highest id first.
			if (worldInfo.bRegisted == true) { // active world
				if (world["playerLevel"] != null) {
					worldInfo.playerLevel = Global.INT32(world["playerLevel"]);
				}
				worldInfo.playerRace = Global.INT32(world["playerRace"]);
				
				// current world
				if (worldInfo.worldId == currentWorldId)
				{
					worldInfo.playerLevel = curLevel;
					worldData.Unshift(worldInfo);
				}
				else
				{
					registedWorlds.Push(worldInfo);
				}
			} else { // new world
				// A playerRace of -1 marks a world the player is not registered in.
				worldInfo.playerRace = -1;
				unregistedWorlds.Push(worldInfo);
			}
		}
		
		registedWorlds.Sort(
			(a, b) => {
				return ((WorldInfo)b).playerMight.CompareTo(((WorldInfo)a).playerMight);
			});
		
		unregistedWorlds.Sort(
			(a, b) => {
			// Sorts by highest id first. Subtracting the ids works for ordinary world ids. Very
			// large ids could overflow the subtraction.
			return ((WorldInfo)b).worldId - ((WorldInfo)a).worldId;
		});
		
		worldData = worldData.concat(registedWorlds);
		worldData = worldData.concat(unregistedWorlds);
		
		worldList.SetData(worldData);
	}
	
	public override void GetNewWorlds(HashObject param)
	{
		if (!RuntimeServices.ToBool(param["ok"].Value))
		{
			return;
		}

		HashObject worldInfoHash = param["worlds"];
		Array keys = _Global.GetObjectKeys(worldInfoHash);
		WorldInfo worldInfo = null;
		
		var unregistedWorlds = new Array();  // new world
		for (var i=0; i<keys.length; i++) {
			HashObject world = worldInfoHash[Global.ap + i];
			
			worldInfo = new WorldInfo();
			
			worldInfo.worldId = Global.INT32(world["worldId"]); 
			worldInfo.worldName = world["worldName"].Value as string;
			worldInfo.playerName = null; //No one has registered before
			
			if (world["createDate"] != null)
			{
				worldInfo.worldDate = CreateDateToLocalizeData(world["createDate"].Value as string);
			}
			else
			{
				worldInfo.worldDate = world["worldDate"].Value as string;
			}
			worldInfo.isTest = RuntimeServices.UnboxBoolean(world["isTestWorld"].Value);
			
			worldInfo.population = Global.INT32(world["population"]);
			worldInfo.playerRace = Global.INT32(world["playerRace"]);
			
			unregistedWorlds.Push(worldInfo);
		}
		
		unregistedWorlds.Sort(
			(a, b) => {
			return ((WorldInfo)b).worldId - ((WorldInfo)a).worldId;
		});
		
		// Appends to the current worldData, so these worlds are added after the ones GetWorldList
		// already placed.
		worldData = worldData.concat(unregistedWorlds);
		
		worldList.SetData(worldData);
	}
	
	/// <summary>
	/// Turns a server date of the form "yyyy-MM-dd hh:mm:ss" into a localized day. For example,
	/// "2020-03-05 10:00:00" with culture "en" gives "Mar 5   2020". If there are fewer than three
	/// date parts, the raw string is returned. A culture the runtime rejects falls back to
	/// yyyy-MM-dd.
	/// </summary>
	private string CreateDateToLocalizeData(string createDate) {
		string formatedDate = createDate;
		
		// trim hour/min/sec
		createDate = createDate.Substring(0, createDate.IndexOf(" "));

		Array tokenArray = (System.Array)createDate.Split("-"[0]); // 0: char

		if (tokenArray.length >= 3) { // safty
			var dateObj = new DateTime(
					Global.INT32(tokenArray[0]),
					Global.INT32(tokenArray[1]),
					Global.INT32(tokenArray[2]));
			
			try {
				// "en", "fr", "de", "zh", "it", "ja", "ko", "pt", "ru", "es", "th"
				string userLanguage = Data.Instance().getGameCultureName();
				if (userLanguage == String.Empty) {
					formatedDate = dateObj.ToString("yyyy-MM-dd");
				} else {
					formatedDate = dateObj.ToString("MMM d   yyyy", new System.Globalization.CultureInfo(userLanguage));
				}
			} catch(System.Exception) {
				formatedDate = dateObj.ToString("yyyy-MM-dd");
			}
		}

		return formatedDate;
	}

	public override void handleNotification(String type, System.Object body)
	{
		switch(type)
		{
			// After a rename, the header shows the bare name without the uid suffix that OnPush
			// adds. The button is switched between "use" and "buy and use" again, because using
			// the item may have spent the last one.
			case "ChangeName":
				var seed = GameMain.instance().getSeed();
				playerName.txt  = seed["players"]["u" + Datas.instance().tvuid()]["n"].Value as string;
				
				worldList.UpdateData();
				
				if(MyItems.instance().countForItem(ChangeNameItemId) > 0)
				{
					owned.txt = Data.getArString("Common.Owned")+":" + MyItems.instance().countForItem(ChangeNameItemId);
					money_priceObj.SetVisible(false);
					owned.SetVisible(true);
					
					btnBuy.txt = Data.getArString("Common.Use_button");
					btnBuy.mystyle.normal.background = normalBlueBtn;
					btnBuy.mystyle.active.background = downBlueBtn;
					btnBuy.mystyle.padding.left = -10;
			
					btnBuy.OnClick = new Func<object, bool>(param => {
	    					return MyItems.instance().changeNameDo(txtField.txt);
	    			});

				}
				else
				{
					money_priceObj.SetVisible(true);
					owned.SetVisible(false);
					
					btnBuy.txt = Data.getArString("Common.BuyAndUse_button");
					btnBuy.mystyle.normal.background = normalGreenBtn;
					btnBuy.mystyle.active.background = downGreenBtn;
					btnBuy.mystyle.padding.left = 90;
					
					btnBuy.OnClick = new Func<object, bool>(param => {
	    					return MyItems.instance().changeNameBuyAndDo(txtField.txt);
	    			});
				}
			break;
			
			case "RenameCity":
				cityList.UpdateData();
			break;
			
			case "alliance_info_loaded":
				var alliance = Alliance.getInstance().myAlliance;
				
				allianceNameContent.txt = alliance == null? string.Empty : alliance.name;
				alliancePosContent.txt = alliance == null? string.Empty : alliance.role;
			break;
			
			case "newcity_requirement":
				cityList.UpdateData();
			break;
		}
	}
	
	public override void OnPop()
	{
		this.menuHead.SetGemsAnimationVisible(true);
	}
	
	public override void Update()
	{
		base.Update();
		
		// The active tab is updated only when no sub-menu is open above this menu.
		if(subMenuStack.length == 0)
		{
			if(tabArray[selectedTab])
				tabArray[selectedTab].Update();
		}
	}
	
	/// <summary>
	/// A citySequence of 99 means the last city in the list. Sequences start at 1, while pages
	/// start at 0.
	/// </summary>
	public override void ViewCity(int citySequence)
	{
		if(citySequence == 99)
		{
			citySequence = cityList.GetDataLength();
		}
		
		titleTab.selectedIndex = 1;
		cityList.SetToPage(citySequence - 1);
	}
	
	public override void Updatecitypage(int citySequence)
	{
		if(citySequence == 99)
		{
			citySequence = cityList.GetDataLength();
		}
		
		cityList.SetToPage(citySequence - 1);
	}
	
	public override void NextCity()
	{
	}
	
	public override void PrevCity()
	{
	}
	
	public override void PushDone()
	{
		this.rect.y = 0;
	}
	
	public override void OnPopOver()
	{
		detailTab.clearUIObject();
		cityTab.clearUIObject();
		worldTab.clearUIObject();
		
		//City List must be cleared
		cityList.Clear();
		worldList.Clear();
		worldData.Clear();
		
		base.OnPopOver();
	}
	
	 public override void SelectTab(int index)
	 {
	 	titleTab.SelectTab(index);
	 }
}
