/*
 * Builds one alliance ranking row from a server hash that may use short keys (uid, ot, nd, gd) or
 * long ones (userId, userOfficerType, point, realPoint); the short key wins when both exist. A
 * field with neither key keeps its default, so Rank1 and Rank2 can stay null, and Race is never
 * filled here.
 */
using fortress;

public class AllianceRankObj
{
	public AllianceRankObj(HashObject param)
	{
		if (param["uid"] != null)
		{
			Tvuid = Global.INT32(param["uid"]);
		}
		else if (param["userId"] != null)
		{
			Tvuid = Global.INT32(param["userId"]);
		}
		Name = param["name"].Value.ToString();
		if (param["ot"] != null)
		{
			OfficeType = Global.INT32(param["ot"]);
		}
		else if (param["userOfficerType"] != null)
		{
			OfficeType = Global.INT32(param["userOfficerType"]);
		}
	
		Rank = Global.INT32(param["rank"]);
		if (param["nd"] != null)
		{
			Rank1 = param["nd"].Value.ToString();
		}
		else if (param["point"] != null)
		{
			Rank1 = param["point"].Value.ToString();
		}

		if (param["gd"] != null)
		{
			Rank2 = param["gd"].Value.ToString();
		}
		else if (param["realPoint"] != null)
		{
			Rank2 = param["realPoint"].Value.ToString();
		}
	}
	public int Tvuid { get; set; }
	public string Name { get; set; }
	public string Rank1 { get; set; }
	public string Rank2 { get; set; }

	public int OfficeType { get; set; }
	public int Race { get; set; }
	public int Rank { get; set; }
}
