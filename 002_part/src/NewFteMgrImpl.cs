using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using fortress;
using fortress.Views.Common;

/// <summary>
/// The manager of the data-driven tutorials. InitDatas reads the tutorial list
/// (Data/Ftes/NewFtes: {"datas": [tutorial, ...]}, each tutorial's steps from its StepsFileName)
/// and which of them this player finished (kept on the device, by player). A tutorial that is not
/// finished begins once its open conditions hold: a menu condition while that menu is on top, a
/// tab, world-map or city condition when the player picks it, a previous-tutorial condition once
/// that one ends. One tutorial runs at a time; its steps run in order (NewFte) and the display
/// manager shows them over the menus.
/// </summary>
[Serializable]
public class NewFteMgrImpl : NewFteMgr
{
	[NonSerialized]
	private static NewFteMgrImpl instance;

	[NonSerialized]
	public static string DoneKeyPrefix = "NEW_FTE_DONE_";

	protected List<NewFteData> fteDatas = new List<NewFteData>();
	protected List<int> completedIds = new List<int>();
	protected NewFte curFte;

	protected List<ICallable> dragDropBeginFuncs = new List<ICallable>();
	protected List<Action<UIObject, string>> dragDropDoneFuncs = new List<Action<UIObject, string>>();

	public static NewFteMgrImpl Instance()
	{
		if (instance == null)
			instance = new NewFteMgrImpl();
		return instance;
	}

	public override void InitDatas()
	{
		fteDatas.Clear();
		completedIds.Clear();
		curFte = null;
		string done = PlayerPrefs.GetString(DoneKey(), string.Empty);
		foreach (string id in done.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			completedIds.Add(Global.INT32(id));

		TextAsset textAsset = TextureMgr.instance().LoadText(FtesFileName, FtesPath);
		if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
			return;
		HashObject datas = JSONParse.defaultInst().Parse(textAsset.text)["datas"];
		if (datas == null)
			return;
		foreach (DictionaryEntry entry in datas.Table)
			fteDatas.Add(new NewFteData(entry.Value as HashObject));
		fteDatas.Sort(delegate(NewFteData a, NewFteData b) { return a.id - b.id; });
	}

	private string DoneKey()
	{
		return DoneKeyPrefix + Datas.instance().tvuid();
	}

	public virtual NewFte GetCurrentFte
	{
		get { return curFte; }
	}

	public virtual bool IsInDoingList(int fteId)
	{
		return IsNotFTEComplete(fteId);
	}

	public override bool IsAllFteCompleted
	{
		get
		{
			if (curFte != null)
				return false;
			foreach (NewFteData data in fteDatas)
			{
				if (!completedIds.Contains(data.id))
					return false;
			}
			return true;
		}
	}

	public override bool IsNotFTEComplete(int fteId)
	{
		foreach (NewFteData data in fteDatas)
		{
			if (data.id == fteId)
				return !completedIds.Contains(fteId);
		}
		return false;
	}

	public override bool IsFteCompleted(int fteId)
	{
		return completedIds.Contains(fteId);
	}

	public override bool IsDoingFte
	{
		get { return curFte != null; }
	}

	// The menus take no input while the running step shows its mask.
	public override bool IsForbidMenuEvent
	{
		get { return curFte != null && curFte.IsActive; }
	}

	protected virtual List<NewFteData> NotDoneFtes()
	{
		List<NewFteData> list = new List<NewFteData>();
		foreach (NewFteData data in fteDatas)
		{
			if (!completedIds.Contains(data.id))
				list.Add(data);
		}
		return list;
	}

	public virtual void BeginFte(NewFteData data)
	{
		curFte = new NewFte(data);
		curFte.SetDoneDelegate(new DelegateCallable(new Action<NewFte>(OnFteDone)));
		Global.Log("[NewFte] begin " + data.id + " " + data.name);
		curFte.Begin();
	}

	/// <summary>
	/// The tutorial ended: by its last step, or forced while a step was still on (whose marks are
	/// then removed). It counts as finished for this player, and a tutorial waiting for it may
	/// begin.
	/// </summary>
	public virtual void OnFteDone(NewFte fte)
	{
		if (fte == null || fte != curFte)
			return;
		curFte = null;
		if (fte.CurrStep != null && !fte.CurrStep.IsDone)
			fte.ForceComplete();
		NewFteDisplayMgr.Instance().Clear();
		int fteId = fte.FteData.id;
		if (!completedIds.Contains(fteId))
			completedIds.Add(fteId);
		PlayerPrefs.SetString(DoneKey(), string.Join(",", completedIds.ConvertAll(delegate(int id) { return id.ToString(); }).ToArray()));
		Global.Log("[NewFte] done " + fteId);
		if (!IsOpenFte)
			return;
		foreach (NewFteData data in NotDoneFtes())
		{
			if (data.IsReachConditions(fteId))
			{
				BeginFte(data);
				return;
			}
		}
	}

	public override void Update()
	{
		NewFteDisplayMgr.Instance().Update();
		if (curFte != null)
		{
			curFte.Update();
			return;
		}
		if (!IsOpenFte)
			return;
		Menu menu = MenuMgr.getInstance().GetCurMenu();
		NGUIMenuPane pane = MenuMgrCS.getInstance().GetCurNGUIMenu();
		foreach (NewFteData data in NotDoneFtes())
		{
			if ((menu != null && data.IsEqualCondition(menu) && data.IsReachConditions(menu))
				|| (pane != null && data.IsReachConditions(pane)))
			{
				BeginFte(data);
				return;
			}
		}
	}

	public override void Draw()
	{
		if (curFte != null)
			NewFteDisplayMgr.Instance().Draw();
	}

	public override void OnTabChangedIndex(ToolBar toolbar, int index)
	{
		if (curFte != null)
		{
			curFte.OnTabChangedIndex(toolbar, index);
			return;
		}
		if (!IsOpenFte)
			return;
		foreach (NewFteData data in NotDoneFtes())
		{
			if (data.IsReachConditions(toolbar))
			{
				BeginFte(data);
				return;
			}
		}
	}

	public override void OnClickWorldMap(HashObject slotInfo)
	{
		if (curFte != null || !IsOpenFte)
			return;
		foreach (NewFteData data in NotDoneFtes())
		{
			if (data.IsReachConditions(slotInfo))
			{
				BeginFte(data);
				return;
			}
		}
	}

	public override void OnClickCity(City cityInfo)
	{
		if (curFte != null || !IsOpenFte)
			return;
		foreach (NewFteData data in NotDoneFtes())
		{
			if (data.IsReachConditions(cityInfo))
			{
				BeginFte(data);
				return;
			}
		}
	}

	public override void RegisterDragDropBegin(ICallable callback)
	{
		dragDropBeginFuncs.Add(callback);
	}

	public override void UnregisterDragDropBegin(ICallable callback)
	{
		dragDropBeginFuncs.Remove(callback);
	}

	public override void RegisterDragDropDone(Action<UIObject, string> callback)
	{
		dragDropDoneFuncs.Add(callback);
	}

	public override void UnregisterDragDropDone(Action<UIObject, string> callback)
	{
		dragDropDoneFuncs.Remove(callback);
	}

	public override void OnTraceDragDropBegin(string dragObjMemName, object parent)
	{
		foreach (ICallable callback in dragDropBeginFuncs.ToArray())
			callback.Call(new object[] { dragObjMemName, parent });
	}

	// The drop target kind (an item type or a drag event) is passed on by name.
	public override void OnTraceDragDropDone(UIObject dragingObj, object tgtPosition)
	{
		foreach (Action<UIObject, string> callback in dragDropDoneFuncs.ToArray())
			callback(dragingObj, tgtPosition == null ? string.Empty : tgtPosition.ToString());
	}

	public override void UnityNetReqFteStepFinish(int fteId, int stepId)
	{
		Hashtable form = new Hashtable();
		form.Add("fteId", fteId);
		form.Add("step", stepId);
		form.Add("act", "finish");
		UnityNet.ReqNewFteData(form, null, null);
	}

	/// <summary>
	/// The tutorial is one branch for the server (fte.php); the items it gives the first time go
	/// to the player's items.
	/// </summary>
	public override void UnityNetReqFteFinish(int fteId)
	{
		Hashtable form = new Hashtable();
		form.Add("branch", fteId);
		form.Add("act", "finish");
		UnityNet.ReqNewFteData(form, ReqFteFinishOk, null);
	}

	private void ReqFteFinishOk(HashObject result)
	{
		if (result["items"] == null)
			return;
		foreach (DictionaryEntry item in result["items"].Table)
			MyItems.instance().AddItem(UtilityTools.GetNumberInt(Global.GetString(item.Key)), Global.INT32(item.Value));
	}

	public override void Free()
	{
		curFte = null;
		fteDatas.Clear();
		completedIds.Clear();
		dragDropBeginFuncs.Clear();
		dragDropDoneFuncs.Clear();
		NewFteDisplayMgr.Instance().Clear();
		instance = null;
	}
}
