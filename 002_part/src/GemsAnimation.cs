using System;
using UnityEngine;

/// <summary>
/// The sparkle over the gems of the main screen: every interval seconds it plays its frames over
/// its rect, one each frameTime seconds, and then shows nothing until the next run.
/// </summary>
[Serializable]
public class GemsAnimation : UIObject
{
	public Texture[] frames;

	public float frameTime = 0.08f;

	public float interval = 4f;

	protected float timer;

	public override void Update()
	{
		timer += Time.deltaTime;
		if (timer >= interval + FrameCount() * frameTime)
			timer = 0;
	}

	public override int Draw()
	{
		if (!visible || frames == null)
			return 0;
		int index = (int)((timer - interval) / frameTime);
		if (timer < interval || index >= frames.Length || frames[index] == null)
			return 0;
		GUI.DrawTexture(rect, frames[index]);
		return -1;
	}

	private int FrameCount()
	{
		return frames == null ? 0 : frames.Length;
	}
}
