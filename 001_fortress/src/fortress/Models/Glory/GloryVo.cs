/*
 * Holds one user's glory ranking entry: rank, glory total, race, alliance, badge and buff.
 */
namespace fortress.Models.Glory
{
	public class GloryVo
	{
		public int userId;
		public int rank;
		public long glory;
		public int raceId;
		public string userName;
		public int allianceId;
		public string allianceName;
		public string badgeName;
		public string gloryBuffValue;
		public int gloryBuffType;
	}
}
