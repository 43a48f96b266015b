using System;
using UnityEngine;

/// <summary>
/// The toast: StartShow puts the message at its start rect and it moves to its end rect over
/// moveTime seconds (a message given one rect comes up from below the screen, or down from above
/// it when drop is set), stays there for its show time, then rises by riseDistance while it fades
/// out over fadeTime seconds, and is gone. OnStartShow and OnFinishShow are called as it appears
/// and when it is gone; forceFinish makes it go at once.
/// </summary>
[Serializable]
public class FloatMessage : Label
{
	public float margin = 10f;

	public Label image;

	public bool showImage = true;

	public bool drop;

	public float moveTime = 0.3f;

	public float fadeTime = 0.5f;

	public float riseDistance = 40f;

	public Action OnStartShow;

	public Action OnFinishShow;

	[NonSerialized]
	public bool showing;

	protected float remainTime;

	protected Rect startPos;

	protected Rect endPos;

	protected float moveTimer;

	protected float fadeTimer;

	public virtual void StartShow(string msg, Rect position, float showTime)
	{
		StartShow(msg, position, showTime, showImage);
	}

	public virtual void StartShow(string msg, Rect position, float showTime, bool showImage)
	{
		StartShow(msg, OutsidePosition(position), position, showTime, showImage, true);
	}

	public virtual void StartShow(string msg, Rect position, float showTime, string soundFile)
	{
		StartShow(msg, OutsidePosition(position), position, showTime, showImage, true, soundFile);
	}

	public virtual void StartShow(string msg, Rect startPosition, Rect endPosition, float showTime, bool showImage, bool withSound)
	{
		StartShow(msg, startPosition, endPosition, showTime, showImage, withSound, string.Empty);
	}

	public virtual void StartShow(string msg, Rect startPosition, Rect endPosition, float showTime, bool showImage, bool withSound, string soundFile)
	{
		txt = msg;
		this.showImage = showImage;
		rect = startPosition;
		startPos = startPosition;
		endPos = endPosition;
		remainTime = showTime;
		moveTimer = 0f;
		fadeTimer = 0f;
		alphaEnable = true;
		alpha = 1f;
		showing = true;
		SetVisible(true);
		if (withSound)
			SoundMgr.instance().PlayEffect(string.IsNullOrEmpty(soundFile) ? "toast" : soundFile, false);
		if (OnStartShow != null)
			OnStartShow();
	}

	/// <summary>
	/// Changes the text of the message on show.
	/// </summary>
	public virtual void setMessage(string msg)
	{
		txt = msg;
	}

	public virtual void forceFinish()
	{
		if (!showing)
			return;
		Finish();
	}

	/// <summary>
	/// Moves the message to its end rect.
	/// </summary>
	public override void FixedUpdate()
	{
		if (!showing || moveTimer >= moveTime)
			return;
		moveTimer += Time.deltaTime;
		float t = moveTime > 0f ? Mathf.Clamp01(moveTimer / moveTime) : 1f;
		rect.x = Mathf.Lerp(startPos.x, endPos.x, t);
		rect.y = Mathf.Lerp(startPos.y, endPos.y, t);
		rect.width = Mathf.Lerp(startPos.width, endPos.width, t);
		rect.height = Mathf.Lerp(startPos.height, endPos.height, t);
	}

	/// <summary>
	/// Counts down the show time once the message has arrived, then fades it out as it rises.
	/// </summary>
	public override void Update()
	{
		if (!showing || moveTimer < moveTime)
			return;
		if (remainTime > 0f)
		{
			remainTime -= Time.deltaTime;
			return;
		}
		fadeTimer += Time.deltaTime;
		float t = fadeTime > 0f ? Mathf.Clamp01(fadeTimer / fadeTime) : 1f;
		rect.y = endPos.y - riseDistance * t;
		alpha = 1f - t;
		if (t >= 1f)
			Finish();
	}

	public override int Draw()
	{
		if (!showing)
			return 0;
		if (showImage && image != null)
		{
			Color old = BeginAlpha();
			GUI.BeginGroup(rect);
			image.Draw();
			GUI.EndGroup();
			GUI.color = old;
		}
		return base.Draw();
	}

	// Below the screen, or above it for a dropping message, at the same x and size.
	protected Rect OutsidePosition(Rect position)
	{
		float y = drop ? -position.height : UIConstants.SCREEN_HEIGHT;
		return new Rect(position.x, y, position.width, position.height);
	}

	protected void Finish()
	{
		showing = false;
		drop = false;
		SetVisible(false);
		if (OnFinishShow != null)
			OnFinishShow();
	}
}
