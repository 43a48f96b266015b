/*
 * Client-side manager for three PVE campaign kinds: normal, elite and a time-limited "time period"
 * chapter. It keeps the chapter tables built from static data, the player's unlock history from
 * the server, the alliance boss lists, the energy objects and a map from march id to level id.
 * InitByCampaignType or CheckPveData builds a chapter table through InitByData, and SysData then
 * applies server history through updateChapter and updateMapOpenStatus; needSyncData decides
 * whether history is fetched again. Ids nest by integer division: level id / 1000 gives the map
 * id, and map id / 1000 gives the chapter id. Server replies come back through Boo callables built
 * by CallbackAdapter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
/// <summary>
/// Subclass of fortress.pve.PVEManager; instance() gets it by casting the base class's singleton,
/// so the base must have been created as this type.
/// </summary>
[Serializable]
public class PVEManager : fortress.pve.PVEManager
{
    /// <summary>
    /// Position values for a level inside its map; GetLevelPos returns one as computed by
    /// PVEMap.getItemPos.
    /// </summary>
    public enum lItemPos { start, normal, lastSecond, end, Barrier, notfund,allianceboss, none, pre, last, first, preLvlLocked };
    public enum PVECampaignType { Campaign_Chapter = 0, Campaign_Chapter_Elite = 1, Campaign_Chapter_Period = 2 };
    public static class PVEType { public const int Normal = 0; public const int Elite = 1; }
    /// <summary>
    /// isTimePeriodLevel treats any level whose derived chapter id is at or above this value as a
    /// time-period level. Example: level 1001002003 gives map 1001002 and chapter 1001, so the
    /// check is true.
    /// </summary>
    public int MINIMAL_TIME_PERIOD_PVE_CHAPTER_ID = 1001;
    /// <summary>
    /// Both energy objects are created by InitByCampaignType and used on every Update call, so that
    /// method must have run for both NORMAL and a non-NORMAL type before Update is first called.
    /// </summary>
    public PVEEnergy energy_normal;
    public PVEEnergy_Elite energy_elite;
    /// <summary>
    /// Cached server seed, refreshed by syncEnergySeed and CheckPVEEnable. useEnergyitem reads item
    /// counts and energy data from it, so one of those must have run first.
    /// </summary>
    HashObject seed;
    /// <summary>
    /// Server "chapter_maps" object keyed by chapter id string. A chapter that has a key is
    /// unlocked, and its value holds per-map data keyed by map id string, which updateMapOpenStatus
    /// reads.
    /// </summary>
    public HashObject openChapters;
    /// <summary>
    /// Server "chapter_chain" object keyed by chapter id string, with "prev" and "next" chapter ids
    /// that updateChapter copies onto each chapter.
    /// </summary>
    HashObject chapterChain;
    /// <summary>
    /// Lists of alliance-boss level ids, stored as strings of the form map id + "001", one list per
    /// campaign type. TryToIncreaseAllianceBossLevel keeps them free of duplicates, and Update
    /// refreshes each listed level.
    /// </summary>
    UnityScript.Lang.Array allianceBossMapList_Normal;
    UnityScript.Lang.Array allianceBossMapList_Elite;
    /// <summary>
    /// RefreshAllianceBoss splits the server boss data into these three lists: bosses that are
    /// alive, bosses with status 0 (died), and bosses whose alive_time is at or below 0 (fled).
    /// </summary>
    UnityScript.Lang.Array g_AllianceBossList;
    UnityScript.Lang.Array g_FleeBoss;
    UnityScript.Lang.Array g_DiedBoss;
    /// <summary>
    /// Reward entries from the "rewardList" request, refilled by CheckAllianceReward;
    /// getAllainceRewards hands out a copy.
    /// </summary>
    UnityScript.Lang.Array g_allianceRewards;
    /// <summary>
    /// Alliance boss cooldown times per campaign type; RefreshAllianceBoss sets them from the
    /// server, and openBuyCoolDown zeroes one after a reset succeeds.
    /// </summary>
    long g_coolTime_normal;
    long g_coolTime_elite;
    public bool bRewards;
    /// <summary>
    /// Default cooldown-reset prices, shown in the cooldown dialog; SetAllianceBossCoolDownPrice
    /// replaces them per type.
    /// </summary>
    int g_coolDownPrice_normal = 100;
    int g_coolDownPrice_elite = 103;
    public int g_rewardCount;
    /// <summary>
    /// Set to true by Init. InitByCampaignType calls Init only while this is false, so the boss
    /// lists and flags are reset once and not on each campaign init.
    /// </summary>
    public bool g_initOK;
    /// <summary>
    /// captchaTime is the number of Update calls to wait. captchaDuration counts Update calls since
    /// SetCaptchaTime, and CheckCaptchaTime compares the two.
    /// </summary>
    long captchaTime;
    long captchaDuration;
    Hashtable pveChapters_Period;
    /// <summary>
    /// Chapter id to PVEChapter, rebuilt by InitByData. The time-period type reads and writes the
    /// normal table.
    /// </summary>
    Hashtable pveChapters_Normal;
    Hashtable pveChapters_Elite;
    /// <summary>
    /// Chapter ids in display order (groups in group_sort order, ids ascending inside a group);
    /// ordering and allPassed use these arrays.
    /// </summary>
    int[] chapterIds_Normal;
    int[] chapterIds_Elite;
    /// <summary>
    /// Sorted keys of openChapters; updateChapter compares its length with the chapter id count to
    /// set allPassed.
    /// </summary>
    UnityScript.Lang.Array openChapterIds;
    PVEChapter CurChapter;
    /// <summary>
    /// Header of the running time-limited chapter, parsed in SysData from "timeperiod". Update sets
    /// it to null once the time left reaches 0.
    /// </summary>
    PeriodChapterInfo periodChapterInfo;
    //周期pve章节历史和地图状态数据
    PVEChapter periodChapter;
    /// <summary>
    /// March id to level id, kept by addMarchIdforLevel and delMarchIdforLevel.
    /// </summary>
    Hashtable marchIds = new Hashtable();
    //当前的campaign类型
    int currentCampaignType = (int)fortress._CampaignType.NORMAL;
    /// <summary>
    /// True means the next CheckPveData or CheckPveData_Elite fetches history from the server and
    /// runs SysData. Normal and elite share this one flag, so a sync of either type clears it for
    /// both.
    /// </summary>
    bool needSyncData = true;
    HashObject unlockChapters;
    HashObject unlockMaps;
    HashObject unlockLevels;
    /// <summary>
    /// Current chapter, map and level ids, all derived from one level id by dividing by 1000 at
    /// each step.
    /// </summary>
    int curChapterId;
    int curMapId;
    int curLevelId;
    /// <summary>
    /// Set to true by updateChapter once every chapter of the type is open; only Init resets it to
    /// false.
    /// </summary>
    public bool allPassed;
    /// <summary>
    /// Level id that has a running march, read from the server's "m_lid"; 0 means none, and SysData
    /// then falls back to the first chapter.
    /// </summary>
    int marchLevel;

    /// <summary>
    /// Header data for the time-limited chapter. endTime uses the same clock as
    /// GameMain.unixtime(), and titleId and descId pick localized strings.
    /// </summary>
    [Serializable]
    public class PeriodChapterInfo
    {
        public int Id;
        public int endTime;
        public int titleId;
        public int descId;
        /// <summary>
        /// Default icon name, replaced by the server's "icon" value in SysData.
        /// </summary>
        public string icon = "BossAvatar_smaug";

        public virtual string GetName()
        {
            // The key is built by concatenation: titleId 5 gives "PveTimePeriod.Title5".
            return fortress.Data.getArString("PveTimePeriod.Title" + titleId);
        }
        public virtual string GetDesc()
        {
            return fortress.Data.getArString("PveTimePeriod.Desc" + descId);
        }
        public virtual int GetTimeLeft()
        {
            // Remaining seconds, clamped to 0 so that Update's "== 0" test marks the chapter as
            // expired once endTime has passed.
            int ret = (int)(endTime - GameMain.unixtime());

            if (ret < 0) ret = 0;

            return ret;
        }
        public virtual string FormatTimeLeft()
        {
            int seconds = GetTimeLeft();
            // The TimeSpan only checks whether less than one day is left. For 3600 seconds,
            // TotalDays is about 0.04, so the text is wrapped in the color tag.
            TimeSpan left = new TimeSpan(seconds * TimeSpan.TicksPerSecond);
            string ret = fortress.Global.timeFormatStr(seconds);
            // A Unity rich-text color tag, so the label that shows this string must support rich
            // text.
            if (left.TotalDays < 1) ret = string.Format("<color=\"#ffa489\">{0}</color>", ret);

            return ret;
        }

    }

    /// <summary>
    /// Turns C# delegates into Boo ICallable objects so they can be passed to UnityNet, ErrorMgr,
    /// Shop and callers that take callables. Call forwards the raw argument array to the wrapped
    /// body.
    /// </summary>
    private sealed class CallbackAdapter : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> body;

        private CallbackAdapter(Func<object[], object> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            return body(args);
        }

        public static Boo.Lang.ICallable FromAction(Action action)
        {
            return new CallbackAdapter(delegate(object[] args)
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Passes the first argument cast to T. A missing argument or one of another type gives
        /// default(T), so a HashObject handler gets null in that case instead of an exception.
        /// </summary>
        public static Boo.Lang.ICallable FromAction<T>(Action<T> action)
        {
            return new CallbackAdapter(delegate(object[] args)
            {
                object arg = (args != null && args.Length > 0) ? args[0] : null;
                action(arg is T ? (T)arg : default(T));
                return null;
            });
        }
    }

    /// <summary>
    /// Returns null if the base singleton is not an instance of this subclass.
    /// </summary>
    public static PVEManager instance()
    {
        //获取
        return  fortress.pve.PVEManager.Instance() as PVEManager;

    }
    /// <summary>
    /// Starts a new wait: the counter goes back to 0, and CheckCaptchaTime stays true until Update
    /// has run val times.
    /// </summary>
    public virtual void SetCaptchaTime(long val)
    {
        captchaTime = val;
        captchaDuration = 0;
    }
    /// <summary>
    /// Example: after SetCaptchaTime(3) and three Update calls, captchaDuration is 3, so this
    /// resets both values and returns false. It returns true before that.
    /// </summary>
    public virtual bool CheckCaptchaTime()
    {
        if (captchaTime <= captchaDuration)
        {
            captchaTime = 0;
            captchaDuration = 0;
            return false;
        }
        else
        {
            return true;
        }
    }
    public virtual void Update()
    {
        // Counts calls, not seconds, so the wait depends on how often Update is called.
        if (captchaTime > 0)
        {
            captchaDuration++;
        }
        // GetTimeLeft is clamped at 0, so this fires once endTime has passed. The header is
        // cleared right away, so it does not fire again on later calls.
        if (periodChapterInfo != null && periodChapterInfo.GetTimeLeft() == 0) //计划任务已经过期
        {
            // The id is kept before ClearPeriodChapterInfo sets the header to null, because the
            // dialog callbacks below still need it.
            int periodChapterId = periodChapterInfo.Id;
            ClearPeriodChapterInfo();

            Menu campaignMenu = MenuMgr.instance.getMenu("CampaignMenu");
            Menu pveMapMenu = MenuMgr.instance.getMenu("PVEMapMenu");
            bool periodChapterExists = false;
            bool periodChapterSelected = false;
            // SendMenuMessage returns an object, so Boo's EqualityOperator is used to compare it
            // with the int id instead of a reference comparison.
            if (pveMapMenu != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(pveMapMenu.SendMenuMessage("GetCurChapterId", null), periodChapterId))
            {
                periodChapterExists = true;
            }
            else if (campaignMenu != null && MenuMgr.instance.Top() == campaignMenu && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(campaignMenu.SendMenuMessage("GetSelectedIndex", null), 0))
            //当期pve tab选中
            {
                periodChapterSelected = true;
            }

            // If the player is looking at the expired chapter (its map, or the selected first tab
            // of the campaign menu), a dialog is shown and cleanup waits until OK is pressed.
            // Otherwise cleanup runs at once.
            if (periodChapterExists)
            {
                ErrorMgr.instance().PushError("",
                        fortress.Data.getArString("Error.err_3506"),
                         true,
                         fortress.Data.getArString("Common.OK_Button"),
                         CallbackAdapter.FromAction(delegate()
                             {
                                 //返回根菜单，自动隐藏PVE Map
                                 MenuMgr.instance.pop2Menu("MainChrom");
                                 _ClearTimePeriodData(periodChapterId);
                             })
                        );
            }
            else if (periodChapterSelected)
            {
                ErrorMgr.instance().PushError("",
                        fortress.Data.getArString("Error.err_3506"),
                         true,
                         fortress.Data.getArString("Common.OK_Button"),
                         CallbackAdapter.FromAction(delegate()
                             {
                                 campaignMenu.SendMenuMessage("resetCampaignUI", null);
                                 _ClearTimePeriodData(periodChapterId);
                             })
                        );
            }
            else
            {
                _ClearTimePeriodData(periodChapterId);
            }


        }
        // Refreshes every alliance-boss level in both lists; the lists must already exist from
        // InitByCampaignType.
        UpdateLevelsOfAllianceBoss((int)fortress._CampaignType.NORMAL);
        UpdateLevelsOfAllianceBoss((int)fortress._CampaignType.ELITE);
        energy_normal.Update();
        energy_elite.Update();
    }

    /// <summary>
    /// Drops the period chapter and also CurChapter if it is that chapter. SetNeedSync with
    /// TIMEPERIOD marks the normal chapters as needing history, since that type shares the normal
    /// tables, and forces the next CheckPveData to fetch again.
    /// </summary>
    void _ClearTimePeriodData(int periodChapterId)
    {
        if (CurChapter != null && periodChapterId == CurChapter.Id)
        {
            CurChapter = null;
        }

        periodChapter = null;

        SetNeedSync((int)fortress._CampaignType.TIMEPERIOD);
    }


    /// <summary>
    /// Reloads the seed and pushes it into both energy objects, which must already exist.
    /// </summary>
    public virtual void syncEnergySeed()
    {
        seed = GameMain.instance().getSeed();
        energy_normal.SetDataBySeed(seed);
        energy_elite.SetDataBySeed(seed);
    }

    /// <summary>
    /// Resets only the boss lists, flags and current ids; chapter tables and energy are left as
    /// they are.
    /// </summary>
    public override void Init()
    {
        g_initOK = false;
        g_AllianceBossList = new UnityScript.Lang.Array();
        g_FleeBoss = new UnityScript.Lang.Array();
        g_DiedBoss = new UnityScript.Lang.Array();
        g_allianceRewards = new UnityScript.Lang.Array();
        allPassed = false;
        needSyncData = true;
        curChapterId = 0;
        curMapId = 0;
        curLevelId = 0;

        g_initOK = true;
    }
    /// <summary>
    /// Only NORMAL takes the normal path; every other value, TIMEPERIOD included, rebuilds the
    /// elite data. Each call replaces that type's energy object and boss list with new ones.
    /// </summary>
    public virtual void InitByCampaignType(int campaignType)
    {
        Action initNormalPve = delegate()
        {
            allianceBossMapList_Normal = new UnityScript.Lang.Array();
            pveChapters_Normal = new Hashtable();
            energy_normal = new PVEEnergy();
            energy_normal.name = "普通药水";
            HashObject normalData = Datas.instance().GamePveData();
            if (normalData != null)
            {
                InitByData((int)fortress._CampaignType.NORMAL, normalData);
                Debug.Log("InitByData+normalData:" + pveChapters_Normal.Count);
            }
        };
        Action initElitePve = delegate()
        {
            allianceBossMapList_Elite = new UnityScript.Lang.Array();
            pveChapters_Elite = new Hashtable();
            energy_elite = new PVEEnergy_Elite();
            energy_elite.name = "精英药水";
            HashObject eliteData = Datas.instance().GetElitePveData();
            if (eliteData != null)
            {
                InitByData((int)fortress._CampaignType.ELITE, eliteData);
                Debug.Log("InitByData+eliteData:" + pveChapters_Elite.Count);
                Debug.Log("InitByData+chapterIds_Elite:" + chapterIds_Elite.GetHashCode());
            }
        };

        if (!g_initOK)
            Init();
        if (campaignType == (int)fortress._CampaignType.NORMAL)
            initNormalPve();
        else
            initElitePve();
    }
    /// <summary>
    /// Builds the display-ordered chapter id array and the id-to-chapter table for one type.
    /// Example: chapter 1 in group 1, chapter 2 in group 2 and chapter 3 in group 1, with
    /// group_sort a0=2 and a1=1, give the order [2, 1, 3].
    /// </summary>
    object[] InitByData(int campaignType, HashObject data)
    {
        UnityScript.Lang.Array keys = new UnityScript.Lang.Array();
        // Throws when the static data is missing instead of leaving the tables half built.
        if (data == null)
        {
            throw new Exception("Game Pve Data is not ready......");
        }
        int[] chapterIds = null;
        Hashtable pveChapters = null;

        UnityScript.Lang.Array _names = _Global.GetObjectKeys(data["chapters"]);
        UnityScript.Lang.Array _group_sortId = _Global.GetObjectKeys(data["group_sort"]);
        for (int i = 0; i < _group_sortId.length; i++)
        {
            // Reads group ids by the keys "a0", "a1", … up to the number of keys, so the keys must
            // be numbered in a row from a0.
            keys.push(fortress.Global.INT32(data["group_sort"]["a" + i].Value));
        }
        // Keys are strings, so they are sorted as integers; otherwise "10" would come before "9".
        _names.Sort((obja, objb) => fortress.Global.INT32(obja) - fortress.Global.INT32(objb));
        if (pveChapters != null)
            pveChapters.Clear();
        pveChapters = new Hashtable();
        // The array has one slot per chapter. Chapters whose group is not in group_sort are left
        // out and their slots stay 0, which the Contains checks in later lookups skip over. If
        // group_sort lists a group twice, Hashtable.Add throws on the repeated chapter id.
        chapterIds = new int[_names.length];
        int sortid = 0;

        for (int j = 0; j < keys.length; j++)
        {
            for (int i = 0; i < _names.length; ++i)
            {
                int groupId = fortress.Global.INT32(keys[j]);
                int chapterGroup = fortress.Global.INT32(data["chapters"][_names[i] as string]["attributes"]["group"]);
                if (groupId == chapterGroup)
                {
                    PVEChapter chapter = new PVEChapter(data["chapters"][_names[i] as string], campaignType);
                    chapterIds[sortid] = chapter.Id;
                    sortid++;
                    chapter.CampaignType = campaignType;
                    pveChapters.Add(chapter.Id, chapter);
                }
            }
        }


        // The time-period type writes into the normal fields, so a TIMEPERIOD build replaces the
        // normal table.
        if (campaignType == (int)fortress._CampaignType.NORMAL || campaignType == (int)fortress._CampaignType.TIMEPERIOD)
        {
            chapterIds_Normal = chapterIds;
            pveChapters_Normal = pveChapters;
        }
        else if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            chapterIds_Elite = chapterIds;
            pveChapters_Elite = pveChapters;
        }

        return null;

    }
    public virtual void updateChromeState()
    {
    }

    public virtual void SetCampaignType(int campaignType)
    {
        currentCampaignType = campaignType;
    }
    /// <summary>
    /// Elite uses its own background; every other type uses the same default texture.
    /// </summary>
    public virtual Texture2D GetBackgroundTexture(int campaignType)
    {
        Texture2D bkg = null;
        if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            bkg = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE_Elite/pveMarchBg_elite");
        }
        else
        {
            bkg = (Texture2D)TextureMgr.instance().LoadTexture("Textures/pve/Attack_Defeat_2");
        }
        return bkg;
    }
    /// <summary>
    /// Returns null for types other than NORMAL, TIMEPERIOD and ELITE.
    /// </summary>
    Hashtable GetPveChaptersByType(int campaignType)
    {
        Hashtable pveChapters = null;
        if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            pveChapters = pveChapters_Elite;
        }
        else if (campaignType == (int)fortress._CampaignType.NORMAL || campaignType == (int)fortress._CampaignType.TIMEPERIOD)
        {
            pveChapters = pveChapters_Normal;
        }
        return pveChapters;
    }
    public virtual PVEChapter CurrentChapter()
    {
        return CurChapter;
    }

    public virtual PeriodChapterInfo GetPeriodChapterInfo()
    {
        return periodChapterInfo;
    }

    public virtual PeriodChapterInfo ClearPeriodChapterInfo()
    {
        periodChapterInfo = null;

        return null;
    }

    /// <summary>
    /// With a running time-limited chapter, this fetches that chapter's data and builds a fresh
    /// PVEChapter before calling back. Otherwise it calls back at once with CurChapter.
    /// </summary>
    public virtual void RetrieveHighlightChapter(bool isEliteCampaign, Boo.Lang.ICallable callback)
    {
        if (periodChapterInfo != null)
            UnityNet.GetPeriodChapterData(periodChapterInfo.Id, CallbackAdapter.FromAction<HashObject>(delegate(HashObject data)
            {
                PVEChapter ret = InitPeriodChapter(data);
                callback.Call(new object[] { ret });
            }));
        else
            callback.Call(new object[] { CurChapter });
    }

    /// <summary>
    /// Refuses with an error message when the feature is off or the player's level is too low.
    /// Otherwise it makes sure history is synced, then fetches the period chapter and calls back
    /// with it, or with a single null argument when there is none.
    /// </summary>
    public virtual void RetrieveTimePeriodChapter(Boo.Lang.ICallable callback)
    {
        if (!CheckPeriodPVEEnable())
        {
            ErrorMgr.instance().PushError("", fortress.Data.getArString("Pve.FeaturedLocked"));
        }
        else
        {
            // With no header known, a sync is forced so that the history reply, handled by
            // SysData, can supply one.
            if (periodChapterInfo == null) SetNeedSync((int)fortress._CampaignType.TIMEPERIOD);

            CheckPveData(CallbackAdapter.FromAction(delegate()
            {
                if (periodChapterInfo != null)
                    UnityNet.GetPeriodChapterData(periodChapterInfo.Id, CallbackAdapter.FromAction<HashObject>(delegate(HashObject data)
                {
                    // Checked again because Update may clear the header while the request is in
                    // flight; the callback then gets null.
                    if (periodChapterInfo != null)
                    {
                        PVEChapter ret = InitPeriodChapter(data);
                        callback.Call(new object[] { ret });
                    }
                    else
                        callback.Call(new object[1]);
                }));
                else
                    callback.Call(new object[1]);
            }));
        }
    }

    /// <summary>
    /// Builds a new chapter on each call from the reply's "chapterInfo", "mapOpen" and "history"
    /// parts and stores it as periodChapter. updateMapOpenStatus locks and hides everything first,
    /// so history must be applied after it.
    /// </summary>
    PVEChapter InitPeriodChapter(HashObject data)
    {
        HashObject chapterData = data["chapterInfo"];
        HashObject historyData = data["history"];
        HashObject chapterMapOpenData = data["mapOpen"];

        PVEChapter ret = new PVEChapter(chapterData, (int)fortress._CampaignType.TIMEPERIOD);
        ret.isPeriodPVE = true;
        periodChapter = ret;
        updateMapOpenStatus(ret, chapterMapOpenData);

        ret.updatePastMapAndLevels(historyData);

        return ret;
    }

    public virtual PVEChapter PeriodChapter()
    {
        return periodChapter;
    }
    public virtual lItemPos GetLevelPos(PVELevel level)
    {
        PVEMap map = GetMapByID(level.curMapID, level.CampaignType);
        return map.getItemPos(level.Id);
    }

    /// <summary>
    /// The value named mapId is levelId divided by one million, which is the chapter id under the
    /// id scheme, and it is passed as the chapter id. Period chapters show the localized name_key;
    /// other chapters use the level's Name. An unknown level gives an empty string.
    /// </summary>
    public virtual string GetLevelName(long levelId, int campaignType)
    {
        int mapId = (int)(levelId / 1000 / 1000);
        PVELevel level = getLevelbyId(levelId, campaignType);
        string ret;
        if (level != null)
        {
            PVEChapter chapter = GetPveChapter(mapId, campaignType);
            ret = (chapter != null && chapter.isPeriodPVE) ?
                fortress.Data.getArString(level.name_key) : level.Name;
        }
        else
        {
            ret = string.Empty;
        }

        return ret;
    }

    /// <summary>
    /// Looks in the current chapter for the given campaign type, then in its previous chapter. A
    /// map in neither chapter is ignored.
    /// </summary>
    public virtual void UpdateCurMapKey(int keyNum, int mapID)
    {
        PVEChapter chapter = GetPveChapter(curChapterId, currentCampaignType);
        if (chapter != null)
        {
            PVEMap map = chapter.getMapbyId(mapID);
            if (map != null)
            {
                map.curKeys = keyNum;
            }
            else
            {
                // A map id that is not in the current chapter is looked for in the previous
                // chapter, when the current chapter has one in the table.
                chapter = getPreChapter(curChapterId, currentCampaignType);
                map = (chapter != null) ? chapter.getMapbyId(mapID) : null;
                if (map != null)
                {
                    map.curKeys = keyNum;
                }
            }
        }
    }

    /// <summary>
    /// 除了当前打开的
    /// </summary>
    /// <returns></returns>
    public virtual UnityScript.Lang.Array ChapatersExceptCurrent(int campaignType)
    {
        UnityScript.Lang.Array ret = new UnityScript.Lang.Array();
        int[] chapterIds = GetChapterIDsByCampaignType(campaignType);
        for (int i = 0; i < chapterIds.Length; i++)
        {
            int id = chapterIds[i];
            Hashtable pveChapters = GetPveChaptersByType(campaignType);
            if (pveChapters.Contains(id) && curChapterId != id)
            {
                ret.Add(pveChapters[id] as PVEChapter);
            }
        }
        return ret;
    }
    //获取章节数组
    public virtual UnityScript.Lang.Array GetChaptersArray(int campaignType)
    {
        UnityScript.Lang.Array ret = new UnityScript.Lang.Array();
        Hashtable pveChapters = GetPveChaptersByType(campaignType);
        int[] chapterIds = GetChapterIDsByCampaignType(campaignType);
        for (int i = 0; i < chapterIds.Length; i++)
        {
            int id = chapterIds[i];
            if (pveChapters.Contains(id))
            {
                ret.Add(pveChapters[id] as PVEChapter);
            }
        }
        return ret;
    }
    /// <summary>
    /// Returns null for types other than ELITE, NORMAL and TIMEPERIOD, and callers that loop over
    /// the result then fail.
    /// </summary>
    int[] GetChapterIDsByCampaignType(int campaignType)
    {
        int[] chapterIDs = null;
        if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            chapterIDs = chapterIds_Elite;
        }
        else if (campaignType == (int)fortress._CampaignType.NORMAL || campaignType == (int)fortress._CampaignType.TIMEPERIOD)
        {
            chapterIDs = chapterIds_Normal;
        }
        return chapterIDs;
    }

    /// <summary>
    /// First resets every map: locked, all levels invisible, current level reset. It then opens
    /// only the maps that have an entry in chapterData, so a null chapterData leaves the whole
    /// chapter locked.
    /// </summary>
    void updateMapOpenStatus(PVEChapter chapter, HashObject chapterData)
    {
        foreach (PVEMap map in chapter.PveMaps)
        {
            map.Locked = true;
            foreach (DictionaryEntry pair in map.Levels)
            {
                PVELevel level = pair.Value as PVELevel;
                level.showState = PVELevel.renderState.invisible;
            }
            map.resetCurlevel();

            int mapId = map.Id;

            if (chapterData != null && chapterData["" + mapId] != null)
            {
                map.curKeys = fortress.Global.INT32(chapterData["" + mapId]["collected_keys"]);

                // Only the value 1 unlocks the map; any other value keeps it locked.
                bool unlockedMe = fortress.Global.INT32(chapterData["" + mapId]["unlocked_me"].Value) == 1;
                map.Locked = unlockedMe ? false : true;

                // Any nonzero "activated" value shows the key display.
                if (fortress.Global.INT32(chapterData["" + mapId]["activated"]) != 0)
                {
                    map.showKey = true;
                }
                else
                {
                    map.showKey = false;
                }
            }
        }
    }

    /// <summary>
    /// Applies server state to one chapter: it is locked unless openChapters has its id, its maps
    /// come from that entry, and prev/next come from chapterChain. Ids not in the table are
    /// ignored. bCurrent is set here but not cleared.
    /// </summary>
    void updateChapter(int cId, int index, int campaignType)
    {
        Hashtable pveChapters = GetPveChaptersByType(campaignType);
        PVEChapter chapter;
        if (pveChapters.Contains(cId))
        {
            chapter = pveChapters[cId] as PVEChapter;
        }
        else
        {
            return;
        }

        if (openChapters["" + cId] != null)
        {
            chapter.Locked = false;
        }
        else
        {
            chapter.Locked = true;
        }
        updateMapOpenStatus(chapter, openChapters["" + cId]);

        if (chapterChain["" + cId] != null)
        {
            chapter.prevChapterID = fortress.Global.INT32(chapterChain["" + cId]["prev"]);
            chapter.nextChapterID = fortress.Global.INT32(chapterChain["" + cId]["next"]);
        }
        if (curChapterId == cId)
        {
            chapter.bCurrent = true;
        }
        // Example: with 10 chapter ids and 10 keys in openChapters, allPassed becomes true. Only
        // opened keys are counted, not which chapters they are.
        if (openChapterIds.length == GetChapterIDsByCampaignType(campaignType).Length)
        {
            //完全通关
            this.allPassed = true;
        }
    }

    /// <summary>
    /// slice(0) returns a copy, so callers cannot change the stored list.
    /// </summary>
    public virtual UnityScript.Lang.Array getAllainceRewards()
    {
        return g_allianceRewards.slice(0);
    }
    /// <summary>
    /// Keys of the object are map ids that have a live boss. Each one is registered as a boss
    /// level; then every map in every chapter of the type is switched on (with boss type, id and
    /// alive time) or switched off, depending on whether its id is a key.
    /// </summary>
    public virtual void UpdateAllianceBoss(HashObject @object, int campaignType)
    {
        UnityScript.Lang.Array _mapIds = _Global.GetObjectKeys(@object);
        UnityScript.Lang.Array bossList = GetAllianceBossMapListByCampaignType(campaignType);

        foreach (string mId in _mapIds)
        {
            TryToIncreaseAllianceBossLevel(fortress.Global.INT64(mId),campaignType);
        }

        UnityScript.Lang.Array chapArr = GetChaptersArray(campaignType);
        if (chapArr != null) {
			for (int i =0; i < chapArr.length; i++) {
				PVEChapter chapter = chapArr[i] as PVEChapter;
				foreach (PVEMap map in chapter.PveMaps) {
					string mapId = map.Id.ToString ();
					// 找到这个mapID
					if (Boo.Lang.Runtime.RuntimeServices.op_Member (mapId, _mapIds)) {
						int boss_type = fortress.Global.INT32 (@object[mapId] ["boss_type"]);
						long lastTime = fortress.Global.INT64 (@object[mapId] ["alive_time"]);
						int bossTrueId = fortress.Global.INT32 (@object[mapId] ["bossId"]);
						map.ActiveBoss (boss_type, bossTrueId, lastTime, campaignType);
					} else {
						map.DeactiveBoss ();
					}
				}
			}
		}
    }

    /// <summary>
    /// The level id is the map id followed by "001": map 2003 gives "2003001". The id is added only
    /// if the list does not hold it already.
    /// </summary>
    void TryToIncreaseAllianceBossLevel(long mapID,int campaignType)
    {
        string levelID = mapID.ToString() + "001";
        bool allow = true;
        UnityScript.Lang.Array bossList = GetAllianceBossMapListByCampaignType(campaignType);
        if (bossList.length > 0)
        {
            for (int i = 0; i < bossList.length; i++)
            {
                if (bossList[i].ToString() == levelID)
                {
                    allow = false;
                    break;
                }
            }
            if (allow) bossList.push(levelID);
        }
        else
        {
            bossList.push(levelID);
        }
	}
    /// <summary>
    /// The chapter is mapID / 1000. The boss level is registered even when the chapter or map is
    /// missing, but a boss is activated only on a map that exists.
    /// </summary>
    public virtual void ActiveAllianceBoss(long mapID, long bossID, int bossTrueId, long lastTime, int campaignType)
    {
        int chapterId = (int)(mapID / 1000);
        TryToIncreaseAllianceBossLevel(mapID,campaignType);
        PVEChapter chapter = GetPveChapter(chapterId, campaignType);

        if (chapter != null)
        {
            PVEMap map = chapter.getMapbyId((int)mapID);
            if (map != null)
            {
                map.ActiveBoss((int)bossID, bossTrueId, lastTime,campaignType);
            }
        }
    }

    /// <summary>
    /// Example: level 2003005 gives map 2003 and chapter 2. CurChapter is null if the chapter is
    /// not in the table for the type.
    /// </summary>
    public virtual void SetCurChapter(int levelID, int campaignType)
    {
        marchLevel = curLevelId = levelID;
        curMapId = curLevelId / 1000;
        curChapterId = curMapId / 1000;
        currentCampaignType = campaignType;
        CurChapter = GetPveChapter(curChapterId, campaignType);
    }
    /// <summary>
    /// Applies a history reply: it resets CurChapter and the period header, then parses
    /// "timeperiod". It picks the current chapter from m_lid, or from the first id in display order
    /// when m_lid is 0, which needs a non-empty id array. Finally it runs updateChapter on every
    /// chapter and clears needSyncData.
    /// </summary>
    public virtual void SysData(HashObject data, int campaignType)
    {
        CurChapter = null;
        periodChapterInfo = null;
        currentCampaignType = campaignType;
        if (data["timeperiod"] != null)
        {
            HashObject timeperiodInfo = data["timeperiod"];
            Debug.Log("timeperiod is not null");
            periodChapterInfo = new PeriodChapterInfo();
            periodChapterInfo.Id = fortress.Global.INT32(timeperiodInfo["id"].Value);
            periodChapterInfo.endTime = fortress.Global.INT32(timeperiodInfo["endTime"].Value);
            periodChapterInfo.titleId = System.Convert.ToInt32(timeperiodInfo["titleStringId"].Value);
            periodChapterInfo.descId = System.Convert.ToInt32(timeperiodInfo["descStringId"].Value);

            periodChapterInfo.icon = (string)timeperiodInfo["icon"].Value;
        }

        HashObject backEndData = data["data"];
        openChapters = data["chapter_maps"];
        chapterChain = data["chapter_chain"];


        openChapterIds = new UnityScript.Lang.Array();
        openChapterIds = _Global.GetObjectKeys(openChapters);
        // Open chapter ids sorted as integers, the same way as in InitByData.
        openChapterIds.Sort((obja, objb) => fortress.Global.INT32(obja) - fortress.Global.INT32(objb));
        marchLevel = fortress.Global.INT32(backEndData["m_lid"]);
        int[] chapterIDs = GetChapterIDsByCampaignType(campaignType);
        if (marchLevel != 0)
        {
            curLevelId = marchLevel;
            curMapId = curLevelId / 1000;
            curChapterId = curMapId / 1000;
            CurChapter = GetPveChapter(curChapterId,campaignType);
        }
        else
        {
            curChapterId = chapterIDs[0];
            CurChapter = GetPveChapter(curChapterId, campaignType);
        }

        /**
	     * Activate the PVE levels
	     */

        for (int j = 0; j < chapterIDs.Length; j++)
        {
            int id = fortress.Global.INT32(chapterIDs[j]);
            updateChapter(id, j,campaignType);
        }
        needSyncData = false;
    }
    /// <summary>
    /// Packs boss data into a HashObject with fixed keys for a PVE level. bossInfo is dereferenced,
    /// so it must not be null.
    /// </summary>
    public virtual HashObject CreateAllianceBossDataForPVELevel(long id, int mapID, int boss_type, int level, long alive_time, long hp, int x, int y, int round, int campaignType, BossInfo bossInfo)
    {

        Hashtable bossData = new Hashtable();
        bossData.Add("id", id);
        bossData.Add("mapID", mapID);
        bossData.Add("bossID", boss_type);
        bossData.Add("kicon", bossInfo.icon);
        bossData.Add("headInMap", bossInfo.headIcon);
        bossData.Add("npc_might", bossInfo.damage);//破坏值
        bossData.Add("icon", "PVE_Barriers6");
        bossData.Add("type", "allianceboss");
        bossData.Add("klv", level);
        bossData.Add("unit", bossInfo.unitID);
        bossData.Add("unitNum", bossInfo.unitNum);
        bossData.Add("narrative", null);
        bossData.Add("bestRewards", bossInfo.goodRewards);
        bossData.Add("badRewards", bossInfo.badRewards);
        bossData.Add("lastTime", alive_time);
        bossData.Add("bossName", bossInfo.name);
        bossData.Add("hp", hp);
        bossData.Add("x", x);
        bossData.Add("y", y);
        bossData.Add("round", round);
        bossData.Add("campaignType", campaignType);
        return new HashObject(bossData);
    }

    /// <summary>
    /// Gives -1 for any type other than NORMAL and ELITE, TIMEPERIOD included.
    /// </summary>
    public virtual long GetAllianceBossCoolDownTime(int campaignType)
    {
        long res = -1;
        if (campaignType == (int)fortress._CampaignType.NORMAL)
        {
            res = g_coolTime_normal;
        }
        else if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            res = g_coolTime_elite;
        }
        return res;
    }
    public virtual void SetAllianceBossCoolDownTime(int campaignType, long time)
    {
        if (campaignType == (int)fortress._CampaignType.NORMAL)
        {
            g_coolTime_normal = time;
        }
        else if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            g_coolTime_elite = time;
        }
    }
    public virtual int GetAllianceBossCoolDownPrice(int campaignType)
    {
        int res = -1;
        if (campaignType == (int)fortress._CampaignType.NORMAL)
        {
            res = g_coolDownPrice_normal;
        }
        else if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            res = g_coolDownPrice_elite;
        }
        return res;
    }
    public virtual void SetAllianceBossCoolDownPrice(int campaignType, int price)
    {
        if (campaignType == (int)fortress._CampaignType.NORMAL)
        {
            g_coolDownPrice_normal = price;
        }
        else if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            g_coolDownPrice_elite = price;
        }
    }
    /// <summary>
    /// Any type other than NORMAL gets the elite list.
    /// </summary>
    UnityScript.Lang.Array GetAllianceBossMapListByCampaignType(int campaignType)
    {
        if (campaignType == (int)fortress._CampaignType.NORMAL) return allianceBossMapList_Normal;
        return allianceBossMapList_Elite;
    }
    /// <summary>
    /// Each stored string is parsed back to a long level id; entries whose level cannot be found
    /// are skipped.
    /// </summary>
    void UpdateLevelsOfAllianceBoss(int campaignType)
    {
        UnityScript.Lang.Array bossList = GetAllianceBossMapListByCampaignType(campaignType);
        if (bossList.length > 0)
        {
            for (int i = 0; i < bossList.length; i++)
            {
                string bossBattleLevelID = fortress.Global.GetString(bossList[i]);
                PVELevel lev = getLevelbyId(fortress.Global.INT64(bossBattleLevelID),campaignType);
                if (lev != null) lev.Update();
            }
        }
	}
    public virtual UnityScript.Lang.Array getAllianceBoss()
    {
        // The died and fled lists are appended to a copy of the stored list. The caller receives
        // that copy.
        return g_AllianceBossList.concat(g_DiedBoss).concat(g_FleeBoss);
    }
    /// <summary>
    /// Matches on mapId only, whatever the campaign type. With no match it returns a new empty
    /// HashObject, not null.
    /// </summary>
    public virtual HashObject getCurAllianceBoss(long mapID)
    {
        int i = 0;
        HashObject matchedBoss = new HashObject();
        for (i = 0; i < g_AllianceBossList.length; i++)
        {
            HashObject boss = g_AllianceBossList[i] as HashObject;
            if (fortress.Global.INT64(boss["mapId"]) == mapID)
            {
                matchedBoss = boss;
                break;
            }
        }
        return matchedBoss;
    }
    /// <summary>
    /// Moves the first boss that matches both map and type to the front of the active list and sets
    /// its "selected" flag to 1. It returns the combined active, died and fled list; other bosses'
    /// flags are left alone.
    /// </summary>
    public virtual UnityScript.Lang.Array getActiveAllianceBoss(long mapID, int campaignType)
    {
        int i = 0;
        HashObject curBoss = null;
        for (i = 0; i < g_AllianceBossList.length; i++)
        {
            HashObject boss = g_AllianceBossList[i] as HashObject;
            if (fortress.Global.INT64(boss["mapId"]) == mapID && fortress.Global.INT32(boss["type"].Value) == campaignType)
            {
                curBoss = boss;
                curBoss["selected"].Value = 1;
                g_AllianceBossList.RemoveAt(i);
                break;
            }
        }
        if (curBoss != null) g_AllianceBossList.unshift(curBoss);
        return getAllianceBoss();
    }
    /// <summary>
    /// Rebuilds all three boss lists from a "bossList" reply. The normal cooldown is read from the
    /// reply every time, but the elite cooldown is changed only when "activeAtkEliteTime" is
    /// present.
    /// </summary>
    public virtual void RefreshAllianceBoss(HashObject data)
    {
        if (g_AllianceBossList.length > 0) g_AllianceBossList.Clear();
        g_DiedBoss.Clear();
        g_FleeBoss.Clear();
        g_coolTime_normal = fortress.Global.INT64(data["activeAtkTime"]);
        g_rewardCount = fortress.Global.INT32(data["rewardCount"]);
        Action<HashObject, int> process = (bosses, campaignType) =>
        {
            UnityScript.Lang.Array _mapIds = _Global.GetObjectKeys(bosses);
            for (int i = 0; i < _mapIds.length; i++)
            {
                HashObject curBoss = bosses[_mapIds[i] as string];
                // Order of checks: status 0 counts as died before alive_time is looked at, so a
                // dead boss with time left still goes to the died list.
                if (fortress.Global.INT32(curBoss["status"]) == 0)//死亡
                {
                    g_DiedBoss.Add(curBoss);
                }
                else if (0 >= fortress.Global.INT64(curBoss["alive_time"])) //逃跑
                {
                    g_FleeBoss.Add(curBoss);
                }
                else
                {
                    g_AllianceBossList.Add(curBoss);
                    long mapID = fortress.Global.INT64(curBoss["mapId"].Value);
                    long bossID = fortress.Global.INT64(curBoss["boss_type"].Value);
                    int bossTrueID = fortress.Global.INT32(curBoss["id"].Value);
                    long lastTime = fortress.Global.INT64(curBoss["alive_time"].Value);
                    // Living bosses are also activated on their maps and registered as boss levels
                    // for their campaign type.
                    instance().ActiveAllianceBoss(mapID, bossID, bossTrueID, lastTime, campaignType);
                }
            }
        };

        if (data["data"] != null) process(data["data"],(int)fortress._CampaignType.NORMAL);

        if (data["elitedata"] != null) process(data["elitedata"],(int)fortress._CampaignType.ELITE);

        if (data["activeAtkEliteTime"] != null) g_coolTime_elite = fortress.Global.INT64(data["activeAtkEliteTime"]);   
    }
    /// <summary>
    /// Requests "rewardList", then clears and refills the local reward list from "data" and, if
    /// present, "elitedata". It calls the callback without a null check, so callbak must be set.
    /// </summary>
    public virtual void CheckAllianceReward(Boo.Lang.ICallable callbak)
    {
        Debug.Log("..+CheckAllianceReward " + bRewards);
        Boo.Lang.ICallable func = CallbackAdapter.FromAction<object>(delegate(object result)
        {
            if (g_allianceRewards.length > 0) g_allianceRewards.Clear();
            bRewards = false;
            HashObject reply = result as HashObject;

            // bRewards is false before the refill and becomes true at the first entry, so it tells
            // whether either part had any reward.
            Action<HashObject> refillAllianceReward = delegate(HashObject rewards)
            {
                UnityScript.Lang.Array _names = _Global.GetObjectKeys(rewards);

                for (int i = 0; i < _names.length; i++)
                {
                    g_allianceRewards.Add(rewards[_names[i] as string]);
                    bRewards = true;
                }

                Debug.Log("..+CheckAllianceReward.n: " + bRewards);
            };

            refillAllianceReward(reply["data"] as HashObject);
            if (reply["elitedata"] != null)
                refillAllianceReward(reply["elitedata"] as HashObject);

            callbak.Call(new object[0]);
        });
        UnityNet.GetAllianceBoss(func, "rewardList");
	}
    /// <summary>
    /// Requests "claimReward" and adds each returned item to the inventory. Example: {"7": 3} calls
    /// AddItem(7, 3). The local reward list is cleared; bRewards is left unchanged.
    /// </summary>
    public virtual void GetAllianceReward(Boo.Lang.ICallable callback)
    {
        Boo.Lang.ICallable func = CallbackAdapter.FromAction<object>(delegate(object result)
        {
            //获取服务端奖励,重置本地奖励数组
            if (g_allianceRewards.length > 0) g_allianceRewards.Clear();
            HashObject reply = result as HashObject;

            Action<HashObject> addRewards = delegate(HashObject rewards)
            {
                UnityScript.Lang.Array _names = _Global.GetObjectKeys(rewards);
                if (_names.length > 0)
                {
                    for (int i = 0; i < _names.length; i++)
                    {
                        // The key is parsed to a number and then turned back into a string to read
                        // the count.
                        long _name = fortress.Global.INT32(_names[i]);
                        int _value = fortress.Global.INT32(rewards[_name + ""]);
                        MyItems.instance().AddItem((int)_name, (int)_value);
                    }
                }
            };

            addRewards(reply["data"] as HashObject);

            if (reply["elitedata"] != null)
            {
                addRewards(reply["elitedata"] as HashObject);
            }

            callback.Call(new object[0]);


        });
        UnityNet.GetAllianceBoss(func, "claimReward");
    }

    /// <summary>
    /// Requests "bossList", rebuilds the lists with RefreshAllianceBoss, then calls the callback if
    /// there is one.
    /// </summary>
    public virtual void CheckAllianceBoss(Boo.Lang.ICallable callbak)
    {
        Boo.Lang.ICallable func = CallbackAdapter.FromAction<object>(delegate(object result)
        {
            RefreshAllianceBoss(result as HashObject);
            if (callbak != null) callbak.Call(new object[0]);
        });
        UnityNet.GetAllianceBoss(func, "bossList");
    }
    /// <summary>
    /// Sets the shared sync flag and clears hasSyncHistory on each chapter of the type; TIMEPERIOD
    /// affects the normal chapters.
    /// </summary>
    public virtual void SetNeedSync(int campaignType)
    {
        needSyncData = true;
        int[] ids = GetChapterIDsByCampaignType(campaignType);
        Hashtable pveChapters = GetPveChaptersByType(campaignType);
        for (int i = 0; i < ids.Length; i++)
        {
            int id = ids[i];
            PVEChapter chapter = pveChapters[id] as PVEChapter;
            if (chapter != null)
            {
                chapter.hasSyncHistory = false;
            }
        }
    }

    /// <summary>
    /// InitByData runs on every call, before the sync check, so the normal table is replaced with
    /// fresh chapter objects each time; SysData is what puts unlock state on them. The history
    /// request is sent only while needSyncData is true.
    /// </summary>
    public virtual void CheckPveData(Boo.Lang.ICallable callback)
    {
        HashObject pveData = Datas.instance().GamePveData();
        InitByData((int)fortress._CampaignType.NORMAL, pveData);

        if (needSyncData)
        {
            Boo.Lang.ICallable func = CallbackAdapter.FromAction<object>(delegate(object result)
            {
                SysData(result as HashObject, (int)fortress._CampaignType.NORMAL);
                callback.Call(new object[0]);
            });

            UnityNet.GetPVEHistory(func);
        }
        else
        {
            callback.Call(new object[0]);
        }
    }
    /// <summary>
    /// Elite counterpart of CheckPveData: it rebuilds the elite table and, when a sync is due,
    /// fetches elite history and applies it with the ELITE type.
    /// </summary>
    public virtual void CheckPveData_Elite(Boo.Lang.ICallable callback)
    {
        HashObject pveData = Datas.instance().GetElitePveData();
        InitByData((int)fortress._CampaignType.ELITE, pveData);
        if (needSyncData)
        {
            Boo.Lang.ICallable func = CallbackAdapter.FromAction<object>(delegate(object result)
            {
                SysData(result as HashObject, (int)fortress._CampaignType.ELITE);
                callback.Call(new object[0]);
            });

            UnityNet.GetPVEHistory_Elite(func);
        }
        else
        {
            callback.Call(new object[0]);
        }
    }

    /// <summary>
    /// Returns null when the previous id is not in the table, for example 0 for the first chapter.
    /// The chapter cid itself must exist, because its prevChapterID is read without a null check.
    /// </summary>
    public virtual PVEChapter getPreChapter(int cid, int campaignType)
    {
        var chapter = GetPveChapter(cid, campaignType);
        var prevChapterId = chapter.prevChapterID;
        Hashtable pveChapters = GetPveChaptersByType(campaignType);
        if (!pveChapters.Contains(prevChapterId))
        {
            return null;
        }

        return GetPveChapter(prevChapterId, campaignType);
    }
    /// <summary>
    /// The chapter is mapID / 1000, and it must exist because getMapbyId is called on it directly.
    /// </summary>
    public virtual PVEMap GetMapByID(long mapID, int campaignType)
    {
        int chapterId = (int)(mapID / 1000);
        PVEChapter chapter = GetPveChapter(chapterId, campaignType);

        return chapter.getMapbyId((int)mapID);
    }
    /// <summary>
    /// The period chapter wins whenever the type is TIMEPERIOD or its id equals chapterId, whatever
    /// the type. Example: with periodChapter id 1005, GetPveChapter(1005, NORMAL) returns
    /// periodChapter. For TIMEPERIOD this is null until InitPeriodChapter runs.
    /// </summary>
    public virtual PVEChapter GetPveChapter(int chapterId, int campaignType)
    {
        PVEChapter ch;
        if (campaignType == (int)fortress._CampaignType.TIMEPERIOD || (periodChapter != null && periodChapter.Id == chapterId))
        {
            //不能缓存时限PVE的data，因为这样会引用php上个时间点的data
            ch = periodChapter;
        }
        else 
        {
            Hashtable pveChapters = null;
            if (campaignType == (int)fortress._CampaignType.TIMEPERIOD)
            {
                pveChapters = pveChapters_Period;
            }
            else if (campaignType == (int)fortress._CampaignType.ELITE)
            {
                pveChapters = pveChapters_Elite;
            }
            else
            {
                pveChapters = pveChapters_Normal;
            }

            // Ids not in the table give null instead of throwing.
            ch = (!pveChapters.Contains(chapterId)) ? null : pveChapters[chapterId] as PVEChapter;
        }

        return ch;
    }

    /// <summary>
    /// Gives -1 for march types other than PVE_NORMAL and PVE_ELITE.
    /// </summary>
    public virtual int GetCampaignTypeByMarch(int martchType)
    {
        int campaignType = -1;
        if (martchType == (int)fortress._MarchType.PVE_NORMAL)
        {
            campaignType = (int)fortress._CampaignType.NORMAL;
        }
        else if (martchType == (int)fortress._MarchType.PVE_ELITE)
        {
            campaignType = (int)fortress._CampaignType.ELITE;
        }

        return campaignType;
    }

    /// <summary>
    /// Example: level 3002001 gives map 3002 and chapter 3.
    /// </summary>
    public virtual PVEChapter getChapterByLevelId(int levelId, int campaignType)
    {
        int mapId = levelId / 1000;
        int cId = mapId / 1000;
        return GetPveChapter(cId, campaignType);
    }
    public virtual PVEChapter getChapterByMapId(int mapId, int campaignType)
    {
        int cId = mapId / 1000;
        return GetPveChapter(cId, campaignType);
    }


    /// <summary>
    /// The check uses only the id range and does not look at any chapter table.
    /// </summary>
    public virtual bool isTimePeriodLevel(long levelId)
    {
        int mId = (int)(levelId / 1000);
        int cId = mId / 1000;
        return cId >= MINIMAL_TIME_PERIOD_PVE_CHAPTER_ID;
	}

    /// <summary>
    /// Returns null if the chapter or the map is missing, and otherwise whatever map.getLevelByid
    /// returns.
    /// </summary>
    public virtual PVELevel getLevelbyId(long levelId, int campaignType)
    {
        int mapId = (int)(levelId / 1000);
        int cId = mapId / 1000;
        PVEChapter chapter = GetPveChapter(cId, campaignType);
        if (chapter != null)
        {
            PVEMap map = chapter.getMapbyId(mapId);
            return (map == null) ? null : map.getLevelByid(levelId);
        }
        return null;
    }


    /// <summary>
    /// Marks the map for its first-show state, makes it the chapter's current map and asks an open
    /// map menu to redraw later. The chapter must exist.
    /// </summary>
    public virtual void Unlock(HashObject result, PVEMap curMap)
    {
        curMap.set2FirstShow();
        PVEChapter chapter = GetPveChapter(curMap.curChapterId, curMap.CampaignType);
        chapter.setCurrentMap(curMap.Id);

        Menu pveMapMenu = MenuMgr.instance.getMenu("PVEMapMenu");
        if (pveMapMenu != null)
        {
            pveMapMenu.SendMenuMessage("refreshPVEMapViewLater", null);
        }
    }

    /// <summary>
    /// Gives 0 when the chapter or the map is missing; otherwise the order comes from the chapter.
    /// </summary>
    public virtual int GetMapOrder(PVEMap curMap)
    {
        PVEChapter chapter = GetPveChapter(curMap.curChapterId, curMap.CampaignType);
        return (chapter == null || chapter.getMapbyId(curMap.Id) == null) ?
             0 : chapter.getMapOrderById(curMap.Id);
    }

    /// <summary>
    /// 当前map是上一个map的寄宿关卡，此时应显示上一个关卡奖励
    /// </summary>
    /// <param name="curMap"></param>
    /// <returns></returns>
    public virtual bool NeedShowRewardPage(PVEMap curMap)
    {
        PVEChapter chapter = GetPveChapter(curMap.curChapterId, curMap.CampaignType);
        PVEMap prevMap = chapter.getPreMapbyId(curMap.Id);
        return (prevMap != null && prevMap.periodRewardItemId > 0 && curMap.Locked);
    }

    /// <summary>
    /// Position in display order counting from 1, or 0 when the chapter is not in the table.
    /// Example: with order [2, 1, 3], chapter 1 gives 2.
    /// </summary>
    public virtual int getOrderById(int cid, int campaignType)
    {
        Hashtable pveChapters = GetPveChaptersByType(campaignType);

        return (!pveChapters.Contains(cid)) ? 0 :
            System.Array.IndexOf(GetChapterIDsByCampaignType(campaignType), cid) + 1;
    }
    /// <summary>
    /// Null when the chapter is missing or its next id is not a known chapter.
    /// </summary>
    public virtual PVEChapter getNextChapter(int cid, int campaignType)
    {
        PVEChapter chapter = GetPveChapter(cid, campaignType);
        int nextCid = (chapter == null) ? 0 : chapter.nextChapterID;
        return (chapter == null) ? null :
             GetPveChapter(nextCid, campaignType);
    }

    public virtual bool IsFinalMap(int chapterId, int mapID, int campaignType)
    {
        PVEChapter chapter = GetPveChapter(chapterId, campaignType);
        return chapter.isFinalMap(mapID);
    }
    /// <summary>
    /// Unlocks the next chapter, puts it in its initial state, makes it current and tells an open
    /// Mission menu. curMapId and curLevelId are left unchanged.
    /// </summary>
    public virtual void activeNextChapter(int chapterID, int campaignType)
    {
        var chapter = instance().GetPveChapter(chapterID, campaignType);
        if (chapter == null) return;
        var nextChapter = instance().GetPveChapter(chapter.nextChapterID, campaignType);
        if (nextChapter == null) return;
        var nextChapterId = chapter.nextChapterID;

        CurChapter = nextChapter;
        CurChapter.Locked = false;
        CurChapter.setInitState();

        curChapterId = nextChapterId;

        Menu menu = MenuMgr.instance.getMenu("Mission");
        if (menu != null)
        {
            menu.SendMenuMessage("updateCurChapter", null);
        }
    }

    /// <summary>
    /// The first level recorded for a march id is kept; later calls with the same march id are
    /// ignored.
    /// </summary>
    public virtual void addMarchIdforLevel(long levelId, int marchId)
    {
        if (!marchIds.Contains(marchId))
            marchIds.Add(marchId, levelId);
    }
    /// <summary>
    /// Removes at most one entry per call: the last march in Hashtable enumeration order that
    /// points at the level. With no match, the key tried is 0.
    /// </summary>
    public virtual void delMarchIdforLevel(long levelId)
    {
        int realMarchId = default(int);
        //可能匹配多个march， 要注意处理方式 
        foreach (DictionaryEntry pair in marchIds)
        {
            long _levelId = Convert.ToInt64(pair.Value);
            if (_levelId == levelId)
            {
                realMarchId = Convert.ToInt32(pair.Key);
            }
        }

        if (marchIds.Contains(realMarchId))
            marchIds.Remove(realMarchId);
    }

    /// <summary>
    /// Gives 0 for an unknown march id.
    /// </summary>
    public virtual long getLevelIdByMarchid(int marchId)
    {
        return (!marchIds.Contains(marchId)) ? 0 : Convert.ToInt64(marchIds[marchId]);
    }


    /// <summary>
    /// For the first map of a chapter, the previous map is the final map of the previous chapter.
    /// Otherwise it is the map before it in the same chapter. The result is null when a chapter is
    /// missing.
    /// </summary>
    public virtual PVEMap getPreMap(int mid, int campaignType)
    {
        int chapterId = mid / 1000;

        PVEChapter chapter = GetPveChapter(chapterId, campaignType);
        PVEMap ret = null;
        if (chapter != null)
        {
            if (chapter.isFirstMap(mid))
            {
                PVEChapter pchapter = getPreChapter(chapterId, campaignType);
                if (pchapter != null)
                    ret = pchapter.getFinalMap();
            }
            else
                ret = chapter.getPreMapbyId(mid);
        }

        return ret;
    }

    //energy begin
    public virtual void addEnergy(PVEEnergy energy)
    {
        energy.addEnergy();
    }

    public virtual void minusEnergy(PVEEnergy energy)
    {
        energy.minusEnergy();
    }

    public virtual bool isEnergyLimited(PVEEnergy energy)
    {
        return energy.isEnergyLimited();
    }

    public virtual long getEnergyTimeRemaining(PVEEnergy energy)
    {
        return energy.getEnergyTimeRemaining();
    }

    /// <summary>
    /// The time-period type uses the normal energy; types other than ELITE, NORMAL and TIMEPERIOD
    /// get null.
    /// </summary>
    public virtual PVEEnergy GetCurEnergy(int campaignType)
    {
        PVEEnergy energy = null;
        if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            energy = energy_elite;
        }
        else if (campaignType == (int)fortress._CampaignType.NORMAL || campaignType == (int)fortress._CampaignType.TIMEPERIOD)
        {
            energy = energy_normal;
        }
        return energy;
    }

    //普通 精英
    public virtual void useEnergyitem(int campaignType, int iid, Boo.Lang.ICallable okCallback)
    {
        PVEEnergy energy = GetCurEnergy(campaignType);
        //检查以后，确实购买
        UnityScript.Lang.Array arr = new UnityScript.Lang.Array();
        arr.Add(iid);
        HashObject itemDatalist = Datas.instance().itemlist();
        int value = 0;
        if (seed["items"]["i" + iid] == null)
        {
            value = fortress.Global.INT32(itemDatalist["i" + iid]["price"].Value);
        }
        else if ("0".Equals(seed["items"]["i" + iid].Value))
        {
            value = fortress.Global.INT32(itemDatalist["i" + iid]["price"].Value);
        }
        //有物品 使用物品价格
        arr.Add(value);
        // Seed key for the energy data to update, chosen by campaign type.
        string energyDataKey = (campaignType == (int)fortress._CampaignType.ELITE) ? "elite_energy_data" : "energy_data";
        Boo.Lang.ICallable func = CallbackAdapter.FromAction<HashObject>(delegate(HashObject result)
        {
            // The seed is checked again when the reply arrives, to decide whether an owned item
            // was used.
            if (seed["items"]["i" + iid] != null && fortress.Global.INT32(seed["items"]["i" + iid]) > 0
                )
                MyItems.instance().subtractItem(iid);

            energy.RefreshData(result);


            // Written back into the seed so other readers of the seed see the new energy and daily
            // use count without another seed update.
            seed[energyDataKey]["energy"].Value = (fortress.Global.INT32(result["energy"]));
            seed[energyDataKey]["today_item_common_use_times"].Value = fortress.Global.INT32(result["today_item_common_use_times"]);

            if (value != 0)
            {
                // The flag passed to SubtractGems is true when "isWorldGem" is missing or false.
                bool wg = result["isWorldGem"] == null || object.Equals(result["isWorldGem"].Value, false);
                Payment.instance().SubtractGems(value, wg);
            }

            if (okCallback != null)
                okCallback.Call(new object[0]);
        });

        if (campaignType == (int)fortress._CampaignType.ELITE)
        {
            UnityNet.reqAddElitePVEEnergy(arr, func, null);
        }
        else
        {
            UnityNet.reqAddPVEEnergy(arr, func, null);
        }
    }

    /// <summary>
    /// Uses or buys the item, then shows a refill toast once the server replies.
    /// </summary>
    void useItem(int campaignType, int itemId)
    {
        useEnergyitem(campaignType, itemId, CallbackAdapter.FromAction(delegate()
           {
               string msg = fortress.Data.getArString("ToastMsg.StaminaRefilled");
               MenuMgr.instance.PushMessage(msg);
           }));
    }

    /// <summary>
    /// Sets up the shared EventDoneDialog for a cooldown reset and returns the parameter table the
    /// dialog is opened with. Pressing OK sends "resetCD" for NORMAL and "eliteResetCD" for any
    /// other type. Then it closes the menu, zeroes the local cooldown, refreshes CampaignMenu,
    /// shows a toast and asks for a seed update.
    /// </summary>
    public virtual System.Object openBuyCoolDown(int campaignType)
    {
        float originTopPos = 82.8f;
        float middleMsgTopPos = 90;
        string btnTxt = null;
        Boo.Lang.ICallable myOkcallback = null;
        Hashtable param = null;
        EventDoneDialog edd = MenuMgr.instance.getEventDoneDialog();

        myOkcallback = CallbackAdapter.FromAction<object>(delegate(object param2)
        {
            UnityNet.GetAllianceBoss(CallbackAdapter.FromAction<object>((obj) =>
                 {
                     MenuMgr.instance.PopMenu("");
                     SetAllianceBossCoolDownTime(campaignType, 0);
                     Menu tm = MenuMgr.instance.getMenu("CampaignMenu") as Menu;
                     if (tm != null) tm.SendMenuMessage("RefreshCoolDown", campaignType);
                     string msg = fortress.Data.getArString("Allianceboss.clearcdtoaster");
                     MenuMgr.instance.PushMessage(msg);
                     UpdateSeed.instance().update_seed_ajax(true, null);
                 }), (campaignType == (int)fortress._CampaignType.NORMAL) ? "resetCD" : "eliteResetCD");
        });

        btnTxt = fortress.Data.getArString("Common.BuyAndUse_button");


        edd.extraLabe.SetVisible(true);
        edd.extraLabe.txt = fortress.Data.getArString("Allianceboss.Clear");

        edd.extraLabe2.SetVisible(true);
        edd.extraLabe6.SetVisible(true);

        edd.extraLabe3.SetVisible(false);
        edd.extraLabe4.SetVisible(false);
        edd.extraLabe5.SetVisible(false);

        // The price shown comes from GetAllianceBossCoolDownPrice, which gives -1 for types other
        // than NORMAL and ELITE.
        edd.extraLabe2.txt = "" + GetAllianceBossCoolDownPrice(campaignType);


        edd.setLayout(560, 480);
        edd.setMsgLayout((int)originTopPos, (int)middleMsgTopPos, 390, 300);
        edd.setIconLayout(220, 213, 75, 127);

        param = new Hashtable();
        param.Add("Msg", fortress.Data.getArString("Allianceboss.Cleartext"));
        param.Add("isShowCloseButton", true);
        param.Add("btnHandler", myOkcallback);
        param.Add("extraLabel", fortress.Data.getArString("Allianceboss.Clear"));
        param.Add("btnTxt", btnTxt);
        param.Add("isLineShown", true);
        param.Add("timeRemainingShown", true);
        param.Add("timeRemaning", 0);
        param.Add("DecrateIcon", "Textures/UI/decoration/Pve_CoolDown");

        edd.btnConfirm.changeToGreen();
        edd.btnConfirm.rect = new UnityEngine.Rect(140, 361.8f, 280, 80);
        return param;
    }

    /// <summary>
    /// 售卖能量商品的界面
    /// </summary>
    /// <param name="campaignType"></param>
    /// <returns>The buy energy.</returns>
    public virtual Hashtable openBuyEnergy(int campaignType)
    {
        float originTopPos = 82.8f;
        float middleMsgTopPos = 90;

        PVEEnergy energy = GetCurEnergy(campaignType);
        int common_iid = energy.common_iid;
        int bestPotinId = 0;
        SELSAREN.DataTable.InventoryItemData itemdata = null;

        // True when common uses remain: the limit is negative (no limit) or still above the used
        // count. Example: limit 3 with 3 used gives false.
        bool maxCommonUsed = true;
        if (energy.maxCommonLimit >= 0)
            maxCommonUsed = energy.maxCommonLimit > energy.GetCurCommonUsed();

        //可以按顺序填充
        if (energy.CheckAvailableEnergyOrder())
        {
            bestPotinId = energy.GetNextPotionID();


            if (MyItems.instance().countForItem(common_iid) > 0)
            {
                if (maxCommonUsed)
                    bestPotinId = common_iid;
            }
        }
        else if (MyItems.instance().countForItem(common_iid) > 0)
        {
            bestPotinId = common_iid;
        }
        else
            bestPotinId = -1;



        itemdata = Shop.instance.getItemData(bestPotinId);

        string btnTxt = null;
        Boo.Lang.ICallable myOkcallback = null;
        Hashtable param = null;

        EventDoneDialog edd = MenuMgr.instance.getEventDoneDialog();

        // Returns before the dialog or callback is set up, so nothing is shown when energy is
        // limited.
        if (isEnergyLimited(energy))
            return null;

        // Checks the limit again when the button is pressed; if it is still open, it quick-buys
        // the potion and then uses it.
        myOkcallback = CallbackAdapter.FromAction<object>(delegate(object param2)
        {
            if (instance().isEnergyLimited(energy))
                MenuMgr.instance.PopMenu("");
            else
                Shop.instance.swiftBuy(bestPotinId, CallbackAdapter.FromAction(delegate()
                  {
                      MenuMgr.instance.PopMenu("");
                      useItem(campaignType, bestPotinId);
                  }));
        });

        // Three cases: orderable but not owned keeps the buy-and-use handler; orderable or owned
        // switches to use-only; neither leaves no handler in the table built below.
        if (energy.CheckAvailableEnergyOrder() && MyItems.instance().countForItem(bestPotinId) <= 0)
        {
            myOkcallback = myOkcallback;
            btnTxt = fortress.Data.getArString("Common.BuyAndUse_button");
        }
        else if (energy.CheckAvailableEnergyOrder() || MyItems.instance().countForItem(bestPotinId) > 0)
        {
            myOkcallback = CallbackAdapter.FromAction<object>(delegate(object param2)
                    {
                        MenuMgr.instance.PopMenu("");
                        useItem(campaignType, bestPotinId);
                    });
            btnTxt = fortress.Data.getArString("Common.Use_button");
        }

        edd.extraLabe3.mystyle.imagePosition = ImagePosition.ImageAbove;
        edd.extraLabe3.mystyle.normal.textColor = new Color(1, 1, 1, 1);
        edd.extraLabe3.image = (Texture)TextureMgr.instance().LoadTexture("Textures/UI/button/Pve_Health");

        edd.setMsgLayout((int)originTopPos, (int)middleMsgTopPos, 390, 300);
        edd.setIconLayout(220, 213, 75, 127);

        long remTime = 0;

        int min = default(int);
        int max = default(int);


        edd.extraLabe.SetVisible(true);
        edd.extraLabe.txt = fortress.Data.getArString("Pve.BuyStaminaModalTitle");
        // With no item data, the price labels are hidden. For the common item with a use limit,
        // only the remaining uses are shown. Example: limit 5 with 2 used shows 3.
        if (itemdata == null)
        {

            edd.extraLabe2.SetVisible(false);
            edd.extraLabe3.SetVisible(false);
            edd.extraLabe4.SetVisible(false);
            edd.extraLabe5.SetVisible(false);
            edd.extraLabe6.SetVisible(false);

            if (bestPotinId == common_iid && energy.maxCommonLimit >= 0)
            {
                edd.extraLabe2.SetVisible(true);
                edd.extraLabe2.txt = string.Format(fortress.Data.getArString("Stamina.Uselimit"),
                   "<color=#2E8B57>" + (energy.maxCommonLimit - energy.GetCurCommonUsed()) + "</color>");
                edd.extraLabe2.rect.x = 122.3f;
            }
        }
        else
        {
            edd.extraLabe2.SetVisible(true);
            edd.extraLabe3.SetVisible(true);
            edd.extraLabe4.SetVisible(true);
            edd.extraLabe5.SetVisible(true);
            edd.extraLabe6.SetVisible(true);

            // When the item is on sale, the sale price goes in label 4 and the normal price in
            // label 2, with label 3 sized to cross it out. When it is not on sale, labels 3 to 5
            // are hidden and only the normal price shows.
            if (itemdata.Price != 0)
            {
                if (itemdata.IsOnSaleNow(GameMain.unixtime()))
                {
                    edd.extraLabe4.txt = "" + itemdata.GetSalePrice(GameMain.unixtime());
                    edd.extraLabe2.txt = "" + itemdata.Price;
                    edd.extraLabe3.rect.width = SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(itemdata.Price);
                }
                else
                {
                    edd.extraLabe3.SetVisible(false);
                    edd.extraLabe4.SetVisible(false);
                    edd.extraLabe5.SetVisible(false);
                    edd.extraLabe2.txt = "" + itemdata.Price;
                }
            }
            remTime = itemdata.SaleEndTime - GameMain.unixtime();
        }

        edd.setLayout(560, 480);

        // Usable case: the table carries the item description, the chosen handler and the button
        // text. Otherwise the message err_4002 is formatted with maxEnergyOrder and the table has
        // no button handler.
        if (energy.CheckAvailableEnergyOrder() || MyItems.instance().countForItem(bestPotinId) > 0)
        {
            param = new Hashtable();
            param.Add("Msg", (bestPotinId != 0) ? fortress.Data.getArString("itemDesc.i" + bestPotinId) : " ");
            param.Add("isShowCloseButton", true);
            param.Add("btnHandler", myOkcallback);
            param.Add("extraLabel", fortress.Data.getArString("Pve.BuyStaminaModalTitle"));
            param.Add("btnTxt", btnTxt);
            param.Add("isLineShown", true);
            param.Add("timeRemainingShown", true);
            param.Add("timeRemaning", remTime);
            param.Add("MainIcon", "i" + common_iid);

            // Green (buy) when none are owned, grey when it is the common item with no uses left,
            // blue otherwise.
            if (MyItems.instance().countForItem(bestPotinId) <= 0)
                edd.btnConfirm.changeToGreen();
            else if (bestPotinId == common_iid && !maxCommonUsed)
                edd.btnConfirm.changeToGrey();
            else
                edd.btnConfirm.changeToBlue();
        }
        else
        {

            param = new Hashtable();
            param.Add("Msg", fortress.Data.getArString("Error.err_4002", new int[] { energy.maxEnergyOrder }));
            param.Add("isShowCloseButton", true);
            param.Add("extraLabel", fortress.Data.getArString("Pve.BuyStaminaModalTitle"));
            param.Add("isLineShown", true);
            param.Add("timeRemainingShown", true);
            param.Add("timeRemaning", remTime);
            param.Add("MainIcon", "i390");

        }
        edd.btnConfirm.rect = new UnityEngine.Rect(140, 361.8f, 280, 80);


        return param;

    }
    //energy end

    public virtual void CheckPVEEnable()
    {
        seed = GameMain.instance().getSeed();
        if (seed["campaign_config"] != null && seed["campaign_config"]["pve_enable"] != null)
        {
            fortress.Data.EnablePVE = !(fortress.Global.INT32(seed["campaign_config"]["pve_enable"]) == 0);
        }

    }

    /// <summary>
    /// False when PVE is switched off or the config's unlock level is above the player's level;
    /// true when the config or these fields are missing.
    /// </summary>
    public virtual bool CheckPeriodPVEEnable()
    {
        HashObject configSeed = GameMain.instance().getSeed();

        if (configSeed["campaign_config"] != null)
        {
            if (configSeed["campaign_config"]["pve_enable"] != null &&
                fortress.Global.INT32(configSeed["campaign_config"]["pve_enable"]) == 0)
            {
                //pve全部关闭
                return false;
            }
            else if (configSeed["campaign_config"]["unlock_level"] != null &&
                     fortress.Global.INT32(configSeed["campaign_config"]["unlock_level"]) > GameMain.instance().getPlayerLevel())
            {
                return false;
            }
        }

        return true;
    }
}
