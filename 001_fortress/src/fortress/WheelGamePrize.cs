using UnityEngine;

namespace fortress
{
    /// <summary>
    /// One prize of the wheel game: its picture (the part uvName of texture) and the wheel slot
    /// (0 to 7) it sits on; a key opens one of the chest's key holes, any other prize is an item.
    /// </summary>
    public class WheelGamePrize
    {
        public enum PrizeType
        {
            Item = 0,
            Key = 1
        }

        public PrizeType prizeType;
        public int wheelSlot;
        public Texture2D texture;
        public string uvName;
    }
}
