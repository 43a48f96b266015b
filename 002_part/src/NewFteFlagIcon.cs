using System;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// A flag over the control a tutorial step points at. Over a button or item, a tap on the flag
/// finishes the step; over a toolbar (SetTraceToolbarIndex), it marks one tab and the step is done
/// once that tab is chosen.
/// </summary>
[Serializable]
public class NewFteFlagIcon : UIObject
{
	[NonSerialized]
	public static float FlagSize = 48;

	public Texture2D flag;

	protected UIObject target;
	protected int toolbarIndex = -1;
	protected ICallable doneDelegate;

	public virtual void Init(UIObject target)
	{
		this.target = target;
		rect = new Rect(0, 0, FlagSize, FlagSize);
		flag = TextureConfig.instance().LoadTextureByKey("fte_flag", TextureType.FTE);
	}

	public virtual void SetDoneDelegate(ICallable del)
	{
		doneDelegate = del;
	}

	public virtual void SetTraceToolbarIndex(int index)
	{
		toolbarIndex = index;
	}

	protected virtual void Done()
	{
		if (doneDelegate != null)
			doneDelegate.Call(new object[] { this });
	}

	public override void Update()
	{
		ToolBar toolbar = target as ToolBar;
		if (toolbar != null && toolbarIndex >= 0 && toolbar.selectedIndex == toolbarIndex)
			Done();
	}

	/// <summary>
	/// The flag sits on the top right corner of the target, or of the marked tab (tabs share the
	/// toolbar's width equally).
	/// </summary>
	public override int Draw()
	{
		if (!visible || target == null || target.ScreenRect.width <= 0)
			return 0;
		Rect r = NewFteDisplayMgr.LastDrawnRect(target);
		ToolBar toolbar = target as ToolBar;
		if (toolbar != null && toolbarIndex >= 0 && toolbar.toolbarStrings.Length > 0)
		{
			float tabWidth = r.width / toolbar.toolbarStrings.Length;
			r = new Rect(r.x + tabWidth * toolbarIndex, r.y, tabWidth, r.height);
		}
		rect.x = r.xMax - rect.width / 2;
		rect.y = r.yMin - rect.height / 2;
		if (flag != null)
			GUI.DrawTexture(rect, flag);
		if (toolbar == null && GUI.Button(rect, string.Empty, GUIStyle.none))
			Done();
		return 0;
	}
}
