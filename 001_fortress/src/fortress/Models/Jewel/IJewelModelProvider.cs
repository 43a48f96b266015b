using fortress.Models.Gear;

namespace fortress.Models.Jewel
{
	/// <summary>
	/// 宝石系统Model的提供者接口。方便跨模块访问
	/// </summary>
	public interface IJewelModelProvider
	{
		/// <summary>
		/// 获取宝石仓库Model
		/// </summary>
		IJewelContainerModel GetJewelContainerModel();

		/// <summary>
		/// 获取宝石镶嵌Model
		/// </summary>
		IJewelSocketModel GetJewelSocketModel();

		/// <summary>
		/// 获取宝石升级Model
		/// </summary>
		IJewelCombineModel GetJewelCombineModel();

		/// <summary>
		/// 宝物数据模型
		/// </summary>
		IGearViewObjectModel GetGearViewObjectModel();
	}
}
