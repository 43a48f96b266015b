using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (Array): a list of results.
	/// </summary>
	public class ArrayCallable : Callable
	{
		public ArrayCallable(Action<UnityScript.Lang.Array> handler) : base(handler) {}

		public static implicit operator ArrayCallable(Action<UnityScript.Lang.Array> handler)
		{
			return new ArrayCallable(handler);
		}
	}
}
