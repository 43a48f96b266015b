// Stand-in for the widget UI plug-in: UIGrid, which places its children in rows and columns of fixed-size cells.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer {
    public delegate void OnReposition();
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool hideInactive = true;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    bool mReposition;

    // Asks for a Reposition in the next Update.
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public BetterList<Transform> GetChildList() => ChildList(transform, hideInactive, sorting, onCustomSort);

    // The children that take a cell (active ones, unless hideInactive is off), in the sort order (UITable's too).
    internal static BetterList<Transform> ChildList(Transform parent, bool hideInactive, Sorting sorting, Comparison<Transform> onCustomSort) {
        var list = new BetterList<Transform>();
        foreach (Transform t in parent) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        switch (sorting) {
            case Sorting.Alphabetic: Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) Sort(list, onCustomSort); break;
        }
        return list;
    }
    // A stable sort: children that compare equal keep their order.
    static void Sort(List<Transform> list, Comparison<Transform> cmp) {
        var order = new Dictionary<Transform, int>();
        for (int i = 0; i < list.Count; i++) order[list[i]] = i;
        list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : order[a].CompareTo(order[b]); });
    }

    public Transform GetChild(int index) {
        var list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    // Takes the child out of the grid (it leaves this object) and lays out the rest.
    public bool RemoveChild(Transform t) {
        if (t == null || t.parent != transform) return false;
        t.parent = null;
        Reposition();
        return true;
    }

    protected virtual void Start() => Reposition();
    protected virtual void Update() {
        if (mReposition) Reposition();
    }

    // Cell i of n goes to column i % maxPerLine, row i / maxPerLine (rows and columns swap when Vertical),
    // each cellWidth right and cellHeight down of the last; the block is then moved to the pivot.
    [ContextMenu("Execute")]
    public virtual void Reposition() {
        mReposition = false;
        var list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (var t in list) {
            float z = t.localPosition.z;
            if (arrangement == Arrangement.CellSnap) {
                var p = t.localPosition;
                if (cellWidth > 0) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
                t.localPosition = p;
                continue;
            }
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
        if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap && list.Count > 0) {
            var po = NGUIMath.GetPivotOffset(pivot);
            float w = (arrangement == Arrangement.Horizontal ? maxX : maxY) * cellWidth;
            float h = (arrangement == Arrangement.Horizontal ? maxY : maxX) * cellHeight;
            float dx = Mathf.Lerp(0f, w, po.x), dy = Mathf.Lerp(-h, 0f, po.y);
            foreach (var t in list) {
                var p = t.localPosition;
                t.localPosition = new Vector3(p.x - dx, p.y - dy, p.z);
            }
        }
        onReposition?.Invoke();
    }
}
