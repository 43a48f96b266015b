using System;

/// <summary>
/// The glory an event prize gives, listed among the prize items.
/// </summary>
[Serializable]
public class GloryEventReward
{
	public int gloryCount;
}
