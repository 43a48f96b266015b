// Stand-in for the widget UI plug-in: the tweens of a transform's position and scale and of a widget's or panel's alpha.
using UnityEngine;

public class TweenPosition : UITweener {
    public Vector3 from, to;
    public bool worldSpace;

    public Vector3 value {
        get => worldSpace ? transform.position : transform.localPosition;
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }
    protected override void OnUpdate(float factor, bool isFinished) => value = from * (1f - factor) + to * factor;
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenScale : UITweener {
    public Vector3 from = Vector3.one, to = Vector3.one;
    public bool updateTable;
    UITable mTable;

    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }
    // With updateTable, the table above the object lays itself out again as the scale changes.
    protected override void OnUpdate(float factor, bool isFinished) {
        value = from * (1f - factor) + to * factor;
        if (!updateTable) return;
        if (mTable == null) mTable = NGUITools.FindInParents<UITable>(gameObject);
        if (mTable != null) mTable.repositionNow = true;
    }
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}

public class TweenAlpha : UITweener {
    public float from = 1f, to = 1f;
    UIRect mRect;

    // The alpha of the widget or panel on this object (or the first below it).
    public float value {
        get { var r = Rect(); return r != null ? r.alpha : 1f; }
        set { var r = Rect(); if (r != null) r.alpha = value; }
    }
    UIRect Rect() {
        if (mRect == null) mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
        return mRect;
    }
    protected override void OnUpdate(float factor, bool isFinished) => value = Mathf.Lerp(from, to, factor);
    public override void SetStartToCurrentValue() => from = value;
    public override void SetEndToCurrentValue() => to = value;
}
