/*
 * Small widget showing the period chapter's remaining time, with an info button that opens the
 * rules popup. The time is refreshed every frame while period info exists.
 */
using UnityEngine;

[System.Serializable]
public class PVEPeriodStatus : UIObject
{
	public Button btnInfo;
	public Label timeLeft;
	
	private PVEMap map;
	
	//constructor
	public PVEPeriodStatus()
	{
	}
	
	public override void Init()
	{
		btnInfo.OnClick = delegate() {
			// The rules open only after SetMap has supplied a map that is unlocked.
			if (map != null && !map.Locked) {
				MenuMgr.instance.PushMenu("PVEPeriodRules", null, "trans_pop");
			}
		};
	
	}
	
	public override void Update()
	{
		if (PVEManager.instance().GetPeriodChapterInfo() != null)
			timeLeft.txt = PVEManager.instance().GetPeriodChapterInfo().FormatTimeLeft();
	}
	
	public virtual void SetMap(PVEMap map)
	{
		this.map = map;
		
	}
	
	public override int Draw()
	{
		if(!visible)
			return 0;
		
		GUI.BeginGroup(rect);
		
		btnInfo.Draw();
		timeLeft.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}
	
}
