using System;
using UnityEngine;

/// <summary>
/// A UIObject with text: its text, style and font, and the locale key (category, content) that
/// gives the text when both are set.
/// </summary>
[Serializable]
public class SimpleUIObj : UIObject
{
	public string txt = string.Empty;
	public GUIStyle mystyle = new GUIStyle();
	public FontType font;
	public string category = string.Empty;
	public string content = string.Empty;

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

	public virtual int GetWidth()
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcSize(new GUIContent(txt)).x;
	}

	public virtual int GetTxtHeight()
	{
		return GetTxtHeight(txt);
	}

	// The height of the given text in the style at the rect's width.
	public virtual int GetTxtHeight(string text)
	{
		FontMgr.SetStyleFont(mystyle, font);
		return (int)mystyle.CalcHeight(new GUIContent(text), rect.width);
	}
}
