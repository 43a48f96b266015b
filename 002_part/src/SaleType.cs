/// <summary>
/// The sale badge of a payment package (PaymentElement.saleType, the number of the package's
/// "bonus_name"): Sale is the most popular package (PaymentElement.ST_POPULAR), the one the
/// payment menu selects first.
/// </summary>
public enum SaleType
{
	Sale = 1
}
