/*
 * Extends the slider so that it reports changes while being dragged. isDown tracks a press inside
 * the bar, the dragged position is kept in tmpV, and valueChangingFunc fires only when that
 * position differs from the current value.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class ResourceBar : Slider
{
	public ICallable valueChangingFunc;
	private long tmpV;
	public override int Draw()
	{
		if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
		{
			this.isDown = true;
		}
		else
		{
			if (Event.current.type == EventType.MouseUp)
			{
				this.isDown = false;
			}
		}
		if (actRect.Contains(Event.current.mousePosition))
		{
			// Casting to long truncates, so dragging to 2.7 gives step 2.
			tmpV = (long) GUI.HorizontalSlider(rect, m_curValue, m_min, m_max,
				sliderStyle, thumbStyle);
		}
		else
		{
			GUI.HorizontalSlider(rect, m_curValue, m_min, m_max, sliderStyle, thumbStyle);
		}
		// Outside a drag, valueChangedFunc receives the last tracked value on events other than
		// repaint.
		if (!isDown && Event.current.type != EventType.Repaint)
		{
			if (!RuntimeServices.EqualityOperator(this.valueChangedFunc, null))
			{
				this.valueChangedFunc.Call(new object[]
				{
					tmpV
				});
			}
		}
		if (isDown && actRect.Contains(Event.current.mousePosition) || Event.current.type == EventType.Repaint)
		{
			if (tmpV != this.m_curValue && this.valueChangingFunc != null)
			{
				this.valueChangingFunc.Call(new object[]
				{
					tmpV
				});
			}
			this.m_curValue = tmpV;
		}
		return 0;
	}
	public override void SetCurValue(long v)
	{
		this.m_curValue = v;
		// Keeping tmpV equal to the new value stops the next repaint from reporting a change.
		this.tmpV = v;
	}
}
