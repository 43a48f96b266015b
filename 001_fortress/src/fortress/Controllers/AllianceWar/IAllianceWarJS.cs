/*
 * Declares alliance war actions driven by user ids, map coordinates, city names or siege troop
 * records.
 */
using static fortress.Models.AllianceWar.AlliWarDataClass;

namespace fortress.Controllers.AllianceWar
{
    /// <summary>
    /// Alliance War feature javaC# Interface
    /// </summary>
    public interface IAllianceWarJS
    {
        void SendMsgToReinforcePlayer(int toUsrId, string toUsrName);

        void PopAttendSiegeMenu(int xCoord, int yCoord);

        void RecallSiegeTroop(SiegeTroopData troopData);

        void SiegeStartNotify(string siegeToCityName);

        /// <summary>
        /// Turns a raw HashObject of siege data into the typed SiegeData form.
        /// </summary>
        SiegeData ParseSiegeData(HashObject siegeData);

        void JumpToMapView(int coordX, int coordY);
    }
}
