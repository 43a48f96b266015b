using System.Collections.Generic;

namespace fortress.Models.Jewel
{
	/// <summary>
	/// 宝石仓库专用Model定义类。应该仅Model调用
	/// </summary>
	public interface IJewelContainerModel
	{
		/// <summary>
		/// 获取整仓库的宝石列表
		/// </summary>
		IEnumerable<JewelUserData> GetJewelUserDataList();

		/// <summary>
		/// 订阅此Model的变更
		/// </summary>
		void RegisterObserver(IJewelContainerModelObserver observer);

		/// <summary>
		/// 取消对此Model的订阅
		/// </summary>
		void RemoveObserver(IJewelContainerModelObserver observer);

		/// <summary>
		/// 往仓库里添加一个宝石
		/// </summary>
		JewelUserData AddJewel(int jewelId, int count);

		/// <summary>
		/// 销毁一个已使用过的宝石 
		/// </summary>
		bool DestoryJewel(int jewelId, int count);
	}
}
