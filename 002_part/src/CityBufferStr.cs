using System;

/// <summary>
/// One god buff of a city as GodBuffData.getBufferList reads it: its type, level, percent and
/// whether a level-up waits.
/// </summary>
[Serializable]
public class CityBufferStr
{
	public GodBuffType bufferType;
	public int bufferLevel;
	public int bufferPer;
	public bool bBufferd;
}
