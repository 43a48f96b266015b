// Stand-in for the widget UI plug-in: NGUIMath, the geometry helpers (widget bounds, texture coordinates, constraints).
using UnityEngine;

public static class NGUIMath {
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) => CalculateRelativeWidgetBounds(trans, trans, false);
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) => CalculateRelativeWidgetBounds(trans, trans, considerInactive);
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) => CalculateRelativeWidgetBounds(relativeTo, content, false);

    // The bounds of the widgets below content (their corners), in the local space of relativeTo; empty at the origin when there are none.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive) {
        if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (var w in content.GetComponentsInChildren<UIWidget>(considerInactive)) {
            if (!considerInactive && !w.enabled) continue;
            foreach (var corner in w.worldCorners) {
                var p = relativeTo.InverseTransformPoint(corner);
                if (!any) { min = max = p; any = true; continue; }
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
        if (!any) return new Bounds(Vector3.zero, Vector3.zero);
        var b = new Bounds(min, Vector3.zero);
        b.Encapsulate(max);
        return b;
    }

    // A rectangle in pixels of a texture as texture coordinates (0..1, origin bottom left; pixel rows count from the top).
    public static Rect ConvertToTexCoords(Rect rect, int width, int height) {
        if (width == 0 || height == 0) return rect;
        return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
    }

    // The offset that brings the rectangle min..max inside the area; a rectangle larger than the area is brought to cover it.
    public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea) {
        var offset = Vector2.zero;
        for (int i = 0; i < 2; i++) {
            float diff = (maxRect[i] - minRect[i]) - (maxArea[i] - minArea[i]);
            float lo = minArea[i], hi = maxArea[i];
            if (diff > 0f) { lo -= diff; hi += diff; }
            float o = 0f;
            if (minRect[i] < lo) o += lo - minRect[i];
            if (maxRect[i] > hi) o -= maxRect[i] - hi;
            if (i == 0) offset.x = o; else offset.y = o;
        }
        return offset;
    }

    // Moves from towards to by a spring of the given strength over delta seconds, the same for any frame rate.
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float delta) {
        float t = 1f - (float)System.Math.Exp(-strength * delta);
        return from + (to - from) * t;
    }

    // The offset of a pivot within a rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv) {
        float x = pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft ? 0f
            : pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight ? 1f : 0.5f;
        float y = pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight ? 0f
            : pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight ? 1f : 0.5f;
        return new Vector2(x, y);
    }
}
