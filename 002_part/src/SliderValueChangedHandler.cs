using System;

/// <summary>
/// (long): told the new value of a Slider (its valueChangedFunc).
/// </summary>
public class SliderValueChangedHandler : CompilerGenerated.Callable
{
	public SliderValueChangedHandler(Action<long> handler) : base(handler) {}
}
