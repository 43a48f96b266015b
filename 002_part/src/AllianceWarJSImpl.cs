/*
 * Game-side helpers for the alliance war views. They open mail, march and confirm menus through
 * MenuMgr, check whether the current city can join a siege, and turn a server siege hash into a
 * SiegeData with its list of contributing troops. The methods do not share state. A recall goes to
 * AllianceWarController only after the player confirms it.
 */
using fortress;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using static fortress.Models.AllianceWar.AlliWarDataClass;
using System;
using Boo.Lang;

[Serializable]
public class AllianceWarJSImpl : IAllianceWarJS
{
    public AllianceWarJSImpl()
    {
    }

    public virtual void SendMsgToReinforcePlayer(int toUsrId, string toUsrName)
    {
        // The mail menu is addressed to one user by id and name, and tileId is left empty.
        Hash hash = new Hash();
        hash["title"] = Data.getArString("Alliance.MessageCouncil");
        hash["toIds"] = toUsrId;
        hash["type"] = "user";
        hash["tileId"] = string.Empty;
        hash["toname"] = toUsrName;
        MenuMgr.getInstance().PushMenu("AllianceMail", hash, "trans_pop");
    }

    public virtual SiegeData ParseSiegeData(HashObject siegeData)
    {
        SiegeData siege = new SiegeData();
        // The siege is valid only when a non-empty basic block is present; otherwise siegeIsValid
        // is false and the coordinate and time fields are not set.
        if (!object.ReferenceEquals(siegeData["basic"], null) && !siegeData["basic"].IsEmpty)
        {
            siege.siegeIsValid = true;
            HashObject basic = siegeData["basic"];
            siege.siegeFromXCoord = Global.INT32(basic["fromXCoord"]);
            siege.siegeFromYCoord = Global.INT32(basic["fromYCoord"]);
            siege.siegeAttackXCoord = Global.INT32(basic["toXCoord"]);
            siege.siegeAttackYCoord = Global.INT32(basic["toYCoord"]);
            siege.siegeStartTime = Global.INT64(basic["siegeBeginTS"]);
            siege.siegeEndTime = Global.INT64(basic["siegeEndTS"]);
            siege.siegeMarchEndTime = Global.INT64(basic["marchedEtaTS"]);
            siege.siegeSlot = Global.INT32(basic["siegeSlot"]);
        }
        else
        {
            siege.siegeIsValid = false;
        }
        if (!object.ReferenceEquals(siegeData["detail"], null) && !siegeData["detail"].IsEmpty)
        {
            // Each value in the detail hash is one player's contribution, added to siege.troops in
            // the order GetObjectValues yields them.
            foreach (HashObject troopHash in Global.GetObjectValues(siegeData["detail"]))
            {
                SiegeTroopData troop = new SiegeTroopData();
                troop.playerName = Global.ToString(troopHash["playerName"]);
                troop.playerId = Global.INT32(troopHash["fromPlayerId"]);
                troop.knightId = Global.INT32(troopHash["knightId"]);
                troop.knightName = Global.INT32(troopHash["knightName"]);
                troop.starLev = Global.INT32(troopHash["knightStar"]);
                troop.knigthLev = Global.INT32(troopHash["knightLevel"]);
                troop.cityId = Global.INT32(troopHash["fromCityId"]);
                troop.cityOrder = Global.INT32(troopHash["fromCityOrder"]);
                troop.raceId = Global.INT32(troopHash["fromRace"]);
                troop.troopAmount = Global.INT32(troopHash["unitCount"]);
                // When unitCount is not positive, per-type keys are added to it. If the units list
                // holds types 1 and 3 with unit1Count 50 and unit3Count 20, a unitCount of 0
                // becomes 70.
                if (troop.troopAmount <= 0)
                {
                    UnityScript.Lang.Array unitsList = GDS_Troop.instance().GetUnitsList();
                    int length = unitsList.length;
                    int index = 0;
                    while (index < length)
                    {
                        int typeId = ((Barracks.TroopInfo) unitsList[index]).typeId;
                        if (!object.ReferenceEquals(troopHash["unit" + typeId + "Count"], null))
                        {
                            troop.troopAmount += Global.INT32(troopHash["unit" + typeId + "Count"]);
                        }
                        index++;
                    }
                }
                siege.troops.Add(troop);
            }
        }
        else
        {
            // Without a detail block, troops is set to a new empty list.
            siege.troops = new System.Collections.Generic.List<SiegeTroopData>();
        }
        return siege;
    }

    public virtual bool VerifyCanSiege()
    {
        int curCityId = GameMain.instance().getCurCityId();
        
        // Joining a siege needs a building of type 12 above level zero in the current city only.
        if (Building.instance().getMaxLevelForType(12, curCityId) <= 0)
        {
            return false;
        }
        return true;
    }

    public virtual void PopAttendSiegeMenu(int xCoord, int yCoord)
    {
        // On failure the current menu is popped before the error shows; on success the march menu
        // opens at the target with type 0x3e9.
        if (!this.VerifyCanSiege())
        {
            MenuMgr.instance.PopMenu(string.Empty);
            ErrorMgr.instance().PushError(string.Empty, Data.getArString("ModalAttack.OverMarch"));
        }
        else
        {
            MenuMgr instance = MenuMgr.instance;
            string menuName = "MarchMenu";
            Hash param = new Hash();
            param.Add("x", xCoord);
            param.Add("y", yCoord);
            param.Add("type", 0x3e9);
            instance.PushMenu(menuName, param, "trans_pop");
        }
    }

    public virtual void RecallSiegeTroop(SiegeTroopData troopData)
    {
        // Runs only after the player accepts: the recall goes through the AllianceWarController
        // singleton, then the current menu is popped.
        AcceptedHandler handler = delegate {
            SingletonMonoBehaviour<AllianceWarController>.Instance._ReqRecallSiegeTroop(troopData);
            MenuMgr.instance.PopMenu(string.Empty);
        };
        // The shared confirm dialog is restyled (labels, layout, text color, font) before
        // PushConfirmDialog shows it.
        ConfirmDialog confirmDialog = MenuMgr.getInstance().getConfirmDialog();
        confirmDialog.setButtonText(Data.getArString("Common.Cancel"), Data.getArString("Common.OK_Button"));
        confirmDialog.setLayout(0x22d, 320);
        confirmDialog.setTitleY(60);
        confirmDialog.setContentRect(70, 0x74, 0, 260);
        confirmDialog.SetTxtColor(new UnityEngine.Color(0.05882353f, 0.047058824f, 0.02745098f));
        confirmDialog.SetTxtFontType(FontType.DEFAULT);
        MenuMgr.instance.PushConfirmDialog(Data.getArString("Siege.Recall"), string.Empty, null, new DelegateCallable(handler));
    }

    public virtual void SiegeStartNotify(string siegeToCityName)
    {
        MenuMgr.instance.PushMessage(string.Format(Data.getArString("Siege.startnotification"), siegeToCityName));
    }
    
    public virtual void JumpToMapView(int coordX, int coordY)
    {
        // The map moves to the coordinates first, then the menu stack pops back to MainChrom.
        GameMain.instance().gotoMap(coordX, coordY);
        MenuMgr.instance.pop2Menu("MainChrom");
    }
}
