/*
 * Builds one PVE chapter from server data. Maps holds the chapter's maps keyed by id, and mapIds
 * holds the same ids in ascending order of their keys; every positional lookup (first, previous,
 * next, final, order) relies on that order. CheckPastPveData requests the chapter history and,
 * through HistoryCallback, passes the reply to updatePastMapAndLevels. That method unlocks played
 * maps, sets key and exit flags, decides passedAll and picks _CurMap. With no history it falls
 * back to setInitState or setToDefaultState, which act only on the first map.
 */
using fortress;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
public class PVEChapter
{
	public int Id;
	public int groupID;
	public int prevChapterID;
	public int nextChapterID;
	public bool bGroupSep;
	public bool Locked;
	public PVEMap _CurMap;
	public Hashtable Maps;
	public int[] mapIds;
	public HashObject narrative;
	public bool hasSyncHistory;
	public bool passedAll;
	public bool bCurrent;
	public bool isPeriodPVE;

    private int campaignType;
    
    public int CampaignType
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
    
    public PVEChapter(HashObject data, int campaignType)
    {
        if (null != data)
        {
            this.campaignType = campaignType;
            bGroupSep = false;
            bCurrent = false;
            
            Id = fortress.Global.INT32(data["attributes"]["id"]);
            groupID = fortress.Global.INT32(data["attributes"]["group"]);
            if (null != data["attributes"]["narrative"])
            {
                narrative = data["attributes"]["narrative"];
            }
            else
            {
                narrative = null;
            }
            
            Locked = true;
            passedAll = false;
            _CurMap = null;
            prevChapterID = -1;
            nextChapterID = -1;
            // Map keys are sorted by integer value, so "10" comes after "9" rather than between
            // "1" and "2"; mapIds keeps this order while Maps holds the objects.
            UnityScript.Lang.Array sortedMapArray = _Global.GetObjectKeys(data["maps"]);
            sortedMapArray.Sort((object obja, object objb) => fortress.Global.INT32(obja) - fortress.Global.INT32(objb));

            Maps = new Hashtable();
            mapIds = new int[sortedMapArray.length];
            for (int i = 0; i < sortedMapArray.length; i++)
            {
                PVEMap curMap = new PVEMap(data["maps"][(string)sortedMapArray[i]], campaignType);
                curMap.CampaignType = CampaignType;
                curMap.curChapterId = Id;
                int mapId = curMap.Id;
                mapIds[i] = mapId;
                // Hashtable.Add throws if two maps report the same Id.
                Maps.Add(mapId, curMap);
            }   
        }
    }

	public UnityScript.Lang.Array getMapIDS()
	{
		return mapIds;
	}

	public string Name
	{
		get
		{
			return fortress.Data.getArString("pve_title.c_" + Id);
		}
	}

	public string getGroupName()
	{
		return fortress.Data.getArString("pve_title.g_" + groupID);
	}

	/// <summary>
	/// Returns true for a chapter with no maps, since the loop has nothing to reject.
	/// </summary>
	public bool Finished()
	{
		foreach (DictionaryEntry data in Maps)
		{
			PVEMap map = data.Value as PVEMap;
			if (!map.Finished())
			{
				return false;
			}
		}
		
		return true;
	}

	// ckeck whether player has passed fisrt level of first map
	public bool HasPassedFirstLevel()
	{
		// mapIds[0], the lowest-keyed map, counts as the chapter's first map.
		if (Maps.Count > 0)
		{
			int mId = mapIds[0];
			PVEMap map = Maps[mId] as PVEMap;
			
			return map.HasPassedFirstLevel();
		}
		return false;	
	}
    
	public void setInitState()
	{
		setInitState(null);
	}

	/// <summary>
	/// Locks the first map and makes it current; updatePastMapAndLevels uses this when an earlier
	/// chapter exists. If obj names the map just before the first one, found through PVEManager,
	/// that map receives obj's collected keys and activated flag. If obj names the first map
	/// itself, that map is reset instead.
	/// </summary>
	public void setInitState(HashObject obj)
	{
		// An empty chapter is left untouched, including passedAll.
		if(mapIds.Length == 0)
			return ;

		passedAll = false;
		int mId = mapIds[0];
		PVEMap map = (PVEMap)Maps[mId];
		map.Locked = true;
		map.unlock_nextMap = false;	// keep level locked

		Debug.Log("setInitState - " + map);

		_CurMap = map;

		PVEMap preMap = PVEManager.instance().getPreMap(_CurMap.Id, _CurMap.CampaignType);
		
		if (null != obj)
		{
			if (null != preMap && preMap.Id == fortress.Global.INT32(obj["mid"]))
			{
				preMap.curKeys = fortress.Global.INT32(obj["collected_keys"]);
				preMap.showKey = !(fortress.Global.INT32(obj["activated"])==0);
			} 
			else if (_CurMap.Id == fortress.Global.INT32(obj["mid"]))
			{
				_CurMap.setToDefaultState();
			}
		}
	}

	/// <summary>
	/// Unlike setInitState, this unlocks and resets the first map; updatePastMapAndLevels uses it
	/// when no previous chapter exists.
	/// </summary>
	public void setToDefaultState()
	{
		if(mapIds.Length == 0)
			return ;
		passedAll = false;
		int mId = mapIds[0];
		PVEMap map = (PVEMap)Maps[mId];
		
		map.Locked = false;
		map.setToDefaultState();

		Debug.Log("setToDefaultState - yes "+map);

		_CurMap = map;
	}

	public PVEMap CurrentMap
	{
		get
		{
			return _CurMap;
		}
	}

	/// <summary>
	/// True only when the manager has a current chapter, this chapter is still locked, and it is a
	/// different chapter.
	/// </summary>
	public bool IsHightLight
	{
		get
		{
			return null != PVEManager.instance().CurrentChapter() && Locked && Id != PVEManager.instance().CurrentChapter().Id;
		}
	}
	
	public int Order
	{
		get
		{
			return Id;
		}
	}

	public void setCurrentMap(int mid)
	{
		if (Maps.Contains(mid))
		{
			Debug.Log("setCurrentMap - yes "+Maps[mid]);

			_CurMap = Maps[mid] as PVEMap;
		}
	}

	public PVEMap getMapbyId(int id)
	{
		return Maps.Contains(id) ? Maps[id] as PVEMap : null;
	}

	public int getMapCount()
	{
		return null != Maps ? Maps.Count : 0;
	}

	/// <summary>
	/// Returns null for the first map and for an id not in this chapter, since IndexOf gives 0 or
	/// -1 there.
	/// </summary>
	public PVEMap getPreMapbyId(int mid)
	{
		int index = Array.IndexOf(mapIds, mid);
		if (index > 0)
		{
			int preId = mapIds[index - 1];
			return Maps[preId] as PVEMap;
        }
		else
		{
		    return null;
		}
	}

	public PVEMap getNextMap(int mid)
	{
		int index = Array.IndexOf(mapIds, mid);
		if (index < mapIds.Length - 1)
		{
			int nextId = mapIds[index + 1];
			return Maps[nextId] as PVEMap;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the index of the first map that is still locked, or mapIds.Length when no map is
	/// locked; for example, ids [5,6,7] with only 7 locked give 2.
	/// </summary>
	public int getFirstUnlockIndex()
	{
		for (int i = 0; i < mapIds.Length; i++)
		{
			int mid = mapIds[i];

			if (Maps.Contains(mid) && (Maps[mid] as PVEMap).Locked)
			{
				return i;
			}
		}

		return mapIds.Length;
	}

	/// <summary>
	/// Both final-map helpers index mapIds directly, so they need at least one map.
	/// </summary>
	public bool isFinalMap(int mid)
	{
		int finalId = mapIds[mapIds.Length - 1];

		return finalId == mid;
	}

	public PVEMap getFinalMap()
	{
		int id = mapIds[(mapIds.Length - 1)];
		return Maps[id] as PVEMap;
	}

	public bool isFirstMap(int mid)
	{
		if (Maps.Contains(mid))
		{
			int index = Array.IndexOf(mapIds, mid);
			return index == 0;
		}

		return false;
	}

	/// <summary>
	/// Integer division by 1000 turns a level id into a map id; for example, lid 12003 gives map
	/// 12.
	/// </summary>
	public PVEMap getMapbyLId(long lid)
	{
		int mapId = (int)(lid / 1000);

		return Maps.Contains(mapId) ? Maps[mapId] as PVEMap : null;
	}

	/// <summary>
	/// An unknown id also yields 0, the same as the first map.
	/// </summary>
	public int getMapOrderById(int mid)
	{
		return Maps.Contains(mid) ? Array.IndexOf(mapIds, mid) : 0;
	}


	/// <summary>
	/// Builds a fresh array on each call, in mapIds order, skipping ids missing from Maps.
	/// </summary>
	public UnityScript.Lang.Array PveMaps
	{
		get
		{
			UnityScript.Lang.Array maps = new UnityScript.Lang.Array();

			for (int i = 0; i < mapIds.Length; i++)
			{
				int key = mapIds[i];
				if (Maps.Contains(key))
				{
					PVEMap map = Maps[key] as PVEMap;
					maps.Add(map);
				}
			}
			return maps;
		}
	}

	/// <summary>
	/// Applies a chapter history reply. level_data maps map ids to per-level records, map_data
	/// holds per-map stt values for score syncing, and map_keys gives one map id with its
	/// collected_keys and activated values.
	/// </summary>
	public void updatePastMapAndLevels(object data)
	{
		hasSyncHistory = true;
		HashObject wrapData = data as HashObject;
		HashObject pastData = wrapData["level_data"];
		HashObject mapKeys = wrapData["map_data"];

		UnityScript.Lang.Array sortedPastDataArray = _Global.GetObjectKeys(pastData);
		sortedPastDataArray.Sort((object obja, object objb) => fortress.Global.INT32(obja) - fortress.Global.INT32(objb));


		// pastDataSort maps positions 0, 1, 2... to played map ids in ascending order, so the loop
		// further down visits them from low to high.
		Hashtable pastDataSort = new Hashtable();
		for (int i = 0; i < sortedPastDataArray.length; i++)
			pastDataSort.Add(i, fortress.Global.INT32(sortedPastDataArray[i]));

		// With no history, a chapter that has a previous chapter starts with its first map locked;
		// otherwise the first map starts unlocked and reset.
		if (pastData.Table.Count == 0)
		{
			if (PVEManager.instance().getPreChapter(Id, CampaignType) != null)
				setInitState();
			else
				setToDefaultState();
		}
		else
		{
			int lastMid = mapIds[mapIds.Length - 1];
			if (!pastDataSort.ContainsValue(lastMid))
			{
                // not combat the last map
                passedAll = false;
			}
			else
			{
				// If the last id appears in the history but not in Maps, the method returns here
				// and skips the current-map selection.
				if (!Maps.Contains(lastMid))
					return;
                PVEMap lastMap = Maps[lastMid] as PVEMap;
				HashObject mapData = pastData["" + lastMid];
				UnityScript.Lang.Array keys = _Global.GetObjectKeys(mapData);

				// passedAll becomes true only when the last map has a record for each of its
				// levels and its final level has a non-zero wincnt.
				if (keys.length == lastMap.levelIds.Length)
				{
					long lastLid = lastMap.levelIds[lastMap.levelIds.Length - 1];
					if (null != mapData[string.Empty + lastLid] && null != mapData["" + lastLid]["wincnt"])
					{
						if (fortress.Global.INT32(mapData["" + lastLid]["wincnt"]) == 0)
						{
							// combat the last map
							passedAll = false;
						}
						else
						{
							// combat the last map
							passedAll = true;
						}
					}
					else
					{
						// not combat the last map
						passedAll = false;
					}
				}
				else
				{
					// not combat the last map
					passedAll = false;
				}
			}
			
			// Only the chapter named by chapterId updates map locks, keys and the current map;
			// other chapters keep only the passedAll result.
			if (Id == fortress.Global.INT32(wrapData["chapterId"])) // current chapter, set current map
			{
				int mid = 0;
				for (int i = 0; i < pastDataSort.Count; i++)
				{
                    mid = fortress.Global.INT32(pastDataSort[i]);
					if (Maps.Contains(mid))
					{
						PVEMap map = Maps[mid] as PVEMap;
						map.Locked = false;
					
						if (null != mapKeys && null != mapKeys["" + mid] && null != mapKeys["" + mid]["stt"])

							map.syncHistoryScore(Convert.ToUInt64(mapKeys["" + mid]["stt"].Value), pastData["" + mid] as HashObject);
						map.updatePastLevels(pastData["" + mid] as HashObject);

						if (!isPeriodPVE)
						{
							// Maps before the map_keys map count as fully keyed with the next map
							// unlocked. That map shows its collected keys and its exit, and later
							// maps start with no keys.
							if (map.Id < fortress.Global.INT32(wrapData["map_keys"]["mid"]))
							{
								map.curKeys = map.unlock_next_keys;
								map.showExit = false;
								map.unlock_nextMap = true;
							}
							else if (map.Id == fortress.Global.INT32(wrapData["map_keys"]["mid"]))
							{
								map.curKeys = fortress.Global.INT32(wrapData["map_keys"]["collected_keys"]);
								map.showExit = true;
								map.unlock_nextMap = false;						
							}
							else
							{
								map.curKeys = 0;
								map.showExit = true;
								map.unlock_nextMap = false;
							}
							// showKey also requires showExit, so maps before the map_keys map
							// never show it.
							map.showKey = !(fortress.Global.INT32(wrapData["map_keys"]["activated"])==0) && map.showExit;
						}
					}
				}

				// If the highest played id is not in this chapter, index is -1 and the branch
				// below picks mapIds[0], which keeps its lock.
				int index = Array.IndexOf(mapIds, mid);

				// After the loop, mid holds the highest played map id. With mapIds [101,102,103]
				// and 101 and 102 played, index is 1 and _CurMap becomes 103. It is unlocked and
				// reset if map 102 has unlock_nextMap, and locked otherwise. If the highest played
				// map is the last one, it becomes current and is unlocked.
				if (!passedAll)
				{
					// didn't combat last map
					if (null == _CurMap)
					{
						// current map is null, set current map to last or last - 1 map
						if (index >= mapIds.Length - 1)
						{
							_CurMap = Maps[mapIds[index]] as PVEMap;
							_CurMap.Locked = false;
						}
						else
						{
							PVEMap curMap = Maps[mid] as PVEMap;
							int lastMid2 = mapIds[index + 1];
							_CurMap = Maps[(lastMid2)] as PVEMap;
								
							if (null != curMap && curMap.unlock_nextMap)
							{
								_CurMap.Locked = false;
								_CurMap.setToDefaultState();
							}
							else if (null != curMap)
								_CurMap.Locked = true;
								
						}
					}
					else
					{
						// keep current current map
					}
				}
				else
				{
					// Once every map is passed, no map is current.
					_CurMap = null;
				}
			}
			else
			{
				// do nothing
			}
		}
	}

	/// <summary>
	/// Checks if the past data.
	/// </summary>
	/// <param name='chapterId'>
	/// Chapter identifier.
	/// </param>
	public void CheckPastPveData(int chapterId, object campaignType, Boo.Lang.ICallable callback)
	{
		// The wrapper runs updatePastMapAndLevels before the caller's callback, so the callback
		// sees the updated state.
		Boo.Lang.ICallable completeCallback = new HistoryCallback(this, callback);

		// Equals compares the boxed value, so only an int 1 selects the elite request; a long 1 or
		// other numeric type takes the normal one.
		if (Equals(campaignType, 1))
		{
			UnityNet.GetChapterHistory_Elite(chapterId, completeCallback);
		}
		else
		{
			UnityNet.GetChapterHistory(chapterId, completeCallback);
		}
	}

	private class HistoryCallback : Boo.Lang.ICallable
	{
		private PVEChapter chapter;
		private Boo.Lang.ICallable callback;

		public HistoryCallback(PVEChapter chapter, Boo.Lang.ICallable callback)
		{
			this.chapter = chapter;
			this.callback = callback;
		}

		/// <summary>
		/// Passes the reply's first argument, or null when there is none, then calls the wrapped
		/// callback with no arguments.
		/// </summary>
		public object Call(object[] args)
		{
			object result = (null != args && args.Length > 0) ? args[0] : null;
			chapter.updatePastMapAndLevels(result);

			if (null != callback)
				callback.Call(new object[0]);

			return null;
		}
	}
}
