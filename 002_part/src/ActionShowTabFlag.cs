/*
 * Shows a flag icon on a toolbar tab or another menu object as one guide step, and finishes the
 * step when the icon reports that it is done. Begin first tries to resolve the traced name as a
 * visible ToolBar. If that fails, it attaches the flag to a plain menu member. Active keeps the
 * background and screen masks off in both cases.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ActionShowTabFlag : GUIStepAction
{
	private NewFteFlagIcon flagIcon;
	/// <summary>
	/// Tab number taken from the text after the last '.' in traceObjName. It stays -1 when the name
	/// has no dot, and the flag icon receives it even then.
	/// </summary>
	private int tabIndex;
	
	public ActionShowTabFlag(NewFteDisplayData data) : base(data)
	{
		flagIcon = null;
		tabIndex = -1;
	}

	/// <summary>
	/// Replaces the base Begin flow, so no dialog, arrow or highlight is created here. Both paths
	/// set traceObj, register it as the traced object, and start the base half-second timer.
	/// </summary>
	public override void Begin(int fteID, NewFteStep fteStep)
	{
		if(TraceToolbar())
		{
			NewFteDisplayMgr.Instance().ShowBGMask(false);
			SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.EnableScreenMask(false);
		}
		else
		{
			traceObj = NewFteMgr.GetMenuMemberObject(displayData.traceObjName) as UIObject;
			flagIcon = NewFteDisplayMgr.Instance().CreateFlagIcon (traceObj);
		}

		if(null != flagIcon)
			flagIcon.SetDoneDelegate(new DoneCallable(this));

		Active(traceObj.isVisible());
		NewFteDisplayMgr.Instance().AddTraceUIObject(traceObj);
		displayData.traceObj = traceObj;
		StartSkipFrameTimer();
	}

	/// <summary>
	/// Adapter handed to the flag icon: when the icon invokes it, the owning step's Done runs,
	/// which deletes the icon and then advances the guide.
	/// </summary>
	private class DoneCallable : ICallable
	{
		private readonly ActionShowTabFlag owner;

		public DoneCallable(ActionShowTabFlag owner)
		{
			this.owner = owner;
		}

		public object Call(object[] args)
		{
			owner.Done();
			return null;
		}
	}

	/// <summary>
	/// Returns true only when the first dot-separated segment names an existing menu and the full
	/// name resolves to a visible ToolBar. In that case it also creates the flag icon and sets
	/// traceObj as side effects.
	/// </summary>
	private bool TraceToolbar()
	{
		string traceObjName = displayData.traceObjName;
		string splitChar = "."; 
		string[] hierarchyNames = traceObjName.Split(splitChar.ToCharArray());
		if (hierarchyNames.Length == 0)
		{
			return false;
		}
		string firstRoot = hierarchyNames[0];
		GameObject checkRoot = UtilityTools.GetMenuObject(firstRoot);
		if (null == checkRoot)
		{
			return false;
		}
		ToolBar toolbar = NewFteMgr.GetMenuMemberObject(traceObjName) as ToolBar;
		if(null != toolbar && toolbar.isVisible())
		{
			int lastIndex = traceObjName.LastIndexOf(splitChar);
			string tabName;
			if(-1 != lastIndex)
			{
				// For "Root.Bar.3", lastIndex is 8, so Substring(9, 10 - 8 - 1) yields "3", which
				// GetNumberInt turns into the tab index.
				tabName = traceObjName.Substring(lastIndex+1, traceObjName.Length - lastIndex - 1);
				tabIndex = UtilityTools.GetNumberInt(tabName);
			}
			flagIcon = NewFteDisplayMgr.Instance().CreateFlagIcon(toolbar);
			flagIcon.SetTraceToolbarIndex(tabIndex);
			traceObj = toolbar;
			return true;
		}
		return false;
	}
	protected override void OnBeginDone()
	{
	}

	protected override void Done()
	{
		if(null != flagIcon)
		{
			NewFteDisplayMgr.Instance().DeleteFlagIcon(flagIcon);
			flagIcon = null;
		}
		base.Done();
	}

	/// <summary>
	/// The masks are turned off after base.Active, which would otherwise switch them on, so this
	/// step never dims the screen.
	/// </summary>
	public override void Active(bool active)
	{
		base.Active(active);
		if(null != flagIcon)
		{
			flagIcon.SetVisible(active);
		}
		NewFteDisplayMgr.Instance().ShowBGMask(false);
		SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.EnableScreenMask(false);
	}
}
