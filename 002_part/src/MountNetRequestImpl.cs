/*
 * Sends mount requests to server scripts through UnityNet.reqWWW and turns each HashObject reply
 * into a typed result object for the caller's callback. Each handler builds a fresh result and
 * sets isOk from the reply's "ok" flag. It fills the other fields only when that flag is true, and
 * invokes the callback only when it is non-null. Mount entries in replies all go through
 * MountHashObjToMountServ. Some successful replies also change local state: MyItems loses the used
 * item, or Barracks receives new unit counts. Only the feed-all and troop-to-soul requests pass an
 * error handler; the rest pass null.
 */
using System.Collections.Generic;
using Boo.Lang;
using fortress;
using UnityScript.Lang;
using fortress.DataClasses.Mount;

/*
 * 坐骑网络资料处理（没有包含资料管理层；
 * 资料管理不负责游戏内部资料传输；只提供数据，格式化数据，数据结构）
 */
[System.Serializable]
public class  MountNetRequestImpl : fortress.Controllers.Mount.IMountNetRequest
{
	public MountNetRequestImpl()
	{
	}

	/// <summary>
	/// Maps one server mount record to MountServ: the server's "mountId" becomes uniqueId and
	/// "mountTypeId" becomes mountId. A null energyTime gives an empty key array, so fullDegreeTime
	/// stays empty.
	/// </summary>
	private fortress.DataClasses.Mount.MountServ MountHashObjToMountServ(HashObject mntHash)
	{
		fortress.DataClasses.Mount.MountServ mnt = new fortress.DataClasses.Mount.MountServ();
		mnt.uniqueId = fortress.Global.INT32(mntHash["mountId"]);
		mnt.mountId = fortress.Global.INT32(mntHash["mountTypeId"]);
		mnt.lv = fortress.Global.INT32(mntHash["lv"]);
		mnt.exp = fortress.Global.INT32(mntHash["exp"]);
		mnt.equipKnightId = fortress.Global.INT32(mntHash["knightId"]);
		object energyKeysObj = mntHash["energyTime"] != null ? (object)_Global.GetObjectKeys(mntHash["energyTime"]) : new object[0];
		Array energyKeys = Boo.Lang.Runtime.RuntimeServices.Coerce(energyKeysObj, typeof(Array)) as Array;
		for(int i=0;i<energyKeys.length;i++)
		{
			// Each energyTime value is read by key and converted to a 64-bit number; the key names
			// themselves are discarded.
			mnt.fullDegreeTime.Add(fortress.Global.INT64(mntHash["energyTime"][energyKeys[i] as string]));
		}
		// Sorting makes the order independent of key order in the reply: values 300, 100 and 200
		// are stored as 100, 200, 300.
		mnt.fullDegreeTime.Sort();
		return mnt;
	}
	
	/// <summary>
	/// Fetches the whole mount list plus the current soul count; the reply's mountList is an
	/// object, so its values are taken and converted one by one.
	/// </summary>
	public virtual void  ReqMountListInit(System.Action<fortress.DataClasses.Mount.MountListServ> callBack)
	{
		UnityNet.reqWWW("knightMounts.php", new Hash(), delegate (HashObject result)
		{
			fortress.DataClasses.Mount.MountListServ mountList = new fortress.DataClasses.Mount.MountListServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				mountList.isOk = true;
				mountList.souls = fortress.Global.INT64(result["souls"]);
				Array mountsObjArray = (Array)(object[])fortress.Global.GetObjectValues(result["mountList"]);
				for(int i=0;i<mountsObjArray.length;i++)
				{
					mountList.mountList.Add(MountHashObjToMountServ(mountsObjArray[i] as HashObject));
				}
			}
			else
			{
				// On failure only isOk is false; souls and the list keep their defaults.
				mountList.isOk = false;
			}

			if (callBack != null)
			{
				callBack(mountList);
			}
			return;
		}
		, null);
	}
	
	/// <summary>
	/// Both branches post the same fields to different scripts; the result's isUnequip tells the
	/// caller which one succeeded.
	/// </summary>
	public virtual void ReqEquipMount(bool isUnEquip, int knightId, int uniqueId, System.Action<fortress.DataClasses.Mount.ReqEquipMountServ> callBack)
	{
		if(isUnEquip)
			ReqUnEquipMountImpl(knightId, uniqueId, callBack);
		else
			ReqEquipMountImpl(knightId, uniqueId, callBack);
	}
	private void ReqEquipMountImpl(int knightId, int uniqueId, System.Action<fortress.DataClasses.Mount.ReqEquipMountServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("knightId", knightId);
		postData.Add("mountUniqueId", uniqueId);
		UnityNet.reqWWW("mountEquip.php", postData, delegate(HashObject result)			
		 {
			fortress.DataClasses.Mount.ReqEquipMountServ reqEquipResult = new fortress.DataClasses.Mount.ReqEquipMountServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqEquipResult.isOk = true;
				reqEquipResult.isUnequip = false;
				// knightId and mountUid come from the request arguments, not the reply, so the
				// caller gets back exactly what it asked to change.
				reqEquipResult.knightId = knightId;
				reqEquipResult.mountUid = uniqueId;
			}
			else
			{
				reqEquipResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqEquipResult);
			}
			return;
		}
		, null);
	}
	
	private void ReqUnEquipMountImpl(int knightId, int uniqueId, System.Action<fortress.DataClasses.Mount.ReqEquipMountServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("knightId", knightId);
		postData.Add("mountUniqueId", uniqueId);
		UnityNet.reqWWW("mountUnequip.php", postData, delegate(HashObject result)			
		{
			fortress.DataClasses.Mount.ReqEquipMountServ reqUnequipResult = new fortress.DataClasses.Mount.ReqEquipMountServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqUnequipResult.isOk = true;
				reqUnequipResult.isUnequip = true;
				reqUnequipResult.knightId = knightId;
				reqUnequipResult.mountUid = uniqueId;
			}
			else
			{
				reqUnequipResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqUnequipResult);
			}
			return;
		}
		, null);	
	}
	
	/// <summary>
	/// On success the result holds the soul balance after feeding and the fed mount as the server
	/// now reports it.
	/// </summary>
	public virtual void ReqFeedMount(int uniqueId, System.Action<fortress.DataClasses.Mount.ReqFeedMountServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("mountUniqueId", uniqueId);
		UnityNet.reqWWW("mountFeed.php", postData, delegate(HashObject result)
		{
			fortress.DataClasses.Mount.ReqFeedMountServ reqResult = new fortress.DataClasses.Mount.ReqFeedMountServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqResult.isOk = true;
				reqResult.curSoul = fortress.Global.INT64(result["souls"]);
				reqResult.mount = MountHashObjToMountServ(result["mount"]);
			}
			else
			{
				reqResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqResult);
			}
			return;
		}
		, null);			
	}
	
	/// <summary>
	/// This request passes an error handler, so a failed request still reaches the callback with
	/// isOk false instead of being dropped.
	/// </summary>
	public virtual void ReqFeedMountAll(System.Action<fortress.DataClasses.Mount.ReqFeedMountAllServ> callBack)
	{
		UnityNet.reqWWW("mountFeedAll.php", new Hash(), delegate(HashObject result)
		{
			fortress.DataClasses.Mount.ReqFeedMountAllServ reqResult = new fortress.DataClasses.Mount.ReqFeedMountAllServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqResult.isOk = true;
				reqResult.curSoul = fortress.Global.INT64(result["souls"]);
				Array mountsObjArray = (Array)(object[])fortress.Global.GetObjectValues(result["mountList"]);
				for(int i=0;i<mountsObjArray.length;i++)
				{
					reqResult.mountList.Add(MountHashObjToMountServ(mountsObjArray[i] as HashObject));
				}
			}
			else
			{
				reqResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqResult);
			}
			return;
		}
		, delegate(string errMsg, string errCode)			
		{
			// The error code becomes a localized string key, e.g. code "5" gives "Error.err_5"; a
			// message is pushed only when the lookup returns non-null.
			string errCodeStr = fortress.Data.getArString(("Error.err_" + errCode));
			if (errCodeStr != null) 
			{
				ErrorMgr.instance().PushError("", errCodeStr);
			}
			fortress.DataClasses.Mount.ReqFeedMountAllServ reqResult = new fortress.DataClasses.Mount.ReqFeedMountAllServ();
			reqResult.isOk = false;
			if (callBack != null)
			{
				callBack(reqResult);
			}
			return;
		}
		);	
	}
	
	/// <summary>
	/// The item is subtracted from the local inventory only after a successful reply, so a failed
	/// request leaves the local count unchanged.
	/// </summary>
	public virtual void ReqUseMountItem(int itemId, System.Action<fortress.DataClasses.Mount.ReqUseMountItemServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("itemId", itemId);
		UnityNet.reqWWW("mountAdd.php", postData, delegate(HashObject result)
		 {
			fortress.DataClasses.Mount.ReqUseMountItemServ reqResult = new fortress.DataClasses.Mount.ReqUseMountItemServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqResult.isOk = true;
				Array mountsObjArray = (Array)(object[])fortress.Global.GetObjectValues(result["mountList"]);
				for(int i=0;i<mountsObjArray.length;i++)
				{
					reqResult.mountList.Add(MountHashObjToMountServ(mountsObjArray[i] as HashObject));
				}
				MyItems.instance().subtractItem(itemId);
			}
			else
			{
				reqResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqResult);
			}
			return;
		}
		, null);	
	}
	
	public virtual void ReqSellMount(int uniqueId, System.Action<fortress.DataClasses.Mount.ReqSellMountServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("mountUniqueId", uniqueId);
		UnityNet.reqWWW("mountRemove.php", postData, delegate(HashObject result)			
		{
			fortress.DataClasses.Mount.ReqSellMountServ reqSellResult = new fortress.DataClasses.Mount.ReqSellMountServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqSellResult.isOk = true;
				reqSellResult.mountUid = uniqueId;
				// soulNum is the soul balance the server reports after the mount is removed.
				reqSellResult.soulNum = fortress.Global.INT64(result["souls"]);
			}
			else
			{
				reqSellResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqSellResult);
			}
			return;
		}
		, null);	
	}
	
	/// <summary>
	/// troops must be a flat list of pairs with even length: an even index holds a unit type id and
	/// the next index its count. For example, [3, 100, 5, 20] posts u3=100 and u5=20, along with
	/// the current city id as cid.
	/// </summary>
	public virtual void ReqSellTroop(System.Collections.Generic.List<long> troops, System.Action<fortress.DataClasses.Mount.ReqTroopsToSoulServ> callBack)
	{
		System.Collections.Hashtable postData;
		int i;
		postData = new Hash();
		postData["cid"] = GameMain.instance().getCurCityId();
		for (i = 0; i < troops.Count; i += 2) {
			postData["u" + troops[i]] = string.Empty + troops[i+1];
		}
		
		UnityNet.reqWWW(
			"soulsChange.php",
			postData,
			delegate(HashObject result) {
				fortress.DataClasses.Mount.ReqTroopsToSoulServ reqTroopsResult = 
					new fortress.DataClasses.Mount.ReqTroopsToSoulServ();
				if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
					reqTroopsResult.isOk = true;
					// City unit counts are refreshed whenever the reply carries a non-empty
					// city_unit_count, even if errCode later marks the request failed.
					if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(
						result["city_unit_count"], null) && 
						!result["city_unit_count"].IsEmpty) {
						Barracks.instance().update_cityUnits(
							result["city_unit_count"]);
				    }
					
					// An ok reply can still carry a positive errCode. In that case the result is a
					// failure, and curSoul falls back to the count MountManager already holds
					// instead of the reply's souls.
					int errCode = fortress.Global.INT32(result["errCode"]);
					if(errCode > 0)
					{
						string errCodeStr = fortress.Data.getArString(("Error.err_" + errCode));
						if (errCodeStr != null) 
						{
							ErrorMgr.instance().PushError("", errCodeStr);
						}
						reqTroopsResult.isOk = false;
						reqTroopsResult.curSoul = fortress.Controllers.Mount.MountManager.Instance.SoulNum;
					}
					else
						reqTroopsResult.curSoul = fortress.Global.INT64(result["souls"]);
				} else {
					// A reply without ok leaves curSoul at its default, unlike the errCode branch
					// above.
					reqTroopsResult.isOk = false;
				}
				if (callBack != null) {
					callBack(reqTroopsResult);
				}
				return;
			},
			delegate(string errMsg, string errCode) {
				string errCodeStr = fortress.Data.getArString(("Error.err_" + errCode));
				if (errCodeStr != null) {
					ErrorMgr.instance().PushError("", errCodeStr);
				}
				
				fortress.DataClasses.Mount.ReqTroopsToSoulServ reqTroopsResult = 
					new fortress.DataClasses.Mount.ReqTroopsToSoulServ();
				reqTroopsResult.isOk = false;
				if (callBack != null) {
					callBack(reqTroopsResult);
				}
				return;
			});
	}
	
	public virtual void UseMountExpAddItem(int mountUid, int itemId, System.Action<fortress.DataClasses.Mount.UseMountExpAddItemServ> callBack)
	{
		Hash postData = new Hash();
		postData.Add("mountUniqueId", mountUid);
		postData.Add("itemId", itemId);
		UnityNet.reqWWW("mountUpgrade.php", postData, delegate (HashObject result)			
		{
			fortress.DataClasses.Mount.UseMountExpAddItemServ reqResult = new fortress.DataClasses.Mount.UseMountExpAddItemServ();
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) 
			{
				reqResult.isOk = true;
				reqResult.mount = MountHashObjToMountServ(result["mount"]);
				// One unit of the used item is removed locally only after the server accepts the
				// upgrade.
				MyItems.instance().subtractItem(itemId);
			}
			else
			{
				reqResult.isOk = false;
			}
			if (callBack != null)
			{
				callBack(reqResult);
			}
			return;
		}
		, null);
	}
}
