using System;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The player's founded cities as CityInfo, read from the seed's "cities" list (id, name, x, y
/// and order at a0, a1, a2, a3 and a6), in the order of the list.
/// </summary>
[Serializable]
public class MyCitiesController
{
	[NonSerialized]
	private static Array myCities = new Array();

	public static void Init(HashObject seed)
	{
		myCities = new Array();
		if (seed == null || seed["cities"] == null)
			return;
		for (int i = 0; seed["cities"][fortress.Global.ap + i] != null; i++)
		{
			HashObject city = seed["cities"][fortress.Global.ap + i];
			CityInfo info = new CityInfo();
			info.Id = fortress.Global.INT32(city[fortress.Global.ap + 0]);
			info.Name = fortress.Global.GetString(city[fortress.Global.ap + 1]);
			info.X = fortress.Global.INT32(city[fortress.Global.ap + 2]);
			info.Y = fortress.Global.INT32(city[fortress.Global.ap + 3]);
			info.Type = fortress.Global.INT32(city[fortress.Global.ap + 6]);
			myCities.Push(info);
		}
	}

	public static Array MyCities()
	{
		return myCities;
	}
}
