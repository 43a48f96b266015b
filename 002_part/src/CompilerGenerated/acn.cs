using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (Array): a list of results.
	/// </summary>
	public class acn : Callable
	{
		public acn(Action<UnityScript.Lang.Array> handler) : base(handler) {}

		public static implicit operator acn(Action<UnityScript.Lang.Array> handler)
		{
			return new acn(handler);
		}
	}
}
