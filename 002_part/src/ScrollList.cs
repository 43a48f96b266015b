using System;
using UnityEngine;

/// <summary>
/// A list of rows in a scrolling area. Init takes the ListItem each row is cloned from (or fixed
/// row items); SetData gives one data element per row, and each row gets it through SetRowData,
/// with itemDelegate as its handlerDelegate. Rows lie rowDist apart (AutoLayout stacks them by
/// their own heights instead) along the list, top to bottom, or left to right for a horizontal
/// list whose pages are rowPerPage rows each. A drag in the list scrolls it (while updateable);
/// the list keeps moving after the release and springs back past either end. Only the rows in
/// view are drawn, clipped to rect.
/// </summary>
[Serializable]
public class ScrollList : UIObject
{
	// A press must move this far (GUI pixels) before it becomes a scroll.
	public static float DRAG_START = 8f;
	// Per second: how fast a released list slows down and how fast it springs back.
	public static float DECELERATION = 4f;
	public static float SPRING = 12f;

	public int rowDist;
	public int rowPerPage = 1;
	public bool horizontal = false;
	public IEventHandler itemDelegate;
	/// <summary>
	/// Off: the list does not scroll (drags go to its rows only).
	/// </summary>
	public bool updateable = true;

	/// <summary>
	/// The row items, one per data element, in order.
	/// </summary>
	public UnityScript.Lang.Array items = new UnityScript.Lang.Array();
	protected UnityScript.Lang.Array datas = new UnityScript.Lang.Array();

	protected ListItem itemTemplate;
	protected ListItem[] fixedItems;

	// The scroll position: how far the content has moved up (or left), in GUI pixels.
	protected float offset;
	protected float velocity;
	protected float contentLength;

	protected bool pressed;
	protected bool dragging;
	protected Vector2 pressPos;
	protected Vector2 lastPos;
	protected float lastMoveTime;

	protected float responseAngle = 90f;
	protected bool pingpongEnable = true;
	protected bool blankEnable = true;
	protected Rect unTouchArea;
	// Where the list is settling to after a release, -1 when it is not.
	protected float targetOffset = -1f;

	/// <summary>
	/// Rows are copies of item; without a rowDist of its own the list spaces them by item's size.
	/// </summary>
	public virtual void Init(ListItem item)
	{
		itemTemplate = item;
		fixedItems = null;
		if (rowDist <= 0)
			rowDist = (int)(horizontal ? item.rect.width : item.rect.height);
		InitScrollList();
	}

	/// <summary>
	/// Fixed rows: row i is items[i] itself (no copies), for the rows there are items for; each is
	/// initialised here, as a copy is when it is made.
	/// </summary>
	public virtual void Init(ListItem[] rowItems)
	{
		itemTemplate = null;
		fixedItems = rowItems;
		foreach (ListItem row in rowItems)
			row.Init();
		InitScrollList();
	}

	/// <summary>
	/// Back to the top and at rest, with no press going on.
	/// </summary>
	public virtual void InitScrollList()
	{
		offset = 0;
		velocity = 0;
		pressed = false;
		dragging = false;
		targetOffset = -1f;
	}

	public virtual UnityScript.Lang.Array Datas
	{
		get
		{
			return datas;
		}
	}

	public virtual UnityScript.Lang.Array Items
	{
		get
		{
			return items;
		}
	}

	/// <summary>
	/// One row per element of data; rows made before are reused and the ones left over destroyed.
	/// The list keeps data: an element that leaves it (a training that ends) takes its row along.
	/// </summary>
	public virtual void SetData(UnityScript.Lang.Array data)
	{
		datas = data == null ? new UnityScript.Lang.Array() : data;
		int count = datas.length;
		if (fixedItems != null && count > fixedItems.Length)
			count = fixedItems.Length;
		while (items.length > count)
			RemoveRow(items.length - 1);
		for (int i = 0; i < count; i++)
		{
			ListItem item = null;
			if (i < items.length)
				item = items[i] as ListItem;
			else
			{
				item = NewRow(i);
				items.Push(item);
			}
			item.handlerDelegate = itemDelegate;
			item.SetRowData(datas[i]);
		}
		LayoutRows(false);
		ClampOffset();
	}

	protected virtual ListItem NewRow(int index)
	{
		ListItem item = null;
		if (fixedItems != null)
			item = fixedItems[index];
		else
		{
			item = UnityEngine.Object.Instantiate(itemTemplate) as ListItem;
			item.Init();
		}
		item.SetVisible(true);
		return item;
	}

	protected virtual void RemoveRow(int index)
	{
		ListItem item = items[index] as ListItem;
		items.RemoveAt(index);
		// Fixed rows belong to the caller and are kept.
		if (fixedItems == null)
		{
			item.OnClear();
			TryDestroy(item);
		}
	}

	/// <summary>
	/// Rows at rowDist steps, or stacked by their own heights (widths for a horizontal list) when
	/// byItemSize is set or rowDist is 0.
	/// </summary>
	protected virtual void LayoutRows(bool byItemSize)
	{
		float pos = 0;
		for (int i = 0; i < items.length; i++)
		{
			ListItem item = items[i] as ListItem;
			float size = horizontal ? item.rect.width : item.rect.height;
			if (!byItemSize && rowDist > 0)
				size = rowDist;
			if (horizontal)
				item.rect.x = pos;
			else
				item.rect.y = pos;
			pos += size;
		}
		contentLength = pos;
	}

	public virtual void AutoLayout()
	{
		LayoutRows(true);
		ClampOffset();
	}

	/// <summary>
	/// Rows stacked top to bottom by their heights, whatever the list's direction.
	/// </summary>
	public virtual void AutoLayoutVertical()
	{
		float pos = 0;
		for (int i = 0; i < items.length; i++)
		{
			ListItem item = items[i] as ListItem;
			item.rect.y = pos;
			pos += item.rect.height;
		}
		if (!horizontal)
			contentLength = pos;
		ClampOffset();
	}

	public virtual ListItem GetItem(int index)
	{
		if (index < 0 || index >= items.length)
			return null;
		return items[index] as ListItem;
	}

	public virtual object GetDataItem(int index)
	{
		if (index < 0 || index >= datas.length)
			return null;
		return datas[index];
	}

	public virtual int GetDataLength()
	{
		return datas.length;
	}

	/// <summary>
	/// Each row asks its data again.
	/// </summary>
	public virtual void UpdateData()
	{
		for (int i = 0; i < items.length; i++)
			(items[i] as ListItem).UpdateData();
	}

	/// <summary>
	/// No rows and no data; the rows made from the template are destroyed.
	/// </summary>
	public virtual void ClearData()
	{
		while (items.length > 0)
			RemoveRow(items.length - 1);
		datas = new UnityScript.Lang.Array();
		contentLength = 0;
		offset = 0;
		velocity = 0;
	}

	public override void Clear()
	{
		ClearData();
		InitScrollList();
	}

	public virtual void ResetPos()
	{
		MoveToTop();
	}

	public virtual void MoveToTop()
	{
		offset = 0;
		velocity = 0;
		targetOffset = -1f;
	}

	public virtual void MoveToBottom()
	{
		offset = MaxOffset();
		velocity = 0;
		targetOffset = -1f;
	}

	protected virtual float ViewLength()
	{
		return horizontal ? rect.width : rect.height;
	}

	protected virtual float MaxOffset()
	{
		return Mathf.Max(0, contentLength - ViewLength());
	}

	protected virtual float PageLength()
	{
		float dist = rowDist;
		if (dist <= 0 && items.length > 0)
		{
			ListItem first = items[0] as ListItem;
			dist = horizontal ? first.rect.width : first.rect.height;
		}
		return dist * Mathf.Max(1, rowPerPage);
	}

	public virtual int getOffset()
	{
		return (int)offset;
	}

	public virtual int GetCurentPage()
	{
		float page = PageLength();
		if (page <= 0)
			return 0;
		return Mathf.RoundToInt(offset / page);
	}

	/// <summary>
	/// Shows that page at once.
	/// </summary>
	public virtual void SetToPage(int page)
	{
		offset = Mathf.Clamp(page * PageLength(), 0, MaxOffset());
		velocity = 0;
		targetOffset = -1f;
	}

	/// <summary>
	/// A drag scrolls the list only when its direction is within this many degrees of the list's
	/// direction; steeper drags are left to the rows (their sliders, for example).
	/// </summary>
	public virtual void SetResposeAngle(int angle)
	{
		responseAngle = angle;
	}

	/// <summary>
	/// On: the list can be pulled past its ends and springs back. Off: it stops at them.
	/// </summary>
	public virtual void SePingpongEnable(bool enable)
	{
		pingpongEnable = enable;
	}

	/// <summary>
	/// On: a list shorter than its area still moves under a drag. Off: it stays.
	/// </summary>
	public virtual void SeBlankEnable(bool enable)
	{
		blankEnable = enable;
	}

	/// <summary>
	/// A press in this area (in the coordinates of rect) does not scroll the list; an empty rect
	/// clears it.
	/// </summary>
	public virtual void setUnTouchArea(Rect area)
	{
		unTouchArea = area;
	}

	/// <summary>
	/// Moves the list on after a release: it slows down, springs back inside its ends, and a
	/// horizontal list of whole pages settles on the nearest page. Then each row updates.
	/// </summary>
	public override void Update()
	{
		if (!pressed)
		{
			float dt = Time.deltaTime;
			float max = MaxOffset();
			if (targetOffset >= 0)
			{
				offset = Mathf.Lerp(offset, targetOffset, Mathf.Clamp01(SPRING * dt));
				if (Mathf.Abs(offset - targetOffset) < 0.5f)
				{
					offset = targetOffset;
					targetOffset = -1f;
				}
			}
			else if (velocity != 0)
			{
				offset += velocity * dt;
				velocity = Mathf.Lerp(velocity, 0, Mathf.Clamp01(DECELERATION * dt));
				if (Mathf.Abs(velocity) < 10f)
					velocity = 0;
				if (offset < 0 || offset > max)
				{
					if (!pingpongEnable)
						offset = Mathf.Clamp(offset, 0, max);
					velocity = 0;
				}
				if (velocity == 0)
					Settle();
			}
			else if (offset < 0 || offset > max)
				targetOffset = Mathf.Clamp(offset, 0, max);
		}
		if (items.length != datas.length && (fixedItems == null || items.length < fixedItems.Length))
			SetData(datas);
		for (int i = 0; i < items.length; i++)
			(items[i] as ListItem).Update();
	}

	// After a throw: a horizontal list of whole pages goes to the nearest page, any list back
	// inside its ends.
	protected virtual void Settle()
	{
		float max = MaxOffset();
		float page = PageLength();
		if (horizontal && page > 0 && page >= ViewLength())
			targetOffset = Mathf.Clamp(Mathf.Round(offset / page) * page, 0, max);
		else if (offset < 0 || offset > max)
			targetOffset = Mathf.Clamp(offset, 0, max);
	}

	protected virtual void ClampOffset()
	{
		offset = Mathf.Clamp(offset, 0, MaxOffset());
	}

	/// <summary>
	/// Takes the pointer events of the list's area: a press, then a move past DRAG_START in the
	/// list's direction scrolls it; the release after a scroll is kept from the rows, so no row
	/// button clicks.
	/// </summary>
	protected virtual void HandleDrag()
	{
		Event e = Event.current;
		if (e == null)
			return;
		Vector2 p = e.mousePosition;
		float along = horizontal ? p.x : p.y;
		if (e.type == EventType.MouseDown)
		{
			pressed = false;
			dragging = false;
			if (!rect.Contains(p))
				return;
			if (unTouchArea.width > 0 && unTouchArea.height > 0 && unTouchArea.Contains(p))
				return;
			pressed = true;
			pressPos = p;
			lastPos = p;
			lastMoveTime = Time.realtimeSinceStartup;
			velocity = 0;
			targetOffset = -1f;
		}
		else if (e.type == EventType.MouseDrag && pressed)
		{
			if (!dragging)
			{
				Vector2 d = p - pressPos;
				if (d.magnitude < DRAG_START)
					return;
				float axis = horizontal ? Mathf.Abs(d.x) : Mathf.Abs(d.y);
				float angle = Mathf.Atan2(horizontal ? Mathf.Abs(d.y) : Mathf.Abs(d.x), axis) * Mathf.Rad2Deg;
				if (angle > responseAngle || (!blankEnable && MaxOffset() <= 0))
				{
					pressed = false;
					return;
				}
				dragging = true;
			}
			float delta = along - (horizontal ? lastPos.x : lastPos.y);
			float now = Time.realtimeSinceStartup;
			float max = MaxOffset();
			offset -= delta;
			if (!pingpongEnable)
				offset = Mathf.Clamp(offset, 0, max);
			else if (offset < 0 || offset > max)
				offset += delta / 2;
			if (now > lastMoveTime)
				velocity = -delta / (now - lastMoveTime);
			lastMoveTime = now;
			lastPos = p;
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
				if (velocity == 0)
					Settle();
				e.Use();
			}
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		if (updateable && !disabled)
			HandleDrag();
		if (disabled && Event.current.type != EventType.Repaint)
			return 0;
		float view = ViewLength();
		Vector2 scroll = horizontal ? new Vector2(offset, 0) : new Vector2(0, offset);
		Rect content = horizontal ? new Rect(0, 0, contentLength, rect.height) : new Rect(0, 0, rect.width, contentLength);
		GUI.BeginScrollView(rect, scroll, content);
		for (int i = 0; i < items.length; i++)
		{
			ListItem item = items[i] as ListItem;
			float start = horizontal ? item.rect.x : item.rect.y;
			float end = start + (horizontal ? item.rect.width : item.rect.height);
			if (end <= offset || start >= offset + view)
				continue;
			item.SetScrollPos((int)offset, (int)view);
			item.Draw();
		}
		GUI.EndScrollView();
		return -1;
	}
}
