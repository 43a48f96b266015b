using UnityEngine;

namespace fortress.Themes
{
    /// <summary>
    /// The shooting game's looks, one per festival theme, set on the game's object; InitializeTheme
    /// picks the one of the theme the game is played in.
    /// </summary>
    public class ThemeConfig_ShootGame : MonoBehaviour
    {
        public ThemeData_ShootGame[] themes;

        private ThemeData_ShootGame currentTheme;

        /// <summary>
        /// The theme's looks; without them the everyday (Normal) looks, and without those the first
        /// ones set.
        /// </summary>
        public void InitializeTheme(Constant.FestivalThemeCategory category)
        {
            currentTheme = null;
            if (themes == null || themes.Length == 0)
            {
                return;
            }
            currentTheme = FindTheme(category) ?? FindTheme(Constant.FestivalThemeCategory.Normal) ?? themes[0];
        }

        /// <summary>
        /// Null until InitializeTheme has found looks.
        /// </summary>
        public ThemeData_ShootGame GetCurrentThemeData()
        {
            return currentTheme;
        }

        private ThemeData_ShootGame FindTheme(Constant.FestivalThemeCategory category)
        {
            foreach (ThemeData_ShootGame theme in themes)
            {
                if (theme != null && theme.category == category)
                {
                    return theme;
                }
            }
            return null;
        }
    }
}
