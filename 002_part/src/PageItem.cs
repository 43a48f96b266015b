/*
 * Shows one page of alliance boss entries in a ScrollList, built from the "list" array of a
 * Hashtable row. Init must run first, because it creates the list and gives it bossItem as the
 * item template. The lookup methods search the items the list currently holds.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PageItem : ListItem
{
	public ScrollList itemList;

	public AllianceBossItem bossItem;

	public UnityScript.Lang.Array g_dataList;

	public int selectID;

	public override void Init()
	{
		base.Init();
		g_dataList = new UnityScript.Lang.Array();
		itemList.Init(bossItem);
	}

	public override void SetRowData(object data)
	{
		Hashtable hashtable = data as Hashtable;
		g_dataList = (hashtable["list"] as UnityScript.Lang.Array);
		itemList.SetData(g_dataList);
	}

	/// <summary>
	/// Returns the first item whose bossTrueID equals bossID under the runtime's loose equality, or
	/// null if none matches.
	/// </summary>
	public virtual AllianceBossItem GetSelectBoss(object bossID)
	{
		int index = 0;
		AllianceBossItem result;
		while (true)
		{
			if (index < itemList.items.length)
			{
				AllianceBossItem allianceBossItem = itemList.items[index] as AllianceBossItem;
				if (RuntimeServices.EqualityOperator(allianceBossItem.bossTrueID, bossID))
				{
					result = allianceBossItem;
					break;
				}
				index++;
				continue;
			}
			result = null;
			break;
		}
		return result;
	}

	/// <summary>
	/// Turns on the mask flag for every item with this id and off for all others. It returns the
	/// last match, or null.
	/// </summary>
	public virtual AllianceBossItem SelectBoss(int bossID)
	{
		AllianceBossItem allianceBossItem = null;
		for (int i = 0; i < itemList.items.length; i++)
		{
			AllianceBossItem allianceBossItem2 = itemList.items[i] as AllianceBossItem;
			if (allianceBossItem2.bossTrueID == bossID)
			{
				allianceBossItem2.bShowMsk = true;
				allianceBossItem = allianceBossItem2;
			}
			else
			{
				allianceBossItem2.bShowMsk = false;
			}
		}
		return allianceBossItem;
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		itemList.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void Update()
	{
		itemList.Update();
	}

	public override void Clear()
	{
		itemList.Clear();
		g_dataList.clear();
	}
}
