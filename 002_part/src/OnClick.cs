using System;

/// <summary>
/// (): a handler with no argument as a script callable, such as the OK function a confirm page is
/// given.
/// </summary>
public class OnClick : CompilerGenerated.Callable
{
	public OnClick(Action handler) : base(handler) {}

	public static implicit operator Action(OnClick callable)
	{
		return (Action)callable.handler;
	}
}
