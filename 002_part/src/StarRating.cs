using System;
using UnityEngine;

/// <summary>
/// A text followed by a row of stars: Text is drawn in the label's rect, then Rate stars, each
/// starWidth wide, right after the text.
/// </summary>
[Serializable]
public class StarRating : Label
{
	public Texture star;

	public int starWidth = 14;

	protected int rate;

	public virtual string Text
	{
		get
		{
			return txt;
		}
		set
		{
			txt = value;
		}
	}

	public virtual int Rate
	{
		get
		{
			return rate;
		}
		set
		{
			rate = value;
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		if (star == null)
			return -1;
		float x = rect.x + (string.IsNullOrEmpty(txt) ? 0 : GetWidth());
		for (int i = 0; i < rate; i++)
			GUI.DrawTexture(new Rect(x + i * starWidth, rect.y + (rect.height - starWidth) / 2, starWidth, starWidth), star);
		return -1;
	}
}
