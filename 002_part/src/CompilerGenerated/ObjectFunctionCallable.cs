using System;

namespace CompilerGenerated
{
	/// <summary>
	/// () returning object: a function run at a restart of the game.
	/// </summary>
	public class ObjectFunctionCallable : Callable
	{
		public ObjectFunctionCallable(Func<object> handler) : base(handler) {}
	}
}
