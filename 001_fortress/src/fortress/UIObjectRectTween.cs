/*
 * A UITweener subclass that animates a UIObject's rect. Each update lerps x, y, width and height
 * separately from rectFrom to rectTo, and the current rect can be captured as either endpoint.
 */
using UnityEngine;

namespace fortress
{
	public class UIObjectRectTween:UITweener
	{
		[SerializeField]
        private UIObject uiObject;
	
		[SerializeField]
		private Rect rectFrom = new Rect(0,0,100,100);
		[SerializeField]
		private Rect rectTo   = new Rect(0,0,100,100);
		
		/// <summary>
		/// This is a reused buffer for the interpolated rect. Rect is a struct, so the whole value
		/// is assigned back through UIObjRect.
		/// </summary>
		private Rect mTempRect = new Rect(0,0,100,100);
	
		
		private UIObject GetUIObject
		{
			get
			{
				if (uiObject == null)
				{
					uiObject = GetComponent<UIObject>();
				}
				return uiObject;
			}
		}
		
		public Rect UIObjRect
		{
			get
			{
				return GetUIObject.rect;
			}
			set
			{
				GetUIObject.rect = value;
			}
		}
	
		protected override void OnUpdate (float factor, bool isFinished)
		{
			mTempRect.x = Mathf.Lerp( rectFrom.x, rectTo.x, factor);
			mTempRect.y = Mathf.Lerp( rectFrom.y, rectTo.y, factor);
			mTempRect.width  = Mathf.Lerp( rectFrom.width, rectTo.width, factor);
			mTempRect.height = Mathf.Lerp( rectFrom.height, rectTo.height, factor);
			
			UIObjRect = mTempRect;
		}
	
		public override void SetStartToCurrentValue ()
		{
			rectFrom = this.UIObjRect;
		}
		
		public override void SetEndToCurrentValue ()
		{
			rectTo = this.UIObjRect;
		}
	}
}
