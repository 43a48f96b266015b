/*
 * Shows one troop type as a clickable list row. SetRowData copies the name, description, owned
 * count and unit icon settings from a Barracks.TroopInfo. Both the select and default buttons pass
 * that TroopInfo to BarrackMenu.ClickTroop. SetScrollPos turns off graphics drawing for the icon
 * while the row is partly outside the list's visible height.
 */
using UnityEngine;
using System;
using Boo.Lang;


[Serializable]
public class TroopItem : FullClickItem
{
    protected Barracks.TroopInfo troopInfo;
    public Label owned;
    public Label seperateLine;
    public SimpleLabel lockIcon;
    public StarRating level;
    public Label l_type;
    public Label l_ribbon;
    public UnitIcon unitIcon;
    bool isLocked = false;
    public override void SetRowData(System.Object data)
    {
        troopInfo = data as Barracks.TroopInfo;
        title.txt = troopInfo.troopName;
        description.txt = troopInfo.description;
        owned.txt = (fortress.Data.getArString("Common.Owned") + ": " + fortress.Global.NumSimlify(troopInfo.owned));
        btnSelect.clickParam = troopInfo;
        btnSelect.OnClick = delegate(object param)
        {
            global::BarrackMenu barrackmenu = MenuMgr.getInstance().getMenu("BarrackMenu") as global::BarrackMenu;
            if (barrackmenu) barrackmenu.ClickTroop(param);
        };
        btnDefault.clickParam = troopInfo;
        btnDefault.OnClick = btnSelect.OnClick;

        unitIcon.UnitId = troopInfo.typeId;
        unitIcon.UnitType = troopInfo.actType;
        unitIcon.UnitLevel = troopInfo.level;
        unitIcon.UnitCategory = troopInfo.category;
        // The select button shows only on iPhone, while the default button carries the same
        // handler on every platform.
        btnSelect.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public override int Draw()
    {
        base.Draw();
        GUI.BeginGroup(rect);

        title.Draw();
        unitIcon.Draw();
        // The lock icon appears only for locked troops whose trainable type is OTHER.
        if (troopInfo.bLocked && troopInfo.trainable == global::Constant.TroopTrainType.OTHER)
        {
            lockIcon.Draw();
        }
        owned.Draw();
        description.Draw();
        btnSelect.Draw();

        GUI.EndGroup();
        return -1;
    }

    /// <summary>
    /// Only the owned count is refreshed; the other fields keep what SetRowData set.
    /// </summary>
    public override void UpdateData()
    {
        owned.txt = fortress.Data.getArString("Common.Owned") + ": " + fortress.Global.NumSimlify(troopInfo.owned);
    }

    public override void Init()
    {
        base.Init();
        unitIcon.Init();
    }

    public override void SetScrollPos(int pos, int listHeight)
    {
        base.SetScrollPos(pos, listHeight);

        // Example: with pos 200 and listHeight 400, a row at y 150 starts above the view and gets
        // false. A row at y 300 that is 80 tall spans 100 to 180 in view and gets true.
        if ((rect.y - pos) < 0 || (rect.y + rect.height - pos) > listHeight)
            unitIcon.DrawTileByGraphics = false;
        else
            unitIcon.DrawTileByGraphics = true;
    }
}
