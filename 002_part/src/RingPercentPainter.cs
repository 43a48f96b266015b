using System;

/// <summary>
/// Paints a percentage as a ring. ArmPanel keeps a field of this type beside its
/// TwoPercentPainter; nothing calls a member of it.
/// </summary>
[Serializable]
public class RingPercentPainter
{
}
