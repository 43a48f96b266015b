using System;
using fortress;

/// <summary>
/// A player's profile as the alliance's user profile and the mail's sender link read it
/// (Alliance.reqGetUserGeneralInfo): rawData holds the server's answer as it came (userId, name,
/// might, title, race, allianceId, allianceName ...). officerType is the player's rank in the
/// alliance (1 chancellor ... 6 member); oldOfficerType the rank it had before the last change
/// made on this screen.
/// </summary>
[Serializable]
public class GeneralUserInfoVO
{
	public HashObject rawData;
	public int userId;
	public string name;
	public int cities;
	public long might;
	public string allianceName;
	public int officerType;
	public int oldOfficerType;
	public int positionType;
	public string positionStr;
	public string gloryValue;

	public GeneralUserInfoVO(HashObject data)
	{
		rawData = data;
		userId = Global.INT32(data["userId"]);
		name = Global.GetString(data["name"]);
		cities = Global.INT32(data["cities"]);
		might = Global.INT64(data["might"]);
		allianceName = Global.GetString(data["allianceName"]);
		gloryValue = data["glory"] == null ? "-1" : Global.GetString(data["glory"]);
		officerType = Global.INT32(data["officerType"]);
		oldOfficerType = officerType;
		positionType = officerType;
		positionStr = Alliance.OfficerTitle(officerType);
	}

	/// <summary>After a promotion or demotion: the rank it had becomes oldOfficerType.</summary>
	public virtual void changeOfficeType(int newType)
	{
		oldOfficerType = officerType;
		officerType = newType;
		positionType = newType;
		positionStr = Alliance.OfficerTitle(newType);
	}
}
