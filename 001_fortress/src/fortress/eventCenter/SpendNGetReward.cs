using UnityEngine;

namespace fortress.eventCenter
{
	/// <summary>
	/// 注意：使用该类后在界面销毁后需要使SpendNGetData.enabled为false
	/// </summary>
	public class SpendNGetReward
	{
		/// <summary>
		/// 活动奖励领取需要的总花费，单位：宝石
		/// </summary>
		public int requireGems;

		/// <summary>
		/// 是否显示当前阶段消费的总宝石数量
		/// </summary>
		public bool showGems;

		/// <summary>
		/// 最大值/阶段花费的总宝石数量
		/// </summary>
		public float requirePercent;
		
		public int itemId;

		/// <summary>
		/// 可领取数量
		/// </summary>
		public int claimCount;

		public int rewardIndex;

		/// <summary>
		/// 是否是激活状态，用于处理多个组件共同绑定到一个SpendNGetData时，激活状态统一
		/// </summary>
		public bool enabled = false;

		public SpendNGetData container;

		public SpendNGetReward()
		{
		}

		/// <summary>
		/// The count never drops below zero; calls made at zero are ignored.
		/// </summary>
		public void ReduceClaimCount()
		{
			if (claimCount > 0)
			{
				claimCount--;
			}
		}
	}
}
