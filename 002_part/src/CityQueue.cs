using System;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The player's city slots in order (Cities: sequences 1 to MaxCityCnt - 1, then the lake town),
/// kept in step with the seed: which are founded, which can be founded now (the requirements),
/// which the server has not opened yet, and which are under attack.
/// </summary>
[Serializable]
public class CityQueue
{
	[NonSerialized]
	private static CityQueue singleton;

	//the slots of the city switch: the regular cities and the lake town after them
	public int MaxCityCnt = 5;
	public int LakeTownSequence = 99;

	private Array cities;
	private HashObject seed;
	private bool notifyAttack;

	public CityQueue()
	{
		cities = new Array();
		for (int i = 1; i <= MaxCityCnt; i++)
		{
			City city = new City();
			city.citySequence = i < MaxCityCnt ? i : LakeTownSequence;
			cities.Push(city);
		}
	}

	public static CityQueue instance()
	{
		if (singleton == null)
		{
			singleton = new CityQueue();
			GameMain.instance().resgisterRestartFunc(new DelegateCallable(new Action(delegate { singleton = null; })));
		}
		return singleton;
	}

	public virtual Array Cities
	{
		get { return cities; }
	}

	//the regular cities the server may open; the ones after them are coming later
	public virtual int MaxReleasedCityCnt
	{
		get { return MaxCityCnt - 1; }
	}

	//some city of the player is under attack
	public virtual bool NotifyAttack
	{
		get { return notifyAttack; }
		set { notifyAttack = value; }
	}

	public virtual void init(HashObject sd)
	{
		seed = sd;
		SyncWithSeed();
	}

	/// <summary>
	/// Takes the founded cities from the seed's "cities" list (id, name, x, y at a0 to a3, the
	/// order at a6) into their slots, and works the states of all slots out again.
	/// </summary>
	public virtual void SyncWithSeed()
	{
		if (seed == null)
			seed = GameMain.instance().getSeed();
		for (int i = 0; i < cities.length; i++)
		{
			City city = cities[i] as City;
			city.cityId = 0;
			city.cityName = null;
			city.x = 0;
			city.y = 0;
		}
		for (int i = 0; seed["cities"] != null && seed["cities"][fortress.Global.ap + i] != null; i++)
		{
			HashObject entry = seed["cities"][fortress.Global.ap + i];
			City city = GetCityBySequence(fortress.Global.INT32(entry[fortress.Global.ap + 6]));
			if (city == null)
				continue;
			city.cityId = fortress.Global.INT32(entry[fortress.Global.ap + 0]);
			city.cityName = fortress.Global.GetString(entry[fortress.Global.ap + 1]);
			city.x = fortress.Global.INT32(entry[fortress.Global.ap + 2]);
			city.y = fortress.Global.INT32(entry[fortress.Global.ap + 3]);
			// A closed gate ("0") hides the city's troops.
			HashObject stats = seed["citystats"] == null ? null : seed["citystats"]["city" + city.cityId];
			city.isHiding = stats != null && stats["gate"] != null && fortress.Global.INT32(stats["gate"]) == 0;
		}
		updateQueue();
	}

	/// <summary>
	/// The state of each slot: founded, coming later (past the released slots, or opened by the
	/// server at a time still ahead), to found next (every regular city before it founded), or
	/// locked behind a regular city not founded yet.
	/// </summary>
	public virtual void updateQueue()
	{
		long now = GameMain.unixtime();
		bool previousFounded = true;
		for (int i = 0; i < cities.length; i++)
		{
			City city = cities[i] as City;
			bool lakeTown = city.citySequence == LakeTownSequence;
			if (city.cityId > 0)
				city.state = CityState.ALIVE;
			else if (!lakeTown && city.citySequence > MaxReleasedCityCnt)
				city.state = CityState.INCOMING;
			else if (city.isOpenedByServer && city.UnblockedTime > now)
				city.state = CityState.INCOMING;
			else if (lakeTown || previousFounded)
				city.state = CityState.WAITINGBUILD;
			else
				city.state = CityState.LOCKED;
			if (!lakeTown)
				previousFounded = city.cityId > 0;
		}
	}

	/// <summary>
	/// The player level each slot asks for before it can be founded (seed "cityRequireLevel",
	/// keyed "city" and the sequence); 0 where the seed names none.
	/// </summary>
	public virtual int RequiredLevel(City city)
	{
		HashObject levels = seed == null ? null : seed["cityRequireLevel"];
		return levels == null ? 0 : fortress.Global.INT32(levels["city" + city.citySequence]);
	}

	/// <summary>
	/// Works out which slots can be founded now. A slot that has just become possible flashes
	/// until the player looks at it. Returns the regular slot to found next (the one a plain of
	/// the map can take), or null when there is none.
	/// </summary>
	public virtual City CheckNewCtiyRequirement()
	{
		if (seed == null)
			seed = GameMain.instance().getSeed();
		updateQueue();
		int playerLevel = fortress.Global.INT32(seed["player"]["title"]);
		bool noted = false;
		City next = null;
		for (int i = 0; i < cities.length; i++)
		{
			City city = cities[i] as City;
			bool canCreate = city.state == CityState.WAITINGBUILD && playerLevel >= RequiredLevel(city);
			if (canCreate && !city.bCreat)
			{
				city.flash = true;
				noted = true;
			}
			city.bCreat = canCreate;
			if (city.state == CityState.WAITINGBUILD && city.citySequence != LakeTownSequence && next == null)
				next = city;
		}
		MenuMgr.getInstance().sendNotification("newcity_requirement", null);
		if (noted)
			MenuMgr.getInstance().sendNotification("note_newcity", null);
		return next;
	}

	/// <summary>
	/// The player has looked at the new city: no slot flashes any more.
	/// </summary>
	public virtual void StopNote()
	{
		for (int i = 0; i < cities.length; i++)
			(cities[i] as City).flash = false;
		MenuMgr.getInstance().sendNotification("note_newcity", null);
	}

	public virtual City GetCity(int cityId)
	{
		for (int i = 0; i < cities.length; i++)
		{
			City city = cities[i] as City;
			if (city.cityId == cityId)
				return city;
		}
		return null;
	}

	public virtual City GetCityBySequence(int citySequence)
	{
		for (int i = 0; i < cities.length; i++)
		{
			City city = cities[i] as City;
			if (city.citySequence == citySequence)
				return city;
		}
		return null;
	}

	public virtual void ClearAttackInfo()
	{
		for (int i = 0; i < cities.length; i++)
			(cities[i] as City).bAttacked = false;
		notifyAttack = false;
	}

	/// <summary>
	/// Opens ("1") or closes ("0", the troops hide) the city's gate; the seed takes the new gate
	/// when the server has done it.
	/// </summary>
	public virtual void SanctuaryChange(int cityId, string value)
	{
		CityCastle.instance().sanctuaryChange(cityId, value, new DelegateCallable(new Action<HashObject>(delegate(HashObject result) {
			if (!Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
				return;
			seed["citystats"]["city" + cityId]["gate"].Value = value;
			City city = GetCity(cityId);
			if (city != null)
				city.isHiding = value == "0";
			if (result["updateSeed"] != null)
				UpdateSeed.instance().update_seed(result["updateSeed"]);
		})));
	}
}
