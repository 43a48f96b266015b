/*
 * Stands in for the game server during a scripted sequence of steps, writing step-by-step changes
 * straight into the shared seed data and answering requests with canned replies. firstInitSeed
 * replays each step from a start step up to the manager's current step, applying each one's seed
 * edits through fillSeedByStep, then prepares the module of the step it stopped on. While that
 * sequence runs, doRequest strips the base URL from a request and hands the rest to
 * handlerSeedByStep, which builds a fixed reply for each known endpoint. fillFTEEndData copies the
 * data returned at the end of the sequence back into the seed. The manager passed to setMgr
 * supplies the step order and current step, and the seed taken in firstInitSeed is the one
 * fillFTEEndData later edits.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using fortress;
using Object=System.Object;


[System.Serializable]
public  class FTELocalServer
{
        /// <summary>
        /// Lazily created by getInstance and reset to null by clearInstance when the game restarts.
        /// </summary>
        [NonSerialized]
        private static  FTELocalServer _instance;

        /// <summary>
        /// Supplies curStep and getNextStepBy; firstInitSeed dereferences it without a check, so
        /// setMgr must come first, while doRequest returns null while it is unset.
        /// </summary>
        protected  FTEMgrImpl fmgr;

        /// <summary>
        /// Set only in firstInitSeed, so fillFTEEndData depends on that call having run first.
        /// </summary>
        protected  HashObject seed;

        /// <summary>
        /// The first call also registers a RestartCallable with GameMain, so a restart clears the
        /// instance and the next call builds and registers a fresh one.
        /// </summary>
        public static FTELocalServer getInstance()
		{
			if (_instance == null)
			{
				_instance = new FTELocalServer();
				GameMain.instance().resgisterRestartFunc((Boo.Lang.ICallable) new RestartCallable());
			}
			return _instance;
		}

        public virtual void setMgr(FTEMgrImpl fmgr)
        {
            this.fmgr = fmgr;
        }

        public virtual HashObject getSeed()
        {
            return seed;
        }

        /// <summary>
        /// Replays the seed edits of every step from the given one onward, following the manager's
        /// order, and returns the scene level reported by the last step applied.
        /// </summary>
        public virtual int firstInitSeed(int step)
        {
            seed = GameMain.instance().getSeed();
            // Stays 0 only when the loop body never runs, that is when the start step is negative.
            int cityLvl = 0;
            // The loop ends after applying the manager's current step, or once getNextStepBy
            // returns a negative value; steps after the current one are never applied.
            for (; step >= 0; step = fmgr.getNextStepBy(step))
            {
                cityLvl = fillSeedByStep(step);
                if (step == fmgr.curStep)
                {
                    break;
                }
            }
            // Integer division maps a step to its module; for example, step 305 selects module 3.
            readyForNextFTEModule(step / 100);
            return cityLvl;
        }

        /// <summary>
        /// Replays from FTE_FIRST_STEP, so every step up to the current one is applied in order.
        /// </summary>
        public virtual int firstInitSeed()
        {
            return firstInitSeed(FTEConstant.Step.FTE_FIRST_STEP);
        }

        /// <summary>
        /// Returns whatever handlerSeedByStep builds for the current step, or null when no manager
        /// is set or the endpoint is unknown.
        /// </summary>
        [Boo.Lang.DuckTyped]
        public virtual System.Object doRequest(string url, WWWForm form)
        {

            System.Object newData = null;
            string baseURL = UnityNet.getBaseURL();
            url = url.Substring(baseURL.Length, url.Length - baseURL.Length-0);
            if (fmgr != null)
            {
                newData = handlerSeedByStep(fmgr.curStep, url, form);
            }
            return newData;
        }

        /// <summary>
        /// Applies one step's changes to the seed and related managers and returns the scene level
        /// the client should show after that step, the city scene unless the step says otherwise.
        /// </summary>
        public virtual int fillSeedByStep(int step)
        {
            int curLvl = GameMainCS.CITY_SCENCE_LEVEL;
            var seed = GameMain.instance().getSeed();
            var cityId = GameMain.instance().getCurCityId();
            var time = GameMain.unixtime();
            switch (step)
            {
                case FTEConstant.Step.FTE_FIRST_STEP:
                    //学院修建完成
                    seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Academy] = new HashObject(new Hash{{Global.ap + 0, "" + 11}, {Global.ap + 1, "1"}, {Global.ap + 2, "" + FTEConstant.Data.Slot_Academy}, {Global.ap + 3, "0"}});
                    // The farm is created only when absent, so a replay does not reset a farm that
                    // an earlier run has already raised to level 2.
                    if (seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Farm] == null)
                        {
                            seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Farm] = new HashObject(new Hash{{Global.ap + 0, "" + 1}, {Global.ap + 1, "1"}, {Global.ap + 2, "" + FTEConstant.Data.Slot_Farm}, {Global.ap + 3, "0"}});
                    }

                    // Each reward call here and below passes a fixed quest id and null, matching
                    // the quest the step finishes.
                    Quests.instance().getReward(FTEConstant.Data.Quest_BuildAcademy_Id, null);
                    break;
                case FTEConstant.Step.BUILD_HOUSE_COMPLETE:
                    //添加民居FTEConstant.data.Slot_House 住房
                    seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_House] = new HashObject(new Hash{{Global.ap + 0, "" + 5},
                                                                                                                                {Global.ap + 1, "1"},
                                                                                                                                {Global.ap + 2, "" + FTEConstant.Data.Slot_House},
                                                                                                                                {Global.ap + 3, "0"}});
                    // The arguments repeat the slot, type 5 and level 1 just written, so the game
                    // reacts as if the building had just finished.
                    GameMain.instance().onBuildingFinish(FTEConstant.Data.Slot_House, 5, 1, 0);
                    break;
                case FTEConstant.Step.TASK_1_CLICK_HOME:
                    Quests.instance().getReward(FTEConstant.Data.Quest_Comoplete_Id1, null);
                    break;
                case FTEConstant.Step.UP_BUILD_CLICK_FARM:
                    // This step and the next one report the field scene instead of the city scene.
                    curLvl = GameMainCS.FIELD_SCENCE_LEVEL;
                    break;
                case FTEConstant.Step.TASK_2_CLICK_QUEST:
                    curLvl = GameMainCS.FIELD_SCENCE_LEVEL;
                    // Raises the farm to level 2 by writing index 1 of its entry; the entry must
                    // exist, which FTE_FIRST_STEP makes sure of when the replay starts there.
                    seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Farm][Global.ap + 1].Value = "2";
                    break;
                case FTEConstant.Step.TASK_2_CLICK_HOME:
                    curLvl = GameMainCS.CITY_SCENCE_LEVEL;
                    Quests.instance().getReward(FTEConstant.Data.Quest_Comoplete_Id2, null);
                    break;
                case FTEConstant.Step.BUILD_ACADEMY_COMPLETE:
                    // Writes the same academy entry as FTE_FIRST_STEP and then announces it
                    // finished with type 11, level 1.
                    seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Academy] = new HashObject(new Hash{{Global.ap + 0, "" + 11}, {Global.ap + 1, "1"}, {Global.ap + 2, "" + FTEConstant.Data.Slot_Academy}, {Global.ap + 3, "0"}});
                    GameMain.instance().onBuildingFinish(FTEConstant.Data.Slot_Academy, 11, 1, 0);
                    break;
                case FTEConstant.Step.UP_TECH_WAIT:
                    // The research queue entry is built only when the manager already sits at
                    // SPEED_UP_OPEN, which lets the speed-up step find a running research.
                    if (fmgr.curStep == FTEConstant.Step.SPEED_UP_OPEN)
                    {
                        // Index 2 is the start time and index 3 the end time; with time 1000 and a
                        // Research_Time of 60 they become "1000" and "1060", and index 5 keeps the
                        // duration "60".
                        var newTask = new HashObject(new Hash{{Global.ap + 0, "" + 1}, {Global.ap + 1, "1"}, {Global.ap + 2, "" + time}, {Global.ap + 3, "" + (time + FTEConstant.Data.Research_Time)}, {Global.ap + 4, "0"}, {Global.ap + 5, "" + FTEConstant.Data.Research_Time}, {Global.ap + 6, ""}});
                        seed["queue_tch"]["city" + cityId][Global.ap + 0] = newTask;
                        // Re-reads the seed so the research manager sees the queue entry just put
                        // in.
                        Research.instance().init(seed);
                    }
                    break;
                case FTEConstant.Step.SPEED_UP_CLICK_INSTANT:
                    // Marks the tech keyed "tch1" as level "1" and refreshes every tech view, the
                    // result an instant finish would give.
                    seed["tech"]["tch" + 1].Value = "1";
                    Research.instance().updateAllTVO();
                    break;
                case FTEConstant.Step.LEVEL_UP_OK:
                    // The level is stored as the string "2", while the title below is stored as
                    // the number 2.
                    seed["xp"]["lvl"].Value = "2";
                    // The seed and SELSARENPlayer hold the title separately, so both are set to 2.
                    seed["player"]["title"].Value = 2;
                    SELSARENPlayer.CurrentPlayer.Title = 2;
                    Quests.instance().getReward(FTEConstant.Data.Quest_LeveUPId, null);
                    break;
                case FTEConstant.Step.ITEMS_CLICK_USE:
                    // Uses the item with Used_ItemId, passing false as the second argument.
                    MyItems.instance().Use(FTEConstant.Data.Used_ItemId, false);
                    break;
                case FTEConstant.Step.END_NPC_3:

                    // Both remaining quest rewards are granted together at the final step.
                    Quests.instance().getReward(FTEConstant.Data.Quest_UseChestId, null);
                    Quests.instance().getReward(FTEConstant.Data.Quest_ResearchId, null);
                    break;
                default:
                    break;
            }
            return curLvl;
        }


        /// <summary>
        /// Sets up the seed for a module that the replay in firstInitSeed may have reached without
        /// running the steps that would have made these changes.
        /// </summary>
        public virtual void readyForNextFTEModule(int mid)
        {
            var seed = GameMain.instance().getSeed();
            var cityId = GameMain.instance().getCurCityId();
            var time = GameMain.unixtime();
            // Only TASK_2 and LEVEL_UP change anything; every other module, and any unknown id,
            // leaves the seed as it is.
            switch (mid)
            {
                case FTEConstant.Module.TASK_2:
                    // Writes the level to index 1 of the farm entry, as the level change in
                    // fillSeedByStep does. The farm entry must already exist here.
                    seed["buildings"]["city" + cityId]["pos" + FTEConstant.Data.Slot_Farm][Global.ap + 1].Value = "2";
                    break;
                case FTEConstant.Module.BUILD_ACADEMY:
                    break;
                case FTEConstant.Module.UP_TECH:
                    break;
                case FTEConstant.Module.SPEED_UP:
                    break;
                case FTEConstant.Module.LEVEL_UP:
                    // Matches the level written at LEVEL_UP_OK, so a replay that starts at this
                    // module still shows level 2.
                    seed["xp"]["lvl"].Value = "2";
                    break;
                case FTEConstant.Module.ITEMS:
                    break;
                case FTEConstant.Module.END:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the reply the real server would send for the endpoint named by url; the result is
        /// null for any name not listed.
        /// </summary>
        [Boo.Lang.DuckTyped]
        protected virtual System.Object handlerSeedByStep(int step, string url, WWWForm form)
        {
            HashObject newData = null;
            // Each reply that carries times stamps the current Unix time as both the request and
            // response time.
            var time = GameMain.unixtime();
            switch (url)
            {
                case "construct.php":
                    long buildingId = 0L;
                    int time_left = 0;
                    // Reports success with building id 0 and a build time of Build_Time.
                    newData = new HashObject(new Hash { { "ok", true }, { "buildingId", buildingId }, { "timeNeeded", FTEConstant.Data.Build_Time }, { "reqmicrotime", time }, { "resmicrotime", time }});
                    break;
                case "research.php":
                    // The tech id 1 here matches the "tch1" entry and queue entry set in
                    // fillSeedByStep.
                    newData = new HashObject(new Hash { { "ok", true }, { "techId", 1 }, { "timeNeeded", FTEConstant.Data.Research_Time }, { "reqmicrotime", time }, { "resmicrotime", time },{"help_cur",0},{"help_max",0}});
                    break;
                case "quest.php":
                    newData = new HashObject(new Hash { { "ok", true } });
                    break;
                case "speedupResearch.php":
                    newData = new HashObject(new Hash { { "ok", true } });
                    break;
                case "speedupUseGems.php":
                    newData = new HashObject(new Hash {{"ok", true}});
                    break;
                case "itemChest.php":
                    // The item counts are numbers here, while the shop inventory below holds them
                    // as strings.
                    newData = new HashObject(new Hash { {"ok", true}, { "items", new Hash
                                                                                 {                                                                                            
                                                                                            {"i1", 2},
                                                                                            {"i2", 1},

                                                                                            {"i111", 1},
                                                                                            {"i121", 1},
                                                                                            {"i131", 1},
                                                                                            {"i141", 1},

                                                                                            {"i922", 1},
                                                                                            {"i923", 1},
                                                                                        }
                                                                     }

                                           
                    });
                    break;
                case "updateSeed.php":
                    // This endpoint reports failure, with "ok" false and error code "0".
                    newData = new HashObject(new Hash {{"ok", false}, {"error_code", "0"}});


                    break;
                case "showShop.php":
                    // shopOrder is created empty and filled from orderArr below; featureInfo lists
                    // a single item with a fixed price and start and end times.
                    newData = new HashObject(new Hash {{"ok", true}, {"data", new Hash
                                                                          {                                                                             
                                                                              {"shopOrder", new Hash()},
                                                                              {"featuredOrder", new Hash()},
                                                                              {"featureInfo",new Hash()
                                                                              {
                                                                                  {"i599",new Hash(){
                                                                                      {"price",3},
                                                                                      {"startTime",1319190711},
                                                                                      {"endTime",1319589067}                                                                                                                                  
                                                                                  }}
                                                                              }
                                                                              }, 
                                                                              {"inventory", new Hash()
                                                                              {
                                                                                        
                                                                                            {"i1", "5"},
                                                                                            {"i2", "2"},

                                                                                            {"i111", "1"},
                                                                                            {"i121", "1"},
                                                                                            {"i131", "1"},
                                                                                            {"i141", "1"},

                                                                                            {"i599", "1"},
                                                                                            {"i922", "1"},
                                                                                            {"i923", "1"},
                                                                              }
                                                                              },
                                                                              {"gems","10"}
                                                                          }
                                                                     }
                    });
                    // Each entry pairs an item id with its original price; the order of the array
                    // is the order the shop receives.
                    Hash[]
orderArr = new Hash[] {
            new Hash {{"itemId",599},{"origPrice",5}},
            new Hash {{"itemId",401},{"origPrice",100}},
            new Hash {{"itemId",911},{"origPrice",30}},
            new Hash {{"itemId",912},{"origPrice",90}},
            new Hash {{"itemId",351},{"origPrice",50}},
            new Hash {{"itemId",355},{"origPrice",100}},
            new Hash {{"itemId",922},{"origPrice",90}},
            new Hash {{"itemId",923},{"origPrice",10}},
            new Hash {{"itemId",9},{"origPrice",9}},
            new Hash {{"itemId",1},{"origPrice",1}},
            new Hash {{"itemId",2},{"origPrice",5}},
            new Hash {{"itemId",3},{"origPrice",10}},
            new Hash {{"itemId",4},{"origPrice",20}},
            new Hash {{"itemId",5},{"origPrice",50}},
            new Hash {{"itemId",6},{"origPrice",80}},
            new Hash {{"itemId",7},{"origPrice",120}},
            new Hash {{"itemId",361},{"origPrice",8}},
            new Hash {{"itemId",362},{"origPrice",30}},
            new Hash {{"itemId",363},{"origPrice",100}},
            new Hash {{"itemId",262},{"origPrice",60}},
            new Hash {{"itemId",261},{"origPrice",10}},
            new Hash {{"itemId",272},{"origPrice",60}},
            new Hash {{"itemId",901},{"origPrice",30}},
            new Hash {{"itemId",1025},{"origPrice",10}},
            new Hash {{"itemId",1035},{"origPrice",10}},
            new Hash {{"itemId",1015},{"origPrice",10}},
            new Hash {{"itemId",1045},{"origPrice",10}},
            new Hash {{"itemId",1005},{"origPrice",10}},  
                     
            new Hash {{"itemId",1026},{"origPrice",55}},
            new Hash {{"itemId",1036},{"origPrice",55}},
            new Hash {{"itemId",1016},{"origPrice",55}},
            new Hash {{"itemId",1046},{"origPrice",55}},
            new Hash {{"itemId",1006},{"origPrice",55}},
            new Hash {{"itemId",1027},{"origPrice",95}},
            new Hash {{"itemId",1037},{"origPrice",95}},
            new Hash {{"itemId",1017},{"origPrice",95}},
            new Hash {{"itemId",1047},{"origPrice",95}},
            new Hash {{"itemId",1007},{"origPrice",95}},

                     
            new Hash {{"itemId",121},{"origPrice",8}},
            new Hash {{"itemId",122},{"origPrice",50}},
            new Hash {{"itemId",131},{"origPrice",8}},
            new Hash {{"itemId",132},{"origPrice",50}},
            new Hash {{"itemId",111},{"origPrice",8}},
            new Hash {{"itemId",112},{"origPrice",50}},
            new Hash {{"itemId",141},{"origPrice",8}},
            new Hash {{"itemId",142},{"origPrice",50}},
            new Hash {{"itemId",101},{"origPrice",45}},
            new Hash {{"itemId",102},{"origPrice",280}},
            new Hash {{"itemId",10003},{"origPrice",350}},
            new Hash {{"itemId",10004},{"origPrice",225}},
            new Hash {{"itemId",10011},{"origPrice",450}},
            new Hash {{"itemId",10009},{"origPrice",400}},
            new Hash {{"itemId",10008},{"origPrice",120}},
            new Hash {{"itemId",10010},{"origPrice",270}},
            new Hash {{"itemId",10001},{"origPrice",305}},
            new Hash {{"itemId",10002},{"origPrice",325}},
           };
                    int iii = 0;
                    for (; iii < orderArr.Length; iii++)
                    {
                        // Keys are Global.ap plus the index, so the first entry goes under index 0
                        // and the last under the array length minus one, keeping the array order.
                        newData["data"]["shopOrder"][Global.ap + iii] = new HashObject(orderArr[iii]);
                    }
                    break;
            }
            return newData;
        }

        /// <summary>
        /// Copies the final data into the seed kept by firstInitSeed: building levels, then the
        /// city's map position, then has the queue and city managers reload from it.
        /// </summary>
        public virtual void fillFTEEndData(System.Object result)
        {
            int id = 0, lvl = 0;
            int cityId = GameMain.instance().getCurCityId();
            // "buildings" maps each slot id to a level; each slot must already have an entry in
            // the current city.
            foreach (System.Collections.DictionaryEntry entry in (result as HashObject)["buildings"].Table)
            {
                id = Global.INT32(entry.Key);
                lvl = Global.INT32(entry.Value as HashObject);
                // Writes the level as a number into index 1, where fillSeedByStep writes levels as
                // strings.
                seed["buildings"]["city" + cityId]["pos" + id][Global.ap + 1].Value = lvl;
            }
            // The x coordinate, y coordinate and province id go to indices 2, 3 and 4 of the first
            // city entry.
            seed["cities"][Global.ap + 0][Global.ap + 2] = Data.getValue((result  is HashObject ? (HashObject) result : (HashObject) Boo.Lang.Runtime.RuntimeServices.Coerce(result, typeof(HashObject))),"map.xCoord") as HashObject;
            seed["cities"][Global.ap + 0][Global.ap + 3] = Data.getValue((result  is HashObject ? (HashObject) result : (HashObject) Boo.Lang.Runtime.RuntimeServices.Coerce(result, typeof(HashObject))),"map.yCoord") as HashObject;
            seed["cities"][Global.ap + 0][Global.ap + 4] = Data.getValue((result  is HashObject ? (HashObject) result : (HashObject) Boo.Lang.Runtime.RuntimeServices.Coerce(result, typeof(HashObject))),"map.provinceId") as HashObject;
            // Runs only after every seed change above, so both managers load the updated buildings
            // and map position.
            CityQueue.instance().SyncWithSeed();
            MyCitiesController.Init(seed);
        }

        public virtual void HackDataConfig()
        {
            object gameData = ((fortress.Data)Datas.instance()).getGameData();
        }

        public virtual void RestoreHackDataConfig()
        {
            object gameData = ((fortress.Data)Datas.instance()).getGameData();
        }

        /// <summary>
        /// Drops the singleton so the next getInstance call builds a new one; the value returned is
        /// always null.
        /// </summary>
        [Boo.Lang.DuckTyped]
        internal static System.Object clearInstance()
        {
            FTELocalServer server = null;
            _instance = null;
            return server;
        }

        /// <summary>
        /// Registered with GameMain by getInstance; when called on a restart it ignores its
        /// arguments and clears the instance.
        /// </summary>
        private class RestartCallable : Boo.Lang.ICallable
        {
            public System.Object Call(System.Object[] args)
            {
                return clearInstance();
            }
        }
    
}
