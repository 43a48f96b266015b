using System;
using UnityEngine;

/// <summary>
/// A square frame that flashes over a rect: its texture is drawn with an alpha going between
/// minAlpha and maxAlpha and back, speed times a second.
/// </summary>
[Serializable]
public class FlashSqare
{
	public Texture texture;

	public float speed = 1f;

	public float minAlpha = 0.3f;

	public float maxAlpha = 1f;

	public virtual void Draw(Rect rect)
	{
		if (texture == null)
			return;
		Color old = GUI.color;
		float a = Mathf.Lerp(minAlpha, maxAlpha, Mathf.PingPong(Time.time * speed * 2f, 1f));
		GUI.color = new Color(old.r, old.g, old.b, old.a * a);
		GUI.DrawTexture(rect, texture);
		GUI.color = old;
	}
}
