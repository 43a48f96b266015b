/*
 * Shows an item's icon, and optionally a mask overlay, using the icon names the shop data gives
 * for an item id. Calling init sets ItemId, and its setter redraws both sprites right away through
 * the shared IconSpriteManager.
 */
using fortress;
using UnityEngine;
using System.Collections.Generic;

public class ItemIconWidget : MonoBehaviour
{
    public enum IconType
    {
        gem,
        gear,
        iconElse
    }

    public UISprite iconSp;
    public UISprite iconMaskSp;

    private int mItemId;
    public int ItemId
    {
        get
        {
            return mItemId;
        }
        private set
        {
            mItemId = value;
            SetIconSprite(mItemId);
        }
    }

    void SetIconSprite(int itemId)
    {
        // The first name is the icon and a second name, if there is one, is the mask. An empty
        // list leaves both sprites as they were.
        List<string> icons = ShopData.ItemIcon(itemId);
        if (icons.Count > 0)
        {
            SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconSp, icons[0]);
            if (icons.Count > 1)
            {
                iconMaskSp.enabled = true;
                SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconMaskSp, icons[1]);
            }
            else
            {
                iconMaskSp.enabled = false;
            }
        }
    }

    IconType mType = IconType.iconElse;
    public IconType type
    {
        get
        {
            return mType;
        }
        private set
        {
            mType = value;
        }
    }

    public void init(int itemId)
    {
        ItemId = itemId;
    }
}
