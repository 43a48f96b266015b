using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (errorMsg, errorCode): a request that failed.
	/// </summary>
	public class ErrorCallable : Callable
	{
		public ErrorCallable(Action<string, string> handler) : base(handler) {}
	}
}
