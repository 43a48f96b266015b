namespace fortress.Models.Jewel
{
	/// <summary>
	/// Listener for changes to jewel sockets.
	/// </summary>
	public interface IJewelSocketModelObserver
	{
		/// <summary>
		/// 镶嵌的新的宝石信息，数据已更改！
		/// </summary>
		/// <param name="gearId"></param>
		/// <param name="socketInfo"></param>
		void OnGearSocketInfoChanged(int gearId, int[] socketInfo);

		/// <summary>
		/// 取消卸载DEBUG
		/// </summary>
		/// <param name="sockedId"></param>
		void OnRemoveCanceled(int sockedId);

		/// <summary>
		/// 取消解锁DEBUG
		/// </summary>
		/// <param name="sockedId"></param>
		void OnUnlockCanceled(int sockedId);

		/// <summary>
		/// 取消镶嵌DEBUG
		/// </summary>
		/// <param name="sockedId"></param>
		void OnEmbedCanceled(int sockedId);

		/// <summary>
		/// 宝石Count更新，有宝石变更的情况sample:镶嵌宝石
		/// </summary>
		/// <param name="itemId"> 只有宝石，没有钻头</param>
		/// <param name="currentCount"></param>
		void OnConsumerCountUpdate(int itemId, int currentCount);

		/// <summary>
		/// 秘银变动消息，目前没有秘银变动的入口
		/// </summary>
		/// <param name="currentCount"></param>
		void OnMithrilCountUpdate(long currentCount);
	}
}
