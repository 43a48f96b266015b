using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A one-dimensional motion played over frames. data holds the position S, the speed V and the
/// acceleration A; Begin sets them and each Update moves the play one step through its states:
/// Start (OnBegin is called), Acc and Des (the motion runs; subclasses hold these states until
/// their end condition), Idle, then Finish (OnFinish and OnPlayFinish are called) and back to None.
/// The base motion integrates V into S and A into V with Time.deltaTime.
/// </summary>
[Serializable]
public class IScreenplay
{
	public enum State
	{
		None,
		Start,
		Acc,
		Des,
		Idle,
		Finish
	}

	[Serializable]
	public class ScreenplayData
	{
		public double S;
		public double V;
		public double A;
	}

	public ScreenplayData data = new ScreenplayData();

	/// <summary>
	/// Called with no argument when the play finishes.
	/// </summary>
	public Action OnFinish;

	/// <summary>
	/// Called with this screenplay when the play starts.
	/// </summary>
	public Action<IScreenplay> OnBegin;

	/// <summary>
	/// Called when the play finishes: with this screenplay when the handler takes one, else with
	/// no argument.
	/// </summary>
	public Delegate OnPlayFinish;

	protected State state = State.None;

	protected Hashtable values = new Hashtable();

	public virtual void Init()
	{
		data = new ScreenplayData();
		state = State.None;
	}

	public virtual void Begin(double s, double v, double a)
	{
		data.S = s;
		data.V = v;
		data.A = a;
		state = State.Start;
	}

	/// <summary>
	/// Ends the play at once, without calling the finish handlers.
	/// </summary>
	public virtual void Stop()
	{
		state = State.None;
	}

	public virtual State GetState()
	{
		return state;
	}

	public virtual void SetValue(string name, object o)
	{
		values[name] = o;
	}

	/// <summary>
	/// The value stored under name, or null.
	/// </summary>
	public virtual object GetValue(string name)
	{
		return values[name];
	}

	public virtual void Update()
	{
		switch (state)
		{
			case State.None:
				UpdateNone();
				break;
			case State.Start:
				UpdateStart();
				break;
			case State.Acc:
				UpdateData();
				UpdateAcc();
				break;
			case State.Des:
				UpdateData();
				UpdateDes();
				break;
			case State.Idle:
				UpdateIdle();
				break;
			case State.Finish:
				UpdateFinish();
				break;
		}
	}

	protected virtual void UpdateData()
	{
		data.S = data.S + data.V * Time.deltaTime;
		data.V = data.V + data.A * Time.deltaTime;
	}

	protected virtual void UpdateNone()
	{
	}

	protected virtual void UpdateStart()
	{
		state = State.Acc;
		if (OnBegin != null)
			OnBegin(this);
	}

	protected virtual void UpdateAcc()
	{
		state = State.Des;
	}

	protected virtual void UpdateDes()
	{
		state = State.Idle;
	}

	protected virtual void UpdateIdle()
	{
		state = State.Finish;
	}

	protected virtual void UpdateFinish()
	{
		state = State.None;
		if (OnFinish != null)
			OnFinish();
		if (OnPlayFinish is Action<IScreenplay>)
			(OnPlayFinish as Action<IScreenplay>)(this);
		else if (OnPlayFinish is Action)
			(OnPlayFinish as Action)();
		else if (OnPlayFinish != null)
			OnPlayFinish.DynamicInvoke(new object[] { this });
	}

	protected virtual bool IsValid()
	{
		return data != null;
	}
}
