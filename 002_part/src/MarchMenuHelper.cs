/*
 * Checks the selections on one march page and asks the map for data about the target tile. Each
 * method compares the page it is given with the MarchMenu's page fields and reads the
 * MarchMenuUIData instance shared with that menu. An empty string from CalcErrorStr means the page
 * passed its checks.
 */
using System;
using UnityEngine;
using fortress;
using Boo.Lang;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class  MarchMenuHelper  {
    private MarchMenu marchMenu;
    private MarchMenuUIData uiData;

    public MarchMenuHelper(MarchMenu marchMenu, MarchMenuUIData uiData) {
        this.marchMenu = marchMenu;
        this.uiData = uiData;
    }

    /// <summary>
    /// Only the type page triggers the request, for the map block that holds the tile at
    /// uiData.tx/ty.
    /// </summary>
    public virtual void GetMapDataWhenInputCoor(UIObject cur)
    {
        var serverId = 0;

        if (cur == marchMenu.mc_type)
        {
            MapView.instance().getMoreSlots(new string[] { Constant.Map.TileServerBlockName(uiData.tx, uiData.ty) }, null, null, false, serverId, true);
        }
    }

    /// <summary>
    /// Returns an empty string when the page is valid or is not one of the four known pages, null
    /// included.
    /// </summary>
    public virtual string CalcErrorStr(UIObject cur)
    {
        var id = 0;
        var errorStr = string.Empty;
        if (cur == marchMenu.mc_type)
        {
            if (uiData.march_type < 0)
            {
                id = 1;
                errorStr = Data.getArString("Error.March_NeedType");
            }

            // This check comes after the type check, so the coordinate message replaces the type
            // message when both fail. A coordinate of 0 counts as missing.
            if (uiData.tx == 0 || uiData.ty == 0)
            {
                id = 2;
                errorStr = Data.getArString("Error.March_NeedXY");
            }

        }
        else if (cur == marchMenu.con_general)
        {
            var idleGenerals = 0;
            idleGenerals = Building.instance().getMaxLevelForType(7, GameMain.instance().getCurCityId());

            // A missing building is reported before a missing general selection.
            if (idleGenerals <= 0)
            {
                id = 21;
                errorStr = Data.getArString("March.Need_GeneralsQuarters");
            }
            else
            {
                if (uiData.GeneralData == null)
                {
                    id = 11;
                    errorStr = Data.getArString("Error.March_NeedGeneral");
                }
            }
        }
        else if (cur == marchMenu.con_troop)
        {
            if (uiData.SelectedTroops <= 0)
            {
                id = 21;
                errorStr = Data.getArString("Error.March_NeedTroops");
            }
            else if (uiData.IsOverTroopLimit && uiData.march_type != Constant.MarchType.MARCH_TYPE_COLLECTION)
            {
                id = 21;
                errorStr = Data.getArString("ModalAttack.OverMarch");
            }
        }
        else if (cur == marchMenu.con_resource)
        {
            if (uiData.select_resources <= 0)
            {
                // Collection marches may carry no resources, but any march is still held to the
                // maximum.
                if (uiData.march_type != Constant.MarchType.MARCH_TYPE_COLLECTION)
                {
                    id = 22;
                    errorStr = Data.getArString("Error.March_NeedResources");
                }
            }
            else if (uiData.select_resources > uiData.max_resource)
            {
                id = 23;
                errorStr = Data.getArString("Error.March_ResourceLimited");
            }
        }

        return errorStr;
    }
}
