/*
 * Shows the popup that reports a gear enhancement result, with a success layout or a failure
 * layout. Init must be called first to set the shine rotation and the parent tab that is notified
 * on close. SetData fills the texts, arranges the labels for the outcome and restarts the fade-in.
 * Update advances the fade and, once CouldClose is set from outside, closes the popup on a click
 * or touch end.
 */
using System;

using fortress;
using UnityEngine;

[System.Serializable]
public class EnhanceReultPage : UIObject
{
    public Label titleBg;
    public Label holeBg;
    public Label lvIcon;
    public Label lv;
    public Label desc;
    public Label resultBg;
    public Label resultBg1;
    public Label mightTxt;
    public Label might;
    public Label mightDesc;
    public RotateUI shineRight;
    public RotateUI shineLeft;

    /// <summary>
    /// mLv and mMight keep the last values passed to SetData.
    /// </summary>
    private int mLv;
    private int mMight;
    private bool successful;
    /// <summary>
    /// Set externally when the popup may be dismissed; ClosePage resets it so one tap closes the
    /// popup only once.
    /// </summary>
    public bool CouldClose;
    private float mAlpha;
    /// <summary>
    /// Alpha gain per second; for example 2.0 takes mAlpha from 0 to 1 in half a second.
    /// </summary>
    public float alphaSpeed;
    private StrengthenTab parentPage;

    public override void Update()
    {
        shineRight.Update();
        shineLeft.Update();

        if (CouldClose)
        {
            // Editor builds read the mouse button, device builds read the first touch ending.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    ClosePage();
                }
            }
            else if (Input.touchCount > 0 && Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended)
            {
                ClosePage();
            }
        }

        mAlpha += alphaSpeed * Time.deltaTime;
    }

    /// <summary>
    /// On success the parent plays its post-enhancement effects, on failure it only hides the ring
    /// particle.
    /// </summary>
    private void ClosePage()
    {
        SetVisible(false);
        if (successful)
            parentPage.PlayPostEffects();
        else
            parentPage.HideRingParticle();
        CouldClose = false;
    }

    public virtual void SetData(int _lv, int _might, bool _successful)
    {
        mLv = _lv;
        mMight = _might;
        successful = _successful;

        shineRight.Begin();
        shineLeft.Begin();

        lv.txt = mLv.ToString();
        might.txt = "+" + mMight;
        titleBg.txt = Data.getArString("Gear.Congratuations");
        mightTxt.txt = Data.getArString("Gear.GainMight");
        mightDesc.txt = Data.getArString("Gear.SkillPromoted");

        // The shine, title, level and skill line are shown only on success; the might rows appear
        // in both layouts.
        shineRight.SetVisible(successful);
        shineLeft.SetVisible(successful);
        titleBg.SetVisible(successful);
        lvIcon.SetVisible(successful);
        lv.SetVisible(successful);
        mightDesc.SetVisible(successful);

        // The success layout places the result rows lower and uses a taller background than the
        // failure layout.
        if (successful)
        {
            desc.txt = " ";
            resultBg1.rect.y = 335;
            resultBg1.rect.height = 115;
            resultBg.rect.y = 344;
            resultBg.rect.height = 96;
            mightTxt.rect.y = 344;
            might.rect.y = 343;
            holeBg.rect.y = 150;
            holeBg.rect.height = 340;
            desc.rect.y = 300;
        }
        else
        {
            desc.txt = Data.getArString("Gear.LvUpFailPopTitle");
            resultBg1.rect.y = 311;
            resultBg1.rect.height = 65;
            resultBg.rect.y = 320;
            resultBg.rect.height = 46;
            mightTxt.rect.y = 318;
            might.rect.y = 317;
            holeBg.rect.y = 261;
            holeBg.rect.height = 115;
            desc.rect.y = 271;
            holeBg.rect.y = 180;
            holeBg.rect.height = 250;
        }

        // Restarts the fade-in from fully transparent on each new result.
        mAlpha = 0;
    }

    /// <summary>
    /// The two shines turn at the same speed in opposite directions.
    /// </summary>
    public virtual void Init(StrengthenTab _parent)
    {
        shineRight.InitSpeed(20.0f, 1);
        shineLeft.InitSpeed(20.0f, -1);
        CouldClose = false;
        parentPage = _parent;
    }

    public override int Draw()
    {
        if (!visible)
            return 0;

        // The current GUI alpha is saved and restored after drawing, so only this popup fades and
        // later GUI drawing is not affected.
        float oldAlpha = GUI.color.a;
        Color color = GUI.color;
        color.a = mAlpha;
        GUI.color = color;

        GUI.BeginGroup(rect);
        holeBg.Draw();
        shineRight.Draw();
        shineLeft.Draw();
        titleBg.Draw();
        lvIcon.Draw();
        lv.Draw();
        desc.Draw();
        resultBg1.Draw();
        resultBg.Draw();
        mightTxt.Draw();
        might.Draw();
        mightDesc.Draw();

        color = GUI.color;
        color.a = oldAlpha;
        GUI.color = color;
        GUI.EndGroup();

        return 0;
    }
}
