using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (): a handler without arguments.
	/// </summary>
	public class VoidCallable : Callable
	{
		public VoidCallable(Action handler) : base(handler) {}
	}
}
