namespace Models.Payments
{
	/// <summary>
	/// Kinds of PaymentElement.currency, which otherwise holds the gems a pack gives.
	/// </summary>
	public class CurrencyType
	{
		public const int CASH = 0;
	}
}
