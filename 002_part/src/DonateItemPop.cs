/*
 * Shows the alliance's donation items as tabs and sends a typed count of the selected one to the
 * server. OnPush fills the tabs and opens the first; each tab change runs ShowItem, which resets
 * the count and refreshes the item's texts, the held count and today's tally. Each edit of the
 * field goes through FilterCount, which clamps the count to Max and refreshes the points preview
 * through ShowPoints. Donate sends itemId and count; its reply reduces the local inventory,
 * reloads AllianceExtInfo from the reply's "ext" and redraws the current tab from the new figures.
 */
using System;
using UnityEngine;
using System.Collections;
using fortress;

/*
 * 联盟捐献道具: the items made for donating (AllianceExtInfo.DummyItemIds, a tab each) given to the
 * alliance for alliance points, at the item's rule and within today's count (LimitedRules "i<id>").
 * */
[Serializable]
public class DonateItemPop : PopMenu {
	public ToolBar itemTabs;
	public Label icon;
	public Label itemName;
	public Label itemDesc;
	public Label owned;
	public Label todayTip;
	public Label pointTip;
	public InputText inputCount;
	public Button btnDonate;

	/// <summary>
	/// The selected tab's item and its count: ShowItem resets count to 0, FilterCount sets it, and
	/// ShowPoints and Donate read it.
	/// </summary>
	protected int itemId;
	protected long count;

	public override void Init()
	{
		base.Init();
		title.txt = Data.getArString("AllianceDummyItem.Title");
		btnDonate.txt = Data.getArString("AllianceDummyItem.Donate");
		btnDonate.OnClick = new Action(Donate);
		inputCount.type = TouchScreenKeyboardType.NumberPad;
		inputCount.filterInputFunc = new Func<string, string, string>(FilterCount);
		itemTabs.Init();
		itemTabs.indexChangedFunc = ShowItem;
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		// With no ids the tabs are empty and ShowItem is never called, so itemId keeps whatever it
		// held before.
		int[] ids = AllianceExtInfo.DummyItemIds ?? new int[0];
		string[] names = new string[ids.Length];
		for (int i = 0; i < ids.Length; i++)
			names[i] = Data.getArString("itemName.i" + ids[i]);
		itemTabs.toolbarStrings = names;
		itemTabs.selectedIndex = 0;
		if (ids.Length > 0)
			ShowItem(0);
	}

	void ShowItem(int index)
	{
		itemId = AllianceExtInfo.DummyItemIds[index];
		// Resetting here stops a count typed on one tab from being sent for another tab's item.
		count = 0;
		inputCount.txt = string.Empty;
		GearSysHelpUtils.SetMyItemIcon(icon, itemId);
		itemName.txt = Data.getArString("itemName.i" + itemId);
		itemDesc.txt = Data.getArString("itemDesc.i" + itemId);
		owned.txt = Data.getArString("Common.Owned") + ": " + MyItems.instance().countForItem(itemId);
		LimitedRule rule = AllianceExtInfo.instance().LimitedRules["i" + itemId];
		// ItemLimit: the items given today, of today's total.
		todayTip.txt = string.Format(Data.getArString("AllianceDummyItem.DonatedToday"), rule.ItemLimit, rule.ItemTotal);
		ShowPoints();
	}

	// What may be given: the items held, within what is left of today's total.
	long Max()
	{
		LimitedRule rule = AllianceExtInfo.instance().LimitedRules["i" + itemId];
		// For example, 30 held, a total of 20 and 5 given today gives Min(30, 15) = 15; a tally
		// above the total gives 0, not a negative number.
		return Math.Min(MyItems.instance().countForItem(itemId), Math.Max(0, rule.ItemTotal - rule.ItemLimit));
	}

	// The typed count, kept within 0 and Max (an empty field for 0).
	string FilterCount(string oldStr, string newStr)
	{
		string str = Global.FilterStringToNumberStr(newStr);
		// A typed "25" with Max 15 becomes 15 and the field shows "15"; an empty result counts as
		// 0.
		count = str == string.Empty ? 0 : Math.Min(Global.INT64(str), Max());
		ShowPoints();
		return count == 0 ? string.Empty : "" + count;
	}

	void ShowPoints()
	{
		AlliancePointExchangeRuleInfo rule = AllianceExtInfo.instance().FormalRules["i" + itemId];
		// Integer arithmetic that multiplies before it divides: 15 items at point 10 and resource
		// 1 give 150, while 2 at point 1 and resource 3 give 0.
		pointTip.txt = string.Format(Data.getArString("AllianceDonation.PointsGained"), Global.NumFormat(count * rule.point / rule.resource));
	}

	void Donate()
	{
		if (count <= 0)
		{
			ErrorMgr.instance().PushError("", Data.getArString("AllianceDonation.NothingToDonate"));
			return;
		}
		Hashtable form = new Hashtable();
		form["itemId"] = itemId;
		form["count"] = count;
		UnityNet.AllianceDonateItem(form, delegate(HashObject result) {
			InputText.closeActiveInput();
			MyItems.instance().subtractItem(itemId, (int)count);
			// Reloading before ShowItem runs lets the redraw read today's new tally from
			// LimitedRules.
			AllianceExtInfo.Init(result["ext"]);
			MenuMgr.getInstance().sendNotification("alliance_ext_info_change", null);
			MenuMgr.instance.PushMessage(string.Format(Data.getArString("AllianceDonation.Donated"), Global.NumFormat(AllianceExtInfo.instance().MyExpendPoint)));
			ShowItem(itemTabs.selectedIndex);
		});
	}

	public override void DrawItem()
	{
		itemTabs.Draw();
		icon.Draw();
		itemName.Draw();
		itemDesc.Draw();
		owned.Draw();
		todayTip.Draw();
		inputCount.Draw();
		pointTip.Draw();
		btnDonate.Draw();
	}
}
