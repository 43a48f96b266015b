/*
 * A tutorial step for the NGUI display path that waits displayData.waitTime seconds in a coroutine
 * and then calls Done. Begin starts the coroutine on a shared coroutine host, and Active forwards
 * visibility to the NGUI display manager.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class ActionTimeWaitNGUI : FteStepAction
{	
	#region Methods
	
	// 构造 (客户端调用一切的基础)
	public ActionTimeWaitNGUI(NewFteDisplayData data) : base(data) { }
	
	// 显示控件
	public override void Begin(int fteID)
	{		
		StartWaitTimer();
	}
		
	//begin countdown
	protected virtual void StartWaitTimer()
	{
		fortress.Global.Log("[NewFte]:ActionTimeWait.StartWaitTimer " + displayData.waitTime);
		
		fortress.CoHelper.Instance.StartCo(WaitCorutine());
	}
	
	public virtual IEnumerator WaitCorutine()
	{
		UnityEngine.Debug.Log("start co WaitCorutine");
		
		// WaitForSeconds counts scaled game time, so a time scale of zero holds the step here.
		yield return new WaitForSeconds(displayData.waitTime);
		WaitTimerEnd();
	}
	
	public override void Active(bool isActive)
	{
		SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.Active(isActive);
	}
	
	protected virtual void WaitTimerEnd()
	{
		fortress.Global.Log("[NewFte]:ActionTimeWait.WaitTimerEnd");
		Done();
	}

	#endregion // Methods
	

	
}
