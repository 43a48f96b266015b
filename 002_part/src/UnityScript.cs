/*
 * Builds the screens of a museum building and of city and plain selection. MuseumBuilding has
 * three tabs: building details, an artifact category list and events. When the menu is pushed, it
 * reads the building info and the starting tab, then requests inventory data. The inventory
 * callback, Resetting, is what allows event data to be fetched. Tab switches call the museum
 * service, and the callbacks fill the list or refresh the toolbar labels. A NavigatorController
 * stack keeps the category list at its root and pushes the artifact detail view on top of it.
 * SeriesEventListItem builds one SeriesSubListItem row per event phase, and a click on a row calls
 * back into the root item's SetEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Hashtable = System.Collections.Hashtable;
using fortress;

#pragma warning disable 809  //Disable warning: Obsolete member overrides non-obsolete member

/// <summary>
/// MuseumBuilding.
/// </summary>
[System.SerializableAttribute()]
public class MuseumBuilding : Menu, IEventHandler {
    
    public MenuHead menuHead;
    
    public MenuHead clone_menuHead;
    
    public ToolBar toolBar;
    
    /// <summary>
    /// Notification name that handleNotification compares against; when it matches, the pieces in
    /// the artifact detail view are refreshed.
    /// </summary>
    [System.NonSerialized]
    public static string NotifyRefreshPieces = "NOTIFY_REFRESH_PIECES";
    
    public StandardBuildingContent buildingContent;
    
    public Label lblTips;
    
    public Label lblComing;
    
    public EventDetail eventDetail;
    
    public ScrollList scrolllist;
    
    [UnityEngine.SerializeField()]
    private ArtifactDetailScrollView artifactDetailScrollView;
    
    [UnityEngine.SerializeField()]
    private ArtifactCategoryItem artifactCategoryItem;
    
    /// <summary>
    /// Current tab: 0 is details, 1 is artifacts, 2 is events. DrawItem, Update and indexChange all
    /// branch on it, and any other value draws and updates no tab content.
    /// </summary>
    private int selectedIndex;
    
    private Building.BuildingInfo buildInfo;
    
    /// <summary>
    /// Copied from buildInfo.typeId in OnPush and passed as the key to every museum service call
    /// (categories, events, event count).
    /// </summary>
    private int towerType;
    
    private bool showDetail;
    
    /// <summary>
    /// Navigation stack for the artifacts tab. scrolllist is pushed as the root in Init, and
    /// artifactDetailScrollView is pushed above it when an artifact is clicked.
    /// </summary>
    private NavigatorController controller;
    
    /// <summary>
    /// Its scrollAble flag is the only thing this class changes on it, through the "updateable"
    /// item action.
    /// </summary>
    public ScrollView delegateScrollView;
    
    /// <summary>
    /// Tab chosen when the menu is pushed; Resetting fetches events right away only when this is 2.
    /// </summary>
    private int startIndex;
    
    /// <summary>
    /// Set to false in OnPush and to true only when the inventory callback Resetting runs, so
    /// indexChange skips GetEvents until inventory data has arrived.
    /// </summary>
    private bool canGetEvent;
    
    public override INavigatorController getmyNavigator() {
        return this.controller;
    }
    
    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Init() {
        base.Init();
        // The header is cloned from the template instead of drawn directly; OnPopOver destroys
        // this clone and sets the field to null.
        this.menuHead = ((MenuHead)(UnityEngine.Object.Instantiate(this.clone_menuHead)));
        this.menuHead.Init();
        this.eventDetail.Init();
        this.toolBar.Init();
        // Toolbar selection changes come back through indexChange, which updates selectedIndex and
        // starts the data request for the new tab.
        this.toolBar.indexChangedFunc = new CompilerGenerated.IntCallable(this.indexChange);
        this.selectedIndex = 0;
        this.buildingContent.Init();
        this.lblTips.txt = fortress.Data.getArString("artifactCategory.c20400");
        this.lblComing.txt = fortress.Data.getArString("Museum.ArtifactComingSoon");
        // Making this menu the list's item delegate routes item clicks such as
        // "artifact_item_click" to handleItemAction.
        this.scrolllist.itemDelegate = this;
        this.scrolllist.Init(this.artifactCategoryItem);
        this.controller = new NavigatorController();
        this.controller.Init();
        // The category list becomes the stack root, which is where pop2Root returns in
        // artifactDelegate and OnPop.
        this.controller.push(this.scrolllist);
        this.artifactDetailScrollView.Init();
        // The detail view's back action pops the stack, which shows the category list again.
        this.artifactDetailScrollView.backFunction = new CompilerGenerated.VoidCallable(this.goBack);
    }
    
    /// <summary>
    /// Goes the back.
    /// </summary>
    public virtual void goBack() {
        this.controller.pop();
    }
    
    /// <summary>
    /// Draws the item.
    /// </summary>
    public override void DrawItem() {
        // Only one tab's content is drawn per frame; the artifacts tab draws whatever is on top of
        // the navigator stack.
        int tab = this.selectedIndex;
        if (tab == 0) {
            this.buildingContent.Draw();
        }
        else if (tab == 1) {
            this.controller.DrawItems();
        }
        else if (tab == 2) {
            this.eventDetail.Draw();
        }
    }
    
    /// <summary>
    /// Indexs the change.
    /// </summary>
    /// <param name='index'>
    /// Index.
    /// </param>
    private void indexChange(int index) {
        this.selectedIndex = index;
        // Gear exchange selections are cleared on every tab switch, including a switch to the
        // details tab, before the early return.
        GearExchangeMan.Instance().ClearAll();
        int tab = selectedIndex;
        if (tab == (0)) {
            return;
        }
        else if (tab == (1)) {
            // The category data arrives asynchronously in artifactDelegate, which replaces the
            // list data and returns the stack to its root.
            ServiceLocator.GetMuseum().GetArtifactCategory(towerType, new CompilerGenerated.ArrayCallable(this.artifactDelegate));
        }
        else if (tab == (2)) {
            // The event panel is hidden when the museum reports an event for this tower type and
            // shows its description otherwise. The fetch below can then refresh it.
            if (ServiceLocator.GetMuseum().HasEvent(towerType)) {
                this.eventDetail.hideSelf();
            }
            else {
                this.eventDetail.showDescription();
            }
            // Until Resetting has run, switching to the events tab changes only the panel
            // visibility and requests no event data.
            if (this.canGetEvent) {
                ServiceLocator.GetMuseum().GetEvents(this.towerType, new CompilerGenerated.VoidCallable(this.eventDetailDelegate));
            }
        }
    }
    
    /// <summary>
    /// Artifacts the delegate.
    /// </summary>
    /// <param name='arr'>
    /// Arr.
    /// </param>
    private void artifactDelegate(UnityScript.Lang.Array arr) {
        Debug.Log(RuntimeServices.op_Addition("===================", arr));
        this.scrolllist.SetData(arr);
        // Returning to the root makes the refreshed category list visible even if an artifact
        // detail view was open.
        this.controller.pop2Root();
    }
    
    /// <summary>
    /// Events the detail delegate.
    /// </summary>
    private void eventDetailDelegate() {
        // The third toolbar label gets the event count appended when events exist. For example,
        // with a count of 3 it becomes the localized events text followed by "(3)". Otherwise the
        // plain label is used.
        if (ServiceLocator.GetMuseum().HasEvent(this.towerType)) {
            this.toolBar.toolbarStrings = new string[] {
                    fortress.Data.getArString("Common.Details"), 
                    fortress.Data.getArString("Common.Artifacts"), 
                    RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Events"), "("), ServiceLocator.GetMuseum().getEventNum(this.towerType)), ")")};
        }
        else {
            this.toolBar.toolbarStrings = new string[] {
                    fortress.Data.getArString("Common.Details"), 
                    fortress.Data.getArString("Common.Artifacts"), 
                    fortress.Data.getArString("Common.Events")};
        }
        // The panel is told to display only after the labels are rebuilt, at the end of each event
        // fetch.
        this.eventDetail.setDisplay();
    }
    
    /// <summary>
    /// Draws the title.
    /// </summary>
    public override void DrawTitle() {
        this.menuHead.Draw();
        this.toolBar.Draw();
    }
    
    /// <summary>
    /// Fixeds the update.
    /// </summary>
    public override void FixedUpdate() {
        // The navigator's fixed update runs whatever tab is selected, unlike Update, which
        // forwards only to the active tab.
        this.controller.u_FixedUpdate();
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update() {
        // The toolbar and header update every frame, and then only the selected tab's content is
        // updated.
        this.toolBar.Update();
        this.menuHead.Update();
        int tab = selectedIndex;
        if (tab == (0)) {
            this.buildingContent.Update();
        }
        else if (tab == (1)) {
            this.controller.u_Update();
        }
        else if (tab == (2)) {
            this.eventDetail.Update();
        }
    }
    
    /// <summary>
    /// Raises the pop event.
    /// </summary>
    public override void OnPop() {
        base.OnPop();
        // When the menu is popped, any artifact detail view left on the stack is dropped so the
        // list is the root next time.
        if (this.controller.uiNumbers > 0) {
            this.controller.pop2Root();
        }
    }
    
    /// <summary>
    /// Pushs the sub menu.
    /// </summary>
    /// <param name='_data'>
    /// _data.
    /// </param>
    public virtual void pushSubMenu(object _data) {
        // Data is set before the push, so the detail view already holds the clicked artifact when
        // it becomes the top of the stack.
        this.artifactDetailScrollView.SetData(_data);
        this.controller.push(this.artifactDetailScrollView);
    }
    
    /// <summary>
    /// Pops the sub menu.
    /// </summary>
    public virtual void popSubMenu() {
        this.controller.pop();
    }
    
    /// <summary>
    /// Raises the pop over event.
    /// </summary>
    public override void OnPopOver() {
        // Releases everything the menu built: tab content, the navigator stack, the list, the
        // cloned header (the field is set to null) and the detail view's data. Gear exchange
        // selections are cleared as well.
        this.buildingContent.Clear();
        this.eventDetail.Clear();
        this.controller.clear();
        this.scrolllist.Clear();
        UIObject.TryDestroy(this.menuHead);
        this.menuHead = null;
        this.artifactDetailScrollView.OnClear();
        GearExchangeMan.Instance().ClearAll();
    }
    
    
    /// <summary>
    /// Raises the push event.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void OnPush(object param) {
        // param must be a HashObject. It can have two shapes: a "buildingInfo" entry with an
        // optional "tabIndex" (0 when absent), or a "toolbarIndex" with an "infor" entry, a shape
        // that also hides the event panel.
        HashObject p = ((HashObject)(param as HashObject));
        if (!RuntimeServices.EqualityOperator((p["buildingInfo"] as HashObject), null) && (p["buildingInfo"].Value is Building.BuildingInfo)) {
            this.buildInfo = ((Building.BuildingInfo)(p["buildingInfo"].Value as Building.BuildingInfo));
            this.startIndex = ((RuntimeServices.EqualityOperator(p["tabIndex"], null) ? 0 : fortress.Global.INT32(p["tabIndex"].Value)));
        }
        else {
            this.startIndex = fortress.Global.INT32(p["toolbarIndex"].Value);
            this.buildInfo = ((Building.BuildingInfo)(p["infor"].Value as Building.BuildingInfo));
            this.eventDetail.SetVisible(false);
        }
        // Event fetching stays blocked until the inventory request below completes and Resetting
        // runs.
        this.canGetEvent = false;
        // The base menu receives the extracted building info rather than the raw parameter table.
        base.OnPush(this.buildInfo);
        // The header is 150 tall, and the details content starts right below it. DrawBackground
        // places frameTop at y 146, so it overlaps the header's bottom by 4.
        this.menuHead.rect.height = 150;
        this.buildingContent.rect.y = this.menuHead.rect.height;
        // The toolbar highlight and selectedIndex are both set to the starting tab, so the first
        // frame draws that tab's content.
        this.toolBar.selectedIndex = this.startIndex;
        this.selectedIndex = this.startIndex;
        this.buildingContent.UpdateData(this.buildInfo);
        // The building's type and current level are looked up to get the level and prestige values
        // shown in the header title.
        HashObject tempTbl = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildInfo.typeId, this.buildInfo.curLevel);
        this.menuHead.setTitle(this.buildInfo.buildName, RuntimeServices.UnboxInt32(tempTbl["level"].Value), RuntimeServices.UnboxInt32(tempTbl["prestige"].Value));
        this.towerType = this.buildInfo.typeId;
        // The inventory is requested first; its completion runs Resetting, which enables event
        // fetching and loads events when the menu opens on tab 2.
        MyItems.instance().getInventoryData(new CompilerGenerated.VoidCallable(this.Resetting));
        // Same label choice as eventDetailDelegate: the events label shows the count only when the
        // museum reports an event for this tower.
        if (ServiceLocator.GetMuseum().HasEvent(towerType)) {
            this.toolBar.toolbarStrings = new string[] {
                    fortress.Data.getArString("Common.Details"), 
                    fortress.Data.getArString("Common.Artifacts"), 
                    RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Events"), "("), ServiceLocator.GetMuseum().getEventNum(this.towerType)), ")")};
        }
        else {
            this.toolBar.toolbarStrings = new string[] {
                    Data.getArString("Common.Details"), 
                    Data.getArString("Common.Artifacts"), 
                    Data.getArString("Common.Events")};
        }
    }
    
    /// <summary>
    /// Resetting this instance.
    /// </summary>
    private void Resetting() {
        this.canGetEvent = true;
        // If the menu opened on the events tab, events are fetched here, because indexChange ran
        // before canGetEvent became true or did not run at all.
        if (startIndex == 2) {
            ServiceLocator.GetMuseum().GetEvents(this.towerType, new CompilerGenerated.VoidCallable(this.eventDetailDelegate));
        }
    }
    
    /// <summary>
    /// Draws the background.
    /// </summary>
    public override void DrawBackground() {
        base.DrawBackground();
        // The top frame is drawn only when it has a sprite, at y 146 with its own width and height
        // kept.
        if ((this.frameTop.spt != null)) {
            this.frameTop.rect = new Rect(0, 146, this.frameTop.rect.width, this.frameTop.rect.height);
            this.frameTop.Draw(true);
        }
    }
    
    /// <summary>
    /// Updates the data.
    /// </summary>
    public override void UpdateData() {
        // Reloads this building's current info by slot and type and passes it to the overload,
        // which refreshes the content and the header.
        this.UpdateData(Building.instance().buildingInfo(this.buildInfo.slotId, this.buildInfo.typeId));
    }
    
    /// <summary>
    /// Updates the data.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public virtual void UpdateData(object param) {
        // The parameter is coerced to BuildingInfo for the header, and the original object is
        // passed on to the content.
        this.buildInfo = ((Building.BuildingInfo)(RuntimeServices.Coerce(param, typeof(Building.BuildingInfo))));
        this.buildingContent.UpdateData(param);
        HashObject tempTbl = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildInfo.typeId, this.buildInfo.curLevel);
        this.menuHead.setTitle(this.buildInfo.buildName, RuntimeServices.UnboxInt32(tempTbl["level"].Value), RuntimeServices.UnboxInt32(tempTbl["prestige"].Value));
    }
    
    /// <summary>
    /// Handles the notification.
    /// </summary>
    /// <param name='type'>
    /// Type.
    /// </param>
    /// <param name='body'>
    /// Body.
    /// </param>
    public override void handleNotification(string type, object body) {
        string notification = type;
        // "previous_progress_complete" is ignored on purpose; a finished build goes to
        // handleComplete and the refresh notification reloads the artifact pieces.
        if (notification == ("previous_progress_complete")) {
            return;
        }
        else if (notification == ("building_progress_complete")) {
            handleComplete((body as BuildingQueueMgr.QueueElement));
        }
        else if (notification == (NotifyRefreshPieces)) {
            this.handleRefreshPieces();
        }
    }
    
    /// <summary>
    /// Handles the refresh pieces.
    /// </summary>
    public virtual void handleRefreshPieces() {
        this.artifactDetailScrollView.RefreshAllPieces();
    }
    
    /// <summary>
    /// Handles the item action.
    /// </summary>
    /// <param name='action'>
    /// Action.
    /// </param>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void handleItemAction(string action, object param) {
        string itemAction = action;
        // An artifact click opens its detail view, "PreviewGear" pushes the gear preview menu with
        // the same parameter, and "updateable" toggles scrolling.
        if (itemAction == ("artifact_item_click")) {
            this.pushSubMenu(param);
        }
        else if (itemAction == ("PreviewGear")) {
            MenuMgr.getInstance().PushMenu("GearPreviewMenu", param, "trans_pop");
        }
        else if (itemAction == ("updateable")) {
            System.Collections.Hashtable table = param as System.Collections.Hashtable;
            bool enable;
            // The table's "updateable" value is read as an integer: 0 turns scrolling off, and any
            // other value turns it on.
            if (fortress.Global.INT32(table["updateable"]) == 0) {
                enable = false;
            }
            else {
                enable = true;
            }
            delegateScrollView.scrollAble = enable;
        }
    }
    
    /// <summary>
    /// Handles the complete.
    /// </summary>
    /// <param name='qItem'>
    /// Q item.
    /// </param>
    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem) {
        // Nothing happens if no building is loaded or the queue element is null.
        if (RuntimeServices.EqualityOperator(null, this.buildInfo) || RuntimeServices.EqualityOperator(null, qItem)) {
            return;
        }
        // A completed queue item with level 0 in this building's slot closes the menu. Any other
        // completion reloads the building info and refreshes the display.
        if ((qItem.level == 0 && qItem.slotId == this.buildInfo.slotId)) {
            this.close();
        }
        else {
            UpdateData(Building.instance().buildingInfo(this.buildInfo.slotId, this.buildInfo.typeId));
        }
    }
}

/// <summary>
/// Piece item detail.
/// </summary>
[System.SerializableAttribute()]
public class PieceItemDetail : UIObject {
    
    public SimpleLabel lblOwn;
    
    public ItemPic lblIcon;
    
    public SimpleLabel lblDes;
    
    public SimpleLabel lblName;
    
    public Label iconState;
    
    public Button btnSelect;
    
    public Label labelArmName;
    
    public Label labelSeparator;
    
    public Texture2D satisfied;
    
    public Texture2D unsatisfied;
    
    /// <summary>
    /// The piece shown in this row; its own, need, id and name drive the icon, the counts and the
    /// labels.
    /// </summary>
    private Piece data;
    
    /// <summary>
    /// Non-null only when the piece id is a gear. It switches Draw to the gear layout (select
    /// button, arm name, tinted text) instead of name and description.
    /// </summary>
    private Arm arm;
    
    private bool isShowSeparator;
    
    public IEventHandler handlerDelegate;
    
    public Label texLabel;
    
    /// <summary>
    /// Tint for texLabel in the gear layout, taken from the arm's rarity in SetData.
    /// </summary>
    private Color rareColor;
    
    public Color colorOwn = new Color((0.26666668f), (0.15686275f), (0.07450981f), (1.0f));
    
    /// <summary>
    /// Prefix of the localization key for the description; SetStyle switches it, and it takes
    /// effect on the next SetData.
    /// </summary>
    private string strKey = "itemDesc";
    
    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Init() {
        base.Init();
        this.iconState.Init();
        this.lblOwn.Init();
        this.lblIcon.Init();
        this.lblDes.Init();
        this.lblName.Init();
        this.labelSeparator.Init();
        this.arm = null;
        if ((bool)(UnityEngine.Object)this.labelArmName) this.labelArmName.Init();
        // Each row is 580 by 120 and keeps its current y. Rows stay hidden until SetData receives
        // a value.
        this.rect = new Rect(0, this.rect.y, 580, 120);
        this.visible = false;
        this.lblIcon.rect.width = 90;
        this.lblIcon.rect.height = 90;
        this.satisfied = ((Texture2D)(TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_satisfactory")));
        this.unsatisfied = ((Texture2D)(TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_unsatisfactory")));
        if ((UnityEngine.Object)this.btnSelect != (UnityEngine.Object)null) {
            this.btnSelect.txt = fortress.Data.getArString("Common.Select");
            // The select action refuses with a notice when fewer pieces are owned than needed.
            // Otherwise it sends "SelectGearsToExchange" with the piece to handlerDelegate, which
            // must be assigned by then.
            this.btnSelect.OnClick = new CompilerGenerated.VoidCallable(() => {
if (data.own < data.need)
{
MenuMgr.getInstance().PushMessage(fortress.Data.getArString("GearExchange.NoticeNoGear"));
return;}
handlerDelegate.handleItemAction("SelectGearsToExchange", data);}

);
        }
    }
    
    /// <summary>
    /// Draw this instance.
    /// </summary>
    public override int Draw() {
        GUI.BeginGroup(this.rect);
        this.lblOwn.Draw();
        this.lblIcon.Draw();
        // A gear piece shows the select button, arm name and rarity-tinted text; any other piece
        // shows its name and description.
        if (!RuntimeServices.EqualityOperator(this.arm, null)) {
            if ((UnityEngine.Object)this.btnSelect != (UnityEngine.Object)null) this.btnSelect.Draw();
            if ((UnityEngine.Object)this.labelArmName != (UnityEngine.Object)null) this.labelArmName.Draw();
            // GUI.color is global state, so it is reset to white right after the tinted label to
            // keep later controls untinted.
            GUI.color = this.rareColor;
            this.texLabel.Draw();
            GUI.color = UnityEngine.Color.white;
        }
        else {
            this.lblName.Draw();
            this.lblDes.Draw();
        }
        this.iconState.Draw();
        this.labelSeparator.Draw();
        GUI.EndGroup();
        return 0;
    }
    
    /// <summary>
    /// Sets the style.
    /// </summary>
    /// <param name='isPop'>
    /// Is pop.
    /// </param>
    public virtual void SetStyle(bool isPop) {
        if (isPop) {
            this.strKey = "itemDesc2";
        }
        else {
            this.strKey = "itemDesc";
        }
    }
    
    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public virtual void SetData(object param) {
        // A value that converts to false hides the row and leaves the previous data in place.
        if (RuntimeServices.ToBool(param)) {
            this.visible = true;
            this.data = ((Piece)(param as Piece));
            this.arm = null;
            // For gears, the check mark appears only when at least need gears are selected for
            // exchange, and otherwise no icon is shown. Other pieces compare own with need, so own
            // 2 and need 3 show the unsatisfied icon.
            if (GearGDSCS.IsGear(data.id)) {
                this.arm = GearDataFactory.CreateArm(data.id);
                this.labelArmName.txt = GearManager.Instance().GetArmName(arm).ToString();
                // The button style signals whether the exchange can proceed; the click handler in
                // Init checks the same own < need condition.
                if (data.own < data.need) btnSelect.changeToNoEdgeGreyOnly();
                else btnSelect.changeToNoEdgeBlueOnly();
                if (GearExchangeMan.Instance().GetSelectedGears(data.id).Count >= data.need){
                    this.iconState.mystyle.normal.background = satisfied;
                }else{
                    this.iconState.mystyle.normal.background = null;
                }
                rareColor = GearManagerCommon.GetRareColor(arm.Rare);
            }
            else if (data.own >= data.need) {
                this.iconState.mystyle.normal.background = satisfied;
            }
            else {
                this.iconState.mystyle.normal.background = unsatisfied;
            }
            this.lblIcon.SetId(data.id);
            // When short, the owned count gets its own color and the label and need use colorOwn.
            // For example, own 2 and need 3 render as "Owned:2/3" with the 2 highlighted. Format
            // argument 3 is the hex form of colorOwn.
            if (data.own < data.need) this.lblOwn.txt = string.Format("<color=#{3}>{0}:</color><color=#d54457ff>{1}</color><color=#{3}>/{2}</color>", Data.getArString("Common.Owned"), data.own, data.need, Global.ColorToHex(colorOwn));
            else this.lblOwn.txt = string.Format("<color=#{3}>{0}:{1}/{2}</color>", Data.getArString("Common.Owned"), data.own, data.need, Global.ColorToHex(colorOwn)); 
            this.lblName.txt = data.name;
            // The description key is strKey, ".i" and the id, so the default style with id 100
            // looks up "itemDesc.i100".
            this.lblDes.txt = fortress.Data.getArString(RuntimeServices.op_Addition(RuntimeServices.op_Addition(strKey, ".i"), data.id));
        }
        else {
            this.visible = false;
        }
    }
    
    /// <summary>
    /// Sets the show separator.
    /// </summary>
    /// <param name='show'>
    /// If set to <c>true</c> show.
    /// </param>
    public virtual void SetShowSeparator(bool show) {
        this.labelSeparator.visible = show;
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update() {
    }
}
/// <summary>
/// Shows a series of phased events as one list row: a sub-row per phase, the detail panel of the
/// selected phase inserted among them, then the requirements, the reward and the claim controls.
/// </summary>
[System.SerializableAttribute()]
public class SeriesEventListItem : EventListItem {
    
    public Label titleBanner;
    
    public Label warning;
    
    public ScrollView scrollView;
    
    public ComposedUIObj componentSeries;
    
    public SeriesSubListItem cloneListItem;
    
    /// <summary>
    /// Highest phase number that can be claimed. SetSubListItem starts it at 1 and adds one for
    /// each non-final phase whose unlock requirement is met; resetRowData raises it after a claim.
    /// </summary>
    public int lastUnlock;
    
    public int rightX;
    
    public int gearPadding;
    
    /// <summary>
    /// Phase number currently shown. It also serves as the insert index of the detail panel in
    /// componentSeries: with sub-rows for phases 1 to 3 and curIndex 2, the panel lands after the
    /// phase 2 row.
    /// </summary>
    private int curIndex;
    
    private int eventCount;
    
    /// <summary>
    /// Makes the first SetEvent insert the detail panel even when the phase equals curIndex,
    /// because no panel exists yet at that point.
    /// </summary>
    private bool bInit = true;
    
    /// <summary>
    /// EventEntity objects of every phase; index 0 supplies the row's name and end time, and index
    /// phase-2 is the previous phase in SetClaimContent.
    /// </summary>
    private UnityScript.Lang.Array series = new UnityScript.Lang.Array();
    
    private UnityScript.Lang.Array subList = new UnityScript.Lang.Array();
    
    /// <summary>
    /// Sets the row data.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void SetRowData(object param) {
        // A null parameter leaves the row unchanged, and nothing is built when the first entry of
        // the series is null.
        if (RuntimeServices.EqualityOperator(param, null)) {
            return;
        }
        this.series = ((UnityScript.Lang.Array)(param as UnityScript.Lang.Array));
        EventEntity _q = null;
        if (!RuntimeServices.EqualityOperator(this.series[0], null)) {
            _q = ((EventEntity)(series[0] as EventEntity));
            this.eventName.txt = RuntimeServices.op_Addition(_q.eventName, string.Empty);
            this.endTime = _q.endTime;
            base.UpdateTimer();
            this.eventCount = this.series.length;
            // curIndex is reset to 1 before the sub-rows are rebuilt, so SetEvent compares the
            // first entity's phase against 1 to decide whether to insert or move the panel.
            this.curIndex = 1;
            this.SetSubListItem();
            this.SetEvent(_q);
        }
    }
    
    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Init() {
        base.Init();
        this.titleBanner.Init();
        this.warning.Init();
        // The title group draws the banner, event name and timer, and the piece group draws the
        // divider, requirement text and piece list, in that order.
        this.componentTitle.component = new Label[] {
            this.titleBanner, 
            this.eventName, 
            this.timeTitle};
        this.componentPiece.component = new UIObject[] {
            this.lineDec, 
            this.requirementLabel, 
            this.component};
    }
    
    /// <summary>
    /// Sets the content.
    /// </summary>
    private void SetContent() {
        this.arm = null;
        // When the event needs a gear exchange, Draw hides the slider and count and centers the
        // claim button.
        this.needExchangeGear = GearExchangeMan.IsEventNeedExchangeGear(this.data);
        if (GearGDSCS.IsGear(this.data.itemId)) {
            this.arm = GearDataFactory.CreateArm(data.itemId);
        }
        // Any exception from inserting or laying out the panel is discarded, so the row keeps
        // whatever was added before it.
        try {
            if (!RuntimeServices.EqualityOperator(this.arm, null)) {
                this.gearInfoPanel.SetArm(this.arm, data.itemNum);
                this.gearInfoPanel.SetShowBg(false);
                this.componentSeries.addUIObjectAt(this.gearInfoPanel, curIndex);
                this.componentSeries.AutoLayout();
                // The extra padding is applied after AutoLayout; applied before, it would be
                // overwritten by the layout.
                this.gearInfoPanel.rect.y = (this.gearInfoPanel.rect.y + this.gearPadding);
            }
            else {
                this.componentSeries.addUIObjectAt(this.componentEvent, curIndex);
                this.componentSeries.AutoLayout();
            }
        }
        catch {
        }
    }
    
    /// <summary>
    /// Sets the pieces.
    /// </summary>
    private void SetPieces() {
        // The piece list is rebuilt from scratch on every SetEvent: one new instance per piece,
        // each reporting actions back to this row.
        this.component.clearUIObject();
        EventPieceItem item = null;
        for (int i = 0; i < data.pieces.length; i++) {
            item = ((EventPieceItem)(UnityEngine.Object.Instantiate(this.pieceObj)));
            item.Init();
            item.setData(this.data.pieces[i]);
            item.handlerDelegate = this;
            this.component.addUIObject(item);
        }
        this.component.AutoLayout();
        this.requirementLabel.txt = fortress.Data.getArString("Museum.requirement");
    }
    
    /// <summary>
    /// Sets the layout.
    /// </summary>
    private void SetLayout() {
        // Stacks the parts vertically from the series block down. With series y 100 and height
        // 300, the pieces start at 400. The slider sits 10 below them, the count 3 below and the
        // claim button right at their bottom edge.
        this.componentPiece.rect.y = this.componentSeries.rect.y + this.componentSeries.rect.height;
        this.componentPiece.rect.height = (this.component.rect.height + this.component.rect.y);
        this.slider.rect.y = (this.componentPiece.rect.y + this.componentPiece.rect.height + 10);
        this.changeCnt.rect.y = this.componentPiece.rect.y + this.componentPiece.rect.height + 3;
        this.claimBtn.rect.y = this.componentPiece.rect.y + this.componentPiece.rect.height;
        this.msg.rect.y = this.claimBtn.rect.y + this.claimBtn.rect.height + 5;
        this.warning.rect.y = this.claimBtn.rect.y;
        // The row's height ends 50 below the claim button, and the background is sized to match.
        this.rect.height = (this.claimBtn.rect.y + this.claimBtn.rect.height + 50);
        this.bg.rect.height = this.rect.height;
        this.titleBg.rect = this.bg.rect;
        this.titleBg.rect.y = this.componentPiece.rect.y;
        this.titleBg.rect.height = (this.bg.rect.height - (this.titleBg.rect.y - this.bg.rect.height));
    }
    
    /// <summary>
    /// Sets the reward content.
    /// </summary>
    private void SetRewardContent() {
        // Name and description keys are built as "itemName.i" or "itemDesc.i" plus the reward item
        // id.
        this.itemPic.SetId(data.itemId);
        this.itemDes.txt = fortress.Data.getArString((RuntimeServices.op_Addition(RuntimeServices.op_Addition("itemDesc.", "i"), data.itemId) as string));
        this.itemName.txt = fortress.Data.getArString((RuntimeServices.op_Addition(RuntimeServices.op_Addition("itemName.", "i"), data.itemId) as string));
        // The name label is sized to its measured text, so the reward count starts 10 to the right
        // of the name's actual end.
        Vector2 nameSize = this.itemName.mystyle.CalcSize(new GUIContent(this.itemName.txt));
        this.itemName.rect.width = nameSize.x;
        this.itemRewardNum.rect.x = this.itemName.rect.x + this.itemName.rect.width + 10;
        this.itemRewardNum.txt = RuntimeServices.op_Addition("x", data.itemNum);
        this.UpdateStatusIcon();
    }
    
    /// <summary>
    /// Sets the event.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public virtual void SetEvent(object param) {
        if (RuntimeServices.EqualityOperator(param, null)) {
            return;
        }
        this.data = ((EventEntity)(param as EventEntity));
        this.eventId = data.id;
        // On a phase change, the panel is removed from the old index and reinserted at the new
        // phase's index. Otherwise only the first call inserts it.
        if (curIndex != data.seriesPhase) {
            this.componentSeries.removeUIObjectAt(curIndex);
            this.curIndex = data.seriesPhase;
            this.SetContent();
        }
        else if (this.bInit) {
            this.bInit = false;
            this.SetContent();
        }
        this.SetPieces();
        this.SetLayout();
        this.SetRewardContent();
        // The event counts as over once its end time is not after the current game time.
        if (this.endTime > GameMain.unixtime()) {
            this.isEventOver = false;
        }
        else {
            this.isEventOver = true;
        }
        this.UpdateBtnClaim();
        this.SetClaimContent();
        this.ResetButton();
        // The enclosing scroll view is laid out again only after bInit has been cleared by a first
        // insertion through the bInit branch.
        if (!this.bInit) {
            scrollView.AutoLayout();
        }
    }
    
    /// <summary>
    /// Sets the claim content.
    /// </summary>
    private void SetClaimContent() {
        // A locked phase shows how many more exchanges the previous phase needs. For phase 3,
        // series[1] is phase 2; with requirement 10 and 4 done, the warning shows 6.
        if (data.seriesPhase > this.lastUnlock) {
            EventEntity previousPhase = series[(data.seriesPhase - 2)] as EventEntity;
            int lockNum = previousPhase.seriesUnlockReq - previousPhase.changedQuantity;
            this.warning.txt = string.Format(fortress.Data.getArString("Museum.Lock"), lockNum);
        }
        else {
            this.claimBtn.OnClick = new CompilerGenerated.ObjectCallable(this.handleClick);
            this.claimBtn.txt = fortress.Data.getArString("fortuna_gamble.win_claimButton");
            // The remaining count is the limit minus the exchanges already made; a result of 0 is
            // shown as a colored "0" instead of a plain number.
            this.msg.txt = string.Format(fortress.Data.getArString("SageTower.AvailableExchangeTimes"), (data.limitQuantity - data.changedQuantity == 0) ? ("<color=#FF0000>0</color>") : (object)(data.limitQuantity - data.changedQuantity));
            // The slider maximum is the smaller of CanClaimTimes and maxLimit. The minimum and
            // starting value are defValue, or 0 when nothing can be claimed.
            this.maxChange = ((data.CanClaimTimes() < maxLimit) ? (data.CanClaimTimes()) : (maxLimit));
            this.slider.Init(maxChange);
            this.slider.SetMinValue(((int)maxChange != 0) ? (defValue) : (0));
            this.slider.SetCurValue(((int)maxChange != 0) ? (defValue) : (0));
            this.changeCnt.txt = (((int)maxChange != 0) ? (RuntimeServices.op_Addition("", this.defValue) as string) : ("0"));
        }
    }
    
    /// <summary>
    /// Resets the row data.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void resetRowData(object param) {
        // After a claim on the last unlocked phase, meeting its requirement (except on the final
        // phase) unlocks the next one. subList is zero-based, so subList[lastUnlock] is the next
        // phase's row.
        base.resetRowData(param);
        this.data = ((EventEntity)(param as EventEntity));
        if (data.seriesPhase == lastUnlock) {
            if ((data.changedQuantity >= data.seriesUnlockReq && data.seriesPhase != eventCount)) {
                ((SeriesSubListItem)(subList[lastUnlock])).lockIcon.SetVisible(false);
                lastUnlock += 1;
                ErrorMgr.instance().PushError("", fortress.Data.getArString("Museum.Unlock"));
            }
        }
    }
    
    /// <summary>
    /// Sets the sub list item.
    /// </summary>
    public virtual void SetSubListItem() {
        // Rebuilds the phase rows and recomputes lastUnlock from the data. For example, with 3
        // phases and only phase 1 meeting its requirement, lastUnlock ends at 2.
        this.componentSeries.clearUIObject();
        this.lastUnlock = 1;
        this.subList = new UnityScript.Lang.Array();
        EventEntity phaseEvent;
        SeriesSubListItem sub;
        foreach (object entry in this.series) {
            object element = entry;
            if (!((element is EventEntity))) {
                element = RuntimeServices.Coerce(element, typeof(EventEntity));
            }
            phaseEvent = ((EventEntity)(element));
            // The final phase never adds to lastUnlock, so the value stays at most the number of
            // phases.
            if ((phaseEvent.changedQuantity >= phaseEvent.seriesUnlockReq && phaseEvent.seriesPhase != this.eventCount)) {
                this.lastUnlock += 1;
            }
            sub = ((SeriesSubListItem)(UnityEngine.Object.Instantiate(this.cloneListItem)));
            // The phase count and root are assigned before SetData, because SetData reads both:
            // for the title and for the lock check against lastUnlock.
            sub.eventCount = this.eventCount;
            sub.rootItem = this;
            sub.SetData(phaseEvent);
            componentSeries.addUIObject(sub);
            subList.Push(sub);
        }
    }
    
    /// <summary>
    /// Resets the button.
    /// </summary>
    private void ResetButton() {

        for(int i = 0; i < subList.length; i++)
        {
            // Only the current phase's row, at zero-based index curIndex-1, hides its select
            // button, since that phase is already shown.
            if(i == curIndex-1)
                ((SeriesSubListItem)subList[i]).btnSelect.SetVisible(false);
            else
                ((SeriesSubListItem)subList[i]).btnSelect.SetVisible(true);
        }
    }
    
    /// <summary>
    /// Draw this instance.
    /// </summary>
    public override int Draw() {
        GUI.BeginGroup(this.rect);
        this.bg.Draw();
        this.titleBg.Draw();
        this.componentTitle.Draw();
        this.componentSeries.Draw();
        this.componentPiece.Draw();
        // Claim controls are drawn only for unlocked phases, and locked phases show the warning
        // text instead.
        if (this.lastUnlock >= data.seriesPhase) {
            if (!this.needExchangeGear) {
                this.slider.Draw();
                this.changeCnt.Draw();
                this.claimBtn.rect.x = this.rightX;
            }
            else this.claimBtn.rect.x = this.centerX;
            this.claimBtn.Draw();
            this.msg.Draw();
        }
        else this.warning.Draw();
        GUI.EndGroup();
        return 0;
    }
    
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    public override void OnDestroy() {
        // Removes the phase rows and the panel from the series group when this row is destroyed.
        this.componentSeries.clearUIObject();
    }
}

/// <summary>
/// One phase row in a series event, showing the phase number image, the name with position, the
/// limit and a lock icon, plus a select button that switches the parent row to this phase.
/// </summary>
[System.SerializableAttribute()]
public class SeriesSubListItem : ListItem {
    
    public Label bg;
    
    public Label num;
    
    public Label lockIcon;
    
    public Label eventName;
    
    public Label limitDes;
    
    public SeriesEventListItem rootItem;
    
    public int eventCount;
    
    private EventEntity data;
    
    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public virtual void SetData(object param) {
        if (RuntimeServices.EqualityOperator(param, null)) {
            return;
        }
        this.data = ((EventEntity)(param as EventEntity));
        // The name is followed by the series size and phase, for example " (3-2)" for phase 2 of
        // 3.
        this.eventName.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(data.eventName, " ("), eventCount), "-"), data.seriesPhase), ")");
        this.limitDes.txt = (RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("( ", fortress.Data.getArString("Museum.EventLimit")), ": "), data.limitQuantity), " )") as string);
        // The number image is loaded from a path ending in "p" plus the phase number.
        this.num.mystyle.normal.background = ((Texture2D)(TextureMgr.instance().LoadTexture(RuntimeServices.op_Addition("Textures/UI/Characters/p", data.seriesPhase))));
        // The button carries this phase's entity, so a click passes it to the parent's SetEvent.
        this.btnSelect.OnClick = new CompilerGenerated.ObjectCallable(this.handleClick);
        this.btnSelect.clickParam = this.data;
        // The lock is only ever hidden here, for phases up to the parent's lastUnlock; later
        // unlocks are hidden by resetRowData.
        if (data.seriesPhase <= this.rootItem.lastUnlock) 
            lockIcon.SetVisible(false);
    }
    
    /// <summary>
    /// Handles the click.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    private void handleClick(object param) {
        // Clicks do nothing when no parent row is set.
        if ((UnityEngine.Object)rootItem != (UnityEngine.Object)null)
            rootItem.SetEvent(param);
    }
    
    /// <summary>
    /// Draw this instance.
    /// </summary>
    public override int Draw() {
        GUI.BeginGroup(this.rect);
        this.bg.Draw();
        this.btnSelect.Draw();
        this.num.Draw();
        this.lockIcon.Draw();
        this.eventName.Draw();
        this.limitDes.Draw();
        GUI.EndGroup();
        return 0;
    }
}

/// <summary>
/// Submenu listing tiles that belong to the player's cities, for choosing a plain when adding a
/// city.
/// </summary>
[System.SerializableAttribute()]
public class ChoosePlain : SubMenu {
    
    public ScrollList scrollList;
    
    public PlainItem plain;
    
    public Label line;
    
    /// <summary>
    /// Init the specified parent.
    /// </summary>
    /// <param name='parent'>
    /// Parent.
    /// </param>
    public override void Init(ComposedMenu parent) {
        base.Init(parent);
        this.scrollList.Init(this.plain);
        this.title.txt = fortress.Data.getArString("PlayerInfo.AddCityPopSelectPlain");
    }
    
    /// <summary>
    /// Raises the push event.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void OnPush(object param) {
        // The seed's city entries are walked in index order; the first field of each entry is read
        // as the city id.
        Hashtable requirment = null;
        UnityScript.Lang.Array data = new UnityScript.Lang.Array();
        int cityId = GameMain.instance().getCurCityId();
        HashObject seed = GameMain.instance().getSeed();
        HashObject p = ((HashObject)(seed["cities"]));
        for (int i = 0; i < p.Table.Count; i++) {
            // Missing city entries and cities with no wilderness data are skipped.
            if ((p[(fortress.Global.ap + i)]) != null) {
                cityId = fortress.Global.INT32(p[(fortress.Global.ap + i)][(fortress.Global.ap + 0)]);
                HashObject ctyData = ((HashObject)(seed["wilderness"][("city" + cityId)]));
                if ((ctyData) != null) {
                    HashObject city_ = null;
                    int plainType = 0;
                    bool mark = false;
                    foreach (System.Collections.DictionaryEntry entry in ctyData.Table) {
                        city_ = ((HashObject)(entry.Value as HashObject));
                        plainType = fortress.Global.INT32(city_["tileType"]);
                        // Only tiles whose tileType equals 50 are kept.
                        if (plainType != 50) {
                            continue;
                        }
                        mark = true;
                        // Each kept tile becomes a table with id, type, coordinates and level,
                        // which the list items read.
                        requirment = new Hashtable() {
                            {
                                "id", 
                                city_["tileId"].Value
                            }, {
                                "type", 
                                plainType
                            }, {
                                "xCoor", 
                                city_["xCoord"].Value
                            }, {
                                "yCoor", 
                                city_["yCoord"].Value
                            }, {
                                "level", 
                                city_["tileLevel"].Value
                            }};
                        data.push(requirment);
                    }
                    // data keeps growing across cities, and the list is cleared, refilled with all
                    // tiles collected so far and scrolled back after each city.
                    scrollList.Clear();
                    scrollList.SetData(data);
                    scrollList.ResetPos();
                }
            }
        }
    }
    
    /// <summary>
    /// Draws the item.
    /// </summary>
    public override void DrawItem() {
        this.line.Draw();
        this.scrollList.Draw();
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update() {
        this.scrollList.Update();
    }
    
    /// <summary>
    /// Clear this instance.
    /// </summary>
    public override void Clear() {
        this.scrollList.Clear();
    }
}

[System.SerializableAttribute()]
public class Cities : PopMenu {
    
    public ScrollList cityList;
    
    public NewcityItem cityItem;
    
    public Label titleLine;
    
    /// <summary>
    /// Time value set to the Unix time when the popup is pushed and advanced by the frame time in
    /// every Update.
    /// </summary>
    public double flashtimeBase = 0;
    
    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Init() {
        base.Init();
        this.cityList.Init(this.cityItem);
        this.title.txt = fortress.Data.getArString("AdditionalCity.AddCityPopupTitle");
        // The close button pops the current menu.
        this.btnClose.OnClick = new CompilerGenerated.VoidCallable(() => MenuMgr.instance.PopMenu(""));
    }
    
    /// <summary>
    /// Sets the city list.
    /// </summary>
    /// <param name='data'>
    /// Data.
    /// </param>
    public virtual void SetCityList(UnityScript.Lang.Array data) {
        this.cityList.SetData(data);
    }
    
    /// <summary>
    /// Raises the push event.
    /// </summary>
    /// <param name='param'>
    /// Parameter.
    /// </param>
    public override void OnPush(object param) {
        this.flashtimeBase = System.Convert.ToDouble(GameMain.unixtime());
        // New-city requirements are checked before the city list is read and shown.
        CityQueue.instance().CheckNewCtiyRequirement();
        this.cityList.SetData(CityQueue.instance().Cities);
    }
    
    /// <summary>
    /// Raises the pop over event.
    /// </summary>
    public override void OnPopOver() {
        this.cityList.Clear();
    }
    
    /// <summary>
    /// Sets the city list data.
    /// </summary>
    /// <param name='data'>
    /// Data.
    /// </param>
    public virtual void SetCityListData(UnityScript.Lang.Array data) {
        this.cityList.SetData(data);
    }
    
    /// <summary>
    /// Draws the item.
    /// </summary>
    public override void DrawItem() {
        this.titleLine.Draw();
        this.cityList.Draw();
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update() {
        // The list data is refreshed every frame, and the time base is advanced with it.
        this.cityList.UpdateData();
        this.updateTimeBase();
    }
    
    /// <summary>
    /// Handles the notification.
    /// </summary>
    /// <param name='type'>
    /// Type.
    /// </param>
    /// <param name='body'>
    /// Body.
    /// </param>
    public override void handleNotification(string type, object body) {
        string notification = type;
        // A "newcity_requirement" notification reloads the list from the city queue.
        if (notification == ("newcity_requirement")) {
            this.cityList.SetData(CityQueue.instance().Cities);
        }
    }
    
    /// <summary>
    /// Updates the time base.
    /// </summary>
    public virtual void updateTimeBase() {
        flashtimeBase += UnityEngine.Time.deltaTime;
    }
}
