/*
 * Keeps the player's quest state in step with the shared game seed and the static quest list, and
 * claims quest rewards from the server. validQuests, called through initQuestData or
 * updateQuestData, fills unlockedQuests with quests whose level and prerequisites are met, and it
 * picks the recommended quest. checkAfterValid or checkByType then tests each quest's objective
 * with checkObjective, first in the current city and then in the other cities. createDisplayInfor
 * groups the unlocked quests by category, and it rebuilds them only when the isUpdateDisplayInfor
 * flag is set. getReward sends a claim request, and RewardCallback applies the rewards through
 * giveRewards, edits the seed, drops the quest and runs the unlock scan again.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections.Generic;
using fortress;

/// <summary>
/// One instance is shared through instance(). unlockedQuests maps each int quest id to its
/// QuestItem, and it is the source for every count and display list below.
/// </summary>
[Serializable]
public class Quests
{
    
    /// <summary>
    /// Created on first use by instance() and set back to null by resetSingleton when the game
    /// restarts.
    /// </summary>
    [NonSerialized()]
    private static Quests singleton;
    
    /// <summary>
    /// Starts with an empty quest table and the dirty flag set, so the first createDisplayInfor
    /// call builds the display lists.
    /// </summary>
    public Quests()
    {
        this.isUpdateDisplayInfor = true;
        this.unlockedQuests = new Hashtable();
    }
    
    /// <summary>
    /// On first use it also registers resetSingleton with GameMain as a restart function. After a
    /// restart clears the field, the next call builds a fresh object and registers the function
    /// again.
    /// </summary>
    public static Quests instance()
    {
        if (singleton == null)
        {
            singleton = new Quests();
            GameMain.instance().resgisterRestartFunc(new CompilerGenerated.ObjectFunctionCallable(resetSingleton));
        }
        
        return singleton;
    }
    
    /// <summary>
    /// Keys are boxed int quest ids and values are QuestItem. validQuests adds entries, and they
    /// are removed only when a reward is claimed in RewardCallback.Invoke.
    /// </summary>
    private Hashtable unlockedQuests;
    
    /// <summary>
    /// Holds the id of the first unlocked quest in the seed's recommendation order, or 0 when none
    /// of those quests is unlocked. validQuests sets it.
    /// </summary>
    private int unlockedRecommandQuestId;
    
    /// <summary>
    /// Dirty flag. It is set when a quest's finished state changes, when a quest is removed or
    /// whenever checkByType runs, and createDisplayInfor clears it after rebuilding.
    /// </summary>
    private bool isUpdateDisplayInfor;
    
    /// <summary>
    /// Maps a category name to a UnityScript array of QuestItem and leaves out the recommended
    /// quest. It is null until createDisplayInfor first runs.
    /// </summary>
    private Hashtable displayQuests;
    
    private Quests.QuestItem recommendedQuest;
    
    /// <summary>
    /// Counts the unlocked quests with isFinish set. calCompleteNum recomputes it after every
    /// objective check.
    /// </summary>
    private int numComplete;
    
    /// <summary>
    /// Gives the count from the latest calCompleteNum, which runs at the end of checkByType and
    /// checkAfterValid.
    /// </summary>
    public virtual int GetQuestComp()
    {
        return this.numComplete;
    }
    
    /// <summary>
    /// Returns the value cached by createDisplayInfor, so it is stale until that method runs again
    /// after a change.
    /// </summary>
    public virtual Quests.QuestItem recommandQuest
    {
        get
        {
            return this.recommendedQuest;
        }
    }
    
    /// <summary>
    /// Uses the same caching as recommandQuest: it returns the grouped table from the last
    /// createDisplayInfor call.
    /// </summary>
    public virtual Hashtable nonRecommandQuests
    {
        get
        {
            return this.displayQuests;
        }
    }
    
    /// <summary>
    /// Returns at once when nothing has changed since the last build. Otherwise it resets both
    /// outputs and rebuilds them from unlockedQuests.
    /// </summary>
    public virtual void createDisplayInfor()
    {
        string categoryName = null;
        Quests.QuestItem quest = null;
        
        int key = default(int);
        if (this.isUpdateDisplayInfor)
        {
            this.displayQuests = new Hashtable();
            this.recommendedQuest = null;
        }
        else
        {
            return;
        }
        
        if (this.unlockedRecommandQuestId != 0)
        {
            // The Hashtable indexer gives null for an id that is not in the table, so
            // recommendedQuest can still be null here.
            this.recommendedQuest = ((Quests.QuestItem)(this.unlockedQuests[this.unlockedRecommandQuestId]));
        }
        
        UnityScript.Lang.Array categoryQuests = null;
        System.Collections.DictionaryEntry entry;
        
        System.Collections.IEnumerator questIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.unlockedQuests);
        while (questIterator.MoveNext())
        {
            entry = ((System.Collections.DictionaryEntry)(questIterator.Current));
            key = RuntimeServices.UnboxInt32(entry.Key);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, entry);
            // The recommended quest is shown on its own, so it is left out of the category groups.
            if (key == this.unlockedRecommandQuestId)
            {
            }
            else
            {
                quest = (entry.Value as Quests.QuestItem);
                UnityScript.Lang.UnityRuntimeServices.Update(questIterator, entry);
                // The category comes from the localized string table under questCategory.q<id>. A
                // quest whose lookup returns null is left out of every group.
                categoryName = fortress.Data.getArString("questCategory.q" + key);
                if (categoryName != null)
                {
                    // Example: quests 1001 and 1004 that map to the same category name end up in
                    // one array under that name. Their order follows Hashtable enumeration, not
                    // quest id.
                    if (this.displayQuests.ContainsKey(categoryName))
                    {
                        (this.displayQuests[categoryName] as UnityScript.Lang.Array).Push(quest);
                    }
                    else
                    {
                        categoryQuests = new UnityScript.Lang.Array();
                        categoryQuests.Push(quest);
                        this.displayQuests[categoryName] = categoryQuests;
                    }
                }
            }
        }
        
        
        this.isUpdateDisplayInfor = false;
    }
    
    public virtual void init(object sd)
    {
    }
    
    /// <summary>
    /// One reward line built by rewards(). type is resource, unit, item or special. id is the
    /// resource index, unit id, item id or special index (0, 1 or 2) respectively, and giveRewards
    /// uses it to apply the reward.
    /// </summary>
    [Serializable()]
    public class DataReward
    {
        
        public string name;
        
        public int count;
        
        public string type;
        
        public int id;
    }
    
    /// <summary>
    /// Per-quest state kept in unlockedQuests. isFinish tells whether the objective is met now, and
    /// isCheck is set once any check has run. cityId is the city where the objective was met, or 0.
    /// </summary>
    [Serializable()]
    public class QuestItem
    {
        
        public int questId;
        
        public bool isFinish;
        
        public bool isCheck;
        
        public int cityId;
        
        /// <summary>
        /// Looks the quest up in the static quest list under the key q&lt;questId&gt;, for example
        /// q1001.
        /// </summary>
        public virtual HashObject getQuestData()
        {
            HashObject qlist = ((fortress.Data)Datas.instance()).questlist();
            return qlist["q" + questId];
        }
        
        /// <summary>
        /// The objective entry holds the objective type, its subtype and the required number under
        /// the keys ap+0, ap+1 and ap+2, and checkObjective reads them.
        /// </summary>
        public virtual HashObject getQuestObjective()
        {
            HashObject qlist = ((fortress.Data)Datas.instance()).questlist();
            return qlist["q" + questId]["objective"];
        }
    }
    
    /// <summary>
    /// Carries state from getReward to the server callback: the seed object read at request time,
    /// the claimed quest id and the caller's optional callback.
    /// </summary>
    [Serializable()]
    internal class RewardContext
    {
        
        internal HashObject seed;
        
        internal int questId;
        
        internal Boo.Lang.ICallable successFunc;
    }
    
    /// <summary>
    /// Converts a seed value to long through Global.INT64. Counts, ids and thresholds are compared
    /// through it.
    /// </summary>
    private long local_parseInt(object _obj)
    {
        return fortress.Global.INT64(_obj);
    }
    
    /// <summary>
    /// Binds the owning Quests object and one request's context to the method that is handed to the
    /// network layer as the success callback.
    /// </summary>
    [Serializable()]
    internal class RewardCallback
    {
        
        internal Quests owner;
        
        internal Quests.RewardContext context;
        
        public RewardCallback(Quests parent, Quests.RewardContext rewardContext)
        {
            this.owner = parent;
            this.context = rewardContext;
        }
        
        /// <summary>
        /// The order of steps matters. Rewards are applied to the seed first and the quest is
        /// marked done in the seed's quest table. Then the server's seed update is merged, and only
        /// after that is the quest dropped and the unlock scan run again, so the scan sees the new
        /// state.
        /// </summary>
        public void Invoke(HashObject result)
        {
            // A refusal comes here too (no error callback): no reward, the quest stays.
            if (!fortress.Global.ToBool(result["ok"])) return;
            // Applies the quest's rewards to the local seed. Resources and units go to the current
            // city.
            this.owner.giveRewards(this.context.questId);
            int rewardedQuestId = this.context.questId;
            // These two quests consume items: each of the three listed item counts in the seed
            // drops by one, so i1101 = 4 becomes 3. checkObjective reads the same items to decide
            // whether these quests are finished.
            if (rewardedQuestId == 8003)
            {
                this.context.seed["items"]["i1101"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1101"].Value) - 1;
                this.context.seed["items"]["i1102"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1102"].Value) - 1;
                this.context.seed["items"]["i1103"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1103"].Value) - 1;
            }
            else if (rewardedQuestId == 8004)
            {
                this.context.seed["items"]["i1103"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1103"].Value) - 1;
                this.context.seed["items"]["i1104"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1104"].Value) - 1;
                this.context.seed["items"]["i1105"].Value = this.owner.local_parseInt(this.context.seed["items"]["i1105"].Value) - 1;
            }
            
            // If the claimed quest has no entry in the seed's quest table, the table is rebuilt
            // rather than edited. Every existing key is copied with its current value, then the
            // claimed quest is added, and the new object replaces the old one.
            if (this.context.seed["quests"]["q" + this.context.questId] == null)
            {
                HashObject quest = new HashObject();
                System.Collections.DictionaryEntry questEntry;
                
                System.Collections.IEnumerator questIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.context.seed["quests"].Table);
                while (questIterator.MoveNext())
                {
                    questEntry = ((System.Collections.DictionaryEntry)(questIterator.Current));
                    // Existing entries keep their old value. Appending
                    // empty text turns the key into a string for the indexer.
                    quest[questEntry.Key + string.Empty] = this.context.seed["quests"][questEntry.Key + string.Empty];
                    UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
                }
                // The new entry holds "1", which is the value validQuests compares against when it
                // checks prerequisites.
                quest["q" + this.context.questId] = new HashObject("1");
                this.context.seed["quests"] = quest;
            }
            
            // Server-side changes sent in updateSeed are merged after the local edits above.
            if (result["updateSeed"] != null)
            {
                UpdateSeed.instance().update_seed(result["updateSeed"]);
            }
            // Removing the claimed quest and setting the dirty flag makes the next
            // createDisplayInfor rebuild without it. updateQuestData then looks for quests it
            // unlocks.
            // Under the quests' lock: the start's worker thread may still be reading them (initQuestData).
            lock (this.owner)
            {
            if (this.owner.unlockedQuests.ContainsKey(this.context.questId))
            {
                this.owner.unlockedQuests.Remove(this.context.questId);
                this.owner.isUpdateDisplayInfor = true;
            }
            this.owner.updateQuestData();
            }
            // Achievement progress is reported only outside the two excluded store and build
            // settings, and only when the quest has a non-empty achievement id. The progress is
            // always reported as 100 percent.
            if ((fortress.Data.GetPlatform() != fortress.Data.AppStore.GAMECENTER) && (fortress.BuildSetting.ANDROID_PUBLISH_VERSION != "Amazon"))
            {
                fortress.Global.Log("----------enter getReward questId:" + this.context.questId);
                string achID = ((fortress.Data)Datas.instance()).GetArchiveMentId(this.context.questId);
                fortress.Global.Log("----------enter GetArchiveMentId 222222");
                if (!(string.IsNullOrEmpty(achID)))
                {
                    GameCenterHelper.ReportAchievementProgress(achID, 100f, null);
                }
            }
            
            // The caller's callback runs last and gets the server result, after all local state
            // has been updated.
            if (this.context.successFunc != null)
            {
                this.context.successFunc.Call(new object[] {result});
            }
        }
    }
    
    /// <summary>
    /// Builds the reward list from the quest's reward entry, which has four groups under the keys
    /// ap+0 to ap+3: resources, units, items and specials. Each group is walked by index from 0 up
    /// to its number of values, so its keys must run ap+0, ap+1 and so on without gaps. Entries
    /// with a count of zero or less are skipped.
    /// </summary>
    public  virtual  UnityScript.Lang.Array rewards( int questId)
    {
        HashObject qlist = ((fortress.Data)Datas.instance()).questlist();
        HashObject seed = GameMain.instance().getSeed();
        HashObject quest = qlist["q" + questId];
        UnityScript.Lang.Array rewards = new UnityScript.Lang.Array();
        HashObject rewardGroup = quest["reward"][fortress.Global.ap + 0];
        UnityScript.Lang.Array values = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(rewardGroup);
        int index = 0;
        // In the resource group each value is an amount and its index is the resource type. For
        // example, 500 at index 2 gives a resource reward with id 2, count 500 and the name
        // ResourceName.<ap>2.
        for (; index < values.length; index++) 
        {
            if (this.local_parseInt(rewardGroup[fortress.Global.ap + index].Value) > 0)
            {
                Quests.DataReward rew = new Quests.DataReward();
                rew.name = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", fortress.Global.ap, index));
                rew.count = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index]);
                rew.type = "resource";
                rew.id = index;
                rewards.push(rew);
            }
        }
        rewardGroup = quest["reward"][fortress.Global.ap + 1];
        values = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(rewardGroup);
        index = 0;
        // In the unit group each entry is a pair: [ap+0] is the unit id and [ap+1] is the count. A
        // pair is kept only when both values are positive.
        for (; index < values.length; index++) 
        {
            if ((fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0]) > 0) && (fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 1]) > 0))
            {
                Quests.DataReward rew = new Quests.DataReward();
                rew.name = fortress.Data.getArString("unitName.u" + rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0].Value);
                rew.count = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 1]);
                rew.type = "unit";
                rew.id = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0]);
                rewards.push(rew);
            }
        }
        rewardGroup = quest["reward"][fortress.Global.ap + 2];
        values = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(rewardGroup);
        index = 0;
        // The item group uses the same pair layout as units, and its name comes from
        // itemName.i<id>.
        for (; index < values.length; index++) 
        {
            if ((fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0]) > 0) && (fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 1]) > 0))
            {
                Quests.DataReward rew = new Quests.DataReward();
                rew.name = fortress.Data.getArString("itemName.i" + rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0].Value);
                rew.count = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 1]);
                rew.type = "item";
                rew.id = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index][fortress.Global.ap + 0]);
                rewards.push(rew);
            }
        }
        string name = null;
        
        int coutInt = default(int);
        rewardGroup = quest["reward"][fortress.Global.ap + 3];
        values = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(rewardGroup);
        index = 0;
        // In the special group, index 0 is shown as gold, 1 as glory and 2 as level. giveRewards
        // reads the id by the same index.
        for (; index < values.length; index++) 
        {
            coutInt = fortress.Global.INT32(rewardGroup[fortress.Global.ap + index]);
            if (coutInt > 0)
            {
                switch (index)
                {
                case 0:
                {
                    name = fortress.Data.getArString("Common.gold");
                    break;
                }
                
                case 1:
                {
                    name = fortress.Data.getArString("Common.Glory");
                    break;
                }
                
                case 2:
                {
                    name = fortress.Data.getArString("Common.Level");
                    break;
                }
                
                }
                Quests.DataReward rew = new Quests.DataReward();
                rew.name = name;
                rew.count = coutInt;
                rew.type = "special";
                rew.id = index;
                rewards.push(rew);
            }
        }
        return rewards;
    }
    
    /// <summary>
    /// Only sends the claim to the server, and no error callback is passed. Local quest and seed
    /// state change only when RewardCallback.Invoke runs with the answer.
    /// </summary>
    public  virtual  void getReward( int questId,  Boo.Lang.ICallable successFunc)
    {
        Quests.RewardContext context = new Quests.RewardContext();
        context.questId = questId;
        context.successFunc = successFunc;
        int questCityId = 0;
        // The claim names the city where the objective was met, taken from QuestItem.cityId. The
        // current city is used when the quest is not in the table, and a tracked quest that was
        // never met carries cityId 0.
        if ((this.unlockedQuests.Count == 0) || (this.unlockedQuests[context.questId] == null))
        {
            questCityId = GameMain.instance().getCurCityId();
        }
        else
        {
            questCityId = (this.unlockedQuests[context.questId] as Quests.QuestItem).cityId;
        }
        
        int curCityId = GameMain.instance().getCurCityId();
        context.seed = GameMain.instance().getSeed();
        // Request parameters, in order: quest city, current city, quest id.
        UnityScript.Lang.Array reqParams = new UnityScript.Lang.Array();
        reqParams.Add(questCityId);
        reqParams.Add(curCityId);
        reqParams.Add(context.questId);
        Boo.Lang.ICallable requestSuccessCallback = new CompilerGenerated.HashObjectCallable(new Quests.RewardCallback(this, context).Invoke);
        UnityNet.reqQuestRewards(reqParams, requestSuccessCallback, null);
    }
    
    /// <summary>
    /// Applies each entry from rewards(questId) to local state by its type. Resources and units
    /// always go to the current city.
    /// </summary>
    public  virtual  void giveRewards( int questId)
    {
        HashObject seed = GameMain.instance().getSeed();
        int curCityId = GameMain.instance().getCurCityId();
        HashObject qlist = ((fortress.Data)Datas.instance()).questlist();
        // The rewards are rebuilt from the quest list here, not taken from what was shown to the
        // player.
        UnityScript.Lang.Array rewardList = this.rewards(questId);
        Quests.DataReward rew = null;
        {
            int index = 0;
            for (; index < rewardList.length; index++) 
            {
                rew = (rewardList[index] as Quests.DataReward);
                string rewardType = rew.type;
                switch (rewardType)
                {
                case "resource":
                {
                    Resource.instance().addToSeed(rew.id, rew.count, curCityId);
                    break;
                }
                
                case "unit":
                {
                    Barracks.instance().addUnitsToSeed(rew.id, rew.count, curCityId);
                    break;
                }
                
                case "item":
                {
                    int itemId = fortress.Global.INT32(rew.id);
                    MyItems.instance().AddItem(itemId, rew.count);
                    break;
                }
                
                case "special":
                {
                    // Special id 0 adds gems through Payment. Id 1 adds the count to the player's
                    // might in the seed and on the current player, then checks for a level-up. Id
                    // 2 sets the title.
                    switch (rew.id)
                    {
                    case 0:
                    {
                        Payment.instance().AddGems(rew.count);
                        break;
                    }
                    
                    case 1:
                    {
                        // Example: might 12000 with a count of 300 becomes 12300.
                        seed["player"]["might"].Value = fortress.Global.INT32(seed["player"]["might"]) + rew.count;
                        SELSARENPlayer.CurrentPlayer.Might = RuntimeServices.UnboxInt64(seed["player"]["might"].Value);
                        LevelUp.instance().check();
                        break;
                    }
                    
                    case 2:
                    {
                        // The title is replaced by the value from the quest list, not increased by
                        // it.
                        seed["player"]["title"] = qlist["q" + questId]["reward"][fortress.Global.ap + 3][fortress.Global.ap + 2];
                        // The native layer is told about the new role level only when the player's
                        // current title is above 1 and changes.
                        if ((SELSARENPlayer.CurrentPlayer.Title != null) && (SELSARENPlayer.CurrentPlayer.Title > 1) && (SELSARENPlayer.CurrentPlayer.Title != fortress.Global.INT32(seed["player"]["title"])))
                        {
                            NativeCaller.getInstance().SetRoleLevel(fortress.Global.INT32(seed["player"]["title"]), ((fortress.Data)Datas.instance()).tvuid().ToString());
                        }
                        SELSARENPlayer.CurrentPlayer.Title = fortress.Global.INT32(seed["player"]["title"]);
                        break;
                    }
                    
                    }
                    break;
                }
                
                }
            }
        }
        Resource.instance().UpdateRecInfo();
    }
    
    /// <summary>
    /// Incremental scan: quests already in the table are left as they are, and only newly unlocked
    /// quests are added before every quest's objective is checked again. The lock is re-entrant, so
    /// RewardCallback.Invoke can call this while it already holds the same lock.
    /// </summary>
    public  virtual  void updateQuestData()
    {
        lock (this)
        {
        this.validQuests(false);
        this.checkAfterValid();
        }
    }
    
    /// <summary>
    /// Full scan: every eligible quest, including ones already tracked, is replaced by a fresh
    /// QuestItem. This resets its finished state before the check runs again.
    /// </summary>
    public  virtual  void initQuestData()
    {
        lock (this)
        {
        this.validQuests(true);
        this.checkAfterValid();
        }
    }
    
    /// <summary>
    /// Walks the seed's display order and adds a quest when it exists in the quest list, lies
    /// outside ids 11002 to 11200 and is not done in the seed. The player's title must also meet
    /// levelreq and every prerequisite must be met. Quests are never removed here.
    /// </summary>
    public  virtual  void validQuests( bool isInit)
    {
        HashObject qlist = ((fortress.Data)Datas.instance()).questlist();
        HashObject seed = GameMain.instance().getSeed();
        UnityScript.Lang.Array displayOrder = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(seed["questdisplayorder"]);
        UnityScript.Lang.Array recommandOrder = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(seed["questrecommendationorder"]);
        HashObject objQuest = null;
        int questId = default(int);
        UnityScript.Lang.Array prereq = null;
        bool attached = default(bool);
        Quests.QuestItem quest = null;
        int index = 0;
        for (; index < displayOrder.length; index++) 
        {
            questId = fortress.Global.INT32(seed["questdisplayorder"][fortress.Global.ap + index]);
            objQuest = qlist["q" + questId];
            attached = true;
            if (objQuest == null)
            {
                continue;
            }
            
            // Ids 11002 through 11200 are never unlocked by this scan.
            if ((questId > 11001) && (questId <= 11200))
            {
                continue;
            }
            
            if (!(isInit) && (this.unlockedQuests.ContainsKey(questId)))
            {
                continue;
            }
            
            // A quest counts as not done when the seed has no entry for it or when the entry's
            // value converts to false.
            if ((seed["quests"]["q" + questId] == null) || (!(RuntimeServices.ToBool(seed["quests"]["q" + questId].Value))))
            {
                // Example: a levelreq of 5 with a player title of 4 skips the quest.
                if ((!(objQuest["levelreq"] == null)) && (fortress.Global.INT32(seed["player"]["title"]) < fortress.Global.INT32(objQuest["levelreq"])))
                {
                    continue;
                }
                
                // A prerequisite given as null or empty text unlocks the quest at once, unfinished
                // and with cityId 0.
                if ((objQuest["prerequisite"].Value == null) || object.Equals(objQuest["prerequisite"].Value, string.Empty))
                {
                    quest = new Quests.QuestItem();
                    quest.questId = questId;
                    quest.isFinish = false;
                    quest.isCheck = false;
                    quest.cityId = 0;
                    this.unlockedQuests[questId] = quest;
                }
                else
                {
                    // Prerequisites are a comma-separated list of quest ids. Each needs an entry
                    // in the seed's quest table with the value "1", except ids 9999 and 99999,
                    // which only need the entry to exist. Example: "1001,1002" with q1001 = "1"
                    // and no q1002 leaves the quest locked.
                    prereq = (UnityScript.Lang.Array)(System.Array)(objQuest["prerequisite"].Value as string).Split(',');
                    int prereqIndex = 0;
                    for (; prereqIndex < prereq.length; prereqIndex++) 
                    {
                        if (seed["quests"]["q" + prereq[prereqIndex]] == null)
                        {
                            attached = false;
                            break;
                        }
                        
                        if ((seed["quests"]["q" + prereq[prereqIndex]] != null) && !object.Equals(seed["quests"]["q" + prereq[prereqIndex]].Value, "1") && (fortress.Global.INT32(prereq[prereqIndex]) != 9999) && (fortress.Global.INT32(prereq[prereqIndex]) != 99999))
                        {
                            attached = false;
                            break;
                        }
                        
                    }
                    
                    if (attached)
                    {
                        quest = new Quests.QuestItem();
                        quest.questId = questId;
                        quest.isFinish = false;
                        quest.isCheck = false;
                        quest.cityId = 0;
                        this.unlockedQuests[questId] = quest;
                    }
                    
                }
                
            }
        }
        
        // The recommended quest is the first id in the seed's recommendation order that is now
        // unlocked. If none is unlocked, the id stays 0.
        this.unlockedRecommandQuestId = 0;
        index = 0;
        for (; index < recommandOrder.length; index++) 
        {
            questId = fortress.Global.INT32(seed["questrecommendationorder"][fortress.Global.ap + index]);
            // The Hashtable indexer gives null for an id that is not in the table, so locked ids
            // are passed over.
            quest = (this.unlockedQuests[questId] as Quests.QuestItem);
            if (quest != null)
            {
                this.unlockedRecommandQuestId = questId;
                break;
            }
            
        }
    }
    
    /// <summary>
    /// Checks again only the unlocked quests whose objective type, as text, is a key of types with
    /// a true value, and the others keep their state. It then recounts finished quests over all of
    /// them, updates the main screen's quest tip and marks the display lists dirty.
    /// </summary>
    public  virtual  void checkByType( Hashtable types)
    {
        Quests.QuestItem quest = null;
        
        int questId = default(int);
        HashObject city = null;
        
        int cityId = default(int);
        
        bool shouldFinised = default(bool);
        
        string questType = null;
        
        bool orgFinished = default(bool);
        HashObject seed = GameMain.instance().getSeed();
        HashObject cities = seed["cities"];
        int curCityId = GameMain.instance().getCurCityId();
        System.Collections.DictionaryEntry questEntry;
        
        System.Collections.DictionaryEntry cityEntry;
        
        System.Collections.IEnumerator questIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.unlockedQuests);
        while (questIterator.MoveNext())
        {
            questEntry = ((System.Collections.DictionaryEntry)(questIterator.Current));
            quest = (questEntry.Value as Quests.QuestItem);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
            questId = RuntimeServices.UnboxInt32(questEntry.Key);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
            // The objective type is coerced to a string so it matches the string keys used by the
            // checkFor methods; a stored 3 becomes "3".
            object objectiveType = quest.getQuestObjective()[fortress.Global.ap + 0].Value;
            if (!(objectiveType is string)) objectiveType = RuntimeServices.Coerce(objectiveType, typeof(string));
            questType = (string)objectiveType;
            // The values in types are 1, so a listed type tests true, while a missing key gives
            // null, which tests false.
            if (RuntimeServices.ToBool(types[questType]))
            {
                orgFinished = quest.isFinish;
                // The current city is tested first. If the objective is not met there, the other
                // cities are tried in table order and the first city that meets it is recorded.
                shouldFinised = this.checkObjective(quest, curCityId);
                if (shouldFinised)
                {
                    quest.isCheck = true;
                    quest.isFinish = true;
                    quest.cityId = curCityId;
                }
                else
                {
                    System.Collections.IEnumerator cityIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(cities.Table);
                    while (cityIterator.MoveNext())
                    {
                        cityEntry = ((System.Collections.DictionaryEntry)(cityIterator.Current));
                        city = (cityEntry.Value as HashObject);
                        UnityScript.Lang.UnityRuntimeServices.Update(cityIterator, cityEntry);
                        // Each city entry's ap+0 value is its id. The current city is skipped
                        // because it was already tested.
                        cityId = fortress.Global.INT32(city[fortress.Global.ap + 0]);
                        if (cityId == curCityId)
                        {
                            continue;
                        }
                        
                        shouldFinised = this.checkObjective(quest, cityId);
                        if (shouldFinised)
                        {
                            quest.isCheck = true;
                            quest.isFinish = true;
                            quest.cityId = cityId;
                            break;
                        }
                    }
                    
                    // When the objective is not met in any city, the quest is unfinished and tied
                    // to no city.
                    if (!(shouldFinised))
                    {
                        quest.isCheck = true;
                        quest.isFinish = false;
                        quest.cityId = 0;
                    }
                    
                }
                
                // Marks the display lists dirty only when the finished state flipped, for example
                // when a quest that was finished no longer is.
                if (orgFinished != shouldFinised)
                {
                    this.isUpdateDisplayInfor = true;
                }
                
            }
            
        }
        
        this.calCompleteNum();
        MenuMgr.getInstance().MainChrom.setQuestTipForMainchrom(this.numComplete);
        // Set again unconditionally, so every checkByType call forces the next createDisplayInfor
        // to rebuild.
        this.isUpdateDisplayInfor = true;
    }
    
    /// <summary>
    /// Counts the unlocked quests with isFinish set. Five tracked quests with two finished give 2.
    /// </summary>
    private void  calCompleteNum()
    {
        Quests.QuestItem questItem = null;
        int completeCount = 0;
        System.Collections.DictionaryEntry questEntry;
        
        System.Collections.IEnumerator questIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.unlockedQuests);
        while (questIterator.MoveNext())
        {
            questEntry = ((System.Collections.DictionaryEntry)(questIterator.Current));
            questItem = (questEntry.Value as Quests.QuestItem);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
            if (questItem.isFinish)
            {
                completeCount++;
            }
            
        }
        
        this.numComplete = completeCount;
    }
    
    /// <summary>
    /// Registered as a restart function by instance(). Clearing the field makes the next instance()
    /// call build a new object, and the method returns the cleared value, null.
    /// </summary>
    [DuckTypedAttribute()]
    internal static  object resetSingleton()
    {
        Quests newLocal = null;
        return (singleton = ((Quests)(newLocal)));
    }
    
    /// <summary>
    /// Runs the same per-quest check as checkByType, but over every unlocked quest. The dirty flag
    /// is set only when a quest's finished state changes.
    /// </summary>
    private void  checkAfterValid()
    {
        Quests.QuestItem quest = null;
        
        int questId = default(int);
        HashObject city = null;
        
        int cityId = default(int);
        
        bool shouldFinised = default(bool);
        
        bool orgFinished = default(bool);
        HashObject seed = GameMain.instance().getSeed();
        System.Collections.Hashtable cities = seed["cities"].Table;
        int curCityId = GameMain.instance().getCurCityId();
        System.Collections.DictionaryEntry questEntry;
        
        System.Collections.DictionaryEntry cityEntry;
        
        System.Collections.IEnumerator questIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.unlockedQuests);
        while (questIterator.MoveNext())
        {
            questEntry = ((System.Collections.DictionaryEntry)(questIterator.Current));
            quest = (questEntry.Value as Quests.QuestItem);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
            questId = RuntimeServices.UnboxInt32(questEntry.Key);
            UnityScript.Lang.UnityRuntimeServices.Update(questIterator, questEntry);
            orgFinished = quest.isFinish;
            shouldFinised = this.checkObjective(quest, curCityId);
            if (shouldFinised)
            {
                quest.isCheck = true;
                quest.isFinish = true;
                quest.cityId = curCityId;
            }
            else
            {
                System.Collections.IEnumerator cityIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(cities);
                while (cityIterator.MoveNext())
                {
                    cityEntry = ((System.Collections.DictionaryEntry)(cityIterator.Current));
                    city = (cityEntry.Value as HashObject);
                    UnityScript.Lang.UnityRuntimeServices.Update(cityIterator, cityEntry);
                    cityId = fortress.Global.INT32(city[fortress.Global.ap + 0]);
                    if (cityId == curCityId)
                    {
                        continue;
                    }
                    
                    shouldFinised = this.checkObjective(quest, cityId);
                    if (shouldFinised)
                    {
                        quest.isCheck = true;
                        quest.isFinish = true;
                        quest.cityId = cityId;
                        break;
                    }
                }
                
                if (!(shouldFinised))
                {
                    quest.isCheck = true;
                    quest.isFinish = false;
                    quest.cityId = 0;
                }
                
            }
            
            if (orgFinished != shouldFinised)
            {
                this.isUpdateDisplayInfor = true;
            }
            
        }
        
        // The recount and the main screen's tip are updated after every quest has been checked.
        this.calCompleteNum();
        MenuMgr.getInstance().MainChrom.setQuestTipForMainchrom(this.numComplete);
    }
    
    /// <summary>
    /// Covers objective types 3 and 4, which checkObjective counts through Barracks and Walls.
    /// </summary>
    public  virtual  void checkForTroop()
    {
        Quests quests = this;
        Hashtable questTypes = new Hashtable();
        questTypes.Add("3", 1);
        questTypes.Add("4", 1);
        quests.checkByType(questTypes);
    }
    
    /// <summary>
    /// Covers types 1, 5, 6, 9 and 15: building levels, resource counts, the city figures of type 6
    /// and building counts.
    /// </summary>
    public  virtual  void checkForBuilding()
    {
        Quests quests = this;
        Hashtable questTypes = new Hashtable();
        questTypes.Add("1", 1);
        questTypes.Add("5", 1);
        questTypes.Add("6", 1);
        questTypes.Add("9", 1);
        questTypes.Add("15", 1);
        quests.checkByType(questTypes);
    }
    
    /// <summary>
    /// Covers type 7, the wilderness tiles held by the city.
    /// </summary>
    public  virtual  void checkForMarch()
    {
        Quests quests = this;
        Hashtable questTypes = new Hashtable();
        questTypes.Add("7", 1);
        quests.checkByType(questTypes);
    }
    
    /// <summary>
    /// Covers type 2, research levels.
    /// </summary>
    public  virtual  void checkForTechnology()
    {
        Quests quests = this;
        Hashtable questTypes = new Hashtable();
        questTypes.Add("2", 1);
        quests.checkByType(questTypes);
    }
    
    /// <summary>
    /// Covers the type 999 quest-specific tests, plus type 6 again.
    /// </summary>
    public  virtual  void checkForElse()
    {
        Quests quests = this;
        Hashtable questTypes = new Hashtable();
        questTypes.Add("999", 1);
        questTypes.Add("6", 1);
        quests.checkByType(questTypes);
    }
    
    /// <summary>
    /// Reads the objective's type, subtype and required number and decides whether the quest is met
    /// in the given city. Types below 999 compute a count and pass when it reaches the required
    /// number. Type 999 uses a test chosen by quest id, and any type above 999 never passes.
    /// </summary>
    public  virtual  bool checkObjective( Quests.QuestItem questItem, int currentcityid)
    {
        HashObject seed = GameMain.instance().getSeed();
        HashObject objective = questItem.getQuestObjective();
        int questId = questItem.questId;
        // Each value is converted through Global.INT64 and narrowed to int.
        int magicType = (int)(local_parseInt(objective[fortress.Global.ap + 0].Value));
        int actType = (int)(local_parseInt(objective[fortress.Global.ap + 1].Value));
        int reqNum = (int)(local_parseInt(objective[fortress.Global.ap + 2].Value));
        bool passed = false;
        int cnt = 0;
        System.Collections.DictionaryEntry wildEntry;
        
        System.Collections.DictionaryEntry cityEntry;
        
        if (magicType < 999)
        {
            switch (magicType)
            {
            case 1:
            {
                // Gives the highest level of the subtype's building in this city. Research, at
                // type 2, does not depend on the city.
                cnt = Building.instance().getMaxLevelForType(actType, currentcityid);
                break;
            }
            
            case 2:
            {
                cnt = Research.instance().getMaxLevelForType(actType);
                break;
            }
            
            case 3:
            {
                cnt = (int)(Barracks.instance().getUnitCountForType(actType, currentcityid));
                break;
            }
            
            case 4:
            {
                cnt = Walls.instance().getUnitCountByTypeAndCity(actType, currentcityid);
                break;
            }
            
            case 5:
            case 9:
            {
                cnt = (int)(Resource.instance().getCountForType(actType, currentcityid));
                break;
            }
            
            case 6:
            {
                if (actType == 0)
                {
                    // Subtype 0 is tax income: the tax rate percent times the population,
                    // truncated. A rate of 20 and a population of 1,500 give 300.
                    cnt = (int)((Resource.instance().taxRate(currentcityid) * 0.01f) * Resource.instance().populationCount(currentcityid));
                }
                else
                {
                    switch (actType)
                    {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    {
                        // Subtypes 1 to 4 use hourly production, subtype 9 uses the population cap
                        // and any other subtype uses the summed levels of that building type.
                        cnt = Resource.instance().getResourceHourlyProduction(actType, currentcityid);
                        break;
                    }
                    
                    default:
                    {
                        if (actType == 9)
                        {
                            cnt = (int)(Resource.instance().populationCap(currentcityid));
                        }
                        else
                        {
                            cnt = Building.instance().getLevelsSumForType(actType, currentcityid);
                        }
                        
                        break;
                    }
                    
                    }
                    
                }
                
                break;
            }
            
            case 7:
            {
                // Type 7 sets passed directly. Any tile in the city's wilderness list at or above
                // the required level passes, limited to tiles of the subtype unless the subtype is
                // 0. cnt stays 0, so the count test below also passes when the required number is
                // 0 or less.
                HashObject wildList = seed["wilderness"]["city" + currentcityid];
                
                System.Collections.IEnumerator wildIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(wildList.Table);
                while (wildIterator.MoveNext())
                {
                    wildEntry = ((System.Collections.DictionaryEntry)(wildIterator.Current));
                    HashObject wilderness = wildEntry.Value as HashObject;
                    UnityScript.Lang.UnityRuntimeServices.Update(wildIterator, wildEntry);
                    if (actType != 0)
                    {
                        if ((local_parseInt(wilderness["tileType"].Value) == actType) && (local_parseInt(wilderness["tileLevel"].Value) >= reqNum))
                        {
                            passed = true;
                        }
                        
                    }
                    else
                    {
                        if (local_parseInt(wilderness["tileLevel"].Value) >= reqNum)
                        {
                            passed = true;
                        }
                        
                    }
                    
                }
                
                break;
            }
            
            case 15:
            {
                cnt = Building.instance().getCountForType(actType, currentcityid);
                break;
            }
            
            }
            
            // A type not handled above leaves cnt at 0, so it passes only when the required number
            // is 0 or less.
            if (cnt >= reqNum)
            {
                passed = true;
            }
            
        }
        else
        {
            if (magicType == 999)
            {
                // Quests 11002 to 11060 compare the player's xp level with the required number.
                if ((questId >= 11002) && (questId <= 11060))
                {
                    if (local_parseInt(seed["xp"]["lvl"].Value) >= reqNum)
                    {
                        passed = true;
                    }
                    
                }
                else
                {
                    switch (questId)
                    {
                    case 1082:
                    {
                        // Passes when the seed has alliance diplomacy data with a positive
                        // alliance id.
                        if ((!(seed["allianceDiplomacies"] == null)) && (local_parseInt(seed["allianceDiplomacies"]["allianceId"].Value) > 0))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 1502:
                    {
                        UnityScript.Lang.Array cities = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(seed["cities"]);
                        // Passes when the player has at least two cities.
                        if ((cities.length >= 2))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 3500:
                    {
                        // Passes when the artifact inventory holds a positive count under as20110.
                        if ((seed["artifactSets"]["inventory"]["as20110"] != null) && (fortress.Global.INT32(seed["artifactSets"]["inventory"]["as20110"]) > 0))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 7901:
                    {
                        UnityScript.Lang.Array mycities = (UnityScript.Lang.Array)(System.Array)(object[])fortress.Global.GetObjectValues(seed["cities"]);
                        // More than one city passes. Otherwise the quest passes if any wilderness
                        // tile of any city passes Attack's build-city check for its coordinates.
                        if (mycities.length > 1)
                        {
                            passed = true;
                        }
                        else
                        {
                            System.Collections.IEnumerator cityIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(seed["cities"].Table);
                            while (cityIterator.MoveNext())
                            {
                                cityEntry = ((System.Collections.DictionaryEntry)(cityIterator.Current));
                                HashObject city = cityEntry.Value as HashObject;
                                UnityScript.Lang.UnityRuntimeServices.Update(cityIterator, cityEntry);
                                HashObject wildcitylist = seed["wilderness"]["city" + city[fortress.Global.ap + 0].Value];
                                System.Collections.IEnumerator wildIterator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(wildcitylist.Table);
                                while (wildIterator.MoveNext())
                                {
                                    wildEntry = ((System.Collections.DictionaryEntry)(wildIterator.Current));
                                    HashObject wilderness = wildEntry.Value as HashObject;
                                    UnityScript.Lang.UnityRuntimeServices.Update(wildIterator, wildEntry);
                                    if (Attack.instance().wildernessBuildCityCheck(wilderness["xCoord"].Value, wilderness["yCoord"].Value))
                                    {
                                        passed = true;
                                    }
                                    
                                }
                                
                            }
                            
                        }
                        
                        break;
                    }
                    
                    case 8002:
                    {
                        // Passes with at least 5 neighbours or a positive count of item i1202.
                        if ((local_parseInt(seed["num_neighbors"].Value) >= 5) || (local_parseInt(seed["items"]["i1202"].Value) > 0))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 8003:
                    {
                        // Any one threshold is enough: i1101 = 4 alone passes, even with no i1102
                        // or i1103. RewardCallback.Invoke lowers these item counts after the
                        // claim.
                        if ((((local_parseInt(seed["items"]["i1101"].Value) >= 4) || (local_parseInt(seed["items"]["i1102"].Value) >= 2)) || (local_parseInt(seed["items"]["i1103"].Value) >= 1)))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 8004:
                    {
                        // Follows the same pattern for items i1103, i1104 and i1105, with
                        // thresholds 4, 3 and 10.
                        if ((((local_parseInt(seed["items"]["i1103"].Value) >= 4) || (local_parseInt(seed["items"]["i1104"].Value) >= 3)) || (local_parseInt(seed["items"]["i1105"].Value) >= 10)))
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    // This quest never passes here.
                    case 21095:
                    {
                        break;
                    }
                    
                    case 999001:
                    {
                        // Passes when the seed holds a knights entry for the city.
                        if (seed["knights"]["city" + currentcityid] != null)
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 999002:
                    {
                        if (seed["leaders"]["city" + currentcityid] != null)
                        {
                            // Passes when any of the city's four leader slots holds a knight id
                            // above 0.
                            UnityScript.Lang.Array leaderKnightIds = (UnityScript.Lang.Array)(System.Array)new long[] {local_parseInt(seed["leaders"]["city" + currentcityid]["combatKnightId"].Value), local_parseInt(seed["leaders"]["city" + currentcityid]["intelligenceKnightId"].Value), local_parseInt(seed["leaders"]["city" + currentcityid]["politicsKnightId"].Value), local_parseInt(seed["leaders"]["city" + currentcityid]["resourcefulnessKnightId"].Value)};
                            if (_Global.MaxValue(leaderKnightIds) > 0)
                            {
                                passed = true;
                            }
                            
                        }
                        
                        break;
                    }
                    
                    case 999010:
                    {
                        // Passes only at a tax rate of exactly 20.
                        if (Resource.instance().taxRate(currentcityid) == 20)
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 999020:
                    {
                        // Passes when the seed has no entry for item i10020.
                        if (seed["items"]["i10020"] == null)
                        {
                            passed = true;
                        }
                        
                        break;
                    }
                    
                    case 999021:
                    {
                        // Passes once the player's name, read from the players table under
                        // u<tvuid>, no longer starts with the localized Common.NewUser text.
                        object playerName = seed["players"]["u" + ((fortress.Data)Datas.instance()).tvuid()]["n"].Value;
                        if (!(playerName is string)) playerName = RuntimeServices.Coerce(playerName, typeof(string));
                        string name = (string)playerName;
                        fortress.Global.Log(name);
                        fortress.Global.Log(fortress.Data.getArString("Common.NewUser"));
                        passed = !(Util.StartWith(name, fortress.Data.getArString("Common.NewUser")));
                        break;
                    }
                    
                    }
                    
                }
                
            }
            
        }
        
        // passed starts false, so a type 999 quest id without a case above returns false.
        return passed;
    }
}
