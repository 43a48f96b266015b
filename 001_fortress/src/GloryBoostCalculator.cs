/*
 * Sums the glory boosts (50, 100 and an event percentage) whose end times are still after the
 * given time, and finds the soonest such end. Example: now 100, time_50 200, time_100 150 gives
 * total 150 and expiry 150; with none active, expiry is 0.
 */
using System;

public class GloryBoostCalculator
{
	public long time_50;
	public long time_100;
	public long time_event;
	public int percent_event;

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
		if (time_event > NowTime)
		{
			total += percent_event;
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
		if (time_event > NowTime)
		{
			expire = expire > 0 ? Math.Min(time_event, expire) : time_event;
		}
		return expire;
	}
}
