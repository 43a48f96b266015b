using System;
using UnityEngine;

/// <summary>
/// The swipe between knights (or arms) on the gear screens. Begin takes the screen's panel and the
/// data of the previous, current and next entries; while it runs the screen hides its panel and the
/// transition draws three copies of it side by side, filled with those entries. A slide moves them
/// with the finger (InputCurrent); Finish lets them run on to the next (+1) or the previous (-1)
/// entry, or back (0) when the slide was short, and OnTransitionFinish then gets that side.
/// </summary>
[Serializable]
public class KnightTransition
{
	[Serializable]
	public enum TouchDir
	{
		all,
		disableLeft,
		disableRight
	}

	// Panels per second the copies move at once the finger is off.
	public float speed = 4f;

	// The part of a panel a slide must pass to go on to the neighbour.
	public float threshold = 0.3f;

	public Action<int> OnTransitionFinish;

	private TouchDir mTouchDir = TouchDir.all;

	private UIObject source;

	// previous, current, next
	private UIObject[] views;

	private object[] datas;

	private Rect baseRect;

	private bool transiting;

	private bool finishing;

	// 0: the current entry in place; 1: the next one; -1: the previous one.
	private double position;

	private double destination;

	private float startX;

	public virtual void Init()
	{
		transiting = false;
		finishing = false;
		position = 0;
		destination = 0;
		mTouchDir = TouchDir.all;
	}

	public virtual bool IsTransiting
	{
		get
		{
			return transiting;
		}
	}

	public virtual TouchDir MTouchDir
	{
		get
		{
			return mTouchDir;
		}
		set
		{
			mTouchDir = value;
		}
	}

	/// <summary>
	/// _datas are the previous, current and next entries (null where there is none), as the panel's
	/// SetUIData takes them. Ignored while a transition runs.
	/// </summary>
	public virtual void Begin(UIObject panel, params object[] _datas)
	{
		if (transiting || panel == null)
			return;
		if (source != panel)
		{
			OnPopOver();
			source = panel;
			views = new UIObject[3];
			for (int i = 0; i < views.Length; i++)
			{
				views[i] = (UIObject)UnityEngine.Object.Instantiate(panel);
				views[i].Init();
			}
		}
		baseRect = panel.rect;
		datas = new object[3];
		for (int i = 0; i < views.Length && i < _datas.Length; i++)
		{
			datas[i] = _datas[i];
			if (datas[i] != null)
			{
				SetData(views[i], datas[i]);
				views[i].SetVisible(true);
			}
		}
		startX = GestureManager.AbsoluteVectore2(Input.mousePosition).x;
		position = 0;
		destination = 0;
		finishing = false;
		transiting = true;
	}

	private static void SetData(UIObject view, object data)
	{
		if (view is KnightPanel)
			((KnightPanel)view).SetUIData(data);
		else if (view is MountPanel)
			((MountPanel)view).SetUIData(data);
		else if (view is GearKnightInfoMenu)
			((GearKnightInfoMenu)view).SetUIData(data);
	}

	/// <summary>
	/// Follows the finger: a slide of a whole panel width to the left brings the next entry in. A
	/// side that is disabled, or has no entry, cannot be slid to.
	/// </summary>
	public virtual void InputCurrent()
	{
		if (!transiting || finishing)
			return;
		float x = GestureManager.AbsoluteVectore2(Input.mousePosition).x;
		position = Clamp((startX - x) / Width());
	}

	public virtual void Finish()
	{
		if (!transiting)
			return;
		double dest = 0;
		if (position > threshold)
			dest = 1;
		else if (position < -threshold)
			dest = -1;
		Finish(dest);
	}

	public virtual void Finish(double _destination)
	{
		if (!transiting)
			return;
		destination = Clamp(Math.Round(_destination));
		finishing = true;
	}

	private double Clamp(double p)
	{
		if (p < -1)
			p = -1;
		if (p > 1)
			p = 1;
		if (p < 0 && (mTouchDir == TouchDir.disableLeft || datas[0] == null))
			p = 0;
		if (p > 0 && (mTouchDir == TouchDir.disableRight || datas[2] == null))
			p = 0;
		return p;
	}

	private float Width()
	{
		return baseRect.width > 0 ? baseRect.width : 640f;
	}

	public virtual void Update()
	{
		if (!transiting)
			return;
		for (int i = 0; i < views.Length; i++)
		{
			if (datas[i] != null)
				views[i].Update();
		}
		if (!finishing)
			return;
		double step = speed * Time.deltaTime;
		if (Math.Abs(destination - position) <= step)
		{
			position = destination;
			transiting = false;
			finishing = false;
			if (OnTransitionFinish != null)
				OnTransitionFinish((int)destination);
			return;
		}
		position += destination > position ? step : -step;
	}

	/// <summary>
	/// The copies sit one panel width apart, the current one at the panel's place less the slide.
	/// </summary>
	public virtual void Draw()
	{
		if (!transiting)
			return;
		for (int i = 0; i < views.Length; i++)
		{
			if (datas[i] == null)
				continue;
			Rect r = baseRect;
			r.x = baseRect.x + (float)((i - 1 - position) * Width());
			views[i].rect = r;
			views[i].Draw();
		}
	}

	public virtual void OnPopOver()
	{
		if (views != null)
		{
			for (int i = 0; i < views.Length; i++)
			{
				if (views[i] == null)
					continue;
				views[i].OnPopOver();
				UIObject.TryDestroy(views[i]);
			}
		}
		views = null;
		source = null;
		transiting = false;
		finishing = false;
	}
}
