/*
 * Waits for the player to click a traced Button or change a traced ToolBar tab, then ends the
 * step. Once the start timer fires, the control's handler is swapped for this class's own. The
 * first event runs the original handler, puts it back and calls Done.
 */
using System;
using Boo.Lang;
using fortress;
delegate void GuideControlValueChangedCallBack2(object param);

[Serializable]
public class GuideControlValueChanged : GUIStepAction
{
	/// <summary>
	/// Holds three entries in a fixed order: the control, its original handler, and its original
	/// click parameter (null for toolbars).
	/// </summary>
	private UnityScript.Lang.Array replaceParams;
	public GuideControlValueChanged(NewFteDisplayData data) : base(data)
	{
		replaceParams = new UnityScript.Lang.Array();
	}
	protected override void OnBeginDone()
	{
		if(traceObj is Button)
			TraceButton(traceObj as Button);
		else if(traceObj is ToolBar)
			TraceToolbar(traceObj as ToolBar);
	}

	protected override void Done()
	{
		Global.Log("Finish button click event, will go to next step");
		base.Done();
	}
	
	private void TraceButton(Button btn)
	{
		replaceParams.Add(btn);
		replaceParams.Add(btn.OnClick);
		replaceParams.Add(btn.clickParam);
		// The button's click parameter is replaced as well, and the original is stored in slot 2
		// so it can be restored.
		btn.clickParam = replaceParams;
		btn.OnClick = new GuideControlValueChangedCallBack2(ReplaceBtnOnClick);
	}
	
	/// <summary>
	/// The incoming param is ignored. The original handler is called with the stored original
	/// parameter, as if the guide had not intercepted the click.
	/// </summary>
	private void ReplaceBtnOnClick(object param)
	{
		if(null == replaceParams)
		{
			throw new System.ArgumentNullException("ReplaceBtnOnClick");
		}
		// Exactly three entries means exactly one hook. A second hook on the same instance would
		// append three more and make this check throw.
		if(3 != replaceParams.Count)
		{
			throw new System.ArgumentNullException("ReplaceBtnOnClick");
		}
		Button oldBtn = replaceParams[0] as Button;
		System.MulticastDelegate oldClickEvent = replaceParams[1] as System.MulticastDelegate;
		object oldClickParam = replaceParams[2];
		
		if(null != oldClickEvent)
			UIObject.CallHandler(oldClickEvent, oldClickParam);
		// The handler is restored only after it has run once, so later clicks go straight to the
		// original.
		oldBtn.OnClick = oldClickEvent;
		oldBtn.clickParam = oldClickParam;
		Done();
	}
	
	private void TraceToolbar(ToolBar toolbar)
	{
		replaceParams.Add(toolbar);
		replaceParams.Add(toolbar.indexChangedFunc);
		// A null placeholder keeps the count at three, which the count check in
		// ReplaceToolbarTabChanged requires.
		replaceParams.Add(null);
		toolbar.indexChangedFunc = ReplaceToolbarTabChanged;
	}

	private class TabChangedCallable : ICallable
	{
		private readonly GuideControlValueChanged owner;

		public TabChangedCallable(GuideControlValueChanged owner)
		{
			this.owner = owner;
		}

		public object Call(object[] args)
		{
			owner.ReplaceToolbarTabChanged(Convert.ToInt32(args[0]));
			return null;
		}
	}

	/// <summary>
	/// Forwards the new index to the original callback if there was one, then restores it and ends
	/// the step. For example, a change to tab 2 calls oldIndexChangedFunc(2) once.
	/// </summary>
	private void ReplaceToolbarTabChanged(int index)
	{
		if(null == replaceParams)
		{
			throw new System.ArgumentNullException("ReplaceToolbarTabChanged");
		}
		if(3 != replaceParams.Count)
		{
			throw new System.ArgumentNullException("ReplaceToolbarTabChanged");
		}
		ToolBar toolbar = replaceParams[0] as ToolBar;
		
		Action<int> oldIndexChangedFunc = replaceParams[1] as Action<int>;
		if(null != oldIndexChangedFunc)
			oldIndexChangedFunc(index);
		
		toolbar.indexChangedFunc = oldIndexChangedFunc;
		Done();
	}
}
