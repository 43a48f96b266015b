/*
 * Holds flat percentages and several boost and debuff expiry timestamps. For a given time, it
 * derives the summed active percentage and the soonest upcoming expiry. An expiry counts as active
 * only while it is strictly greater than the time passed in.
 */
using System;

// 战斗加成
public class CombatBoostCalculator
{
	public long Boost20;
	public long Boost100;
	public long Boost50;
	public long Boost200;
	public int AddBoost;

	// Debuff
	// 减攻讨debuff
	public int attackDebuff;
	// 减防讨debuff
	public int defenseDebuff;
    //50%攻击degbuff失效时间，秒
	public long AtkDebuff50;
    //100%攻击degbuff失效时间，秒
    public long AtkDebuff100;
    //200%攻击degbuff失效时间，秒
    public long AtkDebuff200;
    //50%防御degbuff失效时间，秒
    public long DefDebuff50;
    //100%防御degbuff失效时间，秒
    public long DefDebuff100;
    //200%防御degbuff失效时间，秒
    public long DefDebuff200;
	//士气高涨失效时间，秒
	public long moraleUpExpire;
	//士气高涨攻防加成百分比
	public float moraleUpPercent;

	/// <summary>
	/// Starts from attackDebuff and adds 50, 100 or 200 for each active timed debuff. For example,
	/// attackDebuff 10 with only the 100 debuff active gives 110.
	/// </summary>
	public float GetAttackDebuff(long NowTime)
	{

		float val = this.attackDebuff;
        if (AtkDebuff50 > NowTime)
		{
			val += 50f;
		}
        if (AtkDebuff100 > NowTime)
        {
            val += 100f;
        }
        if (AtkDebuff200 > NowTime)
        {
            val += 200f;
        }
		return val;
	}

	public float GetDefenseDebuff(long NowTime)
	{
		float val = this.defenseDebuff;
		if (DefDebuff50 > NowTime)
		{
			val += 50f;
		}
		if (DefDebuff100 > NowTime)
		{
			val += 100f;
		}
		if (DefDebuff200 > NowTime)
		{
			val += 200f;
		}
		return val;
	}

	/// <summary>
	/// Tiers stack: with all four fixed tiers active, 370 is added to AddBoost, plus
	/// moraleUpPercent while morale is active.
	/// </summary>
	public float GetTotalBoost(long NowTime)
    {
        float val = AddBoost;
        if (Boost20 > NowTime)
        {
            val += 20f;
        }
        if (Boost100 > NowTime)
        {
            val += 100f;
        }
        if (Boost200 > NowTime)
        {
            val += 200f;
        }
        if (Boost50 > NowTime)
        {
            val += 50f;
        }
		if (moraleUpExpire > NowTime)
		{
			val += moraleUpPercent;
		}
        return val;
    }

	/// <summary>
	/// Returns the soonest active defense-debuff expiry, or 0 when none is active. A value of 0
	/// also marks "unset" in the min chain.
	/// </summary>
	public long GetDefDebuffExpireTime(long nowTime)
	{
		long val = 0;
		if (this.DefDebuff50 > nowTime)
		{
			val = this.DefDebuff50;
		}
		if (this.DefDebuff100 > nowTime)
		{
			val = val > 0 ? Math.Min(this.DefDebuff100,val) : this.DefDebuff100;
		}
		if (this.DefDebuff200 > nowTime)
		{
			val = val > 0 ? Math.Min(this.DefDebuff200,val) : this.DefDebuff200;
		}
		return val;
	}

	public long GetAtkDebuffExpireTime(long nowTime)
	{
		long val = 0;
		if (this.AtkDebuff50 > nowTime)
		{
			val = this.AtkDebuff50;
		}
		if (this.AtkDebuff100 > nowTime)
		{
			val = val>0?Math.Min(this.AtkDebuff100,val):this.AtkDebuff100;
		}
		if (this.AtkDebuff200 > nowTime)
		{
			val = val > 0 ? Math.Min(this.AtkDebuff200, val) : this.AtkDebuff200;
		}
		return val;
	}

	/// <summary>
	/// When Permanent is set and AddBoost is positive, returns now plus 2592000 and ignores the
	/// timed entries. Otherwise returns the earliest active expiry, or 0.
	/// </summary>
	public long GetExpireTime(long NowTime, bool Permanent){
		if (Permanent){
			if (AddBoost > 0){
				return NowTime + 2592000; // 30 days
			}
			
		}
		
		long ret = 0;
		if (Boost20 > NowTime){
			ret = Boost20;
		}
		if (Boost50 > NowTime){
			 ret = ret>0 ? Math.Min(Boost50, ret) : Boost50;
		}
		if (Boost100 > NowTime){
			ret = ret > 0 ? Math.Min(Boost100,ret) : Boost100;
		}
		if (Boost200 > NowTime){
			ret = ret > 0 ? Math.Min(Boost200,ret) : Boost200;
		}
		if (moraleUpExpire > NowTime)
		{
			ret = ret > 0 ? Math.Min(moraleUpExpire, ret) : moraleUpExpire;
		}
		return ret;
	}
}
