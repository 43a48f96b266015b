using System;
using UnityEngine;

/// <summary>
/// A bar of the god buff row that fills its thumb to a ratio, across (ProgressType
/// PROGRESS_HORIZONTAL) or from the bottom up (PROGRESS_VERTICAL), over a full length in pixels.
/// </summary>
[Serializable]
public class GodBuffProgress : UIObject
{
	public Label thumb;
	protected ProgressType progressType;
	protected float fullLength;
	protected float ratio;

	public virtual void Init(int type, float length)
	{
		progressType = (ProgressType)type;
		fullLength = length;
		thumb.Init();
		SetRatio(0);
	}

	public virtual void SetRatio(float value)
	{
		ratio = Mathf.Clamp01(value);
		if (progressType == ProgressType.PROGRESS_HORIZONTAL)
		{
			thumb.rect.x = 0;
			thumb.rect.width = fullLength * ratio;
		}
		else
		{
			thumb.rect.height = fullLength * ratio;
			thumb.rect.y = fullLength - thumb.rect.height;
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		thumb.Draw();
		GUI.EndGroup();
		return -1;
	}
}
