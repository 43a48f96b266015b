/*
 * Unpacks message envelopes (opcode 8007) whose msgcode selects the type of the nested mdata
 * bytes. Code 9001 (siege join) fills a full SiegeTroopData for AllianceWarController.OnSiegeJoin.
 * Code 9002 (recall) passes only the player and knight ids to OnSiegeLeft. Any other code is
 * ignored.
 */
using System;
using quavania;
using ixmeto;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;

[Serializable]
public class MsgHandler : IPacketHandler
{
    public virtual int Opcode
    {
        get
        {
            return 8007;
        }
    }
    public virtual void Handle(byte[] bytes)
    {
        msg_package m = NetworkManager.GetPacket<msg_package>(bytes);
        int msgCode = m.msgcode;

        if (msgCode == 9001)
        {
            // The inner payload is a second serialized packet, decoded from mdata on its own.
            var datas = NetworkManager.GetPacket<msg_awsiege_join>(m.mdata);
            AlliWarDataClass.SiegeTroopData data = new AlliWarDataClass.SiegeTroopData();
            data.playerName = datas.playerName;
            data.playerId = datas.fromPlayerId;
            data.knightId = datas.knightId;
            data.knightName = datas.knightName;
            data.starLev = datas.knightStar;
            data.knigthLev = datas.knightLevel;
            data.cityId = datas.fromCityId;
            data.cityOrder = datas.fromCityOrder;
            data.raceId = datas.fromRace;
            data.troopAmount = datas.unitCount;

            AllianceWarController.Instance.OnSiegeJoin(data);
        }
        else if (msgCode == 9002)
        {
            var datas = NetworkManager.GetPacket<msg_awsiege_recall>(m.mdata);
            AlliWarDataClass.SiegeTroopData data = new AlliWarDataClass.SiegeTroopData();
            // Only these two fields are filled for a recall; the rest keep their default values.
            data.playerId = datas.fromPlayerId;
            data.knightId = datas.knightId;
            AllianceWarController.Instance.OnSiegeLeft(data);
        }
    }

}
