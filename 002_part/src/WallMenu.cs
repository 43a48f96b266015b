using System;
using UnityEngine;

/// <summary>
/// The wall's menu (Building opens it for the wall, type 19, with the building's info): the
/// building's details on the first tab; the wall's defences on the second (WallTroops: the room the
/// wall gives them and their list), where a click on one opens its training (TrainWallTroop) as a
/// sub-menu; the defences in training on the third (the wall's queue), which a training just started
/// shows (MenuMgr.OnTrain sends SwitchToTrainList).
/// </summary>
[Serializable]
public class WallMenu : ComposedMenu
{
	public StandardBuildingContent content;
	public WallTroops wallTroops;
	public TrainWallTroop menuTrainWall;
	public ScrollList trainningList;
	public WallTrainItem trainItem;
	public Label trainEmpty;

	protected Building.BuildingInfo buildingInfo;

	public override void Init()
	{
		base.Init();
		content.Init();
		wallTroops.Init();
		trainningList.Init(trainItem);
		menuTrainWall.Init(this);
		titleTab.toolbarStrings = new string[] { fortress.Data.getArString("Common.Details"), fortress.Data.getArString("Common.Train"), fortress.Data.getArString("OpenBarracks.InTraining") };
		tabArray = new UIObject[] { content, wallTroops, trainningList };
		trainEmpty.txt = fortress.Data.getArString("Common.NoTrainning");
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		SelectTab(0);
		UpdateData(param);
		wallTroops.checRequirement();
		refreshTrainning();
	}

	public virtual void UpdateData(object param)
	{
		buildingInfo = param as Building.BuildingInfo;
		content.UpdateData(param);
		HashObject data = GDS_Building.instance().getPrestigeDataFromRealLv(buildingInfo.typeId, buildingInfo.curLevel);
		menuHead.setTitle(buildingInfo.buildName, fortress.Global.INT32(data["level"]), fortress.Global.INT32(data["prestige"]));
	}

	/// <summary>
	/// The resources changed (ResourceMenu): the details, the defences' counts and the training's.
	/// </summary>
	public override void UpdateData()
	{
		UpdateData(Building.instance().buildingInfo(buildingInfo.slotId, buildingInfo.typeId));
		wallTroops.UpdateData();
		if (subMenuStack.length > 0)
			menuTrainWall.UpdateData();
	}

	/// <summary>
	/// param is the Walls.TroopInfo of the clicked row.
	/// </summary>
	public virtual void ClickTroop(object param)
	{
		PushSubMenu(menuTrainWall, param);
		SoundMgr.instance().PlayEffect("modal_open", false);
	}

	public virtual void SwitchToTrainList()
	{
		SelectTab(2);
		refreshTrainning();
	}

	protected virtual void refreshTrainning()
	{
		trainningList.SetData(Walls.instance().Queue.GetTraiQueue());
		trainningList.ResetPos();
	}

	public override void DrawItem()
	{
		base.DrawItem();
		if (selectedTab == 2 && subMenuStack.length == 0 && trainningList.Datas.length == 0)
			trainEmpty.Draw();
	}

	public override void Update()
	{
		base.Update();
		if (subMenuStack.length > 0)
			menuTrainWall.Update();
		else if (selectedTab == 0)
			content.Update();
		else if (selectedTab == 1)
			wallTroops.Update();
		else
		{
			// A training that ends leaves the queue.
			if (Walls.instance().Queue.GetTraiQueue().length != trainningList.Datas.length)
				refreshTrainning();
			trainningList.Update();
		}
	}

	public override void handleNotification(string type, object body)
	{
		switch (type)
		{
		case "building_progress_complete":
			BuildingQueueMgr.QueueElement qItem = body as BuildingQueueMgr.QueueElement;
			// The wall taken down closes the menu; another level shows at once.
			if (buildingInfo == null || qItem == null || qItem.slotId != buildingInfo.slotId)
				break;
			if (qItem.level == 0)
				close();
			else
				UpdateData(Building.instance().buildingInfo(buildingInfo.slotId, buildingInfo.typeId));
			break;
		// The seed's counts: the list's and an open Train page's.
		case "WallUnitsCntUp":
			UpdateData();
			break;
		// Training and its cancel change the defences' room and what they need.
		case "Train":
		case "cancel_trian":
			wallTroops.checRequirement();
			refreshTrainning();
			break;
		}
	}

	public override void OnPopOver()
	{
		trainningList.Clear();
		content.Clear();
		base.OnPopOver();
	}
}
