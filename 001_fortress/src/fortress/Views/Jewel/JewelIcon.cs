/*
 * Maps a jewel's category and level to a display scheme made of layer sprite names, per-layer tint
 * colors, a scale and a rune flag. Schemes are set in the Inspector as arrays grouped by category.
 * On the first lookup, BuildSchemeMap flattens them into one dictionary keyed by GetMapKey, and
 * both GetSchema overloads read from that map from then on.
 */
namespace fortress.Views.Jewel
{
    using System.Collections.Generic;
    using fortress.Models.Jewel;
    using UnityEngine;

    [System.Serializable]
    public class JewelIconScheme
    {
        private static readonly string ICON_FRONT_SUFFIX = "Front";
        private static readonly string ICON_MIDDLE_SUFFIX = "Middle";
        private static readonly string ICON_BACK_SUFFIX  = "Back";
        private static readonly string ICON_RUNE_SUFFIX  = "Rune";

        /// <summary>
        /// Each sprite name is the shape's enum name plus a layer suffix, so every shape needs
        /// sprites ending in Front, Middle, Back and Rune.
        /// </summary>
        public string iconNameFront  { get { return shape.ToString() + ICON_FRONT_SUFFIX;  } }
        public string iconNameMiddle { get { return shape.ToString() + ICON_MIDDLE_SUFFIX; } }
        public string iconNameBack   { get { return shape.ToString() + ICON_BACK_SUFFIX;   } }
        public string iconNameRune   { get { return shape.ToString() + ICON_RUNE_SUFFIX;   } }

        [SerializeField]
        protected JewelIconShape shape;

        /// <summary>
        /// Together with the owning group's type, this forms the lookup key, so a level should
        /// appear only once within a group.
        /// </summary>
        public int level = 1;
        public Color frontColor = Color.white;
        public Color middleColor = Color.white;
        public Color backColor = Color.white;
        public float scale = 1;
        // Whether the jewel at this level carries a rune over its layers (iconNameRune).
        public bool hasRune;
    }

    public class JewelIconSchemeList : MonoBehaviour
    {
        [SerializeField]
        private JewelIconSchemeType[] allSchemeByTypes;

        /// <summary>
        /// Stays null until the first GetSchema call and is built only once, so later edits to
        /// allSchemeByTypes are not seen.
        /// </summary>
        private System.Collections.Generic.IDictionary<int, JewelIconScheme> schemeMap;

        public JewelIconScheme GetSchema(int category, int level)
        {
            if (schemeMap == null)
            {
                BuildSchemeMap();
            }

            // The dictionary indexer throws KeyNotFoundException when no scheme was set for this
            // category and level.
            return schemeMap[GetMapKey(category, level)];
        }

        public JewelIconScheme GetSchema(JewelData data)
        {
            if (data == null)
            {
                return null;
            }

            if (schemeMap == null)
            {
                BuildSchemeMap();
            }

            return schemeMap[GetMapKey(data)];
        }

        private static int GetMapKey(JewelData data)
        {
            return GetMapKey(data.category, data.level);
        }

        private static int GetMapKey(int category, int level)
        {
            // Packs both values into one int; for example, category 3 and level 12 give 30012.
            // Pairs stay distinct only while the level is below 10000.
            return category * 10000 + level;
        }

        private void BuildSchemeMap()
        {
            schemeMap = new Dictionary<int, JewelIconScheme>();
            foreach (JewelIconSchemeType jist in allSchemeByTypes)
            {
                foreach (JewelIconScheme scheme in jist.list)
                {
                    // Indexer assignment lets a later duplicate category and level replace the
                    // earlier scheme without throwing.
                    schemeMap[GetMapKey(jist.type, scheme.level)] = scheme;
                }
            }
        }

        [System.Serializable]
        public class JewelIconSchemeType
        {
            public int type;
            public JewelIconScheme[] list;
        }
    }
}
