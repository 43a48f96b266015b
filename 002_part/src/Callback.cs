using System;

/// <summary>
/// A script callable held in a local before it is handed on as an ICallable or a click handler;
/// made by a cast of the method or anonymous method it wraps ((Callback)onClick).
/// </summary>
public class Callback : CompilerGenerated.Callable
{
	public Callback(Delegate handler) : base(handler) {}

	public static implicit operator Callback(Action handler)
	{
		return new Callback(handler);
	}

	public static implicit operator Callback(Action<object> handler)
	{
		return new Callback(handler);
	}

	public static implicit operator Callback(Action<UnityScript.Lang.Array, int, int, int> handler)
	{
		return new Callback(handler);
	}

	public static implicit operator MulticastDelegate(Callback callable)
	{
		return (MulticastDelegate)callable.handler;
	}
}
