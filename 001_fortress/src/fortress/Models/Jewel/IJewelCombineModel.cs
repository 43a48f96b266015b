namespace fortress.Models.Jewel
{
	/// <summary>
	/// Jewel合成器Model
	/// </summary>
	public interface IJewelCombineModel
	{

		/// <summary>
		/// 绑定一个Jewel列表（用于获取要合成的Jewel列表）
		/// </summary>
		void RegisterContainerModel(IJewelContainerModel provider);

		/// <summary>
		/// 卸载绑定的Jewel列表
		/// </summary>
		void UnRegisterContainerModel(IJewelContainerModel provider);

		/// <summary>
		/// 发起了合成Jewel的消息
		/// </summary>
		void OnJewelCombine(JewelData data,int count);


		/// <summary>
		/// 订阅Combine事件
		/// </summary>
		void RegisterObserver(IJewelCombineModelObserver observer);

		/// <summary>
		/// 取消订阅事件
		/// </summary>
		void RemoveObserver(IJewelCombineModelObserver observer);
	}

	/// <summary>
	/// Jewel合成器调用接口
	/// </summary>
	public interface IJewelCombineModelObserver
	{
		/// <summary>
		/// 有Jewel被合成时
		/// </summary>
		void OnJewelCombineSucceed(JewelData sourceJewelData,int count);


		/// <summary>
		/// Jewel合成失败
		/// </summary>
		void OnJewelCombineFailed(JewelData sourceJewelData,int count);
	}

}
