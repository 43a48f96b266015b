/*
 * Polls Event.current on each Update for a press inside area, where an all-zero area means
 * anywhere. While the press is held, mTime gathers Time.deltaTime; once it reaches timeSpan,
 * OnLongPress fires once, OnMove then fires on every Update, and mouse-up fires
 * OnLongPressRelease, each with (this, mTime).
 */
using System;
using Boo.Lang;
using UnityEngine;


[Serializable]
public class LongPressGesture
{
	public ICallable OnLongPress;
	
	public ICallable OnLongPressRelease;
	
	public ICallable OnMove;
	
	public Rect area;
	
	public double timeSpan;
	
	private bool mIsEnable;
	
	private double mTime;
	
	private bool mIsDown;
	
	private bool mIsReleased;
	
	private bool mPressedDown;
	
	public virtual bool Enable
	{
		get => mIsEnable;
		set => mIsEnable = value;
	}
	
	public virtual void Init()
	{
		mTime = 0f;
		mIsReleased = true;
		mIsDown = false;
	}
	
	public virtual void Update()
	{
		var self = this;
		if (!Enable)
		{
			return;
		}
		self.UpdateLongPress();
		// Running UpdateMove right after UpdateLongPress means OnMove also fires on the same
		// Update that fires OnLongPress.
		self.UpdateMove();
		self.UpdateLongPressRelease();
	}
	
	private void UpdateLongPressRelease()
	{
		if (Event.current.type == EventType.MouseUp)
		{
			if (!mIsReleased)
			{
				if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnLongPressRelease, null))
				{
					OnLongPressRelease.Call(new object[] {
						this,
						mTime
					});
				}
			}
			mTime = 0f;
			mIsReleased = true;
			mPressedDown = false;
		}
	}
	
	private void UpdateLongPress()
	{
		Vector2 mousePosition = Event.current.mousePosition;
		if (area == new Rect(0f, 0f, 0f, 0f) || area.Contains(mousePosition))
		{
			if (Event.current.type == EventType.MouseDown)
			{
				mPressedDown = true;
			}
		}
		if (mPressedDown)
		{
			if (area == new Rect(0f, 0f, 0f, 0f) || area.Contains(mousePosition))
			{
				mTime += Time.deltaTime;
				// With timeSpan 0 this passes on the first held Update, so the press fires at
				// once.
				if (!(mTime < timeSpan))
				{
					if (mIsReleased)
					{
						if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnLongPress, null))
						{
							OnLongPress.Call(new object[] {
								this,
								mTime
							});
						}
						mIsReleased = false;
					}
				}
				return;
			}
		}
		// Reached when not pressed, or when pressed with the pointer outside area; mPressedDown
		// stays set, so coming back into the area restarts the count from zero.
		mTime = 0f;
	}
	
	private void UpdateMove()
	{
		if (!mIsReleased && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnMove, null))
		{
			OnMove.Call(new object[] {
				this,
				mTime
			});
		}
	}
}
