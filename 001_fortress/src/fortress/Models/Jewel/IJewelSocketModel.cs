namespace fortress.Models.Jewel
{
	/// <summary>
	/// 宝物挖宝Model
	/// </summary>
	public interface IJewelSocketModel
	{
		/// <summary>
		/// 绑定到式样仓库
		/// </summary>
		/// <param name="container"></param>
		void RegisterContainerModel(IJewelContainerModel container);

		/// <summary>
		/// 解除绑定式样仓库
		/// </summary>
		/// <param name="container"></param>
		void UnRegisterContainerModel(IJewelContainerModel container);

		/// <summary>
		/// 获取装备的宝石式样图,若装备未解锁则返回空
		/// </summary>
		/// <param name="gearId"></param>
		/// <returns></returns>
		int[] GetJewelSockets(int gearId);

		/// <summary>
		/// 镶嵌一个宝石到插座里
		/// </summary>
		/// <param name="gearId"></param>
		/// <param name="socketIndex">插座序号</param>
		/// <param name="jewelId"></param>
		void EmbedJewelInSocket(int gearId, int socketIndex, int jewelId);

		/// <summary>
		/// 从插座里取出宝石
		/// </summary>
		void RemoveJewelFromSocket(int gearId, int socketIndex, bool useMithril);

		/// <summary>
		/// 开启一个空的插座
		/// </summary>
		void UnlockJewelSocket(int gearId, int socketIndex, bool useMithril);

		/// <summary>
		/// 获取解锁一个式样插槽要花费得的宝石数量
		/// </summary>
		int GetUnlockConsumerExpense(int socketIndex);

		/// <summary>
		/// 获取解锁一个式样插槽要花费得的秘银数量
		/// </summary>
		int GetUnlockMithrilExpense(int socketIndex);

		/// <summary>
		/// 删除一件装备插槽
		/// </summary>
		void RemoveGearSocket(int gearId);

		/// <summary>
		/// 订阅回调
		/// </summary>
		void RegisterObserver(IJewelSocketModelObserver observer);

		/// <summary>
		/// 取消回调
		/// </summary>
		void RemoveObserver(IJewelSocketModelObserver observer);

		/// <summary>
		/// 请求玩家拥有的宝石数量
		/// </summary>
		int GetPlayerRuneCount();

		/// <summary>
		/// 请求玩家拥有的钻头数量
		/// </summary>
		int GetPlayerDrillCount();

		/// <summary>
		/// 请求玩家拥有的秘银数量
		/// </summary>
		long GetPlayerMithrilCount();

	}
}
