/*
 * Base class for guide steps that point at a named UI object. After an optional dialog, Begin
 * either polls every half second until the menu root exists or skips straight to the timer when no
 * arrow or highlight is needed. Once the object is found, it is registered with the display
 * manager and decorated. A second half-second timer then calls OnBeginDone, the hook that
 * subclasses override. Done removes every decoration and calls doneDelegate to move to the next
 * step.
 */
using System;
using System.Reflection;

[Serializable]
public class GUIStepAction : FteStepAction
{
	protected UIObject traceObj;
	protected UIObject reciverObj;
	protected UIObject arrowObj;
	protected UIObject highlightObj;

	protected NewFteDialog dialog;
	/// <summary>
	/// Dot-separated parts of traceObjName. Only the first entry, the menu root, is read by
	/// WaitForMenu.
	/// </summary>
	protected string[] hierarchyNames;

	public GUIStepAction(NewFteDisplayData data)
		: base(data)
	{
		hierarchyNames = new string[0];

		traceObj = null;
		reciverObj = null;
		arrowObj = null;
		highlightObj = null;

		dialog = null;
		hierarchyNames = new string[0];
	}

	public virtual UIObject TraceUIObj{ get { return traceObj; } }
	public virtual UIObject ReciverObj{ get { return reciverObj; } }

	public override void Begin(int fteID)
	{
		base.Begin (fteID);
	}

	/// <summary>
	/// The dialog, when enabled, is shown before any object lookup and receives the whole
	/// displayData.
	/// </summary>
	public virtual void Begin(int fteID, NewFteStep fteStep)
	{
		Begin (fteID);
		if(displayData.hasDialog)
		{
			dialog = NewFteDisplayMgr.Instance().ShowDialog(true);
			dialog.Data = displayData;
		}

		if(displayData.hasArrow || displayData.hasHighlight)
		{
			string traceObjName = displayData.traceObjName;
			string splitChar = "."; 
			hierarchyNames = traceObjName.Split(splitChar.ToCharArray());
			// WaitForMenu reads hierarchyNames[0], so it is only reached when at least one segment
			// exists.
			if (hierarchyNames.Length == 0)	return;
			WaitForMenu ();
		}
		else
		{
			if(displayData.stepDelegateReciverName != string.Empty)
				reciverObj = NewFteMgr.GetMenuMemberObject(displayData.stepDelegateReciverName) as UIObject;	
			StartSkipFrameTimer();
		}

	}

	/// <summary>
	/// Reschedules itself every 0.5 s until the root menu exists. Tile objects skip that wait and
	/// are looked up in the tile popup instead.
	/// </summary>
	protected virtual void WaitForMenu()
	{
		if(null == UtilityTools.GetMenuObject(hierarchyNames[0]) && false == displayData.isTileObject)
		{
			NewFteDisplayMgr.Instance().AddTimer(new TimerSimulator(0.5f,WaitForMenu));
		}
		else	
		{
			if(displayData.isTileObject)
				traceObj = NewFteMgr.GetTilePopupObject(displayData.traceObjName) as UIObject;
			else
				traceObj = NewFteMgr.GetMenuMemberObject(displayData.traceObjName) as UIObject;

			// An unresolved name is logged and then thrown, so a misspelled traceObjName stops the
			// step instead of waiting forever.
			if(null == traceObj)
			{
				fortress.Global.Log("traceObjName:" + displayData.traceObjName);
				throw new NullReferenceException("Hi, do you write a wrong traceObjName:" + displayData.traceObjName);
			}
			Active(traceObj.isVisible());
			NewFteDisplayMgr.Instance().AddTraceUIObject(traceObj);
			displayData.traceObj = traceObj;

			if(displayData.stepDelegateReciverName != string.Empty)
				reciverObj = NewFteMgr.GetMenuMemberObject(displayData.stepDelegateReciverName) as UIObject;
			
			if(displayData.hasHighlight)
				highlightObj = NewFteDisplayMgr.Instance().CreateHighLightBorder(displayData);
			if(displayData.hasArrow)
				arrowObj = NewFteDisplayMgr.Instance().CreateGuideArrow(displayData);
			StartSkipFrameTimer();
			
		}
	}

	/// <summary>
	/// Calls the method named by stepDoneDelegateStr on ReciverObj's runtime type, whether it is
	/// public or non-public, as long as it is an instance method.
	/// </summary>
	public override void PreDone()
	{
		// In this function, do the doneDelegateFunc of stepAction.
		if(displayData.stepDoneDelegateStr != string.Empty)// do something before we jump to next
		{
			object parentObj = ReciverObj as object;
			MethodInfo fc = parentObj.GetType().GetMethod(displayData.stepDoneDelegateStr, BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance);
			if(null != fc)
			{
				ParameterInfo[] pinfo = fc.GetParameters();
				// The argument array has one slot per declared parameter, and every slot is null
				// unless a value is filled in below.
				object[] oinfo = new object[pinfo.Length];
				if(null != displayData.StepDoneFunctionParams)
				{
					if(null != displayData.StepDoneFunctionParams["HitSlot"])
						oinfo[0] = fortress.Global.INT32(displayData.StepDoneFunctionParams["HitSlot"]);
					// This check runs after HitSlot, so when both keys are present the string from
					// BtnHandler ends up in slot 0.
					if(null != displayData.StepDoneFunctionParams["BtnHandler"])
						oinfo[0] = fortress.Global.GetString(displayData.StepDoneFunctionParams["BtnHandler"]);
				}
				fc.Invoke(fc.IsStatic ? null : parentObj, oinfo);
			}
		}
	}

	protected override void OnBeginDone()
	{
	}

	/// <summary>
	/// The step is marked done and every decoration is removed before doneDelegate fires, so the
	/// next step starts with a cleared display.
	/// </summary>
	protected override void Done()
	{
		isDone = true;
		if(null != traceObj)
		{
			NewFteDisplayMgr.Instance().RemoveTraceUIObject(traceObj);
			traceObj = null;
		}
		if(null != arrowObj)
			NewFteDisplayMgr.Instance().DeleteGuideArrow(arrowObj);
		if(null != highlightObj)
			NewFteDisplayMgr.Instance().DeleteHighLightBorder(highlightObj);
		if(displayData.hasDialog)
		{
			NewFteDisplayMgr.Instance().ShowDialog(false);
			dialog = null;
		}
		if(null != doneDelegate)
			doneDelegate(this); // enter the next step
	}

	/// <summary>
	/// Arrow, highlight, dialog and both masks follow the same flag, so a hidden target hides the
	/// whole guide overlay.
	/// </summary>
	public override void Active(bool active)
	{
		if(null != arrowObj)
			arrowObj.SetVisible(active);
		if(null != highlightObj)
			highlightObj.SetVisible(active);
		if (displayData.hasDialog)
			NewFteDisplayMgr.Instance().ShowDialog(active);
		NewFteDisplayMgr.Instance().ShowBGMask(active);
		SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.EnableScreenMask(active);
	}

	protected virtual void StartSkipFrameTimer()
	{
		// OnTimerDone fires after 0.5 s, which delays OnBeginDone until the traced UI has had time
		// to settle.
		NewFteDisplayMgr.Instance().AddTimer(new TimerSimulator(0.5f,OnTimerDone));
	}

	protected virtual void OnTimerDone()
	{
		OnBeginDone();
	}
}
