using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (ClickGesture): a click or a double click.
	/// </summary>
	public class age : Callable
	{
		public age(Action<ClickGesture> handler) : base(handler) {}
	}
}
