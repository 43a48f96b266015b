/*
 * Builds and drives the barracks menu, a three-tab view of building details, recruitable troops
 * and the current training queue. Init builds the tab layout once. getTrainableTrooplist splits
 * the city's troops into normal, prestige and untrainable arrays, which SetTroopList and
 * CheckTroopReq push into the matching scroll lists. OnPush runs each time the menu opens: it
 * reads the highest barracks level in the current city to choose which sub-tabs show, then
 * recomputes each unit's lock state. Update forwards per-frame work to the top submenu or the
 * selected tab, and notifications rerun requirement checks or refresh counts after training
 * changes.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using GText = fortress.Data;

[System.Serializable]
public class BarrackMenu:ComposedMenu
{
	
	public StandardBuildingContent content;
	
	public Building.BuildingInfo buildingInfo;
	
	/// <summary>
	/// Container for the troop tab; its component array is rebuilt whenever troopList changes, so
	/// the tab draws whichever list is active.
	/// </summary>
	public ComposedUIObj troopTab;
	
	/// <summary>
	/// Points at one of the three lists below; the sub-tab handlers and SetTroopSubTab reassign it.
	/// </summary>
	public ScrollList troopList;
	
	/// <summary>
	/// SetTroopSubTab swaps its labels and change handler between a two-entry and a three-entry
	/// layout.
	/// </summary>
	public ToolBar troopSubTab;
	
	///普通及以下兵种列表
	public ScrollList troopList_Normal;
	///精锐兵种列表
	public ScrollList troopList_Prestige;
	//不可征募兵种列表
	public ScrollList troopList_Untrainable;
	
	//精锐兵种数据
	public Array troopData_Prestige = null;
	
	///不可征募兵种数据
	public Array troopData_Untrainable = null;
	
	public ScrollList trainningList;
	
	/// <summary>
	/// Normal-category troops of the current city, filled by getTrainableTrooplist and shown in
	/// troopList_Normal.
	/// </summary>
	public Array troopData = null;
	
	public ListItem troopItem;

    public ListItem trainItem;


    public TrainTroop menuTrainTroop;

    public System.Threading.Thread checkReqThread;

	public Label trainBack;
	
	public Label trainEmpty;

    public ComposedUIObj trainTab;

    private bool isCheck = false;//检查锁定状态线程 如果在运行 就返回

    public ListItem[] troopArray;

    public ListItem[] trainArray;

	public override void Awake()
	{
        
		base.Awake();
		
		// Calling Init here builds the lists and tabs before the first OnPush uses them.
		Init();
	}


    public override void SelectTab(int index)
    {
        titleTab.SelectTab(index);
    }

    /// <summary>
    /// Tab order in tabArray is details 0, troops 1, training 2; Update and SwitchToTrainList
    /// select tabs by these indexes.
    /// </summary>
    public override void Init()
    {
        base.Init();
        troopSubTab.Init();
        troopSubTab.toolbarStrings = new string[] { fortress.Data.getArString("OpenBarracks.LowTier"), fortress.Data.getArString("OpenBarracks.HighTier"), fortress.Data.getArString("OpenBarracks.Tactical") };
        troopSubTab.indexChangedFunc = TroopSubTabChanged;
        // The arrays must exist before getTrainableTrooplist calls Clear on them.
        troopData = new Array();
        troopData_Prestige = new Array();
        troopData_Untrainable = new Array();
        troopList_Normal.Init(troopItem);
        troopList_Prestige.Init(troopItem);
        troopList_Untrainable.Init(troopItem);
        // The normal list is the default active list until a sub-tab or SetTroopSubTab changes it.
        troopList = troopList_Normal;
        getTrainableTrooplist();
        trainningList.Init(trainArray);
        // The back and empty labels sit with the training list and stay hidden until Update finds
        // the queue empty.
        trainTab.component = new UIObject[] { trainningList, trainBack, trainEmpty };
        troopTab.component = new UIObject[] { troopSubTab, troopList };
        tabArray = new UIObject[] { content, troopTab, trainTab };
		
		// Rotation is copied before content.Init runs.
		content.rotation = rotation;
		content.Init();
        menuTrainTroop.Init();
		
		selectedTab = 0;
		titleTab.SelectTab(0);
		
		string detailsName = fortress.Data.getArString("Common.Details");
		string train = fortress.Data.getArString("OpenBarracks.TrainTroops");
		string traning = fortress.Data.getArString("OpenBarracks.InTraining");
		trainEmpty.txt = fortress.Data.getArString("Common.NoTrainning");
		
		titleTab.toolbarStrings = new string[] { detailsName, train, traning };
		trainBack.SetVisible(false);
        trainEmpty.SetVisible(false);
	}
	
	public virtual void InitAfterChangeCity()
	{
		// The next OnPush calls SetTroopSubTab and CheckTroopReq, and both read troopData.length.
		// The troop arrays are rebuilt here for the new city.
		getTrainableTrooplist();
		trainBack.SetVisible(false);
        trainEmpty.SetVisible(false);
	}
	
	public override void Start()
	{
		
		base.Start();
	}
	
	public override void OnPush (object param)
	{
		base.OnPush (param);
        // Highest barracks level among the current city's barracks, used to look up the building
        // effect that picks the sub-tab layout.
        int bLevel = Building.instance().getMaxLevelForType(Constant.Building.BRACKETS, GameMain.instance().getCurCityId());
        // The effect value is truncated to int. SetTroopSubTab treats 0 as no recruiting, 1 as low
        // tier plus tactical, 2 as prestige only, and any other value as all three.
        int troopListLevel = (int)GDS_Building.instance().getBuildingEffect(Constant.Building.BRACKETS, bLevel, "5");
        // Lists get their data and a reset scroll position before SetTroopSubTab lays them out.
        SetTroopList();
        SetTroopSubTab(troopListLevel);
        // buildingInfo is dereferenced below, so param must be a Building.BuildingInfo.
        buildingInfo = param as Building.BuildingInfo;
        content.UpdateData(param);
		HashObject data = GDS_Building.instance().getPrestigeDataFromRealLv(buildingInfo.typeId, buildingInfo.curLevel);
		menuHead.setTitle(buildingInfo.buildName, (int)data["level"].Value, (int)data["prestige"].Value);
        trainningList.SetData(Barracks.instance().Queue.GetTraiQueue());
        trainningList.ResetPos();
        // Content offset and header height are both 150, so the details start below the header.
        content.rect.y = 150;
        menuHead.rect.height = 150;
		// Recomputes locks and reassigns the data of all three lists.
		CheckTroopReq();
        // When the city order is 99, the last sub-tab is preselected; the length check covers an
        // empty labels array.
        if (GameMain.instance().getCurCityOrder() == 99)
        {
            if(troopSubTab.toolbarStrings.Length > 0)
                troopSubTab.selectedIndex = troopSubTab.toolbarStrings.Length - 1;
        }
	}

    /// <summary>
    /// Three-entry handler: 0 selects normal, 1 prestige and 2 untrainable. Rebuilding
    /// troopTab.component makes the tab draw the new list. Other indexes change nothing.
    /// </summary>
    public virtual void TroopSubTabChanged(int index)
    {
        switch (index)
        {
            case 0:
                troopList = troopList_Normal;
                troopTab.component = new UIObject[] { troopSubTab, troopList };
                break;
            case 1:
                troopList = troopList_Prestige;
                troopTab.component = new UIObject[] { troopSubTab, troopList };
                break;
            case 2:
                troopList = troopList_Untrainable;
                troopTab.component = new UIObject[] { troopSubTab, troopList };
                break;
        }
    }
    /// <summary>
    /// Two-entry handler for the low-tier layout; index 1 maps to the untrainable list because that
    /// layout has no prestige tab.
    /// </summary>
    public virtual void TroopSubTabLowChanged(int index)
    {
        switch (index)
        {
            case 0:
                troopList = troopList_Normal;
                troopTab.component = new UIObject[] { troopSubTab, troopList };
                break;
            case 1:
                troopList = troopList_Untrainable;
                troopTab.component = new UIObject[] { troopSubTab, troopList };
                break;
        }
    }

    public virtual void SetTroopSubTab(int tabLevel)
    {
        if (tabLevel == 0)//不可征兵
        {
            // Level 0 hides the sub-tab and whichever list is currently active.
            troopSubTab.SetVisible(false);
            troopList.SetVisible(false);
        } 
        else if (tabLevel == 1)//可征募低级兵
        {
            troopSubTab.toolbarStrings = new string[] { fortress.Data.getArString("OpenBarracks.LowTier"), fortress.Data.getArString("OpenBarracks.Tactical") };
            troopSubTab.indexChangedFunc = TroopSubTabLowChanged;
            troopSubTab.SetVisible(true);
            troopList.SetVisible(true);
            troopList = troopList_Normal;
        }
        else if (tabLevel == 2)//可征募精锐兵
        {
            troopSubTab.SetVisible(false);
            troopList = troopList_Prestige;
            troopList.SetVisible(true);
        }
        else//征募全部兵种 
        {
            troopSubTab.toolbarStrings = new string[] { fortress.Data.getArString("OpenBarracks.LowTier"), fortress.Data.getArString("OpenBarracks.HighTier"), fortress.Data.getArString("OpenBarracks.Tactical") };
            troopSubTab.indexChangedFunc = TroopSubTabChanged;
            troopSubTab.SetVisible(true);
            troopList.SetVisible(true);
            // With all three tabs shown, the normal list is placed at y 230 with height 710 to fit
            // below the toolbar.
            troopList_Normal.rect.y = 230;
            troopList_Normal.rect.height = 710;
            troopList = troopList_Normal;
        }
        // Lays out the list picked by the branch; for level 0 this is the previously active list.
        troopList.AutoLayout();
        // If all three arrays are empty, the sub-tab is hidden even when the branch above showed
        // it.
        if (troopData.length == 0 && troopData_Prestige.length == 0 && troopData_Untrainable.length == 0)
            troopSubTab.SetVisible(false);
        troopTab.component = new UIObject[] { troopSubTab, troopList };
    }

	
	/// <summary>
	/// For every unit in the three arrays, fetches requirements with checkreq and sets bLocked if a
	/// requirement fails, subject to the city-order test. The first failing requirement ends that
	/// unit's scan. Each list then receives its array again through SetData.
	/// </summary>
	private void CheckTroopReq()
	{
		    // Blocks overlapping runs; the flag is reset after all three lists are updated.
		    if (isCheck){
		    	return;
		    }
		    isCheck = true;
			int i;
			int j;
			Barracks.TroopInfo unit = null;
			Utility.Requirement r = null;
			Utility util = Utility.instance();
			
			for (i = 0; i < troopData.length; i++)
			{
				unit = troopData[i] as Barracks.TroopInfo;
				unit.requirements = util.checkreq("u", unit.typeId, 1);
				// Reset before the scan so that a unit whose requirements are now met becomes
				// unlocked.
				unit.bLocked = false;
				 
				for (j = 0; j < unit.requirements.length; j++)
				{
					r = unit.requirements[j] as Utility.Requirement;
					
					if (!r.ok && GameMain.instance().getCurCityOrder() != 99)
					{
						unit.bLocked = true;
						break;
					}
				}
			}
			troopList_Normal.SetData(troopData);
			
			for (i = 0; i < troopData_Prestige.length; i++)
			{
				unit = troopData_Prestige[i] as Barracks.TroopInfo;
				unit.requirements = util.checkreq("u", unit.typeId, 1);
				unit.bLocked = false;
				
				for (j = 0; j < unit.requirements.length; j++)
				{
					r = unit.requirements[j] as Utility.Requirement;
					
					if (!r.ok && GameMain.instance().getCurCityOrder() != 99)
					{
						unit.bLocked = true;
						break;
					}
				}
			}
			troopList_Prestige.SetData(troopData_Prestige);

            for (i = 0; i < troopData_Untrainable.length; i++)
            {
                unit = troopData_Untrainable[i] as Barracks.TroopInfo;
                unit.requirements = util.checkreq("u", unit.typeId, 1);
                unit.bLocked = false;

                for (j = 0; j < unit.requirements.length; j++)
                {
                    r = unit.requirements[j] as Utility.Requirement;

                    if (!r.ok && GameMain.instance().getCurCityOrder() == 99)
                    {
                        unit.bLocked = true;
                        break;
                    }
                }
            }
            troopList_Untrainable.SetData(troopData_Untrainable);


			
			isCheck = false;

	}


    /// <summary>
    /// Rebuilds the three arrays from the current city's troops. Null entries and units whose
    /// trainable value is CANNOT are dropped, the rest are sorted into arrays by category, and
    /// categories other than these three are dropped as well. Each array is then sorted with
    /// CompareByLevelAndType.
    /// </summary>
    public virtual void getTrainableTrooplist()
    {
        troopData.Clear();
        troopData_Prestige.Clear();
        troopData_Untrainable.Clear();

        Array traininglist = Barracks.instance().GetTroopListInCurCity();
        for (int i = 0; i < traininglist.length; i++)
        {
            Barracks.TroopInfo unit = traininglist[i] as Barracks.TroopInfo;
            if (unit != null && unit.trainable != Constant.TroopTrainType.CANNOT)
            {
                if (unit.category == (int)Constant.TroopType.NORMAL)
                {
                    troopData.push(traininglist[i] as Barracks.TroopInfo);
                } 
                else if (unit.category == (int)Constant.TroopType.PRESTIGE)
                {
                    troopData_Prestige.push(traininglist[i] as Barracks.TroopInfo);
                }
                else if (unit.category == (int)Constant.TroopType.UNTRAINABLE)
                {
                    troopData_Untrainable.push(traininglist[i] as Barracks.TroopInfo);
                }

            }
        }
        troopData.Sort(Barracks.TroopInfo.CompareByLevelAndType);
        troopData_Prestige.Sort(Barracks.TroopInfo.CompareByLevelAndType);
        troopData_Untrainable.Sort(Barracks.TroopInfo.CompareByLevelAndType);
    }
	
	/// <summary>
	/// An open submenu receives all per-frame updates. Otherwise, only the selected tab updates,
	/// and only while the state is Normal.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if (subMenuStack.length > 0)
		{
			(subMenuStack[subMenuStack.length - 1] as SubMenu).Update();
		}
		else if (curState == State.Normal)
		{
			if (selectedTab == 1)
			{
				troopList.Update();
			}
			else if (selectedTab == 2)
			{
				trainningList.Update();
								
				// The back and empty labels show only while the training queue is empty; this is
				// rechecked every frame.
				if (Barracks.instance().Queue.GetTraiQueue().length != 0)
				{
					trainBack.SetVisible(false);
                    trainEmpty.SetVisible(false);
				}
				else
				{
					trainBack.SetVisible(true);
                    trainEmpty.SetVisible(true);
				}
			}
			else
			{
				content.Update();
			}
		}
	}
	
	public virtual void UpdateData (object param)
	{
		// The title below reads the display level and prestige for this building's real level.
		buildingInfo = param as Building.BuildingInfo;
		content.UpdateData(param);
		
		HashObject data = GDS_Building.instance().getPrestigeDataFromRealLv(buildingInfo.typeId, buildingInfo.curLevel);
		menuHead.setTitle(buildingInfo.buildName, (int)data["level"].Value, (int)data["prestige"].Value);
	}
	
	
	public override void handleNotification (string type, object body)
	{
		// Train and cancel notifications rerun CheckTroopReq because queue changes can alter
		// requirements. A change in unit counts refreshes the active list and the training
		// submenu.
		switch (type)
		{
		case "building_progress_complete":
			handleComplete(body as BuildingQueueMgr.QueueElement);
			break;
        case "BarrackUnitsCntUp":
            troopList.UpdateData();
            menuTrainTroop.UpdateData();
       		break;
		case "Train":
            CheckTroopReq();
            break;
		case "cancel_trian":
            CheckTroopReq();
			break;
        }
    }
	
	///建造订单执行完后
	protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
	{
		if (buildingInfo == null || qItem == null) return;
		///兵营被拆除
		if (qItem.level == 0 && qItem.slotId == buildingInfo.slotId)
		{
			close();
		}
		else
		{
			UpdateData(Building.instance().buildingInfo(this.buildingInfo.slotId,this.buildingInfo.typeId));
		}
	}
	
	public virtual void SetTroopList()
	{
		troopList_Normal.SetData(troopData);
		troopList_Normal.ResetPos();
		
		troopList_Prestige.SetData(troopData_Prestige);
		troopList_Prestige.ResetPos();

        troopList_Untrainable.SetData(troopData_Untrainable);
        troopList_Untrainable.ResetPos();
	}

    		
	public virtual void GetTrainningList()
	{
	
	}
	
	/// <summary>
	/// Opens the training submenu with the clicked troop as its parameter, then plays the open
	/// sound.
	/// </summary>
	public virtual void ClickTroop(object param)
	{
		PushSubMenu(menuTrainTroop, param);
		SoundMgr.instance().PlayEffect("modal_open",false);
	}
	
	public virtual void OnDismissOk()
	{
		// The training submenu is refreshed only while a submenu is on the stack; the active list
		// is always refreshed.
		if(subMenuStack.length > 0){
		menuTrainTroop.UpdateData();
		}
		troopList.UpdateData();
	}
	
	public virtual void SwitchToTrainList()
	{
		// Selects the training tab and reloads the current queue into its list.
		titleTab.SelectTab(2);
		trainningList.SetData(Barracks.instance().Queue.GetTraiQueue());
	}
	
	public override void UpdateData()
	{
		// Requires buildingInfo, which OnPush sets.
		UpdateData(Building.instance().buildingInfo(buildingInfo.slotId,buildingInfo.typeId));
		
		troopList.UpdateData();
		menuTrainTroop.UpdateData();
	}
	
	/// <summary>
	/// Empties the lists, submenu, details and troop arrays, then destroys the header and sets it
	/// to null.
	/// </summary>
	public override void OnPopOver ()
	{
		
		troopList.Clear();
        troopList_Prestige.Clear();
        troopList_Untrainable.Clear();
		trainningList.Clear();
		menuTrainTroop.Clear();
		content.Clear();
		
		troopData.Clear();
        troopData_Prestige.Clear();
        troopData_Untrainable.Clear();
		
        UIObject.TryDestroy(menuHead);
        menuHead = null;
	}
}
