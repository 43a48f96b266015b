using System;
using UnityEngine;

/// <summary>
/// A pressable label: draws GUI.Button with its text (or picture) in mystyle and, when the host
/// clicks it, plays the tap sound and calls OnClick (with clickParam if the handler takes one).
/// A disabled button is still painted but takes no input.
/// </summary>
[Serializable]
public class Button : Label
{
	// The area that takes the press when it is set (wider than the picture); else rect.
	public Rect TouchRect;
	// The name of the action the button stands for; the menus clear it when they set OnClick.
	public string action;

	public static string BUTTON_BLUE_NORMAL = "button_60_blue_normal";
	public static string BUTTON_BLUE_DOWN = "button_60_blue_down";
	public static string BUTTON_GREEN_NORMAL = "button_60_green_normal";
	public static string BUTTON_GREEN_DOWN = "button_60_green_down";
	public static string BUTTON_GREY_NORMAL = "button_60_grey_normal";
	public static string BUTTON_GREY_DOWN = "button_60_grey_down";
	public static string BUTTON_NOEDGE_SUFFIX = "_noedge";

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
		bool clicked;
		if (TouchRect.width > 0 && TouchRect.height > 0)
		{
			clicked = GUI.Button(TouchRect, GUIContent.none, GUIStyle.none);
			GUI.Label(rect, new GUIContent(GetShowTxt(), image, tips), mystyle);
		}
		else
		{
			clicked = GUI.Button(rect, new GUIContent(GetShowTxt(), image, tips), mystyle);
		}
		GUI.color = old;
		if (clicked && !disabled)
		{
			Click();
		}
		return -1;
	}

	/// <summary>
	/// The press: the tap sound, then the handler. Returns -1.
	/// </summary>
	public virtual int Click()
	{
		SoundMgr.instance().PlayEffect("on_tap", false);
		if (m_onClick != null)
		{
			Click(clickParam);
		}
		return -1;
	}

	// The text shown, cut to fit the width: name first, then as much of the suffix as fits.
	public virtual void SetTextClip(string name, string suffix)
	{
		FontMgr.SetStyleFont(mystyle, font);
		string full = name + suffix;
		float width = rect.width - mystyle.padding.horizontal;
		if (width <= 0 || mystyle.CalcSize(new GUIContent(full)).x <= width)
		{
			txt = full;
			return;
		}
		string cut = name;
		while (cut.Length > 0 && mystyle.CalcSize(new GUIContent(cut + "..." + suffix)).x > width)
		{
			cut = cut.Substring(0, cut.Length - 1);
		}
		txt = cut + "..." + suffix;
	}

	public virtual void setBorder(int left, int top, int right, int bottom)
	{
		mystyle.border = new RectOffset(left, right, top, bottom);
	}

	protected virtual void SetLook(string normal, string down)
	{
		mystyle.normal.background = TextureMgr.instance().LoadTexture(normal, TexturePath.BUTTON);
		mystyle.active.background = TextureMgr.instance().LoadTexture(down, TexturePath.BUTTON);
	}

	public virtual void changeToBlue()
	{
		SetLook(BUTTON_BLUE_NORMAL, BUTTON_BLUE_DOWN);
	}

	public virtual void changeToGreen()
	{
		SetLook(BUTTON_GREEN_NORMAL, BUTTON_GREEN_DOWN);
	}

	// Only the look: the handler stays (callers clear OnClick or disable the button).
	public virtual void changeToGrey()
	{
		SetLook(BUTTON_GREY_NORMAL, BUTTON_GREY_DOWN);
	}

	public virtual void changeToGreyOnly()
	{
		changeToGrey();
	}

	public virtual void changeToNoEdgeGreen()
	{
		SetLook(BUTTON_GREEN_NORMAL + BUTTON_NOEDGE_SUFFIX, BUTTON_GREEN_DOWN + BUTTON_NOEDGE_SUFFIX);
	}

	public virtual void changeToNoEdgeBlue()
	{
		changeToNoEdgeBlueOnly();
		SetDisabled(false);
	}

	public virtual void changeToNoEdgeBlueOnly()
	{
		SetLook(BUTTON_BLUE_NORMAL + BUTTON_NOEDGE_SUFFIX, BUTTON_BLUE_DOWN + BUTTON_NOEDGE_SUFFIX);
	}

	public virtual void changeToNoEdgeGrey()
	{
		changeToNoEdgeGreyOnly();
		SetDisabled(true);
	}

	public virtual void changeToNoEdgeGreyOnly()
	{
		SetLook(BUTTON_GREY_NORMAL + BUTTON_NOEDGE_SUFFIX, BUTTON_GREY_DOWN + BUTTON_NOEDGE_SUFFIX);
	}

	// Blue and pressable, or grey and disabled.
	public virtual void EnableBlueButton(bool enable)
	{
		if (enable)
		{
			changeToBlue();
		}
		else
		{
			changeToGrey();
		}
		SetDisabled(!enable);
	}

	// As EnableBlueButton, in the look without edge.
	public virtual void EnableBlueButtonExt(bool enable)
	{
		if (enable)
		{
			changeToNoEdgeBlueOnly();
		}
		else
		{
			changeToNoEdgeGreyOnly();
		}
		SetDisabled(!enable);
	}
}
