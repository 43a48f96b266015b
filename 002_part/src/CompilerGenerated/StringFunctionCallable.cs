using System;

namespace CompilerGenerated
{
	/// <summary>
	/// (string) returning string: the text typed into an input, answered with the text it keeps.
	/// </summary>
	public class StringFunctionCallable : Callable
	{
		public StringFunctionCallable(Func<string, string> handler) : base(handler) {}

		public static implicit operator Func<string, string>(StringFunctionCallable callable)
		{
			return (Func<string, string>)callable.handler;
		}
	}
}
