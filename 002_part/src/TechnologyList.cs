/*
 * Wraps a ScrollList of TechnologyItem rows. Init loads the row prefab as the template, updateData
 * passes the tech array to the list, and Draw clips it to rect.
 */
using UnityEngine;
using System;
using fortress;

[Serializable]
public class TechnologyList : UIObject 
{
	public TechnologyItem insItem;
	public ScrollList scroll;
	protected UnityScript.Lang.Array itemList = new UnityScript.Lang.Array();

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Init() 
	{
		GameObject obj = TextureMgr.instance().LoadPrefab("menu/academy/TechnologyItem") as GameObject;
		insItem = (TechnologyItem)obj.GetComponent("TechnologyItem");
		scroll.Init(insItem);
	}
	
	public override void Start()
	{
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		scroll.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void Update()
	{
		scroll.Update();
	}

	public virtual void updateData(UnityScript.Lang.Array tchList) 
	{
		scroll.SetData(tchList);		
	}

	public override void Clear()
	{
		scroll.Clear();
		// Destroys the row template, so Init must run again before the list is reused.
		TryDestroy(insItem);
		insItem = null;
	}
}
