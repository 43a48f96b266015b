using System;

namespace CompilerGenerated
{
	/// <summary>
	/// () returning object: a function run at a restart of the game.
	/// </summary>
	public class acr : Callable
	{
		public acr(Func<object> handler) : base(handler) {}
	}
}
