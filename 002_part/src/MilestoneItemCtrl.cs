/*
 * Shows one reward milestone marker: a bar, arrow, index number, title and target value (a gem
 * count or a percentage). Its position is set in the coordinates of the enclosing milestone
 * control's GUI group. Disabled rewards get muted text colors and a translucent arrow.
 */
using fortress;
using fortress.eventCenter;
using UnityEngine;

[System.Serializable]
public class MilestoneItemCtrl : UIObject
{
	public Label bar;
	public Label arrow;
	public Label line;
	public Label index;
	public Label label;
	public Label targetValue;

	SpendNGetReward reward;
	
	public MilestoneItemCtrl ()
	{
	}

	public virtual void Init (SpendNGetReward reward)
	{
		this.reward = reward;
		label.txt = SpendNGetHelper.GetRewardTitle(reward);
		if (reward.showGems) 
		{
			// When showGems is set, the target is shown as a shortened gem count with the gem
			// icon. Otherwise it is shown as a formatted percentage with no icon.
			targetValue.txt = Global.NumSimlify((long)reward.requireGems);
			targetValue.image = TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_icon_gems") as Texture;
		}
		else
		{
			targetValue.txt = SpendNGetHelper.FormatPercent(reward.requirePercent);
			targetValue.image = null;
		}
		// rewardIndex is zero-based, so the first reward is shown as "1".
		index.txt = "" + (reward.rewardIndex + 1);

		if (reward.enabled)
		{
			index.mystyle.normal.textColor = Global.RGB(255, 234, 0);
			label.mystyle.normal.textColor = Global.RGB(255, 234, 0);
		}
		else
		{
			index.mystyle.normal.textColor = Global.RGB(190, 164, 141);
			label.mystyle.normal.textColor = Global.RGB(190, 164, 141);
			// Only the disabled branch sets the target value color. Enabled items keep whatever
			// color the label already had.
			targetValue.mystyle.normal.textColor = Global.RGB(190, 164, 141);
		} 
	}
	
	public override void SetX (float x)
	{
		rect.x = x;
	}
	
	public override void SetY (float y)
	{
		rect.y = y;
	}
	
	public virtual int GetBarHeight ()
	{
		return (int)bar.rect.height;
	}
	
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		{
			line.Draw();
			bar.Draw();
			if(!reward.enabled)
			{
				// The arrow is tinted gray and translucent for disabled rewards. GUI.color is then
				// reset to opaque white, because it is global state and would otherwise tint
				// everything drawn afterwards.
				GUI.color = new Color(0.8f,0.8f,0.8f,0.6f);
				arrow.Draw();
				GUI.color = new Color(1f,1f,1f,1f);
			}else
				arrow.Draw();
			label.Draw();
			index.Draw();
			targetValue.Draw();
		}
		GUI.EndGroup();
		return 0;
	}

	public override void OnPopOver ()
	{
		bar.OnClear ();
		arrow.OnClear ();
		index.OnClear ();
		label.OnClear ();
		targetValue.OnClear ();
	}
}
