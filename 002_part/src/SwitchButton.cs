/*
 * Toggle button that swaps its background texture between on and off states and draws a matching
 * caption over itself. Click flips the state first, then, if m_onClick is set, passes clickParam
 * to the Click overload.
 */
using System;
using UnityEngine;

[Serializable]
public class SwitchButton : Button
{
    public Texture2D textureOn;
    public Texture2D textureOff;
    public GUIStyle styleOn;
    public GUIStyle styleOff;
    public Rect textRectOn;
    public Rect textRectOff;
    public string textOn;
    public string textOff;
    public bool on;

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Start and Update are overridden empty, so the base versions do not run.
    /// </summary>
    public override void Start()
    {
    }

    public override void Update()
    {
    }

    public virtual void SetOn(bool b)
    {
        // Changes only mystyle's normal background; styleOn and styleOff are used only by the
        // caption.
        this.on = b;
        if (this.on)
        {
            this.mystyle.normal.background = this.textureOn;
        }
        else
        {
            this.mystyle.normal.background = this.textureOff;
        }
    }

    public override int Draw()
    {
        if (this.visible)
        {
            if ((Event.current.type != EventType.Repaint) && this.disabled)
            {
                return 0;
            }
            FontMgr.SetStyleFont(this.mystyle, this.font);
            FontMgr.SetStyleFont(this.styleOn, this.font);
            FontMgr.SetStyleFont(this.styleOff, this.font);
            if (GUI.Button(this.rect, string.Empty, this.mystyle))
            {
                this.Click();
            }
            // Inside the group, textRectOn and textRectOff are relative to the button's rect.
            GUI.BeginGroup(this.rect);
            if (this.on)
            {
                GUI.Label(this.textRectOn, this.textOn, this.styleOn);
            }
            else
            {
                GUI.Label(this.textRectOff, this.textOff, this.styleOff);
            }
            GUI.EndGroup();
        }
        return 0;
    }

    public override int Click()
    {
        this.SetOn(!this.on);
        if (this.m_onClick != null)
        {
            this.Click(this.clickParam);
        }
        return 0;
    }
}
