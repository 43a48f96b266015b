/// <summary>
/// Keeps a process-wide cache of alliance cities keyed by tile id. UpdateAlliacneCities rebuilds
/// the cache from a full server hash, and UpdateAllianceCityById refreshes one alliance's cities in
/// place. The lookups then read the cache back. GetCityByTileId restores a destroyed city to full
/// HP once its rebuild time has passed, so the cached entry can change as it is read. A restart
/// callback registered with GameMain drops the singleton, so the next Instance call starts with
/// empty maps.
/// </summary>
[System.Serializable]
public class AllianceCityMgr {
	[System.NonSerialized]
	private static AllianceCityMgr instance;

	/// <summary>
	/// Keyed by AllianceCityData.tileId.
	/// </summary>
	public System.Collections.Generic.Dictionary<int,AllianceCityData> AllianceCityHash;
    public System.Collections.Generic.Dictionary<int,int> AllianceMarchForCity;
    public System.Collections.Generic.Dictionary<int,int> AllianceIdForCity;

	public AllianceCityMgr ()
	{
        AllianceCityHash = new System.Collections.Generic.Dictionary<int,AllianceCityData>();
        AllianceMarchForCity = new System.Collections.Generic.Dictionary<int, int>();
        AllianceIdForCity = new System.Collections.Generic.Dictionary<int, int>();
    }

	/// <summary>
	/// The restart callback is registered only when a new instance is created, so each lifetime of
	/// the singleton registers once.
	/// </summary>
	public static AllianceCityMgr Instance() 
	{
		if(instance == null)
		{
			instance = new AllianceCityMgr();	
			
			GameMain.instance().resgisterRestartFunc(new RestartCallable());
		}
		return instance;
	}

	/// <summary>
	/// Invoked through GameMain on restart; nulling the static field discards every cached city.
	/// </summary>
	private class RestartCallable : Boo.Lang.ICallable
	{
		public object Call(object[] args)
		{
			instance = null;
			return null;
		}
	}
	
	public virtual bool IsAllianceCity(int tileId)
	{
		return AllianceCityHash.ContainsKey(tileId);
	}

	public virtual void AddMarchForCity(int marchId, int cityId)
	{
	}

	/// <summary>
	/// A destroyed city counts as rebuilt once its positive rebuildTime is at or before the current
	/// unix time. For example, cityHp 0, rebuildTime 1000 and unixtime 1005 give cityHp = maxHp,
	/// status Normal and rebuildTime -1, so the check does not fire again.
	/// </summary>
	void CheckCastleIsRepaired(AllianceCityData alliCityData)
	{
		if(alliCityData.cityHp <= 0 && alliCityData.rebuildTime <= GameMain.unixtime() && alliCityData.rebuildTime > 0)
		{
			alliCityData.cityHp = alliCityData.maxHp;
			alliCityData.status = AllianceCityData.CityStatus.Normal;
			alliCityData.rebuildTime = -1;
		}
	}
	
	void CheckDataValid(AllianceCityData alliCityData)
	{
		CheckCastleIsRepaired(alliCityData);
	}
	
	/// <summary>
	/// Returns the cached object itself, possibly just repaired by CheckDataValid, or null for an
	/// unknown tile.
	/// </summary>
	public virtual AllianceCityData GetCityByTileId(int tileId)
	{
		if(AllianceCityHash.ContainsKey(tileId))
		{
			CheckDataValid(AllianceCityHash[tileId]);
			return AllianceCityHash[tileId];
		}
		else
			return null;
	}
	
	/// <summary>
	/// On an empty cache the hash is parsed in the constructor's short-key layout and added.
	/// Otherwise every cached city whose allianceId equals aID gets the long-key UpdateData, and
	/// nothing new is added.
	/// </summary>
	public virtual void UpdateAllianceCityById(int aID, HashObject _data)
	{
		if(_data!=null)
		{
			AllianceCityData alliCityDta = null;
			if(AllianceCityHash.Count == 0)
			{
				alliCityDta = new AllianceCityData(_data);
				AllianceCityHash.Add(alliCityDta.tileId, alliCityDta);				
			}
			else
			{			
				// Keys are first copied into an array; the ContainsKey check skips any id no
				// longer present.
				UnityScript.Lang.Array cityKeys = new UnityScript.Lang.Array();
				foreach(System.Collections.Generic.KeyValuePair<int,AllianceCityData> pair in AllianceCityHash) {
					var id = pair.Key;
					cityKeys.Add(id);
				}
				for(int i = 0; i < cityKeys.length; i++) {
					var id = (int)cityKeys[i];
					if(!AllianceCityHash.ContainsKey(id) )
					{
						continue;
					}				
					alliCityDta = AllianceCityHash[id] as AllianceCityData;
					if( alliCityDta.allianceId == aID)
						alliCityDta.UpdateData(_data);
				}
			}
		}
	}
	
	/// <summary>
	/// blockNames is split on '_', and parts 1 and 3 are read as the block's minimum x and y, so at
	/// least four parts are needed; for example, "a_10_b_20" gives x 10 and y 20.
	/// </summary>
	public virtual bool NeedUpdateAllianceBlock(string blockNames)
	{
		var arr = blockNames.Split("_"[0]);
		int blockxCoordMin = _Global.INT32(arr[1]);
		int blockyCoordMin = _Global.INT32(arr[3]);
		if(AllianceCityHash.Count == 0)
			return false;
		
		UnityScript.Lang.Array cityKeys = new UnityScript.Lang.Array();
		foreach(System.Collections.Generic.KeyValuePair<int,AllianceCityData> pair in AllianceCityHash) {
			var id = pair.Key;
			cityKeys.Add(id);
		}
		for(int i = 0; i < cityKeys.length; i++) {
			var id = (int)cityKeys[i];
			if(!AllianceCityHash.ContainsKey(id))
				continue;
			
			var citydata = AllianceCityHash[id] as AllianceCityData;
			// && binds tighter than ||, so one coordinate inside its range min..min+5 is enough:
			// with minimums 10 and 20, cities at (12, 90) and (90, 23) both match.
			if(citydata.xCoord >= blockxCoordMin && citydata.xCoord <= blockxCoordMin + 5 ||
			   citydata.yCoord >= blockyCoordMin && citydata.yCoord <= blockyCoordMin + 5)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Replaces the whole cache, building each entry with the short-key constructor. Each entry's
	/// allianceName is then overridden from _alliNames under "a" plus the alliance id (e.g. "a42")
	/// when present. _alliNames is indexed for every entry, so it must be non-null whenever _datas
	/// has any.
	/// </summary>
	public virtual void UpdateAlliacneCities(HashObject _datas, HashObject _alliNames)
	{
		if(_datas!=null)
		{		
			AllianceCityHash.Clear();
			var cityTileIdKeys = _Global.GetObjectKeys(_datas);
			for(var i1=0; i1<cityTileIdKeys.length; ++i1){
				string cityTileIdKey = (string)cityTileIdKeys[i1];
				var _cityData = new AllianceCityData(_datas[cityTileIdKey]);		
				if(_alliNames["a" + _Global.ToString(_cityData.allianceId)] != null)
					_cityData.allianceName = _Global.ToString(_alliNames["a" + _Global.ToString(_cityData.allianceId)]);
				// Dictionary.Add throws if two entries share a tileId, leaving the cache holding
				// only the entries added before it.
				AllianceCityHash.Add(_cityData.tileId,_cityData);
			}
		}		
	}
}
