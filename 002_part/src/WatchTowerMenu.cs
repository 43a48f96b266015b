using System;
using UnityEngine;

/// <summary>
/// The watchtower's menu: the building's details on the first tab, the marches coming at the
/// current city on the second (Watchtower's attack list); a click on an attack opens its details
/// (ComingAttackDetail) as a sub-menu.
/// </summary>
[Serializable]
public class WatchTowerMenu : ComposedMenu
{
	public StandardBuildingContent detailContent;
	public ScrollList attackList;
	public AttackItem attackItem;
	public ComingAttackDetail attackDetail;
	public Label blankTip;

	protected Building.BuildingInfo buildInfo;

	public override void Init()
	{
		base.Init();
		detailContent.Init();
		attackList.Init(attackItem);
		attackDetail.Init(this);
		attackDetail.Init();
		titleTab.toolbarStrings = new string[] { fortress.Data.getArString("Common.Details"), fortress.Data.getArString("WatchTower.IncomingAttacks") };
		tabArray = new UIObject[] { detailContent, attackList };
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		SelectTab(0);
		updateData(param);
		refreshAttacks();
	}

	protected virtual void updateData(object param)
	{
		buildInfo = param as Building.BuildingInfo;
		if (buildInfo == null)
			return;
		HashObject hash = GDS_Building.instance().getPrestigeDataFromRealLv(buildInfo.typeId, buildInfo.curLevel);
		if (menuHead != null)
			menuHead.setTitle(buildInfo.buildName, fortress.Global.INT32(hash["level"]), fortress.Global.INT32(hash["prestige"]));
		detailContent.UpdateData(buildInfo);
	}

	/// <summary>
	/// The attacks on the current city, with a tip in place of an empty list.
	/// </summary>
	protected virtual void refreshAttacks()
	{
		UnityScript.Lang.Array attacks = Watchtower.instance().GetAttackList();
		attackList.SetData(attacks);
		attackList.ResetPos();
		blankTip.txt = fortress.Data.getArString("WatchTower.NoAttacks");
		blankTip.SetVisible(attacks == null || attacks.length == 0);
	}

	/// <summary>
	/// param is the AttackInfo of the clicked row.
	/// </summary>
	public virtual void ClickAttackItem(object param)
	{
		PushSubMenu(attackDetail, param as AttackInfo);
	}

	public override void DrawItem()
	{
		base.DrawItem();
		if (selectedTab == 1 && subMenuStack.length == 0)
			blankTip.Draw();
	}

	public override void Update()
	{
		base.Update();
		if (subMenuStack.length > 0)
			(subMenuStack[subMenuStack.length - 1] as SubMenu).Update();
		else if (selectedTab == 0)
			detailContent.Update();
		else
			attackList.Update();
	}

	public override void handleNotification(string type, object body)
	{
		switch (type)
		{
		case "AttackInfo":
			refreshAttacks();
			break;
		case "building_progress_complete":
			BuildingQueueMgr.QueueElement qItem = body as BuildingQueueMgr.QueueElement;
			// The tower taken down closes the menu; another level shows at once.
			if (buildInfo == null || qItem == null || qItem.slotId != buildInfo.slotId)
				break;
			if (qItem.level == 0)
				MenuMgr.instance.PopMenu(string.Empty);
			else
				updateData(Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId));
			break;
		}
		SubMenu top = GetTopSubMenu();
		if (top != null)
			top.handleNotification(type, body);
	}

	public override void OnPopOver()
	{
		attackList.Clear();
		detailContent.Clear();
		base.OnPopOver();
	}
}
