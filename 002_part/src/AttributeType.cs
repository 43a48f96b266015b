using System;

/// <summary>
/// Troop attribute columns of the troop table; 4 is the upkeep of one troop.
/// </summary>
[Serializable]
public enum AttributeType
{
	Troops = 4
}
