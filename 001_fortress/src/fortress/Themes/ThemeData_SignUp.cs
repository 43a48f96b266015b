using System;
using UnityEngine;

namespace fortress.Themes
{
    /// <summary>
    /// How the sign-up calendar looks in one festival theme: its banner, the blink over a chest that
    /// can be claimed, the five reward chests' pictures, and the item whose icon a day with several
    /// rewards shows ("i" and the item id, e.g. "i10005").
    /// </summary>
    [Serializable]
    public class ThemeData_SignUp
    {
        /// <summary>
        /// The pictures of one reward chest, before and after it is claimed.
        /// </summary>
        [Serializable]
        public class ChestTexture
        {
            public Texture2D notClaim;
            public Texture2D claimed;
        }

        public Constant.FestivalThemeCategory category = Constant.FestivalThemeCategory.Normal;

        public Texture2D banner;
        public Texture2D blinkEffect;
        public ChestTexture[] chestTextures;
        public string specialChestIcon = "i10005";
    }
}
