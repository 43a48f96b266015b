using System;
using UnityEngine;

/// <summary>
/// The dark cover of a tutorial step over the 640x960 screen: it fades in to the step's mask alpha
/// and fades out to nothing, FadeTime seconds each way, moved on in FixedUpdate.
/// </summary>
[Serializable]
public class FTEMask : UIElement
{
	[NonSerialized]
	public static float FadeTime = 0.3f;

	public string stepStr = string.Empty;
	public Texture2D maskTexture;

	protected float fromAlpha;
	protected float toAlpha;
	protected float dtime;
	protected bool fading;

	public FTEMask()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		rect = new Rect(0, 0, 640, 960);
		alpha = 0;
		fading = false;
		maskTexture = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D;
	}

	public virtual void startFadeInToAlpha(float a)
	{
		startFade(alpha, a);
	}

	public virtual void startFadeOut()
	{
		startFade(alpha, 0);
	}

	protected virtual void startFade(float from, float to)
	{
		fromAlpha = from;
		toAlpha = to;
		dtime = 0;
		fading = true;
	}

	public override void FixedUpdate()
	{
		if (!fading)
			return;
		dtime += Time.fixedDeltaTime;
		if (dtime >= FadeTime)
		{
			alpha = toAlpha;
			fading = false;
		}
		else
			alpha = fromAlpha + (toAlpha - fromAlpha) * dtime / FadeTime;
	}

	public override int Draw()
	{
		if (!visible || alpha <= 0 || maskTexture == null)
			return 0;
		Color old = GUI.color;
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(rect, maskTexture);
		GUI.color = old;
		return 0;
	}
}
