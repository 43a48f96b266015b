/*
 * Menu that draws a close button and a scroll list of buildings, with the close button popping the
 * menu.
 */
using UnityEngine;

[System.Serializable]
public class BuildMenu : Menu {
    public Button btnBuild;
    public ScrollList buildingList;
    public BuildingItem buidingItem;

    public override void DrawItem()
    {
        btnClose.Draw();
        buildingList.Draw();
    }
	
	public override void OnPush(object param)
	{
		base.OnPush(param);
		btnClose.OnClick = new System.Action<object>((a)=>MenuMgr.instance.PopMenu(""));
	}
}
