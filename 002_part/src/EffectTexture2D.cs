using System;
using UnityEngine;

/// <summary>
/// A tutorial texture that fades along a keyframe table once startEffect is called: timeArr holds
/// ascending times in seconds and alphaArr the alpha at each; between two keys the alpha goes
/// linearly, and after the last key it keeps the last alpha. The texture and its place come from
/// the element's data as for a plain texture (texturePath, x, y, w, h).
/// </summary>
[Serializable]
public class EffectTexture2D : SimpleTexture2D, EffectElement
{
	public Int32[] timeArr;

	public Int32[] alphaArr;

	protected bool playing;

	protected float dtime;

	public virtual void Init(ElementVO evo)
	{
		texturePath = evo.getString("texturePath");
		rect.x = evo.getInt("x");
		rect.y = evo.getInt("y");
		setWH(evo.getInt("w"), evo.getInt("h"));
		timeArr = (Int32[])evo.getValue("timeArr");
		alphaArr = (Int32[])evo.getValue("alphaArr");
	}

	public virtual void startEffect()
	{
		playing = true;
		dtime = 0;
		if (alphaArr != null && alphaArr.Length > 0)
			alpha = alphaArr[0];
	}

	public override void Update()
	{
		if (!playing || timeArr == null || alphaArr == null || timeArr.Length == 0)
			return;

		dtime += Time.deltaTime;
		int last = Mathf.Min(timeArr.Length, alphaArr.Length) - 1;
		if (dtime >= timeArr[last])
		{
			alpha = alphaArr[last];
			playing = false;
			return;
		}
		for (int i = 0; i < last; i++)
		{
			if (dtime < timeArr[i + 1])
			{
				float span = timeArr[i + 1] - timeArr[i];
				float t = span > 0 ? (dtime - timeArr[i]) / span : 1f;
				alpha = alphaArr[i] + (alphaArr[i + 1] - alphaArr[i]) * Mathf.Clamp01(t);
				return;
			}
		}
	}

	public override Int32 Draw()
	{
		Color oldColor = GUI.color;
		if (alpha < 0.9999f)
			GUI.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
		base.Draw();
		GUI.color = oldColor;
		return 0;
	}
}
