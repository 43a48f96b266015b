using System;
using UnityEngine;

/// <summary>
/// A bar that shows cur out of total: the label is the track and thumb, drawn over it, is
/// cur / total of its width.
/// </summary>
[Serializable]
public class PercentBar : Label
{
	public Label thumb;

	protected float cur = 0f;

	protected float total = 1f;

	public override void Init()
	{
		base.Init();
		thumb.Init();
		update(0f);
	}

	public virtual void Init(float cur, float total)
	{
		this.total = total;
		update(cur);
	}

	/// <summary>
	/// Sets the current value; the thumb follows at once.
	/// </summary>
	public virtual void update(float cur)
	{
		this.cur = cur;
		float fraction = total > 0f ? Mathf.Clamp01(cur / total) : 0f;
		thumb.rect = new Rect(rect.x, rect.y, rect.width * fraction, rect.height);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		update(cur);
		thumb.Draw();
		return -1;
	}
}
