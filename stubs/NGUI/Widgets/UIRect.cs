// Stand-in for the widget UI plug-in: UIRect, the base of widgets and panels (alpha, corners, anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
    // One edge's anchor: the edge sits at relative (0 = the target's low edge, 1 = its high edge) of the target, plus absolute pixels.
    public class AnchorPoint {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;
    public abstract float alpha { get; set; }
    public abstract Vector3[] worldCorners { get; }
    public bool isAnchored => leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target;

    public void SetAnchor(Transform t) {
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        if (t != null) ResetAndUpdateAnchors();
    }

    // A redraw request: nothing is drawn here.
    public virtual void Invalidate(bool includeChildren) { }
    // Places the anchored edges from the targets' widget bounds (in the parent's space).
    public void ResetAndUpdateAnchors() {
        if (!isAnchored || !(this is UIWidget w)) return;
        var parent = transform.parent;
        var c = w.localCorners;
        float l = transform.localPosition.x + c[0].x, r = transform.localPosition.x + c[2].x;
        float b = transform.localPosition.y + c[0].y, t = transform.localPosition.y + c[2].y;
        Edge(leftAnchor, parent, 0, ref l);
        Edge(rightAnchor, parent, 0, ref r);
        Edge(bottomAnchor, parent, 1, ref b);
        Edge(topAnchor, parent, 1, ref t);
        w.SetRect(l, b, r - l, t - b);
    }
    static void Edge(AnchorPoint a, Transform parent, int axis, ref float edge) {
        if (a.target == null) return;
        var rel = parent != null ? parent : a.target;
        var tb = NGUIMath.CalculateRelativeWidgetBounds(rel, a.target);
        float lo = axis == 0 ? tb.min.x : tb.min.y, hi = axis == 0 ? tb.max.x : tb.max.y;
        edge = Mathf.Lerp(lo, hi, a.relative) + a.absolute;
    }
}
