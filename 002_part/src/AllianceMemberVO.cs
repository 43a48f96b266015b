using System;

/// <summary>
/// A member of the player's alliance as the member lists show it, or a player asking to join
/// (the pending list): positionType is the officer type (1 chancellor ... 6 member), selected the
/// row's tick in the pending and leaders lists.
/// </summary>
[Serializable]
public class AllianceMemberVO
{
	public int userId;
	public string name;
	public long might;
	public int cities;
	public int race;
	public int positionType;
	public string lastLogin;
	public bool selected;
}
