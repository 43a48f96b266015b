/*
 * Wraps an Action as a Boo ICallable. Call ignores its arguments, runs the action and returns
 * null.
 */
using System;

internal sealed class CallableAction : Boo.Lang.ICallable
{
	private readonly Action action;

	public CallableAction(Action action)
	{
		this.action = action;
	}

	public object Call(object[] args)
	{
		action();
		return null;
	}
}
