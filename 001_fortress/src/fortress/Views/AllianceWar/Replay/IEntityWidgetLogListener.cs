/*
 * Receives a crash notice together with the EntityWidget it concerns.
 */
using fortress.Models.AllianceWar.BattleReplay;

namespace fortress.Views.AllianceWar.Replay
{
    public interface IEntityWidgetLogListener
    {
        void NotifyCrash(EntityWidget widget);
    }
}
