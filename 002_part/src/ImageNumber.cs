using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A number or a short text drawn with picture characters: each letter or digit is its picture at
/// the height of the rect (as wide as the picture's shape makes it), a space is spaceWidth wide.
/// Init sets the text and makes the rect as wide as the characters.
/// </summary>
[Serializable]
public class ImageNumber : UIObject
{
	public float spaceWidth = 20f;

	protected string text = string.Empty;

	protected List<Texture> chars = new List<Texture>();

	protected List<float> widths = new List<float>();

	public virtual void Init(long number)
	{
		Init(number.ToString());
	}

	public virtual void Init(string text)
	{
		Clear();
		this.text = text == null ? string.Empty : text;
		float width = 0f;
		foreach (char c in this.text)
		{
			Texture tex = ImageNumberHelper.GetTexture(c);
			float w = spaceWidth;
			if (tex != null)
				w = tex.height > 0 ? tex.width * rect.height / tex.height : rect.height;
			chars.Add(tex);
			widths.Add(w);
			width += w;
		}
		rect.width = width;
	}

	/// <summary>
	/// Lets go of the characters; nothing is drawn until the next Init.
	/// </summary>
	public override void Clear()
	{
		chars.Clear();
		widths.Clear();
		text = string.Empty;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		float x = rect.x;
		for (int i = 0; i < chars.Count; i++)
		{
			if (chars[i] != null)
				GUI.DrawTexture(new Rect(x, rect.y, widths[i], rect.height), chars[i]);
			x += widths[i];
		}
		return -1;
	}
}
