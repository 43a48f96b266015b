/*
 * Defines the concrete conditions that gate an Fte: each reads its parameters from a HashObject in
 * its constructor and answers IsMeetCondition by querying live game state. The states checked are
 * building levels across all cities, the current menu or NGUI pane, completion of another Fte id,
 * the world-map tile popup, a toolbar's selected tab, and the current city order.
 * NewFteConditionPlayer reads nothing and always reports met. The factories in
 * NewFteCondtFactoryMgr construct these objects from JSON entries.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using fortress;
using fortress.Views.Common;
using UnityScript.Lang;

[Serializable]
public class NewFteConditionBuilding : NewFteCondition
{
    public int buildingId;
    public int buildingLevel;
    public int buildingCnt;

    private NewFteConditionBuilding()
    {
    }

    public NewFteConditionBuilding(HashObject data)
    {
        buildingId = Global.INT32(data["BuildingId"]);
        buildingLevel = Global.INT32(data["BuildingLevel"]);
        // BuildingCount is optional; when the key is absent buildingCnt keeps its default of 0.
        if (null != data["BuildingCount"])
            buildingCnt = Global.INT32(data["BuildingCount"]);
    }

    protected override bool IsMeetCondition()
    {
        // Met as soon as any one city has a building of buildingId at or above buildingLevel; e.g.
        // buildingLevel 3 with city maxima 2 and 4 returns true on the second city. With no cities
        // it returns false.
        foreach (City city in CityQueue.instance().Cities)
        {
            var m = Building.instance().getMaxLevelForType(buildingId, city.cityId);
            if (m >= buildingLevel)
                return true;
        }

        return false;
    }
}

[Serializable]
public class NewFteConditionPlayer : NewFteCondition
{
    public int playerLevel;
    public int vipLevel;
    public int holdGems;
    public int holdMoeny;

    private NewFteConditionPlayer()
    {
    }

    public NewFteConditionPlayer(HashObject data)
    {
    }

    protected override bool IsMeetCondition()
    {
        return true;
    }
}


[Serializable]
public class NewFteConditionMenu : NewFteCondition
{
    public string menuName;

    private NewFteConditionMenu()
    {
    }

    public NewFteConditionMenu(HashObject data)
    {
        // The entry's value itself, not a keyed field, is converted to the menu name, so this
        // condition's JSON value is a bare string.
        menuName = Global.GetString(data);
    }

    protected override bool IsMeetCondition()
    {
        Menu curMenu = MenuMgr.getInstance().GetCurMenu();

        // Ordinal, case-sensitive comparison against the name of whatever menu MenuMgr reports as
        // current.
        return menuName.Equals(curMenu.menuName);
    }
};

[Serializable]
public class NewFteConditionNGUIMenu : NewFteCondition
{
    public string menuName;

    private NewFteConditionNGUIMenu()
    {
    }

    public NewFteConditionNGUIMenu(HashObject data)
    {
        menuName = Global.GetString(data);
    }

    protected override bool IsMeetCondition()
    {
        NGUIMenuPane curMenu = MenuMgrCS.getInstance().GetCurNGUIMenu();

        // The null check makes the condition fail, rather than throw, when no NGUI pane is open.
        return null != curMenu && menuName.Equals(curMenu.MenuName);
    }
};

[Serializable]
public class NewFteConditionPrevFteId : NewFteCondition
{
    public int prevFteId;

    private NewFteConditionPrevFteId()
    {
    }

    public NewFteConditionPrevFteId(HashObject data)
    {
        prevFteId = Global.INT32(data);
    }

    protected override bool IsMeetCondition()
    {
        // Met once the Fte manager reports the Fte with prevFteId as completed.
        return ServiceLocator.GetNewFteMgr().IsFteCompleted(prevFteId);
    }
};

[Serializable]
public class NewFteConditionClickWorldMap : NewFteCondition
{
    public MineData mineData;
    public string jsonValue;

    public NewFteConditionClickWorldMap(HashObject data)
    {
        jsonValue = Global.GetString(data);
    }

    protected override bool IsMeetCondition()
    {
        // Fails outside the world scene or when no tile popup manager exists. On success the mine
        // info of the last tile popup is kept in mineData, so callers can read it after a true
        // result.
        if (GameMain.instance().curSceneLev() != GameMainCS.WORLD_SCENCE_LEVEL)
            return false;
        var curPopupMgr = GameMain.instance().GetTilePopupManager();
        if (null == curPopupMgr)
            return false;
        var oldPopUp = curPopupMgr.GetOldTilePopUpCom();
        mineData = oldPopUp.GetMineInfo();
        return null != mineData;
    }
};

[Serializable]
public class NewFteConditionTabIndex : NewFteCondition
{
    public string jsonValue;
    public ToolBar toolbar;
    public int tabIndex;

    private NewFteConditionTabIndex()
    {
    }

    public NewFteConditionTabIndex(HashObject data)
    {
        jsonValue = Global.GetString(data);
    }

    protected override bool IsMeetCondition()
    {
        // jsonValue is a dotted path: the first segment names the menu and the last segment is the
        // tab index. For example, "SomeMenu.tabs.2" gives menu "SomeMenu" and tabIndex 2.
        string prefix = ".";
        string[] arrStrings = jsonValue.Split(prefix.ToCharArray());
        if (0 == arrStrings.Length)
            return false;

        object curMenu = UtilityTools.GetMenuObject(arrStrings[0]);
        // The named menu must be the one currently shown, or the condition fails.
        if (null == curMenu || curMenu != MenuMgr.getInstance().GetCurMenu())
            return false;
        toolbar = NewFteMgr.GetMenuMemberObject(jsonValue) as ToolBar;
        if (null == toolbar)
            return false;

        // Toolbars with no tabs fail, and so do hidden toolbars with two or more tabs. A one-tab
        // toolbar passes whether visible or not.
        if (toolbar.toolbarStrings.Length <= 1 || !toolbar.isVisible())
        {
            if (toolbar.toolbarStrings.Length != 1)
                return false;
        }

        int ichPeriod = jsonValue.LastIndexOf(prefix);
        // Without a period tabIndex is not reassigned and keeps its value from construction or the
        // previous evaluation.
        if (-1 != ichPeriod)
        {
            string strIndex = jsonValue.Substring(ichPeriod + 1, jsonValue.Length - ichPeriod - 1);
            tabIndex = UtilityTools.GetNumberInt(strIndex);
        }

        //索引小于0的，表示是一个错误的索引
        if (tabIndex < 0)
            return false;

        Menu curMenu2 = curMenu as Menu;
        // Tab 1 of GeneralMenu only counts when the gear system is both open and unlocked.
        if (curMenu2.menuName == "GeneralMenu" && 1 == tabIndex)
        {
            if (!ServiceLocator.GetGearSysController().IsOpenGearSys()
                || !ServiceLocator.GetGearSysController().IsGearSysUnlocked())
            {
                return false;
            }
        }

        //如果是装备菜单，判断一下坐骑是否屏蔽了，如果是屏蔽了状态下，可能会建议了已经屏蔽的TAB索引
        ArmMenu armMenu = curMenu as ArmMenu;
        if (armMenu)
        {
            // The index is mapped to a tab label, and the three equipment tabs each require their
            // feature to be open and unlocked. The result compares labels, not indices, because
            // the visible tab order can shift.
            string strLastTabName = armMenu.GetNameByMapppingIndex(tabIndex);
            string curTabName = toolbar.toolbarStrings[toolbar.selectedIndex];
            if (strLastTabName.Equals(Data.getArString(("Common.EquipmentInfoTab"))))
            {
                if (!ServiceLocator.GetGearSysController().IsOpenMount()
                    || !ServiceLocator.GetGearSysController().IsMountUnlocked())
                {
                    return false;
                }
            }
            else if (strLastTabName.Equals(Data.getArString("Common.EquipmentEnhanceTab")))
            {
                if (!ServiceLocator.GetGearSysController().IsOpenSwallow()
                    || !ServiceLocator.GetGearSysController().IsSwallowUnlocked())
                {
                    return false;
                }
            }
            else if (strLastTabName.Equals(Data.getArString("Common.EquipmentLvUpTab")))
            {
                if (!ServiceLocator.GetGearSysController().IsOpenStrengthen()
                    || !ServiceLocator.GetGearSysController().IsStrengthenUnlocked())
                {
                    return false;
                }
            }

            return (curTabName.Equals(strLastTabName));
        }

        Menu towerMenu = curMenu as Menu;
        // Each evaluation for the watch tower menu sends ClearResultList as a side effect before
        // the index comparison.
        if (towerMenu.name == ("WatchTowerMenu"))
            towerMenu.SendMenuMessage(("ClearResultList"), null);

        return (toolbar.selectedIndex == tabIndex);
    }
};

[Serializable]
public class NewFteConditionClickCity : NewFteCondition
{
    public City cityInfo;

    private NewFteConditionClickCity()
    {
        // Both constructors allocate a City, so cityInfo is never null; only citySequence is set
        // from data.
        cityInfo = new City();
    }

    public NewFteConditionClickCity(HashObject data)
    {
        cityInfo = new City();
        cityInfo.citySequence = Global.INT32(data);
    }

    protected override bool IsMeetCondition()
    {
        // Met when the game's current city order equals the stored sequence.
        return (GameMain.instance().getCurCityOrder() == cityInfo.citySequence);
    }
};
