/*
 * Plain data holder for a castle's name, map coordinates, tile id and experience toward the next
 * level.
 */
using fortress.Models.CommonData;
using fortress.Models.AllianceWar;

namespace fortress.Models.AllianceWar.Castle
{
	public class CastleInfoData
    {
        public string cityName;
        public int coordX;
        public int coordY;
		public int tileId;
        public int currentExp;
        public int levelupExp;
    }
}
