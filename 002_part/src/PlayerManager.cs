using System;

[Serializable]
public class PlayerManager
{
	/// <summary>
	/// The campaign's difficulty, as PVEManager numbers its campaign types.
	/// </summary>
	public enum TypeDifficult
	{
		NORMAL = 0,
		ELITE = 1
	}
}
