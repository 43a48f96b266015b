/*
 * Manages the single scouting run per city as a queue item. init restores an unfinished run from
 * the seed, and scout sends the request and, on the server reply, builds and queues a ScoutItem.
 * The queue hooks keep the latest item in lastItem and set close on any older one, so only one
 * scout shows progress at a time. Travel time grows with the straight-line distance from the
 * current city to the target, and the instant-scout gem price is derived from that time through
 * SpeedUp.
 */
using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

#pragma warning disable 219, 168, 109, 618;


[System.Serializable]
public class Scout  : BaseQueueMgr {
	static private Scout singleton;
	private HashObject seed;
	static private int SCOUTING_CONST_SPEED = 6000;
	static private int SCOUTING_BASE_SPEED = 2000;
	static private int SCOUTING_MIN_TIME = 30;
	private Scout.ScoutItem lastItem;
	private bool _inited;
	/// <summary>
	/// Lazily creates the shared instance and registers a restart action that clears it, so after a
	/// game restart the next call builds a new Scout with empty state.
	/// </summary>
	public static Scout instance () {
		if (singleton == null) {
			singleton = new Scout ();
			GameMain.instance ().resgisterRestartFunc (new CallableAction(delegate() {
				singleton = null;
			}));
		}
		return singleton;
	}
	
	public virtual void init (HashObject sd) {
		seed = sd;
		int selfId = GameMain.instance ().getCurCityId ();
		// Both times come from the seed entry keyed by "city" plus the current city id; the
		// remaining time t1 decides whether a run is still in progress.
		long scoutEndTime = (long)fortress.Global.parseTime (seed ["scouting"] [(("city" + selfId))] ["scoutingUnixtime"]);
		long scoutTimeTotal = (long)fortress.Global.parseTime (seed ["scouting"] [(("city" + selfId))] ["scoutingDuration"]);
		long t1 = scoutEndTime - (long)(GameMain.unixtime ());
		// Only a run that has not ended is restored; e.g. end 1000, duration 60, now 970 gives t1
		// = 30 and startTime 940.
		if (t1 > 0) {
			Scout.ScoutItem q = new Scout.ScoutItem ();
			q.classType = QueueType.ScoutQueue;
			q.x = (string)seed ["scouting"] [(("city" + selfId))] ["xCoord"].Value;
			q.y = (string)seed ["scouting"] [(("city" + selfId))] ["yCoord"].Value;
			q.titleStr = fortress.Data.getArString ("Common.Scouting") + "(" + q.x + "," + q.y + ")";
			q.showTime = true;
			q.endTime = scoutEndTime;
			q.startTime = scoutEndTime - scoutTimeTotal;
			q.showSpeedUp = true;
			q.calcRemainingTime ();
			add2Queue (q, GameMain.instance().getCurCityId());
		}
		// Set last, so queueItemAdded ignores everything queued before init completes.
		_inited = true;
	}
	
	public virtual void scout (string xCoord, string yCoord, bool instant, Function okCallback) {
		int discGems = 0;
		string title = string.Empty;
		int cityId = GameMain.instance ().getCurCityId ();
		// Request fields are city id, coordinates, the instant flag as text and a fixed "false";
		// the gem cost and title are appended below.
		Array param = new Array (cityId, xCoord, yCoord, (!instant) ? "false" : "true", "false");
		if (instant) {
			long realTime = getScoutTime (fortress.Global.INT32 (xCoord), fortress.Global.INT32 (yCoord));
			//标题
			title = SpeedUp.instance ().getItemListString ((int)realTime);
			HashObject seed = GameMain.instance ().getSeed ();
			float speedUpRate = fortress.Global.FLOAT (fortress.Global.getValue (seed ["shop_params"] ["buy_speedup_rate_scout"]));
			// A missing or non-positive rate counts as no discount.
			if (speedUpRate <= 0) {speedUpRate = 1;}
			discGems = getScoutInstantlyGemsDiscount (realTime, speedUpRate);
		} else {
			discGems = 0;
		}
		param.Add (discGems);
		param.Add (title);
		// An instant scout the player cannot afford is dropped before any request is sent.
		if (instant && !Payment.instance ().CheckGems (discGems)) {
			return;
		}
		Function _okCallback = (Function)(System.Action<HashObject>)delegate (HashObject result) {
			if (instant) {
				// Gems are charged only after the server replies; the world-gem flag is true when
				// the reply has no isWorldGem entry or it equals false.
				bool isWorldGem = result ["isWorldGem"] == null || object.Equals (result ["isWorldGem"].Value, false);
				Payment.instance ().SubtractGems (discGems, isWorldGem);
			}
			Scout.ScoutItem q = new Scout.ScoutItem ();
			q.classType = QueueType.ScoutQueue;
			q.x = (string)result ["scoutingXCoord"].Value;
			q.y = (string)result ["scoutingYCoord"].Value;
			q.endTime = (long)fortress.Global.parseTime (result ["scoutingUnixtime"]);
			// Start time is rebuilt as end time minus duration, so progress can be shown from the
			// server's numbers.
			q.startTime = (long)(q.endTime - fortress.Global.parseTime (result ["scoutingDuration"]));
			q.calcRemainingTime ();
			q.showSpeedUp = true;
			q.titleStr = fortress.Data.getArString ("Common.Scouting") + "(" + q.x + "," + q.y + ")";
			q.showTime = true;
			add2Queue (q, GameMain.instance().getCurCityId());
			//关闭之前的scout
			if (lastItem != null && lastItem != q) {
				lastItem.close = true;
			}
			lastItem = q;
			GameMain.instance ().seedUpdateAfterQueueInTime (false, 3);
			if (okCallback != null) {
				okCallback.Call (new object[] { instant });
			}

		};
		UnityNet.reqScout (param, _okCallback, null);
	}

	override public void queueItemAdded (QueueItem qItem, int qId) {
		// Before init finishes, this hook does nothing.
		if (_inited) {
			MenuMgr.instance.OnStartMarch(qItem);
			//只能同时进行一个侦查。
			if (lastItem != null && lastItem != qItem) {
				lastItem.close = true;
			}
			lastItem = (Scout.ScoutItem)qItem;
		}
	}

	override public void queueItemRemoved (QueueItem qItem, int qId) {
		GameMain.instance ().seedUpdateAfterQueueInTime (true, 2);
		if (lastItem != null && lastItem != qItem) {
			lastItem.close = true;
		}
		lastItem = (Scout.ScoutItem)qItem;
		// The finished item stays as lastItem so closeScoutProgress can still close it; its title
		// loses the coordinates and its timer and speed-up are hidden.
		qItem.titleStr = fortress.Data.getArString ("Common.Scouting");
		qItem.showSpeedUp = false;
		qItem.showTime = false;
	}

	override public BaseQueue creatQueueClass (int qId) {
		BaseQueue q = base.creatQueueClass (qId);
		// Each city's scout queue holds at most one item.
		q.setMaxItemNum (1);
		return q;
	}

	virtual public void closeScoutProgress () {
		if (lastItem == null) {return;}
		lastItem.close = true;
	}

	virtual public Scout.ScoutItem getScout () {
		BaseQueue q = base.getQueue (GameMain.instance ().getCurCityId ());
		if (q == null) { return null;}
		Array data = q.GetData ();
		if (data == null || data.Count == 0) {return null;}
		return (Scout.ScoutItem)data [0];
	}

	virtual public long getScoutTime (int targetX, int targetY) {
		HashObject cityInfo = GameMain.instance().GetCityInfo (GameMain.instance().getCurCityId());
		int dx = fortress.Global.INT32 (cityInfo[fortress.Global.ap + 2]) - targetX;
		int dy = fortress.Global.INT32 (cityInfo[fortress.Global.ap + 3]) - targetY;
		// Distance times 6000/2000, rounded up and floored at 30 seconds: dx 12, dy 5 gives 13 * 3
		// = 39; dx 3, dy 4 gives 15, raised to 30.
		long resultTime =  (long)Mathf.Ceil(Mathf.Sqrt(dx * dx + dy * dy) * SCOUTING_CONST_SPEED / SCOUTING_BASE_SPEED);
		if (resultTime < SCOUTING_MIN_TIME) {
			resultTime = SCOUTING_MIN_TIME;	
		}
		return resultTime;
	}

	virtual public int getScoutInstantlyGems (int targetX, int targetY) {
		long scoutTime = getScoutTime (targetX, targetY);
		return getScoutInstantlyGems (scoutTime);
	}



	virtual public int getScoutInstantlyGems (long time) {
		// A flat 5 gems is added on top of the speed-up cost for the travel time.
		return SpeedUp.instance ().getTotalGemCost ((int)time) + 5;
	}

	virtual public int getScoutInstantlyGemsDiscount (int targetX, int targetY, float rate) {
		long scoutTime = getScoutTime (targetX, targetY);
		return getScoutInstantlyGemsDiscount (scoutTime, rate);
	}

	virtual public int getScoutInstantlyGemsDiscount (long time, float rate) {
		int scoutGems = SpeedUp.instance ().getTotalGemCost ((int)time) + 5;
		if (rate <= 0) {
			rate = 1;
		}
		// Rounds scoutGems * rate up at four-decimal precision: 25 gems at rate 0.5 gives (125000
		// + 9999) / 10000 = 13.
		return fortress.Global.INT32 (scoutGems * fortress.Global.INT32 (rate * 10000) + 9999) / 10000;
	}

	[System.Serializable]
	public class ScoutItem :QueueItem  {
		public string x;
		public string y;
		public bool close;

		/// <summary>
		/// The item leaves the bar once its remaining time reaches zero or below.
		/// </summary>
		override public bool willBeRemoveFromBar {
			get { return timeRemaining <= 0;}
		}
	}

}
