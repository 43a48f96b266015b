/*
 * Runs one tutorial (FTE) as an ordered list of NewFteStep objects built from NewFteData. The
 * constructor wraps each step's data in a step and registers OnStepDone as that step's completion
 * callback. Begin shows the screen masks and starts step 0. Each finished step calls OnStepDone,
 * which either advances through DoNextStep or, after the last step, removes the masks, fires the
 * done delegate and reports the finish to the server. The Force* methods jump straight to a given
 * step or to the end. currStepIndex is the shared cursor that every step lookup uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fortress;

[System.Serializable]
public class NewFte
{
	public NewFte(NewFteData data)
	{
		fteData = data;
		// InitVariables must run before FillSteps, because FillSteps appends to the list it
		// creates.
		InitVariables();
		FillSteps();
	}
	
	/// <summary>
	/// Only the menu named in fteData.updateMenu is updated; nothing happens if no name is set or
	/// the menu isn't found.
	/// </summary>
	public virtual void Update()
	{
		if(!string.IsNullOrEmpty(fteData.updateMenu))
		{
			MenuMgr mgr = MenuMgr.getInstance();
			Menu menu = mgr.getMenu(fteData.updateMenu);
			if(menu != null)
            	menu.Update();
		}
	}
	
	
	
	private void InitVariables()
	{		
		isActive = false;
		currStepIndex = 0;
		fteSteps = new List<NewFteStep>();
	}
	
	public virtual void FillSteps()
	{
		if(fteData == null)
			return;
		foreach(NewFteStepData stepData in fteData.StepDatas)
		{
			NewFteStep tutStep = new NewFteStep(stepData);
			tutStep.SetDoneDelegate(new DelegateCallable(new Action<NewFteStep>(OnStepDone)));
			fteSteps.Add(tutStep);
		}
	}

	
	public virtual NewFteData FteData
	{
		get{
			return fteData;
		}
	}

	/// <summary>
	/// Returns null once the cursor passes the last step, instead of throwing.
	/// </summary>
	public virtual NewFteStepData CurrStepData{
		get{
			if(currStepIndex < fteData.StepDatas.Count)
				return fteData.StepDatas[currStepIndex];
			else
				return null;
		}
	}
	
	public virtual NewFteStep CurrStep{
		get{
			if(currStepIndex < fteSteps.Count)
				return fteSteps[currStepIndex];
			else
				return null;
		}
	}

	public virtual void Begin(){
		NewFteDisplayMgr.Instance().ShowBGMask(true);
		NewFteDisplayMgrNGUI.Instance.EnableScreenMask(true);
		
		isActive = true;
		currStepIndex = 0;
		// The FTE finish request is sent at start when the first step's data has noticeServerDone
		// set.
		if(CurrStepData.noticeServerDone)
			ServiceLocator.GetNewFteMgr().UnityNetReqFteFinish(fteData.id);
		BeginStep(currStepIndex);
	}
	
	public virtual void OnStepDone(NewFteStep step)
	{
		Global.Log("The finish step id: " + step.StepData.id.ToString() + "and will go to next");
		if(step.StepData.isNotifyServer)
			ServiceLocator.GetNewFteMgr().UnityNetReqFteStepFinish(fteData.id, step.StepData.id);
		// Being on the last index marks the whole tutorial done; otherwise DoNextStep moves on.
		if(currStepIndex == fteData.StepDatas.Count - 1)
		{
			Global.Log("The fte is finish!!! All step count is " + fteData.StepDatas.Count.ToString());
			OnFteDone();
			ServiceLocator.GetNewFteMgr().UnityNetReqFteFinish(fteData.id);
		}
		else
			DoNextStep();
	}
	
	private void OnFteDone()
	{
		NewFteDisplayMgr.Instance().ShowBGMask(false);
		NewFteDisplayMgrNGUI.Instance.EnableScreenMask(false);
		
		if(doneDelegate != null)
			doneDelegate.Call(new object[]{this});
	}
	
	public virtual void SetDoneDelegate(Boo.Lang.ICallable del)
	{
		doneDelegate = del;
	}
	
	
	private void BeginStep(int index)
	{
		if(index < 0 || index >= fteSteps.Count)
        {
			Global.Log("currStepIndex is out of task list");
            return;
        }

		//特殊处理，新手指引2，这步需要定位到冰湖的中点
		if(fteData.name == "LakeTown City1" && index == 1)
		{
			// The zoom is applied only when the current level controller implements
			// IBuildingController.
			fortress.Map.IBuildingController controller = fortress.Map.LevelControllerManager.Instance.currentLevelController as fortress.Map.IBuildingController;
			if(controller != null)
			{
				controller.SetCurScaleFactor(3.1f);
			}
		}
		fteSteps[index].Begin(fteData.id);
		fteSteps[index].Active(true);
	}
	
	private bool IsStepCan(int index)
	{
		if(index < 0 || index >= fteSteps.Count)
	    {
	        Global.Log("currStepIndex is out of task list");
	        return false;
	    }
		
		return true;
	}

	/// <summary>
	/// Advances only when the current step reports IsDone and the next index exists. It returns
	/// false otherwise and leaves the cursor unchanged.
	/// </summary>
	public virtual bool DoNextStep()
	{
		if(!fteSteps[currStepIndex].IsDone)
			return false;
		
		//检查下一个步骤是否有效
		if(!IsStepCan(currStepIndex + 1))
			return false;
		
		BeginStep(++currStepIndex);
		
		return true;
	}
	
	/// <summary>
	/// Completes steps from the start while their ids are below stepId, stopping at the first id
	/// that is not. The cursor ends on that step. For example, with ids 1,2,3,4 and stepId 4, three
	/// steps complete, the cursor becomes 3, that is Count-1, and OnFteDone runs.
	/// </summary>
	public virtual void ForceCompleteStep(int stepId)
	{
		currStepIndex = 0;
		foreach(NewFteStep step in fteSteps)
		{
			if(step.StepData.id < stepId)
			{
				step.ForceComplete();
				++currStepIndex;
			}
			else
				break;
		}
		if(currStepIndex == fteSteps.Count-1)
			OnFteDone();
	}
	
	public virtual void ForceComplete(){
		foreach(NewFteStep step in fteSteps)
		{
			step.ForceComplete();
		}
		currStepIndex = fteSteps.Count-1;
		OnFteDone();
	}
	
	/// <summary>
	/// Completes every step before index, then begins the step at index without changing
	/// currStepIndex. No step begins when index is at or past the count.
	/// </summary>
	public virtual void ForceGotoStep(int index)
	{
		for(int i = 0 ; i < fteSteps.Count; i++)
		{
			if(i < index)
				fteSteps[i].ForceComplete();
			else if(i == index)
			{
				BeginStep(i);
				break;
			}
		}
	}
	
	public virtual void ForceActive(bool active){
		
		if(fteSteps == null || fteSteps.Count == 0)
			return;
		NewFteStep step = fteSteps[currStepIndex];
		if(step != null){
			step.Active(active);
			isActive = active;
		}
	}
	
	public virtual bool IsActive{
		get{return isActive;}
	}
	
	
	
	/// <summary>
	/// Shows the current step only while the toolbar meets fteData's conditions, and hides it when
	/// the tab no longer matches.
	/// </summary>
	public virtual void OnTabChangedIndex(ToolBar toolbar,int index)
	{
		if(fteData == null)
			return;
		bool isMatch = fteData.IsReachConditions(toolbar);
		
		NewFteStep step = fteSteps[currStepIndex];
		if(step != null){
			
			step.Active(isMatch);
			isActive = isMatch;
		}
	}
	
	/// <summary>
	/// Posts to fte.php with the current city id, the current step id and act "finish". The replies
	/// go to ReqStepCompleteOk and ReqStepCompleteError.
	/// </summary>
	private void UnityNetReqStepComplete()
	{
		NewFteStep step = fteSteps[currStepIndex];
		if(step == null)
			return;
		
		int stepId = step.StepData.id;
		int cid = GameMain.instance().getCurCityId();
		string url = "fte.php";
		Boo.Lang.Hash ht = new Boo.Lang.Hash();
		ht.Add("cid", cid);
		ht.Add("step", stepId);
		ht.Add("act", CommitStateFinish);
		UnityNet.reqWWW(url, ht, new DelegateCallable(new Action<HashObject>(ReqStepCompleteOk)), new DelegateCallable(new Action<string, string>(ReqStepCompleteError)));
	}
	
	private void ReqStepCompleteOk(HashObject result)
	{
		ConfirmDialog dlg = MenuMgr.getInstance().getConfirmDialog();
		dlg.setDefautLayout();
		// A successful reply resets the confirm dialog layout and forces a seed update.
		GameMain.instance().seedUpdate(true);
	}
	
	private void ReqStepCompleteError(string msg, string errorCode)
	{
		if(errorCode.Equals("UNKNOWN"))
			return;
		ErrorDialog dlg = ErrorMgr.instance().m_errorDialog;
	}
	
	private NewFteData fteData;
	
	private List<NewFteStep> fteSteps;
	/// <summary>
	/// Starts at -1, but the constructor's InitVariables sets it to 0 before any step is used.
	/// </summary>
	private int currStepIndex = -1;
	private int currStepId = -1;
	
	private Boo.Lang.ICallable doneDelegate;
	
	private bool isActive = false;
	private readonly string CommitStateFinish = "finish";
	
}
