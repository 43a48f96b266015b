using System;
using UnityEngine;

/// <summary>
/// The highlight over the god buff bar: the thumb shows the glow (its alpha fades it in and out)
/// and the blur is the wave the owner moves across it; the wave shows only inside the thumb.
/// </summary>
[Serializable]
public class GodBuffBlur : UIObject
{
	public Label thumb;
	public Label blur;

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		thumb.Draw();
		GUI.BeginGroup(thumb.rect);
		blur.alpha = thumb.alpha;
		blur.Draw();
		GUI.EndGroup();
		GUI.EndGroup();
		return -1;
	}
}
