using System;

namespace CompilerGenerated
{
	/// <summary>
	/// The script compiler's callable types derive from this: each wraps a handler of one
	/// signature as an ICallable (Call passes its arguments to the handler). They are made with new
	/// (new ObjectCallable(handler)), some also by a cast of a method or lambda ((ObjectCallable)handler), and those
	/// given
	/// to a delegate field or parameter convert to their handler.
	/// </summary>
	public class Callable : DelegateCallable
	{
		protected readonly Delegate handler;

		public Callable(Delegate handler) : base(handler)
		{
			this.handler = handler;
		}
	}
}
