/*
 * Builds a vertical list of buff rows by cloning a template item for each AllianceBuffInfo. Each
 * clone is wired to the group's ItemClick handler, and Sync later refreshes all rows in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class AllianceBuffGroup : ComposedUIObj
{
	public AllianceBuffItem buffItem ;
	public ICallable ItemClick;
	public Label line ;
	
	private System.Collections.Generic.List<AllianceBuffItem> buffItems ;
	
	
	public override void Init()
	{
		buffItem.Init();
	}
	
	/// <summary>
	/// Rows sit at index times row height, so three 80 pixel rows sit at 0, 80 and 160 and the
	/// group is 240 tall; an empty input gives a height of 0.
	/// </summary>
	public virtual void SetData(System.Collections.IEnumerable param)
	{
		clearUIObject();
		AllianceBuffItem obj = null ;
		buffItems = new System.Collections.Generic.List<AllianceBuffItem>();
		int index = 0 ;
		foreach(AllianceBuffInfo data in param ){
			// The template is cloned, never added itself, so its Init from this class's Init is
			// shared by every copy.
			obj = (AllianceBuffItem)GameObject.Instantiate(buffItem);
			obj.SetData(data);
			obj.ItemClick = ItemClick ;
			obj.rect.x = 0 ;
			obj.rect.y = index * obj.rect.height;
			addUIObject(obj);
			buffItems.Add(obj);
			index++;
		}
		if (obj != null)
			rect.height = Mathf.CeilToInt(index * obj.rect.height);
		else
			rect.height = 0;
	}
	
	/// <summary>
	/// buffItems is created in SetData, so SetData must run before Sync.
	/// </summary>
	public virtual void Sync()
	{
		foreach (AllianceBuffItem item in buffItems)
			item.Sync();
	}
	
	public override void Update()
	{
		base.Update();

	}
}
