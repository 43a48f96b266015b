// Stand-in for the widget UI plug-in: UIWidget, a rectangle drawn by a panel (colour, size, depth, pivot).
using UnityEngine;

public class UIWidget : UIRect {
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    protected Color mColor = Color.white;
    protected Pivot mPivot = Pivot.Center;
    protected int mWidth = 100, mHeight = 100, mDepth;
    UIPanel mPanel;

    public Color color { get => mColor; set => mColor = value; }
    public override float alpha { get => mColor.a; set { var c = mColor; c.a = value; color = c; } }
    public int depth { get => mDepth; set => mDepth = value; }
    public Pivot pivot { get => mPivot; set => mPivot = value; }
    public Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);
    public virtual int width { get => mWidth; set => SetDimensions(value, mHeight); }
    public virtual int height { get => mHeight; set => SetDimensions(mWidth, value); }
    public virtual Texture mainTexture { get => null; set { } }
    public virtual Material material { get => null; set { } }

    public void SetDimensions(int w, int h) {
        w = Mathf.Max(w, 2); h = Mathf.Max(h, 2);
        mWidth = w; mHeight = h;
    }
    // Gives the widget the rectangle left/bottom/width/height in its parent's space, keeping its pivot.
    internal void SetRect(float x, float y, float w, float h) {
        var po = pivotOffset;
        var p = transform.localPosition;
        transform.localPosition = new Vector3(x + po.x * w, y + po.y * h, p.z);
        SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h));
    }

    // Bottom-left, top-left, top-right, bottom-right, around the pivot.
    public Vector3[] localCorners {
        get {
            var po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }
    public override Vector3[] worldCorners {
        get {
            var c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    public UIPanel panel {
        get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; }
        set => mPanel = value;
    }

    // Sizes the widget to its content (a sprite's or texture's pixels); a plain widget keeps its size.
    public virtual void MakePixelPerfect() {
        var p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
    }
    protected virtual void OnEnable() { mPanel = null; }
    protected virtual void OnDisable() { mPanel = null; }
}
