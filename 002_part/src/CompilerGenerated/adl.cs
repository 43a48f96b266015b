using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (int): the new selected index of a tool bar.
	/// </summary>
	public class adl : Callable
	{
		public adl(Action<int> handler) : base(handler) {}

		public static implicit operator Action<int>(adl callable)
		{
			return (Action<int>)callable.handler;
		}
	}
}
