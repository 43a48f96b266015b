using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (ITouchable): the touchable that became active. ITouchable comes with the menu classes, so
	/// the handler is taken as any delegate.
	/// </summary>
	public class agf : Callable
	{
		public agf(Delegate handler) : base(handler) {}

		public static implicit operator MulticastDelegate(agf callable)
		{
			return (MulticastDelegate)callable.handler;
		}
	}
}
