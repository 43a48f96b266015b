using System;
using fortress;

/// <summary>
/// An alliance as the alliance screens show it: the player's own (Alliance.myAlliance, with the
/// player's rank in userOfficerType and role) or another one of a list (the alliance list, the
/// glory board; gloryValueFlag marks a glory board row, topIndex a row's place in its list).
/// matchLevel and matchMight are the level and might a player needs to join.
/// </summary>
[Serializable]
public class AllianceVO
{
	public int allianceId;
	public string name = string.Empty;
	public string description = string.Empty;
	public int level;
	public int matchLevel;
	public int matchMight;
	public int membersCount;
	public long might;
	public int ranking;
	public int topIndex;
	public string leaderName = string.Empty;
	public int hostUserId;
	public string hostGenderAndName = string.Empty;
	public int coordX;
	public int coordY;
	public int userOfficerType;
	public string role = string.Empty;
	public long glory;
	public string gloryIcon = string.Empty;
	public string gloryTitle = string.Empty;
	public int gloryBuffType;
	public string gloryBuffValue = string.Empty;
	public bool gloryValueFlag;
	public int allianceBossNum_normal;
	public int allianceBossNum_elite;
	public int allianceBossReward_normal;
	public int allianceBossReward_elite;

	/// <summary>
	/// Takes the fields that a row of the server's alliance lists carries (the glory board names
	/// the alliance "allianceName" and its leader "displayName"); a field the row lacks keeps its
	/// value.
	/// </summary>
	public virtual void mergeDataFromOthers(object data)
	{
		HashObject row = data as HashObject;
		if (row == null)
			return;
		if (row["allianceId"] != null)
			allianceId = Global.INT32(row["allianceId"]);
		if (row["allianceName"] != null)
			name = Global.GetString(row["allianceName"]);
		else if (row["name"] != null)
			name = Global.GetString(row["name"]);
		if (row["description"] != null)
			description = Global.GetString(row["description"]);
		if (row["level"] != null)
			level = Global.INT32(row["level"]);
		if (row["matchLevel"] != null)
			matchLevel = Global.INT32(row["matchLevel"]);
		if (row["matchMight"] != null)
			matchMight = Global.INT32(row["matchMight"]);
		if (row["membersCount"] != null)
			membersCount = Global.INT32(row["membersCount"]);
		if (row["might"] != null)
			might = Global.INT64(row["might"]);
		if (row["ranking"] != null)
			ranking = Global.INT32(row["ranking"]);
		else if (row["rank"] != null)
			ranking = Global.INT32(row["rank"]);
		if (row["leaderName"] != null)
			leaderName = Global.GetString(row["leaderName"]);
		else if (row["displayName"] != null)
			leaderName = Global.GetString(row["displayName"]);
		hostGenderAndName = row["hostGenderAndName"] != null ? Global.GetString(row["hostGenderAndName"]) : leaderName;
		if (row["hostUserId"] != null)
			hostUserId = Global.INT32(row["hostUserId"]);
		if (row["coordX"] != null)
			coordX = Global.INT32(row["coordX"]);
		if (row["coordY"] != null)
			coordY = Global.INT32(row["coordY"]);
		if (row["glory"] != null)
			glory = Global.INT64(row["glory"]);
		if (row["gloryIcon"] != null)
			gloryIcon = Global.GetString(row["gloryIcon"]);
		if (row["gloryTitle"] != null)
			gloryTitle = Global.GetString(row["gloryTitle"]);
		if (row["gloryBuffType"] != null)
			gloryBuffType = Global.INT32(row["gloryBuffType"]);
		if (row["gloryBuffValue"] != null)
			gloryBuffValue = Global.GetString(row["gloryBuffValue"]);
	}

	/// <summary>The player's rank in the alliance, with its title.</summary>
	public virtual void setUserOfficerType(int officerType)
	{
		userOfficerType = officerType;
		role = Alliance.OfficerTitle(officerType);
	}

	/// <summary>The chancellor and the vice chancellor manage the alliance.</summary>
	public virtual bool isAdmin()
	{
		return userOfficerType == 1 || userOfficerType == 2;
	}

	public virtual bool isChairman()
	{
		return userOfficerType == 1;
	}

	public virtual bool isVC()
	{
		return userOfficerType == 2;
	}

	/// <summary>Whether the player has the might and the level the alliance asks of a new member.</summary>
	public virtual bool CanJoin()
	{
		return SELSARENPlayer.CurrentPlayer.Might >= matchMight && SELSARENPlayer.CurrentPlayer.Title >= matchLevel;
	}

	/// <summary>
	/// How the player's alliance stands to the alliance allianceId, as the seed's diplomacies
	/// tell it: the player's own alliance is friendly, and of the lists friendly, hostile and the
	/// two pending ones (asked by either side) a later match wins; no alliance (0) and any other
	/// alliance are neutral. cityId names the tile's city the relation is asked for.
	/// </summary>
	public static string getAllianceDiplomacy(int cityId, int allianceId)
	{
		string diplomacy = Data.getArString("Alliance.relationNeutral");
		HashObject dips = GameMain.instance().getSeed()["allianceDiplomacies"];
		if (allianceId == 0 || dips == null || dips["allianceId"] == null)
			return diplomacy;
		if (allianceId == Global.INT32(dips["allianceId"]))
			return Data.getArString("Alliance.relationFriendly");
		string[] lists = new string[] { "friendly", "hostile", "friendlyToThem", "friendlyToYou" };
		string[] keys = new string[] { "Alliance.relationFriendly", "Alliance.relationHostile", "Alliance.statusPending", "Alliance.statusPending" };
		for (int i = 0; i < lists.Length; i++)
		{
			object[] items = Global.GetObjectValues(dips[lists[i]]);
			if (items == null)
				continue;
			foreach (object item in items)
			{
				if (Global.INT32((item as HashObject)["allianceId"]) == allianceId)
				{
					diplomacy = Data.getArString(keys[i]);
					break;
				}
			}
		}
		return diplomacy;
	}
}
