/*
 * Tracks the player's timed buffs, debuffs and protection shields, plus the number of incoming
 * attacks, and turns them into data for a buff list, per-buff detail menus and main-screen icons.
 * One lazily created instance builds a flat list of QueueItem slots, one for each item id in
 * buffItemIds, with expiry times read from the game seed. Indices of running slots are kept in
 * g_usedBuffIndex, and the distinct types among them in g_buffIconForMainChrome. update() polls at
 * most once per CHECK_ALERT_INTERVAL, dropping expired slots and re-reading the watchtower attack
 * count. The isUpdateBuff and isUpdateAlert flags stay raised until a consumer calls setBuffFalse
 * or setAlertFalse.
 */
using UnityEngine;
using System;
using System.Collections;

using Boo.Lang;

using Object = UnityEngine.Object;

using fortress;
using UnityScript.Lang;

/// <summary>
/// State lives in instance fields, while the static string fields only hold icon names. Every seed
/// read goes through GameMain.instance().getSeed(), so the seed must be loaded before the first
/// instance() call.
/// </summary>
[System.Serializable]
public class BuffAndAlert
{
    /// <summary>
    /// Minimum gap, in GameMain.unixtime() units, between two full passes of update(). Calls that
    /// arrive sooner return at once.
    /// </summary>
    static int CHECK_ALERT_INTERVAL = 1;
    /// <summary>
    /// Used only as a prefix: the resource icon name is this string plus the slot's level, which is
    /// the slot's position inside its buffItemIds group.
    /// </summary>
    static string resourcePath = "icon_rec";
    static string combatAttackPath = "buff_icon_attack";
    static string combatDefencePath = "buff_icon_defend";
    static string combatReduceDefencePath = "i312";
    static string combatReduceAttackPath = "i292";
    static string freshmanPath = "buff_0_icon";
    static string antiscoutPath = "buff_2_icon";
    /// <summary>
    /// Joined to an item id to name freshman and pease offer icons, and to a fixed suffix to name
    /// their list and menu icon.
    /// </summary>
    static string peasePath = "i";
    static string gloryPath = "buff_icon_glory";
    static string troopSizePath = "buff_icon_troop_size";
    static string protectCastarPic = "buff_icon_castar_protection";
    /// <summary>
    /// GetGloryBoostCalculator clears this when a glory event is newly seen, so a click recorded
    /// with setClicked counts only for the current event.
    /// </summary>
    public virtual bool hasClicked
    {
        get
        {
            return g_hasClicked;
        }
    }

    public virtual void  setClicked()
    {
        g_hasClicked = true;
    }

    /// <summary>
    /// Also reset to false when a new glory event is first seen; outside code sets it through this
    /// property.
    /// </summary>
    public virtual bool checkedGloryBufDetail
    {
        get
        {
            return g_checkedGloryBufDetail;
        }
        set
        {
            g_checkedGloryBufDetail = value;
        }
    }

    /// <summary>
    /// Only as fresh as the last call into GetGloryBoostCalculator. That call sets it when the seed
    /// holds an event with a future expiry and a positive percent.
    /// </summary>
    public virtual bool hasGloryEvent
    {
        get
        {
            return g_hasGloryEvent;
        }
    }

    /// <summary>
    /// Optional listener, called with an empty argument array at the end of every updateBuff call.
    /// </summary>
    public ICallable handleBuffUpdate;
    /// <summary>
    /// Starts true so the first view draws its icons; raised again whenever the icon list changes.
    /// </summary>
    bool g_isUpdateBuff = true;
    /// <summary>
    /// Raised by updateAlert or update when the attack count changes, and lowered only through
    /// setAlertFalse.
    /// </summary>
    bool g_isUpdateAlert;
    int g_beAttackedNum;
    /// <summary>
    /// Time stamp of the current update pass, also compared against g_lastCheckAlertTime for
    /// throttling.
    /// </summary>
    long g_present;
    bool g_hasGloryEvent;
    bool g_hasClicked;
    bool g_checkedGloryBufDetail;
    /// <summary>
    /// Starts at 0, so the first update call always runs a full pass.
    /// </summary>
    long g_lastCheckAlertTime;
    /// <summary>
    /// Last attack count that raised the alert flag. g_beAttackedNum holds the newest read, which
    /// is compared against this.
    /// </summary>
    int g_lastAttackNum;
    /// <summary>
    /// Item ids grouped by buff type. The group's index is the type stored in each QueueItem, and
    /// -1 marks a type with no item of its own. Groups are flattened in this order into
    /// g_allBuffItems, which getIndexInAllBuffs relies on when it sums group sizes.
    /// </summary>
    UnityScript.Lang.Array buffItemIds = new UnityScript.Lang.Array(new object[] {new int[] {-1}, new int[] {901}, new int[] {-1}, new int[] {-1}, new int[] {261, 271}, new int[] {101, 111, 121, 131, 141}, new int[] {292, 312}, new int[] {1525}, new int[] {951}});
    /// <summary>
    /// Type order for getArrayForScrollList: type 7 rows come first, then 0, 1, 8, 2, 3, 4 and 6,
    /// with type 5 last.
    /// </summary>
    UnityScript.Lang.Array sortBuffConfig = new UnityScript.Lang.Array(new object[] {7, 0, 1, 8, 2, 3, 4, 6, 5});
    /// <summary>
    /// Indices into g_allBuffItems of slots counted as active. Entries are unique because every
    /// push is guarded, and update removes them once a slot has expired.
    /// </summary>
    UnityScript.Lang.Array g_usedBuffIndex = new UnityScript.Lang.Array();
    /// <summary>
    /// One QueueItem per id in buffItemIds, in group order. InitAllBuffs fills it and
    /// getIndexInAllBuffs indexes into it, so the two must agree on the layout.
    /// </summary>
    UnityScript.Lang.Array g_allBuffItems = new UnityScript.Lang.Array();
    bool g_hasBuffs;
    /// <summary>
    /// Distinct buff types shown as main-screen icons. Type 6 is stored as 4, and castar protection
    /// and pease exclude each other; see addBuffIcon.
    /// </summary>
    UnityScript.Lang.Array g_buffIconForMainChrome = new UnityScript.Lang.Array();

    /// <summary>
    /// Builds its slots from the seed during construction, so the seed must already be available
    /// when instance() first runs.
    /// </summary>
    public BuffAndAlert()
    {
        resetBuffAndAlert();
    }

    /// <summary>
    /// Clearing the three lists first matters: InitAllBuffs only appends, so without the clear,
    /// slots would be duplicated and the stored indices would point at stale entries. updateAlert
    /// runs before the rebuild and may raise the alert flag if the watchtower count has moved.
    /// </summary>
    public virtual void  resetBuffAndAlert()
    {
        g_isUpdateBuff = true;
        g_usedBuffIndex.Clear();
        g_allBuffItems.Clear();
        g_buffIconForMainChrome.Clear();
        updateAlert();
        InitAllBuffs();
    }

    [NonSerialized]
    static BuffAndAlert g_instance;

    /// <summary>
    /// Registered with GameMain when the singleton is created. On restart it drops the instance, so
    /// the next instance() call rebuilds everything from the new seed.
    /// </summary>
    class RestartCallable : ICallable
    {
        public object Call(object[] args)
        {
            g_instance = null;
            return null;
        }
    }

    /// <summary>
    /// Lazy singleton. The restart hook is registered only on the call that creates an instance, so
    /// each created instance adds exactly one hook.
    /// </summary>
    public static BuffAndAlert instance()
    {
        if (g_instance == null)
        {
            g_instance = new BuffAndAlert();
            GameMain.instance().resgisterRestartFunc(new RestartCallable());
        }
        return g_instance;
    }

    public virtual bool isUpdateAlert
    {
        get
        {
            return g_isUpdateAlert;
        }
    }

    /// <summary>
    /// Consumers call this after reacting to a changed attack count; no other code lowers the flag.
    /// </summary>
    public virtual void  setAlertFalse()
    {
        g_isUpdateAlert = false;
    }

    public virtual void  setBuffFalse()
    {
        g_isUpdateBuff = false;
    }

    public virtual bool  isUpdateBuff
    {
        get
        {
            return g_isUpdateBuff;
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later changes, and anything they
    /// alter changes the tracked icons.
    /// </summary>
    public virtual UnityScript.Lang.Array buffIconForMainChrome
    {
        get
        {
            return g_buffIconForMainChrome;
        }
    }

    /// <summary>
    /// Last attack count accepted by updateAlert or update; this is not a fresh watchtower read.
    /// </summary>
    public virtual int attackNum
    {
        get
        {
            return g_lastAttackNum;
        }
    }

    /// <summary>
    /// Refreshes one slot after a buff changes. It finds the slot, re-reads its expiry with
    /// permanent set, and starts tracking the slot and showing its icon if it now has time left. A
    /// slot that is already tracked is not added twice.
    /// </summary>
    public virtual void  updateBuff(int  _type, int  itemId)
    {
        // Precondition: the slot must exist. The group 8 slot exists only if the castar switch was
        // on at the last reset; otherwise this index lies past the end of the list.
        int  i = getIndexInAllBuffs(_type, itemId);
        QueueItem  queue = (QueueItem )g_allBuffItems[i];
        queue.endTime = getExpireTimeByType(_type, itemId, true);
        queue.timeRemaining = getTimeRemaining(queue, _type);
        if (!_Global.IsValueInArray(g_usedBuffIndex, i) && queue.timeRemaining > 0)
        {
            g_usedBuffIndex.push(i);
            addBuffIcon(_type);
        }
        
        // Type 6 slots can be active through the debuff calculator even when their expiry reads as
        // zero or past. A non-zero current debuff of the matching kind (defense for reduce-defense
        // ids, attack otherwise) therefore also marks the slot as used.
        if (_type == 6)
        {
            bool  reduceDefense = ItemIds.IsReduceDefenseBoost(itemId);
            CombatBoostCalculator  boost = GetDebuffCombatBoostCalculator(reduceDefense);
            if ((boost.GetAttackDebuff(GameMain.unixtime()) != 0 && !reduceDefense) || (boost.GetDefenseDebuff(GameMain.unixtime()) != 0 && (reduceDefense == true)))
            {
                if (!_Global.IsValueInArray(g_usedBuffIndex, i))
                {
                    g_usedBuffIndex.push(i);
                    addBuffIcon(_type);
                }
            }
        }
        if (handleBuffUpdate!=null) handleBuffUpdate.Call(new object[0]);
    }

    /// <summary>
    /// Builds the rows for the buff list. Types are visited in sortBuffConfig order, and within
    /// each type, slots are visited in list order. Rows for tracked slots are collected apart from
    /// the rest, and the two lists are joined with the active rows first, so each half keeps the
    /// type order. For example, with a running type 5 slot and idle type 7 and type 0 slots, the
    /// type 5 row comes before both.
    /// </summary>
    public virtual UnityScript.Lang.Array  getArrayForScrollList()
    {
        UnityScript.Lang.Array  buffItemDatas = new UnityScript.Lang.Array();
        UnityScript.Lang.Array  allBufferData = new UnityScript.Lang.Array();
        UnityScript.Lang.Array  finalBufferDataArray = new UnityScript.Lang.Array();
        
        QueueItem  queue = null;
        
        for (int i = 0; i < sortBuffConfig.length; i++)
        {
            int  currentType = (int)sortBuffConfig[i];
            for (int buffIndex = 0; buffIndex < g_allBuffItems.length; buffIndex++)
            {
                queue = (QueueItem ) g_allBuffItems[buffIndex];
                
                // Type 0 rows are shown only while that slot has time left. timeRemaining here is
                // whatever InitAllBuffs, updateBuff or update computed last.
                if (queue.itemType == 0 && queue.timeRemaining <= 0) continue;
                // A type 1 row is hidden while type 0's expiry, read fresh from the seed, is still
                // ahead of now.
                if (queue.itemType == 1)
                {
                    long  aliEndTime = getExpireTimeByType(0, 0);
                    long  now = GameMain.unixtime();
                    if (aliEndTime > now) continue;
                }
                // Decides whether the row goes to the leading active part or the trailing idle
                // part of the result.
                bool  isUsed = _Global.IsValueInArray(g_usedBuffIndex, buffIndex);
                int  currentItemType = queue.itemType;
                if (currentType == currentItemType)
                {
                    if (isUsed)
                        buffItemDatas.Add(createItemData(queue));
                    else
                        allBufferData.Add(createItemData(queue));
                }
            }
        }
        finalBufferDataArray = buffItemDatas.concat(allBufferData);
        return finalBufferDataArray;
    }

    /// <summary>
    /// Owned count, read from the seed's items table under "i" plus the id. A missing entry counts
    /// as 0.
    /// </summary>
    int getItemCount(int  id)
    {
        HashObject  seed = GameMain.instance().getSeed();
        return (seed["items"]["i" + id] == null) ? 0 : Global.INT32(seed["items"]["i" + id]);
    }

    
    /// <summary>
    /// Builds the detail menu data for one buff: a hash with the type, id, icon, description,
    /// endTime and ibuffTime, alliance and event timing, and an items list of BuffItem offers. The
    /// slot is found with getIndexInAllBuffs, so the same precondition as in updateBuff applies. A
    /// type that matches no case, or a combat or debuff id that is neither kind, returns null.
    /// </summary>
    public virtual object getSubMenuInfor(int _type, int _id)
    {
        BuffItem  buffItem = null;
        
        Datas  datas = Datas.instance();
        System.Collections.Hashtable  data = null;
        UnityScript.Lang.Array  propItems = new UnityScript.Lang.Array();

        int[] tem = null;
        
        int  currentIndex = getIndexInAllBuffs(_type, _id);
        QueueItem queueItem = (QueueItem)g_allBuffItems[currentIndex];

        switch (_type)
        {
            case (int)Constant.BuffType.TROOP_SIZE:
                // The description includes the current total boost only when that total is
                // non-zero; otherwise the generic text is used.
                int  troopSizeBoostV = GetTroopSizeBoost();
                TroopSizeCalculator  troopSizeBoost = GetTroopSizeCalculator();
                data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", troopSizePath}
                        , {"des", troopSizeBoostV != 0 ? Data.getArString("BuffDescription.IncreaseTLBy", "D.{0}",
                            new int[] {troopSizeBoostV}) : Data.getArString("BuffDescription.IncreaseTL")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}
                        , {"ibuffTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}, {"troopSizeBoost", troopSizeBoost}
                        , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
                 };
                tem = ItemIds.TroopSizeBoosts;
                // Lists each troop-size item that is owned or sold in the shop; an item with no
                // stock and no shop entry is left out. sub_price and sub_salePrice come from the
                // two getPriceOfItem forms in the ATTACK category.
                for(int i = 0; i < tem.Length; i++)
                {
                    int  itemCount = getItemCount(tem[i]);
                    if (itemCount == 0 && !Shop.instance.IsItemExistInShop(tem[i]))
                        continue;
                    buffItem = new BuffItem();
                    buffItem.id = tem[i];
                    buffItem.type = _type;
                    buffItem.sub_icon = TextureConfig.instance().LoadTileNameFromSetting("i" + tem[i], TextureType.BUTTON);
                    buffItem.sub_des = Data.getArString("itemDesc.i" + tem[i]);
                    buffItem.sub_name = Data.getArString("itemName.i" + tem[i]);
                    buffItem.sub_owned = itemCount;
                    buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i], true);
                    buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i]);
                    propItems.Push(buffItem);
                }
                break;
            case (int)Constant.BuffType.CASTAR_PROTECTION:
                HashObject  seed =GameMain.instance().getSeed();
                long  castarProtectTime = Global.INT64( seed["castar"]["protectTime"]);
                // Zero or negative once protection has ended, which selects the plain description
                // instead of the one for a running shield.
                int  remainTime = (int)(castarProtectTime - GameMain.unixtime());
                data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", protectCastarPic}
					, {"des", remainTime <= 0 ? Data.getArString("BuffDescription.CastarProtection") : Data.getArString("BuffDescription.CastarProtectionLast")}
					, {"endTime", castarProtectTime}
					, {"ibuffTime", castarProtectTime}
					 , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
                 };
                tem = ItemIds.CastarBoosts;
                for(int i = 0; i < tem.Length; i++)
                {
                    int  itemCount = getItemCount(tem[i]);
                    if (itemCount == 0 && !Shop.instance.IsItemExistInShop(tem[i]))
                        continue;
                    buffItem = new BuffItem();
                    buffItem.id = tem[i];
                    buffItem.type = _type;
                    // Every castar item uses the same button tile, whatever its id.
                    buffItem.sub_icon = TextureConfig.instance().LoadTileNameFromSetting("i951", TextureType.BUTTON);
                    buffItem.sub_des = Data.getArString("itemDesc.i" + tem[i]);
                    buffItem.sub_name = Data.getArString("itemName.i" + tem[i]);
                    buffItem.sub_owned = itemCount;
                    buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i], true);
                    buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i]);
                    propItems.Push(buffItem);
                }
                break;
            // The only case that fills eventBuffTime and eventBuffValue. GetGloryBoostCalculator
            // also refreshes the glory event flags as a side effect.
            case (int)Constant.BuffType.GLORY:
                int  GloryBoostV = GetGloryBoost();
                GloryBoostCalculator  GloryBoost = GetGloryBoostCalculator();
                data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", gloryPath}
                        , {"des", GloryBoostV != 0 ? Data.getArString("BuffDescription.IncreaseGloryBy", "D.{0}",
                            new int[] {GloryBoostV}) : Data.getArString("BuffDescription.IncreaseGlory")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}
                        , {"ibuffTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}, {"GloryBuffBoost", GloryBoost}
                        , {"aliBuffTime", 0}
						, {"eventBuffTime", GloryBoost.time_event}, {"eventBuffValue", GloryBoost.percent_event}
						, {"items", propItems}
                 };
                tem = ItemIds.GloryBoosts;
                for(int i = 0; i < tem.Length; i++)
                {
                    int  itemCount = getItemCount(tem[i]);
                    if (itemCount == 0 && !Shop.instance.IsItemExistInShop(tem[i]))
                        continue;
                    buffItem = new BuffItem();
                    buffItem.id = tem[i];
                    buffItem.type = _type;
                    buffItem.sub_icon = TextureConfig.instance().LoadTileNameFromSetting("i" + tem[i], TextureType.BUTTON);
                    buffItem.sub_des = Data.getArString("itemDesc.i" + tem[i]);
                    buffItem.sub_name = Data.getArString("itemName.i" + tem[i]);
                    buffItem.sub_owned = itemCount;
                    buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i], true);
                    buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i]);
                    propItems.Push(buffItem);
                }
                break;
            // Offers the slot's own item and the next id up, both priced in the shop's PRODUCT
            // category. Icon names here are "i" plus the id, with no tile lookup.
            case (int)Constant.BuffType.RESOURCE:
                buffItem = new BuffItem();
                buffItem.id = queueItem.id;
                buffItem.type = _type;
                buffItem.sub_icon = "i" + buffItem.id;
                buffItem.sub_des = Data.getArString("itemDesc." + "i" + buffItem.id);
                buffItem.sub_name = Data.getArString("itemName." + "i" + buffItem.id);
                buffItem.sub_owned = getItemCount(buffItem.id);
                buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.PRODUCT, buffItem.id, true);
                buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.PRODUCT, buffItem.id);
                propItems.Push(buffItem);

                buffItem = new BuffItem();
                buffItem.id = queueItem.id + 1;
                buffItem.type = _type;
                buffItem.sub_icon = "i" + buffItem.id;
                buffItem.sub_des = Data.getArString("itemDesc." + "i" + buffItem.id);
                buffItem.sub_name = Data.getArString("itemName." + "i" + buffItem.id);
                buffItem.sub_owned = getItemCount(buffItem.id);
                buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.PRODUCT, buffItem.id, true);
                buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.PRODUCT, buffItem.id);
                propItems.Push(buffItem);

                // Maps the item id to a description suffix. An id of 111 gives 111 × 0.1 − 10 =
                // 1.1, truncated to 1; an id of 101 gives 0.1, truncated to 0.
                int  buffId = (int )(queueItem.id * 0.1f - 10);
                data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                    , {"icon", resourcePath + queueItem.level}
                    , {"des", Data.getArString("BuffDescription." + "Resource" + buffId)}
                    , {"endTime", queueItem.endTime}
                    , {"ibuffTime", queueItem.endTime}   , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
                 };
                break;
            // A single fixed offer with a set price of 5, an owned count of 0 and no item id.
            case (int)Constant.BuffType.ANTISCOUT:
                buffItem = new BuffItem();
                buffItem.type = _type;
                buffItem.sub_icon = antiscoutPath;
                buffItem.sub_des = Data.getArString("WatchTower.AntiScoutDesc");
                buffItem.sub_name = Data.getArString("WatchTower.AntiScouting");
                buffItem.sub_owned = 0;
                buffItem.sub_price = 5;
                buffItem.sub_salePrice = 5;
                propItems.Push(buffItem);
                data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                    , {"icon", antiscoutPath}
                    , {"des", Data.getArString("BuffDescription.AntiScout")}
                    , {"endTime", queueItem.endTime}
                    , {"ibuffTime", queueItem.endTime}   , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
                 };
                break;
            // The slot's id decides between attack and defense. The description shows the value
            // from GetCombatBoost, which adds GloryBuff's legacy boost to the calculator total.
            case (int)Constant.BuffType.COMBAT:
                float  combatBoostV = GetCombatBoost(ItemIds.IsAttackBoost(queueItem.id));
                if (ItemIds.IsAttackBoost(queueItem.id))
                {
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", combatAttackPath}
                        
                        , {"des", combatBoostV != 0 ? Data.getArString("BuffDescription.IncreaseAttackBy", "D.{0}",
                            new float[] {GetCombatBoost(true)}) : Data.getArString("BuffDescription.IncreaseAttack")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}
                        , {"ibuffTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}
                        
                        , {"CombatBoost", GetCombatBoostCalculator(true)},
                        {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
                        , {"icon20", 261}
                        , {"icon50", 263}
                        , {"icon200", 282}
                        , {"icon100", 281}
                 };
                    tem = ItemIds.AttackBoosts;
                }
                else if (ItemIds.IsDefenseBoost(queueItem.id))
                {
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", combatDefencePath}
                        
                        , {"des", combatBoostV != 0 ? Data.getArString("BuffDescription.IncreaseDefenseBy", "D.{0}",
                            new float[] {GetCombatBoost(false)}) : Data.getArString("BuffDescription.IncreaseDefense")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}
                        , {"ibuffTime", getExpireTimeByType(queueItem.itemType, queueItem.id)}   , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}
                        , {"CombatBoost", GetCombatBoostCalculator(false)}, {"items", propItems}
                        , {"icon20", 271}
                        , {"icon200", 302}
                        , {"icon50", 273}
                        , {"icon100", 301}
                 };
                    tem = ItemIds.DefenseBoosts;
                }
                else
                {
                    // The id is neither attack nor defense; data is still null here, so null is
                    // returned and no offers are built.
                    return data;
                }
                for(int i = 0; i < tem.Length; i++)
                {
                    int  itemCount = getItemCount(tem[i]);
                    if (itemCount == 0 && !Shop.instance.IsItemExistInShop(tem[i]))
                        continue;
                    buffItem = new BuffItem();
                    buffItem.id = tem[i];
                    buffItem.type = _type;
                    buffItem.sub_icon = TextureConfig.instance().LoadTileNameFromSetting("i" + tem[i], TextureType.BUTTON);
                    buffItem.sub_des = Data.getArString("itemDesc.i" + tem[i]);
                    buffItem.sub_name = Data.getArString("itemName.i" + tem[i]);
                    buffItem.sub_owned = itemCount;
                    buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i], true);
                    buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i]);
                    propItems.Push(buffItem);
                }
                // Attaches the GloryBuff entries tied to this legacy id under GloryBoost. Only the
                // combat and debuff cases set this key.
                data["GloryBoost"] = GloryBuff.GetBuffList(queueItem.id);
                break;
            case (int)Constant.BuffType.REDUCEDEFENSE:
                int  boostConst = 0;
                // The end time is the earlier of the calculated expiry and GloryBuff's legacy
                // expiry. A legacy value of 0 means none and is ignored: for 800 and 600, the menu
                // shows 600.
                long gloryExpireTime = getExpireTimeByType(queueItem.itemType ,queueItem.id);
                long legacyExpireTime = GloryBuff.GetExpireTimeByLegacyBuffId(queueItem.id);
                if(legacyExpireTime != 0) 
                    gloryExpireTime = Math.Min(gloryExpireTime, legacyExpireTime);
                if (ItemIds.IsReduceDefenseBoost(queueItem.id))
                {
                	// GetDebuffCombatBoost returns a float, and the cast drops any fraction before
                	// the value is shown or tested.
                	boostConst = (int)GetDebuffCombatBoost(true);
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", combatReduceDefencePath}
                        
                        , {"des", boostConst != 0 ? Data.getArString("BuffDescription.ReduceDefenseBy", "D.{0}",
                            new int[] {boostConst}) : Data.getArString("BuffDescription.ReduceDefense")}
                        , {"endTime", gloryExpireTime}
                        , {"ibuffTime", gloryExpireTime}   , {"CombatBoost", GetDebuffCombatBoostCalculator(true)},
                        {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}
                        , {"icon50", 278}
                        , {"icon100", 303}
                        , {"icon200", 304}
                        , {"items", propItems}
                 };
                    tem = ItemIds.ReduceDefenseBoosts;
                }
                else if (ItemIds.IsReduceAttackBoost(queueItem.id))
                {
                	boostConst = (int)GetDebuffCombatBoost(false);
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        ,  {"icon", combatReduceAttackPath}
                        
                        , {"des", boostConst != 0 ? Data.getArString("BuffDescription.ReduceAttackBy", "D.{0}",
                            new int[] {boostConst}) : Data.getArString("BuffDescription.ReduceAttack")}
                        , {"endTime", gloryExpireTime}
                        , {"ibuffTime", gloryExpireTime}   , {"aliBuffTime", 0}, {"eventBuffTime", 0}, {"eventBuffValue", 0}
                        , {"CombatBoost", GetDebuffCombatBoostCalculator(false)}
                        , {"icon50", 268}
                        , {"icon100", 283}
                        , {"icon200", 284}
                        , {"items", propItems}
                 };
                    tem = ItemIds.ReduceAttackBoosts;
                }
                else
                {
                    return data;
                }
                for(int i = 0; i < tem.Length; i++)
                {
                    int  itemCount = getItemCount(tem[i]);
                    if (itemCount == 0 && !Shop.instance.IsItemExistInShop(tem[i]))
                        continue;
                    buffItem = new BuffItem();
                    buffItem.id = tem[i];
                    buffItem.type = _type;
                    buffItem.sub_icon = TextureConfig.instance().LoadTileNameFromSetting("i" + tem[i], TextureType.BUTTON);
                    buffItem.sub_des = Data.getArString("itemDesc.i" + tem[i]);
                    buffItem.sub_name = Data.getArString("itemName.i" + tem[i]);
                    buffItem.sub_owned = itemCount;
                    buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i], true);
                    buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, tem[i]);
                    propItems.Push(buffItem);
                }
                data["GloryBoost"] = GloryBuff.GetBuffList(queueItem.id);
                break;
            // A slot id of -1 means the slot has no item of its own and falls back to 901. The
            // three offers are id, id + 2 and id + 3, which gives 901, 903 and 904 in that case.
            case (int)Constant.BuffType.FRESHMAN: case (int)Constant.BuffType.PEASE:
                buffItem = new BuffItem();
                buffItem.id = queueItem.id != -1 ? queueItem.id : 901;
                buffItem.type = _type;
                buffItem.sub_icon = peasePath + buffItem.id;
                buffItem.sub_des = Data.getArString("itemDesc." + "i" + buffItem.id);
                buffItem.sub_name = Data.getArString("itemName." + "i" + buffItem.id);
                buffItem.sub_owned = getItemCount(buffItem.id);
                buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id, true);
                buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id);
                propItems.Push(buffItem);

                buffItem = new BuffItem();
                buffItem.id = queueItem.id != -1 ? queueItem.id + 2 : 903;
                buffItem.type = _type;
                buffItem.sub_icon = peasePath + buffItem.id;
                buffItem.sub_des = Data.getArString("itemDesc." + "i" + buffItem.id);
                buffItem.sub_name = Data.getArString("itemName." + "i" + buffItem.id);
                buffItem.sub_owned = getItemCount(buffItem.id);
                buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id, true);
                buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id);
                propItems.Push(buffItem);

                buffItem = new BuffItem();
                buffItem.id = queueItem.id != -1 ? queueItem.id + 3 : 904;
                buffItem.type = _type;
                buffItem.sub_icon = peasePath + buffItem.id;
                buffItem.sub_des = Data.getArString("itemDesc." + "i" + buffItem.id);
                buffItem.sub_name = Data.getArString("itemName." + "i" + buffItem.id);
                buffItem.sub_owned = getItemCount(buffItem.id);
                buffItem.sub_price = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id, true);
                buffItem.sub_salePrice = Shop.instance.getPriceOfItem(Shop.ATTACK, buffItem.id);
                propItems.Push(buffItem);
                // Uses the FreshMan text while type 0's own expiry, without the alliance
                // extension, lies in the future, and the Pease text otherwise. Both hashes carry
                // the alliance protection end in aliBuffTime.
                if (getIBuffExpireTimeByType(0, queueItem.id, false) > GameMain.unixtime())
                {
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        , {"icon", peasePath + "565"}
                        , {"des", Data.getArString("BuffDescription.FreshMan")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id, false)}
                        , {"ibuffTime", getIBuffExpireTimeByType(queueItem.itemType, queueItem.id, false)}   , {"aliBuffTime", AllianceExtInfo.ProtectionEndTime()}
                        , {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
						 , {"icon100", peasePath + "565"}
                     };
                }
                else
                {
                    data = new Boo.Lang.Hash { {"type", _type}, {"id", _id}
                        , {"icon", peasePath + "565"}
                        , {"des", Data.getArString("BuffDescription.Pease")}
                        , {"endTime", getExpireTimeByType(queueItem.itemType, queueItem.id, false)}
                        , {"ibuffTime", getIBuffExpireTimeByType(queueItem.itemType, queueItem.id, false)}   , {"aliBuffTime", AllianceExtInfo.ProtectionEndTime()}
                        , {"eventBuffTime", 0}, {"eventBuffValue", 0}, {"items", propItems}
						 , {"icon100", peasePath + "565"}
                  };
                }
                break;
        }
        return data;
    }
    

    /// <summary>
    /// Builds one list row from a slot: description, alert title, icon, end times, alliance times,
    /// whether the row can be clicked, type and item id. Most cases reuse the slot's stored
    /// endTime. Combat, debuff and castar rows re-read their expiry, so the row is current even if
    /// update has not run. canClick starts true, and only the antiscout case turns it off.
    /// </summary>
    object createItemData(QueueItem  queueItem)
    {
        int  itemType = queueItem.itemType;
        int  itemId = queueItem.id;
        String  iconPath = String.Empty;
        String  content = String.Empty;
        String  title = String.Empty;
        Hashtable  buffData = null;
        bool  canClick = true;
        
        Datas  datas = Datas.instance();
        
        long  Endtime = queueItem.endTime;
        long  AliBuffTime = 0;
        long  AliBuffStartTime = 0;
        long  IBuffTime = 0;
        switch (itemType)
        {
            case (int)Constant.BuffType.GLORY:
                int  GloryBoost = GetGloryBoost();
                iconPath = gloryPath;
                content = GloryBoost != 0 ? Data.getArString("BuffDescription.IncreaseGloryBy", "D.{0}",
                    new int[] {GloryBoost}) : Data.getArString("BuffDescription.IncreaseGlory");
                IBuffTime = Endtime;
                break;
            case (int)Constant.BuffType.RESOURCE:
                iconPath = (resourcePath + queueItem.level);
                // Same id-to-suffix mapping as the resource menu: 141 gives 14.1 − 10 = 4.1,
                // truncated to 4.
                itemId = (int)(itemId * 0.1f - 10);
                content = Data.getArString("BuffDescription." + "Resource" + itemId);
                IBuffTime = Endtime;
                break;
            case (int)Constant.BuffType.ANTISCOUT:
                iconPath = antiscoutPath;
                content = Data.getArString("BuffDescription.AntiScout");
                int  cityId = GameMain.instance().getCurCityId();
                IBuffTime = Endtime;
                // Without a watch tower in the current city, the row carries a warning title and
                // cannot be clicked. With a watch tower, it is locked only while anti-scouting is
                // running.
                if (!Building.instance().hasBuildingbyType(cityId, Constant.Building.WATCH_TOWER))
                {
                    title = Data.getArString("BuffDescription.NoWatchTower");
                    canClick = false;
                }
                else if (queueItem.timeRemaining > 0)
                        canClick = false;
                break;
            case (int)Constant.BuffType.COMBAT:
                float  combatBoostValue = GetCombatBoost(ItemIds.IsAttackBoost(itemId));
                if (ItemIds.IsAttackBoost(itemId))
                {
                    iconPath = combatAttackPath;

                    content = combatBoostValue != 0 ? Data.getArString("BuffDescription.IncreaseAttackBy", "D.{0}",
                        new float[] {combatBoostValue}) : Data.getArString("BuffDescription.IncreaseAttack");
                }
                else if (ItemIds.IsDefenseBoost(itemId))
                {
                    iconPath = combatDefencePath;
                    content = combatBoostValue != 0 ? Data.getArString("BuffDescription.IncreaseDefenseBy", "D.{0}",
                        new float[] {combatBoostValue}) : Data.getArString("BuffDescription.IncreaseDefense");
                }
                // The combat end time comes from getExpireTimeByType, which keeps the earlier of
                // the calculator expiry and the GloryBuff expiry.
                Endtime = getExpireTimeByType(queueItem.itemType, queueItem.id);
                	IBuffTime = Endtime;
                break;
            case (int)Constant.BuffType.REDUCEDEFENSE:
                int  boostConst = 0;

                if (ItemIds.IsReduceDefenseBoost(itemId))
                {
                	boostConst = (int)GetDebuffCombatBoost(true);
                    iconPath = combatReduceDefencePath;
                    content = boostConst != 0 ? Data.getArString("BuffDescription.ReduceDefenseBy", "D.{0}",
                        new int[] {boostConst}) : Data.getArString("BuffDescription.ReduceDefense");
                }
                else if (ItemIds.IsReduceAttackBoost(itemId))
                {
                	boostConst = (int)GetDebuffCombatBoost(false);
                    iconPath = combatReduceAttackPath;
                    content = boostConst != 0 ? Data.getArString("BuffDescription.ReduceAttackBy", "D.{0}",
                        new int[] {boostConst}) : Data.getArString("BuffDescription.ReduceAttack");
                }
                
                // Re-read, then capped by GloryBuff's legacy expiry when one exists, matching the
                // debuff menu in getSubMenuInfor.
                Endtime = getExpireTimeByType(queueItem.itemType, queueItem.id);
                long gloryExpireTime = GloryBuff.GetExpireTimeByLegacyBuffId(queueItem.id);
                if(gloryExpireTime != 0) 
                    Endtime = Math.Min(Endtime, gloryExpireTime);
                IBuffTime = Endtime;
                break;
            case (int)Constant.BuffType.PEASE:
                content = Data.getArString("BuffDescription.Pease");
                iconPath =   peasePath + "565";
				// This start time ends up under the row hash's aliBuffEndTime key.
				AliBuffTime = AllianceExtInfo.ProtectionEndTime();
				AliBuffStartTime = AllianceExtInfo.ProtectionStartTime();
                IBuffTime = getIBuffExpireTimeByType(queueItem.itemType, queueItem.id, false);
                if (queueItem.timeRemaining > 0) canClick = true;
                canClick = true;
                break;
            case (int)Constant.BuffType.FRESHMAN:
                content = Data.getArString("BuffDescription.FreshMan");
                iconPath = peasePath + "565";
                AliBuffTime = AllianceExtInfo.ProtectionEndTime();
                AliBuffStartTime = AllianceExtInfo.ProtectionStartTime();
                canClick = true;
                IBuffTime = getIBuffExpireTimeByType(queueItem.itemType, queueItem.id, false);
                // Once the player's own beginner protection has ended, the row's end time becomes
                // that past time instead of the stored value, which may include alliance
                // protection.
                if (IBuffTime <= GameMain.unixtime()) Endtime = IBuffTime;
                break;
            case (int)Constant.BuffType.CASTAR_PROTECTION:
                iconPath = protectCastarPic;
                HashObject  seed =GameMain.instance().getSeed();
                // Read straight from the seed rather than from the slot, so the row follows the
                // latest castar data.
                Endtime = Global.INT64( seed["castar"]["protectTime"]);
                IBuffTime = Endtime;
                int  remainTime = (int)(Endtime - GameMain.unixtime());
                content = remainTime <= 0 ? Data.getArString("BuffDescription.CastarProtection") : Data.getArString("BuffDescription.CastarProtectionLast");
                canClick = true;
                break;
            case (int)Constant.BuffType.TROOP_SIZE:
                int  boostV = GetTroopSizeBoost();
                content = boostV != 0 ? Data.getArString("BuffDescription.IncreaseTLBy", "D.{0}",
                    new int[] {boostV}) : Data.getArString("BuffDescription.IncreaseTL");
                iconPath = troopSizePath;
                IBuffTime = Endtime;
                canClick = true;
                break;
        }
        // Keys are fixed for every type; fields a case did not set keep their defaults of empty
        // text, 0 or true.
        buffData = new Boo.Lang.Hash { {"description", content}, {"alert", title}, {"path", iconPath}, {"endTime", Endtime}, {"ibuffTime", IBuffTime}, {"aliBuffTime", AliBuffTime}, {"aliBuffEndTime", AliBuffStartTime}, {"canClick", canClick}, {"type", itemType}, {"itemId", queueItem.id}
        };
        
        return buffData;
    }
    
    
    
    /// <summary>
    /// Reads the attack count for the current city and raises the alert flag only when the count
    /// changes, in either direction. An unchanged count leaves the flag as it is.
    /// </summary>
    public virtual void  updateAlert()
    {
        g_beAttackedNum = Watchtower.instance().GetAttackNumOfCurCity();
        if (g_beAttackedNum != g_lastAttackNum)
        {
            g_isUpdateAlert = true;
            g_lastAttackNum = g_beAttackedNum;
        }
    }
    
    /// <summary>
    /// Periodic pass that expires tracked slots and re-polls attacks. It does nothing if less than
    /// CHECK_ALERT_INTERVAL has passed since the last full pass.
    /// </summary>
    public virtual void  update()
    {
        
        QueueItem  queue = null;
        UnityScript.Lang.Array  arrayIndex = new UnityScript.Lang.Array();
        
        
        g_present = GameMain.unixtime();
        // Throttle: with an interval of 1, two calls within the same second produce only one pass.
        if (g_present - g_lastCheckAlertTime < CHECK_ALERT_INTERVAL) return;
        g_lastCheckAlertTime = g_present;
        // Only tracked slots are refreshed here; idle slots keep their last timeRemaining until
        // updateBuff or a reset.
        if (g_usedBuffIndex.length > 0)
        {
            for (int i = 0; i < g_usedBuffIndex.length; i++)
            {
                queue = (QueueItem ) g_allBuffItems[(int)g_usedBuffIndex[i]];
                queue.calcRemainingTime();
                

                int  queueId = queue.id;

                // A slot that reads as expired may have a later expiry in the seed than the one it
                // stored, so the expiry is fetched again with permanent set before any decision.
                if (queue.timeRemaining <= 0)
                {
                	queue.endTime = getExpireTimeByType(queue.itemType, queueId, true);
                	queue.calcRemainingTime();
                }	
                	
                if (queue.timeRemaining <= 0)
                {
                    // These four ids stay tracked while GloryBuff holds a temporary buff for them,
                    // even with no time left.
                    if (queueId == ItemIds.STAMINA_CONST || queueId == ItemIds.CASTLE_DEFENSE_CONST  || queueId == ItemIds.REDUCE_CASTLE_DEF_CONST || queueId == ItemIds.REDUCE_STAMINA_CONST)
                    {
                        if(GloryBuff.HasTempBuff(queueId) == true)
                        {
                            continue;
                        }
                    }
                	
                	// The two debuff ids also stay tracked while the calculator reports a non-zero
                	// debuff of the matching kind.
                	if (queueId == ItemIds.REDUCE_CASTLE_DEF_CONST  || queueId == ItemIds.REDUCE_STAMINA_CONST)
                    {
                        bool  reduceDefense = ItemIds.IsReduceDefenseBoost(queueId);
                        CombatBoostCalculator  boost = GetDebuffCombatBoostCalculator(reduceDefense);
                        if ((boost.GetAttackDebuff(GameMain.unixtime()) != 0 && !reduceDefense) || (boost.GetDefenseDebuff(GameMain.unixtime()) != 0 && (reduceDefense == true)))
                        {
                            continue;
                        }
                	}
                    // Removes the entry from the list being walked. The i-- makes the next step
                    // read the entry that shifted into position i. deleteBuffIcon runs after the
                    // splice, so it no longer sees this slot.
                    g_usedBuffIndex.splice(i, 1);
                    deleteBuffIcon(queue.itemType);
                    i--;
                }
                
            }
        }
        // Attack polling here runs only while the last count is above zero. A rise from zero is
        // picked up by updateAlert, which resetBuffAndAlert calls.
        if (g_lastAttackNum > 0)
        {
            g_beAttackedNum = Watchtower.instance().GetAttackNumOfCurCity();
            if (g_beAttackedNum != g_lastAttackNum)
            {
                g_isUpdateAlert = true;
                g_lastAttackNum =  g_beAttackedNum;
            }
        }
    }
    
    /// <summary>
    /// Adds a type to the main-screen icon list at most once, and sets isUpdateBuff when it does.
    /// Type 6 shares type 4's icon. Pease takes priority over castar protection: castar is not
    /// added while pease is shown, and adding pease first removes a shown castar icon.
    /// </summary>
    void  addBuffIcon(int  buffType)
    {
        if(buffType == 6) buffType = 4;
        //check the Conflicting of buff , if have the same _type of buff , no need to add to the list
        if (buffType == (int)Constant.BuffType.CASTAR_PROTECTION)
        {
            if (_Global.IsValueInArray(g_buffIconForMainChrome, Constant.BuffType.PEASE))
                return;

        }
        else if (buffType == (int)Constant.BuffType.PEASE)
        {
            if (_Global.IsValueInArray(g_buffIconForMainChrome, Constant.BuffType.CASTAR_PROTECTION))
            {
                int  castarIndex = _Global.IsValueIndex(g_buffIconForMainChrome, (int)Constant.BuffType.CASTAR_PROTECTION);
                if (castarIndex != -1) g_buffIconForMainChrome.RemoveAt(castarIndex);

            }
        }
        //end check
        if (!_Global.IsValueInArray(g_buffIconForMainChrome, buffType))
        {
            g_buffIconForMainChrome.push(buffType);
            g_isUpdateBuff = true;
        }
    }
    
    /// <summary>
    /// Removes a type's icon only when no remaining tracked slot has that type, so when one of two
    /// slots of the same type expires, the icon stays. When no slot is tracked at all, every icon
    /// is cleared, whatever type was passed.
    /// </summary>
    void  deleteBuffIcon(int  buffType)
    {
        if (g_usedBuffIndex.length > 0)
        {
            QueueItem  queue = null;
            bool  buffIconCanBeDeleted = false;
            for (int j = 0; j < g_usedBuffIndex.length; j++)
            {
                queue = (QueueItem ) g_allBuffItems[(int)g_usedBuffIndex[j]];
                if (queue.itemType == buffType)
                    buffIconCanBeDeleted = true;
            }
            if (!buffIconCanBeDeleted)
            {
                int  index = _Global.indexOfValueInArray(g_buffIconForMainChrome, buffType);
                if (index >= 0)
                {
                    g_buffIconForMainChrome.splice(index, 1);
                    g_isUpdateBuff = true;
                }
            }
        }
        else
        {
            g_buffIconForMainChrome.clear();
            g_isUpdateBuff = true;
        }
    }

	/// <summary>
	/// Fills g_allBuffItems with one slot per id in buffItemIds, in group order, recording each
	/// slot's type, id, position in its group as level, and current expiry. A slot is tracked and
	/// gets an icon if it has time left, or if it has no expiry but a GloryBuff temporary buff.
	/// Group 8 is built only when the seed's castar switch is on; because it is the last group,
	/// skipping it leaves every other index unchanged.
	/// </summary>
	void InitAllBuffs()
    {
        QueueItem  queue = null;
		HashObject  seed =GameMain.instance().getSeed();
        bool  castarBuffActive = false;
        // A missing castar entry or switch counts as off.
        if(seed["castar"] != null && seed["castar"]["castarSwitch"] != null) castarBuffActive = Global.ToBool(seed["castar"]["castarSwitch"]);
        for (int i = 0; i < buffItemIds.length; i++)
        {
            if (!castarBuffActive && i == 8)
                continue;
            int[] allItemIds = (int[])buffItemIds[i];
            for (int ii = 0; ii < allItemIds.Length; ii++)
            {
                queue = new QueueItem();
                queue.itemType = i;
                queue.id = allItemIds[ii];
                queue.level = ii;
                // Expiry is read with permanent set, as update and updateBuff also do.
                queue.endTime = getExpireTimeByType(i, allItemIds[ii], true);
                queue.timeRemaining = getTimeRemaining(queue, i);
                g_allBuffItems.push(queue);
                if (queue.timeRemaining > 0 || (queue.endTime == 0 && GloryBuff.HasTempBuff(allItemIds[ii]) == true))
                {
                    g_usedBuffIndex.push(g_allBuffItems.length - 1);
                    addBuffIcon(i);
                }
                
                // Debuff slots may be active only through the debuff calculator. They are tracked
                // in that case too, without their index being added twice.
                if (i == (int)Constant.BuffType.REDUCEDEFENSE)
                {
                	bool  reduceDefense = ItemIds.IsReduceDefenseBoost(allItemIds[ii]);
                	CombatBoostCalculator  boost = GetDebuffCombatBoostCalculator(reduceDefense);
	                if ((boost.GetAttackDebuff(GameMain.unixtime()) != 0 && !reduceDefense) || (boost.GetDefenseDebuff(GameMain.unixtime()) != 0 && (reduceDefense == true)))
	                {
					
						if (!_Global.IsValueInArray(g_usedBuffIndex, g_allBuffItems.length - 1))
						{
							g_usedBuffIndex.push(g_allBuffItems.length - 1);
							addBuffIcon(i);
						}
	                }				
                }
            }
        }
    }
    /// <summary>
    /// Maps a type and item id to its slot in g_allBuffItems. toAdd is the position inside the
    /// group and must match the order of ids in buffItemIds. With groups sized 1, 1, 1, 1, 2, 5, 2,
    /// 1, 1, type 5 with toAdd 1 gives 1 + 1 + 1 + 1 + 2 = 6, plus 1, which is index 7.
    /// </summary>
    int getIndexInAllBuffs(int  _type, int  itemId)
    {
        int  toAdd = 0;
        switch (_type)
        {
            case (int)Constant.BuffType.FRESHMAN: case (int)Constant.BuffType.PEASE: case (int)Constant.BuffType.CASTAR_PROTECTION: case (int)Constant.BuffType.ANTISCOUT: case (int)Constant.BuffType.GLORY: case (int)Constant.BuffType.TROOP_SIZE: toAdd = 0; break;
            // Attack ids map to position 0 and defense ids to position 1; an id that is neither
            // leaves toAdd at 0.
            case (int)Constant.BuffType.COMBAT: if (ItemIds.IsAttackBoost(itemId)) toAdd = 0; else if (ItemIds.IsDefenseBoost(itemId)) toAdd = 1; break;
            // Here reduce-defense ids map to position 1 and reduce-attack ids to position 0.
            case (int)Constant.BuffType.REDUCEDEFENSE: if (ItemIds.IsReduceDefenseBoost(itemId)) toAdd = 1; else if (ItemIds.IsReduceAttackBoost(itemId)) toAdd = 0; break;
            
            case (int)Constant.BuffType.RESOURCE:
                if (ItemIds.IsGoldBoost(itemId))
                     toAdd = 0;
                else if (ItemIds.IsFoodBoost(itemId))
                    toAdd = 1;
                else if (ItemIds.IsLumberBoost(itemId))
                    toAdd = 2;
                else if (ItemIds.IsStoneBoost(itemId))
                    toAdd = 3;
                else if (ItemIds.IsIronBoost(itemId))
                    toAdd = 4;
                break;

        }

        
        int  indexSum = 0;
        // Every type, glory too, is found by summing the groups before it.
        {

            
            // The loop stops one short of the last group. For the last type it therefore ends
            // without a match, and the sum of all earlier groups already equals that group's first
            // index.
            for (int i = 0; i < buffItemIds.length - 1; i++)
            {
                if (i == _type)
                {
                    indexSum += toAdd;
                    break;
                }
                else
                {
                    int[] ids = (int[])buffItemIds[i];
                    indexSum += ids.Length;
                }
            }
        }
        return indexSum;
    }

    /// <summary>
    /// Builds a glory calculator from the seed's bonus and buffEvent data; missing entries become
    /// 0. It also updates the glory event flags. When an event with a future expiry and a positive
    /// percent is seen while the flag was false, the click and detail flags are reset, so the new
    /// event can be shown again.
    /// </summary>
    GloryBoostCalculator GetGloryBoostCalculator()
    {
        GloryBoostCalculator  g = new GloryBoostCalculator();
        HashObject  seed = GameMain.instance().getSeed();
        // A missing bC3200 group yields 0 for both tier times.
        g.time_50 = fortress.Global.INT64(seed["bonus"]["bC3200"] != null ? (object)seed["bonus"]["bC3200"]["bT3201"] : 0);
        g.time_100 = fortress.Global.INT64(seed["bonus"]["bC3200"] != null ? (object)seed["bonus"]["bC3200"]["bT3202"] : 0);
        if(seed["buffEvent"] != null && seed["buffEvent"]["flashOfGlory"] != null && seed["buffEvent"]["flashOfGlory"]["timeExpire"] != null && seed["buffEvent"]["flashOfGlory"]["percent"] != null)
        {
            g.time_event = Global.INT64(seed["buffEvent"]["flashOfGlory"]["timeExpire"]);
            g.percent_event = Global.INT32(seed["buffEvent"]["flashOfGlory"]["percent"]);
            if(g.time_event > GameMain.unixtime() && g.percent_event > 0) 
            {
                if(!g_hasGloryEvent)
                {
                    g_checkedGloryBufDetail = false;
                    g_hasClicked = false;
                }
                g_hasGloryEvent = true;
            }else g_hasGloryEvent = false;
        }else
        {
            g.time_event = 0;
            g.percent_event = 0;
            g_hasGloryEvent = false;
        }
        return g;
    }

    int GetGloryBoost()
    {
        GloryBoostCalculator  g = GetGloryBoostCalculator();
        return g.GetTotalBoost(GameMain.unixtime());
    }

    
    /// <summary>
    /// Reads attack or defense boost expiries and the stack percent from the seed. The
    /// playerEffects part is optional, but the bonus entry is read without a null check. Attack
    /// calculators then get morale data added.
    /// </summary>
    CombatBoostCalculator GetCombatBoostCalculator(bool Attack)
    {
        CombatBoostCalculator  c = new CombatBoostCalculator();
        HashObject  seed = GameMain.instance().getSeed();
        if (Attack)
        {
            c.Boost20 = fortress.Global.INT64(seed["bonus"]["bC2600"]["bT2601"]);
            if (seed["playerEffects"] != null)
            {
                c.Boost100 = fortress.Global.INT64(seed["playerEffects"]["atkStackUpExpire"]);
                c.Boost50 = fortress.Global.INT64(seed["playerEffects"]["atkExpirePer50"]);
                c.Boost200 = fortress.Global.INT64(seed["playerEffects"]["atkStackUpExpirePer200"]);
                c.AddBoost = fortress.Global.INT32(seed["playerEffects"]["atkStackUpPercent"]);
            }
        }
        else
        {
            c.Boost20 = fortress.Global.INT64(seed["bonus"]["bC2700"]["bT2701"]);
            if (seed["playerEffects"] != null)
            {
                c.Boost100 = fortress.Global.INT64(seed["playerEffects"]["defStackUpExpire"]);
                c.Boost50 = fortress.Global.INT64(seed["playerEffects"]["defExpirePer50"]);
                c.Boost200 = fortress.Global.INT64(seed["playerEffects"]["defStackUpExpirePer200"]);
                c.AddBoost = fortress.Global.INT32(seed["playerEffects"]["defStackUpPercent"]);
            }
        }
        c = GetMoraleUpwardBuffData(c, Attack);
        return c;
    }

    public virtual int GetTroopSizeBoost()
    {
        TroopSizeCalculator  c = GetTroopSizeCalculator();
        return c.GetTotalBoost(GameMain.unixtime());
    }

    TroopSizeCalculator GetTroopSizeCalculator()
    {
        TroopSizeCalculator  t = new TroopSizeCalculator();
        HashObject  seed = GameMain.instance().getSeed();
        // A missing bC4000 bonus group gives 0 times for all three tiers.
        t.time_50 = fortress.Global.INT64(seed["bonus"]["bC4000"] != null ? (object)seed["bonus"]["bC4000"]["bT4001"] : 0);
        t.time_100 = fortress.Global.INT64(seed["bonus"]["bC4000"] != null ? (object)seed["bonus"]["bC4000"]["bT4002"] : 0);
        t.time_200 = fortress.Global.INT64(seed["bonus"]["bC4000"] != null ? (object)seed["bonus"]["bC4000"]["bT4003"] : 0);
        return t;
    }
    
    /// <summary>
    /// Fills only the fields for the requested kind of debuff. Without playerEffects, every debuff
    /// field keeps its default.
    /// </summary>
    CombatBoostCalculator GetDebuffCombatBoostCalculator(bool reduceDefense)
    {
        CombatBoostCalculator  c = new CombatBoostCalculator();
        HashObject  seed = GameMain.instance().getSeed();
        if (reduceDefense)
        {
            if (seed["playerEffects"] != null)
            {
                c.defenseDebuff = fortress.Global.INT32(seed["playerEffects"]["dedefStackUpPercent"]);
                c.DefDebuff50 = fortress.Global.INT32(seed["playerEffects"]["dedefExpirePer50"]);
                c.DefDebuff100 = fortress.Global.INT32(seed["playerEffects"]["dedefStackUpExpirePer100"]);
                c.DefDebuff200 = fortress.Global.INT32(seed["playerEffects"]["dedefStackUpExpirePer200"]);
            }
        }
        else
        {
            if (seed["playerEffects"] != null)
            {
                c.attackDebuff = fortress.Global.INT32(seed["playerEffects"]["deatkStackUpPercent"]);
                c.AtkDebuff50 = fortress.Global.INT32(seed["playerEffects"]["deatkExpirePer50"]);
                c.AtkDebuff100 = fortress.Global.INT32(seed["playerEffects"]["deatkStackUpExpirePer100"]);
                c.AtkDebuff200 = fortress.Global.INT32(seed["playerEffects"]["deatkStackUpExpirePer200"]);
            }
        }
        return c;
    }
    /// <summary>
    /// Only attack boosts carry morale. The level is turned into a percent by dividing by 10, so
    /// level 25 gives 2.5. If either seed entry is missing, both fields are set to 0.
    /// </summary>
    CombatBoostCalculator GetMoraleUpwardBuffData(CombatBoostCalculator boost, bool isAttack)
    {
        if (!isAttack)
            return boost;
        HashObject seed = GameMain.instance().getSeed();
        if (seed["playerEffects"] != null && seed["playerEffects"]["atkSkillExpire"] != null && seed["playerEffects"]["atkSkillLv"] != null)
        {
            boost.moraleUpExpire = Global.INT64(seed["playerEffects"]["atkSkillExpire"]);
            boost.moraleUpPercent = Global.INT32(seed["playerEffects"]["atkSkillLv"]) / 10f;
        }
        else
        {
            boost.moraleUpExpire = 0;
            boost.moraleUpPercent = 0;
        }
        return boost;
    }
    /// <summary>
    /// Calculator total at the current time plus GloryBuff's legacy boost for the stamina id or the
    /// castle defense id. GloryBuff receives the time cast to int.
    /// </summary>
    float GetCombatBoost(bool Attack)
    {
        int  tempBuffBoost;
        
        if (Attack) tempBuffBoost = GloryBuff.GetTotalBoostByLegacyBuffId(ItemIds.STAMINA_CONST, (int)GameMain.unixtime());
        else tempBuffBoost = GloryBuff.GetTotalBoostByLegacyBuffId(ItemIds.CASTLE_DEFENSE_CONST, (int)GameMain.unixtime());
        return GetCombatBoostCalculator(Attack).GetTotalBoost(GameMain.unixtime()) + tempBuffBoost;
    }
    
    /// <summary>
    /// Same sum for debuffs: the calculator's current defense or attack debuff plus GloryBuff's
    /// legacy boost for the matching reduce id.
    /// </summary>
    float GetDebuffCombatBoost(bool reduceDefense)
    {
    	
    	int  tempBuffBoost;
        CombatBoostCalculator  boost = GetDebuffCombatBoostCalculator(reduceDefense);
        float  value;
        if (reduceDefense)
        {
        	tempBuffBoost = GloryBuff.GetTotalBoostByLegacyBuffId(ItemIds.REDUCE_CASTLE_DEF_CONST, (int)GameMain.unixtime());
            value = boost.GetDefenseDebuff(GameMain.unixtime()) + tempBuffBoost;
        }
        else
        {
        	tempBuffBoost = GloryBuff.GetTotalBoostByLegacyBuffId(ItemIds.REDUCE_STAMINA_CONST, (int)GameMain.unixtime());
            value = boost.GetAttackDebuff(GameMain.unixtime()) + tempBuffBoost;
        }
        return value;
    }
    

    
    
    /// <summary>
    /// Time left, negative once expired. Pease and freshman ignore the slot's endTime and use the
    /// combined expiry, which includes alliance protection.
    /// </summary>
    long getTimeRemaining(QueueItem  queue, int  type)
    {
        long  timeRemaining = queue.endTime - GameMain.unixtime();
        if (type == (int)Constant.BuffType.PEASE || type == (int)Constant.BuffType.FRESHMAN) //only for pease and beignner protect shield
            timeRemaining = getExpireTimeByType(type, 0, false) - GameMain.unixtime();
        return timeRemaining;
    }
    long getABuffStartTimeByType(int _type, int itemId, bool permanent)
    {
        return (_type == (int)Constant.BuffType.PEASE || _type == (int)Constant.BuffType.FRESHMAN) ? AllianceExtInfo.ProtectionStartTime() : 0;
    }
    /// <summary>
    /// Expiry of the player's own protection only, without the alliance extension; 0 when the war
    /// status does not match. Other types defer to getExpireTimeByType.
    /// </summary>
    long getIBuffExpireTimeByType(int _type, int itemId, bool permanent)
    {
        
		HashObject  seed = GameMain.instance().getSeed();
        long  time;
        if (_type == (int)Constant.BuffType.PEASE)
        {
            if (Global.INT32(seed["player"]["warStatus"]) == 3) //po'zheng
                time = Global.INT64(seed["player"]["truceExpireUnixTime"]);
            else
                time = 0;
        }
        else if (_type == (int)Constant.BuffType.FRESHMAN)
        {
            if (Global.INT32(seed["player"]["warStatus"]) == 2) //preProtectionStatus
                time = Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]);
            else
                time = 0;
        }
        else
        {
            time = getExpireTimeByType(_type, itemId, permanent);
        }
        return time;
    }
    /// <summary>
    /// Central expiry lookup; returns 0 when a buff has no running time. Most types read a fixed
    /// seed path. Combat and debuff combine a calculator with GloryBuff, and pease and freshman
    /// take the later of their own expiry and the alliance protection end. Permanent is passed on
    /// only to the combat calculator.
    /// </summary>
    long getExpireTimeByType(int _type, int itemId, bool Permanent)
    {
        long  time = 0;
        HashObject  seed = GameMain.instance().getSeed();
        switch (_type)
        {
            case (int)Constant.BuffType.CASTAR_PROTECTION:
                time = Global.INT64(seed["castar"]["protectTime"]);
                break;
            case (int)Constant.BuffType.TROOP_SIZE:
                TroopSizeCalculator  troopSizeBoost = GetTroopSizeCalculator();

                time = troopSizeBoost.GetExpireTime(GameMain.unixtime());
                break;
             case (int)Constant.BuffType.GLORY:
                GloryBoostCalculator  gloryBoost = GetGloryBoostCalculator();
                time = gloryBoost.GetExpireTime(GameMain.unixtime());
                break;
            case (int)Constant.BuffType.RESOURCE:
                if (ItemIds.IsGoldBoost(itemId))
                    time = Global.INT64(seed["bonus"]["bC1000"]["bT1001"]);
                else if (ItemIds.IsFoodBoost(itemId))
                    time = Global.INT64(seed["bonus"]["bC1100"]["bT1101"]);
                else if (ItemIds.IsLumberBoost(itemId))
                    time = Global.INT64(seed["bonus"]["bC1200"]["bT1201"]);
                else if (ItemIds.IsStoneBoost(itemId))
                    time = Global.INT64(seed["bonus"]["bC1300"]["bT1301"]);
                else if (ItemIds.IsIronBoost(itemId))
                    time = Global.INT64(seed["bonus"]["bC1400"]["bT1401"]);
                break;
            case (int)Constant.BuffType.ANTISCOUT:
                int  cityId = GameMain.instance().getCurCityId();
                // Anti-scouting is stored per city, so the value follows the current city.
                time = Global.INT64(seed["antiscouting"]["city" + cityId]);
                break;
            case (int)Constant.BuffType.COMBAT:
                CombatBoostCalculator  boost = GetCombatBoostCalculator(ItemIds.IsAttackBoost(itemId));
                long  boostExpireTime = boost.GetExpireTime(GameMain.unixtime(), Permanent);
                long  loreExpireTime = GloryBuff.GetExpireTimeByLegacyBuffId(itemId);
                // A 0 means absent, so the other value is used; if both are set, the earlier one
                // is kept. Boost 500 and lore 300 give 300, and boost 0 with lore 300 also gives
                // 300.
                if(boostExpireTime == 0)
                    time = loreExpireTime;
                else if(loreExpireTime == 0)
                    time = boostExpireTime;
                else if(loreExpireTime < boostExpireTime)
                    time = loreExpireTime;
                else
                    time = boostExpireTime;
                break;
            case (int)Constant.BuffType.REDUCEDEFENSE:
                bool  reduceDefense = ItemIds.IsReduceDefenseBoost(itemId);
                CombatBoostCalculator  Debuffboost = GetDebuffCombatBoostCalculator(reduceDefense);
                long  legacyExpireTime = GloryBuff.GetExpireTimeByLegacyBuffId(itemId);
                long  debuffExpireTime = 0;
                if(reduceDefense)
                	debuffExpireTime = Debuffboost.GetDefDebuffExpireTime(GameMain.unixtime());
                else
                	debuffExpireTime = Debuffboost.GetAtkDebuffExpireTime(GameMain.unixtime());
                // The calculator's debuff expiry is used whenever it is non-zero, even if
                // GloryBuff's is later. The legacy value is used only otherwise, and the result is
                // 0 if both are absent.
                if(debuffExpireTime != 0)
                	time = (int)debuffExpireTime;
                else if(legacyExpireTime > 0)
                	time = legacyExpireTime;
                break;
            case (int)Constant.BuffType.PEASE:
                if (Global.INT32(seed["player"]["warStatus"]) == 3) //3 means pozheng status
                {

                    time = Global.INT64(seed["player"]["truceExpireUnixTime"]);
                    // The alliance protection end replaces the truce time when it is later: 1000
                    // and 1500 give 1500.
                    if (AllianceExtInfo.ProtectionEndTime() > time)
                        time = AllianceExtInfo.ProtectionEndTime();
                }
                break;
            case (int)Constant.BuffType.FRESHMAN:
                if (Global.INT32(seed["player"]["warStatus"]) == 2) //2 means beginnerprotect status
                {
                    time = Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]);
                    // Same rule for beginner protection: the later of the player's own expiry and
                    // the alliance protection end is kept.
                    if (AllianceExtInfo.ProtectionEndTime() > time)
                        time = AllianceExtInfo.ProtectionEndTime();
                }
                break;
        }
        return time;
    }

    /// <summary>
    /// Shorthand with permanent set to false, used by the menus, the list rows and the type 1
    /// check. InitAllBuffs, updateBuff and update pass true instead.
    /// </summary>
    long getExpireTimeByType(int _type, int itemId)
    {
        return getExpireTimeByType(_type, itemId, false);
    }
}
