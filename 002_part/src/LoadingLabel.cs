using System;
using UnityEngine;

/// <summary>
/// The spinning "waiting" sign: Init puts it at layout and hides it; while visible it turns
/// speed degrees a second about its centre.
/// </summary>
[Serializable]
public class LoadingLabel : Label
{
	public Rect layout;

	public float speed = 360f;

	protected float angle;

	public override void Init()
	{
		base.Init();
		rect = layout;
		angle = 0f;
		SetVisible(false);
	}

	public override void Update()
	{
		base.Update();
		if (!visible)
			return;
		angle = (angle + speed * Time.deltaTime) % 360f;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		Matrix4x4 org = GUI.matrix;
		Vector3 center = new Vector3(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, 0f);
		GUI.matrix = org * Matrix4x4.TRS(center, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);
		int result = base.Draw();
		GUI.matrix = org;
		return result;
	}
}
