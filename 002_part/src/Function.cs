using System;

/// <summary>
/// The script language's Function type: any callable, called through ICallable.Call. Made by a cast
/// of the method or anonymous method it wraps ((Function)delegate(HashObject result) {...}).
/// </summary>
public class Function : CompilerGenerated.Callable
{
	public Function(Delegate handler) : base(handler) {}

	public static implicit operator Function(Action<HashObject> handler)
	{
		return new Function(handler);
	}
}
