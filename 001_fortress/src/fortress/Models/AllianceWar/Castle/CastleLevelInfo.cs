/*
 * Plain data holder for one castle level's number, wall hit points and attack.
 */
using fortress.Models.CommonData;
using fortress.Models.AllianceWar;

namespace fortress.Models.AllianceWar.Castle
{
	public class CastleLevelInfo {
        public int level;
        public int wallHp;
        public int attack;
    }
}
