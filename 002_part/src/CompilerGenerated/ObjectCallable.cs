using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (object): a click handler, given the clicked control's param.
	/// </summary>
	public class ObjectCallable : Callable
	{
		public ObjectCallable(Action<object> handler) : base(handler) {}

		public static implicit operator ObjectCallable(Action<object> handler)
		{
			return new ObjectCallable(handler);
		}

		public static implicit operator Action<object>(ObjectCallable callable)
		{
			return (Action<object>)callable.handler;
		}
	}
}
