using System;
using UnityEngine;

/// <summary>
/// An element with text: its text, style, font, tooltip and the locale key (category,
/// content).
/// </summary>
[Serializable]
public class SimpleUIElement : UIElement
{
	public string txt = string.Empty;
	public GUIStyle mystyle = new GUIStyle();
	public FontType font;
	public string tips = string.Empty;
	public string category = string.Empty;
	public string content = string.Empty;

	public SimpleUIElement()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		txt = string.Empty;
		tips = string.Empty;
		category = string.Empty;
		content = string.Empty;
		if (mystyle == null)
		{
			mystyle = new GUIStyle();
		}
	}

	public override Rect Region
	{
		get
		{
			return rect;
		}
		set
		{
			rect = value;
		}
	}

	/// <summary>
	/// The locale text of category.content when both are set; else txt.
	/// </summary>
	protected virtual string GetShowTxt()
	{
		if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(content))
		{
			txt = fortress.Data.getArString(category + "." + content);
		}
		return txt;
	}
}
