using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress;

/*
 * 联盟捐献资源: the city's resources (pearls left out) given to the alliance for alliance points, at
 * the exchange rules' rates and within today's limits (AllianceExtInfo.FormalRules, LimitedRules).
 * */
[Serializable]
public class DonatePopup : PopMenu, IEventHandler {
	public ScrollList resourceList;
	public MarchResourceItem2 ins_ResourceItem;
	public Label pointTip;
	public Button btnDonate;

	protected List<ResourceV1> resources;

	public override void Init()
	{
		base.Init();
		title.txt = Data.getArString("Alliance.Donate");
		btnDonate.txt = Data.getArString("Alliance.Donate");
		btnDonate.OnClick = new Action(Donate);
		ins_ResourceItem.Init();
		resourceList.Init(ins_ResourceItem);
		resourceList.itemDelegate = this;
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		ResetDisplay();
	}

	void ResetDisplay()
	{
		resources = Resource.instance().getDonateResourceList(GameMain.instance().getCurCityId());
		resourceList.SetData(new UnityScript.Lang.Array(resources.ToArray()));
		string format = Data.getArString("AllianceDonation.ResourceCanStillDonateToday");
		foreach (MarchResourceItem2 item in resourceList.Items)
			item.ShowDonateTips(true, format);
		ShowPoints();
	}

	// The rule's key of a resource: gold is "gold", the others "r" and their id.
	static string RuleKey(int id)
	{
		return id == 0 ? "gold" : "r" + id;
	}

	// The points the chosen amounts bring, each resource at its rule's rate, rounded down.
	long Points()
	{
		long points = 0;
		foreach (ResourceV1 res in resources)
		{
			AlliancePointExchangeRuleInfo rule = AllianceExtInfo.instance().FormalRules[RuleKey(res.id)];
			points += res.selectNum * rule.point / rule.resource;
		}
		return points;
	}

	void ShowPoints()
	{
		pointTip.txt = string.Format(Data.getArString("AllianceDonation.PointsGained"), Global.NumFormat(Points()));
	}

	public override void handleItemAction(string action, object param)
	{
		if (action == "march_resource_select")
			ShowPoints();
	}

	// Amounts that bring no point are not sent.
	void Donate()
	{
		if (Points() <= 0)
		{
			ErrorMgr.instance().PushError("", Data.getArString("AllianceDonation.NothingToDonate"));
			return;
		}
		int cityId = GameMain.instance().getCurCityId();
		Hashtable form = new Hashtable();
		form["cid"] = cityId;
		foreach (ResourceV1 res in resources)
			form[RuleKey(res.id)] = res.selectNum;
		UnityNet.AllianceDonate(form, delegate(HashObject result) {
			InputText.closeActiveInput();
			foreach (ResourceV1 res in resources)
				Resource.instance().addToSeed(res.id, -(int)res.selectNum, cityId);
			Resource.instance().UpdateRecInfo();
			AllianceExtInfo.Init(result["ext"]);
			MenuMgr.getInstance().sendNotification("alliance_ext_info_change", null);
			MenuMgr.instance.PushMessage(string.Format(Data.getArString("AllianceDonation.Donated"), Global.NumFormat(AllianceExtInfo.instance().MyExpendPoint)));
			ResetDisplay();
		});
	}

	public override void Update()
	{
		resourceList.Update();
	}

	public override void DrawItem()
	{
		resourceList.Draw();
		pointTip.Draw();
		btnDonate.Draw();
	}
}
