/*
 * Holds the current player's seed data in one shared instance and gives typed reads of fields
 * under its "player" node. Until SetSeed is called, or after Clear, each seed getter returns its
 * fallback of an empty string, 0 or false. Each getter checks the seed, the player node and the
 * field for null before converting, so a missing field yields the fallback instead of a read.
 */
using System;
using System.Xml.Serialization;
using fortress;

[System.Serializable]
public class KBNPlayer
{
	/// <summary>
	/// Created when the class loads and replaced only by Clear, so Instance() always has an object
	/// to return.
	/// </summary>
	[System.NonSerialized]
	private static KBNPlayer mInstance = new KBNPlayer();
	
	private HashObject seed;
	
	private string mName;
	
	private KBNPlayer()
	{
		this.mName = string.Empty;
	}

	public static KBNPlayer Instance()
	{
		return KBNPlayer.mInstance;
	}

	public virtual void SetSeed(HashObject s)
	{
		this.seed = s;
	}

	public static void Clear()
	{
		// After this, Instance() returns a fresh player with no seed, so callers must not hold on
		// to the previous instance.
		KBNPlayer.mInstance = new KBNPlayer();
	}

	/// <summary>
	/// Prefers player.name; only when that field is absent does it try player.displayName, and then
	/// it returns an empty string.
	/// </summary>
	public virtual string getName()
	{
		string result;
		if (this.seed != null && this.seed["player"] != null && this.seed["player"]["name"] != null)
		{
			object name = this.seed["player"]["name"].Value;
			result = ((string)(name is string ? name : Boo.Lang.Runtime.RuntimeServices.Coerce(name, typeof(string))));
		}
		else
		{
			if (this.seed != null && this.seed["player"] != null && this.seed["player"]["displayName"] != null)
			{
				object displayName = this.seed["player"]["displayName"].Value;
				result = ((string)(displayName is string ? displayName : Boo.Lang.Runtime.RuntimeServices.Coerce(displayName, typeof(string))));
			}
			else
			{
				result = string.Empty;
			}
		}
		return result;
	}

	/// <summary>
	/// Unlike the other getters, this value comes from the shared Datas instance and not from the
	/// seed, so SetSeed and Clear do not change it.
	/// </summary>
	public virtual int getTvuid()
	{
		return ((fortress.Data)Datas.instance()).tvuid();
	}

	public virtual int getGems()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["gems"] != null) ? fortress.Global.INT32(this.seed["player"]["gems"]) : 0;
	}

	public virtual bool getInTestWorld()
	{
		return this.seed != null && this.seed["player"] != null && this.seed["player"]["inTestWorld"] != null && Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(this.seed["player"]["inTestWorld"].Value);
	}

	public virtual long getMight()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["might"] != null) ? fortress.Global.INT64(this.seed["player"]["might"]) : ((long)0);
	}

	/// <summary>
	/// Only overwrites a might field that already exists; if the seed, the player node or the field
	/// is missing, the call does nothing and adds no field.
	/// </summary>
	public virtual void setMight(long might)
	{
		if (this.seed != null && this.seed["player"] != null && this.seed["player"]["might"] != null)
		{
			this.seed["player"]["might"].Value = (object)might;
		}
	}

	public virtual int getTitle()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["title"] != null) ? fortress.Global.INT32(this.seed["player"]["title"]) : 0;
	}

	public virtual long getDatejoinUnixTime()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["datejoinUnixTime"] != null) ? fortress.Global.INT64(this.seed["player"]["datejoinUnixTime"]) : ((long)0);
	}

	public virtual long getTruceExpireUnixTime()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["truceExpireUnixTime"] != null) ? fortress.Global.INT64(this.seed["player"]["truceExpireUnixTime"]) : ((long)0);
	}

	public virtual long getBeginnerProtectionExpireUnixTime()
	{
		return (this.seed != null && this.seed["player"] != null && this.seed["player"]["beginnerProtectionExpireUnixTime"] != null) ? fortress.Global.INT64(this.seed["player"]["beginnerProtectionExpireUnixTime"]) : ((long)0);
	}
}
