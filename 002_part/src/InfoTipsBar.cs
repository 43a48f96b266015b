using System;
using UnityEngine;

/// <summary>
/// A short tip shown over the screen: Show makes it visible, and it hides itself once it has been
/// shown for StopTime seconds (or at Hide).
/// </summary>
[Serializable]
public class InfoTipsBar : Label
{
	protected float stopTime = 2f;

	protected float shownTime;

	protected bool showing;

	public virtual float StopTime
	{
		get
		{
			return stopTime;
		}
		set
		{
			stopTime = value;
		}
	}

	public override void Init()
	{
		base.Init();
		Hide();
	}

	public virtual void setInfoContent(string content)
	{
		txt = content;
	}

	public virtual void Show()
	{
		shownTime = 0f;
		showing = true;
		SetVisible(true);
	}

	public virtual void Hide()
	{
		showing = false;
		SetVisible(false);
	}

	public virtual bool IsShow()
	{
		return showing;
	}

	public override void Update()
	{
		base.Update();
		if (!showing)
			return;
		shownTime += Time.deltaTime;
		if (shownTime >= stopTime)
			Hide();
	}
}
