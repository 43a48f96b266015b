/*
 * Draws a general's portrait from a GeneralIconViewObject: the icon sprite, the level suffix, a
 * row of stars and either a legendary or a normal border. A general with at least one star shows
 * the stars and the legendary border. A general with none hides both and shows the normal border.
 * GetIconName builds the sprite name from the city and the general id and resolves it through the
 * texture settings.
 */
using System;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class GeneralIconWidget : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;
        [SerializeField]
        private NGUIFiniteStateIndicator star;
        [SerializeField]
        private UIWidget legendaryBorder;
        [SerializeField]
        private UIWidget normalBorder;
        [SerializeField]
        private UILabel level;

        private static readonly int newKnightCityOrder;
        
        private static readonly string STAR = "1";
        private static readonly string NO_STAR = "0";
        private static readonly string ICON_SPRITE_NAME = "gi{0}_{1}";
        private static readonly int newKnight = 16;

        [SerializeField]
        private int maxStars = 5;

        public void Init(GeneralIconViewObject vo)
        {
            if (vo != null)
            {
                if (icon != null)
                {
                    icon.enabled = true;
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon, TextureType.ICON_GENERAL, GetIconName(vo));
                }

                if (level != null)
                {
                    NGUILocalize.TrySetContentSuffix(level, Convert.ToString(vo.level));
                }

                if (vo.starLevel > 0)
                {
                    if (star != null)
                    {
                        NGUITools.SetActive(star.gameObject, true);
                        star.Init();
                        string[] values = new string[maxStars];
                        // Stars are filled from the end of the row, e.g. maxStars 5 and starLevel
                        // 2 give 0,0,0,1,1.
                        for (int i = values.Length - 1; i >= 0; i--)
                        {
                            values[i] = (values.Length - 1 - i < vo.starLevel) ? STAR : NO_STAR;
                        }
                        star.SetValue(values);
                    }

                    if (legendaryBorder != null)
                    {
                        legendaryBorder.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (star != null)
                    {
                        NGUITools.SetActive(star.gameObject, false);
                    }
                    if (legendaryBorder != null)
                    {
                        legendaryBorder.gameObject.SetActive(false);
                    }
                }
                // The normal border is shown exactly when the legendary one is inactive, or always
                // when there is no legendary border.
                if (legendaryBorder != null)
                {
                    normalBorder.gameObject.SetActive(!legendaryBorder.gameObject.activeSelf);
                }
                else
                {
                    normalBorder.gameObject.SetActive(true);
                }
            }
        }

        public void InitAsNull()
        {
            // Only hides the icon sprite; the level, stars and borders stay as last set.
            if (icon != null)
            {
                icon.enabled = false;
            }
        }

        public static string GetIconName(GeneralIconViewObject gvo)
        {
            int generalIconId = -1;
            if (gvo.starLevel > 0)
            {
                // Starred generals keep only the last three digits of their id, e.g. 2017 becomes
                // 17.
                generalIconId = gvo.generalId % 1000;
            }
            else
            {
                generalIconId = gvo.generalId;
            }
            int cityId = gvo.cityId;
            // Ids above 16 take newKnightCityOrder in place of the general's own city.
            if (generalIconId > newKnight)
            {
                cityId = newKnightCityOrder;
            }
            // E.g. city 3 and id 5 give gi3_5 before the settings lookup.
            string name = string.Format(ICON_SPRITE_NAME, cityId, generalIconId);
            return Data.Instance().LoadTileNameFromSetting(name, TextureType.ICON_GENERAL);
        }

        public UISprite GetIconSprite()
        {
            return icon;
        }
    }
}
