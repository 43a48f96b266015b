using System;
using UnityEngine;

/// <summary>
/// The plain button of the tutorial views: GUI.Button with its text in mystyle; a click calls
/// OnClick (with clickParam if the handler takes one). Disabled, it is painted but takes no input.
/// </summary>
[Serializable]
public class SimpleButton : SimpleUIElement
{
	public SimpleButton()
	{
	}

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
		FontMgr.SetStyleFont(mystyle, font);
		prot_calcScreenRect();
		Color old = BeginAlpha();
		bool clicked = GUI.Button(rect, new GUIContent(GetShowTxt()), mystyle);
		GUI.color = old;
		if (clicked && !disabled)
		{
			SoundMgr.instance().PlayEffect("on_tap", false);
			Click(clickParam);
		}
		return -1;
	}

	// Shown at (x, y) with the given width.
	public virtual void SetVisibleXYWidth(float x, float y, float width)
	{
		visible = true;
		rect.x = x;
		rect.y = y;
		rect.width = width;
	}

	// At (x, y) with the given width, shown or not.
	public virtual void SetVisibleXYWidth(float x, float y, float width, bool show)
	{
		SetVisibleXYWidth(x, y, width);
		visible = show;
	}

	// Blue and pressable, or grey and disabled.
	public virtual void EnableBlueButton(bool enable)
	{
		string normal = enable ? Button.BUTTON_BLUE_NORMAL : Button.BUTTON_GREY_NORMAL;
		string down = enable ? Button.BUTTON_BLUE_DOWN : Button.BUTTON_GREY_DOWN;
		mystyle.normal.background = TextureMgr.instance().LoadTexture(normal, TexturePath.BUTTON);
		mystyle.active.background = TextureMgr.instance().LoadTexture(down, TexturePath.BUTTON);
		disabled = !enable;
	}
}
