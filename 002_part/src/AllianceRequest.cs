using System;
using System.Text;

/// <summary>
/// An alliance member's request for help, as shown in alliance chat: Type 1 asks for resources
/// (Res holds the amounts by slot: 0 gold, 1 to 4 resource1 to resource4, 7 resource7), any other
/// type for reinforcing troops; city is the city that asks.
/// </summary>
[Serializable]
public class AllianceRequest
{
	public long[] Res;

	public int Type;

	public CityInfo city;

	/// <summary>
	/// The total of all slots; 0 without resources.
	/// </summary>
	public virtual long Sum()
	{
		long sum = 0;
		if (Res != null)
		{
			for (int i = 0; i < Res.Length; i++)
				sum += Res[i];
		}
		return sum;
	}

	/// <summary>
	/// The amounts of all slots joined by commas ("1000,0,500,0,0,0,0,20,0"); empty without
	/// resources.
	/// </summary>
	public virtual string ResValues()
	{
		if (Res == null)
			return string.Empty;
		return string.Join(",", Array.ConvertAll(Res, v => v.ToString()));
	}

	/// <summary>
	/// The chat line: the city and its coordinates, then for a resource request each amount asked
	/// with its resource name ("Camelot (120,45): Gold 1,000, Food 500").
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		if (city != null)
			sb.Append(city.Name).Append(" (").Append(city.X).Append(",").Append(city.Y).Append(")");
		if (Type == 1 && Res != null)
		{
			string sep = ": ";
			for (int i = 0; i < Res.Length; i++)
			{
				if (Res[i] <= 0)
					continue;
				sb.Append(sep).Append(fortress.Data.getArString("ResourceName." + fortress.Global.ap + i)).Append(" ").Append(fortress.Global.NumFormat(Res[i]));
				sep = ", ";
			}
		}
		return sb.ToString();
	}
}
