using System;

/// <summary>
/// Indexes into a cost list ("c" of a building, research or troop): 1 to 4 are the resources
/// after the first, 5 the population, 7 the garrison stone and 9 the troop population.
/// </summary>
[Serializable]
public enum ResourceType
{
	Wood = 1,
	Gold = 4,
	Population = 5,
	GarrisonStone = 7,
	TroopPopulation = 9
}
