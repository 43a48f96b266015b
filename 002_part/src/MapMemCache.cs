using System;
using System.Collections;

/// <summary>
/// What the client keeps of the world map's server answers (MapView.getMoreSlots): each tile's slot
/// info by the tile's name "l_&lt;x&gt;_t_&lt;y&gt;" (tileId, tileType, tileLevel, tileUserId,
/// tileCityId, tileAllianceId, tileProvinceId, xCoord, yCoord, cityName...), the tiles' owners by
/// "u&lt;userId&gt;" (n name, t level, m might, r race, a alliance, w war status...) and their
/// alliances by "a&lt;allianceId&gt;" (allianceName). The map shows these and refreshes them every
/// UPDATE_DUARATION seconds.
/// </summary>
[Serializable]
public class MapMemCache
{
	public static float UPDATE_DUARATION = 30f;

	private static MapMemCache singleton;

	private Hashtable tiles = new Hashtable();
	private Hashtable users = new Hashtable();
	private Hashtable alliances = new Hashtable();

	public static MapMemCache instance()
	{
		if (singleton == null)
		{
			singleton = new MapMemCache();
		}
		return singleton;
	}

	public virtual void clear()
	{
		tiles.Clear();
		users.Clear();
		alliances.Clear();
	}

	public virtual bool hasData()
	{
		return tiles.Count > 0;
	}

	/// <summary>
	/// Keeps a tile answer: its "data" (tiles), "userInfo" (owners) and "allianceInfo"
	/// (alliances); entries already kept are replaced.
	/// </summary>
	public virtual void addData(HashObject result)
	{
		Keep(tiles, result["data"]);
		Keep(users, result["userInfo"]);
		Keep(alliances, result["allianceInfo"]);
	}

	private static void Keep(Hashtable store, HashObject entries)
	{
		if (entries == null)
		{
			return;
		}
		foreach (DictionaryEntry entry in entries.Table)
		{
			store[entry.Key] = entry.Value;
		}
	}

	public virtual HashObject getTileInfoData(string tileName)
	{
		return tiles[tileName] as HashObject;
	}

	public virtual HashObject getTileInfoData(int x, int y)
	{
		return getTileInfoData("l_" + x + "_t_" + y);
	}

	public virtual HashObject getUserInfoData(string userKey)
	{
		return users[userKey] as HashObject;
	}

	public virtual HashObject getAllianceInfoData(string allianceKey)
	{
		return alliances[allianceKey] as HashObject;
	}

	/// <summary>
	/// The city on the tile at x, y was renamed.
	/// </summary>
	public virtual void onCityNameChanged(int x, int y, string name)
	{
		HashObject tile = getTileInfoData(x, y);
		if (tile != null)
		{
			tile["cityName"] = new HashObject(name);
		}
	}

	/// <summary>
	/// The player userId was renamed.
	/// </summary>
	public virtual void onUserNameChanged(uint userId, string name)
	{
		HashObject user = getUserInfoData("u" + userId);
		if (user != null)
		{
			user["n"] = new HashObject(name);
		}
	}
}
