using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (GestureReceiver): the receiver that became active. GestureReceiver is built with
	/// ITouchable, so the handler is taken as any delegate.
	/// </summary>
	public class agg : Callable
	{
		public agg(Delegate handler) : base(handler) {}
	}
}
