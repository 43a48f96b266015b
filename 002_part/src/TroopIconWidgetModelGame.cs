/*
 * Reads troop facts from the GDS_Troop "u" table by type id: attribute 11 as the troop type,
 * attribute 7 as the level, and tactics when attribute 12 equals 9.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TroopIconWidgetModelGame : fortress.Models.AllianceWar.Castle.TroopIconWidgetModel
{
    public TroopIconWidgetModelGame() : 
            base()
    {
    }

    public override int GetTroopType(int typeId)
    {
        return (int)GDS_Troop.instance().GetAttributeFromAttrType("u", typeId, 11);
    }

    public override int GetTroopLevel(int typeId)
    {
        return (int)GDS_Troop.instance().GetAttributeFromAttrType("u", typeId, 7);
    }

    public override bool IsTactics(int typeId)
    {
        return (int)GDS_Troop.instance().GetAttributeFromAttrType("u", typeId, 12) == 9;
    }

} // class TroopIconWidgetModelGame
