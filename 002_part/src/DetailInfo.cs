using System;

/// <summary>
/// What a map tile's info popup shows of the tile, its city, owner and alliance (the popup's
/// ITileInfoPopUp.DetailInfo). owner tells how the tile's city stands to the player: one of the
/// player's cities (OWNER_OWN_CUR the current one, OWNER_OWN_OTHER another; both at least 0), a city
/// of the player's alliance, of a friendly alliance, or anyone else's.
/// </summary>
[Serializable]
public class DetailInfo
{
	public const int OWNER_OWN_CUR = 0;
	public const int OWNER_OWN_OTHER = 1;
	public const int OWNER_SAME_ALLIANCE = 2;
	public const int OWNER_FRIENDLY_ALLIANCE = 3;
	public const int OWNER_STRANGER = 4;

	public string tileUserId;
	public string tileLevel;
	public string x;
	public string y;
	public string province;
	public int tileCityId;
	public int owner;
	public string userName;
	public string userLevel;
	public int userRace;
	public string might;
	public int allianceId;
	public string allianceName;
	public string allianceDip;
	public string glory;
	public string allianceGlory;
	public string gloryBadge;
	public string gloryBadge2;
	public string gloryBadge3;
	public string desc;

	public DetailInfo()
	{
		reset();
	}

	/// <summary>
	/// Empties every figure before the popup reads the next tile: a tile nobody holds shows no
	/// owner, might or alliance.
	/// </summary>
	public virtual void reset()
	{
		tileUserId = string.Empty;
		tileLevel = string.Empty;
		x = string.Empty;
		y = string.Empty;
		province = string.Empty;
		tileCityId = 0;
		owner = OWNER_STRANGER;
		userName = string.Empty;
		userLevel = string.Empty;
		userRace = 0;
		might = string.Empty;
		allianceId = 0;
		allianceName = string.Empty;
		allianceDip = string.Empty;
		glory = string.Empty;
		allianceGlory = string.Empty;
		gloryBadge = string.Empty;
		gloryBadge2 = string.Empty;
		gloryBadge3 = string.Empty;
		desc = string.Empty;
	}
}
