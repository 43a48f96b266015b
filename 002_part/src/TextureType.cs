using System;

[Serializable]
public enum TextureType : int
{
    FTE = 0,
    FTE_RACE_DIFF = 1,
    FONT = 2,
    REPORT = 3,
    ANIMATION = 4,
    MAP = 5,
    BACKGROUND = 6,
    AUDIO = 7,
    ICON_ITEM = 8,
    ICON_ELSE = 9,
    BUILDING = 10,
    ICON_RESEARCH = 11,
    ICON_BUILDING = 12,
    ICON_UNIT = 13,
    ICON_GENERAL = 14,
    LOAD = 15,
    CITY_MAP = 16,
    RACE_DIFF = 17,
    ICON_UNIT_UI = 18,
    ICON_POSITION = 19,
    /// <summary>
    /// TYPE_CNT equals the number of entries above it (0 to 19).
    /// </summary>
    TYPE_CNT = 20,
}
