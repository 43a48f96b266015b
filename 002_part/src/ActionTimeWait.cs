/*
 * A tutorial step that shows nothing and only waits: Begin registers a timer of
 * displayData.waitTime with the display manager, and the timer's callback ends the step through
 * Done.
 */
using UnityEngine;

[System.Serializable]
public class ActionTimeWait : GUIStepAction
{	
	#region Methods
	
	// 构造 (客户端调用一切的基础)
	public ActionTimeWait(NewFteDisplayData data) : base(data) { }
	
	// 显示控件
	public override void Begin(int fteID, NewFteStep fteStep)
	{
		StartSkipFrameTimer();
	}
		
	// 开始计时
	protected override void StartSkipFrameTimer()
	{
		fortress.Global.Log("[NewFte]:ActionTimeWait.StartSkipFrameTimer " + displayData.waitTime);
		NewFteDisplayMgr.Instance().AddTimer(
			new TimerSimulator(displayData.waitTime, OnTimerDone) );
	}

	protected override void OnTimerDone()
	{
		fortress.Global.Log("[NewFte]:ActionTimeWait.OnTimerDone");
		Done();
	}
	#endregion // Methods
}
