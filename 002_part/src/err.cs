using System;

/// <summary>
/// (errorMsg, errorCode): a request that failed.
/// </summary>
public class err : CompilerGenerated.Callable
{
	public err(Action<string, string> handler) : base(handler) {}

	public static implicit operator Action<string, string>(err callable)
	{
		return (Action<string, string>)callable.handler;
	}
}
