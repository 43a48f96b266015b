/*
 * Lays out the milestone area of a spend-and-get event: a progress bar with one marker per reward
 * placed along it, above or below the bar. Init must run the progress bar setup first, because
 * marker positions are read back from the bar's geometry. Marker layout also sets this control's
 * height, which the background then copies. Draw paints the background, bar and markers, then the
 * bar's indicator last so it sits on top. A completion count is added only for repeatable events.
 */
using UnityEngine;
using System.Collections.Generic;
using fortress;
using fortress.eventCenter;

[System.Serializable]
public class MilestoneCtrl : UIObject
{
	public MilestoneProgressBar progressBar;
	public Label alreadyCompleteMsg0;
	public Label alreadyCompleteMsg1;
	public Label alreadyCompleteMsg1Back;
	public Label alreadyCompleteMsg2;
	public Label backgroundLabel;
	public MilestoneItemCtrl milestoneItemUpperProto;
	public MilestoneItemCtrl milestoneItemLowerProto;
	
	[System.NonSerialized]
	List<MilestoneItemCtrl> milestoneItems;
	SpendNGetData data;
	
	public MilestoneCtrl ()
	{
	}
	
	/// <summary>
	/// The order matters. GetProgressX depends on the rect that progressBar.Init computes, and
	/// InitBackgroundRect reads the rect height that InitMilestoneItems sets.
	/// </summary>
	public virtual void Init (SpendNGetData data)
	{
		this.data = data;
		progressBar.Init(data);
		InitMilestoneItems();
		InitBackgroundRect();
		
		alreadyCompleteMsg0.txt = Data.getArString("EventCenter.AlreadyCompletedX");
		alreadyCompleteMsg1.txt = data.CompleteTimes.ToString();
		alreadyCompleteMsg2.txt = Data.getArString("EventCenter.CompletedTimes");
	}
	
	public virtual void InitBackgroundRect ()
	{
		backgroundLabel.rect = new Rect(0, 0, rect.width, rect.height);
	}
	
	public virtual void InitMilestoneItems ()
	{
		float itemReservedWidth = 120; //120 ほどの間隔を空けて置く
		milestoneItems = new List<MilestoneItemCtrl>();
		float barY = progressBar.rect.y + progressBar.rect.height / 2;
		bool lastItemUpper = false;  // 用來記錄上一個item是否是在Bar的上方
		float lastX = 0;  // 用來記錄上一個物件的X位置
		bool hasLowerItem = false;
		
		for(int i = 0; i < data.rewards.Count; ++i)
		{
			var reward = data.rewards[i];
			// The reward's threshold as a fraction of MaxGems. Each marker is then centered on
			// that point of the bar by subtracting half of the reserved 120 width.
			float percent = (float)reward.requireGems / data.MaxGems;
			MilestoneItemCtrl milestoneItem = null;
			float x = progressBar.GetProgressX(percent) - itemReservedWidth / 2;
			float y;
			
			// 如果這個元件的左邊緣位置跟前一個元件的右邊緣位置距離過近則處理到另外一邊避免碰撞
			bool upper;
			//第一個永遠顯示在上方，如果上方已經有一個而且lastX太近則放在下面
			if(i == 0)
				upper = true;
			else
				upper = lastX + itemReservedWidth <= x ? lastItemUpper : !lastItemUpper;
			
			// Example with marker x values 100, 180 and 400. The first goes on top. For the
			// second, 100+120 > 180, so it flips below. For the third, 180+120 <= 400, so it stays
			// on the same side as the previous one (below) instead of returning to the top.
			if(upper)
			{
				milestoneItem = Object.Instantiate(milestoneItemUpperProto) as MilestoneItemCtrl;
				milestoneItem.Init(reward);
				// Upper markers sit with their bar's bottom 10 above the bar's center line. Lower
				// markers start 18 above that center line.
				y = barY - milestoneItem.GetBarHeight() - 10;
			}
			else
			{
				milestoneItem = Object.Instantiate(milestoneItemLowerProto) as MilestoneItemCtrl;
				milestoneItem.Init(reward);
				y = barY - 18;
				hasLowerItem = true;
			}
			
			lastItemUpper = upper;
			
			milestoneItem.SetX(x);
			milestoneItem.SetY(y);
			
			lastX = x;
			milestoneItems.Add(milestoneItem);
		}
		
		// Height is 260 when any marker hangs below the bar, otherwise 185. The background rect is
		// later sized from this value.
		if(hasLowerItem)
			rect.height = 260;
		else
			rect.height = 85 + 100;
		
		// For repeatable events, the "completed X times" row is placed 5 below the marker area,
		// and the control grows by that row's height plus 10.
		if(data.repeatable)
		{
			alreadyCompleteMsg0.rect.y = rect.height + 5;
			alreadyCompleteMsg1.rect.y = rect.height + 5;
			alreadyCompleteMsg1Back.rect.y = rect.height + 5;
			alreadyCompleteMsg2.rect.y = rect.height + 5;
			
			rect.height = rect.height + alreadyCompleteMsg1.rect.height + 10;
		}
	}
	
	public override int Draw()
	{
		if(visible == false)
			return 0;
		GUI.BeginGroup(rect);
		
		backgroundLabel.Draw();
		progressBar.Draw();
		
		foreach(MilestoneItemCtrl item in milestoneItems)
			item.Draw();
		
		progressBar.DrawIndicator();
		
		if(data.repeatable)
		{
			alreadyCompleteMsg0.Draw();
			alreadyCompleteMsg1Back.Draw();
			alreadyCompleteMsg1.Draw();
			alreadyCompleteMsg2.Draw();
		}
		
		GUI.EndGroup();
		
		return 0;
	}
	
	public override void OnClear ()
	{
		progressBar.OnClear();
		foreach (MilestoneItemCtrl item in milestoneItems)
			UIObject.TryDestroy (item);
		milestoneItems.Clear();
	}
}
