/*
 * Runs the blacksmith building menu, which has a details tab, an equipment tab and, when the gear
 * system reports embedding as open, a jewel-combine tab. Init builds the toolbar titles and the
 * matching tabArray from that same check, so the title count and tab count agree. OnPush receives
 * the building info, fills the header and details tab, and picks the starting tab. Notifications
 * then refresh the building data or forward sell-button and menu-change events to the equipment
 * tab. OnPopOver destroys the details tab cloned in Init, so Init must run again before the menu
 * is reused.
 */
using System.Collections;
using System;

using fortress;
using UnityEngine;

[System.Serializable]
public class BlackSmithMenu : ComposedMenu
{
    /// <summary>
    /// Template that is cloned into buildingTab on every Init; it is not drawn itself.
    /// </summary>
    public StandardBuildingContent prefabStandBuilding;
    [HideInInspector]
    public StandardBuildingContent buildingTab;
    [SerializeField]
    Label jewelNewNotification = null;

    /// <summary>
    /// When false, the title toolbar and the header are drawn only on Repaint events, so clicks on
    /// them are ignored.
    /// </summary>
    private bool enableTabClick = true;
    public BlackSmithEquipTab equipTab;
    public JewelCombineTab jewelTab;
    
    public GearInformationTip tip;
    private GearArmTip gearTip;

    /// <summary>
    /// Set by OnPush and replaced by a fresh lookup on refresh; handleComplete does nothing while
    /// it is null.
    /// </summary>
    private Building.BuildingInfo buildInfo = null;
    private bool needRebuildEquips = true;


    /// <summary>
    /// Tab titles must be set before tabArray is built, and the details tab must be cloned before
    /// it is placed in tabArray.
    /// </summary>
    public override void Init()
    {
        base.Init(false);
        InitTabControl();
        InitStandardBuilding();
        equipTab.Init();
        
        InitVariables();

        tip.CompareRequire = false;

        if(ServiceLocator.GetGearSysController().IsOpenEmbed())
            tabArray = new UIObject[]{buildingTab, equipTab,jewelTab };
        else
            tabArray = new UIObject[]{buildingTab, equipTab};

        jewelNewNotification.visible = false;
    }

    private void InitStandardBuilding()
    {
        buildingTab = UnityEngine.Object.Instantiate(prefabStandBuilding) as StandardBuildingContent;
        buildingTab.Init();
    }

    /// <summary>
    /// Also disables the equipment kind toolbar, so both tab clicks and kind switching are locked
    /// together.
    /// </summary>
    public virtual void SetEnableTabClick(bool _param)
    {
        enableTabClick = _param;
        equipTab.equipKindsToolbar.SetDisabled(!_param);
    }

    public override void DrawTitle()
    {

        if (titleTab == null)
            return;
        // In Unity's immediate-mode GUI, drawing a control only during Repaint shows it without
        // letting it handle mouse or keyboard events.
        if (enableTabClick || !enableTabClick && Event.current.type == EventType.Repaint)
        {
            selectedTab = titleTab.Draw();
            // Any real tab switch clears the menu stack, so sub-menus opened from the previous tab
            // do not remain.
            if (lastTab != selectedTab)
            {
                ClearMenuStack();
                lastTab = selectedTab;
            }

        }

        jewelNewNotification.Draw();
    }

    private void InitTabControl()
    {
        enableTabClick = true;
        titleTab.indexChangedFunc = OnMenuTabChanged;

        bool gearOpen = ServiceLocator.GetGearSysController().IsOpenEmbed();
        // Two tabs without the jewel feature, three with it; indices 0, 1 and 2 are used by
        // OnMenuTabChanged.
        int tabNum = gearOpen?3:2;
        string[] titleArray = new string[tabNum];
        titleArray[0] = Data.getArString("Common.Details");
        titleArray[1] = Data.getArString("Common.BlacksmithEquipTab");
        if (gearOpen)
        {
            titleArray[2] = Data.getArString("Common.CombineTab");
        }
        titleTab.toolbarStrings = titleArray;
    }

    private void InitVariables()
    {
        buildInfo = null;
        needRebuildEquips = true;
    }


    public override void Update()
    {
        base.Update();
        equipTab.Update();
    }

    /// <summary>
    /// param is either a BuildingInfo, which opens the details tab, or a Hashtable holding "info"
    /// and an int "index" for the starting tab.
    /// </summary>
    public override void OnPush(System.Object param)
    {
        base.OnPush(param);
        Hashtable table = param as Hashtable;
        if (table != null)
        {
            buildInfo = table["info"] as Building.BuildingInfo;
            SetMenuHead(buildInfo);
            SetBuildingInfo(buildInfo);
            // Compares the boxed value, so a boxed int 0 opens the default layout, while any other
            // value must be an int for the cast below.
            if (System.Object.Equals(table["index"], 0))
                SetDefaultLayout();
            else
            {
                titleTab.selectedIndex = (int)table["index"];
                OnMenuTabChanged(titleTab.selectedIndex);
            }
        }
        else
        {
            buildInfo = param as Building.BuildingInfo;
            SetMenuHead(buildInfo);
            SetBuildingInfo(buildInfo);
            SetDefaultLayout();
        }
        GearManager.Instance().UpdateStorageByBuilding();
    }

    private void SetDefaultLayout()
    {
        titleTab.selectedIndex = 0;
        ShowEquipmentTab(false);
    }

    /// <summary>
    /// The header height is fixed at 150 here, and SetBuildingInfo uses it to place the details tab
    /// below, so this must run first.
    /// </summary>
    private void SetMenuHead(Building.BuildingInfo info)
    {
        menuHead.rect.height = 150.0f;
        HashObject prestigeData = GDS_Building.instance().getPrestigeDataFromRealLv(info.typeId, info.curLevel);
        
        menuHead.setTitle(info.buildName, (int)prestigeData["level"].Value, (int)prestigeData["prestige"].Value);
    }

    private void SetBuildingInfo(Building.BuildingInfo info)
    {
        buildingTab.rect.y = menuHead.rect.height;
        buildingTab.UpdateData(info);
    }

    public override void OnPop()
    {
        base.OnPop();
        jewelTab.SetVisible(false);
    }

    public override void OnPopOver()
    {
        buildingTab.Clear();
        UIObject.TryDestroy(buildingTab);
        buildingTab = null;
        equipTab.OnClear();
        jewelTab.OnClear();
    }

    /// <summary>
    /// Calls indexChangedFunc by hand because setting selectedIndex directly does not go through
    /// the toolbar's change callback.
    /// </summary>
    public virtual void SetTablIndex(int index)
    {
        titleTab.selectedIndex = 1;
        if (titleTab.indexChangedFunc != null)
            titleTab.indexChangedFunc(titleTab.selectedIndex);
    }

    /// <summary>
    /// The jewel tab is told of every index change, not only its own, so it can react when it is
    /// left.
    /// </summary>
    private void OnMenuTabChanged(int index)
    {
        ShowEquipmentTab(index == 1);
        if(index == 1)
            equipTab.OnMenuTabChanged(index);
        jewelTab.OnMenuTabChanged(index);
        jewelTab.SetVisible(index == 2);

        // Opening the jewel tab writes 0 to a PlayerPrefs key specific to the current world id.
        if (index == 2)
            PlayerPrefs.SetInt("JewelCombineNewNotification" + ((Data)Datas.instance()).worldid(), 0);
    }

    public override void DrawBackground()
    {
        if (menuHead != null)
            if (enableTabClick || !equipTab.disabled || (!enableTabClick || equipTab.disabled) && Event.current.type == EventType.Repaint)
                menuHead.Draw();

        if (Event.current.type == EventType.Repaint)
        {
            DrawMiddleBg();
            // The frame is drawn 10 pixels above the bottom of the title toolbar so the two
            // overlap.
            bgStartY = (int)(titleTab.rect.yMax - 10);
            frameTop.rect = new Rect(0, titleTab.rect.yMax - 10, frameTop.rect.width, frameTop.rect.height);
            frameTop.Draw(true);
            return;
        }
    }
    
    private void ShowEquipmentTab(bool show)
    {
        equipTab.SetVisible(show);
    }

    public override void handleNotification(string type, object body)
    {
        switch (type)
        {
            // Returns without any action; the other cases fall through to refresh or forward work.
            case "previous_progress_complete":
                return;
            case "building_progress_complete":
                handleComplete(body as BuildingQueueMgr.QueueElement);
                break;
            case "top_menu_change":
                OnTopMenuChanged(body);
                break;
            case "updateSellBtn":
                handleUpdateSellBtn();
                break;
            case "cancelSellBtn":
                equipTab.btnSell.changeToGrey();
                break;
        }
    }

    protected virtual void handleUpdateSellBtn()
    {
        equipTab.handleUpdateSellBtn();
    }

    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
    {
        if (buildInfo == null || qItem == null)
            return;
        // A finished queue item at level 0 for this menu's own slot closes the menu instead of
        // refreshing it.
        if (qItem.level == 0 && qItem.slotId == buildInfo.slotId)
        {
            close();
            return;
        }
        // Looks the building up again by slot and type so the header and details show the level
        // after the finished job.
        buildInfo = Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId);
        UpdateBuildingInfo(buildInfo);
        GearManager.Instance().UpdateStorageByBuilding();
        if (equipTab != null)
            equipTab.UpdateStorage();
    }

    private void OnTopMenuChanged(object body)
    {
        // The payload is read as [from menu, to menu, "push" or "pop"].
        UnityScript.Lang.Array payload = body as UnityScript.Lang.Array;
        if (payload == null)
            return;
        // ArmMenu changed
        Menu mFrom = (Menu)payload[0];
        Menu mTo = (Menu)payload[1];
        string action = (string)payload[2]; // push or pop
        
        // Only popping ArmMenu while the equipment tab (index 1) is selected triggers the
        // equipment tab's refresh.
        if (action == "pop" && mFrom.menuName.Equals("ArmMenu") && titleTab.selectedIndex == 1)
        {
            equipTab.OnTopMenuChanged();
        }
    }

    public override void UpdateData()
    {
        buildInfo = Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId);
        UpdateBuildingInfo(buildInfo);
    }
    
    private void UpdateBuildingInfo(Building.BuildingInfo iInfo)
    {
        SetMenuHead(iInfo);
        SetBuildingInfo(iInfo);
    }
}
