/*
 * Connects the game's gear, inventory and network code to the jewel UI models. GearViewObjectModel
 * fills one reused view object from an Arm: names, stats and skills come from GearManager, and
 * socket contents come from a single registered socket model. JewelCombineModel and
 * JewelSocketsManagerImpl send gearJewel.php requests. Their success callbacks update socket
 * values, the jewel container, inventory and gem counts, then notify listeners.
 * JewelContainerModelImpl keeps a jewel map that follows MyItems and reads the inventory count
 * back after each change. Failure handlers, wrapped by ErrorCallable, look up a localized message
 * from the server error code and then send a cancel or fail notice.
 */
using fortress;
using Boo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;

[Serializable]
public class GearViewObjectModel : fortress.Models.Gear.IGearViewObjectModel
{
    /// <summary>
    /// This one instance is reused across refreshes: ResetGearViewObject overwrites its fields
    /// instead of creating a new object, so anyone holding the reference sees the new values.
    /// </summary>
    private fortress.Models.Gear.GearViewObject gearViewObject;
    /// <summary>
    /// The single socket model that supplies jewel slot info; ResetGearViewObject dereferences it,
    /// so a model must be registered before a gear is shown.
    /// </summary>
    private fortress.Models.Jewel.IJewelSocketModel socketModel;

    public GearViewObjectModel()
    {
        gearViewObject = new fortress.Models.Gear.GearViewObject();
    }
    public virtual void RegisterSocketModel(fortress.Models.Jewel.IJewelSocketModel model)
    {
        // Registering the same model again is accepted; registering a different model while one is
        // held throws, so the old one must be unregistered first.
        if (socketModel != null && socketModel != model)
            throw new Exception("More than one provider registered");
        socketModel = model;
    }
    public virtual void UnRegisterSocketModel(fortress.Models.Jewel.IJewelSocketModel model)
    {
        // Only the model currently registered can clear the field; unregistering any other model
        // is ignored.
        if (socketModel == model) socketModel = null;
    }
    public virtual fortress.Models.Gear.GearViewObject GetGearViewObject()
    {
        // Refreshes from the arm of the current menu only when that menu is an ArmMenu; otherwise
        // the last filled state is returned unchanged.
        ArmMenu menu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
        if (menu)
        {
            Arm arm = menu.CurrentArm();
            ResetGearViewObject(arm);
        }
        return gearViewObject;
    }
    public virtual void ResetGearViewObject(Arm arm)
    {
        if (arm != null)
        {
            gearViewObject.id = arm.PlayerID;
            gearViewObject.name = GearManager.Instance().GetArmName(arm);
            gearViewObject.iconName = GearManager.Instance().GetImageName(arm);
            gearViewObject.gearType = (Constant.GearType)arm.Category;
            gearViewObject.level = arm.SkillLevel;

            // A new three-entry array on each reset, in the fixed order attack, life, troop limit;
            // each value is computed from the arm's GDS id and star level and stored as text.
            gearViewObject.attributes = new fortress.Models.Gear.GearViewObject.GearAttribute[3];
            gearViewObject.attributes[0] = new fortress.Models.Gear.GearViewObject.GearAttribute(fortress.Models.Gear.GearViewObject.GearAttributeType.Attack,
                GearManager.Instance().GetArmAttack(arm.GDSID, arm.StarLevel).ToString());
            gearViewObject.attributes[1] = new fortress.Models.Gear.GearViewObject.GearAttribute(fortress.Models.Gear.GearViewObject.GearAttributeType.Life,
                GearManager.Instance().GetArmLife(arm.GDSID, arm.StarLevel).ToString());
            gearViewObject.attributes[2] = new fortress.Models.Gear.GearViewObject.GearAttribute(fortress.Models.Gear.GearViewObject.GearAttributeType.TroopLimit,
                GearManager.Instance().GetArmTroop(arm.GDSID, arm.StarLevel).ToString());

            gearViewObject.starLevel = arm.StarLevel;
            gearViewObject.rarity = arm.Rare;
            // Tests the tens digit of GDSID, and the ones digit becomes legendLevel: for 1234,
            // 1234/10 is 123 and 123%10 is 3, so isLegend is true and legendLevel is 4; for 1245
            // the tens digit is 4, so isLegend is false and legendLevel is 5.
            if ((arm.GDSID / 10) % 10 == 3)
                gearViewObject.isLegend = true;
            else
                gearViewObject.isLegend = false;
            gearViewObject.legendLevel = arm.GDSID % 10;

            Knight knight = GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
            if (knight != null)
            {
                int cityOrder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
                // The owner line joins the localized label with the knight's display name, which
                // depends on the order of the knight's city.
                gearViewObject.ownerHeroName = fortress.Data.getArString("Common.Owner") + ": " +
                 GeneralHelper.getKnightShowName(knight.Name, cityOrder, knight.Race);
            }
            // Skills are rebuilt before the socket lookup, which uses the same PlayerID that is
            // stored in gearViewObject.id.
            ResetGearViewObjectSkills(arm);
            gearViewObject.jewelSlotsInfo = socketModel.GetJewelSockets(arm.PlayerID);
        }
    }

    /// <summary>
    /// Makes two passes over arm.Skills: the first counts skills up to the first NullSkillID entry
    /// and finds the highest unlocked index, the second fills that many attributes. The dictionary
    /// is not changed between passes, so both walk it in the same order.
    /// </summary>
    public virtual void ResetGearViewObjectSkills(Arm arm)
    {
        Dictionary<int, ArmSkill> skills = arm.Skills;
        int j = 0;
        int lastActiveSkillIndex = -1;
        int nextSkillExp = 0;
        
        ArmSkill skill = null;
        foreach (object at in skills.Values)
        {
            skill=(ArmSkill)at;
            if (skill.ID == Constant.Gear.NullSkillID)
                break;
            // The threshold for skill j is the arm's experience requirement at j+1, so
            // lastActiveSkillIndex ends as the last j whose threshold is reached: with thresholds
            // 100, 300, 600 and experience 350 it becomes 1; below 100 it stays -1.
            nextSkillExp = GearManager.Instance().GetArmExperence(arm.GDSID, j+1);
            if (arm.Experence >= nextSkillExp) lastActiveSkillIndex = j;
            j++;
        }
        gearViewObject.lastActiveSkillIndex = lastActiveSkillIndex;
        gearViewObject.skillAttributes = new fortress.Models.Gear.GearViewObject.GearAttribute[j];
        int skillsCnt = j;
        j = 0;
        foreach (object at in skills.Values)
        {
            skill = (ArmSkill)at;
            // Stopping at the first-pass count leaves out the NullSkillID marker and every entry
            // after it.
            if (j >= skillsCnt)
                break;
            gearViewObject.skillAttributes[j] = new fortress.Models.Gear.GearViewObject.GearAttribute(
                GetSkillGearAttribute(skill.ID), GetSkillValue(skill.ID, arm.SkillLevel));
            j++;
        }
    }

    /// <summary>
    /// Maps a skill's icon name onto GearAttributeType by enum member name; a null or unknown name
    /// falls back to the enum's default value instead of throwing.
    /// </summary>
    public static fortress.Models.Gear.GearViewObject.GearAttributeType GetSkillGearAttribute(int skillId)
    {
        string iconSkill = GearSkillGDS.instance().GetIconSkill(skillId);
        try
        {
            return (fortress.Models.Gear.GearViewObject.GearAttributeType)
                Enum.Parse(typeof(fortress.Models.Gear.GearViewObject.GearAttributeType), iconSkill);
        }
        catch (Exception)
        {
            return default(fortress.Models.Gear.GearViewObject.GearAttributeType);
        }
    }

    /// <summary>
    /// Percent skills store their value scaled by 10000: 1250 becomes 0.125, which P2 with the
    /// invariant culture prints as "12.50 %"; other skills print the raw integer.
    /// </summary>
    public static string GetSkillValue(int skillId, int level)
    {
        int levelData = GearSkillGDS.instance().GetLevelData(skillId, level);
        bool isPercent = GearManager.Instance().IsPercent(skillId);
        string value = string.Empty;
        if(isPercent)
            // /100f * 100f = %
            value = (levelData / 10000f).ToString("P2", CultureInfo.InvariantCulture);
        else
            value = levelData.ToString();
        return value;
    }
}

/// <summary>
/// Sends combine requests for a jewel category and level, reports the outcome through the base
/// class notifications and adjusts the jewel container from the server response.
/// </summary>
[Serializable]
public class JewelCombineModel : fortress.Models.Jewel.JewelCombineModelBase
{
    public JewelCombineModel()
    { }

    public override void OnJewelCombine(fortress.Models.Jewel.JewelData data, int count)
    {
        RequestJewelCombine(data, count);
    }

    private void RequestJewelCombine(fortress.Models.Jewel.JewelData data, int count)
    {
        // Built before the null check; when data is null, no request is sent and neither success
        // nor failure is notified. The error code becomes an "Error.err_" lookup that is shown
        // only if a localized string exists, while NotifyCombineFailed always fires.
        ICallable failCallback = new ErrorCallable(delegate(string msg, string code)
        {
            string err = Data.getArString("Error.err_" + code);
            if (err != null)
                ErrorMgr.instance().PushError("", err);
            NotifyCombineFailed(data, count);
        });
        if (data != null)
        {
            string url = "gearJewel.php";
            // The server identifies the recipe by category and level, plus the number of combines.
            UnityNet.reqWWW(url, new Hash {
                { "_ac", "combine" },
                { "typeId", data.category },
                { "lv", data.level },
                { "num", count},
            }, new HashObjectCallable(this.OnRequestJewelOk), failCallback);
        }
    }

    /// <summary>
    /// Positive counts add jewels and any other count destroys -countMod. The else pairs with the
    /// inner if, so nothing happens without a containerModel; OnRequestJewelOk only passes non-zero
    /// values.
    /// </summary>
    public virtual void OnJewelCountUpdate(int jewelId, int countMod)
    {
        if (containerModel != null)
            if (countMod > 0)
                containerModel.AddJewel(jewelId, countMod);
            else
                containerModel.DestoryJewel(jewelId, -countMod);
    }

    /// <summary>
    /// Does nothing when ok is false. On success, listeners first get the consumed item's data and
    /// the produced count; then the container gains num of itemId and loses useNum of useItem, so
    /// itemId 5, num 1, useItem 4, useNum 3 gives +1 of 5 and -3 of 4.
    /// </summary>
    public virtual void OnRequestJewelOk(HashObject result)
    {
        if (Global.ToBool(result["ok"].Value))
        {
            HashObject data = result["data"];
            int itemId = Global.INT32(data["itemId"]);
            int num = Global.INT32(data["num"]);
            int useItem = Global.INT32(data["useItem"]);
            int useNum = Global.INT32(data["useNum"]);
            NotifyCombineSucceed(fortress.Models.Jewel.GDS.JewelGDS.Instance().
                GetJewelData(useItem), num);

            if (itemId > 0 && num > 0)
                OnJewelCountUpdate(itemId, num);
            if (useItem > 0 && useNum > 0)
                OnJewelCountUpdate(useItem, -useNum);
        }
    }
}

/// <summary>
/// Keeps the jewel map in step with MyItems: a reload builds it from the inventory, and add or
/// destroy calls change the inventory first and the map after.
/// </summary>
[Serializable]
public class JewelContainerModelImpl : fortress.Models.Jewel.JewelContainerModelBase
{
    public JewelContainerModelImpl()
    {
    }

    protected override void ReloadJewelMap()
    {
        // Creates the map on first use and then clears it, so a reload reflects only the current
        // inventory.
        if (jewelMap == null)
            jewelMap = new Dictionary<int, fortress.Models.Jewel.JewelUserData>();
        jewelMap.Clear();
        var itemList = MyItems.instance().GetList(MyItems.Category.Jewel);

        fortress.Models.Jewel.JewelUserData data = null;
        fortress.Models.Jewel.JewelData jewelData = null;

        // Inventory items without GDS jewel data are skipped, and Add throws if two entries
        // resolve to the same jewel id.
        foreach (InventoryInfo item in itemList)
        {
            jewelData = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData(item.id);
            if (jewelData == null)
                continue;

            data = new fortress.Models.Jewel.JewelUserData(jewelData, item.quant);
            jewelMap.Add(jewelData.id, data);
        }
    }

    protected override fortress.Models.Jewel.JewelUserData DoAddJewel(int jewelId, int count)
    {
        // Accepts only positive counts; the inventory is updated before the base class updates the
        // map.
        if (count > 0)
        {
            MyItems.instance().AddItem(jewelId, count);
            return base.DoAddJewel(jewelId, count);
        }
        else
            throw new NotSupportedException("Use DestoryJewel to substract item");
    }

    /// <summary>
    /// Subtracts from MyItems, then reads the remaining count back instead of subtracting locally.
    /// If nothing is left, the entry is removed with a destroy notice; an existing entry gets the
    /// new count and an update notice; an id missing from the map gets a new entry and an add
    /// notice. Having 3 and destroying 1 gives existCount 2 and an update.
    /// </summary>
    protected override bool DoDestoryJewel(int jewelId, int count)
    {
        if (count > 0)
        {
            // A map not built yet is loaded first, so the lookups below have entries to find.
            if (jewelMap == null)
                ReloadJewelMap();

            MyItems.instance().subtractItem(jewelId, count);

            int existCount = (int)MyItems.instance().countForItem(jewelId);
            if (existCount <= 0)
            {
                jewelMap.Remove(jewelId);
                NotifyDestoryJewelUserData(jewelId);
            }
            else if (jewelMap.ContainsKey(jewelId))
            {
                jewelMap[jewelId].count = existCount;
                NotifyUpdateJewelUserData(jewelMap[jewelId]);
            }
            else
            {
                var jewelData = fortress.Models.Jewel.GDS.JewelGDS.Instance().
                    GetJewelData(jewelId);
                jewelMap[jewelId] =
                    new fortress.Models.Jewel.JewelUserData(jewelData, existCount);

                NotifyAddJewelUserData(jewelMap[jewelId]);
            }
        }
        else
            throw new NotSupportedException("Use AddJewel to add item");
        return false;
    }
}

[Serializable]
public class JewelSocketsManagerImpl : fortress.Models.Jewel.JewelSocketsManager
{
    /// <summary>
    /// Per-socket unlock costs are parsed on first use and cached; while the config value is
    /// missing or malformed they stay null and are parsed again on the next call.
    /// </summary>
    public int[] unlockRunesNeed = null;
    public int[] unlockMithrilNeed = null;

    public JewelSocketsManagerImpl()
    {
    }

    public override void InitWithData(HashObject result)
    {
        if (Global.ToBool(result["ok"].Value))
        {
            HashObject data = result["data"];
            if (data != null)
            {
                // data maps each gear id to an object with keys slot1 to slotN; local arrays are
                // zero-based, so slot1 lands at index 0.
                foreach (object gId in data.Table.Keys)
                {
                    HashObject info = data[Global.ToString(gId)];
                    if (info != null)
                    {
                        int[] sockets = new int[Constant.MAX_JEWEL_SOCKET_COUNT];
                        for (int i = 0; i < sockets.Length; i++)
                            sockets[i] = Global.INT32(info["slot" + (i + 1)]);
                        SetSocketValue(Global.INT32(gId), sockets);
                    }
                }
            }
        }
    }

    public override void EmbedJewelInSocket(int gearId, int socketId, int jewelId)
    {
        string url = "gearJewel.php";
        // On success the socket takes the item id returned by the server, one of that jewel leaves
        // the container and the gear change is announced; an itemId of zero or less changes
        // nothing.
        ICallable successCallback = new HashObjectCallable(delegate(HashObject result)
        {
            if (Global.ToBool(result["ok"].Value))
            {
                HashObject data = result["data"];
                int itemId = Global.INT32(data["itemId"]);
                if (itemId > 0)
                {
                    SetSocketValue(gearId, socketId, itemId);
                    if (containerModel != null)
                        containerModel.DestoryJewel(itemId, 1);
                    NotifyGearSocketInfoChanged(gearId);
                }
            }
        });
        ICallable failCallback = new ErrorCallable(delegate(string msg, string code)
        {
            string err = Data.getArString("Error.err_" + code);
            if (err != null) ErrorMgr.instance().PushError("", err);
            NotifyEmbedCanceled(socketId);
        });
        // The server counts slots from one, hence socketId + 1.
        UnityNet.reqWWW(url, new Hash {
            { "_ac", "mosaic" },
            { "gearId", gearId },
            { "itemId", jewelId },
            { "slot", socketId + 1}
        }, successCallback, failCallback);
    }

    public override void RemoveJewelFromSocket(int gearId, int socketId, Boolean useMithril)
    {
        // The gem cost is computed only when paying with mithril; otherwise it is 0, which skips
        // the balance check below.
        int gems = useMithril ? GetRemoveMithrilExpense(gearId, socketId) : 0;
        ICallable successCallback = new HashObjectCallable(delegate(HashObject result)
        {
            if (Global.ToBool(result["ok"].Value))
            {
                HashObject data = result["data"];
                int itemId = Global.INT32(data["itemId"]);
                if (itemId > 0)
                {
                    // After a jewel is taken out, the socket is set to this fixed value, the same
                    // value an unlock writes.
                    SetSocketValue(gearId, socketId, 20000000);
                    if (containerModel != null)
                        containerModel.AddJewel(itemId, 1);
                    NotifyGearSocketInfoChanged(gearId);
                }
                // The server reports what was actually spent, and the local rune and gem counts
                // are reduced by those amounts rather than by the precomputed gems.
                int runeCount = Global.INT32(data["rune_consume"]);
                if (runeCount > 0)
                {
                    MyItems.instance().subtractItem(GetRuneId(), runeCount);
                    NotifyConsumerCountUpdate(GetRuneId(), GetPlayerRuneCount());
                }
                int mithrilCount = Global.INT32(data["gem"]);
                if (mithrilCount > 0)
                {
                    Payment.instance().SubtractGems(mithrilCount);
                    NotifyMithrilCountUpdate(GetPlayerMithrilCount());
                }
            }
        });
        ICallable failCallback = new ErrorCallable(delegate(string msg, string code)
        {
            string err = Data.getArString("Error.err_" + code);
            if (err != null)
                ErrorMgr.instance().PushError("", err);
            NotifyRemoveCanceled(socketId);
        });
        // Without enough gems, no request is sent and a cancel notice goes out instead.
        if (gems <= 0 || Payment.instance().CheckGems(gems))
        {
            string url = "gearJewel.php";
            UnityNet.reqWWW(url, new Hash {
                { "_ac", "unmosaic" },
                { "gearId", gearId },
                { "slot", socketId + 1},
                { "gem", gems }
            }, successCallback, failCallback);
        }
        else
            fortress.CoHelper.Instance.StartCo(CoNotifyRemoveCanceled(socketId));
    }

    /// <summary>
    /// The method has no yield, so NotifyRemoveCanceled runs as soon as it is called, before
    /// StartCo receives the empty enumerator, which is already finished.
    /// </summary>
    public virtual IEnumerator CoNotifyRemoveCanceled(int socketId)
    {
        NotifyRemoveCanceled(socketId);
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    public override void UnlockJewelSocket(int gearId, int socketId, Boolean useMithril)
    {
        // The unlock cost depends only on the socket index, not on the gear.
        int gems = useMithril ? GetUnlockMithrilExpense(socketId) : 0;
        ICallable successCallback = new HashObjectCallable(delegate(HashObject result)
        {
            if (Global.ToBool(result["ok"].Value))
            {
                HashObject data = result["data"];
                SetSocketValue(gearId, socketId, 20000000);
                NotifyGearSocketInfoChanged(gearId);
                // An unlock spends the item from GetDrillId, reported as drill_consume, while a
                // removal spends the item from GetRuneId.
                int runeCount = Global.INT32(data["drill_consume"]);
                if (runeCount > 0)
                {
                    MyItems.instance().subtractItem(GetDrillId(), runeCount);
                    NotifyConsumerCountUpdate(GetDrillId(), GetPlayerDrillCount());
                }
                int mithrilCount = Global.INT32(data["gem"]);
                if (mithrilCount > 0)
                {
                    Payment.instance().SubtractGems(mithrilCount);
                    NotifyMithrilCountUpdate(GetPlayerMithrilCount());
                }
            }
        });
        ICallable failCallback = new ErrorCallable(delegate(string msg, string code)
        {
            string err = Data.getArString("Error.err_" + code);
            if (err != null)
                ErrorMgr.instance().PushError("", err);
            NotifyUnlockCanceled(socketId);
        });
        if (gems <= 0 || Payment.instance().CheckGems(gems))
        {
            string url = "gearJewel.php";
            UnityNet.reqWWW(url, new Hash {
                { "_ac", "drill" },
                { "gearId", gearId },
                { "slot", socketId + 1},
                { "gem", gems }
            }, successCallback, failCallback);
        }
        else
            fortress.CoHelper.Instance.StartCo(CoNotifyUnlockCanceled(socketId));
    }

    public virtual IEnumerator CoNotifyUnlockCanceled(int socketId)
    {
        NotifyUnlockCanceled(socketId);
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    /// <summary>
    /// Returns 0 for an index outside 0 to MAX_JEWEL_SOCKET_COUNT-1, or when the config could not
    /// be parsed.
    /// </summary>
    public override int GetUnlockConsumerExpense(int socketIndex)
    {
        if (unlockRunesNeed == null)
            unlockRunesNeed = ParseGDSArrayValue("unlockdrills");
        return unlockRunesNeed != null && isValueSocketIndex(socketIndex) ? 
            unlockRunesNeed[socketIndex] : 0;
    }

    public override int GetUnlockMithrilExpense(int socketIndex)
    {
        if (unlockMithrilNeed == null)
            unlockMithrilNeed = ParseGDSArrayValue("unlockslotgems");
        return unlockMithrilNeed != null && isValueSocketIndex(socketIndex) ?
            unlockMithrilNeed[socketIndex] : 0;
    }

    public override int GetPlayerRuneCount()
    {
        return (int)MyItems.instance().countForItem(GetRuneId());
    }

    public override int GetPlayerDrillCount()
    {
        return (int)MyItems.instance().countForItem(GetDrillId());
    }

    public override long GetPlayerMithrilCount()
    {
        return Payment.instance().DisplayGems;
    }

    public virtual int GetRuneId()
    {
        return (int)Constant.JewelTokenId.MERGE_DRILL_ID;
    }

    public virtual int GetDrillId()
    {
        return (int)Constant.JewelTokenId.UNMERGE_DRILL_ID;
    }

    public virtual int ParseGDSIntValue(string key)
    {
        HashObject condition = GearSysUnlockGDS.instance().GetConditions(key);
        return Global.INT32(condition);
    }

    /// <summary>
    /// Parses a dash-separated config string into one int per socket; with three sockets, "5-10-20"
    /// gives [5,10,20]. An empty value or a part count other than MAX_JEWEL_SOCKET_COUNT returns
    /// null, and a non-numeric part makes Convert.ToInt32 throw.
    /// </summary>
    public virtual int[] ParseGDSArrayValue(string key)
    {
        int[] values = null;
        HashObject condition = GearSysUnlockGDS.instance().GetConditions(key);
        string strValue = Global.GetString(condition);
        if (!string.IsNullOrEmpty(strValue))
        {
            string[] strValues = strValue.Split("-".ToCharArray());
            if (strValues != null && strValues.Length == Constant.MAX_JEWEL_SOCKET_COUNT)
            {
                values = new int[Constant.MAX_JEWEL_SOCKET_COUNT];
                for (int i = 0; i < Constant.MAX_JEWEL_SOCKET_COUNT; i++)
                    values[i] = Convert.ToInt32(strValues[i]);
            }
        }
        return values;
    }

    public virtual bool isValueSocketIndex(int index)
    {
        return index >= 0 && index < Constant.MAX_JEWEL_SOCKET_COUNT;
    }

}

/// <summary>
/// Adapts a two-string delegate to ICallable for network failure callbacks: args[0] is passed as
/// the message and args[1] as the code, each null if it is not a string; fewer than two args
/// throws.
/// </summary>
internal sealed class ErrorCallable : ICallable
{
    private readonly Action<string, string> callback;

    public ErrorCallable(Action<string, string> callback)
    {
        this.callback = callback;
    }

    public object Call(object[] args)
    {
        callback(args[0] as string, args[1] as string);
        return null;
    }
}
