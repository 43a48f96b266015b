/*
 * Shows one selectable row of a payment list. Init styles the full-row background button and the
 * icon tiles. SetRowData fills the labels from a PaymentElement and positions the icon, the
 * currency number, the gem and the sale badge. Draw paints them all inside the row's rect.
 * Clicking the background goes through selectClick to SetSelected, which swaps colours and
 * background and reports the selection to handlerDelegate. Init must run before SetSelected, which
 * relies on btnDefault.mystyle existing.
 */
using System;
using fortress;
using UnityEngine;

[Serializable]
public class PaymentNewItem : UIObject
{
    public ImageNumber numCurrency;//玻璃小人
    public Label l_img;//商品的icon
    public Label l_gem;//玻璃
    public ToggleButton toggle_button;//选择按钮
    public Label l_poptxt;//标题
    public Label l_price;//商品价格
    public Label l_des;//商品描述
    public Label l_bg;//背景色框
    public Label l_pop;//most_popular标题
    public SimpleButton btnDefault;//按钮
    public IEventHandler handlerDelegate;
    protected bool _selected;
    protected Models.Payments.PaymentElement _data;

    public override void Init()
    {

        if (btnDefault.mystyle == null)
            btnDefault.mystyle = new GUIStyle();

        btnDefault.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture(
            "Textures/UI/decoration/square_black2");

        // Equal 16-pixel borders make the GUIStyle stretch only the middle of the square textures,
        // so the corners keep their shape at any row size.
        btnDefault.mystyle.border.left = 16;
        btnDefault.mystyle.border.right = 16;
        btnDefault.mystyle.border.top = 16;
        btnDefault.mystyle.border.bottom = 16;


        btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(
            "Textures/UI/decoration/square_black_4");

        // Rect is a struct, so the button gets a copy of the background's area; later changes to
        // l_bg.rect do not move it.
        btnDefault.rect = l_bg.rect;

        btnDefault.OnClick = selectClick;

        _selected = false;
        toggle_button.selected = false;

        l_img.useTile = true;
        l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
        l_img.tile.SetSpriteEdge(0);

        l_pop.useTile = false;

        l_gem.useTile = true;
        l_gem.tile.spt = TextureMgr.instance().ElseIconSpt();
        l_gem.tile.SetSpriteEdge(1);
        l_gem.tile.name = "gems";
        // The size comes from the tile, so it has to follow the sprite and name assignments above.
        l_gem.SetRectWHFromTile();

    }

    /// <summary>
    /// Clicking a row that is already selected does nothing; only a call to SetSelected(false)
    /// clears the selection.
    /// </summary>
    protected virtual void selectClick(System.Object clickParam)
    {

        if (!_selected)
        {
            SetSelected(true);
        }
    }

    public virtual void SetSelected(bool b)
    {
        _selected = b;
        toggle_button.selected = b;

        if (b)
        {
            btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(
                "Textures/UI/decoration/square_black2");

            l_price.mystyle.normal.textColor = new Color(1, 1, 1, 1);
            l_des.mystyle.normal.textColor = new Color(1, 1, 1, 1);
        }
        else
        {
            // Unselected text uses 0-255 channel values scaled to Unity's 0-1 range, for example
            // 232/255 ≈ 0.91.
            l_price.mystyle.normal.textColor = new Color(232f / 255f, 204f / 255f, 163f / 255f, 1);
            l_des.mystyle.normal.textColor = new Color(235f / 255f, 97f / 255f, 0, 1);

            btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(
                "Textures/UI/decoration/square_black_4");
        }

        // Only selecting notifies the handler; deselecting is silent.
        if (b && handlerDelegate != null)
        {
            handlerDelegate.handleItemAction("payment_item_selecte", this);
        }

    }

    public virtual void SetRowData(Models.Payments.PaymentElement data)
    {
        _data = data;

        l_img.tile.name = data.icon;
        l_img.SetRectWHFromTile();
        // Centres the icon vertically in the row: with a row height of 100 and an icon height of
        // 60, y = 20.
        l_img.rect.y = (rect.height - l_img.rect.height) / 2;
        
        
        var currencyNum = data.currency;

        numCurrency.Init(currencyNum);

        // Places the gem right after the number, with their bottoms aligned: number x = 10 and
        // width = 50 give gem x = 60.
        l_gem.rect.x = numCurrency.rect.x + numCurrency.rect.width;
        l_gem.rect.y = numCurrency.rect.y + numCurrency.rect.height - l_gem.rect.height;

        l_des.txt = data.bonusDescription;
        l_price.txt = data.price;

        // Both badge labels are shown first, so the default case below is the only path that hides
        // them, and any saleType other than 1–3 hides them.
        l_pop.SetVisible(true);
        l_poptxt.SetVisible(true);

        switch (data.saleType)
        {
            case 1:
                l_pop.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/Most-Popular");
                l_poptxt.txt = Data.getArString("paymentLabel.Most_Popular");
                layoutPop();
                break;
            case 2:
                l_pop.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/Best-Value");
                l_poptxt.txt = Data.getArString("paymentLabel.Best_Value");
                layoutPop();
                break;
            // Case 3 reuses the Best-Value background and differs only in its text.
            case 3:
                l_pop.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/Best-Value");
                l_poptxt.txt = Data.getArString("paymentLabel.Limited_Offer");
                layoutPop();
                break;
            default:
                l_pop.SetVisible(false);
                l_poptxt.SetVisible(false);
                break;
        }
    }

    protected virtual void layoutPop()
    {
        
        l_pop.SetRectWHFromTile();
        // Right-aligns the badge: with a row width of 400 and a badge width of 120, x = 280.
        l_pop.rect.x = rect.width - l_pop.rect.width;
    }

    public virtual Models.Payments.PaymentElement getData()
    {
        return _data;
    }

    public override int Draw()
    {
        // Inside the group, every child rect is relative to this row's rect.
        GUI.BeginGroup(rect);
        
        btnDefault.Draw();
        toggle_button.Draw();
        l_img.Draw();
        
        numCurrency.Draw();
        l_gem.Draw();
        
        l_price.Draw();
        l_des.Draw();
        
        l_pop.Draw();
        l_poptxt.Draw();
        
        GUI.EndGroup();
        return 0;
    }

    //no Default Btn
    public virtual void DrawDefaultBtn()
    {

    }

    public override void OnDestroy()
    {

        numCurrency.Clear();
    }

    public virtual void SetScrollPos(int pos, int listHeight)
    {
        // The row counts as out of view when any part of it lies outside pos..pos+listHeight. For
        // example, y = 90 with pos = 100 gives -10 < 0, so tile drawing by graphics is turned off.
        if (rect.y - pos < 0 ||
            rect.y + rect.height - pos > listHeight)
        {
            l_pop.drawTileByGraphics = false;
            l_img.drawTileByGraphics = false;
            l_gem.drawTileByGraphics = false;
        }
        else
        {
            l_pop.drawTileByGraphics = true;
            l_img.drawTileByGraphics = true;
            l_gem.drawTileByGraphics = true;
        }

    }

}
