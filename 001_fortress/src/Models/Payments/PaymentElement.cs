/*
 * Holds the fields of one purchasable payment entry and derives a numeric BI code from its product
 * id and category. The category is checked first: category -2 always gives 71, whatever the
 * product id.
 */
namespace Models.Payments
{
	public class PaymentElement
	{
		/// <summary>
		/// Compares itunesProductId with each known product string using C# string equality, which
		/// compares contents. The first match wins, and an unmatched or null id gives 0. Example:
		/// tier20s gives 23.
		/// </summary>
		public int BI {
			get
			{
				int biValue = 0;
				if (-2 != category)
				{
					if ("com.privetor.fortress.tier5" == this.itunesProductId)
					{
						biValue = 11;
					}
					else if ("com.privetor.fortress.tier10" == this.itunesProductId)
					{
						biValue = 12;
					}
					else if ("com.privetor.fortress.tier20" == this.itunesProductId)
					{
						biValue = 13;
					}
					else if ("com.privetor.fortress.tier30" == this.itunesProductId)
					{
						biValue = 14;
					}
					else if ("com.privetor.fortress.tier50" == this.itunesProductId)
					{
						biValue = 15;
					}
					else if ("com.privetor.fortress.tier60" == this.itunesProductId)
					{
						biValue = 16;
					}
					else if ("com.privetor.fortress.tier75" == this.itunesProductId)
					{
						biValue = 17;
					}
					else if ("com.privetor.fortress.tier5s" == this.itunesProductId)
					{
						biValue = 21;
					}
					else if ("com.privetor.fortress.tier10s" == this.itunesProductId)
					{
						biValue = 22;
					}
					else if ("com.privetor.fortress.tier20s" == this.itunesProductId)
					{
						biValue = 23;
					}
					else if ("com.privetor.fortress.tier30s" == this.itunesProductId)
					{
						biValue = 24;
					}
					else if ("com.privetor.fortress.tier50s" == this.itunesProductId)
					{
						biValue = 25;
					}
					else if ("com.privetor.fortress.tier60s" == this.itunesProductId)
					{
						biValue = 26;
					}
					else if ("com.privetor.fortress.tier1t" == this.itunesProductId || "com.privetor.fortress.protectionExtensionT1" == this.itunesProductId)
					{
						biValue = 41;
					}
					else if ("com.privetor.fortress.tier2t" == this.itunesProductId || "com.privetor.fortress.protectionExtensionT2" == this.itunesProductId)
					{
						biValue = 51;
					}
					else if ("com.privetor.fortress.tier3t" == this.itunesProductId || "com.privetor.fortress.protectionExtensionT3" == this.itunesProductId)
					{
						biValue = 61;
					}
				}
				else
				{
					biValue = 71;
				}
				return biValue;
			}
		}
		
		public static int NO_BONUS = -1;

		/// <summary>
		/// Four sale-type codes, numbered 0 to 3.
		/// </summary>
		public const int ST_COMMON   = 0;
		public const int ST_POPULAR  = 1;
		public const int ST_VALUABLE = 2;
		public const int ST_LIMIT    = 3;

		public int	payoutId;
		public int	cents;
		public int	currency;
		public string currencyCode;
		public string description;
		public string itunesProductId;
		public int	saleType;
		public string bonusName;
		public string bonusDescription;
		public int	chestId;
		/// <summary>
		/// Independent of the BI property, which never reads or writes this field.
		/// </summary>
		public int	bi;
		public string price;
		public string icon;
		/// <summary>
		/// Compared with -2 in BI, where that value selects code 71.
		/// </summary>
		public int	category;
	}
}
