/*
 * Shows one buff item row with a button that either uses an owned item or buys one and then uses
 * it. setData fills the labels and a fixed layout from a BuffItem and wires the button to
 * handleClick, which branches on the owned count. After a successful purchase,
 * successBuyAndUseItem uses the item and redraws the row in its owned state without another
 * setData call. Init must run on every label before setData or Draw touch them.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class BuffSubMenuItem : ListItem
{
    public Label sub_icon;
    public Label sub_name;
    public Button sub_btn;
    public Label sub_des;
    public Label sub_own;
    public Label sub_diomand;
    public Label sub_gem;
    public Label sub_bg;
    public Label sub_salePrice;
    public Label sub_deleteLine;
    public Label sub_saleIcon;

    private BuffItem data;
    private int buyItemId;

    public override void Init()
    {
        sub_icon.Init();
        sub_name.Init();
        ((SimpleUIObj)sub_btn).Init();
        sub_des.Init();
        sub_own.Init();
        sub_diomand.Init();
        sub_gem.Init();
        sub_bg.Init();
        sub_salePrice.Init();
        sub_deleteLine.Init();
        sub_saleIcon.Init();
    }

    private void handleClick()
    {
        // An owned count of zero or less takes the buy path; anything above zero uses the existing
        // item directly.
        if (data.sub_owned > 0)
            useItem(data.type, data.id);
        else
            buyAndUseItem(data.type, data.id);
    }

    private void buyAndUseItem(int _type, int _itemId)
    {
        // Type 3 buys nothing through the shop: it closes the buff sub menu and hands off to the
        // watchtower hide action instead.
        if (_type == 3)
        {
            (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).popSubMenu(false);
            Watchtower.instance().useHide();
        }
        else
        {
            // The id is kept in a field because the purchase callback takes no arguments and reads
            // it back in successBuyAndUseItem.
            buyItemId = _itemId;
            Shop.instance.swiftBuy(_itemId, new DelegateCallable(successBuyAndUseItem));
        }
    }

    private void successBuyAndUseItem()
    {
        useItem(data.type, buyItemId);
        if (data.type == 1)
            (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).popSubMenu(false);

        // Bumps the local owned count, switches the button to the blue use style and hides every
        // price label, matching the owned branch of setData so the row reads correctly without
        // reloading data.
        data.sub_owned = data.sub_owned + 1;
        sub_btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal");
        sub_btn.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down");
        sub_btn.txt = Data.getArString("Common.Use_button");
        sub_own.txt = Data.getArString("Common.Owned") + ": " + data.sub_owned;
        sub_diomand.visible = false;
        sub_gem.visible = false;
        sub_salePrice.visible = false;
        sub_deleteLine.visible = false;
        sub_saleIcon.visible = false;
    }

    private void useItem(int _type, int _itemId)
    {
        MyItems.instance().Use(_itemId);
        // Only type 1 closes the buff sub menu after use; other types leave it open.
        if (_type == 1)
            (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).popSubMenu(false);
    }

    public override int Draw()
    {
        // Child rects are relative to this item's rect inside the group, and the background is
        // drawn first so the other labels render above it.
        GUI.BeginGroup(rect);
        sub_bg.Draw();
        sub_icon.Draw();
        sub_name.Draw();
        sub_btn.Draw();
        sub_des.Draw();
        sub_own.Draw();
        sub_diomand.Draw();
        sub_gem.Draw();
        sub_salePrice.Draw();
        sub_deleteLine.Draw();
        sub_saleIcon.Draw();
        GUI.EndGroup();
        return 0;
    }

    public virtual void setData(BuffItem _data)
    {
        data = _data;
        // Type 6 loads a standalone texture by item id, e.g. id 42 gives "Textures/UI/icon/i42";
        // other types draw a named tile from the shared icon sprite.
        if (_data.type == 6)
        {
            sub_icon.useTile = false;
            sub_icon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(string.Format("Textures/UI/icon/i{0}", _data.id));
        }
        else
        {
            sub_icon.useTile = true;
            sub_icon.tile.spt = TextureMgr.instance().ElseIconSpt();
            sub_icon.tile.name = data.sub_icon;
        }

        sub_name.txt = data.sub_name;
        sub_des.txt = data.sub_des;
        sub_salePrice.visible = false;
        sub_deleteLine.visible = false;
        sub_saleIcon.visible = false;
        sub_btn.OnClick = new Action(handleClick);

        // The row is 160 units tall, and child y offsets are reset here on every call, overriding
        // whatever the layout held before.
        rect.height = 160;
        sub_bg.rect.height = 160;
        sub_des.rect.height = 100;
        sub_btn.rect.y = 40;
        sub_own.rect.y = 125;
        sub_diomand.rect.y = 8;
        sub_gem.rect.y = 15;
        sub_salePrice.rect.y = 15;
        sub_deleteLine.rect.y = 20;

        if (data.sub_owned > 0)
        {
            sub_btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal");
            sub_btn.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down");
            sub_btn.txt = Data.getArString("Common.Use_button");
            sub_own.txt = Data.getArString("Common.Owned") + ": " + data.sub_owned;
            sub_diomand.visible = false;
            sub_gem.visible = false;
        }
        else
        {
            sub_btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_normal");
            sub_btn.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_down");
            sub_btn.txt = Data.getArString("Common.BuyAndUse_button");
            sub_own.txt = Data.getArString("Common.Owned") + ": " + "0";
            sub_diomand.visible = true;
            sub_gem.visible = true;
            // A sale is detected when the two prices differ; e.g. price 100 and sale price 80 show
            // 80 in the sale label, sub_gem still shows 100, and the strike line width is sized
            // from the 100.
            if (data.sub_price != data.sub_salePrice)
            {
                sub_salePrice.visible = true;
                sub_deleteLine.visible = true;
                sub_saleIcon.visible = true;
                sub_salePrice.txt = data.sub_salePrice + "";
                sub_deleteLine.rect.width = (float)SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(data.sub_price);
            }
        }

        sub_gem.txt = data.sub_price + "";
    }
}
