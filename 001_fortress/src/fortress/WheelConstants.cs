/*
 * Fixed wheel settings: eight slots, five key holes, and hero types numbered from 1.
 */
namespace fortress
{
public static class WheelConstants
{
    #region consts

    public const int WHEEL_SLOT_COUNT = 8;

    public const int KEY_HOLE_COUNT = 5;
    #endregion
    
    /// <summary>
    /// Tauriel is 1, so Thranduil is 5.
    /// </summary>
    public enum HeroType
    {
        Tauriel = 1, //托雷尔
        Gandalf,    //高登激
        Thorin,     //索林
        Bard,       //巴德
        Thranduil   //斯兰德
    }
}
}
