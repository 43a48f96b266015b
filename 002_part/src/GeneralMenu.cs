/*
 * Drives the general hall building menu, which has three tabs: building details, the generals list
 * and the leader positions list. OnPush takes a HashObject carrying buildingInfo and an optional
 * tabIndex, sets the header title and fills every tab; Update then forwards per-frame work only to
 * the selected tab. Notifications either reload the generals list or refresh the building data
 * after a queued build completes. A new-function icon shows when the gear system is open and
 * unlocked but not yet acknowledged. Opening the generals tab then pops a confirm dialog that
 * sends an FTE finish request, and a successful reply grants items and gear and records the icon
 * as shown.
 */
using System;
using fortress;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class GeneralMenu : ComposedMenu
{
    public StandardBuildingContent content;
    public Building.BuildingInfo buildingInfo;
    public PositionItem positionItem;
    /// <summary>
    /// positionArray is handed to positionList.Init as its set of row templates or items.
    /// </summary>
    public PositionItem[] positionArray;
    public GeneralPositionList positionList;
    public GeneralTabContent generalTab;
    public Label newFuncIcon;     //New function icon
    /// <summary>
    /// Caches the hall level from buildingInfo.curLevel, set in OnPush and again after each queue
    /// completion.
    /// </summary>
    private int generalHallLevel = 0;
    /// <summary>
    /// The order of tabArray fixes the tab indexes (0 details, 1 generals, 2 positions), and
    /// OnTabIndexChanged and Update both depend on those indexes.
    /// </summary>
    public override void Init()
    {
        this.positionList.Init(this.positionArray);
        this.tabArray = new UIObject[3]
        {
        this.content,
        this.generalTab,
        this.positionList
        };
        this.content.rotation = this.rotation;
        this.content.Init();
        this.generalTab.Init();
        this.titleTab.indexChangedFunc = this.OnTabIndexChanged;
        base.Init();
        this.newFuncIcon.Init();
        this.newFuncIcon.SetVisible(false);
    }

    /// <summary>
    /// The leaders are reloaded on every switch to the position tab, so assignments made elsewhere
    /// show up.
    /// </summary>
    private void OnTabIndexChanged(int index)
    {
        if (index == 2)
        {
            this.positionList.SetData(General.instance().getLeaders());
        }

        // The FTE prompt appears only when the generals tab is chosen while the icon is visible.
        // The icon is hidden right away, so the prompt shows at most once per push.
        if (index == 1 && newFuncIcon.visible)
        {
            ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
            MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Gear.FTEpopup"), string.Empty, new GeneralsCallable(delegate (object[] args)
            {
                //Fte finish request
                UnityNetReqFteFinish();
                return null;
            }), null);
            // The dialog can be neither cancelled nor closed, so the confirm button is the only
            // way out, and it triggers the finish request.
            dialog.SetCancelAble(false);
            dialog.SetCloseAble(false);
            this.newFuncIcon.SetVisible(false);
            dialog.setLayout(600, 380);
            dialog.setXY(20f, 320f);
            dialog.btnConfirm.rect.x = 190;
        }
    }

    public override int Draw()
    {
        // The base menu draws first, so the new-function icon paints on top of the tabs.
        base.Draw();

        GUI.BeginGroup(this.rect);

        this.newFuncIcon.Draw();

        GUI.EndGroup();

        return 0;
    }

    private void CheckNewFuncIcon()
    {
        // The icon needs the gear system to be both open and unlocked, and the controller's
        // IsShowGeneralMenuIcon flag must still be false.
        bool isOpenGearSys = ServiceLocator.GetGearSysController().IsOpenGearSys();
        isOpenGearSys &= ServiceLocator.GetGearSysController().IsGearSysUnlocked();
        if ((!ServiceLocator.GetGearSysController().IsShowGeneralMenuIcon) && (isOpenGearSys))
        {
            this.newFuncIcon.SetVisible(true);
        }
        else
        {
            this.newFuncIcon.SetVisible(false);
        }
    }

    public virtual int GetHallLevel()
    {
        return generalHallLevel;
    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        HashObject pushParams = param as HashObject;
        // buildingInfo is replaced only when the push carries one. Otherwise the title lookup
        // below uses the value kept from an earlier push.
        if (pushParams["buildingInfo"] != null)
        {
            this.buildingInfo = pushParams["buildingInfo"].Value as Building.BuildingInfo;
            generalHallLevel = buildingInfo.curLevel;
            this.content.UpdateData(this.buildingInfo);
        }
        HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildingInfo.typeId, this.buildingInfo.curLevel);
        this.menuHead.setTitle(this.buildingInfo.buildName, RuntimeServices.UnboxInt32(prestigeDataFromRealLv["level"].Value), RuntimeServices.UnboxInt32(prestigeDataFromRealLv["prestige"].Value));
        string detailsTitle = Data.getArString("Common.Details");
        string generalsTitle = Data.getArString("Common.Generals");
        string positionTitle = Data.getArString("Common.Position");
        this.titleTab.toolbarStrings = new string[3] { detailsTitle, generalsTitle, positionTitle };
        this.generalTab.setListData(General.instance().getGenerals());
        this.positionList.SetData(General.instance().getLeaders());
        this.positionList.ResetPos();
        CheckNewFuncIcon();
        // The tab index is applied last, after every tab has its data, so the chosen tab opens
        // already filled.
        if (pushParams["tabIndex"] != null)
            this.titleTab.selectedIndex = _Global.INT32(pushParams["tabIndex"]);
    }

    public override void Update()
    {
        base.Update();
        if (this.selectedTab == 1)
        {
            this.generalTab.generalList.Update();
        }
        else if (this.selectedTab == 2)
        {
            this.positionList.Update();
        }
        else
        {
            this.content.Update();
        }
    }

    /// <summary>
    /// Fetches fresh building info for the same slot and type, then passes it to the overload
    /// below.
    /// </summary>
    public override void UpdateData()
    {
        this.UpdateData(Building.instance().buildingInfo(this.buildingInfo.slotId, this.buildingInfo.typeId));
    }

    public virtual void UpdateData(object param)
    {
        this.buildingInfo = param as Building.BuildingInfo;
        this.content.UpdateData(param);
        HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildingInfo.typeId, this.buildingInfo.curLevel);
        this.menuHead.setTitle(this.buildingInfo.buildName, RuntimeServices.UnboxInt32(prestigeDataFromRealLv["level"].Value), RuntimeServices.UnboxInt32(prestigeDataFromRealLv["prestige"].Value));
    }

    public override void handleNotification(string type, object body)
    {
        // "building_progress_complete" goes to handleComplete and "top_menu_change" reloads the
        // generals list; any other type is ignored.
        if (type != "building_progress_complete")
        {
            if (type == "top_menu_change")
            {
                this.generalTab.setListData(General.instance().getGenerals());
            }
        }
        else
        {
            this.handleComplete(body as BuildingQueueMgr.QueueElement);
        }
    }

    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
    {
        if ((this.buildingInfo == null) || (qItem == null))
        {
            return;
        }
        // A completed queue item with level 0 in this menu's own slot closes the menu. Any other
        // completion refreshes the data from the Building singleton.
        if ((qItem.level == 0) && (qItem.slotId == this.buildingInfo.slotId))
        {
            this.close();
        }
        else
        {
            this.UpdateData(Building.instance().buildingInfo(this.buildingInfo.slotId, this.buildingInfo.typeId));
        }
        // The cached level is updated after either branch, from whichever buildingInfo is current.
        generalHallLevel = buildingInfo.curLevel;
    }

    /// <summary>
    /// Each tab is cleared before the base pop-over handling, and the icon is hidden so the next
    /// push decides it afresh.
    /// </summary>
    public override void OnPopOver()
    {
        this.newFuncIcon.SetVisible(false);
        this.positionList.Clear();
        this.content.Clear();
        this.generalTab.Clear();
        base.OnPopOver();
    }

    #region FTE function
    public virtual void UnityNetReqFteFinish()
    {

        // A menu is popped before the request is sent, so the reply arrives after that menu is
        // gone.
        MenuMgr.instance.PopMenu(string.Empty);
        Hashtable message = new Hashtable();
        message.Add("branch", 1);
        message.Add("act", "finish");
        UnityNet.ReqNewFteData(message, ReqFteFinishOk, ReqFteFinishError);
    }

    private void ReqFteFinishOk(HashObject result)
    {
        // Plain items and gear items are each granted only when their key is present in the reply.
        bool isSucceed = _Global.GetBoolean(result["succ"]);
        //Give Item to user
        if (result["items"] != null)
        {
            foreach (DictionaryEntry entry in (result["items"].Table as Hashtable))
            {
                string itemKey = _Global.GetString(entry.Key);
                // Each items key is turned into a numeric item id, and its value is the count
                // added to the player's items.
                int itemId = UtilityTools.GetNumberInt(itemKey);
                int count = _Global.INT32(entry.Value);
                MyItems.instance().AddItem(itemId, count);
            }
        }

        //Give Gear Item to user
        if (result["gearItems"] != null)
        {
            foreach (DictionaryEntry entry in (result["gearItems"].Table as Hashtable))
            {
                HashObject item = entry.Value as HashObject;
                // Each gearItems entry is parsed into a new Arm that is marked new and added to
                // the gear weaponry.
                Arm arm = new Arm();
                arm.IsNew = true;
                arm.Parse(item);
                GearManager.Instance().GearWeaponry.AddArm(arm);
            }
        }
        // Setting this flag makes CheckNewFuncIcon keep the icon hidden on later pushes.
        ServiceLocator.GetGearSysController().IsShowGeneralMenuIcon = true;
    }


    private void ReqFteFinishError(string msg, string errorCode)
    {
    }

    #endregion
}
