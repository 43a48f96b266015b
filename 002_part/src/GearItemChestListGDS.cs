/*
 * Holds the gear item chest list for the current world as a JSON table, stored in
 * gearItemChestList_<worldid> plus the base FILE_SUFFIX. SetGearData refreshes it from downloaded
 * bytes, and GetCanBuyItemList reads one item's chestList.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class GearItemChestListGDS : GDS {
    string mName = "gearItemChestList";
    [NonSerialized]
    static GearItemChestListGDS singleton;
    GearItemChestListGDS() {
    }

    public static GearItemChestListGDS instance() {
        if (null == singleton) {
            singleton = new GearItemChestListGDS();
        }
        return singleton;
    }

    public static void free() {
        singleton = null;
    }

    public override string getFullFilePath() {
        return applicationTxtDir + "/" + mName + "_" + Datas.instance().worldid()+ FILE_SUFFIX;
    }

    public virtual void LoadGearDataFromLocal() {
        loadDataFromLocal (mName);
    }
	
    public virtual void SetGearData (byte[] bytes, bool load2RAM, bool bReload)
    {
        setData (bytes, mName, load2RAM, bReload);
    }
	
    public virtual UnityScript.Lang.Array GetCanBuyItemList(int itemId)
    {
        // chestList is read as keys p0, p1, … up to its entry count, so a count of 3 yields the
        // values of p0, p1 and p2 in that order. The method returns null when the item or its
        // chestList is absent.
        HashObject chestItem = this.m_Data[itemId.ToString()];
        if (null != chestItem && null != chestItem["chestList"])
        {
            UnityScript.Lang.Array canBuy = new UnityScript.Lang.Array();
            int len = chestItem["chestList"].Table.Count;
            for (int i = 0; i < len; ++i)
            {
                canBuy.Add(chestItem["chestList"]["p"+i].Value);
            }
            return canBuy;
        }
        else
        {
            return null;
        }
    }
}
