/*
 * Popup listing the rewards for one leaderboard rank. OnPush turns the pushed record's reward
 * entries into InventoryInfo rows, appends a glory row when there is glory, and hands the rows to
 * the scroll list; OnPopOver clears the list again. Init must run first so the list has its item
 * template.
 */
using System;
using UnityEngine;
using fortress;
using static fortress.Constant;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Event award preview menu.
/// it use in event rank reward pop menu
/// </summary>
[System.Serializable]
public class EventRankAwardPreviewMenu : PopMenu 
{
	public Label bg_Line;
	public Label description;
	public ScrollList prizeList;
	public NewSubItem subItem;
	private Array m_prizeDataList;
	
	
	public EventRankAwardPreviewMenu()
	{
		// Created once and reused; OnPush empties it at the start of every push.
		m_prizeDataList = new Array();
	}

	public override void Init()
	{
		base.Init();
		prizeList.Init(subItem);
		title.txt = Data.getArString("EventCenter.Awards");
		btnClose.OnClick = new Action(CloseMenu);
	}

	public override void DrawItem()
	{
		bg_Line.Draw();
		prizeList.Draw();
		btnClose.Draw();
		description.Draw();
	}
	
    public override void OnPush(object param)
	{
		HashObject data = param as HashObject;
		m_prizeDataList.Clear();
		// An empty reward collection shows a not-yet-determined text, while a missing reward key
		// leaves the description as it was.
		if (data["reward"] != null)
		{
			Array prizes = (Array)Global.GetObjectValues(data["reward"]);
			if (prizes.length > 0)
			{
				System.String desc = Data.getArString("EventCenter.RankRewards");
				// The rank text replaces the {0} placeholder in the template.
				description.txt = desc.Replace("{0}", data["rank"].Value as string);
				HashObject prizeObj = null;
				for(int i = 0; i < prizes.length; i++)
				{
					prizeObj = prizes[i] as HashObject;
	        		InventoryInfo inv = new InventoryInfo();
	       			inv.id = Global.INT32(prizeObj["id"]);
	        		inv.quant = Global.INT32(prizeObj["num"]);
	        		m_prizeDataList.Push(inv);	
				}
        	}	
			else
			{
				description.txt = Data.getArString("EventCenter.AwardsNotYetDetermined");
			}	
		}
		if (data["glory"] != null)
		{
			// Glory is appended after all item rows, and only when it is positive.
			int gloryCount = Global.INT32(data["glory"]);
			if (gloryCount > 0)
			{
				GloryEventReward gloryReward = new GloryEventReward();
				gloryReward.gloryCount = gloryCount;
		        m_prizeDataList.Push(gloryReward); 
			}
		}
		// If there is nothing to show, SetData is skipped, so the list keeps its old rows until
		// OnPopOver clears them.
		if (m_prizeDataList.Count > 0)
            prizeList.SetData(m_prizeDataList);
		
    }
	
    public override void OnPopOver()
    {
		prizeList.Clear();
    }
	
	
    public override void Update()
    {
		prizeList.Update();
    }

    public virtual void CloseMenu()
    {
        MenuMgr.instance.PopMenu(string.Empty);
    }
}
