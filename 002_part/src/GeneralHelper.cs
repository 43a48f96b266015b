/*
 * Static helpers for generals. They read a knight's level from the game seed for the current city
 * and build localization keys and texture names from a city order and a name id.
 */
using UnityEngine;
using fortress;

public static class GeneralHelper
{
    public static int GetLevel(int knightId)
    {
        // Only the current city is searched: seed[Knights][City + cityId][Knight +
        // knightId][KnightLevel].
        int cityId = GameMain.instance().getCurCityId();
        HashObject seed = GameMain.instance().getSeed();
        return Global.INT32(seed[Constant.Knights][Constant.City + cityId][Constant.Knight + knightId][
            Constant.KnightLevel] );
    }

    /// <summary>
    /// 取武将显示名
    /// </summary>
    /// <param name="knightName"></param>
    /// <param name="cityOrder"></param>
    /// <returns></returns>
    public static string getKnightShowName(string knightName, int cityOrder)
    {
        return getKnightShowName(knightName, cityOrder, 0);
    }

    public static string getKnightShowName(string knightName, int cityOrder, int race)
    {
        // A null or empty name returns an empty string. Example: cityOrder 1 and name "102" give
        // the key "Generals.city1_GenName102", which is looked up per race when race is above 0.
        if ((knightName != null) && (knightName.Length > 0))
        {
            if (race <= 0)
            {
                return Data.getArString("Generals.city" + cityOrder + "_GenName" + knightName);
            }
            else
            {
                return Data.getArString(race, "Generals.city" + cityOrder + "_GenName" + knightName);
            }

        }
        return string.Empty;
    }

    public static string getGeneralTextureName(string generalName, int cityOrder)
    {
        // Example: generalName "102" with cityOrder 1 gives "gi1_102".
        int nameId = Global.INT32(generalName);
        string texName = "gi" + cityOrder + "_" + nameId; 
        return texName;
    }
}
