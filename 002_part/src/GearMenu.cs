/*
 * Sets up and runs a gear screen for one knight, with a header copied from a template and two
 * tabs. Init passes the menu's serialized widgets to the shared GearItems instance, builds the
 * header, and sets the tab names. OnPush loads knights into GearData and picks the current one,
 * then titles the header with that knight's name. Update and draw calls pass on to the header,
 * tabs and arc selector. On pop it may reopen building type 7 and may save gear, and the
 * "top_menu_change" and "UpdateKnightInfo" notifications refresh the info tab.
 */
using System;

using UnityEngine;

using fortress;


[System.Serializable]
public class GearMenu : Menu {
    /// <summary>
    /// Template only: InitMenuHead instantiates a copy into mMenuHead, and OnPopOver destroys that
    /// copy.
    /// </summary>
    public MenuHead baseMenuHead;
    public TabControl tabControl;

    private MenuHead mMenuHead;

    //==Gear==
    public GearScrollViewItem item;
    public Button backgroundButton;
    public Label weaponImage;
    public Label weaponLightImage;
    public StarLevel star;
    public StoneItem stoneItem;
    public Label number;
    public FlashLabel flash;
    public ArcSelectControl arcSelectControl;

    /// <summary>
    /// When false, DrawItem skips the base items and header on non-repaint events, so they still
    /// render but get no input. SetEnableTabClick keeps this in step with
    /// tabControl.EnableBarClick.
    /// </summary>
    private bool enableTabClick = true;

    public override void Init() {
        base.Init();

        InitGearItems();
        InitBackground();
        // The header is built before InitTabControl, so mMenuHead already exists when the tab
        // control is given SetTitle as its OnSetTitle callback.
        InitMenuHead();
        InitTabControl();
    }

    private void InitGearItems() {
        GearItems.Instance().item = item;
        GearItems.Instance().backgroundButton = backgroundButton;
        GearItems.Instance().weaponImage = weaponImage;
        GearItems.Instance().weaponLightImage = weaponLightImage;
        GearItems.Instance().stoneItem = stoneItem;
        GearItems.Instance().star = star;
        GearItems.Instance().number = number;
        GearItems.Instance().flash = flash;
        // GearItems.Init runs only after all eight widgets are assigned.
        GearItems.Instance().Init();

        // Resets a static value shared by every GearScrollViewItem each time this menu
        // initialises.
        GearScrollViewItem.CurShowState = 0;
    }

    public virtual void SetEnableTabClick(bool _param) {
        enableTabClick = _param;
        tabControl.EnableBarClick = _param;
    }

    void InitTabControl() {
        enableTabClick = true;
        tabControl.OnSetTitle = SetTitle;
        tabControl.Init();
        // Tab 0 is the equip tab and tab 1 is the info tab. UpdateKnightInfoPage and
        // OnTopMenuChanged read Items[1] as the info panel.
        tabControl.ToolBarNames = new string[] { fortress.Data.getArString("Common.KnightEquipTab"), fortress.Data.getArString("Common.KnightEquipInfoTab") };
    }


    void InitBackground() {
        m_color = new Color(1, 1, 1, 1);
        bgMiddleBodyPic.spt = TextureMgr.instance().BackgroundSpt();
        bgMiddleBodyPic.name = "ui_bg_wood";
    }

    void InitMenuHead() {
        mMenuHead = (MenuHead)UnityEngine.Object.Instantiate(baseMenuHead);
        mMenuHead.Init();
        mMenuHead.rect.height = 90;
        // The back button pops the top menu from MenuMgr.
        mMenuHead.leftHandler = new System.Action(() => {
            MenuMgr.instance.PopMenu("");
        });
    }

    public virtual void SetTitle(string title) {
        mMenuHead.l_title.txt = title;
    }

    public override void Update() {
        base.Update();
        mMenuHead.Update();
        tabControl.Update();
        arcSelectControl.Update();
    }

    public override int Draw() {
        base.Draw();

        return 0;
    }

    public override void DrawItem() {
        // Reduces to "enableTabClick or repaint". The tab control is drawn on every event either
        // way.
        if (enableTabClick || (!enableTabClick && Event.current.type == EventType.repaint)) {
            base.DrawItem();
            mMenuHead.Draw();
        }

        tabControl.Draw();
    }

    public override void OnPush(object hash) {
        base.OnPush(hash);

        frameTop.rect = new Rect(0, 141.5f, frameTop.rect.width, frameTop.rect.height);

        // Both branches parse the knights and build the sequence. The FTE case selects index 0,
        // while otherwise the knight id comes from the push parameter via INT32.
        if(General.instance().HasFteKnight()) {
            General.instance().ParseKnights(GearManager.Instance().GearKnights);
            GearData.Instance().SetKnightSequence();
            GearData.Instance().SetCurrentIndex(0);
        }
        else {
            General.instance().ParseKnights(GearManager.Instance().GearKnights);
            GearData.Instance().SetKnightSequence(); // 设置序列
            int id = fortress.Global.INT32(hash);
            GearData.Instance().SetCurrentKnightID(id);
        }
        tabControl.OnPush(hash);
        // Runs after the current knight is chosen, because the title needs its name and its city's
        // order.
        SetTitle(GeneralHelper.getKnightShowName(GearData.Instance().CurrentKnight.Name, GameMain.instance().getCityOrderWithCityId(GearData.Instance().CurrentKnight.CityID)));
    }

    public override void OnPopOver() {
        TryDestroy(mMenuHead);
        tabControl.OnPopOver();

        arcSelectControl.OnPopOver();
        GearItems.Instance().OnPopOver();
    }

    public override void OnPop() 
    {
        tabControl.OnPop();


        string menu = GearData.Instance().GetGearPreMenu();
        string nextMenu = GearData.Instance().GetGearNextMenu();

        // Fires only when the gear menu was entered from GeneralMenu and no next menu is set. The
        // pre-menu is cleared before the building opens, and nothing happens if getPositionForType
        // returns -1.
        if(menu != null && menu == "GeneralMenu" && nextMenu == null) {
            int index = Building.instance().getPositionForType(7);
            if(index != -1) {
                GearData.Instance().SetGearPreMenu(null);
                Building.instance().openStandardBuilding(7, index);
            }
        }

        // The gear system controller decides whether closing the menu saves at once.
        if (ServiceLocator.GetGearSysController().IsOpenSaveWhenClose())
            GearNet.Instance().SaveNow();
    }

    public override void handleNotification(string type, object body) {
        switch (type) {
            case "top_menu_change":
                OnTopMenuChanged(body);
                break;

            case "UpdateKnightInfo": {
                UpdateKnightInfoPage();
                break;
          }
        }
    }


    void UpdateKnightInfoPage() {
        // If tab 1 is not a GearGeneralsInfoPanel, the "as" cast gives null and nothing is
        // refreshed.
        GearGeneralsInfoPanel infoPanel = tabControl.Items[1] as GearGeneralsInfoPanel;
        if (null != infoPanel) {
            infoPanel.UpdateKnightInfo();
        }
    }

    void OnTopMenuChanged(object body) {
        // Body is read as an array with the menu at index 0 and the operation string at index 2. A
        // body that is null or not such an array returns early.
        var objs = body as UnityScript.Lang.Array;
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(objs, null)) {
            return;
        }

        var menu = objs[0] as Menu;
        var operation = objs[2] as string;

        // Only pops matter here. Leaving ArmMenu triggers a full knight refresh, while leaving
        // GenExpBoostMenu refreshes only the base info.
        if (operation == "pop") {
            var infoPanel = tabControl.Items[1] as GearGeneralsInfoPanel;

            if (menu.menuName.Equals("ArmMenu")) {
                if (null != infoPanel) {
                    infoPanel.UpdateKnightInfo();
                }
            }
            else {
                if (menu.menuName.Equals("GenExpBoostMenu")) {
                    if (null != infoPanel) {
                        infoPanel.UpdateKnightBaseInfo();
                    }
                }
            }            
        }
    }
}
