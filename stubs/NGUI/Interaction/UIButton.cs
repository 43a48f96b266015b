// Stand-in for the widget UI plug-in: UIWidgetContainer (base of the controls and layouts), UIButtonColor
// (tints its target widget by state: normal, hover, pressed, disabled) and UIButton (also swaps sprites and
// calls its onClick delegates when clicked).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer {
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected Color mDefaultColor;
    protected bool mInitDone;
    protected UIWidget mWidget;
    protected State mState = State.Normal;

    // Enabled while the component is, and its collider (if any) too.
    public virtual bool isEnabled {
        get {
            if (!enabled) return false;
            var col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set {
            if (isEnabled == value) return;
            var col = GetComponent<Collider>();
            if (col != null) { col.enabled = value; SetState(value ? State.Normal : State.Disabled, false); }
            else enabled = value;
        }
    }

    protected virtual void OnInit() {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
    }
    protected virtual void Awake() { if (!mInitDone) OnInit(); }
    protected virtual void OnEnable() {
        if (!mInitDone) OnInit();
        SetState(isEnabled ? (UICamera.hoveredObject == gameObject ? State.Hover : State.Normal) : State.Disabled, true);
    }
    protected virtual void OnDisable() {
        if (mInitDone && tweenTarget != null) SetState(State.Normal, true);
    }
    protected virtual void OnHover(bool isOver) {
        if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
    }
    protected virtual void OnPress(bool isPressed) {
        if (!isEnabled) return;
        SetState(isPressed ? State.Pressed : UICamera.hoveredObject == gameObject ? State.Hover : State.Normal, false);
    }
    protected virtual void OnDragOver() { if (isEnabled) SetState(State.Pressed, false); }
    protected virtual void OnDragOut() { if (isEnabled) SetState(State.Normal, false); }

    public virtual void SetState(State state, bool instant) {
        if (!mInitDone) OnInit();
        if (mState == state) return;
        mState = state;
        UpdateColor();
    }
    // The colour changes at once: no renderer shows a fade.
    void UpdateColor() {
        if (mWidget == null) return;
        switch (mState) {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor {
    static UIButton current;
    public string hoverSprite, pressedSprite, disabledSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    UISprite mSprite;
    string mNormalSprite;

    // The sprite shown in the normal state (the target sprite's own at first).
    public string normalSprite {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
        }
    }

    protected override void OnInit() {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null) mNormalSprite = mSprite.spriteName;
    }

    public override void SetState(State state, bool instant) {
        base.SetState(state, instant);
        if (mSprite == null) return;
        string name = state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : state == State.Disabled ? disabledSprite : mNormalSprite;
        mSprite.spriteName = string.IsNullOrEmpty(name) ? mNormalSprite : name;
    }

    // Calls the onClick delegates; a click inside one of them does not call another button's.
    protected virtual void OnClick() {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }
}
