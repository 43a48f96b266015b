/// <summary>
/// 联盟数据
/// </summary>
public class AllianceInfo
{
	
	public int iId; // 联盟Id
	public string sAllianceName; // 联盟名
	
	public long iMight; // 联盟强大度
	/// <summary>
	/// Id and might start at 0 and the name at null.
	/// </summary>
	public AllianceInfo ()
	{
		
		
	}
	
}
