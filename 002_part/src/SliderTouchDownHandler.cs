using System;

/// <summary>
/// (bool, Slider): told when a Slider is pressed (true) or let go (false) (its touchDownFunc).
/// </summary>
public class SliderTouchDownHandler : CompilerGenerated.Callable
{
	public SliderTouchDownHandler(Action<bool, Slider> handler) : base(handler) {}
}
