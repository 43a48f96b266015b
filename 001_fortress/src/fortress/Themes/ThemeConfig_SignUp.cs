using UnityEngine;

namespace fortress.Themes
{
    /// <summary>
    /// The sign-up calendar's looks, one per festival theme, set on the calendar's object;
    /// InitializeTheme picks the one of the seed's calendar theme.
    /// </summary>
    public class ThemeConfig_SignUp : MonoBehaviour
    {
        public ThemeData_SignUp[] themes;

        private ThemeData_SignUp currentTheme;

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
        public ThemeData_SignUp GetCurrentThemeData()
        {
            return currentTheme;
        }

        private ThemeData_SignUp FindTheme(Constant.FestivalThemeCategory category)
        {
            foreach (ThemeData_SignUp theme in themes)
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
