/*
 * Tracks per-city building, upgrade and demolition queues loaded from the game seed and advances
 * them each tick. init turns every server queue entry into a QueueElement through parseQueue and
 * files it under a CityQueue created on first use. update walks each city queue, refreshing
 * remaining times and, when an element reaches zero, writing the result into the seed, refunding
 * resources on demolition and notifying the UI. The singleton is cleared by a restart callback
 * registered on first creation, so the next instance() call returns an empty manager that needs
 * init again.
 */
using System;

[Serializable]
public class BuildingQueueMgr
{
	[NonSerialized]
	private static BuildingQueueMgr singleton;
	/// <summary>
	/// Holds CityQueue objects, one per city id, because add reuses getCityQueue before creating a
	/// new one.
	/// </summary>
	private UnityScript.Lang.Array cities;
	
	//games seed
	private HashObject seed;
	
	public BuildingQueueMgr()
	{
		this.cities = new UnityScript.Lang.Array();
	}
	
	public static BuildingQueueMgr instance()
	{
		if (singleton == null)
		{
			singleton = new BuildingQueueMgr();
			GameMain.instance().resgisterRestartFunc(new RestartCallback());
		}
		return singleton;
	}

	public virtual void init(HashObject sd)
	{
		//init the cities
		UnityScript.Lang.Array keys = _Global.GetObjectKeys(sd["queue_con"]);
		UnityScript.Lang.Array queueList = null;
		int cityId = default(int);
		this.seed = sd;
		for (int i = 0; i < keys.length; i++)
		{
			// Keys of "queue_con" look like "city12"; stripping the "city" prefix yields the city
			// id 12.
			cityId = fortress.Global.INT32((keys[i] as string).Substring("city".Length));
			object key = keys[i];
			if (!(key is string))
				key = Boo.Lang.Runtime.RuntimeServices.Coerce(key, typeof(string));
			queueList = (UnityScript.Lang.Array) fortress.Global.GetObjectValues(sd["queue_con"][(string)key]);
			for (int j = 0; j < queueList.length; j++)
			{
				add(cityId, queueList[j]);
			}
		}
	}
	
	public virtual void update()
	{
		int i = 0;
		BuildingQueueMgr.CityQueue queue = null;
		for (i = 0; i < cities.length; i++)
		{
			object item = cities[i];
			if (!(item is BuildingQueueMgr.CityQueue))
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(BuildingQueueMgr.CityQueue));
			queue = (BuildingQueueMgr.CityQueue)item;
			queue.update();
		}
	}

	public virtual bool add(int cityId, object buildingArray)
	{
		// parseQueue returns null for null input or when no slot can be resolved, and then nothing
		// is added, not even an empty city queue.
		BuildingQueueMgr.QueueElement element = parseQueue(cityId, buildingArray);
		if (element == null)
			return false;
		BuildingQueueMgr.CityQueue queue = getCityQueue(cityId);
		if (queue == null)
		{
			queue = new BuildingQueueMgr.CityQueue();
			queue.cityId = cityId;
			cities.Add(queue);
		}
		return queue.add(element);
	}

	public virtual bool full(int cityId)
	{
		BuildingQueueMgr.CityQueue queue = getCityQueue(cityId);
		// A city with no queue counts as not full; first and slotBusy likewise answer null and
		// false for it.
		return queue == null ? false : queue.full();
	}
	
	public virtual BuildingQueueMgr.QueueElement first(int cityId)
	{
		BuildingQueueMgr.CityQueue queue = getCityQueue(cityId);
		return queue == null ? null : queue.first();
	}

	public virtual bool slotBusy(int cityId, int slotId)
	{
		BuildingQueueMgr.CityQueue queue = getCityQueue(cityId);
		return queue == null ? false : queue.slotBusy(slotId);
	}
	
	public virtual void updateBuildingQueueWithHelpData(int cid, HashObject hObj) {
		var cityQ = getCityQueue(cid);
		
		if (cityQ != null) {
			var firstItem = cityQ.first();
			long helpEndTime = (long)fortress.Global.parseTime(hObj["endTime"]);
			// Help data applies only to the head element, only when its id matches "bid", and only
			// if the helped end time is not later than the current one, so help can shorten a
			// build but never extend it.
			if (firstItem!=null && firstItem.id == fortress.Global.INT32(hObj["bid"]) && helpEndTime<=firstItem.endTime) {
				firstItem.startTime = (long)fortress.Global.parseTime(hObj["beginTime"]);
				firstItem.endTime = helpEndTime;
				firstItem.help_cur = fortress.Global.INT32(hObj["help_cur"]);
				firstItem.help_max = fortress.Global.INT32(hObj["help_max"]);
				firstItem.calcRemainingTime();
			}
		}
	}

	//returns the queue of the given city. Null if none found
	public virtual BuildingQueueMgr.CityQueue getCityQueue(int cityId)
	{
		int i = 0;
		BuildingQueueMgr.CityQueue queue = null;
		for (i = 0; i < cities.length; i++)
		{
			object item = cities[i];
			if (!(item is BuildingQueueMgr.CityQueue))
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(BuildingQueueMgr.CityQueue));
			queue = (BuildingQueueMgr.CityQueue)item;
			if (queue.cityId == cityId)
				return queue;
		}
		//otherwise nothing found return Null.
		return null;
	}
	
	//slotId:  the slot that is currently being build
	public virtual QueueItem cancelSlot(int slotId, int cityId)
	{
		var cityQ = getCityQueue(cityId);
		return cityQ == null ? null:cityQ.cancel(slotId);
	}

	public virtual QueueItem cancel(int cityId)
	{
		BuildingQueueMgr.CityQueue queue = getCityQueue(cityId);
		return queue == null ? null : queue.cancel();
	}
	
	//parse a Queue for the server
	private BuildingQueueMgr.QueueElement parseQueue(int cityId, object _queueArray)
	{
		// Fields are read from keys made of fortress.Global.ap plus an index from "0" to "10";
		// index "5" is not read.
		if (_queueArray == null)
			return null;
		HashObject queueArray = _queueArray as HashObject;
		if(queueArray == null)
			queueArray = new HashObject(_queueArray as System.Collections.Hashtable);
		BuildingQueueMgr.QueueElement element = new BuildingQueueMgr.QueueElement();
		element.cityId = cityId;
		element.itemType = fortress.Global.INT32(queueArray[fortress.Global.ap + "0"]);
		
		element.level = fortress.Global.INT32(queueArray[fortress.Global.ap + "1"]);
		element.id = fortress.Global.INT32(queueArray[fortress.Global.ap + "2"]);
		element.startTime = (long)fortress.Global.parseTime(queueArray[fortress.Global.ap + "3"]);
		element.endTime = (long)fortress.Global.parseTime(queueArray[fortress.Global.ap + "4"]);
		// needed is the full duration, so start 1000 and end 1600 give 600.
		element.needed = element.endTime - element.startTime;
		
		element.progress = fortress.Global.INT32(queueArray[fortress.Global.ap + "6"]);
		element.help_cur = fortress.Global.INT32(queueArray[fortress.Global.ap + "7"]);
		element.help_max = fortress.Global.INT32(queueArray[fortress.Global.ap + "8"]);
		element.lastLevel = fortress.Global.INT32(queueArray[fortress.Global.ap + "10"]);
		Datas data = Datas.instance();
		element.itemName = fortress.Data.getArString("buildingName." + "b" + element.itemType);
		// The slot comes from field "9" when the server sends a non-null value; otherwise it is
		// looked up in the seed's buildings by building id.
		if (queueArray[fortress.Global.ap+"9"] != null && queueArray[fortress.Global.ap + "9"].Value != null)
			element.slotId = fortress.Global.INT32(queueArray[fortress.Global.ap+"9"]);
		else	// never checkpoint nextSlot, need be local calc
			element.slotId = getBuildingSlotIdById(cityId, element.id);
		
		//calc remaining time
		long now = GameMain.unixtime();
		// Can be zero or negative for entries that already ended; CityQueue.add accepts such
		// entries even when full, and update finishes them on its next pass.
		element.timeRemaining = element.endTime - now;
		
		//if no slotId exist then it means slot is destroyed
		if (element.slotId < 0)
			element = null;

		return element;
	}
	
	private int getBuildingSlotIdById(int cityId, int bid)
	{
		// Scans the city's building records from last to first and returns field "2" of the first
		// record whose field "3" equals bid; -1 means no match, which makes parseQueue drop the
		// element.
		HashObject buildings = seed["buildings"]["city" + cityId];
		UnityScript.Lang.Array tmp = (UnityScript.Lang.Array) fortress.Global.GetObjectValues(buildings);
		UnityScript.Lang.Array key;
		string pfx = fortress.Global.ap;
		for (int i = tmp.length - 1; i >= 0; i--) 
		{
			key = _Global.GetObjectKeys(tmp[i]);
			if (fortress.Global.INT32((tmp[i] as HashObject)[pfx+"3"]) == bid) 
			{
				return fortress.Global.INT32((tmp[i] as HashObject)[pfx+"2"]);
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Handed to GameMain on first creation; when called it drops the singleton so the next
	/// instance() starts empty.
	/// </summary>
	private class RestartCallback : Boo.Lang.ICallable
	{
		public object Call(object[] args)
		{
			singleton = null;
			return null;
		}
	}
	
	//
	//a city queue contains many queues
	//
	[Serializable]
	public class CityQueue
	{
		public int cityId;
		public UnityScript.Lang.Array buildingQueue;
		
		[NonSerialized]
		public static int MAX_CNT = 1;
		
		public CityQueue()
		{
			//initialize the array
			this.buildingQueue = new UnityScript.Lang.Array();
		}
		
		public virtual bool full()
		{
			return buildingQueue.length >= MAX_CNT;
		}
		
		public virtual BuildingQueueMgr.QueueElement first()
		{
			object item = buildingQueue.length <= 0? null : buildingQueue[0];
			if (!(item is BuildingQueueMgr.QueueElement))
				item = Boo.Lang.Runtime.RuntimeServices.Coerce(item, typeof(BuildingQueueMgr.QueueElement));
			return (BuildingQueueMgr.QueueElement) item;
		}
		
		public virtual bool add(BuildingQueueMgr.QueueElement element)
		{
			// A full queue still takes elements whose time has run out, so it can hold more than
			// MAX_CNT until the next update completes them.
			if (full() && element.timeRemaining > 0L)
			{
				//cannot add new elements when full
				return false;
			}
			buildingQueue.Add(element);
			// Build-start visuals are triggered only when this city is the one currently shown.
			if(cityId == GameMain.instance().getCurCityId())
				GameMain.instance().onBuildingStart(element.slotId, element.itemType, element.level, element);
			return true;
		}
		
		public virtual QueueItem cancel()
		{
			// Cancelling marks the head element as finished now rather than removing it; the next
			// update() then runs the normal completion path for it and removes it.
			if (buildingQueue.length > 0) {
				BuildingQueueMgr.QueueElement item = first();
				item.endTime = GameMain.unixtime();
				item.timeRemaining = 0;
				return item;
			}
			return null;
		}
		
		public virtual QueueItem cancel(int slotId)
		{
			BuildingQueueMgr.QueueElement item = first();
			// Only the head element can be cancelled by slot; a non-matching slot or an empty
			// queue returns null.
			return (item != null && item.slotId == slotId) ? cancel() : null;
		}
		
		public virtual bool slotBusy(int slotId)
		{
			BuildingQueueMgr.QueueElement item = null;
			for (int i = 0; i < buildingQueue.length; i++) 
			{
				item = buildingQueue[i] as BuildingQueueMgr.QueueElement;
				if (item.slotId == slotId)
					return true;
			}
			return false;
		}

		public virtual void update()
		{
			int i = 0;
			BuildingQueueMgr.QueueElement qe = null;
			// Iterates from the end so RemoveAt(i) does not shift elements that have not been
			// visited yet.
			for (i = buildingQueue.length - 1; i >= 0; i--) {
				qe = buildingQueue[i] as BuildingQueueMgr.QueueElement;
				if (qe.timeRemaining <= 0) {
					SoundMgr.instance().PlayEffect("end_construction", false);
					if (qe.level == 0) { // destory
						
						// give back half of the cost of the current level when the building is destroyed.
						HashObject seed = GameMain.instance().getSeed();
						// Reads the building's current level from field "1" of the seed record for
						// this slot, before BuildDestroyed runs.
						int curLevel = fortress.Global.INT32(seed["buildings"]["city" + cityId]["pos" + qe.slotId][fortress.Global.ap + 1].Value);
						// Refunds resource types 0 to 7 except 5 and 6, each at half the level's
						// cost with integer division, so a cost of 301 returns 150.
						for (int j = 0; j <= 7; j++) {
							if (j == 5 || j == 6) continue;
							Resource.instance().addToSeed(j, (int)(fortress.Global.INT64(GDS_Building.instance().getCostResource(qe.itemType, curLevel, j)) / 2L), cityId);
						}
						Resource.instance().UpdateRecInfo();
						
						Building.instance().BuildDestroyed(qe.slotId, cityId);
					}
					else { // build or upgrade
						//write the finished building into the seed
						HashObject bs = GameMain.instance().getSeed()["buildings"]["city" + cityId];
						string bkey = "pos" + qe.slotId;
						
						// The finished building replaces the slot's seed record with four string
						// fields: type, level, slot and building id.
						var q = new Boo.Lang.Hash();
						q[fortress.Global.ap + 0] = qe.itemType + "";
						q[fortress.Global.ap + 1] = qe.level + "";
						q[fortress.Global.ap + 2] = qe.slotId + "";
						q[fortress.Global.ap + 3] = qe.id + "";
						bs[bkey] = new HashObject(q);
					}
					
					//castle level 5 ends the beginner protection
					if (qe.slotId == 0 && qe.level == 5) {
						long time = GameMain.unixtime();
						HashObject playerSeed = GameMain.instance().getSeed();
						var starttime = fortress.Global.parseTime(playerSeed["player"]["beginnerProtectionExpireUnixTime"]);
						// Protection is cleared only while its expiry is still in the future, and
						// the buff display is then updated.
						if (starttime > time) {
							playerSeed["player"]["beginnerProtectionExpireUnixTime"].Value = 0;
							BuffAndAlert.instance().updateBuff(0, -1);
						}
					}

					// Removal happens before the UI and notification calls, so their handlers
					// already see the queue without this element.
					buildingQueue.RemoveAt(i);

					//update UI
					if(cityId == GameMain.instance().getCurCityId())
						GameMain.instance().onBuildingFinish(qe.slotId, qe.itemType, qe.level, qe.lastLevel);
					MenuMgr.getInstance().sendNotification("building_progress_complete", qe);
					
					// The FTE manager is asked to check the three completion steps after every
					// finished element.
					ServiceLocator.GetFteMgr().checkNextFTE(
						new int[]{FTEConstant.Step.BUILD_HOUSE_COMPLETE,
						FTEConstant.Step.UP_BUILD_COMPLETE,
						FTEConstant.Step.BUILD_ACADEMY_COMPLETE});
					
				}
				else {
					// Elements still running only get their remaining time refreshed.
					qe.calcRemainingTime();
				}
			}
		}
	}
	
	//
	//A queue element represents an access in the queue.
	//this can be either an upgrade or a build upgrade.
	//
	[Serializable]
	public class QueueElement : QueueItem
	{
		public int lastLevel;
		public int progress;
		public int slotId;
		public QueueType classType;
		
		public QueueElement()
		{
			classType = QueueType.BuildingQueue;
		}
	}
}
