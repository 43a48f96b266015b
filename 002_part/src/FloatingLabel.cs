using System;
using UnityEngine;

/// <summary>
/// A text that floats up and fades: Begin shows it at BackRect (or where it stands), then over
/// duration seconds it rises by distance pixels while its alpha goes from 1 to 0, and it is
/// hidden at the end.
/// </summary>
[Serializable]
public class FloatingLabel : Label
{
	public float duration = 1.5f;

	public float distance = 60f;

	protected Rect backRect;

	protected bool hasBackRect;

	protected float timer;

	protected bool floating;

	protected Rect startRect;

	public virtual Rect BackRect
	{
		get
		{
			return backRect;
		}
		set
		{
			backRect = value;
			hasBackRect = true;
		}
	}

	public override void Init()
	{
		base.Init();
		floating = false;
		SetVisible(false);
	}

	public virtual void Begin()
	{
		startRect = hasBackRect ? backRect : rect;
		rect = startRect;
		timer = 0f;
		floating = true;
		alphaEnable = true;
		alpha = 1f;
		SetVisible(true);
	}

	public override void Update()
	{
		base.Update();
		if (!floating)
			return;
		timer += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(timer / duration) : 1f;
		rect.y = startRect.y - distance * t;
		alpha = 1f - t;
		if (t >= 1f)
		{
			floating = false;
			SetVisible(false);
		}
	}
}
