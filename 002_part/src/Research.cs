/*
 * Tracks research per city, keeps a cached list of tech view objects for the UI, and starts normal
 * or instant research through network requests. init reads each city's entries from the seed's
 * queue_tch table, turns them into ResearchQueueElement items with mergeDataFrom and adds them to
 * per-city queues, each capped at one item. The queueItemAdded and queueItemRemoved hooks refresh
 * the cached TechVO entries, write finished levels back into the seed and send menu notifications.
 * upgrade and purchaseResearch deduct resources and update the seed only inside their server
 * callbacks. The _inited flag keeps seed loading from firing start notifications.
 */
using System;
using System.Collections;
using UnityEngine;

using Hashtable = System.Collections.Hashtable;

///////////////////////////////////////////////////////////////////////////////
// ResearchQueueElement class and Research Singleton
///////////////////////////////////////////////////////////////////////////////
[Serializable]
public class Research : BaseQueueMgr
{
    /// <summary>
    /// Must equal the number of entries in TECH_IDS (17), because InitResearchList indexes TECH_IDS
    /// from 0 up to TECH_NUM - 1.
    /// </summary>
    [NonSerialized]
    static public int TECH_NUM = 17;
    [NonSerialized]
    static public UnityScript.Lang.Array TECH_IDS = new int[] { 1, 2, 3, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 };

	/// <summary>
	/// One running research entry, filled from a seed record whose fields are keyed by the ap
	/// prefix followed by an index.
	/// </summary>
	[Serializable]
	public class ResearchQueueElement : QueueItem
	{
		public int progress;
		
		/// <summary>
		/// Reads keys 0 to 5, 7 and 8; key 6 is not read. cityId is left for the caller to set.
		/// </summary>
		public override void mergeDataFrom( HashObject src ) {
			var offset = fortress.Global.ap;
			this.classType = QueueType.ResearchQueue;
			this.id = fortress.Global.INT32(src[offset + "0"]);
			this.level = fortress.Global.INT32(src[offset + "1"]);
			this.startTime = (long)fortress.Global.parseTime(src[offset + "2"]);
			this.endTime = (long)fortress.Global.parseTime(src[offset + "3"]);
			this.progress = fortress.Global.INT32(src[offset + "4"]);
			this.needed = fortress.Global.INT32(src[offset + "5"]);
			
			// other information
			this.timeRemaining = this.endTime - GameMain.unixtime();
			this.help_cur = fortress.Global.INT32(src[offset + "7"]);
			this.help_max = fortress.Global.INT32(src[offset + "8"]);
            this.itemName = fortress.Data.getArString("techName.t" + this.id);
		}
	}

    ///////////////////////////////////////////////////////////////////////////////
    // Research class
    ///////////////////////////////////////////////////////////////////////////////    
    // Static singleton property
    [NonSerialized] static Research singleton;
    // Static singleton instance method
    static public Research instance()
    {
        // Builds the instance lazily and registers OnRestart, so a restart drops it and the next
        // call builds a new one.
        if (null == singleton)
        {
            singleton = new Research();
            RestartEventTrigger.RegisterEvent(OnRestart);
        }
        return singleton;
    }
    static public void OnRestart() {
        singleton = null;
    }
    // Class Fields
    HashObject seed; // Fortress Fields
    /// <summary>
    /// Stays false while init loads the seed queues, so queueItemAdded skips menus and
    /// notifications for entries that were already running.
    /// </summary>
    bool _inited;

    /// <summary>
    /// The queues are read from GameMain's seed, not from sd; sd is only kept as the seed for later
    /// reads and writes.
    /// </summary>
    public virtual void init( HashObject sd )
    {
        this.clearAll();
        // Needed because InitResearchList appends to cacheTList; without it a second init would
        // duplicate every tech.
        cacheTList.Clear();
        this.seed = sd;
        Hashtable queue_tch_table = GameMain.instance().getSeed()["queue_tch"].Table;

        int city_id = 0;
        _inited = false;
        // The tech list is filled on a background thread, and init waits for it to finish before
        // loading the queues, so readers never see a partial list.
        System.Threading.Thread initThread = new System.Threading.Thread(delegate () {
           InitResearchList();
        });
        initThread.Start();
        initThread.Join();
        foreach (DictionaryEntry pair in queue_tch_table) {

            string city_id_str = pair.Key as string;
            // Keys look like "city12"; removing the "city" prefix leaves "12", which becomes city
            // id 12.
            city_id_str = city_id_str.Substring(("city").Length);

            city_id = fortress.Global.INT32(city_id_str);                    
            foreach (DictionaryEntry tech_pair in ((HashObject)pair.Value).Table) {
                this.addSeedResearch2Mgr(city_id, (HashObject)tech_pair.Value);
            }
            
        }
        _inited = true;
    }
    public virtual void resetAfterChangeCity() {
        this.updateAllTVO();
    }
    /// <summary>
    /// Sets cityId after the merge because mergeDataFrom doesn't set it, then goes through
    /// add2Queue, which triggers queueItemAdded.
    /// </summary>
    public virtual void addSeedResearch2Mgr(int cityId, HashObject techArray)
    {
	    var qElement = new ResearchQueueElement();
        qElement.mergeDataFrom( techArray );
        qElement.cityId = cityId;

        this.add2Queue(qElement, cityId);
    }
    public override void queueItemAdded(QueueItem qItem, int qId)
    {
        if (_inited)
        {
            // Only the city being viewed opens the research menu, but the cached list is refreshed
            // for every city.
            if (qId == GameMain.instance().getCurCityId()) MenuMgr.instance.onResearch(qItem);
            this.updateAllTVO();
            MenuMgr.getInstance().sendNotification("research_start", null); 
        }
    }
    /// <summary>
    /// Writes the finished level into the seed as a string before updateTVO, because updateTVO
    /// reads the level back from the seed.
    /// </summary>
    public override void queueItemRemoved( QueueItem qItem, int qId ) {
        this.seed["tech"]["tch" + qItem.id].Value = "" + qItem.level;
        this.updateTVO( qItem.id );
        Quests.instance().checkForTechnology();
        MenuMgr.getInstance().sendNotification("research_complte", null);
        ServiceLocator.GetFteMgr().checkNextFTE(FTEConstant.Step.SPEED_UP_2_OPEN_LEVELUP);
        SoundMgr.instance().PlayEffect("end_construction", false);
    }
    
    public override BaseQueue creatQueueClass( int qId ) {
        var q = base.creatQueueClass( qId );
        // Allows one research at a time per city, so isQueueFull is true while one runs, and
        // getItemAtQueue(0, ...) always finds the running one.
        q.setMaxItemNum( 1 );
        return q;
    }
    
    public virtual void updateSearchWithHelpData( int cid, HashObject robj ) {
        var element = ( ResearchQueueElement ) this.getItemAtQueue( 0, cid );
        long time = (long)fortress.Global.parseTime(robj["endTime"]);
        // Applies only if the help response names the running tech and its end time is no later
        // than the current one, so an old or unrelated reply cannot extend the timer.
        if(element!= null &&
           element.id == fortress.Global.INT32(robj["tid"]) && 
           time <= element.endTime) {
            element.startTime = (long)fortress.Global.parseTime(robj["beginTime"]);
            element.endTime = time;
            element.help_cur = fortress.Global.INT32(robj["help_cur"]);
            element.help_max = fortress.Global.INT32(robj["help_max"]);
            element.calcRemainingTime();
        }
    }
    
    /// <summary>
    /// Returns false on both paths; a research that starts shows up later, when the callback adds a
    /// queue item.
    /// </summary>
    public virtual bool upgrade(int techTypeId, int techLevel) {
        var tData   = Datas.instance().researchData();
        var resMgr  = Resource.instance();
        var gmain   = GameMain.instance();
        var cityId  = gmain.getCurCityId();
        // The cost multiplier doubles per level: level 1 gives 1, level 3 gives 4, so a base cost
        // of 100 becomes a deduction of 400.
        var mul     = Mathf.Pow( 2, techLevel - 1 );
        var i = 0;

        var reqMet = Utility.instance().checkreq("t", techTypeId, techLevel );

        if ( this.isQueueFull( cityId ) ) return false;

        var upgradeArgs = new UnityScript.Lang.Array();
        upgradeArgs.Add( cityId );
        upgradeArgs.Add( techLevel );
        upgradeArgs.Add( techTypeId );
        UnityNet.reqUpgradeResearch( upgradeArgs,
            new CallableAdapter( ( HashObject result ) => {
                // Resource indices 0 to 4 are charged only after the server accepts, using the
                // base costs in the tech's "c" entry.
                for ( i = 0; i <= 4; i += 1 ) {
                    var basePrice  = fortress.Global.INT32( tData["t" + techTypeId]["c"][ fortress.Global.ap + i ] );
                    resMgr.addToSeed( i, ( int )( basePrice * mul * -1 ), cityId );
                }

                Resource.instance().UpdateRecInfo();

                long needed = fortress.Global.INT32( result["timeNeeded"] );
                long time = GameMain.unixtime();

                var queue_tch = seed["queue_tch"][ "city" + cityId ];

                // Writes the new entry at slot 0 with the same key layout mergeDataFrom reads. It
                // starts now, ends after needed seconds, and has progress 0.
                queue_tch[ fortress.Global.ap + 0 ] = new HashObject( new Hashtable {
                    { fortress.Global.ap + 0, techTypeId },
                    { fortress.Global.ap + 1, techLevel },
                    { fortress.Global.ap + 2, time },
                    { fortress.Global.ap + 3, time + needed },
                    { fortress.Global.ap + 4, 0 },
                    { fortress.Global.ap + 5, needed },
                    { fortress.Global.ap + 7, result[ "help_cur" ] }, // 7 help_cur
                    { fortress.Global.ap + 8, result[ "help_max" ] } // 8 help_max
                } );

                // The server's seed update is applied before the entry is queued, so the refresh
                // in queueItemAdded sees it.
                if ( result[ "updateSeed" ] != null )
                    UpdateSeed.instance().update_seed( result[ "updateSeed" ] );
                this.addSeedResearch2Mgr( cityId, queue_tch[ fortress.Global.ap + 0 ] );
                SoundMgr.instance().PlayEffect( "start_research", false );
            } ),
            null
        );

        return false;
    }
    
    public virtual string getResearchNameById( int tid ) {
        var key = "techName.t" + tid;
        return fortress.Data.getArString( key );
    }
    /// <summary>
    /// Returns the stored level as a string, not an int.
    /// </summary>
    public virtual string getReseachLvlById( int tid ) {
        return this.seed["tech"]["tch" + tid ].Value + "" ;
    }

    /// <summary>
    /// The level argument is passed to getResearchAloneTime unchanged. That function doubles per
    /// level starting at 2^lv, so it expects the level before the upgrade.
    /// </summary>
    public virtual int getInstantResearchGold( int techTypeId, int techLevel ) {
        var needed = ( int ) getResearchAloneTime(techTypeId, techLevel);
        return SpeedUp.instance().getTotalGemCost( needed );
    }    
    public virtual int getInstantResearchGoldDiscount( int techTypeId, int techLevel) {
        // The shop's research rate is passed on to SpeedUp's discount calculation.
        var bgt = fortress.Global.DOUBLE((string)fortress.Global.getValue( seed["shop_params"]["buy_upgrade_rate_research"] ));
        var needed = ( int ) getResearchAloneTime(techTypeId, techLevel);
        return SpeedUp.instance().getTotalGemDiscount( needed, ( float ) bgt );
    }    
    public virtual void instantResearch( int techTypeId, int techLevel )
    {
        instantResearch( techTypeId, techLevel, null, 0, 0 );
    }
    
    public virtual void instantResearch(int techTypeId, int techLevel, Boo.Lang.ICallable onCallBack, int aditionGems )
    {
        instantResearch( techTypeId, techLevel, onCallBack, aditionGems, 0 );
    }
    
    /// <summary>
    /// Shows a confirmation dialog when the seed's popInstantPurchase equals 1 and the
    /// INSTANT_FINISH preference is 1 (1 when unset). Otherwise it buys at once. The dialog's ok
    /// handler calls purchaseResearch with the values stored in the dialog.
    /// </summary>
    public virtual void instantResearch(int techTypeId, int techLevel, Boo.Lang.ICallable onCallBack, int aditionGems, int price )
    {       
        HashObject tempSeed = GameMain.instance().getSeed();
        int instantFinish = PlayerPrefs.GetInt("INSTANT_FINISH", 1);
        if( tempSeed != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(tempSeed["popInstantPurchase"].Value, 1) && instantFinish == 1) {
            CheckboxDialogVo hVO = new CheckboxDialogVo();
            hVO.price = price;
            hVO.buildingTypeId = techTypeId;
            hVO.currentLevel = techLevel;
            // The dialog stores the callback wrapped in a Func, and the ok handler unwraps it with
            // c().
            hVO.callBackFunction = () => onCallBack;
            hVO.resourceToGems = aditionGems;
            hVO.okFunction = ( int a, int b, Func<Boo.Lang.ICallable> c, int d, int e ) => {
                purchaseResearch( a, b, c(), d, e );
            };
            hVO.type = CheckboxDialogVo.INSTANT_RESEARCH;
            
            MenuMgr.instance.PushMenu("CheckboxDialog", hVO, "trans_pop");
        } else {
            purchaseResearch(techTypeId, techLevel, onCallBack, aditionGems, price);
		}
    }
    
    public virtual void purchaseResearch( int techTypeId, int techLevel, Boo.Lang.ICallable onCallBack, int aditionGems, int price ) {
        var resMgr  = Resource.instance();
        var sMgr = SpeedUp.instance();
        var cityId   = GameMain.instance().getCurCityId();
        var mul      = Mathf.Pow( 2, techLevel - 1 );
        var tData    = Datas.instance().researchData();
        
        // Uses techLevel - 1 because getResearchAloneTime takes the level before the upgrade. For
        // target level 3, 2^2 = 4 matches the cost multiplier 2^(3-1).
        var needed = ( int ) getResearchAloneTime(techTypeId, techLevel - 1);
        var gemP = price;
        // A price of 0 means compute it: the discounted gem cost plus aditionGems, for example 20
        // + 5 = 25. A nonzero price is used as given, and aditionGems is ignored.
        if(gemP== 0)
        { 
            var bgt = fortress.Global.DOUBLE((string)fortress.Global.getValue( seed["shop_params"]["buy_upgrade_rate_research"] ));
            var gem = sMgr.getTotalGemDiscount( needed, ( float ) bgt );
            gemP = gem + aditionGems;            
        }
        
        string itemList = sMgr.getItemListString( needed );        
        //check money
        var haveGems = false;
        // Returns without a request when CheckGems fails.
        if (Payment.instance().CheckGems(gemP))
        {
                haveGems = true;
        }
        else
        {
            return;
        }

        var i = 0;
        if(!haveGems) {
            MenuMgr.instance.PushPaymentMenu();
        } else {
            var reqMet = Utility.instance().checkreq( "t", techTypeId, techLevel );
            var purchaseArgs = new UnityScript.Lang.Array();
            purchaseArgs.Add( cityId );
            purchaseArgs.Add( techLevel );
            purchaseArgs.Add( techTypeId );
            purchaseArgs.Add( gemP );
            purchaseArgs.Add( itemList );
            UnityNet.reqInstantResearch( purchaseArgs,
                new CallableAdapter( ( HashObject result ) => {
                    for ( i = 0; i <= 4; i += 1 ) {                                            
                        resMgr.addToSeed( i, ( int )( fortress.Global.INT32( tData[ "t" + techTypeId ]["c"][ fortress.Global.ap + i ].Value ) * mul * -1 ), cityId );
                    }
                    Resource.instance().UpdateRecInfo();
                    SoundMgr.instance().PlayEffect( "start_research", false );
                    // Treated as world gems when the reply lacks isWorldGem or it is false. This
                    // flag tells SubtractGems which balance to charge.
                    bool isWorldGem = result["isWorldGem"] == null || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result["isWorldGem"].Value, false)? true:false;
                    Payment.instance().SubtractGems( gemP, isWorldGem );
                    // Instant research never enters the queue, so the new level is written into
                    // the seed here. updateTVO then reads it, and the completion notification is
                    // sent directly.
                    this.seed["tech"]["tch" + techTypeId].Value = techLevel;
                    if ( result[ "updateSeed" ] != null )
                        UpdateSeed.instance().update_seed( result[ "updateSeed" ] );
                    this.updateTVO( techTypeId );
                    MenuMgr.getInstance().sendNotification("research_complte", null);
                    GameMain.instance ().seedUpdateAfterQueueInTime (true, 3);
                    if(onCallBack != null) onCallBack.Call(new object[0]);
                    Quests.instance().checkForTechnology();
                } ),
                null
            );
        }
    }

    /// <summary>
    /// Scans every city key in queue_tch except the current city and reports whether that city's
    /// single running item is this tech.
    /// </summary>
    public virtual bool otherCityIsResearching( int techId ) {
        var cities = _Global.GetObjectKeys( seed["queue_tch"] );
        var result = false;
        
        for ( var i = 0; i < cities.length; i += 1 ) {
            var temp = cities[ i ] as string;
            temp = temp.Substring( ( "city" ).Length );
            var number = fortress.Global.INT32( temp );

            if ( number == GameMain.instance().getCurCityId() ) continue;
            
            var element = ( ResearchQueueElement ) this.getItemAtQueue( 0, number );
            if ( element != null && element.id == techId )
                return true;
        }

        return result;
    }  
    
    /// <summary>
    /// Reads the tech's current level from the seed.
    /// </summary>
    public virtual int getMaxLevelForType( object technologyId ) {
        return fortress.Global.INT32( this.seed["tech"][ "tch" + technologyId ] );
    }

    /// <summary>
    /// Result is level times a per-level bonus. Tech 8 at level 4 gives 4 × 0.05 = 0.2. Ids without
    /// a case, such as 6, give 0.
    /// </summary>
    public virtual float bonusForType( object technologyId ) {
        float bonus = 0;
        float perc  = 0;
        switch ( fortress.Global.INT32( technologyId ) ) {
            case 1  : bonus = 0.1f; break;
            case 2  : bonus = 0.1f; break;
            case 3  : bonus = 0.1f; break;
            case 4  : bonus = 0.1f; break;
            case 5  : bonus = 0.1f; break;
            case 8  : bonus = 0.05f; break;
            case 9  : bonus = 0.05f; break;
            case 10 : bonus = 0.1f; break;
            case 11 : bonus = 0.1f; break;
            case 12 : bonus = 0.05f; break;
            case 13 : bonus = 0.05f; break;
            case 14 : bonus = 0.1f; break;
            case 15 : bonus = 0.05f; break;
            case 16 : bonus = 0.1f; break;
            case 17 : bonus = 0.1f; break;
            case 18 : bonus = 0.1f;break;
        }
        perc = getMaxLevelForType( technologyId ) * bonus;
        return perc;
    }
    
    /// <summary>
    /// Resources 5, 6 and 8 map to tech 9, resource 7 maps to tech 18, and every other id maps to
    /// itself.
    /// </summary>
    public virtual int getTechIdByResource( int resourceId ) {
        switch ( resourceId ) {
            case 5  :
            case 6  :
            case 8  : return 9;
            case 7  : return 18;
        }
        return resourceId;
    }

    protected UnityScript.Lang.Array cacheTList = new UnityScript.Lang.Array();

    /// <summary>
    /// Get the technology list
    /// </summary>
    /// <returns>a copy of the cached tech list</returns>
    public virtual UnityScript.Lang.Array getTechnologyList( int cityId ) {
        UnityScript.Lang.Array rq = null;
        // slice(0) returns a new array, so callers can reorder or trim it without touching the
        // cache, but the TechVO objects are shared.
        rq = cacheTList.slice( 0 );
        return rq;
    }

    /// <summary>
    /// Initialize the cached list of techs
    /// </summary>
    protected virtual UnityScript.Lang.Array InitResearchList()
    {
        TechVO tvo = null;
        var i = 0;
        var curCityId = GameMain.instance().getCurCityId();
        for (i = 0; i < TECH_NUM; i++)
        {
            tvo = new TechVO();
            tvo.tid = ( int ) TECH_IDS[i];
            tvo.texturePath = "timg_" + tvo.tid;
            tvo.cityId = curCityId;
            cacheTList.push( tvo );

            tvo.name =  fortress.Data.getArString("techName.t" + tvo.tid );
            tvo.description = fortress.Data.getArString("techDesc.t" + tvo.tid );
        }

        return cacheTList;
    }

    /// <summary>
    /// Refreshes every cached entry whose tid matches; static text is not reloaded.
    /// </summary>
    protected virtual void updateTVO( int tid )
    {
        TechVO tvo = null;
        if (cacheTList == null) return;
        for (var i = 0; i < cacheTList.length; i++)
        {
            tvo = ( cacheTList[i] ) as TechVO;
            if (tvo.tid == tid) updateTVO(tvo, false);
        }
    }
    /// <summary>
    /// this will update our cached tech list with new information
    /// </summary>
    protected virtual void updateTVO( TechVO tvo, bool updateStaticInfo )
    {
        HashObject techUserData = null;
        var techData = ( HashObject ) Datas.instance().getGameData()[ "techcost" ];
        var fap = fortress.Global.ap;
        Research.ResearchQueueElement rq = null;

        tvo.level = fortress.Global.INT32(this.seed[ "tech" ][ "tch" + tvo.tid ] );
        tvo.need_time = getResearchAloneTime( tvo.tid, tvo.level );

        techUserData = techData[ "tch" + tvo.tid ];
        tvo.requirements = instance().getTechnologyRequirements( tvo );
        tvo.req_ok = Utility.areRequimentsAllOk( tvo.requirements );
        tvo.locked = Utility.AreRequireMentsLocked( tvo.requirements );
        if ( techUserData != null )            
        {
            if ( updateStaticInfo )
            {
                tvo.name =  fortress.Data.getArString("techName.t" + tvo.tid );
                tvo.description = fortress.Data.getArString("techDesc.t" + tvo.tid );
            }
        }
    }

    public virtual void updateAllTVO()
    {
        TechVO tvo = null;
        if (cacheTList == null) return;
        for (var i = 0; i < cacheTList.length; i++)
        {
            tvo = ( cacheTList[i] ) as TechVO;
             updateTVO(tvo, false);
        }
    }

    public virtual UnityScript.Lang.Array getTechnologyRequirements( TechVO tchVO ) {
        var requirementsList = Utility.instance().checkreq( "t", tchVO.tid, tchVO.level + 1 );
        return requirementsList;
    }

    /// <summary>
    /// The base time is read from key 10 of the tech's "c" entry, multiplied by 2^lv, then divided
    /// by one plus the general's intelligence bonus. With base 100, lv 2 and a bonus of 0, the
    /// result is 400. If the data is missing, the result is 0.
    /// </summary>
    public static long getResearchAloneTime( int techId, int lv ) {		
		var mul      = Mathf.Pow( 2, lv );
		var tData    = Datas.instance().researchData();
		var quality  = 0L;
        if(tData != null && tData["t" + techId] != null)
			quality  = (long)(fortress.Global.INT64( tData[ "t" + techId ][ "c" ][ fortress.Global.ap + 10 ] )* mul * (1/(1 + General.instance().intelligenceBonus())));
           
        // At level 0, techs 1, 2, 3, 4, 6 and 18 ignore the computed value and use fixed times
        // from 30 to 70.
        switch(techId) {
            case 6 :   if(lv==0){quality=30;} break;
            case 1 :   if(lv==0){quality=30;}break;
            case 2 :   if(lv==0){quality=40;}break;
            case 3 :   if(lv==0){quality=50;}break;
            case 4 :   if(lv==0){quality=60;}break;
            case 18:   if(lv==0){quality=70;}break;
        }
        return quality;
	}

    /// <summary>
    /// Wraps a delegate as a Boo.Lang.ICallable so lambdas can be passed to UnityNet requests.
    /// </summary>
    private class CallableAdapter : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> body;

        public CallableAdapter( Func<object[], object> body ) {
            this.body = body;
        }

        /// <summary>
        /// Passes the first argument as a HashObject. An empty argument list, or a first argument
        /// that is not a HashObject, gives null. Always returns null.
        /// </summary>
        public CallableAdapter( Action<HashObject> handler ) {
            this.body = args => {
                handler( args != null && args.Length > 0 ? args[0] as HashObject : null );
                return null;
            };
        }

        public object Call( object[] args ) {
            return body( args );
        }
    }
}
