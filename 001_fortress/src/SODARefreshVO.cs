/// <summary>
/// Plain data holder carrying a single player certificate string.
/// </summary>
public class SODARefreshVO
{
	public SODARefreshVO()
	{
	}

	public string playerCertificate;
}
