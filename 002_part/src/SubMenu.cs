/*
 * A menu shown inside a ComposedMenu; its back button pops it from that parent, so Init(parent)
 * must run before the button is clicked, and it draws no background.
 */
using System;
using UnityEngine;

[Serializable]
public class SubMenu : Menu
{
	public Button btnBack;
	protected ComposedMenu m_parent;
	
	public virtual void Init(ComposedMenu parent)
	{
		m_parent = parent;
		this.btnBack.OnClick = new Action<object>(DefaultBack);
	}
	
	public virtual void DefaultBack(System.Object parram)
	{
		m_parent.PopSubMenu();
	}
	
	public override void DrawBackground(){}
	public override void DrawTitle()
	{
		if(title) title.Draw();
	}

}
