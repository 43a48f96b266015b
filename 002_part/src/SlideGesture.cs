/*
 * Detects a slide through an inner LongPressGesture whose timeSpan is 0, so any press starts
 * tracking at once. Each move measures, in Input.mousePosition pixels, the shift from the press
 * point and since the last move, and divides both by T, the seconds since the press. It fires
 * OnSlidePress once CanBegin passes, OnSlide on later moves and OnSlideOver on release, always
 * with the same Data instance.
 */
using System;
using Boo.Lang;
using UnityEngine;


[Serializable]
public class SlideGesture
{
	private LongPressGesture gesture;
	
	public ICallable OnSlidePress;
	
	public ICallable OnSlide;
	
	public ICallable OnSlideOver;
	
	private Vector2 S;
	
	private Vector2 V;
	
	private double T;
	
	private Vector2 origin;
	
	private Vector2 lastPosition;
	
	private Vector2 lastS;
	
	private Vector2 lastV;
	
	private bool canBegin;
	
	private bool isBegin;
	
	private SlideGesture.Data data;
	
	private bool enable;

	[Serializable]
	public class Data
	{
		public Vector2 V;
		
		public Vector2 S;
		
		public Vector2 lastV;
		
		public Vector2 lastS;
	}


	/// <summary>
	/// Init must run first; before it, gesture is null and this setter throws.
	/// </summary>
	public virtual bool Enable
	{
		get => enable;
		set
		{
			enable = value;
			gesture.Enable = enable;
		}
	}
	
	public virtual void Init()
	{
		gesture = new LongPressGesture();
		gesture.Init();
		gesture.OnLongPress = new CompilerGenerated.LongPressGestureCallable(OnLongPress);
		gesture.OnLongPressRelease = new CompilerGenerated.LongPressGestureCallable(OnLongRelease);
		gesture.OnMove = new CompilerGenerated.LongPressGestureCallable(OnLongMove);
		gesture.Enable = true;
		gesture.area = new Rect(0f, 0f, 0f, 0f);
		gesture.timeSpan = 0f;
		S = default(Vector2);
		V = default(Vector2);
		canBegin = false;
		origin = default(Vector2);
		isBegin = false;
		data = new SlideGesture.Data();
	}
	
	public virtual void Update()
	{
		// OnLongPress zeroes T inside gesture.Update, so the move fired in that same Update sees T
		// of 0 and leaves V and lastV at zero.
		T += Time.deltaTime;
		gesture.Update();
	}
	
	private void OnLongPress(LongPressGesture longpress, object t)
	{
		origin = Input.mousePosition;
		lastPosition = Input.mousePosition;
		lastV.x = 0f;
		lastV.y = 0f;
		S = default(Vector2);
		V = default(Vector2);
		canBegin = false;
		T = 0f;
	}
	
	private void OnLongRelease(LongPressGesture longpress, object t)
	{
		if (isBegin)
		{
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnSlideOver, null))
			{
				OnSlideOver.Call(new object[] {
					this,
					data
				});
			}
			isBegin = false;
		}
	}
	
	private void OnLongMove(LongPressGesture longpress, object t)
	{
		S.x = Input.mousePosition.x - origin.x;
		S.y = Input.mousePosition.y - origin.y;
		lastS.x = Input.mousePosition.x - lastPosition.x;
		lastS.y = Input.mousePosition.y - lastPosition.y;
		if (!(T <= 0f))
		{
			V.x = (float)(S.x / T);
			V.y = (float)(S.y / T);
		}
		// A lastPosition of (0,0) counts as no earlier sample. lastV divides the step by the total
		// T, so the same step counts for less as the slide goes on.
		if (lastPosition.x == 0f && lastPosition.y == 0f)
		{
			lastV.x = 0f;
			lastV.y = 0f;
		}
		else if (!(T <= 0f))
		{
				lastV.x = (float)(lastS.x / T);
				lastV.y = (float)(lastS.y / T);
			
		}
		// data is filled before the callbacks, so OnSlide and OnSlidePress see this move's values.
		data.V = V;
		data.S = S;
		data.lastV = lastV;
		data.lastS = lastS;
		if (isBegin)
		{
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnSlide, null))
			{
				OnSlide.Call(new object[] {
					this,
					data
				});
			}
		}
		else if (CanBegin())
		{
				if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnSlidePress, null))
				{
					OnSlidePress.Call(new object[] {
						this,
						data
					});
				}
				isBegin = true;
		}
		lastPosition.x = Input.mousePosition.x;
		lastPosition.y = Input.mousePosition.y;
	}
	
	/// <summary>
	/// All three must hold: some axis of S at least 10 pixels, of V at least 50 and of lastV at
	/// least 50. S (12, 3) with V (120, 30) and lastV (60, 0) passes; S (8, 8) fails at any speed.
	/// </summary>
	private bool CanBegin()
	{
		bool canBegin = true;
		if (!(Mathf.Abs(S.x) >= 10f))
		{
			if (!(Mathf.Abs(S.y) >= 10f))
			{
				canBegin = false;
			}
		}
		if (!(Mathf.Abs(V.x) >= 50f))
		{
			if (!(Mathf.Abs(V.y) >= 50f))
			{
				canBegin = false;
			}
		}
		if (!(Mathf.Abs(lastV.x) >= 50f))
		{
			if (!(Mathf.Abs(lastV.y) >= 50f))
			{
				canBegin = false;
			}
		}
		return canBegin;
	}
}
