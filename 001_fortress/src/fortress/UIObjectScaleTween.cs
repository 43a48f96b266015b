/*
 * A UITweener subclass that scales a UIObject's rect about its centre. Awake records the original
 * rect, and the Width and Height scale factors resize it from that snapshot so the centre stays
 * fixed.
 */
using UnityEngine;

namespace fortress
{
	public  class UIObjectScaleTween:UITweener
	{
		[SerializeField]
        private UIObject uiObject;
	
		public float widthFrom = 1f;
		public float widthtTo  = 1f;
		
		public  float heightFrom = 1f;
		public  float heightTo   = 1f;
		
		
		private float mWidthScale  = 1f;
		private float mHeightScale = 1f;
		
		private Rect  originRect = new Rect(0,0,100,100);
	
		void Awake()
		{
			if (uiObject == null)
			{
				uiObject = GetComponent<UIObject>();
			}
			// Scaling always starts from this snapshot, so the next update overwrites any later
			// change made to the rect's position or size.
			originRect = uiObject.rect;
		}
		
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
		
		public float Width
		{
			get
			{
				return mWidthScale;
			}
			set
			{
				mWidthScale = value;
				// x shifts by half the width that is lost, which keeps the centre in place. For
				// example, x=0, width=100 and scale 0.5 give x=25 and width=50.
				uiObject.rect.x = originRect.x + originRect.width / 2.0f * (1 - mWidthScale);
				uiObject.rect.width = originRect.width * mWidthScale;
			}
		}
		
		public float Height
		{
			get
			{
				return mHeightScale;
			}
			set
			{
				mHeightScale = value;
				// The same centring applies vertically. For example, y=0, height=40 and scale 0.5
				// give y=10 and height=20.
				uiObject.rect.y = originRect.y + originRect.height / 2.0f * (1 - mHeightScale);
				uiObject.rect.height = originRect.height * mHeightScale;
			}
		}
	
		protected override void OnUpdate (float factor, bool isFinished)
		{
			Width       = Mathf.Lerp( widthFrom, widthtTo, factor);
			Height  = Mathf.Lerp( heightFrom, heightTo, factor);
		}
	
		public override void SetStartToCurrentValue ()
		{
			widthFrom  = this.Width;
			heightFrom = this.Height;
		}
		
		public override void SetEndToCurrentValue ()
		{
			widthtTo  = this.Width;
			heightTo = this.Height;
		}
	}
}
