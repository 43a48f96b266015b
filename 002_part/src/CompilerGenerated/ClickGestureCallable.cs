using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (ClickGesture): a click or a double click.
	/// </summary>
	public class ClickGestureCallable : Callable
	{
		public ClickGestureCallable(Action<ClickGesture> handler) : base(handler) {}
	}
}
