using System;
using System.Collections.Generic;

namespace fortress.WorldBoss.VO
{
	/// <summary>
	/// One leaderboard entry. The rank decides row order and the value passed on click.
	/// </summary>
	public class  RankInfoData
	{
		// 玩家名 
		public  String playerName;
		// 跨世界排行榜有意义（积分），国服为0  
		public  Int64 score;
		// 排名 
		public  int rank;
		// 奖励 
		public  List<RankRewardData> itemRewards;
		// 荣誉 （跨世界有意义，国服为0 
		public  int gloryRewards;
		// 区服（国服为空）  
		public  String serverName;
	}
}
