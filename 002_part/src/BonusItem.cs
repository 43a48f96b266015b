/*
 * Shows one bonus entry as icon, title, description and count. SetItemCount fills the first three
 * from inventory data by item ID and writes the count as "X n".
 */
using System;
using UnityEngine;

[Serializable]
public class BonusItem : ComposedUIObj
{
	public Label icon,title,description,count;
	public BonusItem()
	{
		
	}
	
	
	public override void Init()
	{
		
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		description.Draw();
		title.Draw();
		icon.Draw();
		count.Draw();
		
		GUI.EndGroup();
		
		return -1;
	}
	
	public virtual void SetItemCount(int ID,int InCount)
	{
		InventoryObj.InitItemUIData(icon, title, description, null, -1, ID);
		count.txt = "X "+InCount;
	}
}
