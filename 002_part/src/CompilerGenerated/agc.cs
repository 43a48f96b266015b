using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (LongPressGesture, object): a long press, its moves and its release.
	/// </summary>
	public class agc : Callable
	{
		public agc(Action<LongPressGesture, object> handler) : base(handler) {}
	}
}
