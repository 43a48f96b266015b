/*
 * Groups child UI objects under one rect. Init, Update and Draw are forwarded to every child in
 * the order they were added, and Draw wraps them in a GUI group so child rects are relative to
 * this container's rect.
 */
using UnityEngine;
using System;

// 只用来定位，不包含实际内容
[Serializable]
public class SubContainer : UIObject
{
	// 子对象
	protected UnityScript.Lang.Array _child = new UnityScript.Lang.Array();
	
	public override void Init()
	{
		for(int i=0;i<_child.length; i++)
		{
			(_child[i] as UIObject).Init();
		}
	} // Init()
	
	public virtual void addChild(UIObject child)
	{
		_child.push(child);
	}
	public virtual void removeChild(UIObject child)
	{
		_child.remove(child);
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		for(int i=0;i<_child.length; i++)
		{
			(_child[i] as UIObject).Draw();
		}
		
		GUI.EndGroup();
		return 0;
	} // Draw()
	
	public virtual int DrawItems()
	{
		return this.Draw();
	}
	
	public override void Update()
	{
		for(int i=0;i<_child.length; i++)
		{
			(_child[i] as UIObject).Update();
		}		
	}
}
