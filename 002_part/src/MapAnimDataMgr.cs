/*
 * Holds one map march animation record in a lazily created singleton, filled either by copying
 * every field of a MarchVO or from an alliance-war siege model. Instance() builds the manager on
 * first use and registers a restart callback with GameMain that clears the static reference, so
 * the first Instance() call after a restart builds a fresh manager. Callers fill the record
 * through a Create or Update method and read it back with GetAnimData().
 */
using System;

[System.Serializable]
public class MapMoveAnimData
{
	public int marchId;
	public int fromXCoord;
	public int fromYCoord;
	public int toXCoord;
	public int toYCoord;
	public int marchType;
	public int marchStatus;
	public long needed;
	public long endTime;
}

[System.Serializable]
public class MapAnimDataMgr
{
	private MapMoveAnimData animData;
	[System.NonSerialized]
	private static MapAnimDataMgr _instance;

	[System.NonSerialized]
	public static int SIEGEMARCHID = -1;

	public static MapAnimDataMgr Instance()
	{
		if (_instance == null)
		{
			_instance = new MapAnimDataMgr();
			GameMain.instance().resgisterRestartFunc(new RestartCallback());
		}
		return _instance;
	}

	private class RestartCallback : Boo.Lang.ICallable
	{
		public object Call(object[] args)
		{
			// Dropping the reference makes the next Instance() call create a new manager and
			// register another callback.
			_instance = null;
			return null;
		}
	}

	public virtual MapMoveAnimData GetAnimData()
	{
		return animData;
	}

	public virtual void CreateDataFromMarch (MarchVO marchVo)
	{
		animData.marchId = marchVo.marchId;
		animData.fromXCoord = marchVo.fromXCoord;
		animData.fromYCoord = marchVo.fromYCoord;
		animData.toXCoord = marchVo.toXCoord;
		animData.toYCoord = marchVo.toYCoord;
		animData.marchType = marchVo.marchType;
		animData.marchStatus = marchVo.marchStatus;
		animData.needed = marchVo.needed;
		animData.endTime = marchVo.endTime;
	}

	public virtual void UpdateDataFromMarch(MarchVO marchVo)
	{
		animData.marchId = marchVo.marchId;
		animData.fromXCoord = marchVo.fromXCoord;
		animData.fromYCoord = marchVo.fromYCoord;
		animData.toXCoord = marchVo.toXCoord;
		animData.toYCoord = marchVo.toYCoord;
		animData.marchType = marchVo.marchType;
		animData.marchStatus = marchVo.marchStatus;
		animData.needed = marchVo.needed;
		animData.endTime = marchVo.endTime;
	}

	public virtual void CreateDataFromSiege (fortress.Models.AllianceWar.AllianceWarModel siegeData)
	{
		// Type and status are fixed values here rather than being read from the siege model.
		animData.marchId = SIEGEMARCHID;
		animData.fromXCoord = siegeData.SiegeFromXCoord;
		animData.fromYCoord = siegeData.SiegeFromYCoord;
		animData.toXCoord = siegeData.SiegeAttackXCoord;
		animData.toYCoord = siegeData.SiegeAttackYCoord;
		animData.marchType = 13;
		animData.marchStatus = 1;
		// needed is the span from SiegeEndTime to SiegeMarchEndTime; for example, a march end of
		// 1500 and a siege end of 1200 give 300.
		animData.needed = siegeData.SiegeMarchEndTime - siegeData.SiegeEndTime;
		animData.endTime = siegeData.SiegeMarchEndTime;
	}

	public virtual void UpdateDataFromSiege (fortress.Models.AllianceWar.AllianceWarModel siegeData)
	{
	}

}
