using System;
using UnityEngine;

/// <summary>
/// A check box or radio button: GUI.Toggle with its text (or its description, when it has one);
/// a click switches selected and tells valueChangedFunc(selected) and
/// valueChangedFunc2(this, selected).
/// </summary>
[Serializable]
public class ToggleButton : Button
{
	public bool selected;
	[NonSerialized]
	public Action<bool> valueChangedFunc;
	[NonSerialized]
	public Action<ToggleButton, bool> valueChangedFunc2;

	protected bool hasDesc;
	protected string desc = string.Empty;

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		if (Event.current.type != EventType.Repaint && disabled)
		{
			return 0;
		}
		prot_calcScreenRect();
		Color old = BeginAlpha();
		FontMgr.SetStyleFont(mystyle, font);
		bool now = GUI.Toggle(rect, selected, hasDesc ? desc : GetShowTxt(), mystyle);
		GUI.color = old;
		if (now != selected && !disabled)
		{
			SoundMgr.instance().PlayEffect("on_tap", false);
			selected = now;
			if (valueChangedFunc != null)
			{
				valueChangedFunc(selected);
			}
			if (valueChangedFunc2 != null)
			{
				valueChangedFunc2(this, selected);
			}
			if (m_onClick != null)
			{
				Click(clickParam);
			}
		}
		return -1;
	}

	public virtual void SetHasDesc(bool hasDesc)
	{
		this.hasDesc = hasDesc;
	}

	// The text shown beside the box when it has a description.
	public virtual void SetDesc(string desc)
	{
		this.desc = desc ?? string.Empty;
	}
}
