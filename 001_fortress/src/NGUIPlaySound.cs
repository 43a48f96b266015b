/*
 * Plays a sound effect by clip name through SoundMgr in response to the NGUI event picked by the
 * trigger field. Hover, press, click and select respect canPlay, while enable and disable play
 * regardless; Play serves the Custom trigger when wired to an event delegate.
 */
using UnityEngine;

public class NGUIPlaySound : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        Custom,	// invokation need by call eventdelegate
        OnEnable,
        OnDisable,
    }


    public AudioClip audioClip;
    public Trigger trigger;

    /// <summary>
    /// Last hover or press state seen, used to drop repeated events with the same state for the
    /// OnMouseOver and OnPress triggers.
    /// </summary>
    private bool mIsOver;

    /// <summary>
    /// False when this component is disabled or an attached UIButton is disabled; with no button,
    /// an enabled component can play.
    /// </summary>
    bool canPlay { get { if (!enabled) return false; var btn = GetComponent<UIButton>(); return btn == null || btn.isEnabled; } }

    void OnEnable() { if (trigger == Trigger.OnEnable) PlayEffect(audioClip.name, false); }


    void OnDisable() { if (trigger == Trigger.OnDisable) PlayEffect(audioClip.name, false); }


    void OnHover(bool isOver)
    {
        if (trigger == Trigger.OnMouseOver)
        {
            if (mIsOver == isOver) return;
            mIsOver = isOver;
        }

        if (canPlay && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) PlayEffect(audioClip.name, false);
    }


    void OnPress(bool isPressed)
    {
        if (trigger == Trigger.OnPress)
        {
            if (mIsOver == isPressed) return;
            mIsOver = isPressed;
        }

        if (canPlay && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) PlayEffect(audioClip.name, false);
    }


    void OnClick() { if (canPlay && trigger == Trigger.OnClick) PlayEffect(audioClip.name, false); }


    /// <summary>
    /// Selection counts as hovering only under the controller scheme, while deselection always
    /// counts as leaving.
    /// </summary>
    void OnSelect(bool isSelected) { if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)) OnHover(isSelected); }


    public void Play() { PlayEffect(this.audioClip.name, false); }

    private void PlayEffect(string name, bool loop)
    {
        var smgr = SoundMgr.instance();
        if (smgr != null)
        {
            // Only the clip's name is passed on, and nothing plays when SoundMgr has no instance.
            smgr.PlayEffect(name, loop);
        }

    }
}
