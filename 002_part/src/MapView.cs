using System;
using System.Collections;
using UnityEngine;
using fortress;
using Boo.Lang;

/// <summary>
/// The world map's data from the server: the tiles of 5x5-tile blocks ("bl_&lt;x&gt;_bt_&lt;y&gt;",
/// see Constant.Map.TileServerBlockName) asked with fetchMapTiles.php and kept in MapMemCache, the
/// mines' refresh, the flag a tile shows for its owner, and the tile types' names.
/// </summary>
[Serializable]
public class MapView
{
	/// <summary>
	/// The shown name of each tile type, by the type as text ("0" bog ... "51" city, "60" mine).
	/// </summary>
	public Hash TileTypeNames = new Hash();

	private static MapView singleton;

	// The mine refresh asked last; an older one still waiting is dropped.
	private int minesRequest;

	public static MapView instance()
	{
		if (singleton == null)
		{
			singleton = new MapView();
		}
		return singleton;
	}

	public MapView()
	{
		foreach (System.Collections.Generic.KeyValuePair<int, string> type in Constant.tileTypeMap)
		{
			TileTypeNames[type.Key + string.Empty] = Datas.getArString(type.Value);
		}
		TileTypeNames["60"] = Datas.getArString("TileConquest.CommonGoblinsCavern");
	}

	private static Hashtable BlocksForm(UnityScript.Lang.Array blockNames)
	{
		string blocks = string.Empty;
		for (int i = 0; i < blockNames.length; i++)
		{
			blocks += (i > 0 ? "," : string.Empty) + blockNames[i];
		}
		Hashtable form = new Hashtable();
		form["blocks"] = blocks;
		return form;
	}

	public virtual void getMoreSlots(UnityScript.Lang.Array blockNames, ICallable okFunc, ICallable errorFunc)
	{
		getMoreSlots(blockNames, okFunc, errorFunc, false, 0, false);
	}

	/// <summary>
	/// Asks the server for the tiles of the blocks and keeps them in MapMemCache, then calls okFunc
	/// with the answer (errorFunc with the message and code where the server refuses). The same
	/// request (with isTest, order and forceConnectMenu) is handed to GameMain, which repeats it
	/// while the world map is shown.
	/// </summary>
	public virtual void getMoreSlots(UnityScript.Lang.Array blockNames, ICallable okFunc, ICallable errorFunc, bool isTest, int order, bool forceConnectMenu)
	{
		GameMain.instance().SetGetMoreSlotParams(blockNames, okFunc, errorFunc, isTest, order, forceConnectMenu);
		UnityNet.Post("fetchMapTiles.php", BlocksForm(blockNames), new Action<HashObject>(delegate(HashObject result)
		{
			MapMemCache.instance().addData(result);
			if (okFunc != null)
			{
				okFunc.Call(new object[] { result });
			}
		}), errorFunc == null ? null : new Action<string, string>(delegate(string msg, string errorCode)
		{
			errorFunc.Call(new object[] { msg, errorCode });
		}));
	}

	/// <summary>
	/// Refreshes the mines of the shown blocks: waits delay seconds (the maps of many players do
	/// not ask at once), asks for the blocks' tiles and gives the answer to okFunc (the mine
	/// manager reads its mines from it). A newer call replaces one still waiting.
	/// </summary>
	public virtual void UpdateMinesRepeat(UnityScript.Lang.Array blockNames, Action<HashObject> okFunc, Action<string, string> errorFunc, bool isTest, int delay)
	{
		int request = ++minesRequest;
		GameMain.instance().StartCoroutine(RequestMines(request, new UnityScript.Lang.Array(blockNames), okFunc, errorFunc, delay));
	}

	private IEnumerator RequestMines(int request, UnityScript.Lang.Array blockNames, Action<HashObject> okFunc, Action<string, string> errorFunc, int delay)
	{
		yield return new WaitForSeconds(delay);
		if (request != minesRequest)
		{
			yield break;
		}
		UnityNet.Post("fetchMapTiles.php", BlocksForm(blockNames), new Action<HashObject>(delegate(HashObject result)
		{
			MapMemCache.instance().addData(result);
			if (okFunc != null)
			{
				okFunc(result);
			}
		}), errorFunc);
	}

	/// <summary>
	/// The flag over a tile: the order (1...) of the player's own city there; -5 for a wild tile the
	/// player holds; -1 for an ally's or a friendly alliance's tile, -2 for a hostile alliance's
	/// (-3 and -4 for a mine, tileType 60); 0 for none. A mine's occupant counts as its owner.
	/// </summary>
	public virtual int checkFlag(HashObject slotInfo, int tileType)
	{
		int userId = Global.INT32(slotInfo["tileUserId"]);
		int cityId = Global.INT32(slotInfo["tileCityId"]);
		int allianceId = Global.INT32(slotInfo["tileAllianceId"]);
		bool isMine = tileType == 60;
		if (isMine)
		{
			MineData mine = MineMgr.Instance().GetMineById(Global.INT32(slotInfo["tileId"]));
			if (mine != null)
			{
				userId = mine.uid;
				cityId = mine.cityId;
				allianceId = mine.allianceId;
			}
		}

		HashObject seed = GameMain.instance().getSeed();
		if (userId != 0 && userId == Datas.instance().tvuid())
		{
			object[] cities = Global.GetObjectValues(seed["cities"]);
			for (int i = 0; i < cities.Length; i++)
			{
				HashObject city = cities[i] as HashObject;
				if (Global.INT32(city[Global.ap + 0]) == cityId)
				{
					return isMine || tileType == 51 ? Global.INT32(city[Global.ap + 6]) : -5;
				}
			}
			return isMine ? 1 : -5;
		}

		HashObject diplomacies = seed["allianceDiplomacies"];
		if (userId == 0 || allianceId == 0 || diplomacies == null)
		{
			return 0;
		}
		if (Global.INT32(diplomacies["allianceId"]) == allianceId || InList(diplomacies["friendly"], allianceId))
		{
			return isMine ? -3 : -1;
		}
		if (InList(diplomacies["hostile"], allianceId))
		{
			return isMine ? -4 : -2;
		}
		return 0;
	}

	private static bool InList(HashObject list, int allianceId)
	{
		if (list == null)
		{
			return false;
		}
		foreach (object entry in Global.GetObjectValues(list))
		{
			if (Global.INT32((entry as HashObject)["allianceId"]) == allianceId)
			{
				return true;
			}
		}
		return false;
	}
}
