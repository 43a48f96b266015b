// Stand-in for the widget UI plug-in: UIToggle, a checkbox (or, with a group number, a radio button).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer {
    public int group;
    public UIWidget activeSprite;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive = true, mStarted;

    // Set before Start, it is the starting state; after, it switches (a radio button is switched off by another of its group).
    public bool value {
        get => mStarted ? mIsActive : startsActive;
        set {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }
    public bool isChecked { get => value; set => this.value = value; }

    void Start() {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        // The starting state is applied as a change: onChange hears it.
        Set(startsActive);
    }

    void OnClick() {
        if (enabled) value = !value;
    }

    void Set(bool state) {
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (var other in FindObjectsOfType<UIToggle>())
                if (other != this && other.group == group && other.mStarted && other.mIsActive) other.Set(false);
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        EventDelegate.Execute(onChange);
    }
}
