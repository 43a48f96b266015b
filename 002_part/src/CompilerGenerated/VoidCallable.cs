/*
 * Wraps an Action in a Callable and converts implicitly both ways; converting back casts the
 * stored handler to Action.
 */
using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (): a handler without arguments.
	/// </summary>
	public class VoidCallable : Callable
	{
		public VoidCallable(Action handler) : base(handler) {}

		public static implicit operator VoidCallable(Action handler)
		{
			return new VoidCallable(handler);
		}

		public static implicit operator Action(VoidCallable callable)
		{
			return (Action)callable.handler;
		}
	}
}
