using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (errorMsg, errorCode): a request that failed.
	/// </summary>
	public class acj : Callable
	{
		public acj(Action<string, string> handler) : base(handler) {}
	}
}
