using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a tutorial of the immediate-mode GUI shows over the screen: the dark mask, the controls the
/// steps trace (drawn again above the mask, where they were last drawn, so they take the player's
/// press while the menus below only paint), highlight borders and pointing hands that follow their
/// target, flag icons, the drag hand and the dialog. It also moves on the steps' timers each frame.
/// </summary>
[Serializable]
public class NewFteDisplayMgr
{
	[NonSerialized]
	private static NewFteDisplayMgr instance;

	[NonSerialized]
	public static float BorderMargin = 6;
	[NonSerialized]
	public static float ArrowSize = 100;

	protected List<TimerSimulator> timers = new List<TimerSimulator>();
	protected List<UIObject> traceObjs = new List<UIObject>();
	// Each highlight border and guide arrow with the control it frames or points at.
	protected Dictionary<UIObject, UIObject> markTargets = new Dictionary<UIObject, UIObject>();
	protected List<UIObject> highlights = new List<UIObject>();
	protected List<UIObject> arrows = new List<UIObject>();
	protected List<NewFteFlagIcon> flagIcons = new List<NewFteFlagIcon>();
	protected NewFteDialog dialog;
	protected NewFteDragIndicator dragIndicator;
	protected SimpleLabel bgMask;
	protected bool showBGMask;

	// While the player drags a traced item: the field that holds it and the object that owns the
	// field, so the lifted item is drawn above the mask.
	public UnityScript.Lang.Array TopObjPairInfo;

	public static NewFteDisplayMgr Instance()
	{
		if (instance == null)
			instance = new NewFteDisplayMgr();
		return instance;
	}

	public virtual void AddTimer(TimerSimulator timer)
	{
		timers.Add(timer);
	}

	public virtual void Update()
	{
		float deltaTime = Time.deltaTime;
		// A timer's callback may add the next timer, so the list is walked over a copy.
		foreach (TimerSimulator timer in timers.ToArray())
		{
			if (timer.Update(deltaTime))
				timers.Remove(timer);
		}
		foreach (NewFteFlagIcon icon in flagIcons.ToArray())
			icon.Update();
		foreach (UIObject arrow in arrows.ToArray())
			arrow.FixedUpdate();
	}

	public virtual void ShowBGMask(bool show)
	{
		if (show && bgMask == null)
		{
			bgMask = new SimpleLabel();
			bgMask.Sys_Constructor();
			bgMask.rect = new Rect(0, 0, UIConstants.SCREEN_WIDTH, UIConstants.SCREEN_HEIGHT);
			bgMask.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D;
			bgMask.alpha = 0.5f;
		}
		showBGMask = show;
	}

	public virtual bool IsShowBGMask()
	{
		return showBGMask;
	}

	public virtual void AddTraceUIObject(UIObject obj)
	{
		if (!traceObjs.Contains(obj))
			traceObjs.Add(obj);
	}

	public virtual void RemoveTraceUIObject(UIObject obj)
	{
		traceObjs.Remove(obj);
	}

	/// <summary>
	/// A flag over target; over a toolbar, SetTraceToolbarIndex then puts it on one tab.
	/// </summary>
	public virtual NewFteFlagIcon CreateFlagIcon(UIObject target)
	{
		NewFteFlagIcon icon = new NewFteFlagIcon();
		icon.Init(target);
		flagIcons.Add(icon);
		return icon;
	}

	public virtual void DeleteFlagIcon(NewFteFlagIcon icon)
	{
		flagIcons.Remove(icon);
	}

	/// <summary>
	/// The one dialog of the tutorial, shown or hidden; a tap on it (where it shows its next arrow)
	/// finishes the current step.
	/// </summary>
	public virtual NewFteDialog ShowDialog(bool show)
	{
		if (dialog == null)
		{
			dialog = new NewFteDialog();
			dialog.Init();
			dialog.onDoneDelegate = CompleteCurrentStep;
		}
		dialog.SetVisible(show);
		return dialog;
	}

	private void CompleteCurrentStep()
	{
		NewFte fte = NewFteMgrImpl.Instance().GetCurrentFte;
		if (fte != null && fte.CurrStep != null)
			fte.CurrStep.Complete();
	}

	public virtual UIObject CreateHighLightBorder(NewFteDisplayData displayData)
	{
		return CreateHighLightBorder(displayData.traceObj);
	}

	public virtual UIObject CreateHighLightBorder(UIObject target)
	{
		SimpleLabel border = new SimpleLabel();
		border.Sys_Constructor();
		border.mystyle.normal.background = TextureConfig.instance().LoadTextureByKey("fte_frame", TextureType.TEXTURE);
		border.mystyle.border.left = border.mystyle.border.right = 20;
		border.mystyle.border.top = border.mystyle.border.bottom = 20;
		markTargets[border] = target;
		highlights.Add(border);
		return border;
	}

	public virtual void DeleteHighLightBorder(UIObject border)
	{
		highlights.Remove(border);
		markTargets.Remove(border);
	}

	/// <summary>
	/// A bouncing hand beside the traced control pointing at it: Upwards sits below it, Downwards
	/// above, Leftwards to its right and Rightwards (or no layout) to its left.
	/// </summary>
	public virtual UIObject CreateGuideArrow(NewFteDisplayData displayData)
	{
		int pos = 0;
		switch (displayData.arrowLayout)
		{
		case NewFteConstants.GUILayout.ArrowUpwards:
			pos = 1;
			break;
		case NewFteConstants.GUILayout.ArrowLeftwards:
			pos = 2;
			break;
		case NewFteConstants.GUILayout.ArrowDownwards:
			pos = 3;
			break;
		}
		ElementVO evo = new ElementVO();
		Hashtable rect = new Hashtable { { "x", 0 }, { "y", 0 }, { "width", ArrowSize }, { "height", ArrowSize } };
		evo.mergeDataFrom(new HashObject(new Hashtable { { "type", FTEConstant.ElementType.ET_Hand }, { "pos", pos }, { "rect", rect } }));
		HandView hand = new HandView();
		hand.Sys_Constructor();
		hand.Init(evo);
		markTargets[hand] = displayData.traceObj;
		arrows.Add(hand);
		return hand;
	}

	public virtual void DeleteGuideArrow(UIObject arrow)
	{
		arrows.Remove(arrow);
		markTargets.Remove(arrow);
	}

	/// <summary>
	/// The hand that shows the drag to make, made on its own game object (it is moved by a
	/// PositionAnimation there); hidden, it stays for the next show.
	/// </summary>
	public virtual NewFteDragIndicator ShowDragIndicator(bool show)
	{
		if (dragIndicator == null)
		{
			GameObject go = new GameObject("NewFteDragIndicator");
			dragIndicator = go.AddComponent<NewFteDragIndicator>();
			dragIndicator.Init();
		}
		dragIndicator.SetVisible(show);
		return dragIndicator;
	}

	/// <summary>
	/// Drops what a finished tutorial left: timers and marks.
	/// </summary>
	public virtual void Clear()
	{
		timers.Clear();
		traceObjs.Clear();
		markTargets.Clear();
		highlights.Clear();
		arrows.Clear();
		flagIcons.Clear();
		TopObjPairInfo = null;
		showBGMask = false;
		if (dialog != null)
			dialog.SetVisible(false);
		if (dragIndicator != null)
			dragIndicator.SetVisible(false);
	}

	/// <summary>
	/// The rect, in the current GUI space, where obj was last drawn; empty if it never was.
	/// </summary>
	public static Rect LastDrawnRect(UIObject obj)
	{
		Rect screen = obj.ScreenRect;
		Vector2 min = GUIUtility.ScreenToGUIPoint(new Vector2(screen.xMin, screen.yMin));
		Vector2 max = GUIUtility.ScreenToGUIPoint(new Vector2(screen.xMax, screen.yMax));
		return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
	}

	protected virtual void PlaceMark(UIObject mark)
	{
		UIObject target;
		if (!markTargets.TryGetValue(mark, out target) || target == null)
			return;
		Rect r = LastDrawnRect(target);
		if (mark is HandView)
		{
			HandView hand = mark as HandView;
			float w = hand.rect.width;
			float h = hand.rect.height;
			switch (hand.pos)
			{
			case 1:
				hand.rect = new Rect(r.center.x - w / 2, r.yMax, w, h);
				break;
			case 2:
				hand.rect = new Rect(r.xMax, r.center.y - h / 2, w, h);
				break;
			case 3:
				hand.rect = new Rect(r.center.x - w / 2, r.yMin - h, w, h);
				break;
			default:
				hand.rect = new Rect(r.xMin - w, r.center.y - h / 2, w, h);
				break;
			}
		}
		else
			mark.rect = new Rect(r.x - BorderMargin, r.y - BorderMargin, r.width + 2 * BorderMargin, r.height + 2 * BorderMargin);
	}

	protected virtual void DrawTraceObject(UIObject obj)
	{
		if (obj == null || !obj.isVisible() || obj.ScreenRect.width <= 0)
			return;
		Rect old = obj.rect;
		obj.rect = LastDrawnRect(obj);
		obj.Draw();
		obj.rect = old;
	}

	public virtual void Draw()
	{
		if (showBGMask && bgMask != null)
			bgMask.Draw();
		foreach (UIObject obj in traceObjs.ToArray())
			DrawTraceObject(obj);
		if (TopObjPairInfo != null)
		{
			FieldInfo field = TopObjPairInfo[0] as FieldInfo;
			if (field != null)
				DrawTraceObject(field.GetValue(TopObjPairInfo[1]) as UIObject);
		}
		foreach (UIObject border in highlights.ToArray())
		{
			PlaceMark(border);
			if (border.isVisible())
				border.Draw();
		}
		foreach (UIObject arrow in arrows.ToArray())
		{
			PlaceMark(arrow);
			if (arrow.isVisible())
				arrow.Draw();
		}
		foreach (NewFteFlagIcon icon in flagIcons.ToArray())
			icon.Draw();
		if (dragIndicator != null && dragIndicator.isVisible())
			dragIndicator.Draw();
		if (dialog != null && dialog.isVisible())
			dialog.Draw();
	}
}
