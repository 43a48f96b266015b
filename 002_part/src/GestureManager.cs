/*
 * Singleton that routes three gesture detectors to registered receivers. Each Draw, when enabled
 * and holding at least one receiver and one touchable, re-arms mCanInvoke, updates the long-press,
 * click and slide detectors, whose callbacks map to GestureEventType values and call OnGesture,
 * then lowers every activity counter by one. OnGesture gathers the still-active touchables under
 * the pointer, highest z order first, and hands that shared list to each active receiver. Items
 * become active by calling the callback given to them at registration, which sets their counter to
 * 5.
 */
using System;
using System.Collections.Generic;
using UnityScript.Lang;
using UnityEngine;


[Serializable]
public class GestureManager
{
	private LongPressGesture longPress;
	
	private ClickGesture click;
	
	private SlideGesture slide;
	
	/// <summary>
	/// Built when the type initializes; the constructor is private, so Instance() is the only way
	/// to reach it.
	/// </summary>
	[NonSerialized]
	private static GestureManager sInstance = new GestureManager();
	
	private bool disableTouch;
	
	private List<ITouchable> mTouchables = new List<ITouchable>();
	
	private List<GestureReceiver> mReceivers = new List<GestureReceiver>();
	
	/// <summary>
	/// Activity counters: set to 5 on activation and lowered by one per Draw. Only entries above
	/// zero take part in dispatch, and idle entries keep falling below zero.
	/// </summary>
	private Dictionary<ITouchable, int> mActiveTouchables = new Dictionary<ITouchable, int>();
	
	private Dictionary<GestureReceiver, int> mActiveReceivers = new Dictionary<GestureReceiver, int>();
	
	/// <summary>
	/// Null touchables found during dispatch wait here and are removed after both loops, so
	/// mTouchables is not changed while being enumerated.
	/// </summary>
	private List<ITouchable> mToDelete = new List<ITouchable>();
	
	/// <summary>
	/// Cleared by a long press and re-armed at the start of each Draw. The long-press detector
	/// updates before the slide detector, so a slide press in the same Draw as a long press is
	/// dropped.
	/// </summary>
	private bool mCanInvoke = true;
	
	/// <summary>
	/// Reused and cleared for every dispatch, so receivers can rely on its contents only during
	/// their OnGesture call.
	/// </summary>
	private List<ITouchable> mList = new List<ITouchable>();
	
	private bool enable;
	
	private GestureManager()
	{
		var self = this;
		longPress = new LongPressGesture();
		click = new ClickGesture();
		slide = new SlideGesture();
		mTouchables = new List<ITouchable>();
		mReceivers = new List<GestureReceiver>();
		mActiveTouchables = new Dictionary<ITouchable, int>();
		mActiveReceivers = new Dictionary<GestureReceiver, int>();
		mToDelete = new List<ITouchable>();
		mCanInvoke = true;
		mList = new List<ITouchable>();
		self.InitLongPress();
		self.InitClick();
		self.InitSlide();
		mCanInvoke = true;
		Enable = true;
	}
	
	public virtual object DisableTouch
	{
		// Takes a boxed bool. While true, OnGesture returns at once, but Draw still updates the
		// detectors and lowers the counters.
		set => disableTouch = Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(value);
	}
	
	private void InitLongPress()
	{
		longPress.Init();
		longPress.OnLongPress = new CompilerGenerated.LongPressGestureCallable(OnLongPress);
		longPress.OnLongPressRelease = new CompilerGenerated.LongPressGestureCallable(OnLongRelease);
		longPress.OnMove = new CompilerGenerated.LongPressGestureCallable(OnLongMove);
		longPress.Enable = true;
		// An all-zero area lets the detector accept a press anywhere; timeSpan is compared with
		// summed Time.deltaTime, so a press must be held 0.4 seconds.
		longPress.area = new Rect(0f, 0f, 0f, 0f);
		longPress.timeSpan = 0.4f;
	}
	
	private void InitSlide()
	{
		slide.Init();
		slide.OnSlidePress = new CompilerGenerated.SlideGestureCallable(OnSlidePress);
		slide.OnSlideOver = new CompilerGenerated.SlideGestureCallable(OnSlideRelease);
		slide.OnSlide = new CompilerGenerated.SlideGestureCallable(OnSlideMove);
		slide.Enable = true;
	}
	
	private void InitClick()
	{
		click.Init(default(Rect));
		click.OnClicked = new CompilerGenerated.ClickGestureCallable(OnClicked);
		click.Enable = true;
		click.OnDoubleClicked = new CompilerGenerated.ClickGestureCallable(OnDoubleClicked);
	}
	
	public static GestureManager Instance() => sInstance;

	/// <summary>
	/// Registering again removes and re-adds the touchable, which moves it into place after a z
	/// order change. List.Sort is not stable, so touchables with equal z order may swap places.
	/// </summary>
	public virtual void RegistTouchable(ITouchable touch)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(touch, null))
		{
			return;
		}
		if (mTouchables.Contains(touch))
		{
			mTouchables.Remove(touch);
		}
		mTouchables.Add(touch);
		mTouchables.Sort(new Comparison<ITouchable>(SortDes));
		touch.SetTouchableActiveFunction(new CompilerGenerated.TouchableCallable(ActivatedTouchable));
	}
	
	public virtual void RegistReceiver(GestureReceiver receiver)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(receiver, null))
		{
			return;
		}
		if (!mReceivers.Contains(receiver))
		{
			mReceivers.Add(receiver);
			receiver.SetReceiverActiveFunction(new CompilerGenerated.GestureReceiverCallable(ActivatedReceiver));
		}
	}
	
	private void ActivatedTouchable(ITouchable touchable)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(touchable, null))
		{
			return;
		}
		mActiveTouchables[touchable] = 5;
	}
	
	private void ActivatedReceiver(GestureReceiver receiver)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(receiver, null))
		{
			return;
		}
		mActiveReceivers[receiver] = 5;
	}
	
	/// <summary>
	/// An item with no entry starts at 0 and ends this pass at -1. One activated between Draw calls
	/// is seen at 5 by that Draw's gestures, then 4, 3, 2 and 1, so it stays eligible for five
	/// Draws unless activated again.
	/// </summary>
	private void UpdateActivated()
	{
		var enumerator = UnityRuntimeServices.GetEnumerator(mTouchables);
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			if (!(item is ITouchable))
			{
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(ITouchable));
			}
			ITouchable touchable = (ITouchable)item;
			if (!mActiveTouchables.ContainsKey(touchable))
			{
				mActiveTouchables[touchable] = 0;
				UnityRuntimeServices.Update(enumerator, touchable);
			}
			int touchableActiveCount = mActiveTouchables[touchable];
			UnityRuntimeServices.Update(enumerator, touchable);
			mActiveTouchables[touchable] = touchableActiveCount - 1;
			UnityRuntimeServices.Update(enumerator, touchable);
		}
		var receiverEnumerator = UnityRuntimeServices.GetEnumerator(mReceivers);
		while (receiverEnumerator.MoveNext())
		{
			object receiverItem = receiverEnumerator.Current;
			if (!(receiverItem is GestureReceiver))
			{
				receiverItem = Boo.Lang.Runtime.RuntimeServices.Coerce(receiverItem, typeof(GestureReceiver));
			}
			GestureReceiver receiver = (GestureReceiver)receiverItem;
			if (!mActiveReceivers.ContainsKey(receiver))
			{
				mActiveReceivers[receiver] = 0;
				UnityRuntimeServices.Update(receiverEnumerator, receiver);
			}
			int receiverActiveCount = mActiveReceivers[receiver];
			UnityRuntimeServices.Update(receiverEnumerator, receiver);
			mActiveReceivers[receiver] = receiverActiveCount - 1;
			UnityRuntimeServices.Update(receiverEnumerator, receiver);
		}
	}
	
	/// <summary>
	/// The activation callback already handed to the receiver stays with it; a later call recreates
	/// a counter entry, which dispatch ignores because the receiver is no longer listed.
	/// </summary>
	public virtual void RemoveReceiver(GestureReceiver receiver)
	{
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(receiver, null))
		{
			mReceivers.Remove(receiver);
		}
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mActiveReceivers, null))
		{
			mActiveReceivers.Remove(receiver);
		}
	}
	
	public virtual void RemoveTouchable(ITouchable touchable)
	{
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(touchable, null))
		{
			mTouchables.Remove(touchable);
		}
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mActiveTouchables, null))
		{
			mActiveTouchables.Remove(touchable);
		}
	}
	
	/// <summary>
	/// Only touchables are emptied; receivers and counters stay. With no touchables IsValid fails,
	/// so Draw stops updating the detectors until one is registered again.
	/// </summary>
	public virtual void Clear() => mTouchables.Clear();

	private void OnGesture(GestureManager.GestureEventType gesture, object t)
	{
		if (disableTouch)
		{
			return;
		}
		mList.Clear();
		var enumerator = UnityRuntimeServices.GetEnumerator(mTouchables);
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			if (!(item is ITouchable))
			{
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(ITouchable));
			}
			ITouchable touchable = (ITouchable)item;
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(touchable, null))
			{
				mToDelete.Add(touchable);
				UnityRuntimeServices.Update(enumerator, touchable);
				continue;
			}
			Rect touchRect = touchable.GetAbsoluteRect();
			UnityRuntimeServices.Update(enumerator, touchable);
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(touchRect, null))
			{
				continue;
			}
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mActiveTouchables, null))
			{
				continue;
			}
			// Input.mousePosition has its origin at the bottom left; it is flipped and scaled into
			// the 640 by 960 space before the containment test.
			Vector2 mousePoint = AbsoluteVectore2(Input.mousePosition);
			if (!mActiveTouchables.ContainsKey(touchable))
			{
				continue;
			}
			if (mActiveTouchables[touchable] <= 0)
			{
				continue;
			}
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mList, null))
			{
				continue;
			}
			// Because mTouchables is sorted, mList holds the topmost touchable first.
			if (touchRect.Contains(mousePoint))
			{
				mList.Add(touchable);
				UnityRuntimeServices.Update(enumerator, touchable);
			}
		}
		var receiverEnumerator = UnityRuntimeServices.GetEnumerator(mReceivers);
		while (receiverEnumerator.MoveNext())
		{
			object receiverItem = receiverEnumerator.Current;
			if (!(receiverItem is GestureReceiver))
			{
				receiverItem = Boo.Lang.Runtime.RuntimeServices.Coerce(receiverItem, typeof(GestureReceiver));
			}
			GestureReceiver receiver = (GestureReceiver)receiverItem;
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(receiver, null))
			{
				continue;
			}
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mActiveReceivers, null))
			{
				continue;
			}
			if (!mActiveReceivers.ContainsKey(receiver))
			{
				continue;
			}
			if (mActiveReceivers[receiver] <= 0)
			{
				continue;
			}
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mList, null))
			{
				continue;
			}
			// Every active receiver gets the same mList, even when it is empty.
			receiver.OnGesture(gesture, mList, t);
			UnityRuntimeServices.Update(receiverEnumerator, receiver);
		}
		int count = mToDelete.Count;
		
		for (int i = 0; i < count; i++)
		{
			mTouchables.Remove(mToDelete[i]);
		}
		mToDelete.Clear();
	}
	
	/// <summary>
	/// Larger z order first: z orders 7 and 3 give -1, so 7 sorts ahead; equal values give 0.
	/// </summary>
	private int SortDes(ITouchable t1, ITouchable t2)
	{
		int val1 = t1.GetZOrder();
		int val2 = t2.GetZOrder();
		if (val1 <= val2)
		{
			if (val1 >= val2)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		return -1;
	}
	
	private void OnLongPress(LongPressGesture longpress, object t)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.LongPress, t);
		mCanInvoke = false;
	}
	
	private void OnLongRelease(LongPressGesture longpress, object t)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.LongRelease, t);
	}
	
	private void OnLongMove(LongPressGesture longpress, object t)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.LongMove, t);
	}
	
	private void OnSlidePress(SlideGesture longpress, object t)
	{
		var self = this;
		if (!mCanInvoke)
		{
			return;
		}
		self.OnGesture(GestureManager.GestureEventType.SlidePress, t);
	}
	
	private void OnSlideRelease(SlideGesture longpress, object t)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.SlideOver, t);
	}
	
	private void OnSlideMove(SlideGesture longpress, object t)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.SlideMove, t);
	}
	
	/// <summary>
	/// Click events carry no payload, so receivers get null for t.
	/// </summary>
	private void OnClicked(ClickGesture sender)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.Clicked, null);
	}
	
	private void OnDoubleClicked(ClickGesture sender)
	{
		var self = this;
		self.OnGesture(GestureManager.GestureEventType.DoubleClicked, null);
	}
	
	/// <summary>
	/// Counters are lowered after the detectors run, so an item activated between Draw calls is
	/// still at 5 when this Draw dispatches.
	/// </summary>
	public virtual void Draw()
	{
		GestureManager self = this;
		if (!self.IsValid())
		{
			return;
		}
		mCanInvoke = true;
		longPress.Update();
		click.Update();
		slide.Update();
		self.UpdateActivated();
	}
	
	/// <summary>
	/// On a 1280 by 1920 screen, input (640, 480) flips to y 1440, then scales to (320, 720).
	/// </summary>
	public static Vector2 AbsoluteVectore2(Vector2 v2)
	{
		v2.y = Screen.height - v2.y;
		double y = v2.y;
		double x = v2.x;
		v2.y = (float)(y * 960f / Screen.height);
		v2.x = (float)(x * 640f / Screen.width);
		return v2;
	}
	
	/// <summary>
	/// Scales without flipping y, unlike AbsoluteVectore2: on a 1280 by 1920 screen, (100, 200, 50,
	/// 40) becomes (50, 100, 25, 20).
	/// </summary>
	public static Rect AbsoluteRect(Rect r) => new Rect(r) {
		x = r.x * 640f / Screen.width,
	y = r.y * 960f / Screen.height,
	width = r.width * 640f / Screen.width,
	height = r.height * 960f / Screen.height
	};

	public virtual bool Enable
	{
		get => enable;
		set
		{
			enable = value;
			click.Enable = value;
			longPress.Enable = value;
			slide.Enable = value;
		}
	}
	
	private bool IsValid() => Enable && mReceivers.Count > 0 && mTouchables.Count > 0;
	
	[Serializable]
	public enum GestureEventType
	{
		LongPress = 0,
		LongRelease = 1,
		LongMove = 2,
		Clicked = 3,
		DoubleClicked = 4,
		SlidePress = 5,
		SlideMove = 6,
		SlideOver = 7
	}
}
