using System;
using UnityEngine;

/// <summary>
/// The base of the animations that move a UIObject (TheObject) along a screenplay: each Update
/// steps the screenplay and lets the subclass set the object from the screenplay's S in
/// OnUpdate. GUIAnimationManager begins them and steps them each frame.
/// </summary>
[Serializable]
public class IGUIAnimation
{
	[NonSerialized]
	protected IScreenplay screenplay;

	[NonSerialized]
	protected UIObject uiobject;

	public virtual IScreenplay Screenplay
	{
		get
		{
			return screenplay;
		}
		set
		{
			screenplay = value;
		}
	}

	public virtual UIObject TheObject
	{
		get
		{
			return uiobject;
		}
		set
		{
			uiobject = value;
		}
	}

	public virtual void Init()
	{
		if (screenplay != null)
			screenplay.Init();
	}

	/// <summary>
	/// With isDefault the subclass takes its usual screenplay.
	/// </summary>
	public virtual void SetDefault(bool isDefault)
	{
	}

	public virtual void Update()
	{
		if (screenplay == null || uiobject == null)
			return;
		screenplay.Update();
		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual bool IsValid()
	{
		return screenplay != null && uiobject != null;
	}
}
