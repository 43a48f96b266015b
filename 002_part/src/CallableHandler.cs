/*
 * Adapts a parameterless or one-argument Action to Boo's ICallable, passing the first argument or
 * null and returning null.
 */
using System;

internal sealed class CallableHandler : Boo.Lang.ICallable
{
	private readonly Action<object> handler;

	public CallableHandler(Action handler)
	{
		this.handler = delegate(object param) { handler(); };
	}

	public CallableHandler(Action<object> handler)
	{
		this.handler = handler;
	}

	public object Call(object[] args)
	{
		handler(args != null && args.Length > 0 ? args[0] : null);
		return null;
	}
}
