/*
 * Tab page that wraps a GearKnightReport in a scroll view. On push it fills the report, lays the
 * scroll view out again for the new height and scrolls back to the top.
 */
using System;

using UnityEngine;

[Serializable]
public class GearKnightReportPage : TabContentUIObject
{
	public ScrollView scrollView;
	public GearKnightReport gearKnightReport;
	
	
	override public void Init ()
	{
		gearKnightReport.Init();		
	}
	
	override public void OnPush(object param)
	{
		gearKnightReport.setData(param);
		scrollView.AutoLayout();
		scrollView.MoveToTop();
	}
	
	override public int Draw ()
	{
		GUI.BeginGroup(rect);
		scrollView.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	override public void Update ()
	{
		gearKnightReport.Update();
		scrollView.Update();
	}
}
