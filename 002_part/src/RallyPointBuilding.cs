/*
 * Drives the rally point building menu, whose three tabs are chosen by viewIndex: building
 * details, troops with non-zero counts, and troop movements of the current city. The movements tab
 * draws through a NavigatorController rooted at the movement list, and clicking a row pushes
 * rmInfo on top. OnPush and UpdateData feed updateData, which sets the header and details, and
 * then refreshData reloads both lists before updateBlankTip shows any empty-list message. March
 * and building notifications re-enter the same refresh path.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class RallyPointBuilding : Menu, IEventHandler {
	public MenuHead menuHead;
	public MenuHead clone_menuHead;

	public Button btn_2March;
	public ToolBar toolBar;

	public Texture2D bottom_Texture;
	public float btY = 800;

	public Label blankTip;

	public StandardBuildingContent clone_content;
	protected StandardBuildingContent detailContent;

	public ScrollList con2_troopScroll;
	public RallyTroopItem ins_troopItem;

	public ScrollList con3_moveScroll;
	public RallyMoveItem ins_moveItem;

	public RallyMarchInfo rmInfo;

	/// <summary>
	/// Active tab: 0 details, 1 troops, 2 movements. Draw, Update and FixedUpdate each branch on
	/// it.
	/// </summary>
	protected int viewIndex;
	protected Building.BuildingInfo buildInfo;
	protected NavigatorController nc;

	protected Array tlist;
	protected Array mlist;
	public Tile bottomTile;
	
	/// <summary>
	/// The march shown in rmInfo. refreshMoveMent checks its NIDX against the reloaded list to
	/// decide whether the detail view still applies.
	/// </summary>
	protected MarchVO viewMarchVO;

	[System.NonSerialized]
	public static string ACTION_2March = "2march";

	public override void Awake()
	{
		base.Awake();
	}

	public override void Init() {
		base.Init();
		// The header is cloned here and destroyed in OnPopOver, which sets it to null.
		menuHead = (MenuHead)Instantiate(clone_menuHead);
		menuHead.Init();
		detailContent = clone_content;

		nc = new NavigatorController();
		// The movement list is the navigator's root, so pop2Root returns to it and rmInfo is
		// pushed above it.
		nc.push(con3_moveScroll);

		btn_2March.OnClick = buttonHandler;
		btn_2March.clickParam = ACTION_2March;
		btn_2March.txt = fortress.Data.getArString("OpenRallyPoint.MarchTroops");
		con2_troopScroll.Init(ins_troopItem);
		con3_moveScroll.Init(ins_moveItem);
		con3_moveScroll.rect.x = 20;


		toolBar.toolbarStrings = new string[]{fortress.Data.getArString("Common.Details"), fortress.Data.getArString("OpenRallyPoint.MyTroops"), fortress.Data.getArString("OpenRallyPoint.TroopMovement")};
		toolBar.indexChangedFunc = changeTab;
		detailContent.Init();

		rmInfo.Init(nc);
		rmInfo.rect.x = 0;

		con3_moveScroll.itemDelegate = this;

		bottomTile.spt = TextureMgr.instance().BackgroundSpt();

		Rect tileRect = bottomTile.rect;
		tileRect.width = 640;
		tileRect.height = 105;
		tileRect.x = 0;
		tileRect.y = 855;
		bottomTile.rect = tileRect;
		bottomTile.name = "tool bar_bottom";
	}
    public override void DrawItem()
    {
        drawTexture(bottom_Texture, 0, btY);
        switch (viewIndex) {
        case 0:
            detailContent.Draw();
            break;
        case 1:
            con2_troopScroll.Draw();
            blankTip.Draw();
            break;
        case 2:
            nc.DrawItems();
            blankTip.Draw();
            break;
        }
        btn_2March.Draw();
    }

	public override void FixedUpdate() {
		switch (viewIndex) {
		case 2:
			nc.u_FixedUpdate();
			break;
		}
	}

	public override void Update() {
		menuHead.Update();
		switch (viewIndex) {
		case 0:
			detailContent.Update();
			break;
		case 1:
			con2_troopScroll.Update();
			break;
		case 2:
			nc.u_Update();
			break;
		}
	}
	/// <summary>
	/// Each open resets to the details tab. It clears the selected march before updateData so that
	/// refreshMoveMent cannot pop the navigator, then returns the movement tab to its root and top
	/// scroll position.
	/// </summary>
	public override void OnPush(object param) {
		base.OnPush(param);
		toolBar.selectedIndex = 0;
		rmInfo.rect.y = 150;
		viewMarchVO = null;
		updateData(param);
		detailContent.rect.y = 150;
		nc.pop2Root();
		con3_moveScroll.ResetPos();
	}

	public override void UpdateData(){
		updateData(Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId));
	}

	protected virtual void updateData(object buildingInfo){

		buildInfo = buildingInfo as Building.BuildingInfo;
		// The title shows level and prestige read from the building's prestige data for its
		// current real level.
		HashObject hash = GDS_Building.instance().getPrestigeDataFromRealLv(buildInfo.typeId,buildInfo.curLevel);

		menuHead.setTitle(buildInfo.buildName, RuntimeServices.UnboxInt32(hash["level"].Value),
		                  RuntimeServices.UnboxInt32(hash["prestige"].Value));
		detailContent.UpdateData(buildingInfo);
		refreshData();
	}

	public override void handleNotification(string type, object body){

		switch (type) {
		case "onMarchOK":
		case "marchItemRemoved":
		case "speed_march_ok":
			refreshData();
			break;
		case "building_progress_complete":
			handleComplete(body as BuildingQueueMgr.QueueElement);
			break;
		}
	}


	/// <summary>
	/// Null input is ignored. A completed entry with level 0 in this building's slot closes the
	/// menu, and any other completion reloads this slot's info.
	/// </summary>
	protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem){
		if (buildInfo == null || qItem == null)	return;
		if (qItem.level == 0 && qItem.slotId == buildInfo.slotId){
			close ();
		}else{
			updateData(Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId));
		}
	}

	public virtual void refreshData() {
		int cityId = GameMain.instance().getCurCityId();
		tlist = Barracks.instance().GetTroopListWithOutZero();
		con2_troopScroll.SetData(tlist);
		this.refreshMoveMent ();
		updateBlankTip ();
	}

	private void refreshMoveMent(){
		int cityId = GameMain.instance().getCurCityId();
		mlist = RallyPoint.instance().getMoveMentList(cityId);
		con3_moveScroll.ResetPos();

		con3_moveScroll.SetData(mlist);

		bool hideDetail = true;
		// This applies only while rmInfo is on top with a selected march. If no reloaded march
		// shares its NIDX, the detail view is popped. For example, viewing NIDX 7 when the list
		// holds 3 and 9 pops back to the list.
		if (viewMarchVO != null && mlist != null && nc.topUI == rmInfo){
			for (int i = 0; i < mlist.length; i++){
				if ((mlist[i] as MarchVO).NIDX == viewMarchVO.NIDX){
					hideDetail = false;
					break;
				}
			}
			if (hideDetail){
				nc.pop();
			}
		}
	}

	public override void DrawTitle()  {
		menuHead.Draw();
		toolBar.Draw();
		// The march button hides only while the movement tab shows a march's details.
		btn_2March.SetVisible(viewIndex != 2 || nc.topUI != rmInfo);
	}

	public override void DrawBackground() {
		base.DrawBackground();

		if (frameTop.spt != null) {
			frameTop.rect = new Rect(0, 146, frameTop.rect.width, frameTop.rect.height);
			frameTop.Draw(true);
		}

		if (bottomTile.spt != null)
			bottomTile.Draw(true);
	}

	protected virtual void buttonHandler(object clickParam) {
		if (clickParam as string == ACTION_2March) {
			MenuMgr.instance.PushMenu("MarchMenu", null, "trans_pop");
		}
	}

	protected virtual void changeTab(int index) {
		viewIndex = index;
		updateBlankTip ();
	}

	/// <summary>
	/// The tip is hidden first so that switching tabs leaves no stale message. Tab 0 refreshes the
	/// details instead.
	/// </summary>
	protected virtual void updateBlankTip(){
		blankTip.SetVisible(false);
		switch (viewIndex) {
		case 0:
			detailContent.UpdateData(buildInfo);
			break;
		case 1:
			if (tlist == null || tlist.length == 0) {
				blankTip.SetVisible(true);
				blankTip.txt = fortress.Data.getArString("March.NO_Troop");
			}
			break;
		case 2:
			if (mlist == null || mlist.length == 0) {
				blankTip.SetVisible(true);
				blankTip.txt = fortress.Data.getArString("March.NO_MoveMent");
			}
			break;
		}
	}

	/// <summary>
	/// Any row action opens the detail view: rmInfo is reset against the navigator, pushed, and its
	/// march is kept for later refresh checks.
	/// </summary>
	public override void handleItemAction(string action, object @params){
		rmInfo.resetNC(nc);
		nc.push(rmInfo);
		viewMarchVO = @params as MarchVO;
		rmInfo.showMarchInfo(@params);
	}

	public override INavigatorController getmyNavigator(){
		return nc;
	}

	/// <summary>
	/// Releases list data, the navigator contents and the cloned header when the menu leaves.
	/// </summary>
	public override void OnPopOver() {
		con2_troopScroll.Clear();
		con3_moveScroll.Clear();
		tlist.Clear();
		mlist.Clear();
		clone_content.Clear();
		detailContent.Clear();
		nc.clear();
		rmInfo.Clear();
		UIObject.TryDestroy(menuHead);
		menuHead = null;
	}
}
