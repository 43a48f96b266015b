using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (SlideGesture, object): a slide's press, moves and end. SlideGesture is built once these
	/// types stand, so the handler is taken as any delegate.
	/// </summary>
	public class SlideGestureCallable : Callable
	{
		public SlideGestureCallable(Delegate handler) : base(handler) {}
	}
}
