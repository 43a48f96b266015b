using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (GestureReceiver): the receiver that became active. GestureReceiver is built with
	/// ITouchable, so the handler is taken as any delegate.
	/// </summary>
	public class GestureReceiverCallable : Callable
	{
		public GestureReceiverCallable(Delegate handler) : base(handler) {}
	}
}
