using System;
using UnityEngine;

/// <summary>
/// A tool bar over a set of tab pages: Items[i] is the page of tab i, unless MappingIndex says
/// otherwise (a caller that hides some tabs maps the tool bar's index to a page itself). A click
/// on a tab asks CheckIndexValid first; a refused tab leaves the selection where it was. Then the
/// page that was shown hears OnInActive, the new one OnSelect, and OnTabChanged gets the tool bar
/// index. A push reaches every page (each selects itself as it needs). The pages pass their titles
/// up through OnSetTitle.
/// </summary>
[Serializable]
public class TabControl : UIObject
{
	public ToolBar toolBar;
	public TabContentUIObject[] Items = new TabContentUIObject[0];
	/// <summary>
	/// The page shown: the index into Items.
	/// </summary>
	public int MappingIndex;
	public Action<string> OnSetTitle;
	public Func<int, bool> CheckIndexValid;
	public Action<int> OnTabChanged;
	/// <summary>
	/// Off: the tool bar is drawn but takes no clicks.
	/// </summary>
	public bool EnableBarClick = true;

	public override void Init()
	{
		toolBar.Init();
		toolBar.indexChangedFunc = ToolBarIndexChanged;
		MappingIndex = 0;
		EnableBarClick = true;
		for (int i = 0; i < Items.Length; i++)
		{
			if (OnSetTitle != null)
				Items[i].OnSetTitle = new DelegateCallable(OnSetTitle);
			Items[i].Init();
		}
	}

	/// <summary>
	/// The tool bar's tab names; each tab gets a style of its own, copied from the tool bar's.
	/// </summary>
	public virtual string[] ToolBarNames
	{
		get
		{
			return toolBar.toolbarStrings;
		}
		set
		{
			toolBar.toolbarStrings = value;
			toolBar.styles = new GUIStyle[value.Length];
			for (int i = 0; i < value.Length; i++)
				toolBar.styles[i] = new GUIStyle(toolBar.mystyle);
		}
	}

	protected virtual void ToolBarIndexChanged(int index)
	{
		if (CheckIndexValid != null && !CheckIndexValid(index))
		{
			// Back to the tab of the page still shown.
			toolBar.selectedIndex = lastToolBarIndex;
			return;
		}
		lastToolBarIndex = index;
		if (OnTabChanged != null)
		{
			OnTabChanged(index);
			return;
		}
		if (index == MappingIndex || index >= Items.Length)
			return;
		Items[MappingIndex].OnInActive();
		Items[MappingIndex].SetVisible(false);
		MappingIndex = index;
		Items[MappingIndex].SetVisible(true);
		Items[MappingIndex].OnSelect();
	}

	protected int lastToolBarIndex;

	public virtual void OnPush(object param)
	{
		lastToolBarIndex = toolBar.selectedIndex;
		for (int i = 0; i < Items.Length; i++)
			Items[i].OnPush(param);
	}

	public virtual void OnPop()
	{
		for (int i = 0; i < Items.Length; i++)
			Items[i].OnPop();
	}

	// Each page lets go as a menu's tab pages do: OnPopOver, then OnClear (where StrengthenTab gives back its gestures).
	public override void OnPopOver()
	{
		for (int i = 0; i < Items.Length; i++)
		{
			Items[i].OnPopOver();
			Items[i].OnClear();
		}
	}

	public override void Update()
	{
		toolBar.Update();
		if (MappingIndex < Items.Length)
			Items[MappingIndex].Update();
	}

	public virtual void DrawToolBar()
	{
		bool enabled = GUI.enabled;
		if (!EnableBarClick)
			GUI.enabled = false;
		toolBar.Draw();
		GUI.enabled = enabled;
	}

	public virtual void DrawItems()
	{
		if (MappingIndex < Items.Length)
			Items[MappingIndex].Draw();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		DrawToolBar();
		DrawItems();
		return -1;
	}
}
