using System;
using UnityEngine;

/// <summary>
/// The closing picture of the tutorial: once startPlay runs, it shows for the element's "time"
/// seconds and then calls endedFunc, which ends the tutorial.
/// </summary>
[Serializable]
public class FTEEndView : UIElement
{
	public Texture2D texture;
	public float playTime;
	public Action endedFunc;

	protected bool playing;
	protected float dtime;

	public FTEEndView()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		playing = false;
		dtime = 0;
	}

	public virtual void Init(ElementVO evo)
	{
		rect = evo.rect;
		playTime = evo.getFloat("time");
		string path = evo.getString("texturePath");
		if (!string.IsNullOrEmpty(path))
			texture = TextureMgr.instance().LoadTexture(path) as Texture2D;
	}

	public virtual void startPlay()
	{
		playing = true;
		dtime = 0;
	}

	public override void Update()
	{
		if (!playing)
			return;
		dtime += Time.deltaTime;
		if (dtime < playTime)
			return;
		playing = false;
		if (endedFunc != null)
			endedFunc();
	}

	public override int Draw()
	{
		if (!visible || texture == null)
			return 0;
		Color old = BeginAlpha();
		GUI.DrawTexture(rect, texture);
		GUI.color = old;
		return 0;
	}
}
