/*
 * Singleton that gives access to incoming attacks and anti-scouting state for the current city.
 * init must run first: it stores the seed and builds an AttackComing queue synced from it. Update,
 * the attack queries, UpdateAtkinc and SortAtkinc all go through that queue. The anti-scouting end
 * time is read from the seed and changed by useHide, and cityIdToName reads names from the same
 * seed. On a game restart the singleton is dropped, so the next instance() call starts empty.
 */
using System;
using Boo.Lang.Runtime;
using System.Collections;

[Serializable]
public class Watchtower
{
    [NonSerialized]
    private  static Watchtower singleton;

    private HashObject seed;
    private AttackComing attackQueue;
    /// <summary>
    /// End of anti-scouting in unix seconds. Once it has passed, remainingAntiScoutingTime returns
    /// 0.
    /// </summary>
    private long antiScoutingEndTime;
    private bool isSyncScanArr = false;
    private UnityScript.Lang.Array mineArr = null;

    public long mineScanStartTime = 0;
    public long mineScanEndTime = 0;
    public long  KeptRsTS;
    public static Watchtower instance()
    {
        if (RuntimeServices.EqualityOperator(singleton, null))
        {
            singleton = new Watchtower();
            // Registered only when a new instance is created, so each instance gets exactly one
            // reset callback.
            GameMain.instance().resgisterRestartFunc(new GeneralsCallable(
                delegate
            {
                singleton = null;
                return null;
            }));

        }

        return singleton;
    }

    public virtual void Update()
    {
        // attackQueue stays null until init has run.
        attackQueue.updateItems();
        BuffAndAlert.instance().updateAlert();
    }

    public virtual bool IsSyncScanArr
    {
        get
        {
            return isSyncScanArr;
        }
        set
        {
            isSyncScanArr = value;
        }
    }

    public virtual UnityScript.Lang.Array MineArr
    {
        get
        {
            if (RuntimeServices.EqualityOperator(mineArr, null))
            {
                mineArr = new UnityScript.Lang.Array();

            }

            return mineArr;
        }
        set
        {
            mineArr = value;
        }
    }

    public virtual long remainingAntiScoutingTime
    {
        get
        {
            // Example: with an end of 1000, now 940 gives 60 and now 1100 gives 0.
            return (long)UnityEngine.Mathf.Max(0, antiScoutingEndTime - GameMain.unixtime());
        }
    }

    public virtual UnityScript.Lang.Array GetAttackList()
    {
        return attackQueue.GetData();
    }

    public virtual AttackInfo FindAttackItem(string marchKey)
    {
        UnityScript.Lang.Array queue = attackQueue.GetData();
        int i = 0;
        while (i < queue.length)
        {
            if ((queue[i] as AttackInfo).marchKey == marchKey)
            {
                return queue[i] as AttackInfo;
            }
            i++;
        }

        return null;
    }

    /// <summary>
    /// This method and GetAttackNumOfCurCity both return attackCnt, the scored marches aimed at the
    /// current city.
    /// </summary>
    public virtual int GetAttackQuant()
    {
        return attackQueue.attackCnt;
    }

    public virtual int GetAttackNumOfCurCity()
    {
        return attackQueue.attackCnt;
    }

    public virtual void init(HashObject sd)
    {
        seed = sd;
        // A repeated init replaces the queue but carries PreKeys over, so "AttackInfo" is sent
        // again only if the scored march keys changed. The new queue starts with an empty
        // attackHash.
        if (RuntimeServices.EqualityOperator(attackQueue, null))
        {
            attackQueue = new AttackComing();

        }
        else
        {
            AttackComing tmp = new AttackComing();

            tmp.PreKeys = attackQueue.PreKeys;

            attackQueue = tmp;
        }
        attackQueue.SynDataWithSeed(seed);

        int curCityId = GameMain.instance().getCurCityId();
        // The end time is stored under "city" + the current city id.
        antiScoutingEndTime = (long)fortress.Global.parseTime(seed["antiscouting"][("city" + (curCityId))]);
    }

    public virtual void SynDataWithSeed()
    {
        attackQueue.SynDataWithSeed(seed);
    }

    public virtual void useHide()
    {
        int curCityId = GameMain.instance().getCurCityId();
        UnityScript.Lang.Array cityIdArr = new UnityScript.Lang.Array();
        cityIdArr.Add(curCityId);

        // All effects run only in the success callback. The end time becomes now plus one day and
        // is written back into the seed, so a later init reads the same value. The buff is
        // refreshed and 5 gems are subtracted.
        UnityNet.reqUseHide(cityIdArr, new System.Action<HashObject>(result =>
    {
        int oneDay = 24 * 60 * 60;//second
        antiScoutingEndTime = GameMain.unixtime() + oneDay;
        seed["antiscouting"]["city" + (curCityId)].Value = antiScoutingEndTime;
        BuffAndAlert.instance().updateBuff((int)BUFFID.ANTISCOUT, 0);
        // True when isWorldGem is missing or false.
        bool usedGemOrTime = result["isWorldGem"] == null || RuntimeServices.EqualityOperator(result["isWorldGem"].Value, false);
        Payment.instance().SubtractGems(5, usedGemOrTime);
    }), null);
    }

    public virtual string cityIdToName(int cityId)
    {
        // Linear scan of the seed's cities. Each entry's field keyed ap + 0 holds the id and ap +
        // 1 the name. Returns an empty string when no city matches.
        IEnumerator  iterator_city = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(seed["cities"].Table);

        while (iterator_city.MoveNext())
        {
            DictionaryEntry  city = (DictionaryEntry)iterator_city.Current;
            if (fortress.Global.INT32((((HashObject)city.Value ))[(fortress.Global.ap + 0)]) == cityId)
            {
                return (string)((((HashObject)city.Value ))[(fortress.Global.ap + 1)].Value);
            }
        }

        return string.Empty;
    }

    public virtual void UpdateAtkinc(string marchKey, HashObject march, HashObject seed)
    {
        attackQueue.UpdateAtkinc(marchKey, march, seed);
    }

    public virtual void SortAtkinc()
    {
        // Needed after UpdateAtkinc, which queues or changes items without re-sorting.
        attackQueue.Sort(new DelegateCallable(AttackComing.Compare));
    }
}
