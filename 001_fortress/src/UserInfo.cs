/// <summary>
/// 用户信息数据
/// </summary>
public class UserInfo
{
	
	public int iId; // 用户ID
	
	public string sUserName; // 用户名
	public int iLevel; // 用户等级
	public long iMight; // 用户强大度
	
	public int iRaceId; // 用户种族类型
	
	/// <summary>
	/// Fields keep default values, 0 or null, until assigned.
	/// </summary>
	public UserInfo (){
		
		
	}
	
}
