/*
 * Shows one incoming attack as a list row: the title gives the target name, and the select button
 * hands the row's AttackInfo to the WatchTowerMenu. When the info says to show time, each draw
 * also shows an arrival countdown. SetRowData must run before Draw, because Draw shows nothing
 * until an AttackInfo is set.
 */
using UnityEngine;

[System.Serializable]
public class AttackItem : ListItem {
    
	protected AttackInfo attackInfo;
	
	public Label target;
	public Label seperateLine;
	public Label leftTime;
	public SimpleLabel l_bg;
		
	public virtual void Copy(AttackItem src) {
		target = new Label();
		seperateLine = new Label();
		leftTime = new Label();
		
		seperateLine.Copy(src.seperateLine);
		leftTime.Copy(src.leftTime);
			
	}
	
	public override void SetRowData(object data) {
		attackInfo = data as AttackInfo;
		title.txt = fortress.Data.getArString("Common.Target")+": "+attackInfo.getTargetName();	
		btnSelect.clickParam = attackInfo;
		btnSelect.OnClick = new System.Action<object>(OnSelectClick);
	}
	
	/// <summary>
	/// The param is the AttackInfo stored as clickParam in SetRowData.
	/// </summary>
	internal void OnSelectClick(object param) {
		var parent = MenuMgr.instance.GetMenu("WatchTowerMenu") as WatchTowerMenu;
		parent.ClickAttackItem(param);
	}
	
	public override int Draw() {
		// Returning 0 here, and not -1, tells the caller that nothing was drawn.
		if (attackInfo == null) return 0;
		
		GUI.BeginGroup(rect);
		l_bg.Draw();
		btnSelect.Draw();
        title.Draw();
		if (attackInfo.showTime) {
			// This is read again on every Draw, so the countdown text stays current without a
			// separate update.
			var leftTimeValue = attackInfo.timeRemaining;
			leftTime.txt = fortress.Data.getArString("Common.Arrival")+": "+fortress.Global.timeFormatStr(leftTimeValue);
			leftTime.Draw();
		}
		seperateLine.Draw();
		GUI.EndGroup();
		return -1;
	}
}
