/*
 * Clones a strengthen item for dragging: the copy carries the source's data, shows only its hammer
 * and starts at the source's absolute screen rect.
 */
using UnityEngine;

using System;

[Serializable]
public class DragDropedObject
{
	public StrengthenItem dragedItem;
	
	public Rect beginRect;
	
	public DragDropEvent evt;
	
	public static DragDropedObject InstantiateFrom(StrengthenItem source)
	{
		DragDropedObject ddo = new DragDropedObject();
		ddo.dragedItem = UnityEngine.Object.Instantiate(source) as StrengthenItem;
		ddo.dragedItem.Init();
		ddo.dragedItem.Data = source.Data;
		ddo.dragedItem.rect = new Rect(source.GetAbsoluteRect());
		// Stored separately as the position where the drag began.
		ddo.beginRect = new Rect(source.GetAbsoluteRect());
		
		ddo.dragedItem.OnlyShowHammer();
		
		return ddo;
	}
}
