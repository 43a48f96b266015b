/*
 * Keeps a client-side game-state tree (the seed) in step with periodic server sync responses. A
 * lazily created singleton holds the seed given to init. update_seed_ajax sends one request at a
 * time, guarded by g_update_seed_ajax_do. On success it passes the response to autoUpdateResult,
 * which checks the ok flag and then sends each section that is present to an update_ helper or to
 * another manager, mostly writing into the shared seed in place. Success and failure both clear
 * the guard and schedule the next sync with an argument of 30. The follow counters queue quest
 * checks, and each sync or march update drains one of them.
 */
using UnityEngine;
using System;
using fortress;
using fortress.Map;
using fortress.Payments;
using fortress.WorldMerge;
using System.Threading;

[System.Serializable]
public class UpdateSeed
{
	/// <summary>
	/// The state tree that every update writes into. It stays null until init runs, and nearly
	/// every helper indexes into it directly, so init must be called before any sync result is
	/// handled.
	/// </summary>
	private	HashObject	seed;

	[NonSerialized]
	private static UpdateSeed	singleton;

	/// <summary>
	/// Pending troop quest checks. followCheckQuest raises this counter and each completed sync
	/// lowers it by one. needCheckQuestCntForBuilding works the same way, while
	/// needCheckQuestCntForMarch is lowered once per update_march call instead.
	/// </summary>
	private	int		needCheckQuestCnt = 0;
	private	int		needCheckQuestCntForMarch = 0;
	private	int		needCheckQuestCntForBuilding = 0;
	/// <summary>
	/// Re-entry guard for update_seed_ajax. It is true from the moment a request is sent until its
	/// success or error handler has run.
	/// </summary>
	public	bool	g_update_seed_ajax_do= false;

	public UpdateSeed()
	{
	}
	
	/// <summary>
	/// Creates the instance on first use and registers a restart callback that clears the static.
	/// After a game restart, the next call therefore builds a fresh object with no seed, and init
	/// has to be called again.
	/// </summary>
	public static UpdateSeed instance()
	{
		if (singleton == null) {
			singleton = new UpdateSeed();
			GameMain.instance().resgisterRestartFunc(new ActionCallable(delegate {
				singleton = null;
			}));	
		}
		return singleton;
	}

	/// <summary>
	/// Stores the given tree as the seed that every later update reads and writes.
	/// </summary>
	public virtual void init( HashObject	sd )
	{
		seed = sd;
	}

	/// <summary>
	/// Keeps the larger value rather than adding counts. Calling followCheckQuest(2) and then
	/// followCheckQuest(5) leaves 5, and a later call with 1 still leaves 5, so the next five
	/// completed syncs each start one troop check.
	/// </summary>
	public virtual void followCheckQuest( int   cnt )
	{
		if(cnt>needCheckQuestCnt){
			needCheckQuestCnt = cnt;
		}
	}

	/// <summary>
	/// Replaces the whole gloryIcons entry with the given data instead of merging it.
	/// </summary>
	public virtual void UpdateGloryBadge(HashObject data){
		seed["gloryIcons"] = data;
	}
	
	/// <summary>
	/// Same max-keeping rule as followCheckQuest, applied to the building counter that completed
	/// syncs drain.
	/// </summary>
	public virtual void followCheckQuestForBuiding( int cnt )
	{
		if(cnt>needCheckQuestCntForBuilding){
			needCheckQuestCntForBuilding=cnt;
		}
	}

	/// <summary>
	/// Same max-keeping rule, applied to the march counter that update_march drains.
	/// </summary>
	public virtual void followCheckQuestForMarch( int   cnt )
	{
		if(cnt>needCheckQuestCntForMarch){
			needCheckQuestCntForMarch = cnt;
		}
	}
	
	/// <summary>
	/// Starts one server sync. The done callback runs only when autoUpdateResult reports an ok
	/// response. The error handler and the end of the success handler both clear the guard and
	/// schedule the next sync.
	/// </summary>
	public virtual void update_seed_ajax(bool marchForceUpdateFlag,Boo.Lang.ICallable	updateSeedDoneCallback)
	{
		// A call made while a request is in flight returns at once. It is dropped rather than
		// queued, and its callback is never invoked.
		if( g_update_seed_ajax_do ) return;
		g_update_seed_ajax_do = true;

		UnityNet.UpdateSeedNet(marchForceUpdateFlag,
		delegate(object	result)
		{
			// The caller's callback runs before the quest checks and before the guard is cleared,
			// so a new sync started from inside it would still be blocked.
			if(autoUpdateResult(result as HashObject)){
				if(updateSeedDoneCallback !=null)
					updateSeedDoneCallback.Call(new object[0]); 
			}
			// At most one building check and one troop check start per response, each on its own
			// new thread, and this happens whether or not the response was ok. A counter of 3
			// therefore needs three responses to reach zero.
			if(needCheckQuestCntForBuilding > 0){
				new System.Threading.Thread(new System.Threading.ThreadStart(((Quests)Quests.instance()).checkForBuilding)).Start();
				needCheckQuestCntForBuilding--;
			}
			if(needCheckQuestCnt > 0){
				new System.Threading.Thread(new System.Threading.ThreadStart(((Quests)Quests.instance()).checkForTroop)).Start();
				needCheckQuestCnt--;
			}
			// The guard is cleared and the next sync scheduled even when ok was false, so polling
			// goes on after a rejected response.
			g_update_seed_ajax_do = false;
			GameMain.instance().invokeUpdateSeedInTime(30);
		},
		delegate(string ret,string errorCode)
		{
			UpdateSeedExceptionHandle();
		});
	}

	/// <summary>
	/// Shared with the network error path. It performs the same guard reset and rescheduling as the
	/// end of a successful sync, so polling continues after failures.
	/// </summary>
	public virtual void UpdateSeedExceptionHandle(){
		g_update_seed_ajax_do = false;
		GameMain.instance().invokeUpdateSeedInTime(30);
	}

	/// <summary>
	/// Returns false and changes nothing when the ok flag is false. Otherwise it applies each
	/// present section in a fixed order and returns true. Several later steps depend on earlier
	/// ones: the clock is adjusted first, gems are recomputed after gemBalance, and knights are
	/// added before they are updated.
	/// </summary>
	public virtual bool autoUpdateResult(HashObject result)
	{
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
		{
			// The server timestamp adjusts the client clock before any section is applied. Later
			// time-based steps, such as updateCityComingTime calling GameMain.unixtime, therefore
			// see server time.
			GameMain.adjustUnixtime((long)Global.parseTime(result["resmicrotime"]));

			SignUpCalendar.Update();

			// These flags are filled from the hasNew* fields further down and then drive the
			// chained message downloads.
			bool	hasNewReceiveMail = false;
			bool	hasNewSysMail = false;
			bool	hasNewReport = false;
			bool	hasNewSentMail  = false;
			HashObject artifactSetsC	= result["artifactSets"]["completed"];

			//处理players数据
			if(result["players"] != null)
			{
				update_players(result["players"]);
			}
			//处理联盟Name数据
			if(result["allianceNames"] != null)
			{
				update_allianceNames(result["allianceNames"]);
			}

			// Copies hasAdvanced and magicalBoxHasEvent from the top level of the response, but
			// only the ones that are present.
			update_gambleInfo(result);

			// Unlike most sections, a missing allianceBuff clears the alliance buffs instead of
			// leaving them unchanged.
			if(result["allianceBuff"] != null)
				AllianceExtInfo.SyncAllianceBuffs(result["allianceBuff"]["bonus"]);
			else
				AllianceExtInfo.Clear();

			if(result["alliancePointInfo"] != null)
				AllianceExtInfo.SyncFromUpdateSeed(result["alliancePointInfo"]);

			// Ends up holding the chat-socket state in effect after this response. It is passed to
			// the chat menu and also gates the spinner setting below.
			bool OldSocket = false;
			if(result["socket"] != null && result["socket"]["chat"] != null)
			{
				OldSocket = Data.bChatSocket;
				// Only two transitions change anything. Switch "1" while the socket is off stores
				// the host and port, reinitialises user info and re-signs. Switch "0" while the
				// socket is on closes the socket and falls back to HTTP chat. Any other
				// combination keeps the current state, and OldSocket simply mirrors
				// Data.bChatSocket.
				if( ( "1".Equals(result["socket"]["chat"]["switch"].Value) ) 
					&& ( Data.bChatSocket == false ) )
				{
					Data.bChatSocket = true;
					Data.chatServerIP =  Convert.ToString(result["socket"]["chat"]["host"].Value);
					Data.chatServerPort = Global.INT32( result["socket"]["chat"]["port"].Value );

					GameMain.instance().InitUserInfo();
					GameMain.instance().ReSign();

					OldSocket = true;
				}
				else if(	("0".Equals(result["socket"]["chat"]["switch"].Value)) 
							&& (Data.bChatSocket == true) )
				{
					GameMain.instance().CloseSocket();
					GameMain.instance().InitHttpChat();
					Data.bChatSocket=false;
					OldSocket = false;
				}
				// The chat menu is told the chat type on every response that has a chat section,
				// even when no switch happened.
				ChatMenu toBeRefreshChat = MenuMgr.instance.getChatMenu();
				if(toBeRefreshChat)
					toBeRefreshChat.ChangeChatType(OldSocket);
			}

			// The spinner socket is on only when the chat socket ends up on and the spinner switch
			// is "1". If the response has no chat section, OldSocket stays false and the spinner
			// is forced off.
			if( ( result["socket"] != null ) && ( result["socket"]["spinner"] != null ) )
			{
				bool isTurnOn = OldSocket ;
				if(OldSocket){
					isTurnOn = "1".Equals(result["socket"]["spinner"]["switch"].Value);
				}			
				
				Data.bSpinnerSocket = isTurnOn ;
            }

			//处理行军数据
			if(result["updateMarch"]!=null)
			{
				update_march( result["updateMarch"] );
			}
			
			if(result["updateMining"]!=null){
				MineMgr.Instance().UpdateMining(result["updateMining"]);
			}
			//处理联盟Boss
			if(result["activeApLevel"] != null)
			{
				seed["activeApLevel"] = result["activeApLevel"];
				PVEManager.instance().UpdateAllianceBoss(result["activeApLevel"],0);
			}
			if(result["activeApEliteLevel"] != null)
			{
				seed["activeApEliteLevel"] = result["activeApEliteLevel"];
				PVEManager.instance().UpdateAllianceBoss(result["activeApEliteLevel"],1);
			}

			//后台更新数据
			if(result["private_update"] != null)
			{
				// object.Equals with true matches only a boxed bool true. A value of 1 or "1" does
				// not trigger the leaderboard sync.
				if(result["private_update"]["needUpdateLB"] != null 
				&& object.Equals(result["private_update"]["needUpdateLB"].Value, true))
				{
					GameCenterHelper.SyncGameCenterLeaderBoard();
				}
			}

			// Each rate is copied on its own, so a rate missing from the response keeps its
			// previous value. seed["shop_params"] must already exist.
			if(result["shop_params"] != null)
			{
				if(result["shop_params"]["buy_upgrade_rate_building"] != null)
				{
					seed["shop_params"]["buy_upgrade_rate_building"] = result["shop_params"]["buy_upgrade_rate_building"];
				}
				if(result["shop_params"]["buy_upgrade_rate_research"] != null)
				{
					seed["shop_params"]["buy_upgrade_rate_research"] = result["shop_params"]["buy_upgrade_rate_research"];
				}
				if(result["shop_params"]["buy_speedup_rate_march"] != null)
				{
					seed["shop_params"]["buy_speedup_rate_march"] = result["shop_params"]["buy_speedup_rate_march"];
				}
				if(result["shop_params"]["buy_speedup_rate_training"] != null)
				{
					seed["shop_params"]["buy_speedup_rate_training"] = result["shop_params"]["buy_speedup_rate_training"];
				}
				if(result["shop_params"]["buy_speedup_rate_fortify"] != null)
				{
					seed["shop_params"]["buy_speedup_rate_fortify"] = result["shop_params"]["buy_speedup_rate_fortify"];
				}
				if(result["shop_params"]["buy_speedup_rate_scout"] != null)
				{
					seed["shop_params"]["buy_speedup_rate_scout"] = result["shop_params"]["buy_speedup_rate_scout"];
				}
			}

			if(result["buyUpgradeRate"] != null)
			{
				seed["buyUpgradeRate"] = result["buyUpgradeRate"];				
			}			

			// The energy data is stored before syncEnergySeed so the manager reads the new values.
			// When both energy sections are present, the sync runs twice.
			if(result["energy_data"] != null)
			{
				seed["energy_data"] = result["energy_data"];
				PVEManager.instance().syncEnergySeed();
			}

			if(result["elite_energy_data"] != null)
			{
				seed["elite_energy_data"] = result["elite_energy_data"];
				PVEManager.instance().syncEnergySeed();
			}
			if(result["mineEnergy"] != null)
			{
				seed["mineEnergy"] = result["mineEnergy"];
				MineMgr.Instance().syncEnergySeed();
			}

			if(result["queue_atkinc"]!=null)
				update_atkinc( result["queue_atkinc"] );

			if(result["updateInventory"] != null)
			{
				update_inventory(result["updateInventory"]);
			}

			// After the fortifications are replaced, the wall troop list is rebuilt for every ID
			// in Constant.FortificationTypesIDS, and then a single notification is sent.
			if(result["fortifications"]!=null)
			{
				seed["fortifications"] = result["fortifications"];
				for( int i=0; i<Constant.FortificationTypesIDS.Length; i++ )
				{
					Walls.instance().UpadateTroopList( Constant.FortificationTypesIDS[i] );
				} 
				MenuMgr.instance.sendNotification("WallUnitsCntUp",null);
			}

			// Handles per-city production, xp and leader changes.
			if(result["updateSeed"] != null){
				update_seed(result["updateSeed"]);
			}

			// The release times must be in the seed first, because updateCityComingTime reads them
			// from there, and the city queue refreshes afterwards.
			if(result["cityReleaseTime"]!=null)
			{
				seed["cityReleaseTime"]=result["cityReleaseTime"];
				updateCityComingTime();
				CityQueue.instance().updateQueue();
			}

			// gemBalance sets gems here, but a gems value under private_update further down
			// overwrites it again and then recomputes totalGems.
			if( result["gemBalance"]!=null )
				seed["player"]["gems"].Value= Global.INT32(result["gemBalance"]);

			if( result["reassign_time"]!=null )
				seed["reassign_time"].Value= Global.INT32(result["reassign_time"]);

			// Each castar field is updated only when present. Times and the refresh price are
			// stored as 64-bit values, and the others as 32-bit.
			if( result["castar"]!=null )
			{
				if( result["castar"]["protectTime"]!=null )
					seed["castar"]["protectTime"].Value = Global.INT64(result["castar"]["protectTime"]);
				if( result["castar"]["castarValue"]!=null )
					seed["castar"]["castarValue"].Value = Global.INT32(result["castar"]["castarValue"]);
				if( result["castar"]["refreshTime"]!=null )
					seed["castar"]["refreshTime"].Value = Global.INT64(result["castar"]["refreshTime"]);
				if( result["castar"]["refreshPrice"]!=null )
					seed["castar"]["refreshPrice"].Value = Global.INT64(result["castar"]["refreshPrice"]);	
				if( result["castar"]["castarSwitch"]!=null )
					seed["castar"]["castarSwitch"].Value = Global.INT32(result["castar"]["castarSwitch"]);	
				if( result["castar"]["cap"]!=null )
					seed["castar"]["cap"].Value = Global.INT32(result["castar"]["cap"]);	
			}
				
			// A flag becomes true only for a boxed bool true, using the same rule as needUpdateLB.
			if(result["hasNewReceiveMail"]!=null)
			{
				if(object.Equals(result["hasNewReceiveMail"].Value, true))
					hasNewReceiveMail=true;
			}
			if(result["hasNewSysMail"]!=null)
			{
				if(object.Equals(result["hasNewSysMail"].Value, true))
					hasNewSysMail=true;
			}
			if(result["hasNewSentMail"]!=null)
			{
				if(object.Equals(result["hasNewSentMail"].Value, true))
					hasNewSentMail=true;
			}
			if(result["hasNewReport"]!=null)
			{
				if(object.Equals(result["hasNewReport"].Value, true))
					hasNewReport=true;
			}
			// Each download starts from the completion callback of the one before it, in the order
			// reports, system inbox, received inbox, outbox. The chain starts at the first flagged
			// kind and goes on only while each next kind is also flagged. For example, with
			// reports and sent mail flagged but system mail not, only reports are downloaded.
			if(hasNewReport)
			{
				Message.getInstance().DownLoadReports(new ActionCallable(delegate(){
					if(hasNewSysMail){
						Message.getInstance().DownLoadInboxs(true ,new ActionCallable(delegate(){
							if(hasNewReceiveMail){
								Message.getInstance().DownLoadInboxs(false, new ActionCallable(delegate(){
									if(hasNewSentMail){
										Message.getInstance().DownLoadOutboxs(new ActionCallable(delegate(){
											Global.Log("download message success.......");
										}));
									}
								}));
							}
						}));
					}
				}));
			}
			else if(hasNewSysMail)
			{
				Message.getInstance().DownLoadInboxs(true ,new ActionCallable(delegate(){
					if(hasNewReceiveMail){
						Message.getInstance().DownLoadInboxs(false, new ActionCallable(delegate(){
							if(hasNewSentMail){
								Message.getInstance().DownLoadOutboxs(new ActionCallable(delegate(){
									Global.Log("download message success.......");
								}));
							}
						}));
					}
				}));
			}
			else if(hasNewReceiveMail)
			{
				Message.getInstance().DownLoadInboxs(false, new ActionCallable(delegate(){
					if(hasNewSentMail){
						Message.getInstance().DownLoadOutboxs(new ActionCallable(delegate(){
							Global.Log("download message success.......");
						}));
					}
				}));
			}
			else if(hasNewSentMail){
				Message.getInstance().DownLoadOutboxs(new ActionCallable(delegate(){
					Global.Log("download message success.......");
				}));
			}
			// Adds outgoing marches whose marchStatus is 0 into the seed, keyed per city.
			if(result["outgoing_marches"]!= null)
			{
				updateMarchId(result["outgoing_marches"]);
			}
			if(result["updateHelpConstruct"] != null)
			{
				update_help_construct(result["updateHelpConstruct"]);
			}
			if(result["updateHelpResearch"] != null)
			{
				update_help_research(result["updateHelpResearch"]);
			}

			if(result["allianceDiplomacies"] != null)
			{
				seed["allianceDiplomacies"] = result["allianceDiplomacies"];
			}
			if(result["updateMight"] != null)
				seed["player"]["might"].Value = Global.INT64(result["updateMight"]);
			if(result["player"] != null)
			{
				update_player(result["player"]);
			}
			if(result["serverSetting"] != null)
			{
				update_serverSetting(result["serverSetting"]);
			}
			// Both unit-count sections go to the same Barracks handler. If both are present,
			// updateCityUnits is applied first and city_unit_count second.
			if(result["updateCityUnits"]!= null)
			{
				Barracks.instance().update_cityUnits( result["updateCityUnits"] );
			}
			if(result["city_unit_count"]!= null)
			{
				Barracks.instance().update_cityUnits( result["city_unit_count"] );
			}
			// New training slots are added before the bad-queue entries are removed, so a slot
			// named in both ends up removed.
			if(result["training_queue"]!= null)
			{
				update_trainslots( result["training_queue"]      );	
			}
			if(result["training_bad_queue"]!=null)
			{
				delete_trainslots( result["training_bad_queue"] );
			}
			if(result["fortify_queue"]!= null)
			{
				update_wallTrainSlots( result["fortify_queue"] );
			}

			// New knights are stored before updateKnight is applied, so update_knights can find
			// entries added in this same response.
			if(result["knights"] != null)
			{
				addKnights(result["knights"]);
			}

			if(result["updateKnight"] != null)
			{
				update_knights(result["updateKnight"]);
			}
			// The shop is flagged and notified only when a Shop instance exists.
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["shopUpgraded"].Value) && (Shop.instance != null))
			{
				Shop.instance.updateShop = true;
				MenuMgr.instance.sendNotification("UpdateShopData", null);
			}

			if(result["geEvent"] != null)
			{
				seed["geEvent"] = result["geEvent"];
				KingdomGateLogic.Instance.UpdateEventSeed(seed["geEvent"]["crossWorldEvents"]);
			}

			// The stored show_shop_uptime counts as 0 when the seed has no global_update_time. For
			// example, an old value of 100 and a new value of 120 flag the shop for update. The
			// seed's own value is not written here.
			if(result["global_update_time"] != null && result["global_update_time"]["show_shop_uptime"] != null)
			{
				long newUptime = Global.INT64(result["global_update_time"]["show_shop_uptime"]);
				long oldUptime = (seed["global_update_time"] == null) ? 0 : Global.INT64(seed["global_update_time"]["show_shop_uptime"]);

				if(oldUptime < newUptime && Shop.instance != null)
					Shop.instance.updateShop = true;
			}

			if(result["private_update"]!=null){
				if(result["private_update"]["gems"]!=null)
					seed["player"]["gems"].Value = Global.INT32(result["private_update"]["gems"]);
				if(result["private_update"]["worldGems"]!=null)
					seed["player"]["worldGems"].Value = Global.INT32(result["private_update"]["worldGems"]);

				// totalGems is recomputed from the seed values after the optional overwrites, for
				// any response that has private_update. For example, gems 50 and worldGems 20 give
				// 70.
				seed["player"]["totalGems"].Value = Global.INT32(seed["player"]["worldGems"]) + Global.INT32(seed["player"]["gems"]);
			}
			if(result["config"]!=null && seed != null)
			{
				seed["config"] = result["config"];
			}

			// pop_payment is passed on whether or not it is present.
			Payment.instance().DirectPurchaseItem(result["pop_payment"]);

			//update Activity params.
			if(result["activity"] != null)
			{
				seed["activity"] = result["activity"];
				updateOfferParams();
			}

			// Absent keys read as null throughout this code, so this unconditional assignment
			// stores null when memoryGame is missing. blueLight at the end behaves the same way.
			seed["memoryGame"] = result["memoryGame"];

			//update moon runes info.
			if(result["moon_runes"] != null)
			{
				seed["moon_runes"] = result["moon_runes"];
				UpdateMoonRune(result["moon_runes"]);
			}

			//cityBuff || mayorBuff
			if(result["cityBuff"] != null){
				seed["cityBuff"] = result["cityBuff"];
				GodBuffData.getInstance().updateBuff(seed["cityBuff"]);
			}
			// This is called on every successful sync with null, whether or not geEvent was
			// present, after the city's god buffs of this sync.
			GuardianStatueLogic.Instance.UpdateEventSeed(null);

			ServiceLocator.GetMuseum().UpdateEventNum(result);
			// GearManager receives the whole seed after all earlier sections have been applied.
			GearManager.Instance().UpdateBySeed(seed);

			// Both notice entries are overwritten on every ok sync. A missing key stores null, and
			// the sales notices and icon are rebuilt anyway.
			update_chatNotice(result["chatSales"]);
			update_salesNotice(result["chatSalesChrome"]);
			
			ChatNotices.instance().InitChatNotices();
			
			GameMain.instance().SyncPlayerData();

			// The world-merge section is passed even when absent, and the main chrome is refreshed
			// right after.
			WorldMergeMan.GetInstance().UpdateSeed(result["servermerge"]);
			MenuMgr.instance.MainChrom.UpdateWorldMerge();
			update_playerEffects(result);
			update_buffEvent(result);		
			GloryBuff.UpdateData(result["gloryBuffs"]);
			if(result["gloryValue"] != null) 
				seed["gloryValue"] = result["gloryValue"];
			seed["blueLight"] = result["blueLight"];

			// Set on every ok sync.
			PaymentMenuCS.isShowBeginnerOffer = true;			

			// The main chrome is notified last, after every seed change from this response.
			MenuMgr.instance.MainChrom.OnUpdateSeed();

			return	true;
		}
		return	false;
	}

	/// <summary>
	/// Activities t1 and t2 compete for the single offer1 slot. The loop stops at the first running
	/// one, so a running t1 hides t2. t3 fills offer2 on its own. When nothing is running, the
	/// notice type and top offer type both fall back to 8.
	/// </summary>
	public virtual void updateOfferParams(){
		bool	hasOffer = false;
		System.Collections.Hashtable offer1 = MenuMgr.instance.MainChrom.offer1;
		System.Collections.Hashtable offer2 = MenuMgr.instance.MainChrom.offer2;

		for(int type = 1; type <= 2; type++)
		{
			if(seed["activity"]["t" + type] != null && Global.INT32(seed["activity"]["t" + type]["isRunning"].Value) == 1)
			{
				HashObject offerObj = seed["activity"]["t" + type]["offer"];
				// A slot is rebuilt only when it is empty or its offerId differs from the seed's.
				// If offer1 holds offerId 12 and the seed still has 12, it is kept; if the seed
				// has 13, it is rebuilt.
				if(offer1 == null || (offerObj != null && !object.Equals(offer1["offerId"], offerObj["offerId"].Value)))
				{
					MenuMgr.instance.MainChrom.offer1 = new System.Collections.Hashtable(){
															{ "chestId", offerObj["rewardChestID"].Value },
															{ "offerId", offerObj["offerId"].Value },
															{ "stringID", offerObj["stringId"].Value },
															{ "worth", offerObj["chestWorth"].Value },
															{ "buyDirect", offerObj["buyDirect"].Value },
															{ "pricePoint", offerObj["pricePoint"].Value },
															{ "pricePointType", offerObj["pricePointType"].Value }};
				}
				if(Global.INT32(seed["activity"]["t" + type]["isTop"].Value) == 1)
					MenuMgr.instance.MainChrom.topOfferType = type;

				hasOffer = true;
				break;
			}
		}

		if(seed["activity"]["t3"] != null && Global.INT32(seed["activity"]["t3"]["isRunning"].Value) == 1)
		{
			HashObject offerObj = seed["activity"]["t3"]["offer"];
			if(offer2 == null || (offerObj != null && !object.Equals(offer2["offerId"], offerObj["offerId"].Value)))
			{
				// An offerId equal to the string "-1" forces offerType 1. Any other id takes
				// offerType from the t3 entry.
				if(object.Equals(offerObj["offerId"].Value, "-1"))
				{
					MenuMgr.instance.MainChrom.offer2 = new System.Collections.Hashtable(){
															{ "offer", 		offerObj },
															{ "offerType", 	1 },
															{ "endTime",	seed["activity"]["t3"]["endTime"].Value },
															{ "offerId",	offerObj["offerId"].Value }};
				}
				else
				{
					MenuMgr.instance.MainChrom.offer2 = new System.Collections.Hashtable(){
															{ "offer", 		offerObj },
															{ "offerType", 	seed["activity"]["t3"]["offerType"].Value },
															{ "endTime",	seed["activity"]["t3"]["endTime"].Value },
															{ "offerId",	offerObj["offerId"].Value }};
				}
			}
			// t3 is checked after t1 and t2, so when both are marked top, 3 ends up as
			// topOfferType.
			if(Global.INT32(seed["activity"]["t3"]["isTop"].Value) == 1)
				MenuMgr.instance.MainChrom.topOfferType = 3;

			hasOffer = true;
		}

		if(!hasOffer)
		{
			Payment.setCurNoticeType(8);
			MenuMgr.instance.MainChrom.topOfferType = 8;
		}
	}
	
	//update player data.
	public virtual void update_player(HashObject player){
		// Both expiry times start at 0 and only the one that matches the status is filled, so the
		// other is cleared. For warStatus 3 with truceExpireUnixTime 5000, the seed gets beginner
		// protection 0 and truce 5000.
		if(player["warStatus"] != null){
			long	beginproExpireUnixTime=0;
			long	truceExpireUnixTime=0;

			int warStatus = Global.INT32(player["warStatus"]);
			seed["player"]["warStatus"] = player["warStatus"];
			if(warStatus == 2){		//war_peace_begin_pro
				if(player["beginproExpireUnixTime"] != null)
					beginproExpireUnixTime = Global.INT64(player["beginproExpireUnixTime"]);
			}
			else if(warStatus == 3){
				if(player["truceExpireUnixTime"] != null)
					truceExpireUnixTime = Global.INT64(player["truceExpireUnixTime"]);
			}
			if(player["displayName"] != null){
				seed["player"]["name"] = player["displayName"];
			}
			seed["player"]["beginnerProtectionExpireUnixTime"].Value = beginproExpireUnixTime;
			seed["player"]["truceExpireUnixTime"].Value = truceExpireUnixTime;
			seed["player"]["officerType"].Value = player["officerType"].Value;

			BuffAndAlert.instance().updateBuff(1,-1);
			BuffAndAlert.instance().updateBuff(0,-1);
		}

		bool	needReSignSocket = false;
		// The comparison uses the seed's alliance id from before the alliance update, so it
		// detects a change made by this response.
		if((Global.INT32(player["allianceId"].Value)) != Global.INT32(seed["player"]["allianceId"])) {
			needReSignSocket = true;
		}

		Alliance.getInstance().UpdateMyAllianceDataFromUpdateSeed(player);

		// The seed's allianceId is rewritten, and the chat connection re-signed, only when the
		// chat socket is on and the id changed.
		if(Data.bChatSocket == true && needReSignSocket == true) {
			seed["player"]["allianceId"] = player["allianceId"];
			GameMain.instance().InitUserInfo();
			GameMain.instance().ReSign();
		}
	}
	
	/// <summary>
	/// Updates released cities from index 2 up to MaxReleasedCityCnt, using list slot i-1. A city
	/// with a release time gets that time and is marked as opened by the server. A city without one
	/// gets a time just before now. If the server had opened it before, the flag is cleared and the
	/// NewCities menu gets the refreshed list.
	/// </summary>
	public virtual void updateCityComingTime(){
		var Cities = CityQueue.instance().Cities;
		for(int i = 2;i<=CityQueue.instance().MaxReleasedCityCnt;i++){
			if(seed["cityReleaseTime"] != null && seed["cityReleaseTime"]["city"+i] != null){
				(Cities[i-1] as City).UnblockedTime = Global.INT64(seed["cityReleaseTime"]["city"+i].Value);
				(Cities[i-1] as City).isOpenedByServer = true;
			}
			else{
				(Cities[i-1] as City).UnblockedTime = GameMain.unixtime()-1;
				if((Cities[i-1] as City).isOpenedByServer == true){
					(Cities[i-1] as City).isOpenedByServer = false;
					Menu menu = MenuMgr.getInstance().getMenu("NewCities");
					if(menu)
						menu.SendMenuMessage("SetCityList",CityQueue.instance().Cities);
				}
			}
		}
	}

	/// <summary>
	/// The same settings object goes first to the gear controller and then to the alliance data.
	/// </summary>
	public virtual void update_serverSetting(HashObject  setting){
		ServiceLocator.GetGearSysController().UpdateFromSettingSeed(setting);
		Alliance.getInstance().UpdateServerSetting(setting);
	}

	public virtual void update_chatNotice(HashObject notices){
		seed["chatSales"] = notices;
	}

	/// <summary>
	/// Stores the chrome sales notices, then rebuilds saleNotices and refreshes the sales icon on
	/// every call.
	/// </summary>
	public virtual void update_salesNotice(HashObject notices){
		seed["chatSalesChrome"] = notices;
		saleNotices.instance().InitsaleNotices();
		MenuMgr.instance.MainChrom.updateSalesIcon();
	}

	/// <summary>
	/// Merges effect fields into the seed and leaves fields absent from the response unchanged.
	/// Paired fields are copied only when both halves are present. Buffs and alerts are reset only
	/// when the attack skill expiry appears for the first time or changes value: 1000 to 1000 does
	/// nothing, and 1000 to 2000 triggers a reset.
	/// </summary>
	public virtual void update_playerEffects(HashObject result){
		if(result["playerEffects"] != null){
			if(seed["playerEffects"] == null)
				seed["playerEffects"] = new HashObject();
			if(result["playerEffects"]["atkSkillExpire"] != null && result["playerEffects"]["atkSkillLv"] != null){
				bool isChange = seed["playerEffects"]["atkSkillExpire"] == null || Global.INT64(seed["playerEffects"]["atkSkillExpire"]) != Global.INT64(result["playerEffects"]["atkSkillExpire"]);
				seed["playerEffects"]["atkSkillExpire"] = result["playerEffects"]["atkSkillExpire"];
				seed["playerEffects"]["atkSkillLv"] = result["playerEffects"]["atkSkillLv"];
				if(isChange)
					BuffAndAlert.instance().resetBuffAndAlert();
			}
			if(result["playerEffects"]["atkStackUpExpire"] != null && result["playerEffects"]["atkStackUpPercent"] != null){
				seed["playerEffects"]["atkStackUpExpire"] = result["playerEffects"]["atkStackUpExpire"];
				seed["playerEffects"]["atkStackUpPercent"] = result["playerEffects"]["atkStackUpPercent"];
			}
			if(result["playerEffects"]["defStackUpExpire"] != null && result["playerEffects"]["defStackUpPercent"] != null){
				seed["playerEffects"]["defStackUpExpire"] = result["playerEffects"]["defStackUpExpire"];
				seed["playerEffects"]["defStackUpPercent"] = result["playerEffects"]["defStackUpPercent"];
			}
			if(result["playerEffects"]["deatkStackUpPercent"] != null){
				seed["playerEffects"]["deatkStackUpPercent"] = result["playerEffects"]["deatkStackUpPercent"];
			}	
			if(result["playerEffects"]["dedefStackUpPercent"] !=null){
				seed["playerEffects"]["dedefStackUpPercent"] = result["playerEffects"]["dedefStackUpPercent"];
			}	
			if(result["playerEffects"]["atkExpirePer50"] !=null){
				seed["playerEffects"]["atkExpirePer50"] = result["playerEffects"]["atkExpirePer50"];
			}
			if(result["playerEffects"]["deatkExpirePer50"] !=null){
				seed["playerEffects"]["deatkExpirePer50"] = result["playerEffects"]["deatkExpirePer50"];
			}
			if(result["playerEffects"]["defExpirePer50"] !=null){
				seed["playerEffects"]["defExpirePer50"] = result["playerEffects"]["defExpirePer50"];
			}
			if(result["playerEffects"]["dedefExpirePer50"] !=null){
				seed["playerEffects"]["dedefExpirePer50"] = result["playerEffects"]["dedefExpirePer50"];
			}
			if(result["playerEffects"]["atkStackUpExpirePer200"] != null){
				seed["playerEffects"]["atkStackUpExpirePer200"] = result["playerEffects"]["atkStackUpExpirePer200"];
			}

			if(result["playerEffects"]["deatkStackUpExpirePer100"] != null){
				seed["playerEffects"]["deatkStackUpExpirePer100"] = result["playerEffects"]["deatkStackUpExpirePer100"];
			}
			if(result["playerEffects"]["deatkStackUpExpirePer200"] != null){
				seed["playerEffects"]["deatkStackUpExpirePer200"] = result["playerEffects"]["deatkStackUpExpirePer200"];
			}
			if(result["playerEffects"]["defStackUpExpirePer200"] != null){
				seed["playerEffects"]["defStackUpExpirePer200"] = result["playerEffects"]["defStackUpExpirePer200"];
			}
			if(result["playerEffects"]["dedefStackUpExpirePer100"] != null){
				seed["playerEffects"]["dedefStackUpExpirePer100"] = result["playerEffects"]["dedefStackUpExpirePer100"];
			}
			if(result["playerEffects"]["dedefStackUpExpirePer200"] != null){
				seed["playerEffects"]["dedefStackUpExpirePer200"] = result["playerEffects"]["dedefStackUpExpirePer200"];
			}		
		}
	}

	/// <summary>
	/// Runs only when buffEvent is present. A valid flashOfGlory with both timeExpire and percent
	/// resets buffs only if the stored entry was empty or its expiry changed. A flashOfGlory
	/// lacking either field is replaced by an empty object, and buffs are reset every time.
	/// </summary>
	public virtual void update_buffEvent(HashObject result){
		if(result["buffEvent"] != null){
			if(seed["buffEvent"] == null)
				seed["buffEvent"] = new HashObject();
			if(seed["buffEvent"]["flashOfGlory"] == null)
				seed["buffEvent"]["flashOfGlory"] = new HashObject();
			bool change = false;
			if(result["buffEvent"]["flashOfGlory"]["timeExpire"] != null && result["buffEvent"]["flashOfGlory"]["percent"] !=null)
			{
				change = seed["buffEvent"]["flashOfGlory"].IsEmpty || Global.INT64(seed["buffEvent"]["flashOfGlory"]["timeExpire"]) != Global.INT64(result["buffEvent"]["flashOfGlory"]["timeExpire"]);
				seed["buffEvent"]["flashOfGlory"]["timeExpire"] = result["buffEvent"]["flashOfGlory"]["timeExpire"];
				seed["buffEvent"]["flashOfGlory"]["percent"] = result["buffEvent"]["flashOfGlory"]["percent"];
			}
			else
			{
				seed["buffEvent"]["flashOfGlory"] = new HashObject();
				change = true;
			}
			if(change)
				BuffAndAlert.instance().resetBuffAndAlert();
		}
	}

	/// <summary>
	/// The input maps a queue key to slot keys. Slots the seed already has are left as they are,
	/// and only missing ones are added. The top-level container is created if needed, but each
	/// queue key must already exist under it.
	/// </summary>
	public virtual void update_trainslots( HashObject slots )//create queue and add slots.
	{
		UnityScript.Lang.Array baseS = _Global.GetObjectKeys(slots);
		if(seed["training_queue"] == null)
			seed["training_queue"] = new HashObject();
		for( int i=0;i< baseS.length;i++ )
		{
			HashObject baseT = slots[(string)baseS[i]];
			UnityScript.Lang.Array Ts = _Global.GetObjectKeys(baseT);
			for(int t=0;t< Ts.length;t++)
			{
				HashObject slot = baseT[(string)Ts[t]];
				if(seed["training_queue"][(string)baseS[i]][(string)Ts[t]]== null)
					seed["training_queue"][(string)baseS[i]][(string)Ts[t]] = slot;
			}
		}
	}

	/// <summary>
	/// Each input entry maps a queue key to a slot key. The value is turned into a string, and that
	/// slot is removed from the matching queue when the queue exists. For example, queue A with
	/// value B removes slot B from training_queue under A.
	/// </summary>
	public virtual void delete_trainslots( HashObject  slots )//delete slots from queue.
	{
		UnityScript.Lang.Array baseS = _Global.GetObjectKeys(slots);
		for( int i=0; i<baseS.length; i++ )
		{
			string stringID=string.Empty;
			string queueSlotType =stringID+slots[(string)baseS[i]];
			if( seed["training_queue"][(string)baseS[i]]!=null ){
				seed["training_queue"][(string)baseS[i]].Remove( queueSlotType );
			}
		}
	}

	/// <summary>
	/// Same add-if-missing rule as update_trainslots, applied to fortify_queue. That container is
	/// not created here, so it must already exist.
	/// </summary>
	public virtual void update_wallTrainSlots( HashObject slots )
	{
		UnityScript.Lang.Array baseS = _Global.GetObjectKeys(slots);
		for( int i=0;i< baseS.length;i++ )
		{
			HashObject baseT = slots[(string)baseS[i]];
			UnityScript.Lang.Array Ts = _Global.GetObjectKeys(baseT);
			for(int t=0;t< Ts.length;t++)
			{
				HashObject slot = baseT[(string)Ts[t]];
				if(seed["fortify_queue"][(string)baseS[i]][(string)Ts[t]]== null)
					seed["fortify_queue"][(string)baseS[i]][(string)Ts[t]] = slot;
			}
		}
	}

	/// <summary>
	/// Parses each key as an item id and its value as a count, then passes both to MyItems.AddItem.
	/// </summary>
	public virtual void update_inventory(HashObject inventory){
		UnityScript.Lang.Array itemIds = _Global.GetObjectKeys(inventory);
		int id = 0; int count = 0;
		for(int i = 0; i < itemIds.length; i++){
			id = Global.INT32(itemIds[i]);
			count = Global.INT32(inventory[(string)itemIds[i]]);
			MyItems.instance().AddItem(id,count);
		}
	}

	public virtual void update_help_research(object updateResearch){
		Alliance.getInstance().updateAllianceHelpData(updateResearch as HashObject);
	}
	public virtual void update_help_construct(object updateConstruct){
		Alliance.getInstance().updateAllianceHelpData(updateConstruct as HashObject);
	}

	/// <summary>
	/// Merges player entries by id. Incoming entries replace stored ones with the same id, and all
	/// other players stay.
	/// </summary>
	public virtual void update_players(HashObject players){
		UnityScript.Lang.Array PlayerIDs = _Global.GetObjectKeys(players);
		for(int i=0;i< PlayerIDs.length ;i++)
		{
			seed["players"][(string)PlayerIDs[i]] = players[(string)PlayerIDs[i]];
		}
	}

	private	void	update_gambleInfo( HashObject	obj ) {
		SetSeedByFieldName(seed,obj,"hasAdvanced");
		SetSeedByFieldName(seed,obj,"magicalBoxHasEvent");
	}

	/// <summary>
	/// Copies one field from source to seed only when source is non-null and has that field, so an
	/// absent field keeps the seed's value.
	/// </summary>
	private	void	SetSeedByFieldName(HashObject	seedObj,HashObject source,string field){
		if(source!=null && (source[field] != null) ) {
			seedObj[field] = source[field];
		}
	}

	/// <summary>
	/// Merges alliance names by id and creates the container on first use.
	/// </summary>
	public virtual void update_allianceNames(HashObject allianceNames){
		UnityScript.Lang.Array names = _Global.GetObjectKeys(allianceNames);
		if(seed["allianceNames"] == null)
			seed["allianceNames"] = new HashObject();
		for(int i=0;i< names.length ;i++)
		{
			seed["allianceNames"][(string)names[i]] = allianceNames[(string)names[i]];
		}
	}

	/// <summary>
	/// Does nothing when no Watchtower exists. The final step replaces queue_atkinc with the
	/// incoming object, so stored entries missing from this response are dropped before the
	/// Watchtower resyncs.
	/// </summary>
	public virtual void update_atkinc( HashObject ackinc){
		if(Watchtower.instance()==null) return;
		UnityScript.Lang.Array keys=_Global.GetObjectKeys(ackinc);
		int count=0;
		for( int i=0; i<keys.length; i++ )
		{
			var reportSeedData=ackinc[(string)keys[i]];
			seed["queue_atkinc"][(string)keys[i]] = ackinc[(string)keys[i]];

			if( seed["queue_atkinc"][(string)keys[i]]["score"] != null ){
				count++;
			}
		}
		seed["queue_atkinc"] = ackinc;
		Watchtower.instance().SynDataWithSeed();
	}

	/// <summary>
	/// m1 goes to the phase-1 moon data. m2 goes to the moon item data, and the UI refreshes only
	/// when the open menu is an AcademyBuilding.
	/// </summary>
	public virtual void UpdateMoonRune(HashObject _data){
		if(_data["m1"] != null){
			MoonDataPhase1.instance().SyncData(_data["m1"]);
		}
		if(_data["m2"] != null){
			MyItems.instance().moonItemData.SyncData(_data["m2"]);
			AcademyBuilding curMenu = MenuMgr.getInstance().GetCurMenu() as AcademyBuilding;
			if(curMenu != null) {
				curMenu.UpdateMoonUI();
			}
		}
	}

	/// <summary>
	/// For each city key, every incoming march with marchStatus 0 is stored as "m" plus its
	/// marchId, replacing any entry with that key. Marches with other statuses are ignored.
	/// </summary>
	public virtual void updateMarchId(HashObject updateMarchIdObj){
		foreach(System.Collections.DictionaryEntry d in updateMarchIdObj.Table){
			UnityScript.Lang.Array marchIdObj = fortress.Global.GetObjectValues(d.Value as HashObject);
			foreach(var tempMarch in marchIdObj){
				if(Global.INT32((tempMarch as HashObject)["marchStatus"]) == 0){
					if(seed["outgoing_marches"][d.Key as string] == null){
						seed["outgoing_marches"][d.Key as string] = new HashObject();
					}
					seed["outgoing_marches"][d.Key as string]["m" + (tempMarch as HashObject)["marchId"].Value] = (tempMarch as HashObject);
				}
			}
		}	
	}

	/// <summary>
	/// Each city key of the form "c&lt;n&gt;" holds march keys of the form "m&lt;n&gt;", and each
	/// march goes through ordered checks where the first match ends its handling. In order: new
	/// attack entries, status 0 already in queue_atkinc, fght return counts, conquered 1, status
	/// 10, status 2, any status 0, own marches, and skipped types. Everything else goes to
	/// updateMarchWithElse. Returns true in all cases.
	/// </summary>
	public virtual bool update_march( HashObject updateMarch )
	{
		UnityScript.Lang.Array cityIds=_Global.GetObjectKeys(updateMarch);
		int		finished=0;
		int		marchReturned=0;
		int		marchCancel=0;
		int		cityNumber;

		for(int i=0; i<cityIds.length; i++)
		{
			// The city key is split on 'c', so "c3" yields city number 3, which is used for
			// wilderness lookups.
			cityNumber=Global.INT32( (cityIds[i]as string).Split('c')[1] );

			UnityScript.Lang.Array marchIds=_Global.GetObjectKeys(updateMarch[(string)cityIds[i]]);

			for(int j=0; j<marchIds.length; j++)
			{
				HashObject			curMarch=updateMarch[(string)cityIds[i]][(string)marchIds[j]];
				HashObject			attackerUnits=updateMarch[(string)cityIds[i]][(string)marchIds[j]]["conquered"];
				// curId and curMarchId are the numeric parts as text, so "c3" and "m45" give "3"
				// and "45" for rebuilding seed keys.
				string  			curId=(cityIds[i] as string).Split('c')[1];
				string  			curMarchId=(marchIds[j] as string).Split('m')[1];

				// A march with a score, in a city the seed has but under a march key the seed
				// lacks, is stored in queue_atkinc rather than in outgoing marches.
				if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["score"] != null
				&& seed["outgoing_marches"][(string)cityIds[i]] != null
				&& seed["outgoing_marches"][(string)cityIds[i]][(string)marchIds[j]] == null )
				{
					if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["players"] != null )
					{
						var	attackerPlayer=updateMarch[(string)cityIds[i]][(string)marchIds[j]]["players"].Table;
						// Only the first player entry is used, and it is copied only when the seed
						// does not already hold that player.
						string key=_Global.GetObjectKeys(attackerPlayer)[0] as string;
						if( seed["players"][key]==null)
						{
							seed["players"][key]=attackerPlayer[key] as HashObject;
						}
					}
					seed["queue_atkinc"][(string)marchIds[j]] = updateMarch[(string)cityIds[i]][(string)marchIds[j]];

					if( seed["queue_atkinc"][(string)marchIds[j]]["marchType"] != null ){
						// The Watchtower is updated right away only for marchType 4, and only when
						// a Watchtower exists.
						if( Global.INT32(seed["queue_atkinc"][(string)marchIds[j]]["marchType"]) == 4 && Watchtower.instance() != null) {
							Watchtower.instance().UpdateAtkinc((string)marchIds[j], seed["queue_atkinc"][(string)marchIds[j]], seed);
						}
					}

					marchCancel++;
					continue;
				}

				// A status-0 march that is also in queue_atkinc is removed from that queue. An
				// emptied queue is replaced by a fresh object, and the march is then finished in
				// updateMarchWithElse.
				if( Global.INT32(updateMarch[(string)cityIds[i]][(string)marchIds[j]]["marchStatus"]) == 0 )
				{
					if( seed["queue_atkinc"][(string)marchIds[j]] != null )
					{
						seed["queue_atkinc"].Remove( (string)marchIds[j] );
						if(_Global.GetObjectKeys(seed["queue_atkinc"]).length == 0) 
							seed["queue_atkinc"]=new HashObject();
						updateMarchWithElse(curMarch, curId, curMarchId);
						continue;
					}
				}
				//update marchs return.
				if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["fght"] != null )
				{
					// The player's race id picks which unit set to read under fght.s1. Entries
					// under r4 are merged into it, or used alone when that race's set is missing.
					int rId=((fortress.Data)Datas.instance()).getRaceId();
					var	killEnMarch=updateMarch[(string)cityIds[i]][(string)marchIds[j]]["fght"]["s1"]["r"+rId];
					var	garrisonAlliance=updateMarch[(string)cityIds[i]][(string)marchIds[j]]["fght"]["s1"]["r4"];
					if( garrisonAlliance!=null )
					{
						if( killEnMarch!=null )
						{
							var	aliIds=_Global.GetObjectKeys(garrisonAlliance);
							foreach(var aliId in aliIds)
								killEnMarch.Add(aliId as string,garrisonAlliance[aliId as string]);
						}
						else
						{
							killEnMarch=garrisonAlliance;
						}
					}

					var  keys=_Global.GetObjectKeys(killEnMarch);
					// Return counts are cleared first and then rebuilt from keys of the form
					// "u<n>". When the seed has the march, its unit<n>Return and the March VO are
					// set. Otherwise the value under "1" is added to the city's units: with u5 at
					// 30 and 100 stored, unt5 becomes 130.
					March.clearMarchReturnCount(seed["outgoing_marches"]["c"+curId]["m"+curMarchId]);
					for( int k=0; k<keys.length; k++ )
					{
						string curIdx=(keys[k] as string).Split('u')[1];
						if( seed["outgoing_marches"]["c"+curId]["m"+curMarchId]!=null ){
							seed["outgoing_marches"]["c"+curId]["m"+curMarchId]["unit" + curIdx + "Return"] = killEnMarch[(string)keys[k]][ fortress.Global.ap+ 1];
							March.instance().updateMarchVOReturn(Global.INT32(curId), Global.INT32(curMarchId), curIdx, Global.INT32(killEnMarch[(string)keys[k]][fortress.Global.ap + 1]));
						}
						else
						{
							var	oldTroopsVal=seed["units"]["city"+curId]["unt"+curIdx];
							seed["units"]["city"+curId]["unt"+curIdx].Value = Global.INT64(seed["units"]["city"+curId]["unt"+curIdx]) + Global.INT32( killEnMarch[(string)keys[k]]["1"]);
						}
					}
				}

				//conquer tile off screen
				if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["conquered"] != null )
				{
					// A conquered value of 1 sets the seed march to status 2 and resyncs it. For
					// destinations whose toTileType is not 51 or 52, a missing wilderness tile is
					// built from the march's destination fields and the world view is repainted.
					// Any other conquered value falls through to the later checks.
					if( Global.INT32(curMarch["conquered"])==1 )
					{
						seed["outgoing_marches"]["c"+curId]["m"+curMarchId]["marchStatus"].Value=2;
						March.instance().syncSeedMarch(Global.INT32(curId),Global.INT32(curMarchId));

						if( Global.INT32(seed["outgoing_marches"][(string)cityIds[i]]["m" + curMarchId]["toTileType"]) != 51
						&&  Global.INT32(seed["outgoing_marches"][(string)cityIds[i]]["m" + curMarchId]["toTileType"]) != 52 )
						{
							string  tileId=string.Empty;
							tileId += seed["outgoing_marches"][(string)cityIds[i]]["m"+curMarchId]["toTileId"].Value;
							if( seed["wilderness"]["city"+cityNumber]["t"+tileId]==null ){
								seed["wilderness"]["city"+cityNumber]["t"+tileId]=
								new HashObject(new System.Collections.Hashtable(){	
									{ "tileId" , tileId},
									{ "xCoord" , seed["outgoing_marches"][(string)cityIds[i]]["m"+curMarchId]["toXCoord"].Value},
									{ "yCoord" , seed["outgoing_marches"][(string)cityIds[i]]["m"+curMarchId]["toYCoord"].Value},
									{ "tileType" , seed["outgoing_marches"][(string)cityIds[i]]["m"+curMarchId]["toTileType"].Value},
									{ "tileLevel" , seed["outgoing_marches"][(string)cityIds[i]]["m"+curMarchId]["toTileLevel"].Value},
								});
								var world=GameMain.instance().GetWorldController();
								if(world!=null) 
									world.Repaint(true);
							}
						}
						continue;
					}
				}

				if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["marchStatus"] != null )
				{
					// Status 10 is copied onto an existing seed march and synced. A march missing
					// from the seed is skipped.
					if( fortress.Global.INT32(updateMarch[(string)cityIds[i]][(string)marchIds[j]]["marchStatus"]) == 10)
					{
						if( seed["outgoing_marches"][("c" + curId)] != null && seed["outgoing_marches"][("c" + curId)][("m" + curMarchId)] != null ){
							seed["outgoing_marches"][("c" + curId)][("m" + curMarchId)]["marchStatus"].Value = 10;
							March.instance().syncSeedMarch(Global.INT32(curId),Global.INT32(curMarchId));
						}
						continue;
					}
				}

				if( updateMarch[(string)cityIds[i]][(string)marchIds[j]]["marchStatus"] != null )
				{
					// Status 2 copies each unit type's Count into its Return. It then puts the
					// same seed march object into queue_atkinc under "m" plus the id, before
					// syncing.
					if( fortress.Global.INT32(updateMarch[(string)cityIds[i]][(string)marchIds[j]]["marchStatus"]) == 2)
					{
						if( seed["outgoing_marches"]["c" + curId] != null && seed["outgoing_marches"][("c" + curId)][("m" + curMarchId)] != null ) {
							seed["outgoing_marches"]["c" + curId]["m" + curMarchId]["marchStatus"].Value = 2;

							UnityScript.Lang.Array lazyArray = GDS_Troop.instance().GetUnitsList();

							for( int o = 0; o < lazyArray.length; o++ ){
								int typeId = (lazyArray[o] as Barracks.TroopInfo).typeId;
								seed["outgoing_marches"][("c" + curId)][("m" + curMarchId)][("unit" + typeId + "Return")] = seed["outgoing_marches"][("c" + curId)][("m" + curMarchId)][("unit" + typeId + "Count")];
							}
							seed["queue_atkinc"]["m" + curMarchId] = seed["outgoing_marches"]["c" + curId]["m" + curMarchId];
							March.instance().syncSeedMarch(Global.INT32(curId),Global.INT32(curMarchId));
						}
						continue;
					}
				}

				// A status-0 march not handled by the earlier checks goes straight to
				// updateMarchWithElse.
				if(curMarch["marchStatus"] != null)
				{
					if(Global.INT32(curMarch["marchStatus"]) == 0)
					{
						updateMarchWithElse(curMarch, curId, curMarchId);
						continue;
					}
				}

				// For the player's own marches, the entry is found under the fromCityId city, not
				// the loop's city key. Only fields whose value is null are filled from the update,
				// and marchId is set from the key without its first character. Any exception is
				// caught and ignored, and the march is skipped either way.
				if(curMarch["fromPlayerId"] != null)
				{
					if(object.Equals(updateMarch[(string)cityIds[i]][(string)marchIds[j]]["fromPlayerId"], ((fortress.Data)Datas.instance()).tvuid()))
					{
						try{
							UnityScript.Lang.Array unitKeys = _Global.GetObjectKeys(updateMarch[(string)cityIds[i]][(string)marchIds[j]]);
							int fromCityId = Convert.ToInt32(updateMarch[(string)cityIds[i]][(string)marchIds[j]]["fromCityId"].Value);
							for(int k = 0;k < unitKeys.length;k++)
							{
                                HashObject sourceObjec = seed["outgoing_marches"]["c" + fromCityId][(string)marchIds[j]];
								if( sourceObjec[(string)unitKeys[k]].Value == null ) {
									sourceObjec[(string)unitKeys[k]] = updateMarch[(string)cityIds[i]][(string)marchIds[j]][(string)unitKeys[k]];
								}
							}
							string marchId = ((string)(marchIds[j])).Substring(1);
							seed["outgoing_marches"]["c" + fromCityId][(string)marchIds[j]]["marchId"].Value = marchId;
						}
						catch(Exception){
						}
						continue;
					}
				}
				// Entries with type 2 or marchType 10 get no further handling.
				if(curMarch["type"] != null)
				{
					if(Global.INT32(curMarch["type"]) == 2){
						continue;
					}
				}

				if(curMarch["marchType"] != null ) {
					if( Global.INT32(curMarch["marchType"])==10 ) {
						continue;
					}
				}

				updateMarchWithElse(curMarch, curId, curMarchId);
			}
		}

		// One march quest check starts per call on a new thread, draining the counter by one.
		if(needCheckQuestCntForMarch > 0){
			new System.Threading.Thread(new System.Threading.ThreadStart(((Quests)Quests.instance()).checkForMarch)).Start();
			needCheckQuestCntForMarch--;
		}

		return	true;
	}

	/// <summary>
	/// Applies a march update to an existing seed march and returns early if the seed has none. Any
	/// minerals are added to the items. Without marchStatus, it copies u&lt;tid&gt; counts into the
	/// Return fields and syncs. With marchStatus, it stores the status, adjusts times according to
	/// the seed's marchType, copies Return fields, and recalculates the march return.
	/// </summary>
	private void updateMarchWithElse(HashObject curMarch, string cid, string mid) {
        UnityScript.Lang.Array units = GDS_Troop.instance().GetUnitsList();
		int troopCount = units.length;
		long marchTime = 0;

		long unixTime = GameMain.unixtime();

		HashObject seedMarch = seed["outgoing_marches"]["c" + cid]["m" + mid];
		if(seedMarch == null)
			return;

		// Read before the status is overwritten below, so seedMarchStatus is the status from
		// before this update. The marchType 4 branch relies on that.
		int seedMarchStatus = Global.INT32(seedMarch["marchStatus"]);
		int seedMarchType = Global.INT32(seedMarch["marchType"]);

		string cofessStr = "";
		int marchStatus = 0;
		if(curMarch["minerals"] != null)
		{
			int mineralTypeId = 0; int mineralAmt = 0;
			string itemName = "";
			UnityScript.Lang.Array mineralKeys = _Global.GetObjectKeys(curMarch["minerals"]);

			// Each mineral key is parsed from its second character onward as an item id and added
			// with its amount.
			foreach(string mineralKey in mineralKeys)
			{
				mineralTypeId = Global.INT32(mineralKey.Substring(1));
				mineralAmt = Global.INT32(curMarch["minerals"][mineralKey]);
				MyItems.instance().AddItem(mineralTypeId,mineralAmt);

				cofessStr = cofessStr + Data.getArString("itemName." + "i" + mineralTypeId) + " X " + mineralAmt;
			}
		}

		if(curMarch["marchStatus"] != null)
		{
			marchStatus = Global.INT32(curMarch["marchStatus"]);
			seed["outgoing_marches"]["c" + cid]["m" + mid]["marchStatus"] = curMarch["marchStatus"];
		}
		else
		{
			for(int i = 0; i < troopCount; i++)
			{
				int tid = (units[i] as Barracks.TroopInfo).typeId;
				if(curMarch["u"+tid] != null) {
					if(seedMarch["unit" + tid + "Return"] != null)
						seedMarch["unit" + tid + "Return"].Value = Global.INT32(curMarch["u"+tid]);
					else 
						seedMarch["unit" + tid + "Return"] = curMarch["u" + tid];
				}
			}

			March.instance().syncSeedMarch(Global.INT32(cid),Global.INT32(mid));
			return;
		}

		switch(seedMarchType)
		{
			case 1: //recall
			{
				for(int i = 0; i < troopCount; i++){
					int tid = (units[i] as Barracks.TroopInfo).typeId;
					seed["outgoing_marches"]["c" + cid]["m" + mid]["unit" + tid + "Return"] = seed["outgoing_marches"]["c" + cid]["m" + mid]["unit" + tid + "Count"];
				}

				if(curMarch["returnUnixTime"] != null && curMarch["destinationUnixTime"] != null){
					seedMarch["returnUnixTime"].Value = curMarch["returnUnixTime"].Value; 
				    seedMarch["destinationUnixTime"].Value = curMarch["destinationUnixTime"].Value;
				}
				break;
			}
			case 2: //relocate
			{
				// The march duration is kept and the timeline is moved to a new arrival. With
				// return 1600 and destination 1000, marchTime is 600. Status 8 with returningTime
				// 2000 then gives return 2600, destination 2000 and march 1400. Without
				// returningTime, the current client time is used.
				marchTime = Global.INT64(seedMarch["returnUnixTime"]) - Global.INT64(seedMarch["destinationUnixTime"]);
				if(marchStatus == 8){
					if(curMarch["returningTime"] != null)
						unixTime = Global.INT64(curMarch["returningTime"]);

					seedMarch["returnUnixTime"].Value = unixTime + marchTime;
					seedMarch["destinationUnixTime"].Value = unixTime;
					seedMarch["marchUnixTime"].Value = unixTime - marchTime; 
				}
				March.instance().syncSeedMarch(Global.INT32(cid), Global.INT32(mid));
				break;
			}
            case 4:
                {
				// Status 7 takes the server's return and destination times when both are present.
				if(marchStatus == 7 && curMarch["returnUnixTime"] != null && curMarch["destinationUnixTime"] != null){
					seedMarch["returnUnixTime"].Value = curMarch["returnUnixTime"].Value;
					seedMarch["destinationUnixTime"].Value = curMarch["destinationUnixTime"].Value;
				}
				// The same duration-preserving shift as in the marchType 2 branch, applied only
				// when the seed march was previously at status 10 and the new status is 8.
				if(seedMarchStatus == 10){
					marchTime = Global.INT64(seedMarch["returnUnixTime"]) - Global.INT64(seedMarch["destinationUnixTime"]);
					if(marchStatus == 8){
						if(curMarch["returningTime"] != null)
							unixTime = Global.INT64(curMarch["returningTime"]);

						seedMarch["returnUnixTime"].Value = unixTime + marchTime;
						seedMarch["destinationUnixTime"].Value = unixTime;
						seedMarch["marchUnixTime"].Value = unixTime - marchTime;
					}
				}
                    break;
                }
			default:
				break;
		}

		// When any unit type has a Return value in the update, Return fields are written for every
		// unit type, not only the ones present, and the loop then stops.
		for(int i = 0; i < troopCount; i++)
		{
			int tid = (units[i] as Barracks.TroopInfo).typeId;
			if(curMarch["unit" + tid + "Return"] != null)
			{
				for(int j = 0; j < troopCount; j++)
				{
					int unitTid = (units[j] as Barracks.TroopInfo).typeId;
					if(seedMarch["unit" + unitTid + "Return"] != null)
						seedMarch["unit" + unitTid + "Return"].Value = Global.INT32(curMarch["unit" + unitTid + "Return"]);
					else 
						seedMarch["unit" + unitTid + "Return"] = curMarch["unit" + unitTid + "Return"];
				}

				break;
			}
		}

		// The march return is recalculated for every update that carried a marchStatus.
		March.instance().setMarchReturn(Global.INT32(cid), Global.INT32(mid));
    }

	/// <summary>
	/// Returns false for a null input. Each city's production values go to fixed positions in
	/// citystats and resources. The resource summary is refreshed once after all cities. xp
	/// triggers a chrome refresh, and a level-up check at the city scene level or above.
	/// </summary>
	public virtual bool update_seed( HashObject updateSeed )
	{
		if( updateSeed==null )return	false;
		// When the city section is absent, an empty key list means the production loop runs zero
		// times.
		UnityScript.Lang.Array cityKeys=updateSeed["city"] != null ? _Global.GetObjectKeys(updateSeed["city"]) : new UnityScript.Lang.Array();
		bool changeProductivity=false;
		for(int i=0; i<cityKeys.length; ++i)
		{
			string cityId=(string)cityKeys[i];
			if(updateSeed["city"][(string)cityKeys[i]]["production"]!=null) {
				changeProductivity=true;
				if(updateSeed["city"][cityId]["production"]["population"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 0].Value=Global.INT32(updateSeed["city"][cityId]["production"]["population"]);
				if(updateSeed["city"][cityId]["production"]["laborPopulation"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 3].Value=Global.INT32(updateSeed["city"][cityId]["production"]["laborPopulation"]);
				if(updateSeed["city"][cityId]["production"]["populationCap"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 1].Value=Global.INT32(updateSeed["city"][cityId]["production"]["populationCap"]);
				if(updateSeed["city"][cityId]["production"]["gold"]!=null )
					seed["citystats"]["city"+cityId]["gold"][Global.ap + 0].Value=Global.INT64(updateSeed["city"][cityId]["production"]["gold"]);
				if(updateSeed["city"][cityId]["production"]["taxRate"]!=null )
					seed["citystats"]["city"+cityId]["gold"][Global.ap + 1].Value=Global.INT32(updateSeed["city"][cityId]["production"]["taxRate"]);
				// j runs from 1 to 8, covering resources rec1 through rec8 for each city.
				for(int j=1;j<9;++j)
				{
					if(updateSeed["city"][cityId]["production"]["resource"+j+"x3600"]!=null )
						seed["resources"]["city"+cityId]["rec"+j][Global.ap + 0].Value=Global.INT64(updateSeed["city"][cityId]["production"]["resource"+j+"x3600"]);
					if(updateSeed["city"][cityId]["production"]["resource"+j+"Productivity"]!=null )
						seed["resources"]["city"+cityId]["rec"+j][Global.ap + 2].Value=Global.INT64(updateSeed["city"][cityId]["production"]["resource"+j+"Productivity"]);
					if(updateSeed["city"][cityId]["production"]["resource"+j+"Capx3600"]!=null )
						seed["resources"]["city"+cityId]["rec"+j][Global.ap + 1].Value=Global.INT64(updateSeed["city"][cityId]["production"]["resource"+j+"Capx3600"]);
					if(updateSeed["city"][cityId]["production"]["resource"+j+"Upkeep"]!=null )
						seed["resources"]["city"+cityId]["rec"+j][Global.ap + 3].Value=Global.INT64(updateSeed["city"][cityId]["production"]["resource"+j+"Upkeep"]);
				}
				if(updateSeed["city"][cityId]["production"]["happiness"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 2].Value=updateSeed["city"][cityId]["production"]["happiness"].Value;
				if(updateSeed["city"][cityId]["production"]["extraHappiness"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 4].Value=updateSeed["city"][cityId]["production"]["extraHappiness"].Value;
				if(updateSeed["city"][cityId]["production"]["happiness_1"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 5].Value=updateSeed["city"][cityId]["production"]["happiness_1"].Value;
				if(updateSeed["city"][cityId]["production"]["happiness_2"]!=null )
					seed["citystats"]["city"+cityId]["pop"][Global.ap + 6].Value=updateSeed["city"][cityId]["production"]["happiness_2"].Value;
			}
		}	
		if(changeProductivity == true)
			Resource.instance().UpdateRecInfo();
		if(updateSeed["xp"] != null)
		{
			seed["xp"] = updateSeed["xp"];
			MenuMgr.instance.MainChrom.UpdateData();
			if(GameMain.instance().curSceneLev() >= GameMainCS.CITY_SCENCE_LEVEL)
				LevelUp.instance().check();
		}

		if(updateSeed["leaders"] != null && updateSeed["leaders"] != null)
		{
			update_leaders(updateSeed["leaders"]);
		}
		return	true;
	}
	
	/// <summary>
	/// Copies each knight into the seed per city and creates the city container when needed. Each
	/// copied entry is then set to null in the caller's object. The gear knights are reparsed once
	/// from the whole seed.
	/// </summary>
	private void addKnights(HashObject knights){
		UnityScript.Lang.Array cityKeys = _Global.GetObjectKeys(knights);
		string cityId = null;
		for(int i = 0; i < cityKeys.length; i++)
		{
			cityId = (string)cityKeys[i];
			if(seed["knights"][cityId] == null)
				seed["knights"][cityId] = new HashObject();
			UnityScript.Lang.Array knightKeys = _Global.GetObjectKeys(knights[cityId]);
			for(int j = 0; j < knightKeys.length; j++){
				seed["knights"][cityId][(string)knightKeys[j]] = knights[cityId][(string)knightKeys[j]];
				knights[cityId][(string)knightKeys[j]] = null;
			}
		}
		((IParser)GearManager.Instance().GearKnights).Parse(seed);
	}

	/// <summary>
	/// Reads the leaders through GameMain.getSeed rather than the seed field. Values are compared
	/// as strings, so only changed or new leaders are written. General is notified only when the
	/// changed city key equals "city" plus the current city id.
	/// </summary>
	private void update_leaders(HashObject leaders)
	{
		HashObject seedObj = GameMain.instance().getSeed();
		HashObject citiesObj = seedObj["leaders"];
		UnityScript.Lang.Array leaderSeeds = _Global.GetObjectKeys(leaders);
		for(int i = 0; i < leaderSeeds.length; i++)
		{
			string id = leaderSeeds[i].ToString();
			if(leaders[id] != null && leaders[id] != null)
			{
				bool update = false;
				UnityScript.Lang.Array leaderIds = _Global.GetObjectKeys(leaders[id]);
				for(int j = 0; j < leaderIds.length; j++)
				{
					if(citiesObj[id][(string)leaderIds[j]] != null){
						if(citiesObj[id][(string)leaderIds[j]] != null)
						{
							string cityLeader = Global.ToString(citiesObj[id][(string)leaderIds[j]]);
							if(cityLeader != Global.ToString(leaders[id][(string)leaderIds[j]]))
							{
								citiesObj[id][(string)leaderIds[j]].Value = Global.ToString(leaders[id][(string)leaderIds[j]]);
								update  = true;
							}
						}
					}
					else
					{
						citiesObj[id][(string)leaderIds[j]] = leaders[id][(string)leaderIds[j]];
						update  = true;
					}
				}
				if(update && id == ("city" + GameMain.instance().getCurCityId())){
					General.instance().NotifyLeadersChange();
				}
			}
		}
	}

	/// <summary>
	/// The knight id is the text after the first 'k' in each key, and it is looked up as "knt" plus
	/// the id. City and status are read before experience and level are replaced, then passed to
	/// setGeneralStatus. Gear knights are reparsed once at the end.
	/// </summary>
	private void update_knights(HashObject knights){
		UnityScript.Lang.Array cityKeys = _Global.GetObjectKeys(knights);
		string cityId = null;
		for(int i = 0; i < cityKeys.length; i++)
		{
			cityId = (string)cityKeys[i];
			if(seed["knights"][cityId] == null)
				seed["knights"][cityId] = new HashObject();
			UnityScript.Lang.Array knightKeys = _Global.GetObjectKeys(knights[cityId]);
			for(int j = 0; j < knightKeys.length; j++){
				int knightId = Global.INT32((knightKeys[j] as string).Split('k')[1]);
				int beCityId = Global.INT32(seed["knights"][cityId]["knt" + knightId]["cityId"]);
				int beStatus = Global.INT32(seed["knights"][cityId]["knt" + knightId]["knightStatus"]);
				seed["knights"][cityId]["knt" + knightId]["experience"] = knights[cityId][(string)knightKeys[j]]["exp"];
				seed["knights"][cityId]["knt" + knightId]["knightLevel"] = knights[cityId][(string)knightKeys[j]]["lv"];
				General.instance().setGeneralStatus(beCityId, knightId, beStatus);
			}
		}
		((IParser)GearManager.Instance().GearKnights).Parse(seed);
	}

	/// <summary>
	/// Wraps a System.Action as a Boo ICallable so it can be handed to the restart and
	/// message-download APIs. Any arguments are ignored and Call returns null.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable
	{
		private System.Action action;

		public ActionCallable(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
