using System;
using UnityEngine;

/// <summary>
/// A bar filled from the left: the label itself is the track, and thumb, drawn over it, is as wide
/// as the part of the range [min, max] that the current value has reached. The thumb's rect is
/// worked out as the bar draws, or at once by UpdateRectNow.
/// </summary>
[Serializable]
public class ProgressBar : Label
{
	public Label thumb;

	protected float minValue = 0f;

	protected float maxValue = 1f;

	protected float curValue = 0f;

	public override void Init()
	{
		base.Init();
		Init(null, 0f, 1f);
	}

	/// <summary>
	/// Sets the range and puts the value at its start. data is the record the bar shows the
	/// progress of; the owner gives the values with SetCurValue.
	/// </summary>
	public virtual void Init(object data, float min, float max)
	{
		minValue = min;
		maxValue = max;
		curValue = min;
		thumb.Init();
		UpdateRectNow();
	}

	/// <summary>
	/// The value is held within the range.
	/// </summary>
	public virtual void SetCurValue(float value)
	{
		curValue = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
	}

	public virtual float GetCurValue()
	{
		return curValue;
	}

	/// <summary>
	/// Fills the bar at once.
	/// </summary>
	public virtual void InstantFinish()
	{
		curValue = maxValue;
		UpdateRectNow();
	}

	public virtual void UpdateRectNow()
	{
		float fraction = maxValue != minValue ? Mathf.Clamp01((curValue - minValue) / (maxValue - minValue)) : 1f;
		thumb.rect = new Rect(rect.x, rect.y, rect.width * fraction, rect.height);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		UpdateRectNow();
		thumb.Draw();
		return -1;
	}
}
