using System;

/// <summary>
/// A button element of a tutorial step: its click sends its clickParam (the step data's "action")
/// to the step view. It has the blue button look unless the step data gives its own backgrounds.
/// </summary>
[Serializable]
public class FTEActionButton : SimpleButton
{
	public FTEActionButton()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		EnableBlueButton(true);
	}
}
