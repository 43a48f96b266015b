using System;
using UnityEngine;

namespace fortress.Themes
{
    /// <summary>
    /// How the shooting game looks in one festival theme: the background, the scene's and the
    /// hit's effects, and the sprite names of the three chests, their shadow and the selection.
    /// </summary>
    [Serializable]
    public class ThemeData_ShootGame
    {
        public Constant.FestivalThemeCategory category = Constant.FestivalThemeCategory.Normal;

        public Texture background;
        public GameObject sceneThemeEffect;
        public GameObject magicLightEffect;

        public string sprite_chest1;
        public string sprite_chest2;
        public string sprite_chest3;
        public string sprite_shadowOfChest;
        public string sprite_selection;
    }
}
