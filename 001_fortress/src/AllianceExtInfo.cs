/*
 * Holds one shared instance of alliance point data and a static table of alliance buffs, both
 * filled from server HashObject payloads. Init creates the instance once, reads point totals
 * through SerializeExtInfo, applies feature switches, builds the exchange rule tables from the
 * "dr" and "di" sections, and merges buffs. SyncFromUpdateSeed later refreshes only the point
 * totals and does nothing until Init has run. Buffs live in a static dictionary apart from the
 * instance; SyncAllianceBuffs updates it, and it is read through lookup helpers and two grouped
 * views. Clear empties the buff table and drops the cached grouping but leaves the instance and
 * its values in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 联盟扩展信息。
/// </summary>
public sealed class AllianceExtInfo {
    /// <summary>
    /// Single instance created by Init and returned by instance(); it stays null until Init runs.
    /// </summary>
    private static AllianceExtInfo _info;

    /// <summary>
    /// Cache behind CategorizedBuffs; when null, the grouping is rebuilt on the next read.
    /// </summary>
    public static Dictionary<string, IEnumerable> _CategorizedBuffs;

    /// <summary>
    /// Private, so the only instance is the one Init creates.
    /// </summary>
    private AllianceExtInfo()
    {

    }

    /// <summary>
    /// 拖拽接口接收按钮文字。
    /// </summary>
    /// <value>The LBK.</value>
    public string LBK { get;private set; } 

    /// <summary>
    /// 拖拽接口后面的文字提示。
    /// </summary>
    /// <value>The LBS.</value>
    public string LBS { get;private set; } 

    /// <summary>
    /// 联盟Ap 是否起开启
    /// </summary>
    /// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
    public bool Enable { get; set; } 

    /// <summary>
    /// 排行榜是否开启
    /// </summary>
    /// <value><c>true</c> if rank enable; otherwise, <c>false</c>.</value>
    public bool RankEnable { get; private set; }

    /// <summary>
    /// 捐赠开关
    /// </summary>
    /// <value><c>true</c> if donate enable; otherwise, <c>false</c>.</value>
    public bool DonateEnable { get; private set; }

    /// <summary>
    /// 捐赠物品开关
    /// </summary>
    /// <value><c>true</c> if donate item enable; otherwise, <c>false</c>.</value>
    public bool DonateItemEnable { get; private set; }

    /// <summary>
    /// 获取更多开关
    /// </summary>
    /// <value><c>true</c> if payment AP enable; otherwise, <c>false</c>.</value>
    public bool PaymentAPEnable { get; private set; }

    /// <summary>
    /// Drops the cached grouping and replaces a non-null buff table with a new empty one, so a
    /// later read of CategorizedBuffs rebuilds an empty grouping instead of throwing. _info and its
    /// point values are not touched.
    /// </summary>
    public static void Clear()
    {
        if(_CategorizedBuffs != null)
        {
            _CategorizedBuffs.Clear();
            _CategorizedBuffs = null;
        }
        if(AllianceBuffs != null)
        {
            AllianceBuffs.Clear();
            AllianceBuffs = new Dictionary<string, AllianceBuffInfo>();
        }
    }

    #region alliance and ext

    /// <summary>
    /// 联盟当前的累计积分 [临时添加，原存放在Alliance]
    /// </summary>
    /// <value>The accumulate point.</value>
    public long AccumulatePoint { get;private set; }

    /// <summary>
    /// 联盟当前的消费积分 [临时添加，原存放在Alliance]
    /// </summary>
    /// <value>The expend point.</value>
    public long ExpendPoint { get; set; }

    /// <summary>
    /// 我的待领取联盟点数.
    /// </summary>
    public long MyUnclaimedAlliancePoint { get; set;}

    /// <summary>
    /// 我的已领取联盟点数.
    /// </summary>
    public long MyClaimedAlliancePoint { get; set;}

    /// <summary>
    /// 我的充值累计领取联盟点数.
    /// </summary>
    public long MyAccumulatePaymentPoint { get; set; }

    ///<summary>
    ///自身充值积分
    /// </summary>
    public long MyOwnPaymentPoint { get; set; }

    /// <summary>
    /// 捐赠物品的Id
    /// </summary>
    public static int[] DummyItemIds { get; set;}

    #endregion

    #region Info in level exchange

    /// <summary>
    /// 联盟当前等级 满足条件的 的 升级时需要达成的累计积分.
    /// </summary>
    /// <value>The current level point.</value>
    public long CurrentLevelPoint { get; private set; }
    /// <summary>
    /// 联盟最大等级 满足条件的 需要达成累计积分值  就是全满的状态
    /// </summary>
    /// <value>The full point.</value>
    public long FullPoint { get; private set; }
    /// <summary>
    /// 联盟当前等级是否是顶级. 但是这个顶级是综合权限控制以及联盟点数
    /// </summary>
    /// <value><c>true</c> if this instance is top level; otherwise, <c>false</c>.</value>
    public bool IsTopLevel { get; private set; }
    /// <summary>
    /// 联盟下一个等级所需要的条件点数。
    /// </summary>
    /// <value>The next level point.</value>
    public long NextLevelPoint { get; private set; }
    /// <summary>
    /// 联盟快乐钻等级. 主要用做裕度展示.
    /// </summary>
    /// <value>The over point.</value>
    public long OverPoint { get; private set; }

    /// <summary>
    /// 联盟是否激活商店
    /// </summary>
    /// <value><c>true</c> if enable shop; otherwise, <c>false</c>.</value>
    public bool EnableShop { get{ return AllianceBuffs != null && AllianceBuffs.ContainsKey("t2") ? AllianceBuffs["t2"].Lvl > 0 : false; } }

    /// <summary>
    /// 我的累计积分.
    /// </summary>
    /// <value>The my accmulate point.</value>
    public long MyAccmulatePoint  { get; private set; }

    /// <summary>
    /// 我的消费积分.
    /// </summary>
    /// <value>The my expend point.</value>
    public long MyExpendPoint { get; set; }

    /// <summary>
    /// 联盟当前等级.
    /// </summary>
    /// <value>The level.</value>
    public int Level {get; set;}

    /// <summary>
    /// 等级和满足升级的达成量.
    /// </summary>
    /// <value>The level rules.</value>
    public Dictionary<int,long> LevelRules { get; private set; }



    #endregion

    #region interface data
    /// <summary>
    /// 限时兑换规则.
    /// </summary>
    /// <value>The limited rules.</value>
    public Dictionary<string,LimitedRule> LimitedRules { get; private set; }
    
    /// <summary>
    /// 直接兑换规则.
    /// </summary>
    /// <value>The formal rules.</value>
    public Dictionary<string,AlliancePointExchangeRuleInfo> FormalRules {get; private set;}

    /// <summary>
    /// Builds a comma-joined line with the amount of gold and of each of r1 to r4 that one point
    /// exchanges for, using each key's FormalRules entry. keys[i] is paired with the name
    /// "ResourceName.a" + i, so gold takes a0 and r4 takes a4. Needs Init to have read a "dr"
    /// section, otherwise FormalRules is null.
    /// </summary>
    public string GetFormalRulesTip()
    {
        string[] rates = new string[5];
        string[] keys = new string[]{"gold","r1","r2","r3","r4"};
        for (int i = 0; i < keys.Length; i++)
        {
            // CalculateResource(1) gives the amount for a single point, and NumSimlify shortens it
            // for display.
            string v = fortress.Global.NumSimlify(FormalRules[keys[i]].CalculateResource(1));
            rates[i] = string.Format(" {0} {1}",v,fortress.Data.getArString("ResourceName.a" + i));
        }
        return string.Join(",", rates);
    }
    #endregion


    #region alliance buff
    /// <summary>
    /// Buffs the effect.公式 被影响的值 = 原始值 + 原始值 * 方法返回值 </summary>
    /// <returns>无影响返回0</returns>
    /// <param name="key">Key.</param>
    public static float BuffEffect(string key)
    {
        // Converts the stored percentage to a fraction: an Effect of 15 returns 0.15, so a base
        // value of 200 becomes 200 + 200 * 0.15 = 230. An unknown key or a table that was never
        // created gives 0, which leaves the value unchanged.
        if( AllianceBuffs != null && AllianceBuffs.ContainsKey(key) )
            return AllianceBuffs[key].Effect * 1f / 100f;
        return 0;
    }

    /// <summary>
    /// Reads the end time of the "t7" buff; it returns 0 when that buff is absent or the table was
    /// never created.
    /// </summary>
    public static long ProtectionEndTime()
    {
        if(AllianceBuffs != null && AllianceBuffs.ContainsKey("t7"))
            return AllianceBuffs["t7"].EndTime;
        return 0;
    }

    /// <summary>
    /// Start time of the same "t7" buff, with the same 0 fallback.
    /// </summary>
    public static long ProtectionStartTime()
    {
        if(AllianceBuffs != null && AllianceBuffs.ContainsKey("t7"))
            return AllianceBuffs["t7"].StartTime;
        return 0;
    }

    /// <summary>
    /// Shared by the whole class, whatever the instance. It is keyed by the buff key from the
    /// payload; SyncAllianceBuffs only adds or updates entries, and only Clear empties it.
    /// </summary>
    public static Dictionary<string , AllianceBuffInfo > AllianceBuffs { get; private set; }

    /// <summary>
    /// Creates the table if needed, then merges the payload into it; entries already present are
    /// updated, not reset.
    /// </summary>
    public static void InitAllianceBuffs(HashObject buffs)
    {
        if (AllianceBuffs == null)
        {
            AllianceBuffs = new Dictionary<string, AllianceBuffInfo>();
        }

        SyncAllianceBuffs(buffs);
    }

    /// <summary>
    /// Merges the "permanent" section, then the "temporary" one. A key not yet present gets a new
    /// AllianceBuffInfo marked temporary or not by its section; a known key passes its new data to
    /// Upgrade. A null payload leaves the table untouched.
    /// </summary>
    public static void SyncAllianceBuffs(HashObject buffs)
    {
        if (buffs == null)
            return;
        if( AllianceBuffs == null)
        {
            AllianceBuffs = new Dictionary<string, AllianceBuffInfo>();
        }
        HashObject per = buffs["permanent"];
        var keys = fortress.Global.GetHashObjectKeys( per );
        foreach (var key in keys)
        {
            if( AllianceBuffs == null )
                break;
            if(!AllianceBuffs.ContainsKey(key))
            {
                AllianceBuffs.Add(key , new AllianceBuffInfo(per[key],key,false));
            }
            else
            {
                AllianceBuffs[key].Upgrade(per[key]);
            }
        }
        HashObject temp = buffs["temporary"];
        keys = fortress.Global.GetHashObjectKeys ( temp );
        foreach (var key in keys)
        {
            if( AllianceBuffs == null )
                break;
            if(!AllianceBuffs.ContainsKey(key))
            {
                AllianceBuffs.Add(key , new AllianceBuffInfo(temp[key],key,true));
            }
            else
            {
                AllianceBuffs[key].Upgrade(temp[key]);
            }
        }
    }

    /// <summary>
    /// 查看buff时，进行分类的buff
    /// </summary>
    public static Dictionary<string,IEnumerable> CategorizedBuffs {
        get {
            // Built once from the non-temporary buffs and then cached. Buffs that
            // SyncAllianceBuffs adds later appear only after Clear sets the cache to null. Reading
            // this throws if AllianceBuffs was never created.
            if (_CategorizedBuffs == null) {
                _CategorizedBuffs = new Dictionary<string,IEnumerable>();
                // The SortedDictionary puts the category keys in order before they are copied into
                // the cached dictionary.
                SortedDictionary<string , IEnumerable > temp = new SortedDictionary<string , IEnumerable >();
                foreach (var item in AllianceBuffs.Values) {
                    if (!item.IsTemp) {
                        // The category, in its string form, is the group key.
                        string key = string.Format ("{0}", item.Category);
                        // After every addition, that group's list is sorted again in ascending
                        // order of Sort.
                        if (temp.ContainsKey (key)) {
                            (temp [key] as List<AllianceBuffInfo>).Add (item);
                        } else {
                            temp [key] = new List<AllianceBuffInfo> ();
                            (temp [key] as List<AllianceBuffInfo>).Add (item);
                        }
                        (temp [key] as List<AllianceBuffInfo>).Sort((AllianceBuffInfo a, AllianceBuffInfo b)=>{ 
                            return a.Sort.CompareTo(b.Sort);
                        });
                    }
                }
                foreach (var item in temp.Keys) {
                    _CategorizedBuffs.Add(item,temp[item]);
                }
            }
            return _CategorizedBuffs;
        }
    }

    /// <summary>
    /// Groups the temporary buffs by category afresh on each read, with no cache and no sorting
    /// within a group. Throws if AllianceBuffs was never created.
    /// </summary>
    public static Dictionary<string,IEnumerable> CategorizedBuffsTemp {
        get {
            Dictionary<string,IEnumerable> t = new Dictionary<string,IEnumerable>();
            foreach (var item in AllianceBuffs.Values) {
                if (item.IsTemp) {
                    string key = string.Format ("{0}", item.Category);
                    if (t.ContainsKey (key)) {
                        (t [key] as List<AllianceBuffInfo>).Add (item);
                    } else {
                        t [key] = new List<AllianceBuffInfo> ();
                        (t [key] as List<AllianceBuffInfo>).Add (item);
                    }
                }

            }
            return t;
        }
    }

    #endregion
    

    /// <summary>
    /// Refreshes the point totals from an update payload; it has no effect before Init has created
    /// the instance.
    /// </summary>
    public static void SyncFromUpdateSeed(HashObject param)
    {
        SerializeExtInfo(param);
    }

    /// <summary>
    /// Copies the alliance totals from the "ali" sub-object and the member's own payment points
    /// from the top level of param. LBK and LBS are replaced only when present, so earlier text is
    /// kept otherwise.
    /// </summary>
    private  static void SerializeExtInfo(HashObject param)
    {
        if(_info == null)
            return;
        HashObject ali = param["ali"];
        _info.AccumulatePoint = fortress.Global.INT64(ali["acp"]);
        _info.CurrentLevelPoint = fortress.Global.INT64(ali["clPoint"]);
        _info.ExpendPoint = fortress.Global.INT64(ali["aep"]);
        _info.FullPoint = fortress.Global.INT64(ali["fullPoint"]);
        _info.IsTopLevel = fortress.Global.ToBool(ali["isTopLevel"]);
        _info.Level = fortress.Global.INT32(ali["cLevel"]);
        _info.MyAccmulatePoint = fortress.Global.INT64(ali["pcp"]);
        _info.MyExpendPoint = fortress.Global.INT64(ali["pep"]);
        _info.OverPoint = fortress.Global.INT64(ali["overPoint"]);
        _info.MyAccumulatePaymentPoint = fortress.Global.INT64(param["apPoint"]);
        _info.MyClaimedAlliancePoint = fortress.Global.INT64(param["mbpay_ap"]);
        _info.MyOwnPaymentPoint = fortress.Global.INT64(param["ownpay_ap"]);
        _info.MyUnclaimedAlliancePoint = fortress.Global.INT64(param["paymentPoint"]);

        if (ali ["lbk"] != null)
            _info.LBK = ali["lbk"].Value+string.Empty;
        
        if (ali ["lbs"] != null)
            _info.LBS = ali["lbs"].Value+string.Empty;

    }

    /// <summary>
    /// Creates the instance on the first call and reuses it afterwards, so repeated calls overwrite
    /// its fields in place. It returns the same object that instance() returns.
    /// </summary>
    public static AllianceExtInfo Init(HashObject param)
    {
        if( _info == null)
            _info = new AllianceExtInfo();
        SerializeExtInfo(param);

        // The donate and get-more switches keep their previous value (false on the first call)
        // when their key is missing, whereas Enable and RankEnable below fall back to true.
        if (param ["isDonateEnable"] != null) {
            _info.DonateEnable = fortress.Global.ToBool (param ["isDonateEnable"]);
        } 

        if (param ["isDonateItemEnable"] != null) {
            _info.DonateItemEnable = fortress.Global.ToBool (param ["isDonateItemEnable"]);
        } 

        if (param ["isGetMoreAPEnable"] != null) {
            _info.PaymentAPEnable = fortress.Global.ToBool (param ["isGetMoreAPEnable"]);
        } 

        if (param ["isAPEnable"] != null) {
            _info.Enable = fortress.Global.ToBool (param ["isAPEnable"]);
        } else {
            _info.Enable = true;
        }

        if (param ["isRankEnable"] != null) {
            _info.RankEnable = fortress.Global.ToBool (param ["isRankEnable"]);
        } else {
            _info.RankEnable = true;
        }

        // Both rule tables are recreated on each call that carries "dr", so the Adds below cannot
        // collide with entries from an earlier call.
        if(param["dr"] != null)
        {
            HashObject limited = param["dr"]["limited"];

            _info.LimitedRules = new Dictionary<string, LimitedRule>();
            _info.FormalRules = new Dictionary<string, AlliancePointExchangeRuleInfo>();
            int rate_numbers = 0;
            // These resource keys always get rules; item keys are appended after them.
            string[] keys = new string[]{"gems","gold","r1","r2","r3","r4"};
            rate_numbers += keys.Length;
            //取物品ids
            string[] dummyKeys = new string[0];
            // Reads diTable.Count item ids in order and forms the rule key "iN" for each id N, so
            // id 305 gives "i305". A repeated id makes FormalRules.Add throw. Without "di",
            // DummyItemIds keeps its earlier value and no item rules are built.
            if(param["di"] != null)
            {
                Hashtable diTable = param["di"].Table;
                DummyItemIds =  new int[diTable.Count];
                dummyKeys = new string[diTable.Count];
                for (int i = 0; i < DummyItemIds.Length; i++)
                {
                    DummyItemIds[i] = fortress.Global.INT32(diTable[fortress.Global.ap + i]);
                    dummyKeys[i] = string.Format("i{0}",DummyItemIds[i]);
                }
            }
           
            string[] all_keys = new string[keys.Length + dummyKeys.Length];
            keys.CopyTo(all_keys,0);
            dummyKeys.CopyTo(all_keys,keys.Length);

            // For every key, the "formual" entry fills the direct rule: t gives point, f gives
            // resource and b gives group.
            HashObject formula = param["dr"]["formual"];
            foreach(string k in all_keys)
            {
                AlliancePointExchangeRuleInfo rule = new AlliancePointExchangeRuleInfo();
                rule.key = k;
                rule.point = fortress.Global.INT32(formula[k]["t"]);
                rule.resource = fortress.Global.INT64(formula[k]["f"]);
                rule.group = fortress.Global.INT32(formula[k]["b"]);
               
                _info.FormalRules.Add(k,rule);

                LimitedRule r;
                // Keys starting with i, in either case, are items. Their limited rule takes nd as
                // the limit and nr plus nd as the total.
                if(k.StartsWith("i", StringComparison.InvariantCultureIgnoreCase))//道具
                {
                    int limit = fortress.Global.INT32(limited[k]["nd"]);
                    int num_remains = fortress.Global.INT32(limited[k]["nr"]);
                    r = new LimitedRule(k,-1,num_remains+limit,-1,-1,limit,-1);
                  
                }
                else//资源
                {
                    // Resources read ad and ar; ar (remains) also sets the day surplus, the amount
                    // of resource still obtainable.
                    int day_remains = fortress.Global.INT32(limited[k]["ad"]);
                    int remains = fortress.Global.INT32(limited[k]["ar"]);

                    long day_surplus = 0;
                    // If resource divides evenly by point, the surplus is remains times the
                    // per-point amount, cut to a multiple of it: resource 1000, point 5 and
                    // remains 3 give 3 * 1000 / 5 = 600, and 600 - 600 % 200 = 600. Otherwise one
                    // is added to the integer quotient: resource 7, point 2 and remains 3 give 21
                    // / 2 + 1 = 11. A point of 0 throws DivideByZeroException.
                    if(rule.resource % rule.point == 0)
                    {
                        day_surplus = remains * rule.resource / rule.point;//每次交换最小是相除的余数 比如 1000 / 5 = 200 其中的 1 只是一个单位 最小相除余数是 200
                        day_surplus = day_surplus - day_surplus % (rule.resource / rule.point);
                    }
                    else
                    {
                        day_surplus = remains * rule.resource / rule.point + 1;
                    }
                    
                    r = new LimitedRule(k , remains , -1 , day_surplus , remains , -1 , -1);
                   
                }
                _info.LimitedRules.Add(k,r);
            }
        }

        // Buffs from "allianceBuff" are merged last, whether or not "dr" was present.
        SyncAllianceBuffs (param ["allianceBuff"]);

        return _info;
    }

    /// <summary>
    /// Points the exchange gems.
    /// </summary>
    /// <returns>返回折算能够兑换的钻石. 如果不足1ap.返回0</returns>
    /// <param name="point">Point.</param>
    public long PointExchangeGems( long point)
    {
        // Throws while FormalRules is still null, that is, until an Init call has carried "dr".
        AlliancePointExchangeRuleInfo rule = FormalRules["gems"];
        return rule.CalculateResource(point);

    }

    /// <summary>
    /// Returns null until Init has run.
    /// </summary>
    public static AllianceExtInfo instance()
    {
        if (_info == null)
        {
            return null;
        }
        return _info;
    }
}
