/*
 * Building detail menu with three tabs, details, overview and conquests, switched by toolBar.
 * OnPush takes the Building.BuildingInfo to show, labels the tabs and fills the header and
 * details, while the overview and conquest tabs load their data when selected. A
 * "building_progress_complete" notification either closes the menu or reloads the building.
 * OnPopOver clears the tabs and destroys the header copy made in Init, so menuHead stays null
 * until Init runs again.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class NewCastleMenu : Menu
{
    public ToolBar toolBar;
    public MenuHead menuHead;
    public MenuHead clone_menuHead;
    public ConquerContent conquerContent;
    public StandardBuildingContent standardBuildingContent;
    public OverviewContent overviewContent;

    private UnityScript.Lang.Array tabString;
    private UnityScript.Lang.Array tabUI;
    private UIObject curUI;
    private Building.BuildingInfo g_buildInfor;

    private int mCurrentIndex = 0;

    public override void Init()
    {
        // The header is a fresh copy of the clone_menuHead template, owned and later destroyed by
        // this menu.
        menuHead = (MenuHead)Instantiate(clone_menuHead);
        menuHead.Init();

        toolBar.Init();
        toolBar.selectedIndex = 0;
        toolBar.indexChangedFunc = indexChangedFunc;

        conquerContent.Init();
        standardBuildingContent.Init();
        overviewContent.Init();

        // The order here must match the tab labels set in OnPush and the indices used in
        // indexChangedFunc and Update.
        tabUI = new UIObject[] {standardBuildingContent, overviewContent, conquerContent};
        curUI = (UIObject)tabUI[0];
    }

    protected virtual void indexChangedFunc(int index)
    {
        curUI = (UIObject)tabUI[index];
        // Tab 0 loads nothing here; its data comes from UpdateData. mCurrentIndex is not reset for
        // tab 0, so getmyNavigator also relies on its type check.
        if (index == 1)
        {
            (curUI as OverviewContent).setData();
            mCurrentIndex = 1;
        }
        else if (index == 2)
        {
            (curUI as ConquerContent).setData(g_buildInfor);
            mCurrentIndex = 2;
        }
    }

    public override INavigatorController getmyNavigator()
    {
        if(curUI == null)
            return null;

        OverviewContent overViewContent = curUI as OverviewContent;
        if (overViewContent == null)
            return null;
        // Returns the overview navigator only when the shown tab is the overview content and the
        // last loaded tab index is 1; otherwise null.
        if (mCurrentIndex != 1)
            return null;

        return overViewContent.navigatorController;
    }

    public override void DrawItem()
    {
        toolBar.Draw();  

        if (curUI)
            curUI.Draw();        
    }

    public override void DrawBackground()
    {
        DrawMiddleBg (); 

        // Pins the top frame at y 146 while keeping its size.
        frameTop.rect = new Rect (0, 146, frameTop.rect.width, frameTop.rect.height);
        frameTop.Draw (true); 
    }

    public override void DrawTitle()
    {
        menuHead.Draw ();
    }
    
    public override void Update()
    {
        menuHead.Update ();
        if(toolBar.selectedIndex == 1)
            overviewContent.Update ();
        else if(toolBar.selectedIndex == 2)
            conquerContent.Update ();
        else
            standardBuildingContent.Update ();
    }

    public override void OnPop()
    {
        overviewContent.navigatorController.pop3Root ();

        overviewContent.toolBar.selectedIndex = 0;

        // Restores the details tab offset to 150, undoing the 180 set in OnPush.
        standardBuildingContent.rect.y = 150;

        base.OnPop();
    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        tabString = new string[]{
            Data.getArString("Common.Details") as string,
            Data.getArString("Common.Overview") as string,
            Data.getArString("Common.Conquests") as string
        };      
        
        toolBar.toolbarStrings = (string[])tabString.ToBuiltin(typeof(string));
        toolBar.selectedIndex = 0;

        g_buildInfor = param as Building.BuildingInfo;

        standardBuildingContent.rect.y = 180;

        UpdateData(param);
    }

    public override void UpdateData ()
    {
        // Re-reads the building by the stored slot and type, so OnPush must have set g_buildInfor
        // first.
        UpdateData (Building.instance ().buildingInfo (g_buildInfor.slotId, g_buildInfor.typeId));
    }

    protected virtual void UpdateData (object buildingInfo)
    {
        g_buildInfor = buildingInfo as Building.BuildingInfo;
        HashObject dic = GDS_Building.instance().getPrestigeDataFromRealLv(g_buildInfor.typeId,g_buildInfor.curLevel);
        // The title shows the level and prestige from the building's config for its current level,
        // not curLevel itself.
        menuHead.setTitle (g_buildInfor.buildName, Convert.ToInt32(dic["level"].Value), Convert.ToInt32(dic["prestige"].Value));

        standardBuildingContent.UpdateData (g_buildInfor);
    }

    public override void handleNotification (string type, object body)
    {
        switch (type) {
            case "building_progress_complete":
                handleComplete (body as BuildingQueueMgr.QueueElement);
                break;
        }
    }

    protected virtual void handleComplete (BuildingQueueMgr.QueueElement qItem)
    {
        if (g_buildInfor == null || qItem == null)
            return;

        // Only a level 0 completion on this menu's slot closes it; any other completion, even on
        // another slot, reloads this building.
        if (qItem.level == 0 && qItem.slotId == g_buildInfor.slotId)
        {
            close ();
        } 
        else
        {
            UpdateData (Building.instance ().buildingInfo (g_buildInfor.slotId, g_buildInfor.typeId));
        }
    }

    public override void OnPopOver()
    {
        conquerContent.Clear ();
        standardBuildingContent.Clear ();
        overviewContent.Clear ();

        UIObject.TryDestroy(menuHead);
        menuHead = null;
    }
}
