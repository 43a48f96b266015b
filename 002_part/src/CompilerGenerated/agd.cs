using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (SlideGesture, object): a slide's press, moves and end. SlideGesture is built once these
	/// types stand, so the handler is taken as any delegate.
	/// </summary>
	public class agd : Callable
	{
		public agd(Delegate handler) : base(handler) {}
	}
}
