/*
 * Manages a player's generals (knights) on top of a shared seed hash. init stores the seed, and
 * most members read or edit its "knights", "leaders", "items" and related tables, usually for the
 * current city. The read-side methods list, sort and filter knights, and compute leader bonuses,
 * salaries and level-up previews. The server-facing methods (useExpBoost, UseUpgrade, assignJob,
 * unassignKnight) send a request through UnityNet. Their ResultCallback writes the returned values
 * back into the seed, re-parses the GearKnights model where needed, and then calls the caller's
 * okCallback. init must run first, because most members index seed without a null check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class GeneralImpl : General
{
	/// <summary>
	/// Shared game state set by init and mutated in place; Clear sets it back to null.
	/// </summary>
	HashObject seed;	// general seed
	
	/// <summary>
	/// Salary paid per knight level for a leader post; getLeadersalary multiplies it by the level.
	/// </summary>
	int salaryRate;
	
	public GeneralImpl()
	{
		this.salaryRate = 20;
	}
	
	/// <summary>
	/// The four post ids that assignJob, unassignKnight, getPosition and getLeaders compare
	/// against. Urban maps to resourcefulnessKnightId, Praetorian to combatKnightId, Academic to
	/// intelligenceKnightId and Construction to politicsKnightId in the seed's "leaders" table.
	/// </summary>
	[NonSerialized]
	public new static int POS_URBAN = 11;
	
	[NonSerialized]
	public new static int POS_PRAETORIAN = 13;
	
	[NonSerialized]
	public new static int POS_ACADEMIC = 14;
	
	[NonSerialized]
	public new static int POS_CONSTRUCTION = 12;
	
	public override void init(HashObject sd)
	{
		this.seed = sd;
	}
	
    public override void Clear()
    {
        seed = null;
    }
	
	/// <summary>
	/// Flattens the two-level "legendaryUpgradeItems" table, keyed first by knight name and then by
	/// item id, into one GeneralItemInfo per pair. It returns an empty Array when the table is
	/// absent.
	/// </summary>
	public virtual Array GetGeneralItemDatas()
	{
		Array container = new Array();
		GeneralItemInfo item = null;
		if(seed["legendaryUpgradeItems"] != null)
		{
			Array keys = _Global.GetObjectKeys(seed["legendaryUpgradeItems"]);
			string knightName = null;
			for(int i=0;i<keys.length;i++)
			{
				knightName = Global.GetString(keys[i]);
				// Only the item-id keys are read here; SyncData is given the ids and fills the
				// rest of each info.
				Array original = _Global.GetObjectKeys(seed["legendaryUpgradeItems"][knightName]);
				string itemId = null;
				for(int j=0;j<original.length;j++)
				{
					itemId = Global.GetString(original[j]);
					item = new GeneralItemInfo();
					item.SyncData(itemId,knightName);
					container.Push(item);
				}
			}
		}
		return container;
	}

    /// <summary>
    /// Rebuilds the item list on every call. It returns true only if one entry matches the player's
    /// race, the knight's city order, the knight's name parsed as an int, and the item id.
    /// </summary>
    public override bool CanUpgrade(int knightId, int itemId)
    {
		Array itemDatas = this.GetGeneralItemDatas();

		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
		int cityOrder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
		int raceId = ((Data)Datas.instance()).getRaceId();
		foreach(GeneralItemInfo info in itemDatas)
		{
			if(info.knightRace == raceId && info.cityOrder == cityOrder && info.knightName== Global.INT32(knight.Name) && info.itemId == itemId)
				return true;
		}
       return false;
    }

    /// <summary>
    /// Returns the id of the first unlocked knight that some item entry for this item and race
    /// points to, by city order and numeric name. It returns 0 when none matches. Item entries are
    /// the outer loop, so entry order decides which knight wins.
    /// </summary>
    public override int UpgradableHero(int itemId)
    {
		Array itemDatas = this.GetGeneralItemDatas();
		Dictionary<int,Knight> allHeros =GearManager.Instance().GearKnights.GetKnights();
		int raceId = ((Data)Datas.instance()).getRaceId();
		int cityOrder = 0;
		foreach(GeneralItemInfo info in itemDatas)
		{
			if(info.itemId != itemId || info.knightRace != raceId)
				continue;
			foreach(KeyValuePair<int,Knight> pair in allHeros)
			{
				Knight knight = pair.Value;
				if(knight.IsLocked())
					continue;
				cityOrder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
				if(info.cityOrder == cityOrder && info.knightName == Global.INT32(knight.Name))
					return knight.KnightID;
			}
		}
       return 0;
    }

    /// <summary>
    /// Capacity is the star's factor times the level, e.g. factor 5 at level 10 gives 50. It is 0
    /// when the factor table is missing.
    /// </summary>
    public override int GetTacticalCapacity(int star,int level)
	{
		//tacticalLeadershipFactor
		int cnt = 0;
		if(seed["tacticalLeadershipFactor"]!=null)
		{
			// The key is built from Global.ap combined with the star value.
			int factor = Global.INT32(seed["tacticalLeadershipFactor"][Global.ap + star]);
			cnt = factor*level;
		}
		return cnt;
	}
	public override int GetTacticalCapacity(int knightid)
    {
        return this.GetTacticalCapacity(knightid, false);
    }
    /// <summary>
    /// The PvP boost is a percentage: base 50 with a 20 boost gives round(50 × 1.2) = 60.
    /// </summary>
    public override int GetTacticalCapacity(int knightid, bool isPvP)
    {
        int ret = 0;
        Knight knight = GearManager.Instance().GearKnights.GetKnight(knightid);
        ret = this.GetTacticalCapacity(knight.Degree, knight.Level);
        if (isPvP)
            ret = (int)Mathf.Round(ret * (1 + BuffAndAlert.instance().GetTroopSizeBoost() / 100f));
        return ret;
    }
	
	public override void ParseKnights(Knights knights)
	{
		if(knights!=null)
			((IParser)knights).Parse(seed);
	}
	
	/// <summary>
	/// Wraps each idle knight from getIdleKinghtsList in a GeneralInfoVO, keeping that list's sort
	/// order. The selectedKinghtId argument is not read.
	/// </summary>
	public override Array getMarchAbleKinghtList(int selectedKinghtId)
	{
		Array sourceList = this.getIdleKinghtsList();
        Array ret = new int[]{};
		
		foreach(var d in sourceList){
			GeneralInfoVO vo = new GeneralInfoVO();
			vo.mergeDataFrom(d);
			ret.push(vo);
		}
		
		return ret;
		
	}
	
	/// <summary>
	/// Starts from generals not holding a leader post and keeps those whose knightStatus is 1 and
	/// isLock is 0. It logs each one and sorts them by lvSortFunc.
	/// </summary>
	public override Array getIdleKinghtsList()
	{
		Array gens =  this.getUnassignedGenerals();
		
		Array result = new int[]{};
        for (int i = 0; i < gens.length; i++)
        {
			if(Global.INT32((gens[i] as HashObject)["knightStatus"]) == 1 && Global.INT32((gens[i] as HashObject)["isLock"]) == 0)
			{
				Global.Log(string.Format("cityId:{0}  knightId:{1}   knightLevel:{2},status:{3}", 
					Global.INT32((gens[i] as HashObject)["cityId"]),
					Global.INT32((gens[i] as HashObject)["knightId"]),
					Global.INT32((gens[i] as HashObject)["knightLevel"]),
					(gens[i] as HashObject)["knightStatus"].Value					
				)); 
				result.push(gens[i]);
			}
		}
		result.sort(lvSortFunc);
		return result;
	}
	
	/// <summary>
	/// Writes the status as a string. It does nothing when the city table or the knight entry is
	/// missing.
	/// </summary>
	public override void setGeneralStatus(int cityId, int knightId, int status)
	{
		if(seed["knights"] != null && seed["knights"]["city"+cityId] != null)
		{
			HashObject knightSeed = seed["knights"]["city" + cityId]["knt"+knightId];
			if(knightSeed != null)
			{
				knightSeed["knightStatus"].Value = "" + status;
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when the city or knight entry is absent, so a missing knight and a status of 0
	/// look the same.
	/// </summary>
	public override int getGeneralStatus(int cityId, int knightId)
	{
		if(seed["knights"] == null || seed["knights"]["city"+cityId] == null || seed["knights"]["city"+cityId]["knt"+knightId] == null)
			return 0;
		else
			return Global.INT32(seed["knights"]["city"+cityId]["knt" + knightId]["knightStatus"]);
	}
	
	/// <summary>
	/// Finds the city table that holds the knight, because the caller gives a knightId but the
	/// lookup only matches on that. It then clears isLock and re-parses GearKnights so the model
	/// sees the change.
	/// </summary>
	public override void UnlockGeneral(int cityId,int knightId)
	{
		Hashtable knightsTable =  seed["knights"].Table;
		if(knightsTable == null) return;
		
		string leaderTable = null;
		foreach(DictionaryEntry de in knightsTable)
		{
			if(de.Value == null)continue;
			HashObject map = de.Value as HashObject;
			if(map == null) continue;
			Hashtable kt = map.Table;
			foreach(DictionaryEntry d in kt)
			{
				// Keys are assumed to be "knt" plus the id, so dropping the first three characters
				// leaves the number.
				int arrKnightId = Global.INT32(d.Key.ToString().Substring(3));
				if(arrKnightId == knightId)
				{
					leaderTable = de.Key as string;
					break;
				}
			}
			if(leaderTable != null) break;
		}
		if(leaderTable == null) return;
		if(seed["knights"] !=null && seed["knights"][leaderTable] != null)
		{
			HashObject knt = seed["knights"][leaderTable]["knt" + knightId];
			if(knt != null)
				knt["isLock"].Value = "0";
		}
		((IParser)GearManager.Instance().GearKnights).Parse(seed);
	}
	
	/// <summary>
	/// Comparator for descending order: a higher knightLevel comes first, and on equal levels the
	/// higher experience comes first.
	/// </summary>
	protected virtual int lvSortFunc(object a, object b)
    {
        int dif = Global.INT32((b as HashObject)["knightLevel"]) - Global.INT32((a as HashObject)["knightLevel"]);
        if (dif == 0)
            dif = Global.INT32((b as HashObject)["experience"]) - Global.INT32((a as HashObject)["experience"]);
        return dif;
    }
	
	/// <summary>
	/// caculate upgradable max-level depends on enough experience and item consumed
	/// </summary>
	/// <param name="maxLevel">current user max level</param>
	/// <returns>
	/// return a container of 3 items
	/// [availableLevel, totalExperience, if overflow local-varible maxlevel an exception flag will return]
	/// </returns>
	public override Array GetMaxLevel(int itemId, int knightId, int maxLevel)
	{
		// The exp granted is chosen by item id; an id not listed leaves upgradeExp at 0, and the
		// preview then shows no gain.
		GeneralImpl impl = this;
		int exp = 0;
		int upgradeExp = 0;
		switch(itemId)
		{
		case 361:
			upgradeExp = 1000;
			break;
		case 362:
			upgradeExp = 10000;
			break;
		case 363:
			upgradeExp = 50000;
			break;
		case 364:
			upgradeExp = 100000;
			break;
		case 365:
			upgradeExp = 150000;
			break;
		}
		int cityId = GameMain.instance().getCurCityId();
		// calcExpLvl returns [exp within level, level, exp for next level] for the current city;
		// calcLevel turns the first two back into a running total.
		Array expLvl = calcExpLvl(knightId.ToString());
		Array levelInfo = new int[]{0,0,0};
		if(expLvl!=null && expLvl.length>=3)
		{
			int curLevel = Global.INT32(expLvl[1]);
			int curExp = Global.INT32(expLvl[0]);
			levelInfo = impl.calcLevel(curLevel, (long)curExp, (long)upgradeExp, maxLevel);
		}
		return levelInfo;
	}
	
	/// <summary>
	/// internal work body of Caclulate exp information with current user max level
	/// </summary>
	/// <param name="curLevel">
	/// current level of <see cref="System.Int32"/>
	/// </param>
	/// <param name="curExp">
	/// current exp of <see cref="System.Int64"/>
	/// </param>
	/// <param name="exp">
	/// current consumed exp of <see cref="System.Int64"/>
	/// </param>
	/// <param name="maxLevel">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="Array"/>
	/// 1st position value is avialable level
	/// 2nd position value is total exp exchanged, result exp
	/// 3rd position value is a flag of exception meesage
	/// </returns>
	private Array calcLevel(int curLevel, long curExp, long exp, int maxLevel)
	{
		int odd = 0;
		int exg = 0;
		Array result;
		// A knight already above the cap gains nothing: all of the item's exp is reported as
		// overflow and the flag is set.
		if(curLevel > maxLevel)
		{
			odd = (int)exp;
			exg = 1;
			result = new int[]{maxLevel, odd, exg};
		}
		else
		{
			// Reaching level L+1 takes a total of 20 × (1+…+L) = L(L+1)·10 exp. curExg is the
			// total that would pass maxLevel, and curExpCount is the knight's total so far.
			long curExg = maxLevel * ( maxLevel + 1 ) * 10;
			long curExpCount = ((curLevel - 1) * curLevel) * 10 + curExp;
			int availLevel = maxLevel;
			// Example: level 3 with 10 exp gives a total of 70. With 1000 exp and a cap of 10
			// (curExg 1100), 1070 climbs through levels 4 to 10 and stops before 11, where 1100 is
			// needed.
			if(exp + curExpCount < curExg)
			{
				availLevel = curLevel;
				while((long)(availLevel + 1) * availLevel * 10 <= exp + curExpCount)
					availLevel++;
			}
			else
			{
				// Overflow is the exp beyond the cap. The flag is set when it is at least 20% of
				// the item's exp, e.g. 1000 + 500 − 1100 = 400 ≥ 200.
				odd = (int)(exp + curExpCount - curExg);
				if(odd >= exp * 0.2f)
					exg = 1;
			}
			result = new int[]{availLevel, odd, exg};
		}
		return result;
	}
	
	/// <summary>
	/// Request parameters go in the order item id, city, knight and gem cost. The gem cost is
	/// non-zero only when the player holds none of the item.
	/// </summary>
	public override void useExpBoost(int iid, int knightId, ICallable okCallback)
	{
		int cityId = GameMain.instance().getCurCityId();
		int iiid = iid;
		int iknightId = knightId;

		Array parms = new Array();
		parms.Add(iiid);
		parms.Add(cityId);
		parms.Add(iknightId);
		
		//gems cost
		HashObject itemlist = ((Data)Datas.instance()).itemlist();
		int gemscost = 0;		//the number of gems to buy the item when user don't have item itself
		// The gem price applies when the item entry is missing or its count equals "0".
		if(seed["items"]["i" + iiid]==null)
			gemscost = System.Int32.Parse(itemlist["i"+iiid]["price"].Value.ToString());
		else if(Equals(seed["items"]["i"+iiid].Value, "0"))
			gemscost=System.Int32.Parse(itemlist["i"+iiid]["price"].Value.ToString());
		parms.Add(gemscost);
		ICallable callback = new ResultCallback(delegate(HashObject result)
		{
			// A refusal comes here too (no error callback): the item and the knight stay.
			if (!Global.ToBool(result["ok"])) return;
			//substract item
			if(seed["items"]["i" + iiid] != null)
				if(Global.INT32(seed["items"]["i"+iiid])>0) MyItems.instance().subtractItem(iiid);
			
			// cityId was captured when the request was sent, so the reply updates the knight in
			// that city even if the current city has changed since.
			seed["knights"][""+"city" + cityId][""+"knt"+knightId]["experience"].Value = result["experience"].Value + "";
			seed["knights"][""+"city" + cityId][""+"knt"+knightId]["knightLevel"].Value = result["newlevel"].Value;
			if(result["updateSeed"]!=null)
				UpdateSeed.instance().update_seed(result["updateSeed"]);
			((IParser)GearManager.Instance().GearKnights).Parse(seed);
			if(gemscost!=0)
			{
				// Gems count as normal unless the reply carries an isWorldGem value other than
				// false.
				bool isNormal = (result["isWorldGem"]==null || Equals(result["isWorldGem"].Value,false));
				Payment.instance().SubtractGems(gemscost,isNormal);
			}
			if(okCallback!=null)
				okCallback.Call(new object[0]);
		});
		UnityNet.reqGeneralExpBoost(parms,callback,null);
		
	}


    public override void UseUpgrade(int iid, int knightId, ICallable okCallback)
    {
        // Uses the knight's own city rather than the current one. The toast text is looked up
        // before the request is sent.
        Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
        int cityId = knight.CityID;

        Array parms = new Array();
        string txtOk = Data.getArString("ToastMsg.General_AddExpOk");
        parms.Add(iid);
		parms.Add(cityId);
		parms.Add(knightId);
        ICallable callback = new ResultCallback(delegate(HashObject result)
        {
            //substract item
            if (seed["items"]["i" + iid] != null)
                if (Global.INT32(seed["items"]["i" + iid]) > 0) MyItems.instance().subtractItem(iid);

            // The server returns the knight's new name and star, which are copied into the seed
            // before the model is re-parsed.
            seed["knights"]["city" + cityId]["knt" + knightId]["knightName"].Value = result["newName"].Value +"";
            seed["knights"]["city" + cityId]["knt" + knightId]["star"].Value = result["newStar"].Value +"";
            if (result["updateSeed"] != null)
                UpdateSeed.instance().update_seed(result["updateSeed"]);
            ((IParser)GearManager.Instance().GearKnights).Parse(seed);

            MenuMgr.instance.PushMessage(txtOk);
            if (okCallback != null)
                okCallback.Call(new object[0]);
        });
        UnityNet.reqUpgradeGeneral(parms, callback, null);
    }
	
	public override void assignJob(int pos, int kid, ICallable okCallback)
	{
		int iPosition = pos;
		int cityId = GameMain.instance().getCurCityId();
		int iKid = kid;

		Array arParms = new Array();
		arParms.Add(cityId);
		arParms.Add(iKid);
		arParms.Add(iPosition);

		ICallable callbackSuccess = new ResultCallback(delegate(HashObject result)
		{
			// A refusal comes here too (no error callback): the post and the energy stay.
			if (!Global.ToBool(result["ok"])) return;
			// Each assignment uses up one point of the knight's energy, written back as a number.
			seed["knights"]["city" + cityId]["knt" + iKid]["knightEnergy"].Value = (Global.INT32(seed["knights"]["city" + cityId]["knt" + iKid]["knightEnergy"]) - 1);
			
			if(result["updateSeed"]!=null)
				UpdateSeed.instance().update_seed(result["updateSeed"]);
			
			// The post id picks the leader field that receives the knight id.
			if(iPosition == POS_CONSTRUCTION)
				seed["leaders"]["city"+cityId]["politicsKnightId"].Value = "" + iKid;
			else if(iPosition == POS_PRAETORIAN)
				seed["leaders"]["city"+cityId]["combatKnightId"].Value = "" + iKid;
			else if(iPosition == POS_ACADEMIC)
				seed["leaders"]["city"+cityId]["intelligenceKnightId"].Value = "" + iKid;
			else if(iPosition == POS_URBAN)
				seed["leaders"]["city"+cityId]["resourcefulnessKnightId"].Value = "" + iKid;
			
			Quests.instance().checkForElse();
			if(okCallback!=null)
				okCallback.Call(new object[0]);
		});
		UnityNet.reqGeneralAssignJob(arParms,callbackSuccess,null);
	}
	
	
	/// <summary>
	/// Returns [exp within the current level, level, exp for next level]. The amounts per level are
	/// 20, 40, 60, and so on. Example: level 4 with 150 total exp subtracts 20+40+60 = 120, giving
	/// [30, 4, 80].
	/// </summary>
	public override Array calcExpLvl(string kid)
	{		
		int cityId = GameMain.instance().getCurCityId();
		int myExp = Global.INT32(seed["knights"]["city"+cityId]["knt"+kid]["experience"]);
		int curLevel = Global.INT32(seed["knights"]["city"+cityId]["knt"+kid]["knightLevel"]);
		int preLevelExp = 0;
		int expFoeNextLevel = curLevel * 20;
		
		for(int i = 1; i < curLevel; i++){
			preLevelExp += i * 20;
		}
		
		myExp = myExp - preLevelExp;
		return new int[]{myExp, curLevel, expFoeNextLevel};
	}
	
	/// <summary>
	/// Only the knight and city are sent. The post id is used locally to pick which leader field to
	/// reset to 0 after the reply arrives.
	/// </summary>
	public override void unassignKnight(int positionId, int iKnightId, ICallable okCallback)
	{
		int iPositionId = positionId;
		int cityId = GameMain.instance().getCurCityId();

		Array arParms = new Array();
		arParms.Add(iKnightId);
		arParms.Add(cityId);

		ICallable callbackSuccess = new ResultCallback(delegate (HashObject result) {
			Datas d = Datas.instance();
			UpdateSeed.instance().update_seed(result["updateSeed"]);
			if(iPositionId == POS_URBAN)
				seed["leaders"]["city"+cityId]["resourcefulnessKnightId"].Value = "" + 0;
			else if(iPositionId == POS_PRAETORIAN)
				seed["leaders"]["city"+cityId]["combatKnightId"].Value = "" + 0;
			else if(iPositionId == POS_ACADEMIC)
				seed["leaders"]["city"+cityId]["intelligenceKnightId"].Value = "" + 0;
			else if(iPositionId == POS_CONSTRUCTION)
				seed["leaders"]["city"+cityId]["politicsKnightId"].Value = "" + 0;
			
			if(okCallback!=null)
				okCallback.Call(new object[0]);
		});
		UnityNet.reqUnassignKnight(arParms,callbackSuccess,null);
	}
	
	/**
	 * combat%
	 * political%
	 * intellizence%
	 * 
	 */
    public override float combatBonus()
    {
        int cityId = GameMain.instance().getCurCityId();
        int lvl = 0;
        
        HashObject k = seed["knights"]["city" + cityId];
        if(k!=null)
        {
        	k = k["knt" + seed["leaders"]["city" + cityId]["combatKnightId"].Value];
        	if(k!=null)
            	lvl = Global.INT32(k["knightLevel"]);
        }
        return lvl * 0.005f;
    }
    public override float politicsBonus()
    {
        int cityId = GameMain.instance().getCurCityId();
        HashObject knights = seed["knights"]["city" + cityId];
        int lvl = 0;
        if(knights!=null)
        {
        	knights = knights["knt" + seed["leaders"]["city" + cityId]["politicsKnightId"].Value];
        	if(knights!=null)
        		lvl = Global.INT32(knights["knightLevel"]);
        }
        return lvl * 0.005f;
    }
    public override float intelligenceBonus()
    {
        int cityId = GameMain.instance().getCurCityId();
        HashObject knights = seed["knights"]["city" + cityId];
        int lvl = 0;
        if(knights!=null)
        {
        	knights = knights["knt" + seed["leaders"]["city" + cityId]["intelligenceKnightId"].Value];
        	if(knights!=null)
            	lvl = Global.INT32(knights["knightLevel"]);
        }
        return lvl * 0.005f;
    }  
	
	/// <summary>
	/// Puts the knight into the current city, creating the city table if it is missing. It replaces
	/// an existing entry only if that entry carries belongFteId, and returns false rather than
	/// overwrite any other knight.
	/// </summary>
	public override bool InsertFteKnight(HashObject knightObj)
	{
		HashObject knights = null;
		int cityId = GameMain.instance().getCurCityId();
		if(seed["knights"]["city" + cityId] != null)
			knights = seed["knights"]["city" + cityId];
		else
		{	
			knights = new HashObject();
			seed["knights"]["city" + cityId] = knights;
		}
		
		int knightId = Global.INT32(knightObj["knightId"]);
		HashObject matchedKnight = knights["knt" + knightId];
		if(matchedKnight == null || (matchedKnight["belongFteId"] != null))
		{
			knights["knt" + knightId] = knightObj;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True if any knight in the current city has a belongFteId field.
	/// </summary>
	public override bool HasFteKnight()
	{
		int cityId = GameMain.instance().getCurCityId();
		Array allKnights = (object[])Global.GetObjectValues(seed["knights"]["city"+cityId]);
		int size = allKnights.length;
		HashObject existFTEKnight = null;
		for(int i=0;i<size;i++)
		{
			if((allKnights[i] as HashObject)["belongFteId"] != null)
			{
				existFTEKnight = allKnights[i] as HashObject;
				break;
			}
		}
		return existFTEKnight != null;
	}
	
	/// <summary>
	/// Removes the entry with that id from the current city whether or not it has belongFteId.
	/// </summary>
	public override void RemoveFteKnight(HashObject knightObj)
	{
		int cityId = GameMain.instance().getCurCityId();
		HashObject knights = seed["knights"]["city"+cityId];
		if(knights != null)
		{
			int knightId = Global.INT32(knightObj["knightId"]);
			knights.Remove("knt" + knightId);
		}
	}
	
	
	/// <summary>
	/// Returns null, not an empty array, when the city has no knights; otherwise ids come in
	/// getGenerals' level order.
	/// </summary>
	public override int[] GetGeneralIDs()
	{
		Array arr = getGenerals();
		int len = arr.length;
		if(len <= 0) return null;
		int[] ids = new int[len];
		for(int i = 0; i < len; ++i) ids[i] = Global.INT32((arr[i] as HashObject)["knightId"]);
		return ids;
	}
	
	/// <summary>
	/// Exchange sort by knightLevel, highest first. Knights of equal level are not ordered further.
	/// </summary>
	public override Array getGenerals()
	{
		int cityId = GameMain.instance().getCurCityId();
		Array arr = (object[])Global.GetObjectValues(seed["knights"]["city"+cityId]);
		int len = arr.length;
		HashObject tmp = null;
		for(int i=0; i<len-1; ++i) {
			for(int j=i+1; j<len; ++j) {
				if(Global.INT32((arr[i] as HashObject)["knightLevel"]) < Global.INT32((arr[j] as HashObject)["knightLevel"])) {
					tmp = arr[i] as HashObject;
					arr[i] = arr[j];
					arr[j] = tmp;
				}
			}
		}
		return arr;
	}
	
	/// <summary>
	/// Walks backward so that removing an entry does not shift the ones still to be checked.
	/// </summary>
	public override Array getUnassignedGenerals()
	{
		int cityId = GameMain.instance().getCurCityId();
		HashObject leaders = seed["leaders"]["city"+cityId];
		Array arr = getGenerals();
		for(int i=arr.length - 1; i>=0; --i) {
			HashObject k = (arr[i] as HashObject);
			if(Global.INT32(k["knightId"]) == Global.INT32(leaders["politicsKnightId"])) arr.Remove(k);
			else if(Global.INT32(k["knightId"]) == Global.INT32(leaders["combatKnightId"])) arr.Remove(k);
			else if(Global.INT32(k["knightId"]) == Global.INT32(leaders["intelligenceKnightId"])) arr.Remove(k);
			else if(Global.INT32(k["knightId"]) == Global.INT32(leaders["resourcefulnessKnightId"])) arr.Remove(k);
		}
		return arr;
	}
	
	/// <summary>
	/// Builds four rows in the order Urban, Praetorian, Academic, Construction. Each row holds its
	/// post id, localized label and tooltip, the holder's kid, and a display name. A kid of 0
	/// yields an empty name from getKnightName before GeneralHelper formats it.
	/// </summary>
	public override Array getLeaders()
	{
		int cityId = GameMain.instance().getCurCityId();
		int orderId = GameMain.instance().getCurCityOrder();
		HashObject leaders = seed["leaders"]["city"+cityId];
		Datas d = Datas.instance();
		Array arr = new Hash[]{
			new Hash{{"positionId",POS_URBAN},{"position",Data.getArString("Common.Urban")},
							{"info",Data.getArString("Generals.UrbanToolTip")},{"incumbent",""},
							{"kid",leaders["resourcefulnessKnightId"].Value}},
			new Hash{{"positionId",POS_PRAETORIAN},{"position",Data.getArString("Common.Praetorian")},
							{"info",Data.getArString("Generals.PraetorianToolTip")},{"incumbent",""},
							{"kid",leaders["combatKnightId"].Value}},
			new Hash{{"positionId",POS_ACADEMIC},{"position",Data.getArString("Common.Academic")},
							{"info",Data.getArString("Generals.AcademicToolTip")},{"incumbent",""},
							{"kid",leaders["intelligenceKnightId"].Value}},
			new Hash{{"positionId",POS_CONSTRUCTION},{"position",Data.getArString("Common.Construction")},
							{"info",Data.getArString("Generals.ConstructionToolTip")},{"incumbent",""},
							{"kid",leaders["politicsKnightId"].Value}}
		};
		(arr[0] as Hashtable)["incumbent"] = GeneralHelper.getKnightShowName(getKnightName(Global.INT32(leaders["resourcefulnessKnightId"])), orderId);
		(arr[1] as Hashtable)["incumbent"] = GeneralHelper.getKnightShowName(getKnightName(Global.INT32(leaders["combatKnightId"])), orderId);
		(arr[2] as Hashtable)["incumbent"] = GeneralHelper.getKnightShowName(getKnightName(Global.INT32(leaders["intelligenceKnightId"])), orderId);
		(arr[3] as Hashtable)["incumbent"] = GeneralHelper.getKnightShowName(getKnightName(Global.INT32(leaders["politicsKnightId"])), orderId);
		return arr;
	}
	
	public override int getLeadersalary(int generalId)
	{
		return getLeadersalary(generalId, GameMain.instance().getCurCityId());
	}
	
	/// <summary>
	/// Salary is level × salaryRate, e.g. level 15 at rate 20 gives 300. It is 0 for id 0 or for a
	/// knight not in that city.
	/// </summary>
	public virtual int getLeadersalary(int generalId, int cityId)
	{
		if(generalId == 0) return 0;
		Array arr = (object[])Global.GetObjectValues(seed["knights"]["city"+cityId]);
		foreach(HashObject k in arr) {
			if(Global.INT32(k["knightId"]) == generalId) {
				return Global.INT32(k["knightLevel"]) * salaryRate;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Adds the four leader posts' salaries for the given city; a vacant post holding 0 adds
	/// nothing.
	/// </summary>
	public override long getLeadersalarySum(int cityId)
	{
		Array ar = new int[]{0, 0, 0, 0};
		HashObject leaders = seed["leaders"]["city"+cityId];
		ar[0] = Global.INT32(leaders["politicsKnightId"]);
		ar[1] = Global.INT32(leaders["combatKnightId"]);
		ar[2] = Global.INT32(leaders["intelligenceKnightId"]);
		ar[3] = Global.INT32(leaders["resourcefulnessKnightId"]);
		
		int sum = 0;
		for(int n = 0; n < ar.length; ++n) {
			sum += getLeadersalary((int)ar[n], cityId);
		}
		return sum;
	}
	
	public override int getLeaderSalaryRate()
	{
		return salaryRate;
	}
	
	/// <summary>
	/// Slots are checked in the order politics, combat, intelligence, resourcefulness, and the
	/// first match wins. It returns -1 when the knight holds no post.
	/// </summary>
	public override int getPosition(string kid)
	{
		int cityId = GameMain.instance().getCurCityId();
		HashObject leaders = seed["leaders"]["city"+cityId];
		if(Global.INT32(kid)==Global.INT32(leaders["politicsKnightId"])) 
			return POS_CONSTRUCTION;
		else if(Global.INT32(kid)==Global.INT32(leaders["combatKnightId"]))
			return POS_PRAETORIAN;
		else if(Global.INT32(kid)==Global.INT32(leaders["intelligenceKnightId"])) 
			return POS_ACADEMIC;
		else if(Global.INT32(kid)==Global.INT32(leaders["resourcefulnessKnightId"])) 
			return POS_URBAN;
		else 
			return -1;
	}
	
	public override string getKnightName(int id) 
	{
		return getKnightName(id, 0);
	}
	
	/// <summary>
	/// A cityId of 0 or less means the current city. It returns an empty string for id 0 or when no
	/// knight matches.
	/// </summary>
	public override string getKnightName(int id, int cityId)
	{
		if(id == 0) return string.Empty;
		int cid = GameMain.instance().getCurCityId();
		if(cityId > 0) cid = cityId;
		Array k = (object[])Global.GetObjectValues(seed["knights"]["city"+cid]);
		foreach(HashObject ko in k) {
			if(Global.INT32(ko["knightId"]) == id) {
				return (ko["knightName"].Value as string);
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Refreshes the position list and general tab only if the general menu is open, reading
	/// through General.instance().
	/// </summary>
	public override void NotifyLeadersChange()
	{
		Menu m = MenuMgr.instance.GetMenu("GeneralMenu") as Menu;
		if(m != null)
		{
			((m as GeneralMenu)).positionList.SetData(General.instance().getLeaders());
			((m as GeneralMenu)).generalTab.setListData(General.instance().getGenerals());
		}
	}

	/// <summary>
	/// Adapts a one-argument handler to ICallable for UnityNet. The first call argument is passed
	/// as a HashObject, or null when there is none or it is another type.
	/// </summary>
	private class ResultCallback : ICallable
	{
		private readonly Action<HashObject> handler;

		public ResultCallback(Action<HashObject> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler(args != null && args.Length > 0 ? args[0] as HashObject : null);
			return null;
		}
	}

}
