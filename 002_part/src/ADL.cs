using System;
using Boo.Lang;
using Boo.Lang.Runtime;

/// <summary>
/// (int): the new value of a resource bar.
/// </summary>
public class ADL : CompilerGenerated.Callable, ICallable
{
	public ADL(Action<int> handler) : base(handler) {}

	/// <summary>
	/// The bar passes its value as a long, its item as an int: both reach the handler as the int.
	/// </summary>
	object ICallable.Call(object[] args)
	{
		((Action<int>)handler)(RuntimeServices.UnboxInt32(args[0]));
		return null;
	}
}
