using System;
using UnityEngine;

/// <summary>
/// A row of tabs, one per toolbarStrings entry, side by side across rect. A click on a tab makes
/// it the selected one and calls indexChangedFunc (and the static staticIndexChangedFunc) with its
/// index; setting selectedIndex or SelectTab calls neither (a menu selects a tab before its pages
/// are there). Draw returns the
/// selected index. A tab can be marked to pulse its text colour (changeColorByIndex) until it is
/// reset.
/// </summary>
[Serializable]
public class ToolBar : UIObject
{
	/// <summary>
	/// Called for every tool bar's change, after its own handler: for the tutorial's watch on tabs.
	/// </summary>
	public static Action<ToolBar, int> staticIndexChangedFunc;

	public string[] toolbarStrings = new string[0];
	public int selectedIndex;
	public Action<int> indexChangedFunc;
	public GUIStyle mystyle = new GUIStyle();
	/// <summary>
	/// A tab's own style, when there is one for its index; the others use mystyle.
	/// </summary>
	public GUIStyle[] styles = new GUIStyle[0];

	// The pulse of a marked tab: its normal text colour goes from colorNormal up by colorDelta each
	// step, colorSteps steps, then back down, one step every colorInterval updates.
	protected Color colorDelta;
	protected int colorSteps;
	protected int colorInterval = 1;
	protected Color colorNormal;
	protected bool colorSet = false;
	protected bool[] colorChanging = new bool[0];
	protected int colorStep;
	protected int colorTick;

	public override void Init()
	{
		selectedIndex = 0;
		clearColorOperation();
	}

	/// <summary>
	/// Selects the tab; the change handlers hear only of a click (AllianceMenu selects its first
	/// tab on its push, before its tabs are loaded).
	/// </summary>
	public virtual void SelectTab(int index)
	{
		selectedIndex = index;
	}

	protected virtual void IndexChanged(int index)
	{
		if (indexChangedFunc != null)
			indexChangedFunc(index);
		if (staticIndexChangedFunc != null)
			staticIndexChangedFunc(this, index);
	}

	/// <summary>
	/// The text colour of the selected tab.
	/// </summary>
	public virtual void SetOnNormalTxtColor(FontColor color)
	{
		FontMgr.SetStyleTextColor(mystyle.onNormal, color);
	}

	/// <summary>
	/// How a marked tab pulses: changeValue added per step, changeTimes steps up and back down,
	/// a step every interval updates, from (and back to) normalColor.
	/// </summary>
	public virtual void setColorChangedValue(Color changeValue, int changeTimes, int interval, Color normalColor)
	{
		colorDelta = changeValue;
		colorSteps = changeTimes;
		colorInterval = interval;
		colorNormal = normalColor;
		colorSet = true;
	}

	public virtual void changeColorByIndex(int index)
	{
		if (index < 0)
			return;
		if (colorChanging.Length <= index)
			Array.Resize(ref colorChanging, index + 1);
		colorChanging[index] = true;
	}

	public virtual void resetColorByIndex(int index)
	{
		if (index >= 0 && index < colorChanging.Length)
			colorChanging[index] = false;
	}

	public virtual void clearColorOperation()
	{
		for (int i = 0; i < colorChanging.Length; i++)
			colorChanging[i] = false;
		colorStep = 0;
		colorTick = 0;
	}

	protected virtual bool IsColorChanging(int index)
	{
		return colorSet && index < colorChanging.Length && colorChanging[index];
	}

	// Up colorSteps steps and down again.
	protected virtual Color PulseColor()
	{
		int cycle = colorSteps * 2;
		int step = cycle > 0 ? colorStep % cycle : 0;
		int level = step <= colorSteps ? step : cycle - step;
		return colorNormal + colorDelta * level;
	}

	public override void Update()
	{
		colorTick++;
		if (colorTick >= Mathf.Max(1, colorInterval))
		{
			colorTick = 0;
			colorStep++;
		}
	}

	protected virtual GUIStyle StyleAt(int index)
	{
		if (index < styles.Length && styles[index] != null)
			return styles[index];
		return mystyle;
	}

	public override int Draw()
	{
		if (!visible || toolbarStrings == null || toolbarStrings.Length == 0)
			return selectedIndex;
		prot_calcScreenRect();
		bool oldEnabled = GUI.enabled;
		if (disabled)
			GUI.enabled = false;
		float width = rect.width / toolbarStrings.Length;
		int clicked = -1;
		for (int i = 0; i < toolbarStrings.Length; i++)
		{
			GUIStyle style = StyleAt(i);
			Color oldColor = style.normal.textColor;
			if (IsColorChanging(i) && i != selectedIndex)
				style.normal.textColor = PulseColor();
			Rect tab = new Rect(rect.x + i * width, rect.y, width, rect.height);
			bool on = GUI.Toggle(tab, i == selectedIndex, toolbarStrings[i], style);
			style.normal.textColor = oldColor;
			if (on && i != selectedIndex)
				clicked = i;
		}
		GUI.enabled = oldEnabled;
		if (clicked >= 0)
		{
			selectedIndex = clicked;
			IndexChanged(clicked);
		}
		return selectedIndex;
	}
}
