using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// Runs the GUI animations: Start begins an animation's screenplay with the given position, speed
/// and acceleration (S, V, A), Update (called by MenuMgr each frame) steps every running one, and
/// when an animation's screenplay has finished it is dropped and the finish callback given when
/// it was made is called.
/// </summary>
[Serializable]
public class GUIAnimationManager
{
	private static GUIAnimationManager instance;

	protected List<IGUIAnimation> running = new List<IGUIAnimation>();

	protected Dictionary<IGUIAnimation, ICallable> finishCallbacks = new Dictionary<IGUIAnimation, ICallable>();

	public static GUIAnimationManager Instance()
	{
		if (instance == null)
			instance = new GUIAnimationManager();
		return instance;
	}

	/// <summary>
	/// An animation that moves obj's rect from one rect to another; onFinish is called when it
	/// has played.
	/// </summary>
	public virtual LineGUIAnimation CreateLineAnimation(ICallable onFinish, Rect from, Rect to, UIObject obj)
	{
		LineGUIAnimation anim = new LineGUIAnimation();
		anim.SetDefault(true);
		anim.From = from;
		anim.To = to;
		anim.TheObject = obj;
		anim.Init();
		finishCallbacks[anim] = onFinish;
		return anim;
	}

	/// <summary>
	/// Makes the line animation and starts it at once with S, V and A.
	/// </summary>
	public virtual LineGUIAnimation CreateLineAnimation(ICallable onFinish, Rect from, Rect to, UIObject obj, double s, double v, double a)
	{
		LineGUIAnimation anim = CreateLineAnimation(onFinish, from, to, obj);
		Start(anim, s, v, a);
		return anim;
	}

	/// <summary>
	/// An animation that scales obj from one scale to another; onFinish is called when it has
	/// played.
	/// </summary>
	public virtual ScaleAnimation CreateScaleAnimation(ICallable onFinish, float from, float to, UIObject obj)
	{
		ScaleAnimation anim = new ScaleAnimation();
		anim.Screenplay = new ArcOutScreenplay();
		anim.From = from;
		anim.To = to;
		anim.TheObject = obj;
		anim.Init();
		finishCallbacks[anim] = onFinish;
		return anim;
	}

	public virtual void Start(IGUIAnimation anim, double s, double v, double a)
	{
		anim.Screenplay.Begin(s, v, a);
		if (!running.Contains(anim))
			running.Add(anim);
	}

	public virtual void Update()
	{
		foreach (IGUIAnimation anim in running.ToArray())
		{
			anim.Update();
			if (anim.Screenplay != null && anim.Screenplay.GetState() != IScreenplay.State.None)
				continue;
			running.Remove(anim);
			ICallable onFinish;
			if (finishCallbacks.TryGetValue(anim, out onFinish))
			{
				finishCallbacks.Remove(anim);
				if (onFinish != null)
					onFinish.Call(new object[0]);
			}
		}
	}
}
