/*
 * Shows the troops that can be placed on the wall in a scrolling list, above four lines that give
 * used space against capacity. Init must run first, because it sets up the list item and loads
 * troopData from the Walls model. checRequirement marks each troop as locked if any of its
 * requirements fails, then passes the list to SetTroopList, which resets the scroll position and
 * refreshes the limit lines.
 */
using UnityEngine;

[System.Serializable]
public class WallTroops : UIObject {
	public SimpleLabel introBg;
	public SimpleLabel limit1;
	public SimpleLabel limit2;
	public SimpleLabel limit3;
	public SimpleLabel limit4;
	public SimpleLabel limitDesc;
	public ScrollList troopList;	
	public ListItem troopItem;	
	public UnityScript.Lang.Array troopData; // data is just inited here, it's in model
	
	public override void  Init() {
		troopItem.Init();
		troopList.Init(troopItem);
		troopData = Walls.instance().GetTroopList();
	}
	
	/// <summary>
	/// This only reloads troopData; the list shows the new data only after SetTroopList or
	/// checRequirement runs.
	/// </summary>
	public virtual void  InitAfterChangeCity() {
		troopData = Walls.instance().GetTroopList();
	}
	
	public override void  Update() {
		troopList.Update();
	}
	
	public override int Draw() {
		GUI.BeginGroup(rect);
		introBg.Draw();
		limit1.Draw();
		limit2.Draw();
		limit3.Draw();
		limit4.Draw();
		limitDesc.Draw();
		troopList.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public virtual void  UpdateData() {
		troopList.UpdateData();
		updateLimit();
	}
	
	public virtual void checRequirement() {
		var utility = Utility.instance();
		for (int i = 0; i < troopData.length; i++) {
			var info = troopData[i] as Walls.TroopInfo;
			info.requirements = utility.checkreq("f", info.typeId, 1);
			// The flag is reset before the check, so a troop whose requirements are now all met
			// becomes unlocked again.
			info.bLocked = false;
			for (int j = 0; j < info.requirements.length; j++) {
				var req = info.requirements[j] as Utility.Requirement;
				if (req.ok == false) {
					info.bLocked = true;
					break;
				}
			}
		}
		SetTroopList();
	}
	
	public virtual void SetTroopList() {
		troopList.SetData(troopData);				
		troopList.ResetPos();
		updateLimit();
	}
	
	private void updateLimit() {
		var cityId = GameMain.instance().getCurCityId();
		var walllevel = Building.instance().getMaxLevelForType (19, cityId);
		var wallspace = Walls.instance().getWallSpace(cityId, "6_1");
		var wallspace1 = Walls.instance().getWallSpace(cityId, "6_2");
		var wallspace2 = Walls.instance().getWallSpace(cityId, "6_3");
		var wallspace3 = Walls.instance().getWallSpace(cityId, "6_4");		
		// Limit line k pairs curSpace[k-1] with the space for key "6_k". For example,
		// curSpace[0]=3 and space 10 gives "Limit1: 3/10".
		var curSpace = Walls.instance().spaceCalc(1);
		limit1.txt = fortress.Data.getArString("Wall.Limit1") + ": " + curSpace[0] + "/" + wallspace;
		limit2.txt = fortress.Data.getArString("Wall.Limit2") + ": " + curSpace[1] + "/" + wallspace1;
		limit3.txt = fortress.Data.getArString("Wall.Limit3") + ": " + curSpace[2] + "/" + wallspace2;
		limit4.txt = fortress.Data.getArString("Wall.Limit4") + ": " + curSpace[3] + "/" + wallspace3;			
		limitDesc.txt = fortress.Data.getArString("Wall.LimitDesc");	
	}
	
	public override void  Clear() {
		troopList.Clear();
		// After this, troopData is empty until Init or InitAfterChangeCity loads it again.
		troopData.clear();
	}
}
