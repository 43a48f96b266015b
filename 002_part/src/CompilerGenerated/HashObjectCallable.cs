using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (HashObject): the server's answer to a request.
	/// </summary>
	public class HashObjectCallable : Callable
	{
		public HashObjectCallable(Action<HashObject> handler) : base(handler) {}
	}
}
