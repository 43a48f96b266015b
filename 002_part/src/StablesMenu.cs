/*
 * Shows a stables building as a three-tab menu. Tab 0 is the building details content, tab 1 the
 * mount container and tab 2 the souls container. OnPush receives the BuildingInfo, fills the
 * content and header, and hooks OnTopTabChange so the two NGUI containers know which one is
 * visible. Building completion notifications either close or refresh the menu, and OnPopOver
 * clears all three views and destroys the header.
 */
using UnityEngine;
using System;

[Serializable]
public class StablesMenu : ComposedMenu {
    public StandardBuildingContent content = null;
    public Building.BuildingInfo buildingInfo = null;
	public NGUITabContainer mountTab;
	public NGUITabContainer soulsTab ;
	public override void Awake(){
        base.Awake();
        Init();
    }

    public override void Init(){
		base.Init();
        content.rotation = rotation;
        content.Init();

		selectedTab = 0;
		titleTab.SelectTab(0);

		string tabDetails = fortress.Data.getArString("Common.Details");
		string tabMount = fortress.Data.getArString("Mount.MountBtn");
		string tabSouls = fortress.Data.getArString("Mount.SoulsTab");
		// The string order must match the indices used in DrawItem, Update and OnTopTabChange: 0
		// details, 1 mount, 2 souls.
		titleTab.toolbarStrings = new string[]{tabDetails,tabMount,tabSouls};
    }

	public override void Update ()
	{
		base.Update();
        // Only the details tab needs per-frame content updates; tabs 1 and 2 return before
        // content.Update.
        switch (curState) {
		case State.Normal:
			
			if(selectedTab == 1)
			{
				return;
			}

			if(selectedTab == 2)
			{
				return;
			}
			content.Update();
			break;
		}
	}

    public override void DrawItem(){

		switch(titleTab.selectedIndex)
		{
		case 0:
		content.Draw();
			break;
		case 1:
			mountTab.Draw();

			break;
		case 2:

			soulsTab.Draw();
			break;
		}
    }

	public override void UpdateData() {
		// Re-reads the building info by slot and type, so a new level shows in the header.
		UpdateData(Building.instance().buildingInfo(buildingInfo.slotId, buildingInfo.typeId));
	}
	
	public virtual void UpdateData(System.Object param){
        buildingInfo = param as Building.BuildingInfo;
        content.UpdateData(param);
        HashObject prestigeInfo = GDS_Building.instance().getPrestigeDataFromRealLv(
            buildingInfo.typeId, buildingInfo.curLevel);
        menuHead.setTitle(buildingInfo.buildName, 
            Convert.ToInt32(prestigeInfo["level"].Value), 
            Convert.ToInt32(prestigeInfo["prestige"].Value));
    }

    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem){
        if(buildingInfo == null || qItem == null) return;
        // A completed queue item at level 0 on this building's slot closes the menu; any other
        // completion refreshes it.
        if(qItem.level == 0 && qItem.slotId == buildingInfo.slotId){
            close();
        }
        else{
            UpdateData(Building.instance().buildingInfo(buildingInfo.slotId, buildingInfo.typeId));
        }
    }

    public override void handleNotification(string type, System.Object body) {
        switch (type) {
            case "building_progress_complete" :
                handleComplete(body as BuildingQueueMgr.QueueElement);
                break;
            default:
                break;
        }
    }

	private void OnTopTabChange(int selectIndex)
	{
		switch (titleTab.selectedIndex)
		{
		case 1:
			//mount page;
			mountTab.IsTabSelected = true;
			soulsTab.IsTabSelected = false;
			break;
		case 2:
			//soul page;
			mountTab.IsTabSelected = false;
			soulsTab.IsTabSelected = true;
			break;
		default:
			mountTab.IsTabSelected = false;
			soulsTab.IsTabSelected = false;
			break;
		}
	}

	public override bool OnBackButton()
	{
		bool ret = false;
		// While NGUI input is disabled, the back press is reported as handled; otherwise only the
		// mount tab may handle it, and the other tabs return false.
		if(!NGUIMediator.IsNGUIInputEnable)
		{
			ret = true;
			return ret;
		}
		if(titleTab.selectedIndex == 1)
		{
			ret = mountTab.OnBackButton();
		}
		return ret;
	}
	public override void OnPush (object param)
	{
		base.OnPush (param);
		buildingInfo = param as Building.BuildingInfo;
		UpdateData(buildingInfo);
		content.rect.y = 150;
		menuHead.rect.height = 150;
		titleTab.indexChangedFunc = OnTopTabChange;
	}
	
	public override void OnPopOver ()
	{
		content.Clear();
		mountTab.OnClear();
		soulsTab.OnClear();
		UIObject.TryDestroy(menuHead);
		menuHead = null;
	}
}
