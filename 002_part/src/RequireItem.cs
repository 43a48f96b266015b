using System;
using UnityEngine;

/// <summary>
/// A row of the requirement list (RequireContent): what is needed (a level, a building, a
/// resource...), how much, how much the player has, and a mark saying whether it is met. A
/// building needed at a prestige shows the prestige stars beside the levels.
/// </summary>
[Serializable]
public class RequireItem : ListItem
{
	public Label l_required;
	public Label l_own;
	public Label l_ok;
	public Label l_reqPrestige;
	public Label l_ownPrestige;
	protected Utility.Requirement data;

	public override void Init()
	{
		base.Init();
		l_reqPrestige.SetVisible(false);
		l_ownPrestige.SetVisible(false);
	}

	public override void SetRowData(object rowData)
	{
		data = rowData as Utility.Requirement;
		title.txt = data.type;
		l_required.txt = data.required;
		l_own.txt = data.own;
		l_ok.mystyle.normal.background = TextureMgr.instance().LoadTexture(data.ok ? "Textures/UI/icon/icon_satisfactory" : "Textures/UI/icon/icon_unsatisfactory") as Texture2D;
		// Stars stand for the prestige of a building requirement; none for the others.
		l_reqPrestige.txt = data.reqPrestige > 0 ? new string('*', data.reqPrestige) : string.Empty;
		l_ownPrestige.txt = data.ownPrestige > 0 ? new string('*', data.ownPrestige) : string.Empty;
		l_reqPrestige.SetVisible(data.reqPrestige > 0);
		l_ownPrestige.SetVisible(data.ownPrestige > 0);
		l_own.mystyle.normal.textColor = data.ok ? Color.white : Color.red;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		title.Draw();
		l_required.Draw();
		l_own.Draw();
		l_ok.Draw();
		l_reqPrestige.Draw();
		l_ownPrestige.Draw();
		GUI.EndGroup();
		return -1;
	}
}
