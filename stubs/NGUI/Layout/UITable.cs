// Stand-in for the widget UI plug-in: UITable, which places its children in columns and rows sized by
// the children's own widget bounds, with padding around each.
using System;
using UnityEngine;

public class UITable : UIWidgetContainer {
    public delegate void OnReposition();
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    // The two Sorting enums name the same orders in the same places.
    public BetterList<Transform> GetChildList() => UIGrid.ChildList(transform, hideInactive, (UIGrid.Sorting)sorting, onCustomSort);

    protected virtual void Start() => Reposition();
    protected virtual void Update() {
        if (mReposition) Reposition();
    }

    // Each column is as wide as its widest child and each row as tall as its tallest, plus padding on
    // both sides; a child's bounds start at its cell's top-left corner (bottom-left going Up).
    [ContextMenu("Execute")]
    public virtual void Reposition() {
        mReposition = false;
        var list = GetChildList();
        int cols = columns > 0 ? columns : Math.Max(list.Count, 1);
        int rows = (list.Count + cols - 1) / cols;
        var bounds = new Bounds[list.Count];
        var colW = new float[cols];
        var rowH = new float[Math.Max(rows, 1)];
        for (int i = 0; i < list.Count; i++) {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], !hideInactive);
            var s = bounds[i].size;
            colW[i % cols] = Mathf.Max(colW[i % cols], s.x);
            rowH[i / cols] = Mathf.Max(rowH[i / cols], s.y);
        }
        for (int i = 0; i < list.Count; i++) {
            int c = i % cols, r = i / cols;
            float x = padding.x, y = padding.y;
            for (int k = 0; k < c; k++) x += colW[k] + padding.x * 2f;
            for (int k = 0; k < r; k++) y += rowH[k] + padding.y * 2f;
            var b = bounds[i];
            var p = list[i].localPosition;
            p.x = x - b.min.x;
            p.y = direction == Direction.Down ? -y - b.max.y : y - b.min.y;
            list[i].localPosition = p;
        }
        onReposition?.Invoke();
    }
}
