using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the screenplays added to it one after another, each begun with the values given to
/// Begin. OnBegin is called once before the first and OnPlayFinish once after the last. While a
/// part plays, data is that part's data and GetCurrentValue reads that part's values.
/// </summary>
[Serializable]
public class IComposedScreenplay : IScreenplay
{
	protected List<IScreenplay> parts = new List<IScreenplay>();

	protected int current = -1;

	private double beginS;

	private double beginV;

	private double beginA;

	public virtual void Add(IScreenplay screenplay)
	{
		parts.Add(screenplay);
	}

	/// <summary>
	/// Removes the parts; the values set on this screenplay stay.
	/// </summary>
	public virtual void Clear()
	{
		parts.Clear();
		current = -1;
	}

	public override void Begin(double s, double v, double a)
	{
		beginS = s;
		beginV = v;
		beginA = a;
		current = -1;
		base.Begin(s, v, a);
	}

	/// <summary>
	/// The value stored under name on the part now playing, or null when none plays.
	/// </summary>
	public virtual object GetCurrentValue(string name)
	{
		if (current < 0 || current >= parts.Count)
			return null;
		return parts[current].GetValue(name);
	}

	protected override void UpdateStart()
	{
		base.UpdateStart();
		BeginPart(0);
	}

	protected override void UpdateData()
	{
		if (current < 0 || current >= parts.Count)
			return;
		parts[current].Update();
		data = parts[current].data;
	}

	/// <summary>
	/// Moves to the next part once the current one has finished; after the last it goes on to
	/// finish.
	/// </summary>
	protected override void UpdateAcc()
	{
		if (current < parts.Count && parts[current].GetState() != State.None)
			return;
		if (current + 1 < parts.Count)
		{
			BeginPart(current + 1);
			return;
		}
		current = parts.Count;
		base.UpdateAcc();
	}

	private void BeginPart(int index)
	{
		current = index;
		if (current >= parts.Count)
			return;
		parts[current].Begin(beginS, beginV, beginA);
		data = parts[current].data;
	}
}
