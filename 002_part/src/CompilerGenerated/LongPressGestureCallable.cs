using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (LongPressGesture, object): a long press, its moves and its release.
	/// </summary>
	public class LongPressGestureCallable : Callable
	{
		public LongPressGestureCallable(Action<LongPressGesture, object> handler) : base(handler) {}
	}
}
