/// <summary>
/// Holds one alliance city tile's state, read from a server hash in one of two key layouts. The
/// constructor reads short keys (tid, xc, lv, amt, hn), while UpdateData reads long keys (tileId,
/// xCoord, cLv, aMight, heroNum). Both paths set tileType to 70 and keep the previous rebuildTime
/// when the hash lacks that key. Both derive status from current HP alone, choosing only Normal or
/// Destroy. A null hash leaves every field unchanged.
/// </summary>
[System.Serializable]
public class AllianceCityData {
	public int tileId;
	public int xCoord;
	public int yCoord;
	public int tileType;
	public string cityName;
	public int cityLevel;
	public int allianceId;
	public string allianceName;
	public int allianceLevel;
	public int allianceDep;
	public long allianceMight;
	public int heroNum;
	public int tilePrivId;
	public long cityHp;
	public long maxHp;
	public long rebuildTime;
	public CityStatus status;
	[System.Serializable]
	public enum CityStatus
	{
		Normal  = 1,
		Fighting = 2,
		Destroy = 3,
	}	
	
	public AllianceCityData(HashObject _data)
	{
		if(_data!=null)
		{
			tileId = _Global.INT32(_data["tid"]);
			xCoord = _Global.INT32(_data["xc"]);
			yCoord = _Global.INT32(_data["yc"]);
			tileType = 70;
			tilePrivId= _Global.INT32(_data["tPri"]);
			cityName = _Global.GetString(_data["name"]);
			cityLevel = _Global.INT32(_data["lv"]);
			allianceId = _Global.INT32(_data["aid"]);
			allianceName = _Global.GetString(_data["aName"]);
			allianceLevel = _Global.INT32(_data["alv"]);
			allianceDep= _Global.INT32(_data["adp"]);	
			allianceMight = _Global.INT64(_data["amt"]);
			heroNum = _Global.INT32(_data["hn"]);
			cityHp = _Global.INT64(_data["currHp"]);
			maxHp = _Global.INT64(_data["hp"]);
			// rebuildTime is overwritten only when present, so a freshly built object without it
			// keeps 0, which the manager's repair check treats as no pending rebuild.
			if(_data["rebuildTime"] != null)
				rebuildTime = _Global.INT64(_data["rebuildTime"]);
			// Only exactly 0 HP marks the city destroyed; any other value, negative included,
			// gives Normal.
			if(cityHp == 0)
				status = CityStatus.Destroy;
			else
				status = CityStatus.Normal;
		}				
	}	
	
	/// <summary>
	/// Expects the long-key layout; only aid, aName, currHp, hp and rebuildTime share their key
	/// names with the constructor.
	/// </summary>
	public virtual void UpdateData(HashObject _data)
	{
		if(_data!=null)
		{
			tileId = _Global.INT32(_data["tileId"]);
			xCoord = _Global.INT32(_data["xCoord"]);
			yCoord = _Global.INT32(_data["yCoord"]);
			tileType = 70;
			tilePrivId = _Global.INT32(_data["tilePriId"]);
			cityName = _Global.GetString(_data["cName"]);
			cityLevel = _Global.INT32(_data["cLv"]);
			allianceId = _Global.INT32(_data["aid"]);
			allianceName = _Global.GetString(_data["aName"]);
			allianceLevel = _Global.INT32(_data["aLv"]);
			allianceDep= _Global.INT32(_data["aDp"]);			
			allianceMight = _Global.INT64(_data["aMight"]);
			heroNum = _Global.INT32(_data["heroNum"]);
			cityHp = _Global.INT64(_data["currHp"]);
			maxHp = _Global.INT64(_data["hp"]);
			if(_data["rebuildTime"] != null)
				rebuildTime = _Global.INT64(_data["rebuildTime"]);
			if(cityHp == 0)
				status = CityStatus.Destroy;
			else
				status = CityStatus.Normal;
		}				
	}	
}
