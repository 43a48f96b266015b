using System;

/// <summary>
/// One city slot of the player (CityQueue.Cities): a founded city (its id, name and tile) or a
/// slot still to found, with its state, whether it can be founded now (bCreat), when the server
/// opens it, and the flags the city switch shows (flash, under attack, troops hidden).
/// </summary>
[Serializable]
public class City
{
	public int citySequence;
	public int cityId;
	//null for a slot that is not founded yet
	public string cityName;
	public int x;
	public int y;
	public CityState state = CityState.INCOMING;
	//the requirements of the slot are met, so it can be founded
	public bool bCreat;
	//the slot has just become possible to found and asks to be looked at
	public bool flash;
	public bool bAttacked;
	//the city's troops are hidden (its gate is closed)
	public bool isHiding;
	//when the server opens the slot (cityReleaseTime), and whether the server set that time
	public long UnblockedTime;
	public bool isOpenedByServer;
}
