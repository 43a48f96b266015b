// Stand-in for the widget UI plug-in: UIScrollView (moves the content below its clipping panel when
// dragged, keeping it within the panel), UIDragScrollView (hands an item's drags to its scroll view)
// and SpringPanel (eases a panel's content to a position over the frames).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour {
    public delegate void OnDragNotification();
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public UIProgressBar horizontalScrollBar, verticalScrollBar;
    public OnDragNotification onDragStarted, onDragFinished;

    UIPanel mPanel;
    bool mPressed, mDragStarted;

    public UIPanel panel => mPanel != null ? mPanel : (mPanel = GetComponent<UIPanel>());
    // The content's bounds in this object's space.
    public virtual Bounds bounds => NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
    public bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f);
    public bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f);
    public virtual bool shouldMoveHorizontally => bounds.size.x > ViewSize().x;
    public virtual bool shouldMoveVertically => bounds.size.y > ViewSize().y;
    Vector2 ViewSize() => panel != null ? panel.innerArea.size : Vector2.zero;

    // Bounds are measured anew at each use: nothing is cached.
    public void InvalidateBounds() { }

    // Moves the content by relative (in this object's space); the panel's visible area stays where it was.
    public virtual void MoveRelative(Vector3 relative) {
        transform.localPosition += relative;
        if (panel != null) {
            var co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
        UpdateScrollbars();
    }

    // Brings content that left the panel back inside it (at once, or by a spring); true when it moved.
    public bool RestrictWithinBounds(bool instant) {
        if (panel == null) return false;
        var b = bounds;
        Vector3 c = panel.CalculateConstrainOffset(b.min, b.max);
        if (!canMoveHorizontally) c.x = 0f;
        if (!canMoveVertically) c.y = 0f;
        if (c.sqrMagnitude <= 0.1f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring) {
            var pos = transform.localPosition + c;
            SpringPanel.Begin(panel.gameObject, new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z), 13f);
        } else {
            MoveRelative(c);
        }
        return true;
    }

    public void DisableSpring() {
        var sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    // Shows the content from amount x (0 its left edge, 1 its right edge) and y (0 its top, 1 its bottom).
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars) {
        if (panel == null) return;
        DisableSpring();
        var b = bounds;
        if (b.size.x == 0f && b.size.y == 0f) return;
        var a = panel.innerArea;
        float dx = canMoveHorizontally ? Mathf.Lerp(a.xMin - b.min.x, a.xMax - b.max.x, x) : 0f;
        float dy = canMoveVertically ? Mathf.Lerp(a.yMax - b.max.y, a.yMin - b.min.y, y) : 0f;
        MoveRelative(new Vector3(dx, dy, 0f));
        if (updateScrollbars) UpdateScrollbars();
    }
    // Back to the content's start (its top left).
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition() {
        if (NGUITools.GetActive(this)) SetDragAmount(0f, 0f, true);
    }

    // The scroll bars show where the visible area lies over the content and how much of it it covers.
    public void UpdateScrollbars() {
        if (panel == null) return;
        var b = bounds;
        var a = panel.innerArea;
        Bar(horizontalScrollBar, b.min.x, b.max.x, a.xMin, a.width, false);
        Bar(verticalScrollBar, b.min.y, b.max.y, a.yMin, a.height, true);
    }
    static void Bar(UIProgressBar bar, float min, float max, float viewMin, float view, bool inverted) {
        if (bar == null) return;
        float size = max - min, hidden = size - view;
        if (bar is UIScrollBar sb) sb.barSize = size > 0f ? Mathf.Clamp01(view / size) : 1f;
        if (hidden <= 0f) return;
        float v = Mathf.Clamp01((viewMin - min) / hidden);
        bar.value = inverted ? 1f - v : v;
    }

    // The pointer went down or up on the content: on release, content outside the panel springs back and onDragFinished is called.
    public void Press(bool pressed) {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed) {
            mPressed = true;
            mDragStarted = false;
            DisableSpring();
            return;
        }
        bool dragged = mDragStarted;
        mPressed = mDragStarted = false;
        if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None);
        if (dragged) onDragFinished?.Invoke();
    }

    // The current pointer's last move drags the content along the axes it may move on.
    public void Drag() {
        if (!enabled || !gameObject.activeInHierarchy || UICamera.currentTouch == null) return;
        if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically) return;
        if (!mPressed) Press(true);
        if (!mDragStarted) { mDragStarted = true; onDragStarted?.Invoke(); }
        var root = NGUITools.FindInParents<UIRoot>(gameObject);
        float adj = root != null ? root.pixelSizeAdjustment : 1f;
        var d = UICamera.currentTouch.delta * adj;
        var offset = new Vector3(
            movement == Movement.Custom ? d.x * customMovement.x : canMoveHorizontally ? d.x : 0f,
            movement == Movement.Custom ? d.y * customMovement.y : canMoveVertically ? d.y : 0f, 0f);
        MoveRelative(offset);
        if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring && panel != null && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(true);
    }
}

public class UIDragScrollView : MonoBehaviour {
    public UIScrollView scrollView;

    void Start() {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }
    void OnPress(bool pressed) {
        if (scrollView != null && NGUITools.GetActive(this)) scrollView.Press(pressed);
    }
    void OnDrag(Vector2 delta) {
        if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
    }
}

public class SpringPanel : MonoBehaviour {
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    // Each frame the content moves part of the way to target (the panel's visible area keeps its place); at the end onFinished is called.
    void Update() {
        var before = transform.localPosition;
        var after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        var scroll = GetComponent<UIScrollView>();
        if (scroll != null) scroll.MoveRelative(after - before);
        else {
            transform.localPosition = after;
            var panel = GetComponent<UIPanel>();
            if (panel != null) panel.clipOffset -= (Vector2)(after - before);
        }
        if (!done) return;
        enabled = false;
        onFinished?.Invoke();
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
        var sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
