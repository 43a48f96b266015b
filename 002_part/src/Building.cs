/*
 * Manages the buildings of the current city through a lazily created singleton that reads and
 * edits a seed HashObject laid out as "buildings" → "city<id>" → "pos<slot>", where each entry
 * holds the type at ap+0, the level at ap+1, the slot at ap+2 and the building id at ap+3.
 * buildingInfo builds a BuildingInfo for a slot from that seed, the GDS_Building tables, localized
 * strings and the first BuildingQueueMgr element, and the menu openers hand it to MenuMgr. The
 * build, instant-build, demolish, cancel and destruct actions send UnityNet requests. Their
 * callbacks then adjust resources, items, the building queue and the seed. Most lookups index the
 * seed without a null check, so init must run before them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Building {
	/// <summary>
	/// Snapshot of one slot's building for the menus: identity, level, queue state, texts, build
	/// time for the next level and its requirements, filled in by Building.buildingInfo.
	/// </summary>
	[Serializable]
	public class BuildingInfo {
		public int typeId;
		public int curLevel;
		/// <summary>
		/// Derived from curLevel as max(ceil(level/3), 1), so levels 0 to 3 give rank 1 and levels
		/// 4 to 6 give rank 2.
		/// </summary>
		public int buildingRank;
		public int buildtime;
		public bool canbeDestoryed = true;
		public bool canBeCanceBuild = true;
		public bool isTopLevel;
		/// <summary>
		/// Holds a boxed bool; buildingInfo sets it only when this slot's queued level is lower
		/// than its current level.
		/// </summary>
		public object isDestorying = false;
		public int cityId;
		public String buildName;
		public int slotId;
		public String buildingTexturePath;
		public String description;
		public String nextLevel_description;
		public String curLevel_description;
		/// <summary>
		/// Set to the first queue element when that element belongs to this slot; otherQueueStatus
		/// gets it otherwise, which may be null when the queue is empty.
		/// </summary>
		public object queueStatus;
		public object otherQueueStatus;
		/// <summary>
		/// Replaced by GDS_Building.getBuildCheckReqs for the next level; syncReq reads it as
		/// Utility.Requirement entries.
		/// </summary>
		public UnityScript.Lang.Array requirements = new UnityScript.Lang.Array();
		public bool req_ok;
		public bool isOtherUpgrade;
		public Boo.Lang.ICallable callBack;
		public bool locked = false;
		
		/// <summary>
		/// Recomputes req_ok and locked from requirements: req_ok turns false as soon as any
		/// requirement is not ok, and once a failing requirement reports locked, locked stays true
		/// for the rest of the loop. Entries that are not Utility.Requirement are skipped, and a
		/// null list leaves req_ok true.
		/// </summary>
		public virtual void syncReq(){
			bool t = true;
			req_ok = true;
			locked = false;
			if((!locked) && (requirements!=null)){
				for(int i=0; i<requirements.length; i++){
					Utility.Requirement req = requirements[i] as Utility.Requirement;
					if((req != null) && (req.ok != t)){
						req_ok = false;
						if(!locked) locked = req.locked;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Adapts an Action&lt;T&gt; to Boo.Lang.ICallable so lambdas can be passed to UnityNet and
	/// GameMain, which take ICallable callbacks.
	/// </summary>
	private class CallbackFunction<T> : Boo.Lang.ICallable where T : class {
		private Action<T> action;
		
		public CallbackFunction(Action<T> action){
			this.action = action;
		}
		
		public object Call(object[] args){
			// Only the first argument is forwarded; a missing argument or one that is not a T
			// reaches the action as null, and Call always returns null.
			action((args != null && args.Length > 0) ? args[0] as T : null);
			return null;
		}
	}
				
	/// <summary>
	/// Player data given to init; every lookup and seed edit below goes through it, except
	/// changeBuildingLevel, which reads GameMain.getSeed().
	/// </summary>
	private HashObject seed;
	private static Building singleton;
	public static bool[] locks;
	/// <summary>
	/// Locked city slots are 33 to 38 and locked field slots 140 to 145, because IsGroundLocked
	/// subtracts these starts and accepts only indexes 0 to 5.
	/// </summary>
	public static int CityLockGroundStartIndex = 33;
	public static int FieldLockGroundStartIndex = 140;
	/// <summary>
	/// Each array has six flags, one per lockable slot; IsGroundLocked picks the array from the
	/// castle level. locks1Arr applies to levels 1 to 4, locks5Arr to levels 5 to 9, and locks10Arr
	/// otherwise.
	/// </summary>
	public static bool[] locks1Arr = {false,true,true,true,true,true};
	public static bool[] locks5Arr = {false,false,false,true,true,true};
	public static bool[] locks10Arr = {false,false,false,false,false,false};
	
	/// <summary>
	/// Candidate building types for city slots, indexed by city order minus 1, so order 1 uses the
	/// first list, which also offers type 20.
	/// </summary>
	protected static UnityScript.Lang.Array cityBuildListOrder = new int[][]{ new int[]{ 5, 13, 11, 7, 9, 12, 8, 15, 16, 14, 17, 18, 20},
 						new int[]{ 5, 13, 11, 7, 9, 12, 8, 15, 16, 14, 17, 18},
						new int[]{ 5, 13, 11, 7, 9, 12, 8, 15, 16, 14, 17, 18},
						new int[]{ 5, 13, 11, 7, 9, 12, 8, 15, 16, 14, 17, 18}
    };
	
	/// <summary>
	/// Candidate types for field slots (slot ids above 99) in cities that are not order 99.
	/// </summary>
	protected static UnityScript.Lang.Array fieldBuildListOrder = new int[]{ 1, 2, 3, 4 };
					
	/// <summary>
	/// Order 99 cities use these two lists in place of the order-indexed ones: this one for slots
	/// up to 99 and the next for field slots.
	/// </summary>
	protected static UnityScript.Lang.Array lakeTownBuildings = new int[]{ 
		 	5, 13, 11, 7, 12, 8, 15, 16, 14, 17, 18, 24, 25
		};
	
	protected static UnityScript.Lang.Array lakeTownFieldBuildings = new int[]{
			1,2,3,4,23
		};
							
	/// <summary>
	/// Creates the singleton on first use and registers a restart callback that drops it. After a
	/// restart the next call yields a fresh object whose seed is null until init runs again.
	/// </summary>
	public static Building instance(){
		if(singleton == null){
			singleton = new Building();
			GameMain.instance().resgisterRestartFunc(
				new CallbackFunction<object>(
					(object arg)=>{
						singleton = null;
					}
				)
			);
		}
		return singleton;
	}
	
	public virtual void init(HashObject sd){
		seed = sd;
	}
	
	/// <summary>
	/// True when the current city's seed has no entry for "pos&lt;slotId&gt;".
	/// </summary>
	public virtual bool isEmptySlot(int slotId){
		return (seed["buildings"]["city" + GameMain.instance().getCurCityId()]["pos" + slotId] == null);
	}
	
	/// <summary>
	/// Scans the player seed's "boatPositions" values and reports whether any equals slotId;
	/// getCreatBuildingList uses it to decide whether an order 99 slot offers only type 23.
	/// </summary>
	private bool IsCreateBoat(int slotId){
		
		HashObject game_player_seed = GameMain.instance().getSeed();
		
		bool bRet = false;
		
		object[] arr = fortress.Global.GetObjectValues(game_player_seed["boatPositions"]);
		
		if(arr != null && arr.Length > 0){
			foreach(object n in arr){
				int posId  = fortress.Global.INT32((n as HashObject).Value);
				
				if(posId == slotId){
					bRet = true;
					break;
				}
			}
		}
		
		return bRet;
	}
	
	/// <summary>
	/// When the slot has a seed entry, its stored type and level win and newBuildingTypeId only
	/// feeds isTopLevel. With no entry, the info describes newBuildingTypeId at level 0.
	/// </summary>
	public virtual BuildingInfo buildingInfo(int slotId, int newBuildingTypeId){
		GameMain gameMain = GameMain.instance();
		Utility utility = Utility.instance();
		
		int cityId = GameMain.instance().getCurCityId();
		
		BuildingInfo buildingInfo = new BuildingInfo();
		HashObject bseed = seed["buildings"]["city" + cityId]["pos" + slotId];
		buildingInfo.typeId = (bseed == null) ? newBuildingTypeId : bseed[fortress.Global.ap + 0].INT32();  
		buildingInfo.curLevel = (bseed == null) ? 0 : bseed[fortress.Global.ap + 1].INT32();
		buildingInfo.buildingRank = (int)Mathf.Max(Mathf.Ceil(buildingInfo.curLevel / 3f), 1);
		buildingInfo.slotId = slotId;
		
		// A level 0 building has no level 0 icon, so the level 1 icon is shown.
		if(buildingInfo.curLevel == 0)
			buildingInfo.buildingTexturePath = GDS_Building.instance().getBuildingIconName(buildingInfo.typeId, 1);
		else
			buildingInfo.buildingTexturePath = GDS_Building.instance().getBuildingIconName(buildingInfo.typeId, buildingInfo.curLevel);
		
		buildingInfo.isTopLevel = (buildingInfo.curLevel == GDS_Building.instance().getBuildingTopLevel(newBuildingTypeId));
		
		buildingInfo.cityId = cityId;
        var datas = Datas.instance();

        buildingInfo.buildName = fortress.Data.getArString("buildingName." + "b" + buildingInfo.typeId);
        buildingInfo.description = fortress.Data.getArString("buildingDesc." + "b" + buildingInfo.typeId);
		
		// Level-specific descriptions are keyed by level minus one, so a level 3 building reads
		// "buildingLevelDesc.<type>_2".
		if(buildingInfo.curLevel == 0)
			buildingInfo.curLevel_description = fortress.Data.getArString("buildingDescShort.b" + buildingInfo.typeId);
		else
			buildingInfo.curLevel_description = fortress.Data.getArString("buildingLevelDesc." + buildingInfo.typeId + "_" + (buildingInfo.curLevel - 1));
		
		// Only the first queued element of the city is checked. isOtherUpgrade ends up true only
		// when that element belongs to a different slot.
		BuildingQueueMgr.QueueElement queueElement = BuildingQueueMgr.instance().first( cityId );
		
		buildingInfo.isOtherUpgrade = (queueElement != null);
		
		if((queueElement != null) && (queueElement.slotId == slotId)){
			buildingInfo.queueStatus = queueElement;
			buildingInfo.isOtherUpgrade = false;
			// A queued level lower than the current one means this slot is being demolished, as
			// deleteAction queues level 0.
			buildingInfo.isDestorying = (queueElement.level < buildingInfo.curLevel);
		}
		else{
			buildingInfo.otherQueueStatus = queueElement;
		}
		
		// These types keep canbeDestoryed false; every other type keeps the field's default of
		// true.
		switch (buildingInfo.typeId) {
            
		    case 19: // 城墙
		    case 0:
		    case 7: //将军府
		    case 12: //集结所
			case 14: //瞭望塔
			case 20:
			case 24:
				buildingInfo.canbeDestoryed = false;
				break;
		}
		
		
		int targetLevel = buildingInfo.curLevel + 1;
		
		if(buildingInfo.isTopLevel)
			buildingInfo.nextLevel_description = fortress.Data.getArString("BuildingModal.TopLevel");
		else
			buildingInfo.nextLevel_description = getNextLevelDescription(buildingInfo.typeId, buildingInfo.curLevel);
			
		// Build time and requirements are for the next level, e.g. a level 2 building gets the
		// time and checks for level 3.
		buildingInfo.buildtime = getBuildTimeForLevel(buildingInfo.typeId, targetLevel);
		
		buildingInfo.requirements = GDS_Building.instance().getBuildCheckReqs(buildingInfo.typeId, targetLevel);
		
		// Must run after requirements is assigned, since it derives req_ok and locked from that
		// list.
		buildingInfo.syncReq();
			
		return buildingInfo;
	}	
	
	/// <summary>
	/// Fills a localized template with GDS_Building effect values for curLevel + 1. By default it
	/// starts from "buildingLevelDesc.&lt;type&gt;_Prestige"; some cases switch templates and the
	/// default case ignores it.
	/// </summary>
	public virtual String getNextLevelDescription(int buildingTypeId, int curLevel){
		String postfix = "buildingLevelDesc." + buildingTypeId + "_Prestige";
		String desc = fortress.Data.getArString( postfix );
		int targetLevel = curLevel + 1;
		GDS_Building instance = GDS_Building.instance();
		
		String newValue;
		int order  = GameMain.instance().getCurCityOrder();
		switch (buildingTypeId) {
		    // Types 1 to 4 and 23 share one pattern: effect "13" goes into {0}, a type-specific
		    // effect into {1} and effect "14" into {2}. For a level 4 building the values come
		    // from level 5.
		    case 1:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "13");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "9");
				int value2 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "14");		
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
				newValue = newValue.Replace("{2}", value2.ToString());
			}
				break;
				
		    case 23:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "13");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "18");
				int value2 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "14");		
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
				newValue = newValue.Replace("{2}", value2.ToString());
			}
				break;
		    case 2:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "13");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "10");
				int value2 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "14");		
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
				newValue = newValue.Replace("{2}", value2.ToString());
			}
				break;
				
		    case 3:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "13");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "11");
				int value2 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "14");	
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
				newValue = newValue.Replace("{2}", value2.ToString());
			}
				break;
				
		    case 4:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "13");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "12");
				int value2 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "14");	
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
				newValue = newValue.Replace("{2}", value2.ToString());
			}
				break;	
			
		    case 5:
			{				
				// Below level 10 the "_normal" template is used, e.g. curLevel 9 still reads
				// "_normal" though the effects are for level 10.
				if(curLevel < 10){
					postfix = "buildingLevelDesc." + buildingTypeId + "_normal";
					desc = fortress.Data.getArString( postfix );
				}
				
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "2");
				// Kept as a float, so its text can include a fractional part, unlike the other
				// truncated int values.
				float value1 = instance.getBuildingEffect(buildingTypeId, targetLevel, "16");	
				newValue = desc.Replace("{0}", value.ToString());
				newValue = newValue.Replace("{1}", value1.ToString());
			}
				break;
			
		    case 9:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "1");
				newValue = desc.Replace("{0}", value.ToString());
			}
				break;
			case 25:
			{
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "1");
				float reduce = instance.getBuildingEffect(buildingTypeId, targetLevel, "19");
				float upRate = instance.getBuildingEffect(buildingTypeId, targetLevel, "20");
				// This case uses string.Format, so the template's {0}, {1} and {2} receive the
				// value, reduce and upRate in that order.
				newValue = string.Format( desc, value, reduce, upRate );
			}
				break;	
			case 12:
			{
				// The placeholders are crossed: effect "15" fills {0} and effect "8" fills {1}.
				int value = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "8");
				int value1 = (int)instance.getBuildingEffect(buildingTypeId, targetLevel, "15");
				newValue = desc.Replace("{0}", value1.ToString());
				newValue = newValue.Replace("{1}", value.ToString());
			}
				break;
			case 19: //城墙
			{
				// Type 19 always shows the text stored under key "_1", whatever the level.
				postfix = "buildingLevelDesc." + buildingTypeId + "_" + 1;
				newValue = fortress.Data.getArString( postfix );
			}
			    break;
			// Order 99 cities read from the "buildingLevelDescLT." table; both branches key by
			// curLevel, not the target level.
			case 13:
				if(order == 99)
					newValue = fortress.Data.getArString("buildingLevelDescLT." + buildingTypeId + "_" + curLevel);
				else
					newValue = fortress.Data.getArString("buildingLevelDesc." + buildingTypeId + "_" + curLevel);
			   break;
			default:
				newValue = fortress.Data.getArString("buildingLevelDesc." + buildingTypeId + "_" + curLevel);
				break;
		}
		return newValue;
	}	
	
	
	/// <summary>
	/// Takes the build time for the level and the "buy_upgrade_rate_building" shop rate parsed from
	/// its string form, and lets SpeedUp turn both into a discounted gem cost.
	/// </summary>
	public virtual int getInstantBuildGemDiscount(int buildingTypeId, int level){
		int t= getBuildTimeForLevel(buildingTypeId,level);
		float rate = (float)fortress.Global.DOUBLE((string)fortress.Global.getValue(seed["shop_params"]["buy_upgrade_rate_building"]));
		return SpeedUp.instance().getTotalGemDiscount(t,rate);
	}
	
	
	/// <summary>
	/// Same time lookup without the shop rate, giving SpeedUp's full gem cost.
	/// </summary>
	public virtual int getInstantBuildGem(int buildingTypeId, int level){
		int t= getBuildTimeForLevel(buildingTypeId,level);
		return SpeedUp.instance().getTotalGemCost(t);
	}
	
	
	
	/// <summary>
	/// The overloads fill resourceToGems and price with 0 and closeFunction with null; a price of 0
	/// makes purchaseBuild compute the price itself.
	/// </summary>
	public virtual bool instantBuild(int buildingTypeId, int currentLevel, int cityPos){
		return instantBuild(buildingTypeId, currentLevel, cityPos, 0);
	}
	
	public virtual bool instantBuild(int buildingTypeId, int currentLevel, int cityPos, int resourceToGems){
		return instantBuild(buildingTypeId, currentLevel, cityPos, resourceToGems, 0);		
	}
	public virtual bool instantBuild(int buildingTypeId, int currentLevel, int cityPos, int resourceToGems, int price){	
		return instantBuild(buildingTypeId, currentLevel, cityPos, resourceToGems, price, null );
	}
	public virtual bool instantBuild(int buildingTypeId, int currentLevel, int cityPos, int resourceToGems, int price, Boo.Lang.ICallable closeFunction){
		
		HashObject game_player_seed = GameMain.instance().getSeed();
		
		// PlayerPrefs "INSTANT_FINISH" defaults to 1. The confirm dialog appears only when it is 1
		// and the seed's popInstantPurchase also equals 1; otherwise the purchase starts at once.
		int popInstantPurchase = PlayerPrefs.GetInt("INSTANT_FINISH", 1);
		if(( game_player_seed != null ) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator( game_player_seed["popInstantPurchase"].Value, 1 ) && ( popInstantPurchase == 1 ))
		{
			var vo = new CheckboxDialogVo();
			vo.price = price;
			vo.buildingTypeId = buildingTypeId;
			vo.currentLevel = currentLevel;
			vo.cityPos = cityPos;
			vo.resourceToGems = resourceToGems;
			// The dialog calls back with the stored values, and the func it passes is invoked to
			// get the close callback handed to purchaseBuild.
			vo.okFunction = (int t, int l, int p, int r, int g, Func<Boo.Lang.ICallable> c) => purchaseBuild(t, l, p, r, g, c());
			vo.type = CheckboxDialogVo.INSTANT_BUILD;
			vo.closeFunction = () => closeFunction;
			MenuMgr.instance.PushMenu( "CheckboxDialog", vo, "trans_pop" );
		}
		else
		{
			purchaseBuild( buildingTypeId, currentLevel, cityPos, resourceToGems, price, null );
		}
		// Returns false whether or not a purchase request was sent.
		return false;
	}
	
	/// <summary>
	/// The close callback runs first, before the gem check, so the dialog closes even when the
	/// purchase is refused for lack of gems.
	/// </summary>
	public virtual bool purchaseBuild( int buildingTypeId, int currentLevel, int cityPos, int resourceToGems, int price, Boo.Lang.ICallable closeFunction ){
		if( closeFunction != null )
			closeFunction.Call(new object[0]);
		int targetLevel = currentLevel + 1;
		int buildtime = getBuildTimeForLevel( buildingTypeId,  targetLevel);
		// A zero price means none was quoted, so it becomes the discounted gem cost plus
		// resourceToGems, e.g. 40 + 15 = 55 gems.
		if(price == 0) price = instance().getInstantBuildGemDiscount(buildingTypeId, targetLevel) + resourceToGems;
		String itemList = SpeedUp.instance().getItemListString(buildtime);
		int cityId = GameMain.instance().getCurCityId();
		if( Payment.instance().CheckGems( price ) )
		{
			var callBack = new Action<HashObject>(
				(HashObject  result) =>{
					// In the server callback, items for the target level are taken before the seed
					// update, then gems are subtracted. isWorldGem is true when the result has no
					// "isWorldGem" flag or that flag is false.
					subtractBuildingLevleUpItem(buildingTypeId,targetLevel);
					
					if(result["updateSeed"] != null){
						UpdateSeed.instance().update_seed(result["updateSeed"]);			
					}
								
					var isWorldGem = (result["isWorldGem"] == null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result["isWorldGem"].Value, false);
					Payment.instance().SubtractGems(price,isWorldGem);
					
					// Zero start, finish, build and remaining times record an instantly finished
					// job; the update call that follows lets the queue manager act on it.
					BuildingQueueMgr.instance().add(	cityId,
						new System.Collections.Hashtable{
						{fortress.Global.ap + 0,buildingTypeId},
						{fortress.Global.ap + 1,targetLevel},
						{fortress.Global.ap + 2,result["buildingId"].INT32()},
						{fortress.Global.ap + 3,0}, //startTime
						{fortress.Global.ap + 4,0}, //finishTime
						{fortress.Global.ap + 5,0}, //buildtime
						{fortress.Global.ap + 6,0}, //timeLeft
						{fortress.Global.ap + 9,cityPos}});
					BuildingQueueMgr.instance().update();
					UpdateSeed.instance().update_seed_ajax(true, null);
				}		
			);
			
			// The server reads the arguments by position: city, price, speed-up item list, target
			// level, slot and type. For upgrades (target level above 1) the existing building id
			// from ap+3 comes last.
			var args = new UnityScript.Lang.Array();
			args.Add(cityId ); args.Add(price); args.Add(itemList);
			args.Add(targetLevel); args.Add(cityPos); args.Add(buildingTypeId);
			if(targetLevel > 1){
				args.Add(seed["buildings"]["city"+ cityId ]["pos" + cityPos][fortress.Global.ap + 3].Value);
			}
			UnityNet.reqInstantBuild(args, new CallbackFunction<HashObject>(callBack), null);
			// True means a request was sent, not that the purchase succeeded; false means
			// CheckGems refused the price.
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Starts building or upgrading one level through the server. It always returns false,
	/// including when the request is sent.
	/// </summary>
	public virtual bool buildAction(int buildingTypeId, int currentLevel, int cityPos){
		int targetLevel = currentLevel + 1;
		int cityId = GameMain.instance().getCurCityId();
		// A full queue blocks only jobs that take time; a target level with a build time of 0 may
		// still be requested.
		if(BuildingQueueMgr.instance().full( cityId ) && ( getBuildTimeForLevel( buildingTypeId, targetLevel ) > 0 )){
			return false;
		} else {
			// Any unmet requirement from Utility.checkreq for the target level aborts before the
			// request.
			UnityScript.Lang.Array reqs = Utility.instance().checkreq("b", buildingTypeId,targetLevel);
			foreach(object obj in reqs){
				Utility.Requirement req = (Utility.Requirement )obj;
				if(!req.ok){
					return false;
				}
			}
			
			var callBack = new Action<HashObject>(
				(HashObject result) =>{
				// Uses the server's start time and duration, e.g. resmicrotime 1000 with
				// timeNeeded 120 gives finish time 1120 and 120 seconds left.
				int seconds = ( int )(fortress.Global.parseTime(result["timeNeeded"]));
				long t = ( long )(fortress.Global.parseTime(result["resmicrotime"]));
				SoundMgr.instance().PlayEffect("start_construction",false);
				
				// Costs for resource indexes 0 to 4 are subtracted by adding their negated
				// GDS_Building amounts to the city.
				for(int i=0;i <= 4;i++){
					Resource.instance().addToSeed( i, GDS_Building.instance().getCostResource(buildingTypeId,targetLevel, i ) * -1 , cityId);
				}
				
				subtractBuildingLevleUpItem(buildingTypeId,targetLevel);
				
				Resource.instance().UpdateRecInfo();
				BuildingQueueMgr.instance().add(
					cityId,
					new System.Collections.Hashtable{
						{fortress.Global.ap + 0,buildingTypeId},
						{fortress.Global.ap + 1,targetLevel},
						{fortress.Global.ap + 2,result["buildingId"].INT32()},
						{fortress.Global.ap + 3,t}, //startTime
						{fortress.Global.ap + 4,t + seconds}, //finishTime
						{fortress.Global.ap + 5,seconds}, //buildtime
						{fortress.Global.ap + 6,seconds}, //timeLeft
						{fortress.Global.ap + 9,cityPos},
						{fortress.Global.ap + 7,result["help_cur"]},
						{fortress.Global.ap + 8,result["help_max"]},
						{fortress.Global.ap + 10,currentLevel}
				});
				// A new building gets a seed entry at level "0" right away, so isEmptySlot turns
				// false for the slot while it is under construction.
				if(currentLevel == 0){
					seed["buildings"]["city" + cityId]["pos" + cityPos] = new HashObject(
						new System.Collections.Hashtable{
						{fortress.Global.ap + 0,buildingTypeId+""},
						{fortress.Global.ap + 1,0+""},/*level*/
						{fortress.Global.ap + 2,cityPos+""},/*slotId*/
						{fortress.Global.ap + 3,result["buildingId"]}
						});
				}
				if(result["updateSeed"] != null){
					UpdateSeed.instance().update_seed(result["updateSeed"]);
					Resource.instance().UpdateRecInfo();
				}
			});
			var args = new UnityScript.Lang.Array();
			args.Add(cityId); args.Add(cityPos); args.Add(targetLevel); args.Add(buildingTypeId);
			// Upgrades also send the stored building id; a new building has none yet, and its id
			// arrives as result["buildingId"].
			if(targetLevel > 1){
				args.Add(seed["buildings"]["city"+ cityId ]["pos" + cityPos][fortress.Global.ap + 3].Value);
			}
			UnityNet.reqBuild(args, new CallbackFunction<HashObject>(callBack), null);
			return false;
		}
	}
	
	/*
	 * Deconstruct a building by one level
	 */
	public virtual void deleteAction(int buildingTypeId, int currentLevel, int cityPos){
		int cityId = GameMain.instance().getCurCityId();
		var callBack = new Action<HashObject>(
			(HashObject result) => {
			int seconds = Convert.ToInt32(result["timeNeeded"].Value);
			long t = GameMain.unixtime();
			BuildingQueueMgr.instance().add(
				cityId,
				new System.Collections.Hashtable{{fortress.Global.ap + 0,buildingTypeId},
					{fortress.Global.ap + 1,0},
					{fortress.Global.ap + 2,result["buildingId"].INT32()},
					{fortress.Global.ap + 3,t},
					{fortress.Global.ap + 4,t + seconds},
					{fortress.Global.ap + 5,seconds},
					{fortress.Global.ap + 6,seconds},
					{fortress.Global.ap + 9,cityPos},
					{fortress.Global.ap + 7,result["help_cur"]},
					{fortress.Global.ap + 8,result["help_max"]}
				}
			);
			if(result["updateSeed"] != null){
					UpdateSeed.instance().update_seed(result["updateSeed"]);			
			}
	  	});

		var args = new UnityScript.Lang.Array();
		args.Add(cityId); args.Add(cityPos);
		// The server gets the level just below the current one, e.g. 3 → 2, and the building id
		// only when currentLevel is above 0.
		args.Add(currentLevel - 1); args.Add(buildingTypeId);
		if( currentLevel > 0 ) args.Add( seed["buildings"]["city"+ cityId ]["pos" + cityPos][fortress.Global.ap + 3].INT32() );
		UnityNet.reqDelete(args, new CallbackFunction<HashObject>(callBack), null);
	}	
	
	
	/// <summary>
	/// Removes from MyItems every item GDS_Building requires for the target level; entries that are
	/// not HashObjects or have a count of 0 or less are skipped. refundBuildingLevleUpItem below
	/// reverses it.
	/// </summary>
	public virtual void subtractBuildingLevleUpItem(int btypeId,int targetLevel){
		UnityScript.Lang.Array itemList = GDS_Building.instance().getBuildNeedItems(btypeId,targetLevel);
        HashObject itemHash = null;
		int id,count;
		for(int i = 0;i<itemList.length;i++){
            itemHash = itemList[i] as HashObject;
            if (itemHash != null)
            {
                id = itemHash["itemId"].INT32();
                count = itemHash["num"].INT32();
                if (count > 0)
                    MyItems.instance().subtractItem(id, count);
            }
		}
	}
	
	/// <summary>
	/// Mirror of subtractBuildingLevleUpItem that adds the same item counts back, used when a
	/// queued job is cancelled.
	/// </summary>
	public virtual void refundBuildingLevleUpItem(int btypeId,int targetLevel){
		UnityScript.Lang.Array itemList = GDS_Building.instance().getBuildNeedItems(btypeId,targetLevel);
        HashObject itemHash = null;
		int id,count;
		for(int i = 0;i<itemList.length;i++){
            itemHash = itemList[i] as HashObject;
            if (itemHash != null)
            {
                id = itemHash["itemId"].INT32();
                count = itemHash["num"].INT32();
                if (count > 0)
                    MyItems.instance().AddItem(id, count);
            }
		}
	}
	
	/// <summary>
	/// Cancels the city's queued job. currentLevel is not used; the callback derives every level
	/// from the queue and the seed.
	/// </summary>
	public virtual void cancelAction(int currentLevel, int buildingSlotId ){
		int cityId = GameMain.instance().getCurCityId();
		var callBack = new Action<object>(
			(object  result) => {
				// Read before cancel removes the element; this is the queued job's level, used
				// below for the refund lookup.
				int prevLevel = BuildingQueueMgr.instance().first( cityId ).level;
				int builginTypeId = seed["buildings" ][ "city" + cityId ]["pos" + buildingSlotId][fortress.Global.ap + 0].INT32();
				int nextLevel = seed["buildings" ][ "city" + cityId ]["pos" + buildingSlotId][fortress.Global.ap + 1].INT32();
				int i;
                QueueItem queueItem = BuildingQueueMgr.instance().cancel( cityId );
                // The returned queue item gets the level stored in the seed, i.e. the level the
                // building stays at.
                queueItem.level = nextLevel;
				// Half of each cost is refunded for resource indexes 0 to 7 except 5 and 6, e.g. a
				// cost of 1000 returns 500. No refund happens when the stored level or the queued
				// level is 0.
				if( nextLevel > 0 && prevLevel != 0 ){
					for(i = 0; i <= 7; i++){
						if( i == 5 || i == 6 ) continue;
						Resource.instance().addToSeed( i,( int ) (GDS_Building.instance().getCostResource(builginTypeId, prevLevel, i ) * 0.5f), cityId );
					}
					Resource.instance().UpdateRecInfo();	
				}
				// Items are refunded for the queued level even when the resource refund was
				// skipped.
				refundBuildingLevleUpItem(builginTypeId,prevLevel);
			}
		);
		
		
		int buildingId = seed["buildings"][ "city" + cityId ]["pos" + buildingSlotId][fortress.Global.ap + 3].INT32();
		
		UnityScript.Lang.Array arg = new UnityScript.Lang.Array();
		arg.Add("CANCEL_CONSTRUCTION");
		arg.Add(cityId);  arg.Add(buildingSlotId);
		
		arg.Add(buildingId);
		UnityNet.reqCancelBuild(arg, new CallbackFunction<object>(callBack), null);
	}		
	
	/// <summary>
	/// Removes a whole building in one request; only the callback edits local state.
	/// </summary>
	public virtual void destructAction( int cityPos ){
		int cityId = GameMain.instance().getCurCityId();
		var callBack = new Action<object>(
			(object  result) => {	
				// Level and type are read before BuildDestroyed removes the seed entry, because
				// they are no longer available afterwards.
				int level = seed["buildings"][ "city" + cityId ]["pos" + cityPos][fortress.Global.ap + 1].INT32();
				int buildingTypeId = seed["buildings"][ "city" + cityId ]["pos" + cityPos][fortress.Global.ap + 0].INT32();
                // Takes one item with id 9 from the player's inventory.
                MyItems.instance().subtractItem( 9 );
				BuildDestroyed( cityPos, cityId );
				// GameMain is told the slot went from the old level to 0.
				GameMain.instance().onBuildingFinish( cityPos, buildingTypeId, 0, level );
			}
		);
		
		int id = seed["buildings"][ "city" + cityId ]["pos" + cityPos][fortress.Global.ap + 3].INT32();
		var arg = new UnityScript.Lang.Array();
		arg.Add( "DESTROY_BUILDING_DRAGON_STOMP_MEDAL");
		arg.Add( cityId );
		arg.Add( id );
		arg.Add( cityPos );
		UnityNet.reqDestruct(arg, new CallbackFunction<object>(callBack), null);
	}	
	
	/// <summary>
	/// cityId arrives as object and is unboxed to int, so it must hold a boxed int. The population
	/// stats are read before the entry is removed; "id" holds the level from ap+1.
	/// </summary>
	public virtual void BuildDestroyed(int cityPos, System.Object cityId){
		int cityType = (int)cityId;

		Resource resource = Resource.instance();

        int id = seed["buildings"]["city" + cityType]["pos" + cityPos][fortress.Global.ap + 1].INT32();
		int t = seed["buildings"]["city" + cityType]["pos" + cityPos][fortress.Global.ap + 0].INT32();
		int population = (int)resource.populationCap(cityType);
		int labor = (int)resource.populationCount(cityType);
		

		seed["buildings"]["city" + cityType].Remove( "pos" + cityPos );
		int decreaseLabour = 0;
		int i=0;
		// Types 1 to 4 lower the labour value at ap+3 by 10 × (1 + 2 + … + level), e.g. level 3
		// gives 10 + 20 + 30 = 60.
		if(t >= 1 && t <= 4){
            for (i = 1; i <= id; i++) decreaseLabour += i * 10;
            seed["citystats"]["city" + cityType]["pop"][fortress.Global.ap + 3].Value = resource.populationLabor(cityType) - decreaseLabour;
        }
        else if(t == 5) {
            for (i = 1; i <= id; i++) decreaseLabour += i * 100;
            population -= decreaseLabour;
            if (population < 50) population = 50;
            if (labor > population)
                seed["citystats"]["city" + cityType]["pop"][fortress.Global.ap + 0].Value = population;
            seed["citystats"]["city" + cityType]["pop"][fortress.Global.ap + 1].Value = population;
        }
	}
	
	/// <summary>
	/// An upgrade is the same request as building one level up.
	/// </summary>
	public virtual void upgradeAction(int buildingTypeId, int currentLevel, int cityPos){
		buildAction( buildingTypeId, currentLevel, cityPos );
	}
	
	public virtual void speedUPAction(int cityPos){
		
	}
	
	public virtual void removeCityFromView(System.Object buildingSlotId){

	}
	
	/// <summary>
	/// Counts only buildings of the type with level above 0, because it relies on getAllOfType.
	/// </summary>
	public virtual int getCountForType(int buildingTypeId, int cityId){
		return getAllOfType( buildingTypeId, cityId).length;
	}	
	
	/// <summary>
	/// Highest level of the type in one city, or 0 when the city has none.
	/// </summary>
	public virtual int getMaxLevelForType( int buildingTypeId, int cityId ){
		UnityScript.Lang.Array buildings = getAllOfType( buildingTypeId, cityId);
		int maxLevel = 0;
		int level;
		for(int i = 0;i < buildings.length;i++){
			level = (buildings[i] as HashObject)[fortress.Global.ap + 1].INT32();
			if(level>maxLevel) maxLevel = level;
		}
		return maxLevel;
	}	
	/// <summary>
	/// Repeats the per-city maximum for each city in seed["cities"], using the city id at ap+0, and
	/// keeps the overall highest.
	/// </summary>
	public virtual int getMaxLevelForType( int buildingTypeId ){
		int maxLevel = 0;
        System.Collections.Hashtable cities = seed["cities"].Table;
        foreach(System.Collections.DictionaryEntry city in cities)
        {
            HashObject cityObj = city.Value as HashObject;
            int cityId = cityObj[fortress.Global.ap + 0].INT32();
			int level = getMaxLevelForType(buildingTypeId, cityId);
			if(level > maxLevel) maxLevel = level;
		}
		return maxLevel;
	}	
	
	/// <summary>
	/// Adds up the levels of every built instance of the type, e.g. levels 3, 5 and 2 give 10.
	/// </summary>
	public virtual int getLevelsSumForType( int buildingTypeId, int cityId ){
		UnityScript.Lang.Array buildings = getAllOfType( buildingTypeId, cityId);
		int sum = 0;
		for(int i = 0;i < buildings.length;i++){
			sum += (buildings[i] as HashObject)[fortress.Global.ap + 1].INT32();
		}
		return sum;
	}
	
	/// <summary>
	/// Keeps entries whose type matches and whose level is above 0, so new buildings still at level
	/// 0 are left out, unlike hasBuildingbyType.
	/// </summary>
	public virtual UnityScript.Lang.Array getAllOfType( int buildingTypeId, int cityId ){
		UnityScript.Lang.Array betype = new UnityScript.Lang.Array();
		UnityScript.Lang.Array all = getAll( cityId );
		for( int j = 0; j < all.length; j++ ){
			if( all[j] != null && ( all[j] as HashObject )[fortress.Global.ap + 0].INT32() == buildingTypeId && ( all[j] as HashObject )[fortress.Global.ap + 1].INT32() > 0 ) {
				betype.Add( all[j] );
			}
		}
		return betype;
	}
	
	/// <summary>
	/// Returns the slot from ap+2 of the highest-level instance in the current city, or -1 when
	/// none is built; on equal levels the earlier entry wins because the check is strictly greater.
	/// </summary>
	public virtual int getPositionOfMaxLevelForType( int buildingTypeId ){
		UnityScript.Lang.Array buildings = getAllOfType( buildingTypeId, GameMain.instance().getCurCityId() );
		int positionOfMaxLevel = -1;
		int maxLevel = -1;
		int level;
		for( int i = 0; i < buildings.length; i++ ){			
			if( buildings[i] == null ) continue;
			level = (buildings[i] as HashObject)[fortress.Global.ap + 1].INT32();
			if(level > maxLevel){
				maxLevel = level;
				positionOfMaxLevel = (buildings[i] as HashObject)[fortress.Global.ap + 2].INT32();
			}
		}
		return positionOfMaxLevel;
		
	}
	
	/// <summary>
	/// Slot of the first built instance in getAll order, or -1; the overload below does the same
	/// for an explicit city.
	/// </summary>
	public virtual int getPositionForType( int buildingTypeId ){
		UnityScript.Lang.Array buildings = getAllOfType( buildingTypeId, GameMain.instance().getCurCityId() );
		if( buildings.length > 0 ){
			return ( buildings[ 0 ] as HashObject )[ fortress.Global.ap + 2 ].INT32();
		}
		return -1;	
	}	
	
	public virtual int getPositionForType(int buildingTypeId, int cityId ){
		UnityScript.Lang.Array buildings = getAllOfType(buildingTypeId,cityId);
		if( buildings.length > 0 ){
			return ( buildings[ 0 ] as HashObject )[ fortress.Global.ap + 2 ].INT32();
		}
		return -1;	
	}
	
	/// <summary>
	/// Returns an empty array for a negative id, a missing seed or a city without building data;
	/// otherwise it returns one value per key of that city's building table.
	/// </summary>
	public virtual UnityScript.Lang.Array getAll( int cityId ){
		UnityScript.Lang.Array buildings = new UnityScript.Lang.Array();
		if(cityId < 0 || seed == null || (seed["buildings"]== null) || ((seed["buildings"]["city" + cityId]) == null)){
			return buildings;
		}
		HashObject cityBuildings = seed["buildings"]["city" + cityId ];
		UnityScript.Lang.Array names = _Global.GetObjectKeys( cityBuildings );
		for(int i = 0;i < names.length;i++){
			buildings.Push( cityBuildings[ names[i] + "" ] );
		}
		return buildings;
	}
	
	/// <summary>
	/// Divides the base time by 1 plus the politics and research (type 16) bonuses, then by 1 plus
	/// the "t3" alliance buff. For example, 600 s with bonuses 0.2 and 0.3 becomes 400, and a 0.25
	/// buff makes it 320. A base time of 0 or less returns 0.
	/// </summary>
	public virtual int getBuildTimeForLevel(int buildingTypeId, int targetLevel){
		int baseTime = GDS_Building.instance().getBuildBaseTimeForLevel( buildingTypeId, targetLevel );
		if( baseTime > 0 )
		{
			int buildtime  = fortress.Global.INT32( baseTime / ( 1 + General.instance().politicsBonus() + Research.instance().bonusForType( 16 ) ) );
    		buildtime = ( int ) ( buildtime / (1 + AllianceExtInfo.BuffEffect("t3")) );
			return buildtime;
		}
		return 0;
	}
		
	/// <summary>
	/// Matches the type at any level, including 0, so a building just placed also counts; a missing
	/// seed or city returns false.
	/// </summary>
	public virtual bool hasBuildingbyType(System.Object cityId,int type){
        if (seed == null || (seed["buildings"] == null) || ((seed["buildings"]["city" + cityId]) == null))
        {
			return false;
		}
		object[] buildings = fortress.Global.GetObjectValues(seed["buildings"]["city" + cityId ]);
		for(int i = 0;i < buildings.Length;i++){
			if(buildings[i] != null  && (buildings[i] as HashObject)[fortress.Global.ap + 0].INT32() == type){
				return true;
			}		
		}
		return false;
	}
	
	/// <summary>
	/// cityId here is the full seed key such as "city5", not a number. The match is on the building
	/// id at ap+3, and null comes back when no entry matches.
	/// </summary>
	public virtual HashObject getBuildingObjById(String cityId,int bid){		
		object[] cityBuilding = fortress.Global.GetObjectValues(seed["buildings"][ cityId ]);
		for(int i =0 ; i < cityBuilding.Length; i++) { 
			if(cityBuilding[i] != null && (cityBuilding[i] as HashObject)[fortress.Global.ap + 3].INT32() == bid){
				return ( (cityBuilding[i]) as HashObject);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Builds the list of types offered for an empty slot and returns one level 0 BuildingInfo per
	/// offered type.
	/// </summary>
	public virtual UnityScript.Lang.Array getCreatBuildingList(int cityId, int slotId){
		Building instance = this;
		int b30;
		UnityScript.Lang.Array builds = new UnityScript.Lang.Array();
		Building.BuildingInfo buildInfoTemp = null;
		int i;
		UnityScript.Lang.Array js;
		
		int order  = GameMain.instance().getCurCityOrder();
		
		// Order 99 cities split by slot id into lake-town city and field lists; other cities use
		// their order's city list for slots up to 99 and the field list otherwise.
		if(order == 99){
			if(slotId <= 99){
				js = lakeTownBuildings;
			}else{
				js = lakeTownFieldBuildings;
			}
		}
		else if(slotId <= 99){
			js = (int[])cityBuildListOrder[ order - 1 ];
		}
		else{
			js = fieldBuildListOrder;
		}
		
		for(i = 0; i < js.length; i++){
			b30 =  ( int ) js[ i ];
			bool CreateBoat = false;
			
			// Boat slots exist only in order 99 cities; elsewhere CreateBoat stays false.
			if(order == 99)
				CreateBoat = instance.IsCreateBoat(slotId);
			
			// A boat slot offers only type 23, and type 23 is offered nowhere else. Types 6, 10
			// and 19 are never offered, and types other than 1 to 5 and 13 are dropped once the
			// city has one.
			if(b30 == 23)
			{
				if(!CreateBoat)
					continue;
			}
			else
			{			
				if(CreateBoat)
					continue;
                else if (b30 == 6 || b30 == 10 || b30 == 19) continue;
                else if (!(b30 >= 1 && b30 <= 5 || b30 == 13) && instance.hasBuildingbyType(cityId, b30))
                    continue;			
			}
			
			// Slot -1 is passed with the candidate type, so the info describes that type at level
			// 0 whenever the seed has no entry under "pos-1".
			buildInfoTemp = instance.buildingInfo( -1 , b30 );
			builds.push( buildInfoTemp );            
		}
		return builds;
	}
	
	/// <summary>
	/// True only when cityOrder appears among the city orders GDS_Building lists for the type and
	/// level; a null or empty list gives false.
	/// </summary>
	public virtual bool CanBuildInThisCity( int buildingTypeId, int curLevel, int cityOrder )
	{
		bool bRet = false;
		
		UnityScript.Lang.Array arr = GDS_Building.instance().getNeedCityOrder(buildingTypeId, curLevel);
		
		if(arr != null && arr.length > 0){
			foreach(object n in arr){
				int needOrder  = fortress.Global.INT32((n as HashObject).Value);
				
				if(cityOrder == needOrder){
					bRet = true;
					break;
				}
			}
		}
		
		return bRet;
	}
	
	/// <summary>
	/// A locked slot shows an unlock message; slot 1 always opens type 19's menu. An empty slot
	/// opens the creation menu, and any other occupied slot does nothing here.
	/// </summary>
	public virtual void openCreatBuilding(int slotId){
		Building instance = this;
		if(instance.IsGroundLocked( slotId ))
		{			
			string unlockInfo = instance.unlockGroundMessage(slotId);
			ErrorMgr.instance().PushError( string.Empty, unlockInfo );			
		}
		else if( slotId == 1 )
		{
			openStandardBuilding( 19, slotId );
		}
		else if(instance.isEmptySlot(slotId)){
			MenuMgr.instance.PushMenu( "CreatBuilding", slotId );
		}
	}
	
	public virtual void openStandardBuilding( int type, int slotId ){
		openStandardBuilding( type, slotId, "default_transition" );
	}
	
	public virtual void openStandardBuilding( int type, int slotId, string transition ) 
	{
		openStandardBuilding(type,slotId,transition,0);
	}
	/// <summary>
	/// The level-up decoration is cleared before the menu opens. Types 7, 20 and 24 wrap the info
	/// with tabIndex, while 13, 15 and 17 ignore the transition, and any unlisted type pushes no
	/// menu.
	/// </summary>
	public virtual void openStandardBuilding( int type, int slotId, string transition, int tabIndex ){
		instance().DelLevelUpDecoration( slotId );
		BuildingInfo temp = null;
		temp = buildingInfo(slotId, type);
		
		switch ( type ) {
		    case 7:
            {
                HashObject action = new HashObject(new System.Collections.Hashtable
                { {"buildingInfo", temp},
                    {"tabIndex", tabIndex} 
                });
                MenuMgr.instance.PushMenu ("GeneralMenu", action, transition );
		    }
            break;
		    case 0:
			    MenuMgr.instance.PushMenu( "NewCastleMenu", temp , transition );
			    break;
		    case 13:
			    MenuMgr.instance.PushMenu( "BarrackMenu", temp );
			    break;
		    case 11:
			    MenuMgr.instance.PushMenu( "AcademyBuilding", temp, transition );
			    break;
		    case 12:
			    MenuMgr.instance.PushMenu( "RallyPointBuilding", temp, transition );
			    break;
		    case 1:
		    case 2:
		    case 3:
		    case 4:
		    case 5:
		    case 23:
			    MenuMgr.instance.PushMenu( "StandardBuilding", temp, transition );
			    break;
			case 14:
				MenuMgr.instance.PushMenu( "WatchTowerMenu", temp, transition );
				break;
			case 19:
				MenuMgr.instance.PushMenu ("WallMenu",temp, transition);
				break;
			case 8:
				MenuMgr.instance.PushMenu ("EmbassyMenu",temp, transition);
				break;
			case 20:
			case 24:
				{
                    HashObject action = new HashObject(new System.Collections.Hashtable
                    { {"buildingInfo", temp},
                        {"tabIndex", tabIndex} 
                    });
				    MenuMgr.instance.PushMenu("MuseumBuilding", action, transition);
				}
				break;
			case 15:
			{
				// Type 15 opens the blacksmith menu only when the gear system is open, otherwise
				// the standard building menu.
				if(ServiceLocator.GetGearSysController().IsOpenGearSys())
					MenuMgr.instance.PushMenu ("BlackSmithMenu",temp);
				else
					MenuMgr.instance.PushMenu ("StandardBuilding",temp);
			}
				break;
			case 9:
				MenuMgr.instance.PushMenu( "StandardBuilding", temp, transition );
				break;
			case 25:
				MenuMgr.instance.PushMenu( "StandardBuilding", temp, transition );
				break;
			case 17://马棚
				if (SingletonMonoBehaviour<fortress.Controllers.Mount.MountManager>.Instance.MountSysSwitchOn)
					MenuMgr.instance.PushMenu ("StablesMenu",temp);
				else
					MenuMgr.instance.PushMenu ("StandardBuilding",temp);
				break;
			case 6:
				MenuMgr.instance.PushMenu ("StandardBuilding",temp, transition);
				break;
			case 10:
				MenuMgr.instance.PushMenu ("StandardBuilding",temp, transition);
				break;
			case 16:
				MenuMgr.instance.PushMenu ("StandardBuilding",temp, transition);
				break;
			case 18:
				MenuMgr.instance.PushMenu ("StandardBuilding",temp, transition);
				break;
		}
	}
	
	
	/// <summary>
	/// Gives prefix + type + "_p1", e.g. "c1_19_p1" for type 19.
	/// </summary>
	public virtual String getWallPrestigeImgName(int curCityId, int buildingTypeId)
	{
		string prefixOfBuildingImgName = getPrefixOfBuildingImgName(curCityId, buildingTypeId);
		return string.Format("{0}{1}_p1", prefixOfBuildingImgName, buildingTypeId);
	}
	
	
	
	/// <summary>
	/// Gives prefix, type and the GDS_Building image name, e.g. type 1 yields
	/// "f1_1_&lt;name&gt;_1".
	/// </summary>
	public virtual String getBuildingImgName(int curCityId, int buildingTypeId, int buildingLevel){
		var prefixOfBuildingImgName = getPrefixOfBuildingImgName(curCityId, buildingTypeId);
		var name = GDS_Building.instance().getBuildingImgName(buildingTypeId, buildingLevel);
		return  string.Format("{0}{1}_{2}_1", prefixOfBuildingImgName, buildingTypeId, name );
	}
	
	/// <summary>
	/// Level 0 yields "wall00"; higher levels put the GDS_Building image name for type 19 after
	/// "wall0".
	/// </summary>
	public virtual String getWallImgName(int buildingLevel){
		string image_suffix = "0";
		if(buildingLevel > 0)
			image_suffix = GDS_Building.instance().getBuildingImgName(19, buildingLevel);
		return  string.Format("wall0{0}", image_suffix );

	}
	
	public virtual String getWallImgNameInBuilding(){
		return "wall05";
	}
	
	public virtual Texture2D getBuildingImgTexture(int curCityId, int buildingTypeId, int buildingLevel){
		var name = getBuildingImgName(curCityId, buildingTypeId, buildingLevel);
		return TextureMgr.instance().LoadTexture(name,TexturePath.BUILDING);
	}
	
	/// <summary>
	/// Field castle images use the fixed prefix "f1_0_", i.e. type 0 in the field zone, plus the
	/// level's image name and "_1".
	/// </summary>
	public virtual String getCastleImgNameForField(int curCityId, int buildingLevel){
		var prefixOfBuildingImgName = "f1_0_";
		var name = GDS_Building.instance().getBuildingImgName(0, buildingLevel);
		name = prefixOfBuildingImgName + name + "_1";
		return name;
	}
	
	/// <summary>
	/// Loads three frames by adding "_1", "_2" and "_3" to the building image name, which already
	/// ends in "_1".
	/// </summary>
	public virtual Texture2D[] getBuildingWallImgTexture(int curCityId, int buildingTypeId, int buildingLevel){
		var name = getBuildingImgName(curCityId, buildingTypeId, buildingLevel);
		Texture2D[] res = new Texture2D[3];
		res[0] = TextureMgr.instance().LoadTexture(name+"_1",TexturePath.BUILDING);
		res[1] = TextureMgr.instance().LoadTexture(name+"_2",TexturePath.BUILDING);
		res[2] = TextureMgr.instance().LoadTexture(name+"_3",TexturePath.BUILDING);
		return res;
	}
	
	/// <summary>
	/// Types 1 to 4 are drawn with the field prefix; all others use the city prefix.
	/// </summary>
	private bool IsShowInFileds(int buildingTypeId)
	{		
		bool bShowInFileds = (buildingTypeId == 1 || buildingTypeId == 2 || buildingTypeId == 3 || buildingTypeId == 4);
		return bShowInFileds;
	}
	
	/// <summary>
	/// The prefix depends only on the type: "f1_" for types 1 to 4 and "c1_" for the rest.
	/// </summary>
	public virtual String getPrefixOfBuildingImgName(int curCityId, int buildingTypeId){
		
		String zoneType = null;
		
		if(IsShowInFileds(buildingTypeId))
			zoneType = "f1";
		else
			zoneType = "c1";
		
		zoneType += "_";
		return zoneType;
	}
	
	/**
	 * 是否锁住.
	*/
	public virtual bool IsGroundLocked ( int slotId ) {
		int order  = GameMain.instance().getCurCityOrder();
		
		// Order 99 cities have no locked ground.
		if(order == 99)
			return false;
		
		bool[] locks = null;
		int cityId = GameMain.instance().getCurCityId();
		// The castle level is read from slot 0 and selects the lock table. Level 3, for instance,
		// picks locks1Arr, where slot 35 (index 2) is locked. At level 7 locks5Arr frees index 2
		// but keeps index 3 locked.
		int t = seed["buildings"]["city" + cityId ][ "pos0" ][ fortress.Global.ap + 1 ].INT32();
		if ( t >= 1 && t < 5 ) {
			locks = locks1Arr;
		}else if( t >= 5 && t < 10 ) {
			locks = locks5Arr;
		}else {
			locks = locks10Arr;
		}
		int index = 0;
		if( slotId <= 99 ) {
			index = slotId - CityLockGroundStartIndex;
		} else {
			index = slotId - FieldLockGroundStartIndex;
		}
		
		
		// Slots outside the six lockable ones always report unlocked.
		return ( index < 6 && index >= 0 ) ? locks[ index ] : false; 
	}
	
	private string unlockGroundMessage(int slotId){
		int index = 0;
		int order = GameMain.instance().getCurCityOrder();
		String messageId = "BuildingModal.LockedTile";
		// Order 3 uses the base message key, and other orders append their number, e.g. order 2
		// reads "BuildingModal.LockedTile2".
		if(order != 3) {
			messageId += order + "";
		}
		if ( slotId <= 99 ) {
			index = slotId - CityLockGroundStartIndex;
        } else {
			index = slotId - FieldLockGroundStartIndex;
        }
		// Indexes locked below castle level 5 get the message formatted with 5, and those locked
		// below level 10 get it with 10. A slot unlocked at both would get null. openCreatBuilding
		// calls this only after IsGroundLocked returned true, so the index is 0 to 5.
		return locks5Arr[ index ] ? ( locks10Arr[ index ] ? null : string.Format( fortress.Data.getArString(messageId), 10 ) ) : string.Format( fortress.Data.getArString(messageId), 5 );
	}
	
	/// <summary>
	/// Registers a level-up badge on the slot in the current city, with a texture chosen by race
	/// id.
	/// </summary>
	public virtual void AddLevelUpDecoration( int slotId ) 
	{
		BuildingDecorationInfo bdInfo = new BuildingDecorationInfo();
		bdInfo.cityId = GameMain.instance().getCurCityId();
		bdInfo.textureName = "levelup_icon_" + Datas.instance().getRaceId();
		bdInfo.slotId = slotId;
		bdInfo.Type = BuildingDecorationType.LEVELUP;
		BuildingDecMgr.getInstance().addDecration( bdInfo );
	}

	/// <summary>
	/// Removes the slot's decoration only when it is a level-up badge, leaving other decoration
	/// types in place.
	/// </summary>
	public virtual void DelLevelUpDecoration( int slotId )
	{
		int cityId = GameMain.instance().getCurCityId();
		BuildingDecorationInfo bdInfo = BuildingDecMgr.getInstance().needDecration( cityId,  slotId);
		
		if(bdInfo!=null && bdInfo.Type == BuildingDecorationType.LEVELUP)
			BuildingDecMgr.getInstance().delDecration( cityId, slotId );
	}
	
	/// <summary>
	/// Overwrites the slot's seed entry with type, level, slot and id stored as strings, the same
	/// layout buildAction writes for a new building.
	/// </summary>
	public virtual void changeBuildingLevel(int slotId,int buildingType,int buildLevel,int buildingId){
		int cityId  = GameMain.instance().getCurCityId();
		HashObject info = GameMain.instance().getSeed()["buildings"][ "city" + cityId];
		String fieldName  = "pos" + slotId;
		info[fieldName] = new HashObject(
			new System.Collections.Hashtable{
				{fortress.Global.ap + 0,buildingType + ""},
				{fortress.Global.ap + 1,buildLevel + ""},
				{fortress.Global.ap + 2,slotId+ ""},
				{fortress.Global.ap + 3,buildingId + ""}
			}
		);
	}
	
	/// <summary>
	/// Passes the request straight through to GDS_Building.
	/// </summary>
	public virtual HashObject getPrestigeDataFromRealLv(int buildingTypeId, int realLevel){
		return GDS_Building.instance().getPrestigeDataFromRealLv(buildingTypeId, realLevel);
	}
	
	public virtual void Main() 
	{
	
	}

}
