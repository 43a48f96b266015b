using System;

/// <summary>
/// (HashObject) -> bool: the server's answer to a request; the handler tells whether it took it.
/// </summary>
public class ReqOk4 : CompilerGenerated.Callable
{
	public ReqOk4(Func<HashObject, bool> handler) : base(handler) {}

	public static implicit operator Func<HashObject, bool>(ReqOk4 callable)
	{
		return (Func<HashObject, bool>)callable.handler;
	}
}
