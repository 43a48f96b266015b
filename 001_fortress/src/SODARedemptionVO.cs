/// <summary>
/// Plain data holder for a success flag and transaction id, both strings.
/// </summary>
public class SODARedemptionVO
{
	public SODARedemptionVO()
	{
	}

	//"success":"true","message":"","transactionId":"2ddbbd78-e753-4c1f-986e-df19ec1ae70d"
	public string success;
	public string transactionId;
}
