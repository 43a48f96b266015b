// Stand-in for the widget UI plug-in: UIProgressBar (a value 0..1 shown by a foreground widget), UISlider
// (one the user drags) and UIScrollBar (one whose bar covers barSize of its length).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer {
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    public UIWidget foregroundWidget, backgroundWidget;
    public FillDirection fillDirection = FillDirection.LeftToRight;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    protected float mValue = 1f;
    float mAlpha = 1f;

    // Kept between 0 and 1 (and on a step, with steps); a change moves the foreground and calls onChange.
    public float value {
        get => numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue;
        set {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            float before = this.value;
            mValue = v;
            if (before == this.value) return;
            ForceUpdate();
            EventDelegate.Execute(onChange);
        }
    }
    // The alpha of the bar's widgets.
    public float alpha {
        get => mAlpha;
        set {
            mAlpha = value;
            foreach (var w in new[] { foregroundWidget, backgroundWidget }) if (w != null) w.alpha = value;
        }
    }

    // A filled sprite shows the value as its fill; another widget by its length against the background's.
    public virtual void ForceUpdate() {
        if (foregroundWidget is UISprite s && s.type == UISprite.Type.Filled) s.fillAmount = value;
        else Stretch(value);
    }
    // The foreground takes part of the background's length.
    protected void Stretch(float part) {
        if (foregroundWidget == null || backgroundWidget == null) return;
        if (fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft) foregroundWidget.width = Mathf.RoundToInt(backgroundWidget.width * part);
        else foregroundWidget.height = Mathf.RoundToInt(backgroundWidget.height * part);
    }
    protected virtual void Start() => ForceUpdate();
}

public class UISlider : UIProgressBar {
    public float sliderValue { get => value; set => this.value = value; }
}

public class UIScrollBar : UIProgressBar {
    float mSize = 1f;
    public float barSize { get => mSize; set { float v = Mathf.Clamp01(value); if (mSize != v) { mSize = v; ForceUpdate(); } } }

    public override void ForceUpdate() => Stretch(mSize);
}
