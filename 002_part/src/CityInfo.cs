using System;

/// <summary>
/// A city as a request or a city chooser names it: its id, name, tile and order (Type; 99 is the
/// lake town), and whether the chooser has it selected.
/// </summary>
[Serializable]
public class CityInfo
{
	public int Id;
	public string Name;
	public int X;
	public int Y;
	public int Type;
	public bool Selected;
}
