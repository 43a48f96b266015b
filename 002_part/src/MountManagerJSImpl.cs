using System;
using System.Collections;
using System.Collections.Generic;
using fortress;
using fortress.DataClasses.Mount;

/// <summary>
/// The older half's side of the mounts (MountManager finds it by name): which knight rides which
/// mount, kept on the knights, and the troops of the city that can be turned into souls.
/// </summary>
[Serializable]
public class MountManagerJSImpl : fortress.Controllers.Mount.MountManager.IMountManagerJS
{
	/// <summary>
	/// The knight rides the mount (or gets off it); no other knight rides it.
	/// </summary>
	public virtual void NotifyEquipMountToJS(bool isUnEquip, int knightId, int mountUid)
	{
		foreach (Knight other in GearManager.Instance().GearKnights.GetKnights().Values)
		{
			if (other.GetEquipMountUid() == mountUid)
				other.SetEquipMountUid(0);
		}
		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
		if (knight != null && !isUnEquip)
			knight.SetEquipMountUid(mountUid);
	}

	public virtual int GetKnightMountUID(int knightId)
	{
		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
		return knight == null ? 0 : knight.GetEquipMountUid();
	}

	/// <summary>
	/// The current city's troops (not its walls' defences), by unit: the souls each gives is the
	/// seed's "troopSoul".
	/// </summary>
	public virtual Dictionary<int, TroopToConvert> GetTroopListConvertSoul()
	{
		Dictionary<int, TroopToConvert> result = new Dictionary<int, TroopToConvert>();
		HashObject seed = GameMain.instance().getSeed();
		HashObject units = seed["units"] == null ? null : seed["units"]["city" + GameMain.instance().getCurCityId()];
		if (units == null)
			return result;
		int soulPerUnit = Global.INT32(seed["troopSoul"]);
		foreach (object key in Global.GetObjectKeys(units))
		{
			string name = key as string;
			if (name == null || !name.StartsWith("unt"))
				continue;
			int troopId = Global.INT32(name.Substring(3));
			long count = Global.INT64(units[name]);
			if (count <= 0 || Array.IndexOf(Constant.FortificationTypesIDS, troopId) >= 0)
				continue;
			TroopToConvert troop = new TroopToConvert();
			troop.troopId = troopId;
			troop.troopIcon = "ui_" + troopId;
			troop.troopName = Data.getArString("unitName.u" + troopId);
			troop.troopOwnNum = count;
			troop.soulPerUnit = soulPerUnit;
			result[troopId] = troop;
		}
		return result;
	}
}
