/*
 * Decides whether a UIScrollView's content is smaller than its panel's clip region. If it is,
 * NGUI's restrictWithinPanel is turned off, and after every finished drag the content is moved
 * back to the bounds measured after a reset. RestrictContent attaches the component on demand.
 * RecalRestrictContent resolves the scroll view and panel, hooks onDragFinished, and runs
 * DoRecalRestrictContent through the shared coroutine helper. That routine repositions any child
 * grid, resets the scroll position, records ContentBounds and sets mNeedRestrict, which
 * OnDragFinish checks before DoRestrict moves the content back.
 */
using UnityEngine;
using System.Collections;

public class NGUIScrollViewContentRestrict : MonoBehaviour {
    UIScrollView mUIScrollView = null;
	UIGrid mUIGrid = null;
    UIPanel mPanel = null;

    /// <summary>
    /// Content bounds in the parent's space, captured right after ResetPosition; DoRestrict treats
    /// this as the resting position to return to.
    /// </summary>
    Bounds mContentBounds = new Bounds(Vector3.zero, Vector3.zero);
	bool mNeedRestrict = false;
	
    /// <summary>
    /// When true, DoRestrict jumps with MoveRelative instead of animating with a SpringPanel.
    /// </summary>
    public bool instant = false;

    /// <summary>
    /// Adds the component only when it is absent; a component found already on the object keeps its
    /// own mUIScrollView, or RecalRestrictContent falls back to GetComponent.
    /// </summary>
    static public void RestrictContent(UIScrollView uiScrollView) {
        NGUIScrollViewContentRestrict scrollViewRestrict = uiScrollView.GetComponent<NGUIScrollViewContentRestrict>();
        if (scrollViewRestrict == null) {
            scrollViewRestrict = uiScrollView.gameObject.AddComponent<NGUIScrollViewContentRestrict>();
            scrollViewRestrict.mUIScrollView = uiScrollView;
        }
        scrollViewRestrict.RecalRestrictContent();
    }

    public void RecalRestrictContent() {
		if (mUIScrollView == null) {
            mUIScrollView = GetComponent<UIScrollView>();
		}
		if (mUIScrollView == null) {
			return;
		}

        if (mPanel == null) {
            mPanel = mUIScrollView.GetComponent<UIPanel>();
        }
        if (mPanel == null) {
            return;
        }

		// Plain assignment replaces any handler already set on onDragFinished rather than adding
		// to it.
		mUIScrollView.onDragFinished = OnDragFinish;

		fortress.CoHelper.Instance.StartCo(DoRecalRestrictContent());
    }

	IEnumerator DoRecalRestrictContent() {
		if (mUIGrid == null) {
			mUIGrid = mUIScrollView.GetComponentInChildren<UIGrid>();
		}
		if (mUIGrid != null) {
			mUIGrid.Reposition();
		}
		// The reset runs before the bounds are measured, so ContentBounds describes the reset
		// position and not wherever the user last dragged to.
		mUIScrollView.ResetPosition();

		if (mUIScrollView == null) {
			yield break;
		}
		if (mUIScrollView.transform == null) {
			yield break;
		}
		if (mUIScrollView.transform.parent == null) {
			yield break;
		}

        ContentBounds = NGUIMath.CalculateRelativeWidgetBounds(mUIScrollView.transform.parent, mUIScrollView.transform, true);
		// Example: a horizontal view with a clip width of 400 and content 300 wide gives 300 <
		// 400, so the custom restriction is used; content with zero width never qualifies.
		if (ContentBounds.size.x > 0 && (
            (mUIScrollView.canMoveHorizontally && ContentBounds.size.x < mPanel.finalClipRegion.z) ||
            (mUIScrollView.canMoveVertically && ContentBounds.size.y < mPanel.finalClipRegion.w))) {
            mNeedRestrict = true;
            // NGUI's own within-panel restriction is switched off here so that it does not act
            // alongside DoRestrict; larger content falls through and turns it back on.
            mUIScrollView.restrictWithinPanel = false;
            yield break;
        }

        mNeedRestrict = false;

        mUIScrollView.restrictWithinPanel = true;
	}

	void OnDragFinish() {
		if (enabled && mNeedRestrict) {
			DoRestrict(true, true);
		}
	}

	void DoRestrict(bool horizontal, bool vertical) {
        Vector3 relative = Vector3.zero;
        Transform trans = mUIScrollView.transform;

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(trans.parent, trans);
        // Offset from the current centre back to the recorded one, with z dropped. Example:
        // recorded centre x 0 and current x 50 give relative.x = -50.
        relative = new Vector3(ContentBounds.center.x - bounds.center.x, ContentBounds.center.y - bounds.center.y, 0f);

        if (!horizontal)
        {
            relative.x = 0;
        }

        if (!vertical)
        {
            relative.y = 0;
        }

        // Offsets whose length is 1 unit or less are ignored.
        if (relative.sqrMagnitude > 1)
        {
            if (!instant && mUIScrollView.dragEffect == UIScrollView.DragEffect.MomentumAndSpring)
            {
                // The spring target is rounded to whole units before SpringPanel animates it with
                // strength 13.
                Vector3 pos = trans.localPosition + relative;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                SpringPanel.Begin(mPanel.gameObject, pos, 13f);
            }
            else
            {
                mUIScrollView.MoveRelative(relative);
            }
        }
	}

	Bounds ContentBounds {
		get {
            return mContentBounds;
        }
		set {
			mContentBounds = value;
		}
	}

    /// <summary>
    /// Also runs the calculation once when the component starts, which covers components added in
    /// the editor or by NGUIScrollViewExt.
    /// </summary>
    void Start() {
        RecalRestrictContent();
    }
}
