/*
 * Shows a spend-and-get event: a milestone bar, a header and a reward list, stacked inside a
 * scroll view. Init fetches the current event data, sizes the panel by eligibility and builds the
 * UI. The reward list reports item clicks back through handleItemAction, which either requests the
 * prize or opens a preview menu. Data-update notifications refresh only the reward list, and only
 * when they are for this event.
 */
using UnityEngine;
using fortress;
using fortress.eventCenter;

[System.Serializable]
public class SpendNGetCtrl : ComposedUIObj, IEventHandler, IEventDataUpdateDelegate
{
	public MilestoneCtrl milestone;
	public ScrollList rewardList;
	public SpendNGetRewardItemCtrl rewardItemProto;
	public Label rewardListHeader;
	public Label seperator;
	public Label upperEdge;
	public Label lowerEdge;
	public ScrollView scrollView;
	public EventCenterData eventData;
	public RectOffset scrollViewOffset;
	
	public SpendNGetCtrl ()
	{
	}

	/// <summary>
	/// All setup goes through OnDataUpdate, which reads the current event from EventCenter rather
	/// than taking data as a parameter.
	/// </summary>
	public override void Init ()
	{
		OnDataUpdate();
	}
	
	public virtual void LayoutCtrls ()
	{
		scrollView.rect = new Rect(scrollViewOffset.left, scrollViewOffset.top, rect.width - scrollViewOffset.horizontal, rect.height - scrollViewOffset.vertical);
		int shrinkSizeY = 18;
		lowerEdge.rect = new Rect(upperEdge.rect.x, scrollView.rect.height + scrollView.rect.y, upperEdge.rect.width, -shrinkSizeY);
	}
	
	public virtual void InitUI(SpendNGetData data)
	{
		LayoutCtrls();

		clearUIObject();
		if (eventData.eligible)
			rewardListHeader.txt = Data.getArString("EventCenter.SpendRewardDesc");
		else
			rewardListHeader.txt = Data.getArString("EventCenter.SpendNGetRequirements");
		
		milestone.Init(data);
		rewardList.itemDelegate = this;
		rewardList.Init(rewardItemProto);
		rewardList.updateable = false;
		// The list is made tall enough to show every row without scrolling itself, and its own
		// updating is turned off. The outer scroll view handles scrolling.
		rewardList.rect.height = rewardList.rowDist * data.rewards.Count;
		UpdateRewardList(data);
		scrollView.Init();
		// The component array is reset before the three children are re-added in order. AutoLayout
		// then stacks them as milestone, header and list, top to bottom.
		scrollView.component = new UIObject[0];
		scrollView.clearUIObject();
		scrollView.addUIObject(milestone);
		scrollView.addUIObject(rewardListHeader);
		scrollView.addUIObject(rewardList);
		scrollView.AutoLayout();
		scrollView.MoveToTop();
	}

	public virtual void UpdateRewardList(SpendNGetData data)
	{
		rewardList.SetData(data.rewards.ToArray());
	}
	
	public override int Draw ()
	{
		if(visible == false)
		{
			return 0;
		}
		GUI.BeginGroup(rect);
		
		scrollView.Draw();
		upperEdge.Draw();
		seperator.Draw();
		lowerEdge.Draw();
		
		GUI.EndGroup();
		return 0;
	}

	public override void Update ()
	{
		scrollView.Update();
	}
	
	public virtual void handleItemAction (string action, object 
	                                       @params)
	{
		var reward = @params as SpendNGetReward;
		if (action == SpendNGetRewardItemCtrl.ACTION_CLAIM_REWARD)
		{
			// The event id is sent as a string together with the zero-based reward index.
			// OnGetReward receives the prize data and opens the award menu.
			EventCenter.getInstance().reqGetSpendNGetPrize (string.Empty + eventData.eventId, reward.rewardIndex, new DelegateCallable(OnGetReward));
		}
		else if (action == SpendNGetRewardItemCtrl.ACTION_PREVIEW_REWARD)
		{
			int category = MyItems.GetItemCategory (reward.itemId);
			Debug.Log ("reward.itemId:" + reward.itemId);
			Debug.Log ("category:" + category);
			// The preview menu receives the item id, its category, the title, and inShop=false.
			Boo.Lang.Hash itemId = new Boo.Lang.Hash ();
			itemId.Add ("ID", reward.itemId);
			itemId.Add ("Category", category);
			itemId.Add ("inShop", false);
			itemId.Add ("title", SpendNGetHelper.GetRewardTitle(reward));
			HashObject args = new HashObject (itemId);
			MenuMgr.instance.PushMenu ("ChestDetail", args, "trans_pop");
		}
	}

	public virtual void onDataUpdatedDelegate(int eventId)
	{
		// Notifications for other events are ignored. Only the reward list is rebuilt, not the
		// milestone bar.
		if(eventData != null && eventData.eventId == eventId)
			UpdateRewardList(eventData.spendNGet);
	}

	protected virtual void OnDataUpdate()
	{
		eventData = EventCenter.getInstance ().GetCurrentEventCenterData ();
		// Example: with two criteria, the increase is 60+2×60 = 180. An ineligible event then gets
		// y=441 and height=512, which shifts the panel down to make room for the criteria. If
		// eventData is null, nothing is built.
		var heightIncrease = CalculateIneligibleHeight (eventData);
		var originY = 261;
		var originHeight = 692;
		if (eventData != null)
		{
			if (eventData.eligible)
			{
				rect.y = originY;
				rect.height = originHeight;
			}
			else
			{
				rect.y = originY + heightIncrease;
				rect.height = originHeight - heightIncrease;
			}
			InitUI(eventData.spendNGet);
		}
	}
	
	int CalculateIneligibleHeight(EventCenterData data)
	{
		// Returns 0 when there is no data or no criteria list. Otherwise it allows one 60-pixel
		// row per criterion plus one extra row.
		if (data == null || data.criteriaData == null)
			return 0;
		else
			return 60 + (data.criteriaData.Count * 60);
	}

	void OnGetReward (UnityScript.Lang.Array prizeData)
	{
		MenuMgr.getInstance ().PushMenu("EventAwardMenu", prizeData, "trans_pop");
	}

	public override void OnClear ()
	{
		milestone.OnClear();
		rewardList.Clear();
		scrollView.Clear();
	}

}
