using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (): a handler without arguments.
	/// </summary>
	public class acm : Callable
	{
		public acm(Action handler) : base(handler) {}

		public static implicit operator acm(Action handler)
		{
			return new acm(handler);
		}

		public static implicit operator Action(acm callable)
		{
			return (Action)callable.handler;
		}
	}
}
