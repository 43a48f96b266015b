/*
 * Popup that shows event rules: OnPush uses the pushed string as the content text, and EventInfo
 * opens it with the event's desc2 value.
 */
using System;

using UnityEngine;

using fortress;

/// <summary>
/// Event rules menu.
/// </summary>
[System.Serializable]
public class EventRulesMenu : PopMenu 
{
	public Label rulesContent;
	public Label bgLine;

	public override void Init()
	{
		base.Init();
		rulesContent.Init();
		title.txt = Data.getArString("EventCenter.Rules");
	}	
	
	public override void OnPush(object param)
	{	
		string rules = param as string;
		rulesContent.txt = rules;
	}

	public override void DrawItem()
	{
		rulesContent.Draw();
		bgLine.Draw();
	}
}
