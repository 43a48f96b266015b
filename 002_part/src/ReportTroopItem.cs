/*
 * Shows one troop row of a report. Init hides the background, shows the divider and sets the four
 * stat captions from localized strings with a trailing colon. Draw paints every label inside the
 * item's rect group and always returns 0. The troop name and the four numbers are never set here.
 */
using UnityEngine;

[System.Serializable]
public class ReportTroopItem : ListItem {
	public Label troopName;
	public Label foughtTitle;
	public Label revivedTitle;
	public Label lostTitle;
	public Label survivedTitle;
	
	
	public Label foughtNum;
	public Label revivedNum;
	public Label lostNume;
	public Label survivedNum;
	
	public Label bg;
	public Label line;
	public ReportTroopItem(){
		
	}
	public override void Init ()
	{
		this.bg.SetVisible(false);
		this.line.SetVisible(true);
		this.foughtTitle.txt = fortress.Data.getArString("Common.Fought") + ":";
		this.revivedTitle.txt = fortress.Data.getArString("Common.Revived") + ":";
		this.lostTitle.txt = fortress.Data.getArString("Common.Lost") + ":";
		this.survivedTitle.txt = fortress.Data.getArString("Common.Survived") + ":" ;
	}
	
	public override int Draw ()
	{
		GUI.BeginGroup(this.rect);
			// The background is drawn first so the divider and all text are painted over it.
			this.bg.Draw();
			this.line.Draw();
			this.troopName.Draw();
			this.foughtTitle.Draw();
			this.revivedTitle.Draw();
			this.lostTitle.Draw();
			this.survivedTitle.Draw();
		
			this.foughtNum.Draw();
			this.revivedNum.Draw();
			this.lostNume.Draw();
			this.survivedNum.Draw();
		GUI.EndGroup();
		
		return 0;
	}
}
