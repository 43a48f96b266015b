using System;

/// <summary>
/// (ToggleButton, bool): a city toggle turned on or off.
/// </summary>
public class AEA : CompilerGenerated.Callable
{
	public AEA(Action<ToggleButton, bool> handler) : base(handler) {}
}
