namespace fortress.Models.Jewel
{
	/// <summary>
	/// 宝石收集器观察者接口
	/// </summary>
	public interface IJewelContainerModelObserver
	{
		/// <summary>
		/// 新增一个宝石的消息
		/// </summary>
		void OnAddJewelUserData(JewelUserData newData);

		/// <summary>
		/// 更新一个宝石数据的消息
		/// </summary>
		void OnUpdateJewelUserData(JewelUserData newData);

		/// <summary>
		/// 损坏一个Jewel的消息
		/// </summary>
		void OnDestoryJewelUserData(int jewelId);
	}
}
