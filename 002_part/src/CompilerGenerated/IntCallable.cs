using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (int): the new selected index of a tool bar.
	/// </summary>
	public class IntCallable : Callable
	{
		public IntCallable(Action<int> handler) : base(handler) {}

		public static implicit operator Action<int>(IntCallable callable)
		{
			return (Action<int>)callable.handler;
		}
	}
}
