/*
 * An NGUI tweener that animates a progress bar between two values that may span several full bars,
 * and can tint the foreground while it runs. Begin sets the range, callbacks and duration, then
 * restarts the tween. Each tween step calls OnUpdate, which writes the blended value through the
 * value property. The static Begin finds or adds the component on a bar, and jumps straight to the
 * end when the duration is zero or less.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
	public class TweenNGUIProgressBar : DebugAbleNGUITweener 
	{
		[SerializeField]
		private UIProgressBar progressBar;

		[SerializeField]
		private UIWidget fgWidget; 

		[SerializeField]
		private float fromVal;
		[SerializeField]
		private float toVal;

		[SerializeField]
		private bool useMinToMaxDuration = false; //是否以最小最大值之间的长度作为动画时间
		[SerializeField]
		private float minToMaxDuration = 1f; //用于计算动画的时间，即当useMinToMaxDuration == true时，表示最小最大值差值为1时的时间
		[SerializeField]
		private float colorLerpFactor = 0.2f; //颜色渐变阀值 0~1

		[SerializeField]
		private Color fgColorOrigin; //前景色
		[SerializeField]
		private Color fgColorWhenAni; //动画时前景色
		[SerializeField]
		private bool changeFgColor = false;

		private float _ColorLerpFactor = 0.2f;

		System.Action<float> mOnValueChange = null;
		System.Action mOnFinish = null;

		public float value
		{
			get
			{
				return progressBar.value;
			}
			set
			{
				// Only the fractional part is shown, so 2.3 fills the bar to 0.3 while the
				// callback receives 2.3. A whole number such as 1.0 shows an empty bar.
				progressBar.value = value - Mathf.FloorToInt(value);
				
				if(mOnValueChange != null)
				{
					mOnValueChange(value);
				}
			}
		}

		protected override void OnUpdate (float factor, bool isFinished)
		{
			value = fromVal * (1 - factor) + toVal * factor;

			if(changeFgColor)
			{
				// The colour fades in over the first _ColorLerpFactor share of the tween, holds,
				// then fades back out over the last share.
				if(factor <= _ColorLerpFactor)
				{
					fgWidget.color = Color.Lerp(fgColorOrigin, fgColorWhenAni, factor / _ColorLerpFactor);
				} 
				else if(factor >= 1 - _ColorLerpFactor)
				{
					fgWidget.color = Color.Lerp(fgColorOrigin, fgColorWhenAni, (1 - factor) / _ColorLerpFactor);
				} 
				else
				{
					fgWidget.color = fgColorWhenAni;
				}
	
				if(isFinished)
				{
					fgWidget.color = fgColorOrigin;
				}
			}
		}

		public void Begin(float from, float to, bool useMinToMaxDuration, float duration, System.Action<float> onValueChange = null, System.Action onFinish = null)
		{
			mOnValueChange = onValueChange;
			mOnFinish = onFinish;

			onFinished = new List<EventDelegate>() { new EventDelegate( delegate()
			                                  {
				if(mOnFinish != null)
					mOnFinish();
			}
			                                  ) };

			this.fromVal = from;
			this.toVal = to;

			if(useMinToMaxDuration)
			{
				this.minToMaxDuration = duration;
				// Duration scales with distance, and any span shorter than one unit gets the
				// per-unit time. At 1 second per unit, going from 0.5 to 2.25 takes 1.75 seconds.
				// The colour share then becomes 1 * 0.2 / 1.75, about 0.114, so each fade still
				// lasts 0.2 seconds.
				this.duration = duration * Mathf.Abs(to - from);

				if(this.duration < minToMaxDuration)
				{
					this.duration = minToMaxDuration;
				}

				_ColorLerpFactor = minToMaxDuration * colorLerpFactor / this.duration;
			}
			else
			{
				_ColorLerpFactor = colorLerpFactor;
				this.duration = duration;
			}

			ResetToBeginning();
			Play();
		}

		public static TweenNGUIProgressBar Begin(UIProgressBar progressBar, float from, float to, bool useMinToMaxDuration, float duration, System.Action<float> onValueChange, System.Action onFinish)
		{
			TweenNGUIProgressBar ret = progressBar.GetComponent<TweenNGUIProgressBar>();
			if(ret == null)
			{
				ret = progressBar.gameObject.AddComponent<TweenNGUIProgressBar>();
			}
			ret.progressBar = progressBar;

			if(duration <= 0)
			{
				ret.mOnValueChange = onValueChange;
				ret.fromVal = from;
				ret.toVal = to;
				// Samples the end state at once, which fires the value callback with the target.
				// It then disables the component so it does not keep running.
				ret.Sample(1, true);
				ret.enabled = false;
			}
			else
			{
				ret.Begin(from, to, useMinToMaxDuration, duration, onValueChange, onFinish);
			}

			return ret;
		}

		public override void DebugPlay ()
		{
			this.Begin(this.fromVal, toVal, this.useMinToMaxDuration, this.useMinToMaxDuration ? this.minToMaxDuration : this.duration, null, null);
		}
	}
}
