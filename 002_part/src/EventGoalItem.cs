/*
 * One row of the score goal list. It shows a goal's score on a full-row button that opens the
 * award preview for that goal. Init gives the button a default style and a size if the layout
 * lacks one. SetRowData stores the row's HashObject, which the click later passes to the preview
 * menu.
 */
using System;
using fortress;
using UnityEngine;

[Serializable]
public class EventGoalItem : FullClickItem
{
	public Label lb_score;

	private HashObject m_data;

	public override void Init()
	{
		if (btnDefault.mystyle == null)
		{
			btnDefault.mystyle = new GUIStyle();
		}
		// Textures are loaded only when no active background is set, so a style already configured
		// in the layout is kept. The 14-pixel borders keep the square textures' edges unstretched
		// when the button is scaled.
		if (btnDefault.mystyle.active.background == null)
		{
			btnDefault.mystyle.normal.background = (TextureMgr.instance().LoadTexture("Textures/UI/background/a_0_square") as Texture2D);
			btnDefault.mystyle.active.background = (TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D);
			btnDefault.mystyle.border.left = 14;
			btnDefault.mystyle.border.right = 14;
			btnDefault.mystyle.border.top = 14;
			btnDefault.mystyle.border.bottom = 14;
		}
		// The button is 5 pixels shorter than the row, leaving a gap above the next row.
		btnDefault.rect = new Rect(0f, 0f, base.rect.width, base.rect.height - 5f);
		btnDefault.OnClick = new Action(PreViewReward);
	}

	public override void Update()
	{
	}

	/// <summary>
	/// The whole row HashObject is kept because PreViewReward passes it on, and the preview menu
	/// reads its "reward" field.
	/// </summary>
	public override void SetRowData(object _data)
	{
		m_data = (_data as HashObject);
		lb_score.txt = Global.GetString(m_data["score"]);
	}

	public override int Draw()
	{
		GUI.BeginGroup(base.rect);
		DrawDefaultBtn();
		lb_score.Draw();
		line.Draw();
		GUI.EndGroup();
		return 0;
	}

	public virtual void PreViewReward()
	{
		MenuMgr.getInstance().PushMenu("EventGoalAwardPreviewMenu", m_data, "trans_pop");
	}
}
