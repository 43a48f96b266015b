/*
 * Models one PVE map built from a config HashObject. Its levels are indexed by id in Levels and
 * kept in numeric order in levelIds, and _CurLevel marks the level the player works on next.
 * Progress arrives through updatePastLevels on load and through activeNextLevel after each win;
 * both set each level's showState and the showBossAvatar flag by position, and activeNextLevel
 * asks PVEManager to open the next chapter once the final map is passed. syncKeyNums and the
 * unlock fields track keys toward unlocking the next map. ActiveBoss and DeactiveBoss manage an
 * extra alliance boss stage reachable through getLevelByid, and MapScore holds previous and new
 * scores per level.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class PVEMap
{
    public int Id;
    public string title;
    public string bgImage;
    public string lineImage;
	private bool locked = false;
	public MapScore       score ;
    public int       curChapterId ;
	public HashObject Historydata;
	
	private PVELevel	_CurLevel = null;
	private PVELevel	_BossMap = null;
	
	public long[]	 levelIds;
	public Hashtable Levels;
	
	public bool 	passedAll = false;
	public bool 	showBossAvatar = false;	
	public int 		unlock_next_keys = 0;
	public int 		unlock_nextmap_gem = 0;
	public bool 	unlock_nextMap = false;
	public int		curKeys = 0;
	public bool 	showKey = false;
	public bool        playKeyAnim = false;
	public bool        showFadeIn = false;
	public bool        showExit = false;
	public bool        unlockAnimDone = false;
	public bool        openAllianceBoss = false;
	public bool        bossShowFirst = false;
	public bool        bossShowed = false;
	public int         allianceBossID = 0;
	public int         allianceBossTrueID = 0;
	public PVELevel    allianceBossLevel = null;
	public bool        allianceBossLoded = false;
	public long        allianceBossLevelID = 0;
	public int         periodRewardItemId = 0;
	public int         periodRewardItemCount = 0;
	public int         abx = 0;
	public int         aby = 0;
	public BossInfo    allianceBoss = null;
    public int campaignType = 0;

    public PVEMap(HashObject data, int campaignType)
    {
        // This goes through the CampaignType property, which stores into the public campaignType
        // field that MapScore reads.
        CampaignType = campaignType;

		bossShowFirst = true;
		bossShowed = false;
		openAllianceBoss = false;
		allianceBossLoded = false;
		allianceBoss = null;
		score = new MapScore ();
        passedAll = false;
        showExit = false;
        showBossAvatar = false;
        showKey = false;
		playKeyAnim = false;
		unlock_nextMap = false;
		unlockAnimDone = false;
		showFadeIn = false;

        Id = fortress.Global.INT32(data["attributes"]["id"]);
		bgImage = data["attributes"]["backgd"].Value as string;
		lineImage = data["attributes"]["mpath"].Value as string;
		// The chapter is the id divided by 1000 in integer arithmetic, e.g. map 12003 belongs to
		// chapter 12.
		curChapterId = Id/1000;
		
		// A missing unlock_nextlv_keys or unlock_nextmap_gem is stored as -1; syncKeyNums copies
		// unlock_next_keys into curKeys when the next map unlocks.
		if (data ["attributes"] ["unlock_nextlv_keys"]!=null)
			unlock_next_keys = fortress.Global.INT32(data ["attributes"] ["unlock_nextlv_keys"].Value);
		else
			unlock_next_keys = -1;
		if (data ["attributes"] ["unlock_nextmap_gem"]!=null)
			unlock_nextmap_gem = fortress.Global.INT32(data ["attributes"] ["unlock_nextmap_gem"].Value);
		else
			unlock_nextmap_gem = -1;
		Locked = true;
		_CurLevel = null;
		_BossMap = null;

		// key of the level sort as int64, can not compare as string
		UnityScript.Lang.Array levelKeys = _Global.GetObjectKeys (data ["levels"]);
        // Ascending numeric order makes levelIds[0] the first level and the last entry the final
        // one, which every position check below relies on.
        levelKeys.Sort(delegate(object obja, object objb) { return fortress.Global.INT64(obja).CompareTo(fortress.Global.INT64(objb)); });
		Levels = new Hashtable ();
		levelIds = new long[levelKeys.length];
		// Each level gets this map's campaign type and id. Hashtable.Add throws if two keys yield
		// the same level Id.
		for (int i=0; i<levelKeys.length; i++)
        {
            PVELevel lv = new PVELevel(data["levels"][levelKeys[i] as string]);
			lv.CampaignType = CampaignType;
			lv.curMapID = Id;
            long lid = lv.Id;
			levelIds[i] = lid;
            Levels.Add(lid, lv);
			
			// Only the first boss-type level in id order becomes BossLevel.
			if (lv.type == "boss" && _BossMap == null)
			{
				_BossMap = Levels[lid] as PVELevel;
			}		
		}
		// abx and aby are read without a null check and are later passed to PVEManager when the
		// alliance boss stage is built.
		abx = fortress.Global.INT32 (data ["attributes"] ["abx"].Value);
		aby = fortress.Global.INT32 (data ["attributes"] ["aby"].Value);
		// The reward fields keep 0 when absent.
		if (data ["attributes"] ["map_reward_id"] != null)
						periodRewardItemId = fortress.Global.INT32(data ["attributes"] ["map_reward_id"].Value);
		if (data ["attributes"] ["map_reward_count"] != null)
						periodRewardItemCount = fortress.Global.INT32(data ["attributes"] ["map_reward_count"].Value);
    }
	
	// lock
	public virtual bool Locked {
		get {
			return locked;
		}
		set {
			locked = value;
		}
	}
    public virtual int CampaignType
    {
        get
        {
            return campaignType;
        }
        set
        {
            campaignType = value;
        }
    }

	public virtual string Name{
		get {
			return fortress.Data.getArString("pve_title.m_"+this.Id);
		}
	}
	
	/// <summary>
	/// True only when every level is in the normal render state; a map without levels counts as
	/// finished.
	/// </summary>
	public virtual bool Finished()
	{
		foreach(DictionaryEntry item in Levels)
		{
			PVELevel levelItem = item.Value as PVELevel;
			if (levelItem.showState != PVELevel.renderState.normal) 
				return false;
		}
		return true;
	}

	/// <summary>
	/// Checks the first level in id order, and returns false for a map with no levels.
	/// </summary>
	public virtual bool HasPassedFirstLevel()
	{
		if (Levels.Count > 0)
		{
			long lid = levelIds[0];
			PVELevel lv = Levels[lid] as PVELevel;
			return lv.passed;
		}
		return false;
	}
	
	// key nums for unlock next map and map complete
	public virtual void syncKeyNums( HashObject src) {
		
		// key_dropped starts the key animation and activated alone decides showKey. A map_unlocked
		// of 1 sets curKeys to the unlock requirement and unlocks the map, instead of adding the
		// dropped keys.
		if (src==null) return ;
		// key in level update
		if (fortress.Global.INT32(src["key_dropped"].Value)!=0)
						playKeyAnim = true;
		
		if (fortress.Global.INT32(src["activated"].Value)!=0)
						showKey=true;
		else
			showKey=false;
		unlock_nextMap = (fortress.Global.INT32(src ["map_unlocked"].Value) == 1);
		if (unlock_nextMap) {
			curKeys = unlock_next_keys;
			Locked = false;
				} else if (fortress.Global.INT32(src ["key_dropped"].Value) != 0) {
			curKeys += fortress.Global.INT32(src ["key_dropped"].Value);
		}
	}

	public virtual void syncHistoryScore(ulong mhs, HashObject lhss)
	{
				score.mergeDataFrom (mhs,lhss,this);
	}

	/// <summary>
	/// Both objects carry the new score in stt, and lhsobj also names the level in lid. The old map
	/// score moves to lMapScore before newMapScore takes the new value.
	/// </summary>
	public virtual void updateHighScore(HashObject lhsobj, HashObject mhsobj) {

		long lid = fortress.Global.INT64(lhsobj["lid"].Value);
		long mhs = fortress.Global.INT64(mhsobj["stt"].Value);
		long lhs = fortress.Global.INT64(lhsobj["stt"].Value);
		
		score.lMapScore = score.newMapScore;
		score.newMapScore = (ulong)mhs;
		
		PVELevel lvl = getLevelByid(lid);
		// With an existing record, the previously highlighted entry settles its last score first.
		// This level's record then shifts newScore into lScore and takes the new score and the
		// highlight.
		if (score.haslRecord(lid)) {
			
			levelScore liscore = score.getHilightItem();
			if (liscore != null) {
				liscore.highlight = false;
				liscore.lScore = liscore.newScore;
			}
			
			liscore = score.getlRecord(lid);
			liscore.lScore = liscore.newScore;
			liscore.newScore = (ulong)lhs;
			liscore.highlight = true;

		} else {
			// With no record yet, the old last entry gets its line, the highlight moves off the
			// prior entry, and the level is appended with a previous score of 0.
			levelScore liscore = score.getLastItem();
			if (liscore != null)
				liscore.showLine = true;
			liscore = score.getHilightItem();
			if (liscore != null) {
				liscore.highlight = false;
				liscore.lScore = liscore.newScore;
			}
			
			levelScore newscore = new levelScore();
			newscore.lId = lid;
			newscore.showLine = false;
			newscore.highlight = true;
			newscore.lScore  = 0;
			newscore.newScore  = (ulong)lhs;
			score.lScores.Add(newscore);
		}
	}

	/// <summary>
	/// If the existing boss level's bossTypeID matches bossID, it is reused and only lastTime is
	/// refreshed; otherwise it is replaced by a level built from the fresh data. The stage is kept
	/// in allianceBossLevel, and the method always returns null.
	/// </summary>
	private PVELevel CreateAllianceBoss(int bossID , int campaignType)
	{
		long lID = fortress.Global.INT64(allianceBossLevelID);
		int lLvl = fortress.Global.INT32(allianceBoss.level);
		int lBossID = fortress.Global.INT32(allianceBoss.bossID);
		long lLastTime = fortress.Global.INT64(allianceBoss.lastTime);
		HashObject data = PVEManager.instance().CreateAllianceBossDataForPVELevel (lID ,Id, lBossID, lLvl, lLastTime, 9999, abx, aby, 0,campaignType, allianceBoss);
		
		
		if (allianceBossLevel != null && allianceBossLevel.bossTypeID == fortress.Global.INT64(bossID))
		{
			allianceBossLevel.lastTime = fortress.Global.INT64(allianceBoss.lastTime);
		}
		else
		{
			allianceBossLevel = new PVELevel(data);
			allianceBossLevel.curMapID = Id;
			
		}
		allianceBossLoded = true;

		return null;
	}

	/// <summary>
	/// Reactivating with the same bossTrueID after its stage is built only refreshes the open flag and id. The boss stage is
	/// built only when the boss data set has finished loading.
	/// </summary>
	public virtual void ActiveBoss(int bossID , int bossTrueID, long lastTime, int campaignType)
	{
		bool dataInited = true ;
		PVEMap map = this ;

		openAllianceBoss = true;
		allianceBossID = bossID;
		if (allianceBossTrueID == bossTrueID && allianceBossLoded)
			return;
		allianceBossTrueID = bossTrueID;
		bossShowFirst = true;

		// If the boss data set is not loaded yet, allianceBossTrueID is already recorded but
		// allianceBossLoded stays false, so a later call with the same ids still builds the stage.
		if (AllianceBossGDS.instance ().bInitOK == dataInited) {
			allianceBoss = AllianceBossGDS.instance ().getBossByID (bossID);
			allianceBoss.lastTime = lastTime.ToString ();
			// The stage id appends 001 to the map id, e.g. map 12003 gives 12003001, which
			// getLevelByid recognizes.
			allianceBossLevelID = fortress.Global.INT64( Id.ToString() + "001");
			map.CreateAllianceBoss(bossID, campaignType);
		}

		
	}
	
	/// <summary>
	/// Clears every boss flag and id, so the next ActiveBoss rebuilds the stage even for the same
	/// bossTrueID.
	/// </summary>
	public virtual void DeactiveBoss()
	{
		openAllianceBoss = false;
		bossShowFirst = false;
		bossShowed = false;
		allianceBossLevel = null;
		allianceBossLoded = false;
		allianceBossID = 0;
        allianceBossTrueID = 0;
	}

	public virtual void mergeHistoryData(HashObject data)
	{
		Historydata = data;
	}
	
	/// <summary>
	/// Puts the first level in focus and locks the second. The boss avatar shows when the map has
	/// at most two levels. Unlike setToDefaultState, it also starts the fade-in and marks the
	/// unlock animation done.
	/// </summary>
	public virtual void set2FirstShow()
	{
		if (levelIds.Length == 0) return;
		
		Locked = false;
		showFadeIn = true;
		long lid = levelIds[0];
		PVELevel lv = Levels[lid] as PVELevel;
		lv.showState = PVELevel.renderState.hilight;
		lv.ScoreDetail.mergeData(lid);
		_CurLevel = lv;
		if (levelIds.Length > 1) {
			(Levels [levelIds [1]] as PVELevel).showState = PVELevel.renderState.locked;
			if (levelIds.Length <= 2)
				showBossAvatar = true;
		} else
			showBossAvatar = true;
		
		unlockAnimDone = true;
	}

	/// <summary>
	/// Same layout as set2FirstShow, without the fade-in and animation flags; a map without levels
	/// is left untouched.
	/// </summary>
	public virtual void setToDefaultState()
	{
		if (levelIds.Length == 0) return;
		
		Locked = false;
		long lid = levelIds[0];
		PVELevel lv = Levels[lid] as PVELevel;
		lv.showState = PVELevel.renderState.hilight;
		lv.ScoreDetail.mergeData(lid);
		_CurLevel = lv;
		if (levelIds.Length > 1) 
		{
			(Levels[levelIds[1]] as PVELevel).showState = PVELevel.renderState.locked;
			if (levelIds.Length <= 2)
				showBossAvatar = true;
		}
		else
			showBossAvatar = true;
		
	}

	/// <summary>
	/// True when no level is current: after construction, after resetCurlevel, or once the final
	/// level is won.
	/// </summary>
	public virtual bool isLastLevel()
	{
		return (_CurLevel == null);
	}

	/// <summary>
	/// With no current level, it only marks the map passed. Otherwise, winning the current level
	/// settles it, unlocks the next one and reveals the one after. E.g. with levels [A,B,C,D] and B
	/// current: B goes to h2normal, C becomes current with unlock, D gets firstshow, and since B's
	/// index 1 equals 4-3 the boss avatar appears.
	/// </summary>
	public virtual void  activeNextLevel(long levelId)
	{
		if(_CurLevel == null)
		{
			passedAll = true;
		}
		else
		{
            int index = Array.IndexOf(levelIds, _CurLevel.Id);

			// Winning the last level in order marks the map passed, whether or not it is the
			// current one.
			if (levelId == levelIds[levelIds.Length-1])
			{
				passedAll = true;
			}
			
            if (levelId == _CurLevel.Id && _CurLevel.Id <= levelIds[levelIds.Length - 1])
			{
				if (_CurLevel.showState != PVELevel.renderState.normal)
					_CurLevel.showState = PVELevel.renderState.h2normal;
                // For the last level, clearing _CurLevel here is what makes isLastLevel true,
                // because the next-level branch below is skipped when its index is the final one.
                if (_CurLevel.Id == levelIds[levelIds.Length-1])
					_CurLevel = null;

                if (index < levelIds.Length - 1)
				{
                    long lid = levelIds[index + 1];
					if (Levels.Contains(lid))
					{
						_CurLevel = Levels[lid] as PVELevel;
						_CurLevel.showState = PVELevel.renderState.unlock;
                        if (index < levelIds.Length - 2)
						{
							// show first level
                            long firstLid = levelIds[index + 2];
							if (Levels.Contains(firstLid))
								(Levels[firstLid] as PVELevel).showState = PVELevel.renderState.firstshow;
                            if (index == levelIds.Length - 3)
							{
								showBossAvatar = true;
							}
						}
						else
						{
							showBossAvatar = true;
						}
					}
				}
			}
			else if (levelId == _CurLevel.Id)
			{
				_CurLevel.showState = PVELevel.renderState.normal;
				_CurLevel = null;
			}

            // Chapter advancement runs only when a current level existed; with none, passedAll is
            // set but PVEManager is not told.
            if (passedAll && PVEManager.instance().IsFinalMap(curChapterId, Id, CampaignType))
            {
                PVEManager.instance().activeNextChapter(curChapterId, CampaignType);
            }
		}
	}
	
	/// <summary>
	/// Rebuilds progress from server level records keyed by level id, each with wincnt and
	/// optionally status and npc_life.
	/// </summary>
	public virtual void updatePastLevels(HashObject levelsObj)
	{
		if (levelIds.Length == 0 || Levels.Count == 0) return;
		
		long lid = levelIds[0];
		// key of the level sort as int64, can not compare as string
		UnityScript.Lang.Array levelKeys = _Global.GetObjectKeys (levelsObj);
        levelKeys.Sort(delegate(object obja, object objb) { return fortress.Global.INT64(obja).CompareTo(fortress.Global.INT64(objb)); });
        // passedAll is set from the final level's wincnt only when the server lists as many levels
        // as the map has; otherwise it keeps its old value.
        if (levelKeys.length == Levels.Count)
		{
			long lv = levelIds[levelIds.Length-1];
			if (levelsObj[""+lv] !=null && levelsObj[""+lv]["wincnt"] != null) 
			if(fortress.Global.INT32(levelsObj[""+lv]["wincnt"])==0) 
			{
				passedAll = false;
			} else {
				passedAll = true;
			}
			else
						passedAll = false;
			
		}

		for (int i=0; i<levelKeys.length; i++)
		{
            long curLid = fortress.Global.INT64(levelKeys[i]);
			if (Levels.Contains (curLid)) 
			{
				PVELevel levelItem = Levels[curLid] as PVELevel;
				levelItem.ScoreDetail.mergeData(curLid, levelsObj[levelKeys[i] as string]);
                // A level counts as passed when its wincnt is non-zero.
                levelItem.passed = (fortress.Global.INT32(levelsObj[levelKeys[i] as string]["wincnt"]) != 0);
				// A missing status or a status of 0 restores full BossHP; any other status takes
				// the remaining npc_life.
				if (levelsObj[levelKeys[i] as string]["status"] != null)
				{
					if (fortress.Global.INT32(levelsObj[levelKeys[i] as string]["status"])== 0)
						levelItem.curBossHP = levelItem.BossHP;
					else
						levelItem.curBossHP =fortress.Global.INT64( levelsObj[levelKeys[i] as string]["npc_life"]);
				}
				else 
				{
					levelItem.curBossHP = levelItem.BossHP;
				}	

				levelItem.isStoryShow = true;
				// lid ends as the highest won level in id order, and stays at the first level when
				// none is won. A record without wincnt is shown as normal and counts as reached.
				if(levelsObj[""+curLid]!=null && levelsObj[""+curLid]["wincnt"]!=null)
						if(fortress.Global.INT32(levelsObj[""+curLid]["wincnt"])==0){
											levelItem.showState = PVELevel.renderState.hilight;
										}else{
											levelItem.showState = PVELevel.renderState.normal;
											lid = curLid;
										}
				else {
						levelItem.showState = PVELevel.renderState.normal;
						lid = curLid;
					}
			}
		}
		
		int index = Array.IndexOf<long>(levelIds, lid);


        // Picks the next playable level: the first level if it is still unwon, else the one after
        // lid. E.g. with [A,B,C,D] and A and B won, lid is B at index 1, so C becomes current and
        // highlighted, D is locked, and because index 1 equals 4-3 the boss avatar shows.
        if (!passedAll && index < levelIds.Length - 1)
		{
			PVELevel lv1Obj = Levels[levelIds[0]] as PVELevel;
			long curUnlockId = 0;
 			if ( levelIds [0] == lid && lv1Obj.showState == PVELevel.renderState.hilight ) {
				curUnlockId = levelIds[0];
			} else {
                curUnlockId = levelIds[index + 1];
			} 
			_CurLevel = Levels [curUnlockId] as PVELevel;
			_CurLevel.ScoreDetail.mergeData (curUnlockId);
			_CurLevel.isStoryShow = false;
			_CurLevel.showState = PVELevel.renderState.hilight;
			
			int curUIndex = Array.IndexOf(levelIds, curUnlockId);
			// When the unlocked level is the last one there is nothing to lock, so only the boss
			// avatar is shown.
			if (curUIndex < levelIds.Length - 1 && curUIndex >= 0)
			{
                long lid1 = levelIds[curUIndex + 1];
                if (Levels.Contains(lid1))
                    (Levels[lid1] as PVELevel).showState = PVELevel.renderState.locked;
				if (index == levelIds.Length - 3)
				{
					showBossAvatar = true;
				}
			}
			else
				showBossAvatar = true;
			
		}
	}

	// current level
	public virtual void setCurLevel(long levelId)
	{
		// Ids not in Levels, including the alliance boss stage id, leave the current level
		// unchanged.
		if (Levels.Contains(levelId))
			_CurLevel = Levels[levelId] as PVELevel;
	}

	public virtual void resetCurlevel()
	{
		_CurLevel = null;
	}
	
	// get PVELevel
	public virtual PVELevel CurrentLevel{
		get {
			return _CurLevel;
		}
	}
	
	public virtual PVELevel BossLevel{
		get {
			return _BossMap;
		}
	}
	
	/// <summary>
	/// Falls back to the alliance boss stage, which is not stored in Levels.
	/// </summary>
	public virtual PVELevel getLevelByid(long levelId)
	{
        if (Levels.Contains(levelId))
            return Levels[levelId] as PVELevel;
        else if (levelId == allianceBossLevelID)
            return allianceBossLevel;
        else
            return null;
	}
	
	/// <summary>
	/// index is a position in levelIds and must be within its bounds, or the array access throws.
	/// </summary>
	public virtual PVELevel getLevelByOrder(int index)
	{
		if (Levels.Contains(levelIds[index]))
			return Levels[levelIds[index]] as PVELevel;
		else
			return null;
	}

	public virtual bool IsLocked
	{
		get{ return Locked;}
	}
	
	/// <summary>
	/// The checks run in this order, so the second-to-last level reports pre before first is
	/// tested. In a two-level map the first level is pre, and in a one-level map it is last.
	/// </summary>
	public virtual PVEManager.lItemPos getItemPos(long lid)
	{
		if (!Levels.Contains(lid))
			return PVEManager.lItemPos.none;
		
		for (int i=0; i<levelIds.Length; i++)
		if(levelIds[i] == lid)
		{
				if (i == levelIds.Length - 2)
					return PVEManager.lItemPos.pre;
				if (i == levelIds.Length-1)
					return PVEManager.lItemPos.last;
				if (i == 0)
					return PVEManager.lItemPos.first;
				else
					return PVEManager.lItemPos.normal;
		}
		return PVEManager.lItemPos.preLvlLocked;
		
	}

	/// <summary>
	/// Walks levelIds in order; a map with no levels counts as clear.
	/// </summary>
	public virtual bool IsAllLevelClear()
	{
		foreach (long i in levelIds) {
			PVELevel lvl =Levels[i] as PVELevel;
			if(!lvl.passed) 
			{
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// lScore holds the score before the latest update and newScore the latest one. highlight marks the
/// entry that updateHighScore touched most recently.
/// </summary>
[Serializable]
 public class levelScore{
		public long 		   lId;
    	public ulong 		   lScore;
    	public ulong 		   newScore;
		public bool 		   highlight;
    	public bool 		   showLine;
    	public int 		   CampaignType;
		
}
 
/// <summary>
/// Keeps a map's previous and latest total score, plus levelScore entries in level order.
/// </summary>
[Serializable]
public class MapScore{
		public ulong 		   lMapScore;
        public ulong 		 	newMapScore;
    	public UnityScript.Lang.Array 			lScores;
    	public int 				campaignType = 0;

		public MapScore(){
			lScores = new UnityScript.Lang.Array();
			lMapScore = 0;
			newMapScore = 0;
		}
		
		/// <summary>
		/// Resets both map scores to mhs and rebuilds the entries in level order from lhss, keyed
		/// by level id. A null lhss leaves the list empty, and the first level without an entry
		/// ends the list there.
		/// </summary>
		public virtual void mergeDataFrom(ulong mhs, HashObject lhss, PVEMap map)
		{
			lScores.Clear ();
			lMapScore = mhs;
			newMapScore = mhs;
			if (lhss == null) return;
			
			campaignType = map.campaignType;
			int reallev = map.levelIds.Length;
			int len = lhss.Table.Count;
			for(int i=0; i<reallev; i++)
			{
                PVELevel curLevel = map.Levels[map.levelIds[i]] as PVELevel;
                long lid = curLevel.Id;
				if(lhss[""+lid] == null) return;
				levelScore item = new levelScore();
				item.lId = lid;
				// Only the entry at the position of the last server record has no line; e.g. with
				// 3 records, the third entry's showLine is false.
				item.showLine = (i==len-1)?false:true;
				item.highlight = false;
                item.lScore = (ulong)fortress.Global.INT64(lhss[""+item.lId]["stt"].Value);
				item.newScore = item.lScore;
				item.CampaignType = curLevel.CampaignType;
				lScores.Add(item);
			}
		}
		
		/// <summary>
		/// Looks the level up by id within the given campaign and passes it to the main UI's report
		/// opener.
		/// </summary>
		public virtual void OpenReport(long lid, int campaignType)
		{
			PVELevel curLevel = PVEManager.instance ().getLevelbyId (lid, campaignType);
			MenuMgr.instance.MainChrom.opemPVEReportLater(curLevel);
		}
		
		/// <summary>
		/// Linear scan by lId; getlRecord below returns null when the id is absent, and
		/// getHilightItem returns the first highlighted entry.
		/// </summary>
		public virtual bool haslRecord(long lid)
		{
			for(int i=0; i<lScores.length; i++)
			{
				levelScore item = lScores[i] as levelScore;
				if(item.lId == lid) return true;
			}
			return false;
		}
		

		public virtual levelScore  getlRecord(long lid)
		{
			for(int i=0; i<lScores.length; i++)
			{
				levelScore item = lScores[i] as levelScore;
				if(item.lId== lid) return item;
			}
			return null;
		}
		
		public virtual levelScore getLastItem()
		{
			if (lScores.length == 0)
				return null;
			levelScore last = lScores[lScores.length-1] as levelScore;
			return last;
		}
		
		public virtual levelScore getHilightItem()
		{
			for(int i=0; i<lScores.length; i++)
			{
				levelScore item = lScores[i] as levelScore;
				if(item.highlight) return item;
			}
			return null;
		}
		
		public virtual long getLSbyLid(long lid)
		{
			for(int i=0; i<lScores.length; i++)
			{
				levelScore item = lScores[i] as levelScore;
				if(item.lId == lid) return (long)item.newScore;
			}
			// When nothing is found, ulong.MaxValue is converted without an overflow check, which
			// is -1 as a long.
			return unchecked((long)ulong.MaxValue);
		}
	}
