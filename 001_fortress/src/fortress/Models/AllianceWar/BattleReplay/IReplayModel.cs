/*
 * Hands out battle replay data through a single getter.
 */
namespace fortress.Models.AllianceWar.BattleReplay
{
    public interface IReplayModel
    {
        ReplayData GetReplayData();
    }
}
