using System;
using UnityEngine;

/// <summary>
/// A composed object whose parts scroll up and down inside rect: AutoLayout stacks the parts (the
/// fixed ones, then the added ones) from the top (from the left, and they scroll sideways, in a
/// horizontal view), a drag moves them while scrollAble is on, the
/// view keeps moving a little after the release and springs back inside its ends. Only the parts
/// in view are drawn, clipped to rect.
/// </summary>
[Serializable]
public class ScrollView : ComposedUIObj
{
	// A press must move this far (GUI pixels) before it scrolls.
	public static float DRAG_START = 8f;
	// Per second: how fast a released view slows down and how fast it springs back.
	public static float DECELERATION = 4f;
	public static float SPRING = 12f;

	public bool scrollAble = true;
	public bool horizontal = false;

	// How far the parts have moved up, in GUI pixels.
	protected float offset;
	protected float velocity;
	protected float contentHeight;
	protected bool pressed;
	protected bool dragging;
	protected Vector2 pressPos;
	protected float lastY;
	protected float lastMoveTime;

	public override void Init()
	{
		base.Init();
		offset = 0;
		velocity = 0;
		pressed = false;
		dragging = false;
	}

	public virtual int numUIObject
	{
		get
		{
			return newComponent.length;
		}
	}

	/// <summary>
	/// Adds the part before the other added ones.
	/// </summary>
	public virtual void UnshiftUIObject(UIObject obj)
	{
		newComponent.Unshift(obj);
	}

	public virtual void removeUIObject(UIObject obj)
	{
		newComponent.Remove(obj);
	}

	public virtual void DestroyUIObject(UIObject obj)
	{
		removeUIObject(obj);
		obj.OnClear();
		TryDestroy(obj);
	}

	public virtual void DestroyUIObjectAt(int index)
	{
		UIObject obj = newComponent[index] as UIObject;
		newComponent.RemoveAt(index);
		obj.OnClear();
		TryDestroy(obj);
	}

	/// <summary>
	/// The visible parts one under the other from the top, in order.
	/// </summary>
	public override void AutoLayout()
	{
		float y = 0;
		for (int i = 0; i < component.Length; i++)
			y = Stack(component[i], y);
		for (int i = 0; i < newComponent.length; i++)
			y = Stack(newComponent[i] as UIObject, y);
		contentHeight = y;
		offset = Mathf.Clamp(offset, 0, MaxOffset());
	}

	protected virtual float Stack(UIObject obj, float y)
	{
		if (obj == null || !obj.isVisible())
			return y;
		if (horizontal)
		{
			obj.rect.x = y;
			return y + obj.rect.width;
		}
		obj.rect.y = y;
		return y + obj.rect.height;
	}

	protected virtual float MaxOffset()
	{
		return Mathf.Max(0, contentHeight - (horizontal ? rect.width : rect.height));
	}

	// A point's place along the direction the parts scroll.
	protected float Along(Vector2 p)
	{
		return horizontal ? p.x : p.y;
	}

	public virtual void MoveToTop()
	{
		offset = 0;
		velocity = 0;
	}

	public virtual void MoveToBottom()
	{
		offset = MaxOffset();
		velocity = 0;
	}

	/// <summary>
	/// Whether the parts are moving: under a drag or still gliding after one.
	/// </summary>
	public virtual bool IsMoved()
	{
		return dragging || velocity != 0;
	}

	public override void Clear()
	{
		clearUIObject();
		contentHeight = 0;
		MoveToTop();
	}

	/// <summary>
	/// Glides on after a release and springs back inside the ends; then each part updates.
	/// </summary>
	public override void Update()
	{
		if (!pressed)
		{
			float dt = Time.deltaTime;
			float max = MaxOffset();
			if (velocity != 0)
			{
				offset += velocity * dt;
				velocity = Mathf.Lerp(velocity, 0, Mathf.Clamp01(DECELERATION * dt));
				if (Mathf.Abs(velocity) < 10f || offset < 0 || offset > max)
					velocity = 0;
			}
			else if (offset < 0 || offset > max)
			{
				float target = Mathf.Clamp(offset, 0, max);
				offset = Mathf.Lerp(offset, target, Mathf.Clamp01(SPRING * dt));
				if (Mathf.Abs(offset - target) < 0.5f)
					offset = target;
			}
		}
		for (int i = 0; i < component.Length; i++)
			component[i].Update();
		for (int i = 0; i < newComponent.length; i++)
			(newComponent[i] as UIObject).Update();
	}

	// A press in rect, then a move of DRAG_START scrolls; the release after a scroll is kept from
	// the parts, so no part's button clicks.
	protected virtual void HandleDrag()
	{
		Event e = Event.current;
		Vector2 p = e.mousePosition;
		if (e.type == EventType.MouseDown)
		{
			pressed = rect.Contains(p);
			dragging = false;
			pressPos = p;
			lastY = Along(p);
			lastMoveTime = Time.realtimeSinceStartup;
			if (pressed)
				velocity = 0;
		}
		else if (e.type == EventType.MouseDrag && pressed)
		{
			if (!dragging)
			{
				if (Mathf.Abs(Along(p) - Along(pressPos)) < DRAG_START)
					return;
				dragging = true;
			}
			float delta = Along(p) - lastY;
			float max = MaxOffset();
			offset -= delta;
			if (offset < 0 || offset > max)
				offset += delta / 2;
			float now = Time.realtimeSinceStartup;
			if (now > lastMoveTime)
				velocity = -delta / (now - lastMoveTime);
			lastMoveTime = now;
			lastY = Along(p);
			e.Use();
		}
		else if (e.type == EventType.MouseUp && pressed)
		{
			pressed = false;
			if (dragging)
			{
				dragging = false;
				if (Time.realtimeSinceStartup - lastMoveTime > 0.1f)
					velocity = 0;
				e.Use();
			}
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		if (scrollAble && !disabled)
			HandleDrag();
		if (horizontal)
			GUI.BeginScrollView(rect, new Vector2(offset, 0), new Rect(0, 0, Mathf.Max(contentHeight, rect.width), rect.height));
		else
			GUI.BeginScrollView(rect, new Vector2(0, offset), new Rect(0, 0, rect.width, Mathf.Max(contentHeight, rect.height)));
		for (int i = 0; i < component.Length; i++)
			DrawPart(component[i]);
		for (int i = 0; i < newComponent.length; i++)
			DrawPart(newComponent[i] as UIObject);
		GUI.EndScrollView();
		return -1;
	}

	protected virtual void DrawPart(UIObject obj)
	{
		if (obj == null)
			return;
		if (horizontal ? obj.rect.xMax <= offset || obj.rect.x >= offset + rect.width : obj.rect.yMax <= offset || obj.rect.y >= offset + rect.height)
			return;
		obj.Draw();
	}
}
