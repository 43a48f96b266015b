/*
 * Holds a moon rune's start and end times and its phase.
 */
using System;

[Serializable]
public class MoonRuneAttr
{
    public long runeStartTime;
    public long runeEndTime;

    public TYPE type;

    [Serializable]
    public enum TYPE
    {
        Phase1 = 1,
        Phase2 = 2
    }
}
