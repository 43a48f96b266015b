/*
 * Shows a building's detail menu. OnPush resets the view to 0 and passes the pushed building info
 * to updateData. updateData fetches the prestige row for the building's type and current level,
 * sets the header title from it, and hands the same info to the detail content. Update ticks only
 * the header. View 1 draws nothing beyond the header.
 */
using UnityEngine;

[System.Serializable]  
public class BUILDTEMPLATE : Menu {
	public MenuHead menuHead;
	public StandardBuildingContent detailContent;

	protected int viewIndex;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Update() {
		menuHead.Update();
	}
	public override void DrawItem() {
		menuHead.Draw();
		switch (viewIndex)
		{
			case 0:
				detailContent.Draw();
			break;
			case 1:
			break;
		}
	}

	public override void OnPush(object param) {
		base.OnPush(param);
		viewIndex = 0;
		updateData(param);
	}
	protected virtual void updateData(object buildingInfo) {
		// The pushed param is cast to Building.BuildingInfo each time it is read.
		HashObject level = GDS_Building.instance().getPrestigeDataFromRealLv((buildingInfo as Building.BuildingInfo).typeId, (buildingInfo as Building.BuildingInfo).curLevel);

		menuHead.setTitle((buildingInfo as Building.BuildingInfo).buildName, System.Convert.ToInt32(level["level"].Value), System.Convert.ToInt32(level["prestige"].Value));

		detailContent.UpdateData(buildingInfo);
	}
	
	public override void DrawBackground() {
		if (background) this.DrawTextureClipped(background, new Rect(0, 0, background.width, background.height), new Rect(0, 0, background.width, background.height), rotation);
	}
}
