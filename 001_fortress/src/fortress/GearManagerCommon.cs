using System.Collections.Generic;
using UnityEngine;

namespace fortress {
    /// <summary>
    /// Gear figures shared by both halves: rarity colours and the legendary gear's hero bonus. A
    /// gear's hero information (the gear data's hero column) names the heroes it is made for as
    /// "&lt;cityOrder&gt;_&lt;knightName&gt;" entries joined by commas ("1_101,2_101"); "0" or nothing
    /// for ordinary gear.
    /// </summary>
    public static class GearManagerCommon {
        private const string EnhanceColor = "#35e21a";
        private const string DisabledColor = "#9d9d9d";

        /// <summary>
        /// The colour of a rarity: white for common, then green, blue and purple.
        /// </summary>
        public static Color GetRareColor(int rare) {
            return Constant.GetRareColor(rare);
        }

        /// <summary>
        /// The (cityOrder, knightName) pairs of a gear's hero information.
        /// </summary>
        internal static List<KeyValuePair<int, string>> ParseHeroes(string heroGearInfo) {
            var heroes = new List<KeyValuePair<int, string>>();
            if (string.IsNullOrEmpty(heroGearInfo)) {
                return heroes;
            }
            foreach (string entry in heroGearInfo.Split(',')) {
                string[] parts = entry.Trim().Split('_');
                if (parts.Length == 2 && parts[1] != string.Empty && parts[1] != "0") {
                    heroes.Add(new KeyValuePair<int, string>(Global.INT32(parts[0]), parts[1]));
                }
            }
            return heroes;
        }

        /// <summary>
        /// Whether the knight (its name id, and the order of its city; 0 when not known, as for
        /// an enemy's knight) is one of the heroes the gear is made for.
        /// </summary>
        internal static bool IsEnhanceHero(string heroGearInfo, int cityOrder, string knightName) {
            foreach (var hero in ParseHeroes(heroGearInfo)) {
                if (hero.Value == knightName && (cityOrder <= 0 || hero.Key == cityOrder)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A gear figure as shown: worn by one of its heroes, the legendary bonus follows in colour
        /// ("120<color=#35e21a>+30</color>").
        /// </summary>
        public static string GetEnhanceEquValue(string val, int addVal, bool isArmed, int cityOrder, string knightName, string enhanciveHeroName) {
            if (addVal > 0 && isArmed && IsEnhanceHero(enhanciveHeroName, cityOrder, knightName)) {
                return val + "<color=" + EnhanceColor + ">+" + addVal + "</color>";
            }
            return val;
        }

        /// <summary>
        /// The names of the heroes the gear is made for (those of the city order when it has any),
        /// in colour when one of them wears it and grey otherwise; empty for ordinary gear.
        /// </summary>
        public static string GetEnhanceEquipmentHeroNameColor(string heroGearInfo, bool isArmed, int cityOrder, string knightName) {
            string names = HeroNames(heroGearInfo, cityOrder);
            if (names == string.Empty) {
                return string.Empty;
            }
            bool worn = isArmed && IsEnhanceHero(heroGearInfo, cityOrder, knightName);
            return "<color=" + (worn ? EnhanceColor : DisabledColor) + ">" + names + "</color>";
        }

        /// <summary>
        /// The shown names of the heroes a hero information names, for the current city.
        /// </summary>
        public static string getHeroName(string heroInfo) {
            return HeroNames(heroInfo, Datas.instance().getCityOrder());
        }

        private static string HeroNames(string heroGearInfo, int cityOrder) {
            var heroes = ParseHeroes(heroGearInfo);
            bool anyOfCity = heroes.Exists(h => h.Key == cityOrder);
            var names = new List<string>();
            foreach (var hero in heroes) {
                if (!anyOfCity || hero.Key == cityOrder) {
                    // The knight's shown name, as GeneralHelper.getKnightShowName reads it.
                    names.Add(Data.getArString("Generals.city" + hero.Key + "_GenName" + hero.Value));
                }
            }
            return string.Join(", ", names.ToArray());
        }
    }
}
