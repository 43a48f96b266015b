global using FontType = fortress.FontType;
using System;

namespace fortress;

/// <summary>
/// The fonts a GUI text can take; FontMgr.SetStyleFont gives each its size and style (the ones it
/// has no case for get the default size). The same enum is reached as FontType and fortress.FontType.
/// </summary>
[Serializable]
public enum FontType : int
{
    Font_Default = 0,
    Font_Min = 1,
    Font_Min_16 = 2,
    Font_Min_17 = 3,
    Font_Small = 4,
    Font_Small_Bold = 5,
    Font_Middl = 6,
    Font_Middl_Bold = 7,
    Font_Big = 8,
    Font_Big_Bold = 9,
    AdvancedStyle = 10,
    Arial14Gray = 11,
    Arial18White = 12,
    BIG = 13,
    BODY = 14,
    Black = 15,
    Bold17 = 16,
    Button20 = 17,
    ButtonBlue20 = 18,
    DEFAULT = 19,
    DEFAULT_BOLD = 20,
    FONT_NORMAL = 21,
    FONT_SYSTEM = 22,
    GAME_6 = 23,
    Hua_lian_Kai_Body = 24,
    NEWS = 25,
    NORMAL = 26,
    NUMBER = 27,
    NUMBER2 = 28,
    NUMBER3 = 29,
    New = 30,
    New1 = 31,
    New2 = 32,
    Number1 = 33,
    PAGE_INFO = 34,
    SIMSUN_BIG = 35,
    SMALL = 36,
    mid = 37,
    normal = 38,
    normalnumber = 39,
    small = 40,
}
