/*
 * Renders one troop row in the rally point's troop list. SetRowData copies the name, formatted
 * owned count and unit identity into the labels and icon, and makes the full-row button open the
 * troop popup for that troop.
 */
using UnityEngine;

[System.Serializable]
public class RallyTroopItem : FullClickItem {
	protected Barracks.TroopInfo troopInfo;
	public UnitIcon unitIcon;
	public Label l_content;
	public Label l_title;

	public Label l_bg;

	public override void SetRowData(object data) {
		troopInfo = data as Barracks.TroopInfo;
		l_content.txt = string.Empty + fortress.Global.NumFormat(troopInfo.owned);
		l_title.txt = troopInfo.troopName;

		btnDefault.clickParam = troopInfo;
		btnDefault.OnClick = (object param) => MenuMgr.instance.PushMenu("RallyTroopPopup", troopInfo, "trans_pop");

		unitIcon.UnitId = troopInfo.typeId;
		unitIcon.UnitType = troopInfo.actType;
		unitIcon.UnitLevel = troopInfo.level;
		unitIcon.UnitCategory = troopInfo.category;
		line.SetVisible(false);
		btnDefault.mystyle.border = new RectOffset(20,20,20,20);
		// The click area is inset 5 pixels on each side of the background label, so a 600x100
		// background gives a 590x90 button.
		btnDefault.rect = new Rect(l_bg.rect.x+5, l_bg.rect.y+5, l_bg.rect.width-10,l_bg.rect.height-10);
	}

	internal void cal(object param){
		MenuMgr.instance.PushMenu("RallyTroopPopup", troopInfo, "trans_pop");
	}

	public override int Draw(){
		base.Draw();
		GUI.BeginGroup (rect);
		l_bg.Draw();
		l_title.Draw ();
		unitIcon.Draw ();
		l_content.Draw ();
		GUI.EndGroup ();
		return 0;
	}

	public override void Init() {
		base.Init ();
		unitIcon.Init ();
	}

	public override void SetScrollPos (int pos, int listHeight)
	{
		base.SetScrollPos (pos, listHeight);

		// drawtidle doesnt works for outsurfing area
		if ((rect.y - pos) < 0 || (rect.y + rect.height - pos) > listHeight)
			unitIcon.DrawTileByGraphics = false;
		else
			unitIcon.DrawTileByGraphics = true;
	}
}
