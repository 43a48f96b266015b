/*
 * Sets a troop's unit icon by type id and race, selects its category image by index, and fills the
 * star indicator with one entry per troop level. Each part is skipped when its widget is not
 * assigned.
 */
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class TroopIconWidget : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;

        [SerializeField]
        private NGUISetImageInArray categoryIcon;

        [SerializeField]
        private NGUIFiniteStateIndicator star;

        //初始化
        public void Init(TroopViewObject vo)
        {
            if (vo != null)
            {
                if (icon != null)
                {
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon, TextureType.ICON_UNIT, vo.typeId,vo.race);
                }
                if (categoryIcon != null)
                {
                    categoryIcon.index = vo.category;
                }
                // A level of 0 or below leaves the star indicator with whatever state it already
                // had.
                if (star != null && vo.level > 0)
                {
                    // The array gets one STAR entry per level; for example, level 3 gives {"1",
                    // "1", "1"}, which becomes the indicator's state values.
                    var starStr = new string[vo.level];
                    for (var i = 0; i < vo.level; i++)
                    {
                        starStr[i] = STAR;
                    }
                    star.stateValue = starStr;
                }
            }
        }

        private static readonly string STAR = "1";
    }
}
