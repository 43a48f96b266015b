using System;

/// <summary>
/// The tabs of ArmMenu, as its tab control maps them: level up (feeding gear), strengthen, and the
/// jewel embedding tab. The same numbers are the "UIIndex" a caller passes to open ArmMenu on a tab.
/// </summary>
[Serializable]
public enum ArmMenuItemIndex
{
	TabLvUpIndex = 0,
	TabStrengthenIndex = 1,
	TabEmbedIndex = 2
}
