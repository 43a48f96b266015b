/*
 * Extends UIScrollView with a restriction policy and with resistance when content is dragged past
 * the panel edge. Start applies the policy and caches the panel's clip rectangle in the parent's
 * space. MoveRelative then scales down each axis of a drag whose content edge is already inside
 * the clip area on that side. ResetPosition reapplies the policy and either hands off to
 * NGUIScrollViewContentRestrict or repositions the child grid before calling the base reset.
 */
using UnityEngine;
using System.Collections;
using Ft = fortress;
using fortress;

namespace fortress.Views.Common {
	public class NGUIScrollViewExt : UIScrollView {
		public enum RestrictPolicy {
			NonRestrict,
			RestrictWithPanel,
			RestrictContent,
		}

		public NGUIScrollViewContentRestrict contentRestrict = null;
		public UIGrid uiGrid = null;
		public RestrictPolicy restrictPolicy = RestrictPolicy.RestrictWithPanel;
        /// <summary>
        /// Fraction of a drag kept once content is past an edge; 0.1 keeps one tenth.
        /// </summary>
        public float outBoundMoveReduce = 0.1f;

		/// <summary>
		/// Clip-rectangle corners in the parent's local space; they are computed once in Start, so
		/// later panel resizing is not reflected.
		/// </summary>
		private Vector3 minPanelArea = Vector3.zero;
		private Vector3 maxPanelArea = Vector3.zero;

		void Start() {
			HandleRestrictPolicy();
			CalPanelBoundsVal();
		}

		void HandleRestrictPolicy() {
			switch(restrictPolicy) {
			case RestrictPolicy.NonRestrict:
				restrictWithinPanel = false;
				break;
			case RestrictPolicy.RestrictWithPanel:
				restrictWithinPanel = true;
				break;
			case RestrictPolicy.RestrictContent:
				restrictWithinPanel = true;
				if (contentRestrict == null) {
					// RestrictContent keeps restrictWithinPanel on here; the attached restrictor
					// may turn it off after measuring.
					contentRestrict = gameObject.AddComponent<NGUIScrollViewContentRestrict>();
				}
				break;
			}
		}

		void CalPanelBoundsVal() {
			UIPanel panel = GetComponent<UIPanel>();
			Vector4 clip = panel.finalClipRegion;
			float hf = clip.z * 0.5f;
	        float vf = clip.w * 0.5f;
	        // Example: a clip region of (0, 0, 400, 300) gives min (-200, -150) and max (200, 150)
	        // before conversion.
	        minPanelArea = new Vector3(clip.x - hf, clip.y - vf, 0f);
	        maxPanelArea = new Vector3(clip.x + hf, clip.y + vf, 0f);
			// Converts from panel-local space through world space to the parent's space, matching
			// bounds plus localPosition used in MoveRelative.
			minPanelArea = transform.TransformPoint(minPanelArea);
			minPanelArea = transform.parent.InverseTransformPoint(minPanelArea);
			maxPanelArea = transform.TransformPoint(maxPanelArea);
			maxPanelArea = transform.parent.InverseTransformPoint(maxPanelArea);
		}

		public override void MoveRelative (Vector3 relative) {
            if (relative.y < 0.0f) {
                // Example: bounds.max.y 100 and localPosition.y 20 give contentUp 120; with
                // maxPanelArea.y 150 the content top is inside the panel, so a drag of -10 becomes
                // -1.
                float contentUp = bounds.max.y + transform.localPosition.y;
                if (contentUp < maxPanelArea.y) {
                    relative.y *= outBoundMoveReduce;
                }
            }
            else if (relative.y > 0.0f) {
                float contentDown = bounds.min.y + transform.localPosition.y;
                if (contentDown > minPanelArea.y) {
                    relative.y *= outBoundMoveReduce;
                }
            }

            // The horizontal checks mirror the vertical ones, using max.x for leftward drags and
            // min.x for rightward ones.
            if (relative.x < 0.0f) {
                float contentLeft = bounds.max.x + transform.localPosition.x;
                if (contentLeft < maxPanelArea.x) {
                    relative.x *= outBoundMoveReduce;
                }
            }
            else if (relative.x > 0.0f) {
                float contentRight = bounds.min.x + transform.localPosition.x;
                if (contentRight > minPanelArea.x) {
                    relative.x *= outBoundMoveReduce;
                }
            }

            base.MoveRelative(relative);
        }

		/// <summary>
		/// Hides rather than overrides the base method, so a call through a UIScrollView reference
		/// reaches the base reset instead; DisableSpring first stops any running SpringPanel.
		/// </summary>
		public void ResetPosition() {
			DisableSpring();
			HandleRestrictPolicy();
			if (restrictPolicy == RestrictPolicy.RestrictContent && contentRestrict != null) {
				contentRestrict.RecalRestrictContent();
			} else {
				CoHelper.Instance.StartCo(DoReposition());
			}
		}

		IEnumerator DoReposition() {
			// Guards against the view having been destroyed, since the coroutine is started
			// through CoHelper rather than on this component.
			if (this == null || transform == null) {
				yield break;
			}
			if (uiGrid == null) {
				uiGrid = GetComponentInChildren<UIGrid>();
			}
			if (uiGrid != null) {
				uiGrid.Reposition();
			}
			if (this == null || transform == null) {
				yield break;
			}
			base.ResetPosition();
		}

		/// <summary>
		/// Lays out the grid without resetting the scroll position, except that under
		/// RestrictContent the restrictor's recalculation also resets it.
		/// </summary>
		public void ResetUIGrid() {
			if (uiGrid == null) {
				uiGrid = GetComponentInChildren<UIGrid>();
			}
			if (uiGrid != null) {
				uiGrid.Reposition();
			}
			if (restrictPolicy == RestrictPolicy.RestrictContent && contentRestrict != null) {
				contentRestrict.RecalRestrictContent();
			}
		}
	}
}
