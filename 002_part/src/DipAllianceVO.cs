using System;
using fortress;

/// <summary>
/// Another alliance as the diplomacy screens show it: status is the relation of the player's
/// alliance to it (1 friendly, 2 hostile, 3 pending: a friendship one side asked for and the other
/// has not given; 0 none), selected the row's tick on the set-diplomacy screen.
/// </summary>
[Serializable]
public class DipAllianceVO
{
	public int allianceId;
	public string name;
	public string host;
	public string founderName;
	public int membersCount;
	public long might;
	public int ranking;
	public int status;
	public bool selected;

	/// <summary>The relation as the player reads it.</summary>
	public virtual string statusStr
	{
		get
		{
			switch (status)
			{
				case 1:
					return Data.getArString("Alliance.relationFriendly");
				case 2:
					return Data.getArString("Alliance.relationHostile");
				case 3:
					return Data.getArString("Alliance.statusPending");
				default:
					return Data.getArString("Alliance.relationNeutral");
			}
		}
	}
}
