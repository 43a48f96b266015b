/*
 * Plain data record for one entry in a world list: the world's id, name, date and population, plus
 * the player's name, race, level, might and registration flag there.
 */
using Boo.Lang;
using System;

[Serializable]
public class WorldInfo
{
    // Fields
    public int worldId;
    public String worldName;
    public String playerName;
    public String worldDate;
    public bool selected;
    public bool isTest;
    public int population;
    public int playerRace;
    public bool bRegisted;
    public long playerMight;
    public int playerLevel = 0;
}
