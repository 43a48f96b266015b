using System;
using UnityEngine;

/// <summary>
/// The arc of kinds to pick from (stone colours, arm kinds) at the bottom of the gear screens: one
/// button per kind along the arc. A touch on one makes it the current item and calls OnTouchEnd
/// with its index; DisableTouch stops that. CurrentItem, when set, shows the current item's name;
/// StartAnim fades the arc in.
/// </summary>
[Serializable]
public class ArcSelectControl : UIObject
{
	public static float ANIM_TIME = 0.3f;

	public Button[] items = new Button[0];
	public Label CurrentItem;
	public Button sequenceButton;
	public Action<int> OnTouchEnd;
	/// <summary>
	/// The items draw their tiles (the tile names set on them) instead of their textures.
	/// </summary>
	public bool UseTile;

	protected int currentIndex;
	protected bool disableTouch;
	// Seconds since StartAnim; below zero when no fade is running.
	protected float animTime = -1f;

	public virtual bool DisableTouch
	{
		get
		{
			return disableTouch;
		}
		set
		{
			disableTouch = value;
		}
	}

	public override void Init()
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].clickParam = i;
			items[i].OnClick = new Action<object>(OnItemClick);
		}
		currentIndex = 0;
		animTime = -1f;
	}

	protected virtual void OnItemClick(object param)
	{
		if (disableTouch)
			return;
		int index = (int)param;
		SetCurrentItem(index);
		if (OnTouchEnd != null)
			OnTouchEnd(index);
	}

	public virtual void SetCurrentItem(int index)
	{
		if (index < 0 || index >= items.Length)
			return;
		currentIndex = index;
		if (CurrentItem != null)
			CurrentItem.txt = items[index].txt;
	}

	public virtual void StartAnim()
	{
		animTime = 0f;
	}

	public virtual void Stop()
	{
		animTime = -1f;
	}

	public override void OnPopOver()
	{
		Stop();
	}

	public override void Update()
	{
		if (animTime < 0)
			return;
		animTime += Time.deltaTime;
		if (animTime >= ANIM_TIME)
			Stop();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		Color old = GUI.color;
		if (animTime >= 0)
			GUI.color = new Color(old.r, old.g, old.b, old.a * Mathf.Clamp01(animTime / ANIM_TIME));
		bool enabled = GUI.enabled;
		if (disableTouch)
			GUI.enabled = false;
		GUI.BeginGroup(rect);
		for (int i = 0; i < items.Length; i++)
		{
			items[i].useTile = UseTile;
			items[i].Draw();
		}
		GUI.EndGroup();
		GUI.enabled = enabled;
		GUI.color = old;
		return -1;
	}
}
