/*
 * A UITweener subclass that animates a UIObject's alpha. Each update lerps from `from` to `to` by
 * the tween factor, and the SetStart and SetEnd overrides capture the current alpha as an
 * endpoint.
 */
using System;
using UnityEngine;
namespace fortress
{
    public class UIObjectAlphaTween:UITweener
    {
		[SerializeField]
        private UIObject uiObject;
	
		[Range(0f, 1f)]
		public float from = 1f;
		[Range(0f, 1f)]
		public float to = 1f;
	
		private UIObject GetLabel
		{
			get
			{
				// When no UIObject was assigned, the one on the same GameObject is looked up on
				// first use and kept.
				if (uiObject == null)
				{
					uiObject = GetComponent<UIObject>();
				}
				return uiObject;
			}
		}
		
		public float Value
		{
			get
			{
				return GetLabel.alpha;
			}
			set
			{
				GetLabel.alpha = value;
			}
		}
	
		protected override void OnUpdate (float factor, bool isFinished)
		{
			Value = Mathf.Lerp( from, to, factor);
		}
	
		public override void SetStartToCurrentValue ()
		{
			from = this.Value;
		}
		
		public override void SetEndToCurrentValue ()
		{
			to = this.Value;
		}
	}
}
