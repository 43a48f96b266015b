/*
 * Shows a popup for enlarging gear storage. It lists total slots, slots from the building, slots
 * bought by level (level × 5), and the price and count of the next purchase. OnPush reads the item
 * ids, current level and max level from the pushed hash and fills the labels. If gems suffice, the
 * green button sends an upgrade request to gearBox.php. On success it raises the level, updates
 * storage, subtracts gems, and calls UpdateMenu, which refreshes the labels and BlackSmithMenu's
 * equip tab.
 */
using UnityEngine;

using Boo.Lang.Runtime;


[System.Serializable()]
public class GearPackAddMenu : PopMenu {
    public Label totalSlot;
    public Label line;
    public Label levelUpForge;
    public Label slotByForge;
    public Label slotByForgeTip;
    public Label purchase;
    public Label slotByPurch;
    public Label slotByPurchTip;
    public Button btnUseMithril;
    public Label sepLine1;
    public Label sepLine2;
    public Label buySlotTime;
    public Label l_gem;

    /// <summary>
    /// mData is the pushed hash. itemList holds one item id per level, and curItemCost is the price
    /// of the next purchase.
    /// </summary>
    private HashObject mData = null;
    private int curLv = 0;
    private int maxLv = 0;
    private UnityScript.Lang.Array itemList = null;
    private int curItemCost = 0;


    public override void Init() {
        base.Init();

        title.txt = fortress.Data.getArString("GearSlot.Title");
        levelUpForge.txt = fortress.Data.getArString("GearSlot.Forge");
        slotByForgeTip.txt = fortress.Data.getArString("Gearslot.ForgeDesc");
        purchase.txt = fortress.Data.getArString("GearSlot.Mithril");
        slotByPurchTip.txt = fortress.Data.getArString("Gearslot.MithrilDesc");

        Texture2D texture = TextureMgr.instance().LoadTexture("ui_paper_bottom", TextureType.BACKGROUND);
        bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(texture, null);
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
        bgMiddleBodyPic.rect = new Rect(bgMiddleBodyPic.rect.x, bgMiddleBodyPic.rect.y, rect.width, bgMiddleBodyPic.rect.height);

        btnClose.SetVisible(true);

        btnUseMithril.Init();
        btnUseMithril.changeToGreen();

        // Created once here; OnPush adds to it.
        itemList = new UnityScript.Lang.Array();
    }

    public override void DrawItem() {
        totalSlot.Draw();
        levelUpForge.Draw();
        line.Draw();
        slotByForge.Draw();
        sepLine1.Draw();
        slotByForgeTip.Draw();
        purchase.Draw();
        sepLine2.Draw();
        slotByPurch.Draw();
        slotByPurchTip.Draw();
        btnUseMithril.Draw();
        l_gem.Draw();
        buySlotTime.Draw();
    }

    public override int Draw() {
        // Returns -1 when hidden. When disabled, only repaint events draw, so the popup takes no
        // input.
        if (!visible) return -1;
        if (disabled && Event.current.type != EventType.repaint) return 0;

        Color color = GUI.color;
        Matrix4x4 m = GUI.matrix;
        // Scales by m_scale on both axes; for example, 0.5 halves all sizes. The matrix and colour
        // are restored after EndGroup so later GUI drawing is unaffected.
        Matrix4x4 mm = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1));
        GUI.matrix = mm * m;
        GUI.color = m_color;
        GUI.BeginGroup(rect);

        DrawBackground();
        DrawTitle();
        frameLabel.Draw();
        DrawItem();
        btnClose.Draw();

        GUI.EndGroup();
        GUI.color = color;
        GUI.matrix = m;
        return 0;
    }

    /// <summary>
    /// Left empty on purpose, so nothing runs per frame.
    /// </summary>
    public override void Update() {
    }

    void OnUpgrade() {
        // If CheckGems fails, no request is sent. Gems are subtracted locally only after the
        // server returns ok.
        if (Payment.instance().CheckGems(curItemCost)) {
            UnityNet.reqWWW("gearBox.php", new Boo.Lang.Hash { { "_ac", "upgrade" } },
                (HashObject result) => {
                    if (RuntimeServices.EqualityOperator(result["ok"].Value, true)) {
                        // Incremented before UpdateStorage, so storage receives the new level.
                        curLv++;
                        GearManager.Instance().UpdateStorage(curLv);
                        Payment.instance().SubtractGems(curItemCost, true);
                        
                        UpdateMenu();
                    }
                },
                null
            );
        }
    }

    public virtual void UpdateMenu() {
        var slots = GearManager.Instance().GetStorageCount();
        // Five slots per level; for example, level 3 gives 15.
        var slotsByLevelUpForge = curLv * 5;

        totalSlot.txt = string.Format(fortress.Data.getArString("GearSlot.TotalSlot"), slots);
        slotByPurch.txt = string.Format(fortress.Data.getArString("GearSlot.ForgeSlot"), ("<color=#006b16><size=28>" + slotsByLevelUpForge + "</size></color>"));

        int itemId = 0;
        if (itemList != null && itemList.Count > 0) {
            // The price of the next purchase uses the item at index curLv. For example, curLv 2
            // reads itemList[2]. An empty list leaves itemId at 0.
            itemId = RuntimeServices.UnboxInt32(itemList[curLv]);
        }
        curItemCost = Shop.instance.getPriceOfItem(itemId, false);

        btnUseMithril.txt = string.Format(fortress.Data.getArString("Gearslot.PurchaseOpen"), curItemCost);
        buySlotTime.txt = string.Format(fortress.Data.getArString("Gearslot.PurchaseTime"), curLv, maxLv);
        // OnClick is assigned only when below max level. At max level the button just turns grey.
        if (curLv >= maxLv) {
            btnUseMithril.changeToGrey();
        }
        else {
            btnUseMithril.changeToGreen();
            btnUseMithril.OnClick = new System.Action(OnUpgrade);
        }

        // Updates the storage display in the blacksmith's equip tab so it shows the new slot
        // count.
        var menu = MenuMgr.getInstance().getMenu("BlackSmithMenu") as BlackSmithMenu;
        menu.equipTab.UpdateStorage();
    }

    public override void OnPush(object param) {
        base.OnPush(param);
        mData = param as HashObject;

        if (!RuntimeServices.EqualityOperator(mData["items"], null)) {
            // Each value under "items" is converted with INT32 and appended in key order, so list
            // index lines up with level.
            var keys = _Global.GetObjectKeys(mData["items"]);
            for (var i = 0; i < keys.Count; ++i) {
                itemList.Add(fortress.Global.INT32(mData["items"][keys[i] as string]));
            }
        }

        curLv = fortress.Global.INT32(mData["level"]);
        maxLv = fortress.Global.INT32(mData["maxlevel"]);

        string temp = null;
        var slots = GearManager.Instance().GetStorageCount();
        var slotsByBuilding = GearManager.Instance().GetStorageCountByBuilding();
        temp = string.Format(fortress.Data.getArString("GearSlot.TotalSlot"), slots);
        totalSlot.txt = temp;

        // Same level × 5 rule as UpdateMenu, but read directly from mData.
        var slotsByLevelUpForge = fortress.Global.INT32(mData["level"]) * 5;
        slotByPurch.txt = string.Format(fortress.Data.getArString("GearSlot.ForgeSlot"), ("<color=#006b16><size=28>" + slotsByLevelUpForge + "</size></color>"));

        slotByForge.txt = string.Format(fortress.Data.getArString("GearSlot.MithrilSlot"), "<color=#006b16><size=28>" + slotsByBuilding + "</size></color>");

        int itemId = 0;
        if (itemList != null && itemList.Count > 0) {
            itemId = RuntimeServices.UnboxInt32(itemList[curLv]);
        }
        curItemCost = Shop.instance.getPriceOfItem(itemId, false);

        btnUseMithril.txt = string.Format(fortress.Data.getArString("Gearslot.PurchaseOpen"), curItemCost);
        buySlotTime.txt = string.Format(fortress.Data.getArString("Gearslot.PurchaseTime"), curLv, maxLv);
        if (curLv >= maxLv) {
            btnUseMithril.changeToGrey();
        }
        else {
            btnUseMithril.changeToGreen();
            btnUseMithril.OnClick = new System.Action(OnUpgrade);
        }
    }
}
