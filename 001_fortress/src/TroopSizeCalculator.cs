/*
 * Same rules as the glory calculator with fixed 50, 100 and 200 tiers: now 100 with only time_200
 * at 300 gives total 200 and expiry 300.
 */
using System;

public class TroopSizeCalculator
{
	public long time_50;
	public long time_100;
	public long time_200;

	public int GetTotalBoost(long NowTime)
	{
		int total = 0;
		if (time_50 > NowTime)
		{
			total += 50;
		}
		if (time_100 > NowTime)
		{
			total += 100;
		}
		if (time_200 > NowTime)
		{
			total += 200;
		}
		return total;
	}

	public long GetExpireTime(long NowTime)
	{
		long expire = 0;
		if (time_50 > NowTime)
		{
			expire = time_50;
		}
		if (time_100 > NowTime)
		{
			expire = expire > 0 ? Math.Min(time_100, expire) : time_100;
		}
		if (time_200 > NowTime)
		{
			expire = expire > 0 ? Math.Min(time_200, expire) : time_200;
		}
		return expire;
	}
}
