using System;

/// <summary>
/// The city orders (a city's place in the player's list) that have buildings or ground of their
/// own.
/// </summary>
[Serializable]
public class City_Type
{
	public enum Pos
	{
		//the first city
		CapitalPos = 1,
		//the last of the regular cities
		MageCityPos = 4,
		LakeTown = 99
	}
}
