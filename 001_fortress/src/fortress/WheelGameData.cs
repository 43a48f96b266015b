using System.Collections.Generic;

namespace fortress
{
    /// <summary>
    /// What the wheel game screen draws: the table's and the hero's kinds (WheelUVStore.tableTypes,
    /// WheelUVStore.heroTypes), the prizes by their wheel slot, which of the chest's five key holes
    /// (0 to 4) are open, and the jackpot in the chest.
    /// </summary>
    public class WheelGameData
    {
        public int wheelType;
        public int heroType;
        public Dictionary<int, WheelGamePrize> prizes = new Dictionary<int, WheelGamePrize>();
        public Dictionary<int, bool> keyHoleStatus = new Dictionary<int, bool>();
        public WheelGamePrize jackpot;
    }
}
