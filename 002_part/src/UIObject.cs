using System;
using UnityEngine;

/// <summary>
/// The base of the immediate-mode GUI objects (labels, buttons, lists, menus): a component that
/// keeps its rect, visibility, disabled state, colour, alpha and scale and draws itself through GUI
/// when its owner calls Draw.
/// </summary>
[Serializable]
public class UIObject : MonoBehaviour, ITouchable
{
	public Rect rect;
	public bool visible = true;
	public bool disabled;
	public float alpha = 1f;
	// When set, Draw tints GUI.color with alpha.
	public bool alphaEnable;
	public object clickParam;
	// The name a navigator knows the object by.
	public string uiName = string.Empty;

	protected MulticastDelegate m_onClick;
	protected Color m_color = Color.white;
	protected float m_scale = 1f;

	// The rect on screen as last drawn (see prot_calcScreenRect).
	[NonSerialized]
	public Rect ScreenRect;

	protected string m_name = string.Empty;
	protected int m_zOrder;
	protected object m_tag;
	protected MulticastDelegate m_touchableActivated;

	/// <summary>
	/// The click handler: a delegate with no parameter or one (given clickParam); a script
	/// callable converts to its delegate when assigned.
	/// </summary>
	public virtual MulticastDelegate OnClick
	{
		get
		{
			return m_onClick;
		}
		set
		{
			m_onClick = value;
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Init()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Base drawing: takes the screen rect of this frame. Returns 0; the objects that draw
	/// something return -1.
	/// </summary>
	public virtual int Draw()
	{
		prot_calcScreenRect();
		return 0;
	}

	/// <summary>
	/// Draws the textureRect part (pixels) of texture stretched over des.
	/// </summary>
	public virtual void Draw(Rect des, Texture texture, Rect textureRect)
	{
		DrawTexturePart(des, texture, textureRect);
	}

	public static void DrawTexturePart(Rect des, Texture texture, Rect textureRect)
	{
		if (texture == null || textureRect.width <= 0 || textureRect.height <= 0)
		{
			return;
		}
		float sx = des.width / textureRect.width;
		float sy = des.height / textureRect.height;
		GUI.BeginGroup(des);
		GUI.DrawTexture(new Rect(-textureRect.x * sx, -textureRect.y * sy, texture.width * sx, texture.height * sy), texture);
		GUI.EndGroup();
	}

	// Draws the texture at its own size with its top-left corner at (x, y).
	public virtual void drawTexture(Texture texture, float x, float y)
	{
		if (texture == null)
		{
			return;
		}
		GUI.DrawTexture(new Rect(x, y, texture.width, texture.height), texture);
	}

	public virtual void drawTexture(Texture texture, float x, float y, float width, float height)
	{
		if (texture == null)
		{
			return;
		}
		GUI.DrawTexture(new Rect(x, y, width, height), texture);
	}

	/// <summary>
	/// True in the Repaint event, the one that paints; the others only handle input.
	/// </summary>
	public virtual bool IsPaint()
	{
		return Event.current.type == EventType.Repaint;
	}

	/// <summary>
	/// Takes the rect in screen pixels (through the open groups and GUI.matrix) and tells the
	/// gesture manager, if one listens, that this object was drawn.
	/// </summary>
	protected virtual void prot_calcScreenRect()
	{
		Vector2 min = GUIUtility.GUIToScreenPoint(new Vector2(rect.xMin, rect.yMin));
		Vector2 max = GUIUtility.GUIToScreenPoint(new Vector2(rect.xMax, rect.yMax));
		ScreenRect = Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
		if (m_touchableActivated != null)
		{
			m_touchableActivated.DynamicInvoke(new object[] { this });
		}
	}

	// The rect, as the script code names it on any GUI object (the labels keep it so too).
	public virtual Rect Region
	{
		get
		{
			return rect;
		}
		set
		{
			rect = value;
		}
	}

	// Places the object at r (the line animations move objects through it).
	public virtual void SetRect(Rect r)
	{
		rect = r;
	}

	public virtual void SetVisible(bool visible)
	{
		this.visible = visible;
	}

	public virtual bool isVisible()
	{
		return visible;
	}

	public virtual void SetDisabled(bool disabled)
	{
		this.disabled = disabled;
	}

	public virtual bool GetDisabled()
	{
		return disabled;
	}

	// The colour the object draws in (menus set GUI.color to it).
	public virtual void SetColor(Color color)
	{
		m_color = color;
	}

	public virtual Color GetColor()
	{
		return m_color;
	}

	public virtual void SetScale(float scale)
	{
		m_scale = scale;
	}

	public virtual void setXY(float x, float y)
	{
		rect.x = x;
		rect.y = y;
	}

	public virtual void SetX(float x)
	{
		rect.x = x;
	}

	public virtual void SetY(float y)
	{
		rect.y = y;
	}

	/// <summary>
	/// Calls the click handler: with param (the clicked object's clickParam) when it takes one,
	/// without when it takes none.
	/// </summary>
	public virtual void Click(object param)
	{
		if (m_onClick != null)
		{
			CallHandler(m_onClick, param);
		}
	}

	/// <summary>
	/// Calls a handler with as many of the given arguments as it takes (missing ones are null);
	/// returns what it returns.
	/// </summary>
	public static object CallHandler(Delegate handler, params object[] args)
	{
		if (handler == null)
		{
			return null;
		}
		System.Reflection.ParameterInfo[] ps = handler.GetType().GetMethod("Invoke").GetParameters();
		object[] given = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			given[i] = (args != null && i < args.Length) ? args[i] : null;
		}
		return handler.DynamicInvoke(given);
	}

	// A hook for objects that hold data to drop; UIObject holds none.
	public virtual void Clear()
	{
	}

	// Called before the object is destroyed (TryDestroy) so it can let go of what it registered.
	public virtual void OnClear()
	{
	}

	// An action that a row of one of the object's lists asks for (the rows' handlerDelegate);
	// UIObject takes none.
	public virtual void handleItemAction(string action, object param)
	{
	}

	// Called when the menu showing this object has finished its pop transition.
	public virtual void OnPopOver()
	{
	}

	/// <summary>
	/// Destroys the object's game object (the object alone when it was made with new); a null (or
	/// already destroyed) object is skipped. It does not clear it: objects call it from their own
	/// OnClear and OnPopOver (LegendaryLevel, KnightItemIcon).
	/// </summary>
	public static void TryDestroy(UIObject obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj.gameObject != null)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(obj);
		}
	}

	// ITouchable

	public virtual Rect GetAbsoluteRect()
	{
		return ScreenRect;
	}

	public virtual string GetName()
	{
		return m_name;
	}

	public virtual void SetName(string name)
	{
		m_name = name;
	}

	public virtual bool IsVisible()
	{
		return visible;
	}

	public virtual object GetTag()
	{
		return m_tag;
	}

	public virtual int GetZOrder()
	{
		return m_zOrder;
	}

	public virtual void SetZOrder(int zOrder)
	{
		m_zOrder = zOrder;
	}

	public virtual void SetTouchableActiveFunction(MulticastDelegate Activated)
	{
		m_touchableActivated = Activated;
	}

	// Tints GUI.color with the object's alpha when alphaEnable is set; returns the colour to
	// restore.
	protected Color BeginAlpha()
	{
		Color old = GUI.color;
		if (alphaEnable)
		{
			GUI.color = new Color(old.r, old.g, old.b, old.a * alpha);
		}
		return old;
	}
}
