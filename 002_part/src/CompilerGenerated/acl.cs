using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (object): a click handler, given the clicked control's param.
	/// </summary>
	public class acl : Callable
	{
		public acl(Action<object> handler) : base(handler) {}

		public static implicit operator acl(Action<object> handler)
		{
			return new acl(handler);
		}

		public static implicit operator Action<object>(acl callable)
		{
			return (Action<object>)callable.handler;
		}
	}
}
