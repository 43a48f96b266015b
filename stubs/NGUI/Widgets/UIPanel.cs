// Stand-in for the widget UI plug-in: UIPanel (draws the widgets below it: alpha, depth, clipping),
// UIDrawCall (its clipping kinds) and UIRoot (the top of a UI, scaled to a screen height).
using UnityEngine;

public class UIPanel : UIRect {
    public delegate void OnClippingMoved(UIPanel panel);

    float mAlpha = 1f;
    int mDepth;
    UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    Vector2 mClipOffset = Vector2.zero;
    Vector2 mClipSoftness = new Vector2(4f, 4f);

    public OnClippingMoved onClipMove;

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public int depth { get => mDepth; set => mDepth = value; }
    public UIDrawCall.Clipping clipping { get => mClipping; set => mClipping = value; }
    public Vector4 baseClipRegion { get => mClipRange; set => mClipRange = value; }
    public Vector2 clipSoftness { get => mClipSoftness; set => mClipSoftness = value; }
    // Moving the clip offset moves the visible area over the content (scroll views move both the other way).
    public Vector2 clipOffset {
        get => mClipOffset;
        set {
            if (mClipOffset == value) return;
            mClipOffset = value;
            onClipMove?.Invoke(this);
        }
    }
    // Centre x/y and size z/w of the visible area in the panel's space; without clipping, the screen in UI pixels.
    public Vector4 finalClipRegion {
        get {
            if (mClipping == UIDrawCall.Clipping.None) {
                var root = NGUITools.FindInParents<UIRoot>(gameObject);
                float adj = root != null ? root.pixelSizeAdjustment : 1f;
                return new Vector4(0f, 0f, Screen.width * adj, Screen.height * adj);
            }
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }
    public float width => finalClipRegion.z;
    public float height => finalClipRegion.w;

    // Bottom-left, top-left, top-right, bottom-right of the visible area.
    public override Vector3[] worldCorners {
        get {
            var r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
            var c = new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    // The visible area less its soft edges, in the panel's space.
    internal Rect innerArea {
        get {
            var r = finalClipRegion;
            var s = mClipping == UIDrawCall.Clipping.SoftClip ? mClipSoftness : Vector2.zero;
            return new Rect(r.x - r.z * 0.5f + s.x, r.y - r.w * 0.5f + s.y, r.z - 2f * s.x, r.w - 2f * s.y);
        }
    }

    // The offset that brings the rectangle min..max (in the panel's space) inside the visible area, soft edges left out.
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max) {
        var a = innerArea;
        return NGUIMath.ConstrainRect(min, max, a.min, a.max);
    }
}

public class UIDrawCall : MonoBehaviour {
    public enum Clipping { None = 0, TextureMask = 1, AlphaClip = 2, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIRoot : MonoBehaviour {
    public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;

    // The screen height in UI pixels: the fixed height, or the screen's own kept between the limits.
    public int activeHeight {
        get {
            if (scalingStyle != Scaling.PixelPerfect) return manualHeight;
            return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
        }
    }
    // UI pixels per screen pixel.
    public float pixelSizeAdjustment => Screen.height > 0 ? (float)activeHeight / Screen.height : 1f;
}
