using System;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// The base of the pop-up cards (such as the gear information card). Init places the card at
/// CreateRect. Show brings it in and Hide takes it away, through GUIAnimationManager: by default
/// the card grows from minScale to full size (OnScaleInFinish) and shrinks back
/// (OnScaleOutFinish); with lineAnimation set it slides in from the right edge of the screen
/// (OnLineInFinish) and back out (OnLineOutFinish). The subclass draws the card at m_scale.
/// </summary>
[Serializable]
public class TipBar : UIObject
{
	public bool lineAnimation;

	public float minScale = 0.05f;

	public Action OnLineInFinish;

	public Action OnLineOutFinish;

	public Action OnScaleInFinish;

	public Action OnScaleOutFinish;

	protected bool isShow;

	protected virtual Rect CreateRect()
	{
		return rect;
	}

	public override void Init()
	{
		base.Init();
		rect = CreateRect();
		isShow = false;
	}

	public virtual bool IsShow()
	{
		return isShow;
	}

	public virtual void Show()
	{
		isShow = true;
		Rect place = CreateRect();
		if (lineAnimation)
		{
			Rect outside = new Rect(UIConstants.SCREEN_WIDTH, place.y, place.width, place.height);
			Play(GUIAnimationManager.Instance().CreateLineAnimation(new ActionCallable(LineInFinish), outside, place, this));
		}
		else
		{
			SetScale(minScale);
			Play(GUIAnimationManager.Instance().CreateScaleAnimation(new ActionCallable(ScaleInFinish), minScale, 1f, this));
		}
	}

	public virtual void Hide()
	{
		isShow = false;
		Rect place = CreateRect();
		if (lineAnimation)
		{
			Rect outside = new Rect(UIConstants.SCREEN_WIDTH, place.y, place.width, place.height);
			Play(GUIAnimationManager.Instance().CreateLineAnimation(new ActionCallable(LineOutFinish), place, outside, this));
		}
		else
		{
			Play(GUIAnimationManager.Instance().CreateScaleAnimation(new ActionCallable(ScaleOutFinish), m_scale, minScale, this));
		}
	}

	protected Arm theArm;

	/// <summary>
	/// The gear the card is about.
	/// </summary>
	public virtual Arm TheArm
	{
		get
		{
			return theArm;
		}
		set
		{
			theArm = value;
		}
	}

	/// <summary>
	/// Whether the card shows what the player's current item would change.
	/// </summary>
	public virtual void SetIsShowCompare(bool show)
	{
	}

	public virtual object CompareRequire
	{
		set
		{
		}
	}

	/// <summary>
	/// Lets go of what the card built for the item it showed.
	/// </summary>
	public virtual void DestroyResource()
	{
	}

	/// <summary>
	/// Draws what dims the screen behind the card; rate is the card's scale. The card that has a
	/// mask draws it.
	/// </summary>
	public virtual void DrawMask(float rate)
	{
	}

	// Ends faster than it starts: S reaches 1 after about 0.3 seconds.
	private void Play(IGUIAnimation anim)
	{
		GUIAnimationManager.Instance().Start(anim, 0, 4, -4);
	}

	private void LineInFinish()
	{
		if (OnLineInFinish != null)
			OnLineInFinish();
	}

	private void LineOutFinish()
	{
		if (OnLineOutFinish != null)
			OnLineOutFinish();
	}

	private void ScaleInFinish()
	{
		if (OnScaleInFinish != null)
			OnScaleInFinish();
	}

	private void ScaleOutFinish()
	{
		if (OnScaleOutFinish != null)
			OnScaleOutFinish();
	}
}
