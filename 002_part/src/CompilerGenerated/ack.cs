using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (HashObject): the server's answer to a request.
	/// </summary>
	public class ack : Callable
	{
		public ack(Action<HashObject> handler) : base(handler) {}
	}
}
