/*
 * Counts a UILabel's number from one long value to another over the tween's duration, writing each
 * step through the value property with an optional format string. The static Begin reuses or adds
 * the component on the label and then either runs the tween or, for a non-positive duration, sets
 * the final value at once.
 */
using UnityEngine;


public class TweenNGUILabelNum : DebugAbleNGUITweener
{
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private long fromVal;
	[SerializeField]
	private long toVal;
	private long mValue;
	[SerializeField]
	private string stringFormat = "{0}";

	public long value
	{
		get
		{
			return mValue;
		}
		set
		{
			mValue = value;
			if (string.IsNullOrEmpty(stringFormat))
			{
				label.text = mValue.ToString();
			}
			else
			{
				label.text = string.Format(stringFormat, mValue);
			}
		}
	}

	override protected void OnUpdate(float factor, bool isFinished)
	{
		// Linear blend, for example from 0 to 1000 at factor 0.25 gives 250; on the last step the
		// exact toVal is written so rounding cannot leave the label off the target.
		value = (long)(fromVal * (1f - factor) + toVal * factor);

		if (isFinished) value = toVal;
	}

	public void Begin(long from, long to, string stringFormat, float duration)
	{
		this.fromVal = from;
		this.toVal = to;
		this.stringFormat = stringFormat;
		this.duration = duration;
		ResetToBeginning();
		Play();
	}

	static public TweenNGUILabelNum Begin(UILabel label, long from, long to, string stringFormat, float duration)
	{
		var tween = label.GetComponent<TweenNGUILabelNum>();
		if (tween == null)
		{
			tween = label.gameObject.AddComponent<TweenNGUILabelNum>();
		}
		tween.label = label;
		// A zero or negative duration jumps straight to the end, using the given from, to and
		// format.
		if (duration <= 0f)
		{
			tween.fromVal = from;
			tween.toVal = to;
			tween.stringFormat = stringFormat;
			tween.Sample(1f, true);
			tween.enabled = false;
		}
		else
		{
			tween.Begin(from, to, stringFormat, duration);
		}
		return tween;
	}

	override public void DebugPlay()
	{
		this.Begin(fromVal, toVal, stringFormat, duration);
	}
}
