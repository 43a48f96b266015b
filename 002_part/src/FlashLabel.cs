using System;
using UnityEngine;

/// <summary>
/// A label that flashes: Begin plays its FlashScreenplay, whose S goes along a sine, Times times
/// in a row, and while it plays the label's alpha is From + (To - From) * |S| (held within 0..1),
/// so it goes between From and To.
/// Accelerate is the speed of the sine (radians a second). Times counts down as the flashes go
/// (it is 1 after the last); the screenplay's OnBegin is called once at the start and its
/// OnPlayFinish once after the last flash.
/// </summary>
[Serializable]
public class FlashLabel : Label
{
	protected float from = 0f;

	protected float to = 1f;

	protected int times = 1;

	protected float accelerate = Mathf.PI * 2f;

	[NonSerialized]
	protected IScreenplay screenplay = new FlashScreenplay();

	[NonSerialized]
	protected bool playing;

	public virtual IScreenplay Screenplay
	{
		get
		{
			return screenplay;
		}
	}

	public virtual float From
	{
		get
		{
			return from;
		}
		set
		{
			from = value;
		}
	}

	public virtual float To
	{
		get
		{
			return to;
		}
		set
		{
			to = value;
		}
	}

	public virtual int Times
	{
		get
		{
			return times;
		}
		set
		{
			times = value;
		}
	}

	public virtual float Accelerate
	{
		get
		{
			return accelerate;
		}
		set
		{
			accelerate = value;
		}
	}

	public override void Init()
	{
		base.Init();
		screenplay = new FlashScreenplay();
		playing = false;
	}

	public virtual void Begin()
	{
		alphaEnable = true;
		playing = true;
		screenplay.Begin(0, 0, accelerate);
	}

	public override void Update()
	{
		base.Update();
		if (playing)
		{
			screenplay.Update();
			// The last step of a flash is done; a further flash starts at once without a new
			// OnBegin, and the finish handlers wait for the last one.
			if (screenplay.GetState() == IScreenplay.State.Finish && times > 1)
			{
				times--;
				Action<IScreenplay> onBegin = screenplay.OnBegin;
				screenplay.OnBegin = null;
				screenplay.Begin(0, 0, accelerate);
				screenplay.Update();
				screenplay.OnBegin = onBegin;
			}
			if (screenplay.GetState() == IScreenplay.State.None)
				playing = false;
		}
		if (screenplay.GetState() != IScreenplay.State.None)
			alpha = Mathf.Clamp01((float)(from + (to - from) * Math.Abs(screenplay.data.S)));
	}

	public override void OnPopOver()
	{
		screenplay.Stop();
		playing = false;
		base.OnPopOver();
	}
}
