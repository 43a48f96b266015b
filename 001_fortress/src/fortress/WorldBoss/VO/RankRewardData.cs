/*
 * Pairs a reward item id with the amount given for a rank.
 */
namespace fortress.WorldBoss.VO
{
	public class RankRewardData
	{
		// 奖励ID 
		public int itemId;
		// 奖励数量 
		public int  itemCount;
	}
}
