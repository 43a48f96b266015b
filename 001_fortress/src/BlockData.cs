/// <summary>
/// 大世界地块数据
/// </summary>
public class BlockData
{
	
	public int iBlockId; // 地块ID
	public string sBlockName; // 地块名
	
	public int iType; // 地块类型
	public int iLevel; // 等级，采集资源地块的等级
	
	public int iUserId; // 玩家ID
	public int iAlliancId; // 联盟ID
	
	/// <summary>
	/// Ids start at 0 and the name at null until the caller fills them.
	/// </summary>
	public BlockData (){
		
		
	}
	
}
