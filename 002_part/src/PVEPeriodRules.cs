/*
 * Popup showing the rules of the current period chapter. Init fetches the chapter info once.
 * Update rebuilds the text every frame by formatting the localized template with the name,
 * description and time left as arguments 0, 1 and 2.
 */
using UnityEngine;

[System.Serializable]
public class PVEPeriodRules: PopMenu
{
	public Label lineUp;
	public Label labelRules;
	public Label lineDown;
	
	PVEManager.PeriodChapterInfo chapterInfo;
	
	public PVEPeriodRules()
	{
	}
	
	public override void Init()
	{
		base.Init();
		title.txt = fortress.Data.getArString("EventCenter.Rules");
		chapterInfo = PVEManager.instance().GetPeriodChapterInfo();
		
		labelRules.txt = string.Empty;
		
		btnClose.OnClick = delegate() {
			MenuMgr.instance.PopMenu(string.Empty);
		};
	}
	
	public override void Update() 
	{
		string timeLeft = chapterInfo.FormatTimeLeft();
		string name = chapterInfo.GetName();
		string desc = chapterInfo.GetDesc();
		string rules = fortress.Data.getArString("Pve.EventRules");
		rules = string.Format(rules, name, desc, timeLeft);
		labelRules.txt = rules;
	}
	
	public override void OnPush(object param)
	{
		base.OnPush(param);
	}
	
	//DrawItem
	public override void DrawItem()
	{
		lineUp.Draw();
		labelRules.Draw();
		lineDown.Draw();

	}
	
	
    /// <summary>
    /// Without a base call, the base pop-over handling does not run for this popup.
    /// </summary>
    public override void OnPopOver()
    {
    }
	
}
