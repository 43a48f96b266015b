/*
 * Turns one server record of a march into a queue item that the march bar can show and time.
 * mergeDataFrom reads the record into typed fields and per-troop hashes, and sets the queue start
 * and end times from the march status. It keeps the mine manager's march list in step for mining
 * and returning marches, then builds the bar title. calcRemainingTime, willBeRemoveFromBar and the
 * speed-up methods later work on the startTime, endTime and timeRemaining values that the merge
 * sets.
 */
using UnityEngine;
using System.Collections;
using fortress;
using System;

[System.Serializable]
public class MarchVO:QueueItem
{
	//March sorting id	
	[System.NonSerialized]
	protected static int NID=1;
	public int NIDX;
	
	public long marchUnixTime;
	public long destinationUnixTime;
	public long returnUnixTime;
	
	public int marchId;
	// The city the march left from, as the march manager keeps it.
	public int cityId;
	
	public int fromPlayerId;
	public int fromCityId;
	public int fromAllianceId;
	public int fromXCoord;
	public int fromYCoord;
	
	public int toPlayerId;
	public int toCityId;
	public long toTileId;
	public int toAllianceId;
	
	public int toXCoord;
	public int toYCoord;
	public int toTileType;
	public int toTileLevel;
	
	public int miningTotal;
	public int miningCurrent;
	
	public int marchType;
	public int marchStatus;
	public string marchTypeStr;
	public string marchStatusStr;
	public string toTileTypeStr;
	
	public string marchTimestamp;
	public string destinationEta;
	public string returnEta;
	public int gold;
	public long levelId;
	public int chapterId;
	public int mapId;
	
	public Hashtable resourcHash;
	public Hashtable unitReturnHash;
	public Hashtable UnitCountHash;
	
	public int resource1;
	public int resource2;
	public int resource3;
	public int resource8;
	
	
	public int unit0Count;
	public int unit16Count;
	public int unit0Return;
	public int unit16Return;
	
	public int speed;
	
	public int knightId;
	public int knightCombat;
	public string knightCombatBoostExpiration;
	public int knightLevel;
	public int knightSkillPointsApplied;
	
	public int fromInformatics;
	public int fromLoadTech;
	
	public string knightName;
	public string knightShowName;
	
	public bool isActive = true;
	public  HashObject  c_marchInfo;

	/// <summary>
	/// Created here so the merge can add and remove entries without null checks.
	/// </summary>
	public MarchVO(){
		resourcHash = new Hashtable();
		unitReturnHash = new Hashtable();
		UnitCountHash = new Hashtable();
	}
	
	public override void mergeDataFrom(HashObject src)
	{
		// A new sorting id is taken on every merge, including merges that stop early below.
		NIDX = NID++;
		
		rawData = src;
	
		classType = QueueType.MarchQueue;
	
		startTime = marchUnixTime = this.getLong( "marchUnixTime");
		endTime = destinationUnixTime = this.getLong( "destinationUnixTime");
		returnUnixTime = this.getLong( "returnUnixTime");
	
		id = marchId = this.getInt( "marchId");
		
		toXCoord = this.getInt( "toXCoord");
		toYCoord = this.getInt( "toYCoord");
		
		levelId=this.getLong("toTileId");
		chapterId=this.getInt("chapterId");
		mapId=this.getInt("mapId");
	
		// Coordinates (0,0) mark an inactive record, and the merge stops there, so all later
		// fields keep their old values.
		isActive = !(toXCoord == 0) || !(toYCoord == 0);	
		if (!isActive) return;
		//stops for return
		marchType = this.getInt( "marchType");
		
		if (March.instance().CheckIsPVECampaignByMarchType(marchType))
		{
			// For campaign marches the level comes from "levelId", not from "toTileId", and there
			// is no return leg.
			levelId = Global.INT32(Global.getValue(src[("levelId")]));
			returnUnixTime = 0;
		}
		
		marchStatus = this.getInt( "marchStatus");
		// Status 0 marks the item inactive, but the merge goes on filling fields.
		if (marchStatus == 0) isActive = false; 
		else if ( marchStatus == 10 )
		{
			toTileId = this.getLong( "toTileId");
			// A mining march is recorded against its mine tile, and its time is worked out at
			// once.
			MineMgr.Instance().AddMarchId( (int)(toTileId), marchId );
			this.calcRemainingTime();
		}
		else if (marchStatus == 8 || marchStatus == 7)
		{
			// Returning statuses time the return leg, from arrival to return, and drop any mine
			// record.
			startTime = destinationUnixTime;
			endTime = returnUnixTime;

			MineMgr.Instance().RmMarchId( marchId );
		}
		
		marchStatusStr = March.getMarchStatusString( marchStatus );
		titleStr = marchStatusStr;
		
		fromPlayerId = this.getInt( "fromPlayerId");
		fromCityId = this.getInt( "fromCityId");
		fromAllianceId = this.getInt( "fromAllianceId");
		fromXCoord = this.getInt( "fromXCoord");
		fromYCoord = this.getInt( "fromYCoord");
		toPlayerId = this.getInt( "toPlayerId");
		toCityId = this.getInt( "toCityId");
		toTileId = this.getLong( "toTileId");
		toAllianceId = this.getInt( "toAllianceId");
		toXCoord = this.getInt( "toXCoord");
		toYCoord = this.getInt( "toYCoord");
		toTileType = this.getInt( "toTileType");
		toTileLevel = this.getInt( "toTileLevel");
		marchType = this.getInt( "marchType");
		marchTimestamp = this.getString( "marchTimestamp");
		destinationEta =this.getString( "destinationEta");
		returnEta = this.getString( "returnEta");
		
		speed = this.getInt( "speed");
		
		knightId =  this.getInt( "knightId");
		knightCombat = this.getInt( "knightCombat");
		knightCombatBoostExpiration = this.getString( "knightCombatBoostExpiration");
		knightLevel = this.getInt( "knightLevel");
		knightSkillPointsApplied = this.getInt( "knightSkillPointsApplied");
		
		fromInformatics = this.getInt("fromInformatics");
		fromLoadTech = this.getInt("fromLoadTech");
		
		int unitSum = 0;
		int returnSum = 0;
		int tmpI = 0;
		
		
		
		var units = GDS_Troop.instance().GetUnitsList();
		int unitslen = units.length;
		int j;
		
	
		
		for ( j=0;j<unitslen; j++ )
		{
			
			 var k = (units[j] as Barracks.TroopInfo).typeId;
			// With status 7 every sent unit counts as returning; this writes into src itself.
			if (marchStatus == 7)
				src["unit"+k +"Return"] = src["unit"+k +"Count"];

			tmpI = Global.INT32( src["unit"+k +"Return"] );
			
			// Only positive counts are stored; a zero or missing count removes the key, so an
			// entry from an earlier merge does not stay.
			if ( tmpI > 0) unitReturnHash[ Global.ap+k] = tmpI ;
			else unitReturnHash.Remove( Global.ap+k );
			tmpI = Global.INT32( src["unit"+k +"Count"] );
			if ( tmpI > 0) 	UnitCountHash[ Global.ap+k] = tmpI ;
			else UnitCountHash.Remove( Global.ap+k );

			unitSum += Global.INT32( src["unit"+k +"Count"] ); // march count
			returnSum += Global.INT32( src["unit"+k +"Return"] ); // return count
			
			// Resources are keyed by the loop index, not the troop type: with 10 troop types
			// resources 1 to 8 are read, with 5 types only 1 to 4.
			if ( j > 0 && j <= 8)
			{
				resourcHash[Global.ap+j] = Global.INT32( src["resource"+j]);
			}
		}
		
		
		knightName = General.instance().getKnightName(knightId, fromCityId);
		knightShowName = GeneralHelper.getKnightShowName(knightName, GameMain.instance().getCityOrderWithCityId(fromCityId));
		
		
		// For statuses 7 and 8 the title stays the status string set above.
		switch ( int.Parse( marchStatus.ToString() ) ) {
			case 2: titleStr = Data.getArString("March.EncampStatus", new object[] { toXCoord, toYCoord, Global.NumFormat( returnSum ) }); break;
			case 8:
			case 7:
				break;
			case 10: titleStr = Data.getArString("March.Mining")+"  ( " + toXCoord +","+ toYCoord +" )"; break;
			default:
				switch (March.instance().ConverToMarchType( marchType.ToString() ))
				{
				case March.MarchType.Transport: titleStr = Data.getArString("March.TransportStatus",new int[]{toXCoord,toYCoord}); break;
				case March.MarchType.Reinforce:case March.MarchType.bigReinforce: titleStr = Data.getArString("March.ReinforceStatus",new int[]{toXCoord,toYCoord}); break;
				case March.MarchType.Attack: titleStr = Data.getArString("March.AttackStatus",new int[]{toXCoord,toYCoord}); break;
				case March.MarchType.PVECampaign:case March.MarchType.NewPVECampaign: titleStr = Data.getArString("March.PVEMarching"); break;
				case March.MarchType.Reassign: titleStr = Data.getArString("March.ReassignStatus",new int[]{toXCoord,toYCoord}); break;
				}
				break;
		}
		
		marchTypeStr = March.getMarchTypeString(this);
	}
	
	
	/// <summary>
	/// Only the status, times and status string change; the unit hashes and title stay as they
	/// were.
	/// </summary>
	public virtual void changeToReturing() //keep server unitReturn
	{
		marchStatus = 8;
		startTime = destinationUnixTime;
		endTime = returnUnixTime;
		marchStatusStr = March.getMarchStatusString( marchStatus );
	}
	
	public virtual void setUnitReturn(string uid,int intV)
		{
		// Uses the same key prefix as the merge loop, so it overwrites the entry for that troop
		// type.
		unitReturnHash[Global.ap+uid] = intV;
		}
	
	public virtual void setUnitCount(string uid,int intV)
		{
		UnitCountHash[Global.ap+uid] = intV;
		}
	
	override public void calcRemainingTime()
	{
		// needed is the length of the current leg; timeRemaining is negative once endTime has
		// passed.
		needed = endTime - startTime;
		timeRemaining = endTime - GameMain.unixtime();
		
		
		switch ( int.Parse( this.marchStatus.ToString() ) ) 
		{
			case 2: 
			
				// An encamped march has no end, so it is held at 1 second left and shows a recall
				// button.
				timeRemaining=1;
				needed++;
				showTime = false; showSpeedUp = true;
				btnStr = Data.getArString("Common.Recall");
				btnAction = "RECALL";break;
			case 5: 
				showTime = false;
				showSpeedUp = false;
				break;
			case -1:
			case 0: 
				timeRemaining = 0;
				isActive = false;
				break;
			case 10:
				MineData mine = MineMgr.Instance().GetMineById( (int)this.toTileId );
				// A mining march never reaches zero here, so willBeRemoveFromBar does not drop it
				// while mining.
				timeRemaining = Mathf.Max(1,(int)timeRemaining);
				needed++;
				showTime = false;
				showSpeedUp = true;
				btnStr = Data.getArString("Common.Recall");
				btnAction = "RECALL";
				
				int leftM = 0;
				if ( mine != null )
				{
					miningTotal = mine.myTRs;
					miningCurrent = mine.myMRs;
					// leftM counts only time still ahead: an end time 120 s away gives a title
					// ending in "<" and 120 s formatted.
					if ( mine.mET > GameMain.unixtime() ) leftM = (int)(mine.mET - GameMain.unixtime() );
				}
				titleStr = Data.getArString("TileConquest.Mining") + "( "+toXCoord+","+toYCoord+" ) ";
				titleStr += leftM < 1 ? " " : "<"+Global.timeFormatStr( leftM ); break;
			default: showTime = true;break;
		}
	}
	
	public override bool willBeRemoveFromBar
	{
		get
		{
				// Statuses 1, 2 and 5 always stay on the bar; any other status leaves once it is 0
				// or its time has run out, e.g. status 8 with -3 s left.
				switch ( int.Parse( this.marchStatus.ToString() ) ) 
				{
					case 1:
					case 5:
					case 2: return false;
					default: return (marchStatus == 0) || timeRemaining <= 0;
				}
		}
	}
	
	override public void speed2EndTime(long neweta)
	{
		// Both ends move back by the same amount, so the leg keeps its length: end 1000, start
		// 400, new eta 900 gives 100, end 900, start 300.
		long newSecs = this.endTime - neweta;
		this.endTime = neweta;
		
		this.startTime -= newSecs;
		switch ( int.Parse( this.marchStatus.ToString() ) ) 
		{
			// While going out, arrival and return both move earlier; on the return leg only the
			// return time moves.
			case 1:
				destinationUnixTime -= newSecs;
				returnUnixTime -= newSecs;
			break;
			
			case 7:
				returnUnixTime -= newSecs;
			break;
			
			case 8:
				returnUnixTime -= newSecs;
			break;
		}
	}
	
	virtual public void speed2End()
	{
		// The queue start and end times are not changed here.
		destinationUnixTime = 0;
		returnUnixTime = 0;
		timeRemaining = 0;
	}
}
