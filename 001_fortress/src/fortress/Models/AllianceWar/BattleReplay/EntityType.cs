/*
 * Kinds of replay entity, with 0 as Invalid and Troop through Tower at 1 to 4.
 */
namespace fortress.Models.AllianceWar.BattleReplay
{
    public enum EntityType
    {
        Invalid = 0,
        Troop = 1,
        Wall = 2,
        Vehicle = 3,
        Tower = 4
    }
}
