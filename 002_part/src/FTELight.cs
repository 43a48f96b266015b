using System;
using UnityEngine;

/// <summary>
/// The glow of a tutorial step that frames the control the player should press: drawn at its
/// element rect, or centred on the rect it is put around.
/// </summary>
[Serializable]
public class FTELight : UIElement
{
	public Texture2D light;

	public FTELight()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		light = TextureConfig.instance().LoadTextureByKey("fte_light", TextureType.FTE);
	}

	public virtual void Init(ElementVO evo)
	{
		rect = evo.rect;
	}

	/// <summary>
	/// Centres the light on target; it keeps its own size but is never smaller than the target.
	/// </summary>
	public virtual void aroundRect(Rect target)
	{
		float w = Mathf.Max(rect.width, target.width);
		float h = Mathf.Max(rect.height, target.height);
		rect = new Rect(target.center.x - w / 2, target.center.y - h / 2, w, h);
	}

	public override int Draw()
	{
		if (!visible || light == null)
			return 0;
		Color old = BeginAlpha();
		GUI.DrawTexture(rect, light);
		GUI.color = old;
		return 0;
	}
}
