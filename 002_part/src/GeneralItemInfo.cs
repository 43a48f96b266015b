/*
 * Card data for a general item, filled by SyncData from a knight string of the form
 * race_cityOrder_name and an item id string. For example, "1_1_102" gives knightRace 1, cityOrder
 * 1 and knightName 102.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
/// <summary>
/// 物品卡片信息
/// </summary>
public class GeneralItemInfo
{
    public int knightRace = 0;
    public int cityOrder = 0;
    public int knightName = 0;


    public int itemId = 0;

    /// <summary>
    /// 以expItem规则传入参数
    /// </summary>
    /// <param name="knight"></param>
    /// <param name="itemid"></param>
    public virtual void SyncData(string knight, string itemid)
    {
        // A null knight leaves every field unchanged, itemId included.
        if (knight == null)
            return;

        UnityScript.Lang.Array valueContent = knight.Split(new char[] { '_' });//普通武将：1_1_102
        knightRace = Global.INT32(valueContent[0]);
        cityOrder = Global.INT32(valueContent[1]);
        knightName = Global.INT32(valueContent[2]);
        itemId = Global.INT32(itemid);
    }
}
