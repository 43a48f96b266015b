using System;
using fortress;

/// <summary>
/// A knight as the march menu lists it for choosing who leads: the seed's knight figures and
/// whether it is the chosen one.
/// </summary>
[Serializable]
public class GeneralInfoVO
{
	public int knightId;
	public int cityId;
	public string knightName;
	public int knightLevel;
	public long experience;
	public int knightStatus;
	public int star;
	public bool selected;

	/// <summary>
	/// Takes the figures of a knight of the seed (a HashObject of seed["knights"]["city&lt;id&gt;"]).
	/// </summary>
	public virtual void mergeDataFrom(object data)
	{
		HashObject knight = data as HashObject;
		if (knight == null)
			return;
		knightId = Global.INT32(knight["knightId"]);
		cityId = Global.INT32(knight["cityId"]);
		knightName = knight["knightName"] != null ? Global.GetString(knight["knightName"]) : string.Empty;
		knightLevel = Global.INT32(knight["knightLevel"]);
		experience = Global.INT64(knight["experience"]);
		knightStatus = Global.INT32(knight["knightStatus"]);
		star = Global.INT32(knight["star"]);
	}
}
