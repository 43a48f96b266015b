/*
 * Shows the embassy building menu with two tabs: building details and the list of allied troops
 * encamped in the city. OnPush loads the allies from Embassy and chooses one of three states: no
 * alliance (null data), an alliance with no allies camped (empty array), or a filled list.
 * DrawItem repeats the same three-way test every frame to decide what the second tab shows.
 * UpdateData refreshes the building info and the header's level and prestige, either on request or
 * after a building-progress notification. OnPopOver empties the list, the details content and the
 * cached ally array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class EmbassyMenu : ComposedMenu
{
	public StandardBuildingContent content;
	public Building.BuildingInfo buildingInfo;
	public ScrollList troopList;
	public ListItem troopItem;
	public UnityScript.Lang.Array troopData;
	public Label allianceStatusLabel;
	public Button viewAllianceBtn;
	public Label seperateLine;
	public EmbassyMenu()
	{
	}

	public override void Init()
	{
		base.Init();
		// The list must get its row template here before OnPush calls SetData. The tabArray order
		// (details at 0, list at 1) matches the toolbar strings set in OnPush and the selectedTab
		// checks in Update and DrawItem.
		this.troopList.Init(this.troopItem);
		this.tabArray = new UIObject[]
		{
			this.content,
			this.troopList
		};
		this.viewAllianceBtn.OnClick = new Action(delegate
		{
			MenuMgr.getInstance().PopMenu(string.Empty);
			MenuMgr.getInstance().PushMenu("AllianceMenu", -1);
		});
		// Content takes this menu's rotation before its own Init runs.
		this.content.rotation = this.rotation;
		this.content.Init();
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		this.troopData = Embassy.instance().encampedAllies();
		// A null result is treated as not being in an alliance, so the status label and an enabled
		// view-alliance button are shown and the separator is hidden.
		if (this.troopData == null)
		{
			this.allianceStatusLabel.SetVisible(true);
			this.allianceStatusLabel.txt = Data.getArString("Embassy.NotInAlliance");
			this.seperateLine.SetVisible(false);
			this.viewAllianceBtn.SetDisabled(false);
			this.viewAllianceBtn.SetVisible(true);
			this.viewAllianceBtn.txt = Data.getArString("Embassy.ViewAlliance");
		}
		else
		{
			this.viewAllianceBtn.SetDisabled(true);
			this.viewAllianceBtn.SetVisible(false);
			// An empty array means no allies are camped, so only the status text shows. Otherwise
			// the list receives the array and has its position reset.
			if (this.troopData.length == 0)
			{
				this.seperateLine.SetVisible(false);
				this.allianceStatusLabel.SetVisible(true);
				this.allianceStatusLabel.txt = Data.getArString("Embassy.NoAlliesCamp");
			}
			else
			{
				this.seperateLine.SetVisible(true);
				this.allianceStatusLabel.SetVisible(false);
				this.troopList.SetData(this.troopData);
				this.troopList.ResetPos();
			}
		}
		this.buildingInfo = (param as Building.BuildingInfo);
		this.content.UpdateData(param);
		// The header shows the prestige level and prestige looked up from the building's type and
		// current level, not curLevel itself.
		HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildingInfo.typeId, this.buildingInfo.curLevel);
		this.menuHead.setTitle(this.buildingInfo.buildName, RuntimeServices.UnboxInt32(prestigeDataFromRealLv["level"].Value), RuntimeServices.UnboxInt32(prestigeDataFromRealLv["prestige"].Value));
		string arString = Data.getArString("Common.Details");
		string arString2 = Data.getArString("Embassy.EncampedAllies");
		this.titleTab.toolbarStrings = new string[]
		{
			arString,
			arString2
		};
	}

	public override void UpdateData()
	{
		// Re-reads the building by the stored slot and type, so the header and content reflect any
		// level change since OnPush.
		this.UpdateData(Building.instance().buildingInfo(this.buildingInfo.slotId, this.buildingInfo.typeId));
	}

	public virtual void UpdateData(object param)
	{
		object obj = param;
		// A value that is not already a BuildingInfo is converted through Boo's
		// RuntimeServices.Coerce before the cast.
		if (!(obj is Building.BuildingInfo))
		{
			obj = RuntimeServices.Coerce(obj, typeof(Building.BuildingInfo));
		}
		this.buildingInfo = (Building.BuildingInfo)obj;
		this.content.UpdateData(param);
		HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildingInfo.typeId, this.buildingInfo.curLevel);
		this.menuHead.setTitle(this.buildingInfo.buildName, RuntimeServices.UnboxInt32(prestigeDataFromRealLv["level"].Value), RuntimeServices.UnboxInt32(prestigeDataFromRealLv["prestige"].Value));
	}

	public override void handleNotification(string type, object body)
	{
		string text = type;
		// Only "building_progress_complete" is handled; every other notification type is ignored.
		if (text != null && text == "building_progress_complete")
		{
			this.handleComplete(body as BuildingQueueMgr.QueueElement);
		}
	}

	protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
	{
		if (this.buildingInfo == null)
		{
			return;
		}
		if (qItem == null)
		{
			return;
		}
		// A finished queue entry with level 0 in this menu's slot closes the menu. Any other
		// completion, including one for a different slot, refreshes the displayed data.
		if (qItem.level == 0 && qItem.slotId == this.buildingInfo.slotId)
		{
			this.close();
		}
		else
		{
			this.UpdateData(Building.instance().buildingInfo(this.buildingInfo.slotId, this.buildingInfo.typeId));
		}
	}

	public override void Update()
	{
		this.menuHead.Update();
		// Only the visible tab's widget is updated each frame.
		if (this.selectedTab == 1)
		{
			this.troopList.Update();
		}
		else
		{
			this.content.Update();
		}
	}

	public override void DrawItem()
	{
		// Tab 0 draws the details through tabArray. Tab 1 is drawn case by case because the list
		// is filled only when allies exist.
		if (this.selectedTab == 0)
		{
			this.tabArray[this.selectedTab].Draw();
		}
		else if (this.troopData == null)
		{
			this.allianceStatusLabel.Draw();
			this.viewAllianceBtn.Draw();
		}
		else if (this.troopData.length == 0)
		{
			this.allianceStatusLabel.Draw();
		}
		else
		{
			this.seperateLine.Draw();
			this.troopList.Draw();
		}
	}

	public override void OnPopOver()
	{
		this.troopList.Clear();
		this.content.Clear();
		if (this.troopData != null)
		{
			((IList)this.troopData).Clear();
		}
		// Local cleanup finishes before the base class runs its own pop handling.
		base.OnPopOver();
	}
}
