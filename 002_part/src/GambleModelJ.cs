/*
 * Carries out the operations declared by the gamble proxy base class. It calls GambleController
 * for server requests, MyItems for the inventory, Data for localized strings and the texture
 * manager for icons. Server replies come back through callbacks: GetResultForSelectChest hands its
 * reply to InvokeReceivedChestResult. UpdateAdvancedGambleInfo writes into the caller's Hashtable
 * from inside its callback.
 */
using System.Collections;
using Boo.Lang;
using fortress;
using UnityEngine;
using fortress.ShootGame.VO;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.ShootGame;
using System;

[System.Serializable]
public class GambleModelJ : GambleModelPorxy
{
    public GambleModelJ() : base()
    {

    }
 
    public override void GetResultForSelectChest(int isAdvanced, int price)
    {
        System.Action<HashObject> theCallback = InvokeReceivedChestResult;
        GambleController.GetResultForSelectChest(isAdvanced, price, new DelegateCallable(theCallback));
    }

    public override RewardInfoData GetItemInfo(int itemId)
    {
        // The result stays null for an item id of 0 or below, so callers must handle null.
        RewardInfoData itemInfo = null;
        if(itemId > 0)
        {
            string iconName = MyItems.GetItemTileName(itemId);
            string itemName = Data.getArString("itemName.i" + itemId);
            itemInfo = new RewardInfoData();
            itemInfo.itemId = itemId;
            itemInfo.iconName = iconName;
            itemInfo.itemName = itemName;
            itemInfo.iconDescription = Data.getArString("itemDesc.i" + itemId);
            string jewelIcon = MyItems.LoadItemIconNameFromSetting(itemId);
            int itemCategory = MyItems.GetItemCategory(itemId);
            // Only jewel-category items get jewelData filled in, and for all other items it stays
            // unset.
            itemInfo.isJewel = (itemCategory == MyItems.Category.Jewel);
            if(itemInfo.isJewel)
            {
                JewelData jewelData = JewelGDS.Instance().GetJewelData(itemId);
                itemInfo.jewelData = jewelData;
            }
            SELSARENSprite sprite = fortress.TextureMgrCS.instance().FetchSpriteByImageName(iconName);
            if (sprite != null)
            {
                itemInfo.atlas = sprite.atlas;
                // When the sprite has no atlas (a single picture) or the atlas lacks the sprite name,
                // the icon falls back to "icon_default" while the atlas itself is kept.
                if (itemInfo.atlas == null || itemInfo.atlas.GetListOfSprites().Contains(iconName) == false)
                {
                    itemInfo.iconName = "icon_default";
                }
            }            
        }
        return itemInfo;
    }

    public override void ChangeItemCount(int itemId, int itemCount)
    {
        // A count of 0 changes nothing, and a negative count is subtracted by its absolute value,
        // so -3 removes three of the item.
        if(itemCount > 0)
        {
            MyItems.instance().AddItem(itemId, itemCount);
        }
        else if(itemCount < 0)
        {
            MyItems.instance().subtractItem(itemId, Math.Abs(itemCount));
        }
    }

    public override void DoSomethingOnPop()
    {
        Menu curMenu = MenuMgr.getInstance().GetCurMenu();
        // The exact type comparison means a subclass of GambleMenu is not reset.
        if (null != curMenu && curMenu.GetType() == typeof(GambleMenu))
        {
            Debug.Log("DoSomethingOnPop:" + curMenu.GetType());
            (curMenu as GambleMenu).ResetToDefault();
        }
    }

    public override int GetTokenCount(int tokenId)
    {
        // The stored count is converted to int by the cast.
        return (int)MyItems.instance().countForItem(tokenId);
    }

    public override void UpdateAdvancedGambleInfo(Hashtable param)
    {
        System.Action<HashObject> onFinishedCall4GetAdvancedGambleInfo = delegate(HashObject result)
        {
            // param changes only when the reply is ok and data holds both itemid and count;
            // otherwise it keeps its earlier requiredToken and tokenId.
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value) && result["data"] != null && result["data"]["itemid"] != null && result["data"]["count"] != null)
            {
                int count = Global.INT32(result["data"]["count"]);
                int itemId = Global.INT32(result["data"]["itemid"]);
                param["requiredToken"] = count;
                param["tokenId"] = itemId;
            }
        };
        // param is written only inside the callback, so its new values exist only once the
        // controller invokes it.
        GambleController.GetAdvancedGambleInfo(new DelegateCallable(onFinishedCall4GetAdvancedGambleInfo), null);
    }
}
