using System;
using UnityEngine;

/// <summary>
/// A full-screen menu made of parts: a menu head (a copy of clone_menuHead) with the back button,
/// tabs (titleTab) over pages (tabArray[selectedTab]), and a stack of sub-menus shown over the
/// page. PushSubMenu slides a sub-menu in from the right, PopSubMenu slides the top one out; while
/// one moves curState is not Normal and each Update (or UpdateTransition) takes it a step on.
/// Switching tabs drops the sub-menus.
/// </summary>
[Serializable]
public class ComposedMenu : Menu
{
	/// <summary>
	/// Normal: no sub-menu moving; PushSub and PopSub: one sliding in or out.
	/// </summary>
	public enum State
	{
		Normal,
		PushSub,
		PopSub
	}

	// Steps a sub-menu slide takes, one per UpdateTransition.
	public static int TRANSITION_STEPS = 8;

	public MenuHead clone_menuHead;
	public MenuHead menuHead;
	public ToolBar titleTab;
	public UIObject[] tabArray;
	public int selectedTab;
	public int lastTab;
	public Texture2D background;
	public UnityScript.Lang.Array subMenuStack = new UnityScript.Lang.Array();
	public State curState = State.Normal;
	public bool switchToPrivetorIdFlag;

	protected float transitionProgress = 1f;
	// The sub-menu sliding out, kept while it leaves.
	protected SubMenu popingSubMenu;

	/// <summary>
	/// A new menu head, the first tab, no sub-menus.
	/// </summary>
	public override void Init()
	{
		Init(true);
	}

	/// <summary>
	/// newMenuHead false keeps the menu head made before, when there is one (for a menu that keeps
	/// its head from one opening to the next).
	/// </summary>
	public virtual void Init(bool newMenuHead)
	{
		if (clone_menuHead != null && (newMenuHead || menuHead == null))
		{
			menuHead = UnityEngine.Object.Instantiate(clone_menuHead) as MenuHead;
			menuHead.Init();
		}
		if (titleTab != null)
			titleTab.Init();
		selectedTab = 0;
		lastTab = 0;
		subMenuStack = new UnityScript.Lang.Array();
		popingSubMenu = null;
		curState = State.Normal;
		transitionProgress = 1f;
	}

	public virtual void SelectTab(int index)
	{
		selectedTab = index;
		titleTab.SelectTab(index);
	}

	public virtual SubMenu GetTopSubMenu()
	{
		if (subMenuStack == null || subMenuStack.length == 0)
			return null;
		return subMenuStack[subMenuStack.length - 1] as SubMenu;
	}

	public virtual void PushSubMenu(SubMenu subMenu, object param)
	{
		subMenuStack.Push(subMenu);
		subMenu.SetVisible(true);
		subMenu.OnPush(param);
		popingSubMenu = null;
		curState = State.PushSub;
		transitionProgress = 0f;
	}

	public virtual void PopSubMenu()
	{
		if (subMenuStack.length == 0)
			return;
		if (popingSubMenu != null)
			FinishPop();
		popingSubMenu = subMenuStack.Pop() as SubMenu;
		popingSubMenu.OnPop();
		curState = State.PopSub;
		transitionProgress = 0f;
	}

	/// <summary>
	/// Drops every sub-menu at once, without a slide.
	/// </summary>
	public virtual void ClearMenuStack()
	{
		while (subMenuStack.length > 0)
			(subMenuStack.Pop() as SubMenu).OnPop();
		if (popingSubMenu != null)
			FinishPop();
		curState = State.Normal;
		transitionProgress = 1f;
	}

	protected virtual void FinishPop()
	{
		SubMenu gone = popingSubMenu;
		popingSubMenu = null;
		gone.SetVisible(false);
		gone.OnPopOver();
	}

	/// <summary>
	/// One step of the sub-menu slide; the last one makes curState Normal again.
	/// </summary>
	public virtual void UpdateTransition()
	{
		if (curState == State.Normal)
			return;
		transitionProgress += 1f / TRANSITION_STEPS;
		if (transitionProgress < 1f)
			return;
		transitionProgress = 1f;
		if (curState == State.PopSub && popingSubMenu != null)
			FinishPop();
		curState = State.Normal;
	}

	public override void Update()
	{
		if (menuHead != null)
			menuHead.Update();
		if (curState != State.Normal)
			UpdateTransition();
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		ClearMenuStack();
		lastTab = selectedTab;
	}

	public override void OnPopOver()
	{
		ClearMenuStack();
		UIObject.TryDestroy(menuHead);
		menuHead = null;
	}

	/// <summary>
	/// The tabs; a click on another tab drops the sub-menus.
	/// </summary>
	public override void DrawTitle()
	{
		if (titleTab == null)
			return;
		selectedTab = titleTab.Draw();
		if (lastTab != selectedTab)
		{
			ClearMenuStack();
			lastTab = selectedTab;
		}
	}

	/// <summary>
	/// The menu head, and under the tabs the wood background with the metal frame on top of it.
	/// </summary>
	public override void DrawBackground()
	{
		if (menuHead != null)
			menuHead.Draw();
		if (Event.current.type != EventType.Repaint)
			return;
		if (titleTab != null)
			bgStartY = (int)(titleTab.rect.yMax - 10);
		DrawMiddleBg();
		frameTop.rect = new Rect(0, bgStartY, frameTop.rect.width, frameTop.rect.height);
		frameTop.Draw(true);
	}

	/// <summary>
	/// The top sub-menu, else the page of the selected tab; while a sub-menu slides, it and what
	/// lies under it move across together.
	/// </summary>
	public override void DrawItem()
	{
		int count = subMenuStack.length;
		if (curState == State.PushSub && count > 0)
		{
			DrawShifted(count > 1 ? subMenuStack[count - 2] as UIObject : CurrentTab(), -transitionProgress * rect.width);
			DrawShifted(subMenuStack[count - 1] as UIObject, (1f - transitionProgress) * rect.width);
		}
		else if (curState == State.PopSub && popingSubMenu != null)
		{
			DrawShifted(count > 0 ? subMenuStack[count - 1] as UIObject : CurrentTab(), -(1f - transitionProgress) * rect.width);
			DrawShifted(popingSubMenu, transitionProgress * rect.width);
		}
		else if (count > 0)
			(subMenuStack[count - 1] as UIObject).Draw();
		else if (CurrentTab() != null)
			CurrentTab().Draw();
	}

	protected virtual UIObject CurrentTab()
	{
		if (tabArray == null || selectedTab < 0 || selectedTab >= tabArray.Length)
			return null;
		return tabArray[selectedTab];
	}

	protected virtual void DrawShifted(UIObject ui, float offsetX)
	{
		if (ui == null)
			return;
		float x = ui.rect.x;
		ui.rect.x = x + offsetX;
		ui.Draw();
		ui.rect.x = x;
	}
}
