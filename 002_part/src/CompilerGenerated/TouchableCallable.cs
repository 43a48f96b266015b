using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (ITouchable): the touchable that became active. ITouchable comes with the menu classes, so
	/// the handler is taken as any delegate.
	/// </summary>
	public class TouchableCallable : Callable
	{
		public TouchableCallable(Delegate handler) : base(handler) {}

		public static implicit operator MulticastDelegate(TouchableCallable callable)
		{
			return (MulticastDelegate)callable.handler;
		}
	}
}
