/*
 * Static helpers that turn a spend-and-get reward into display strings, namely a localized name,
 * title, description or icon name. They also format fractions as percentages with one decimal
 * place using the invariant culture. Every reward helper returns an empty string for a null
 * reward.
 */
using System.Globalization;
using UnityEngine;
using fortress.eventCenter;
using fortress;

public static class SpendNGetHelper
{
	public static string GetRewardName(SpendNGetReward reward)
	{
		if(reward == null)
			return string.Empty;
		return Data.getArString("itemName.i" + reward.itemId);
	}
	
	public static string GetRewardTitle(SpendNGetReward reward)
	{
		if (reward == null)
			return string.Empty;
		// Titles are numbered from 1, for example rewardIndex 0 gives the localized "spend reward"
		// text followed by " 1".
		var result = Data.getArString("EventCenter.SpendReward") + " " + (reward.rewardIndex + 1);
		return result;
	}

	public static string GetRewardDesc(SpendNGetReward reward)
	{
		if(reward == null)
			return string.Empty;
		var name = Data.getArString("itemDesc.i" + reward.itemId);
		return name;
	}
	
	public static string GetRewardIconName(SpendNGetReward reward)
	{
		if (reward == null)
			return string.Empty;
		return MyItems.GetItemTileName(reward.itemId);
	}
	
	public static string FormatPercent(float value)
	{
		var str = value.ToString("P1", CultureInfo.InvariantCulture);
		return str;
	}

	/// <summary>
	/// Flooring to thousandths first stops P1 from rounding up. For example, 0.12369 with P1 alone
	/// would show 12.4; here it becomes 0.123 and shows 12.3. This also keeps 0.9996 from
	/// displaying as 100.0.
	/// </summary>
	public static string FormatPercentAndTrimLowDecimal(float value)
	{
		var temp = value * 1000;
		temp = Mathf.Floor(temp);
		temp /= 1000;
		var str = temp.ToString("P1", CultureInfo.InvariantCulture);
		return str;
	}
}
