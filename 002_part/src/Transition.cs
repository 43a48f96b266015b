using System;
using UnityEngine;

/// <summary>
/// Moves menus in and out over frames ("trans_up"). StartTrans takes the menu that leaves (or
/// stays under) and the menu that comes; then FadeinUpdate is called each step until IsFin to
/// bring the new menu up from the bottom of the screen to its rect, or FadeoutUpdate to send the
/// current menu down off the screen, over duration seconds. At the end the menus get their rects
/// back, the coming menu is enabled, the leaving one hidden, and the transition holds no menus.
/// </summary>
[Serializable]
public class Transition
{
	protected UIObject m_curMenu;

	protected UIObject m_nextMenu;

	protected Rect rectCurMenu;

	protected Rect rectNextMenu;

	protected bool m_bFin = true;

	public float duration = 0.3f;

	protected float m_timer;

	public virtual void StartTrans(UIObject curMenu, UIObject nextMenu)
	{
		m_curMenu = curMenu;
		m_nextMenu = nextMenu;
		if (curMenu != null)
			rectCurMenu = curMenu.rect;
		if (nextMenu != null)
			rectNextMenu = nextMenu.rect;
		m_timer = 0f;
		m_bFin = false;
	}

	public virtual bool IsFin()
	{
		return m_bFin;
	}

	public virtual void FadeinUpdate()
	{
		if (IsFin())
			return;

		m_timer += Time.deltaTime;
		float percent = duration > 0f ? Mathf.Clamp01(m_timer / duration) : 1f;
		if (m_nextMenu != null)
			SlideTo(m_nextMenu, rectNextMenu, 1f - Ease(percent));

		if (percent >= 1f)
		{
			if (m_nextMenu != null)
			{
				m_nextMenu.rect = rectNextMenu;
				m_nextMenu.SetDisabled(false);
			}
			m_curMenu = null;
			m_nextMenu = null;
			m_bFin = true;
		}
	}

	public virtual void FadeoutUpdate()
	{
		if (IsFin())
			return;

		m_timer += Time.deltaTime;
		FadeoutPercent(duration > 0f ? (int)(100f * m_timer / duration) : 100);
	}

	/// <summary>
	/// Finishes a running fade-out at once.
	/// </summary>
	public virtual void FadeOut2End()
	{
		FadeoutPercent(100);
	}

	/// <summary>
	/// Puts the leaving menu percent of its way out; at 100 or more the fade-out ends: the leaving
	/// menu is disabled, hidden, told it has popped and given its rect back, and the menu under it
	/// is enabled.
	/// </summary>
	protected virtual void FadeoutPercent(int percent)
	{
		if (IsFin())
			return;

		SlideTo(m_curMenu, rectCurMenu, Ease(Mathf.Clamp01(percent / 100f)));

		if (percent >= 100)
		{
			m_curMenu.enabled = false;
			if (m_nextMenu)
			{
				m_nextMenu.enabled = true;
				m_nextMenu.SetDisabled(false);
			}
			m_curMenu.SetVisible(false);
			if (m_curMenu is IMenu)
				m_curMenu.OnPopOver();
			m_curMenu.rect = rectCurMenu;

			m_curMenu = null;
			m_nextMenu = null;
			m_bFin = true;
		}
	}

	/// <summary>
	/// Places menu away (0: at its own rect origin, 1: just below the screen) along its way.
	/// </summary>
	protected virtual void SlideTo(UIObject menu, Rect origin, float away)
	{
		menu.rect.y = origin.y + away * (UIConstants.SCREEN_HEIGHT - origin.y);
	}

	// Fast at first, slowing down at the end: 0.5 gives 0.75.
	protected static float Ease(float percent)
	{
		return 1f - (1f - percent) * (1f - percent);
	}
}
