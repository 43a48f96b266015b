using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The alliance's buffs on the alliance's info tab: a group per category of the permanent buffs,
/// then the temporary ones (AllianceExtInfo); a click on a buff shows its detail, where it is
/// upgraded or activated, and the detail's back button returns to the groups.
/// </summary>
[Serializable]
public class Info2_Buffs : ComposedUIObj
{
	public ScrollView buffView;
	public AllianceBuffGroup ins_buffGroup;
	public AllianceBuffDetail buffDetail;

	protected System.Collections.Generic.List<AllianceBuffGroup> groups = new System.Collections.Generic.List<AllianceBuffGroup>();
	protected bool showDetail;
	protected bool detailReady;

	public override void Init()
	{
		buffView.Init();
		ins_buffGroup.Init();
		showDetail = false;
	}

	/// <summary>Builds the groups from the alliance's buffs as they stand.</summary>
	public override void show()
	{
		clearGroups();
		showDetail = false;
		if (AllianceExtInfo.AllianceBuffs != null)
		{
			foreach (IEnumerable buffs in AllianceExtInfo.CategorizedBuffs.Values)
				addGroup(buffs);
			foreach (IEnumerable buffs in AllianceExtInfo.CategorizedBuffsTemp.Values)
				addGroup(buffs);
		}
		buffView.AutoLayout();
		buffView.MoveToTop();
		SetVisible(true);
	}

	protected virtual void addGroup(IEnumerable buffs)
	{
		AllianceBuffGroup group = (AllianceBuffGroup)UnityEngine.Object.Instantiate(ins_buffGroup);
		group.Init();
		group.ItemClick = new DelegateCallable(new Action<object>(ShowDetail));
		group.SetData(buffs);
		groups.Add(group);
		buffView.addUIObject(group);
	}

	/// <summary>The buff's detail in place of the groups.</summary>
	protected virtual void ShowDetail(object buff)
	{
		if (!detailReady)
		{
			buffDetail.Init();
			detailReady = true;
		}
		buffDetail.handleBack = new DelegateCallable(new Action(HideDetail));
		buffDetail.setData(buff);
		showDetail = true;
	}

	protected virtual void HideDetail()
	{
		showDetail = false;
		Sync();
	}

	/// <summary>The buffs changed (an upgrade, an activation): every row shows them anew.</summary>
	public virtual void Sync()
	{
		foreach (AllianceBuffGroup group in groups)
			group.Sync();
	}

	public override void Update()
	{
		if (showDetail)
			buffDetail.Update();
		else
			buffView.Update();
	}

	protected override void DrawComponents()
	{
		if (showDetail)
			buffDetail.Draw();
		else
			buffView.Draw();
	}

	protected virtual void clearGroups()
	{
		foreach (AllianceBuffGroup group in groups)
		{
			group.clearUIObject();
			UIObject.TryDestroy(group);
		}
		groups.Clear();
		buffView.clearUIObject();
	}

	public override void clearUIObject()
	{
		clearGroups();
		showDetail = false;
		base.clearUIObject();
	}
}
