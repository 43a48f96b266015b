using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (NavigatorController): a navigator's pushed or popped function. NavigatorController comes
	/// with the menu classes, so the handler is taken as any delegate.
	/// </summary>
	public class NavigatorControllerCallable : Callable
	{
		public NavigatorControllerCallable(Delegate handler) : base(handler) {}

		public static implicit operator Action<NavigatorController>(NavigatorControllerCallable callable)
		{
			return nc => callable.Call(new object[] { nc });
		}
	}
}
