/*
 * Switches menus with no animation. StartTrans records the two menus, and FadeinUpdate or
 * FadeoutUpdate does the switch in one pass, clears both references and marks the transition
 * finished.
 */
using System;
using UnityEngine;

[Serializable]
public class Transition_immediate : Transition
{
	public override void StartTrans(UIObject curMenu, UIObject nextMenu)
	{
		m_bFin = false;
		
		m_nextMenu = nextMenu;
		m_curMenu = curMenu;
		
		MenuMgr.instance.FixedUpdate();
	}
	
	public override void FadeinUpdate()
	{
		if (IsFin())
			return;
			
		m_nextMenu.SetDisabled(false);
		
		m_curMenu = null;
		m_nextMenu = null;
		
		m_bFin = true;
	}
	
	
	public override void FadeoutUpdate()
	{
		if (IsFin())
			return;
			
		// m_nextMenu may be null here. OnPopOver is called on the current menu only after it is
		// hidden, and only if it is a Menu.
		m_curMenu.enabled = false;
		if (m_nextMenu)
		{
			m_nextMenu.enabled = true;
			m_nextMenu.SetDisabled(false);
		}
		
		m_curMenu.SetVisible(false);
		if(m_curMenu is Menu)
			(m_curMenu as Menu).OnPopOver();
		
		m_curMenu = null;
		m_nextMenu = null;
		m_bFin = true;
	}
}
