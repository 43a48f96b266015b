/*
 * UIButtonColor subclass that swaps its UITexture's mainTexture to match the button state. OnInit
 * captures the current texture as normalTexture. SetState applies the colour change through the
 * base and then the state's texture. OnClick runs the onClick delegates while the static current
 * refers to this button. Whether the button is enabled is decided by its 3D or 2D collider,
 * falling back to the component's own enabled flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
	[RequireComponent(typeof(UITexture))]
	public class NGUITextureButton : UIButtonColor
	{
		/// <summary>
		/// Set only while onClick delegates run; a click arriving while it is set, such as one
		/// raised from another button's handler, is ignored.
		/// </summary>
		public static NGUITextureButton current;
		public bool dragHighlight = false;

        public UITexture btnUITexture;
		public Texture normalTexture;
		public Texture hoverTexture;
		public Texture pressedTexture;
		public Texture disableTexture;
        public bool pixelSnap = false;
		public List<EventDelegate> onClick = new List<EventDelegate>();

        protected override void OnInit()
        {
            base.OnInit();
            // mWidget comes from the base initialisation; RequireComponent ensures a UITexture is
            // present.
            btnUITexture = mWidget as UITexture;
            if (btnUITexture!=null)
            {
                // Overwrites any normalTexture set in the inspector with the texture the widget
                // starts with.
                normalTexture = btnUITexture.mainTexture;

            }
        }

        public override bool isEnabled
        {
            get
            {
                // A disabled component reports false whatever its colliders say.
                if (!enabled) return false;

                // The 3D collider is checked first, then a Collider2D.
                Collider col = collider;
                
                if (col && col.enabled)
                    return true;

                Collider2D col2 = GetComponent<Collider2D>();
                return col2 && col2.enabled;

            }
            set
            {
                // Setting the current value does nothing.
                if (isEnabled != value)
                {
                    Collider col = collider;

                    if (col != null)
                    {
                        col.enabled = value;
                        SetState(value ? State.Normal : State.Disabled, false);
                    }
                    else
                    {
                        Collider2D col2 = GetComponent<Collider2D>();

                        if (col2 != null)
                        {
                            col2.enabled = value;
                            SetState(value ? State.Normal : State.Disabled, false);
                        }
                        else
                        {
                            // With no collider at all, the component itself is toggled and no
                            // state change is applied here.
                            enabled = value;
                        }
                    }
                }
            }
        }

        protected override void OnEnable()
        {
            if (isEnabled)
            {
                // Before initialisation an enabled button leaves its state alone.
                if (mInitDone)
                {
                    if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                    {
                        OnHover(UICamera.selectedObject == gameObject);
                    }
                    else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse)
                    {
                        OnHover(UICamera.hoveredObject == gameObject);
                    }
                    else
                    {
                        SetState(State.Normal, false);
                    }
                } 
            }
            else
            {
                // Disabled buttons switch to the disabled look immediately rather than fading.
                SetState(State.Disabled, true);
            }

        }
        

		protected void SetTexture(Texture tex)
		{
            // A null texture for a state leaves the current texture in place; for example, an
            // unset hoverTexture keeps the normal texture on hover.
            if (btnUITexture != null && tex != null )
            {
                if(btnUITexture.mainTexture!=tex)
                {
                    btnUITexture.mainTexture = tex;
                    if (pixelSnap)
                    {
                        // MakePixelPerfect resizes the widget to the new texture's size.
                        btnUITexture.MakePixelPerfect();
                    }
                }                
            }
		}

		public override void SetState (State state, bool immediate)
		{
			base.SetState (state, immediate);

            if (btnUITexture != null)
			{
				switch (state)
				{
				    case State.Normal:
					   SetTexture( normalTexture);
					   break;
				    case State.Hover:
					   SetTexture(hoverTexture);
					   break;
				    case State.Pressed:
					   SetTexture(pressedTexture);
					   break;
				    case State.Disabled:
					   SetTexture(disableTexture);
					   break;
				}

                
		    }

		}

		protected override void OnDragOver()
		{
			// Drag highlight happens only if dragHighlight is set or the touch was pressed on this
			// button.
			if (isEnabled && (dragHighlight || UICamera.currentTouch.pressed == gameObject))
				base.OnDragOver();
		}

		/// <summary>
		/// If the object should support the "drag out" event, it should also highlight itself (or perform some other action).
		/// </summary>

		protected override void OnDragOut()
		{
			if (isEnabled && (dragHighlight || UICamera.currentTouch.pressed == gameObject))
				base.OnDragOut();
		}

		protected virtual void OnClick()
		{
			if (current == null && isEnabled)
			{
				current = this;
				// Returns to the normal look before the handlers run.
				SetState(State.Normal, true);
				EventDelegate.Execute(onClick);
				current = null;
			}
		}

	}
}
