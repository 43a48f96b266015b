using System;
using UnityEngine;

/// <summary>
/// A stack of sub-screens inside one menu: the first screen pushed is the root, push shows a
/// screen on top of it and pop returns to the one below. Only the top screen is drawn and updated;
/// while a push or pop is moving, the screen leaving and the screen coming slide across each other
/// (a push comes in from the right, a pop goes out to the right).
/// </summary>
[Serializable]
public class NavigatorController : INavigatorController
{
	// Seconds a slide takes; it advances in u_FixedUpdate.
	public static float SLIDE_TIME = 0.25f;

	/// <summary>
	/// Called right after each push over another screen (the screen is already topUI; the root's
	/// push calls nothing, as its owner is still being set up) and after each pop.
	/// </summary>
	public Action<NavigatorController> pushedFunc;
	public Action<NavigatorController> popedFunc;
	/// <summary>
	/// A push plays the menu-open sound unless this is off.
	/// </summary>
	public bool soundOn = true;

	protected UnityScript.Lang.Array uiStack = new UnityScript.Lang.Array();

	// The slide in progress: the screen going away, the one coming, 1 for a push and -1 for a pop,
	// and how far it has gone (1 is done).
	protected UIObject slideFrom;
	protected UIObject slideTo;
	protected int slideDir;
	protected float slideProgress = 1f;

	public virtual void Init()
	{
		clear();
	}

	public virtual UIObject topUI
	{
		get
		{
			if (uiStack.length == 0)
				return null;
			return uiStack[uiStack.length - 1] as UIObject;
		}
	}

	public virtual int uiNumbers
	{
		get
		{
			return uiStack.length;
		}
	}

	public virtual int GetStackSize()
	{
		return uiStack.length;
	}

	public virtual void push(UIObject ui)
	{
		UIObject old = topUI;
		uiStack.Push(ui);
		if (old != null)
		{
			StartSlide(old, ui, 1);
			if (soundOn)
				SoundMgr.instance().PlayEffect("modal_open", false);
			if (pushedFunc != null)
				pushedFunc(this);
		}
	}

	/// <summary>
	/// The root stays: with only the root on the stack nothing happens.
	/// </summary>
	public virtual void pop()
	{
		if (uiStack.length <= 1)
			return;
		UIObject old = uiStack.Pop() as UIObject;
		StartSlide(old, topUI, -1);
		if (popedFunc != null)
			popedFunc(this);
	}

	/// <summary>
	/// Takes that screen off the stack, the root too (a caller swaps screens with pop(a), push(b));
	/// it slides out when it was on top. A screen not on the stack changes nothing.
	/// </summary>
	public virtual void pop(UIObject ui)
	{
		int index = uiStack.length - 1;
		while (index >= 0 && uiStack[index] != ui)
			index--;
		if (index < 0)
			return;
		bool wasTop = index == uiStack.length - 1;
		uiStack.RemoveAt(index);
		if (wasTop)
			StartSlide(ui, topUI, -1);
		if (popedFunc != null)
			popedFunc(this);
	}

	/// <summary>
	/// Back to the root in one move (one slide, one popedFunc call).
	/// </summary>
	public virtual void pop2Root()
	{
		if (uiStack.length <= 1)
			return;
		UIObject old = topUI;
		while (uiStack.length > 1)
			uiStack.Pop();
		StartSlide(old, topUI, -1);
		if (popedFunc != null)
			popedFunc(this);
	}

	/// <summary>
	/// Back to the root at once, without a slide or popedFunc: for resetting a screen that is
	/// being shown again.
	/// </summary>
	public virtual void pop3Root()
	{
		while (uiStack.length > 1)
			uiStack.Pop();
		StopSlide();
	}

	/// <summary>
	/// Puts ui in the root's place; with an empty stack it becomes the root.
	/// </summary>
	public virtual void switchRootUI(UIObject ui)
	{
		if (uiStack.length == 0)
			uiStack.Push(ui);
		else
			uiStack[0] = ui;
		if (uiStack.length == 1)
			StopSlide();
	}

	public virtual void clear()
	{
		uiStack.Clear();
		StopSlide();
	}

	public virtual void u_Update()
	{
		UIObject top = topUI;
		if (top != null)
			top.Update();
	}

	public virtual void u_FixedUpdate()
	{
		if (slideProgress < 1f)
		{
			slideProgress += Time.deltaTime / SLIDE_TIME;
			if (slideProgress >= 1f)
				StopSlide();
		}
	}

	public virtual void DrawItems()
	{
		if (slideProgress < 1f && slideFrom != null && slideTo != null)
		{
			// A push moves both screens left, a pop moves both right, by one screen width in all.
			float width = slideTo.rect.width > 0 ? slideTo.rect.width : 640;
			DrawAt(slideFrom, -slideDir * slideProgress * width);
			DrawAt(slideTo, slideDir * (1f - slideProgress) * width);
			return;
		}
		UIObject top = topUI;
		if (top != null)
			top.Draw();
	}

	protected virtual void DrawAt(UIObject ui, float offsetX)
	{
		float x = ui.rect.x;
		ui.rect.x = x + offsetX;
		ui.Draw();
		ui.rect.x = x;
	}

	protected virtual void StartSlide(UIObject from, UIObject to, int dir)
	{
		slideFrom = from;
		slideTo = to;
		slideDir = dir;
		slideProgress = (from == null || to == null || from == to) ? 1f : 0f;
	}

	protected virtual void StopSlide()
	{
		slideFrom = null;
		slideTo = null;
		slideProgress = 1f;
	}
}
